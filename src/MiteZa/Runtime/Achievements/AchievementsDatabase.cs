/*
 * Stores the stat and achievement definitions as a ScriptableObject asset, giving read-only views
 * of them plus methods that add or remove entries. New stats get an id from GetUniqueId over the
 * current list; new achievements start with their field defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using UnityEngine;

namespace MiteZa.Runtime.Achievements
{
    [CreateAssetMenu(fileName = "New Achievement Database", menuName = "MiteZa/Lunar Ascendant Steam/Database/Achievement", order = 0)]
    public class AchievementsDatabase : ScriptableObject
    {
        [SerializeField] private List<Stat> _stats = new List<Stat>();
        [SerializeField] private List<Achievement> _achievements = new List<Achievement>();

        public IReadOnlyList<Stat> Stats => _stats;
        /// <summary>
        /// Builds a new array of api names on each access.
        /// </summary>
        public string[] StatNames => _stats.Select(x => x.apiName).ToArray();
        public IReadOnlyList<Achievement> Achievements => _achievements;

        public int StatIndex(string argStatApiName)
        {
            // Any exception from the lookup returns 0, the index of the first stat, so callers
            // index Stats without a separate check.
            try
            {
                return _stats.IndexOf(
                    x => x.apiName == argStatApiName);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public void AddNewStat()
        {
            var newStat = new Stat
            {
                id = _stats.GetUniqueId()
            };
            _stats.Add(newStat);
        }

        public void AddNewAchievement()
        {
            var newAchievement = new Achievement();
            _achievements.Add(newAchievement);
        }

        public void RemoveStat(Stat argStat)
        {
            _stats.Remove(argStat);
        }
        
        public void RemoveAchievement(Achievement argAchievement)
        {
            _achievements.Remove(argAchievement);
        }
    }
}
