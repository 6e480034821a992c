/*
 * Tracks stat values and unlock flags and unlocks achievements when a tied stat reaches their
 * threshold. Start installs the Steam loaders and observer, then fills both dictionaries from
 * those loaders; definitions come from a database asset loaded lazily from Resources. Both
 * dictionaries are keyed by api name and map to mutable pairs, so ChangeStat and UnlockAchievement
 * update entries in place. Every stat change rechecks the achievements bound to that stat, and
 * each change or unlock is forwarded to every registered observer.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.Runtime.Achievements.SteamIntegration;
using UnityEngine;

namespace MiteZa.Runtime.Achievements
{
    public class AchievementsModule : GameModule
    {
        /// <summary>
        /// This KeyValuePair is the mutable class declared below, which C# prefers over the System
        /// one, so an entry's value field can be assigned in place.
        /// </summary>
        private Dictionary<string, KeyValuePair<Stat, float>> stats = new Dictionary<string, KeyValuePair<Stat, float>>();
        private Dictionary<string, KeyValuePair<Achievement, bool>> achievements = new Dictionary<string, KeyValuePair<Achievement, bool>>();
        private AchievementsDatabase _database;
        
        protected readonly List<IAchievementModuleObserver> observers = new List<IAchievementModuleObserver>();
        protected IStatsLoader statsLoader;
        protected IAchievementsLoader achievementsLoader;

        public bool isBlocked;

        protected string DatabasePath => "GameAchievements";
        public List<(Achievement, bool)> Achievements => achievements.Select(x => (x.Value.key, x.Value.value)).ToList();

        public AchievementsDatabase Database
        {
            get {
                // `is null` checks only the C# reference, so the asset loads on first use and is
                // reloaded only while the load keeps returning null.
                if (_database is null)
                {
                    _database = Resources.Load<AchievementsDatabase>(DatabasePath);
                }
                return _database;
            }
        }

        public override void Start()
        {
            statsLoader = new SteamStatsLoader();
            achievementsLoader = new SteamAchievementsLoader();
            AddObserver(new SteamAchievementsObserver());
            stats = statsLoader.LoadStats();
            achievements = achievementsLoader.LoadAchievements();
        }

        public override void End()
        {
            _processors.ForEach(x => x.EndProcessor());
        }

        public (Achievement Achievement, bool unlocked) GetAchievement(string argApiName)
        {
            // The property pattern also matches a null definition, so a missing entry, a null
            // definition or steamContains false all give (null, false).
            if (!achievements.TryGetValue(argApiName, out var data) || data.key is not {steamContains: true})
                return (null, false);

            return (data.key, data.value);
        }

        public float GetStat(string argApiName)
        {
            var index = Database.StatIndex(argApiName);
            // Reads _database directly, which the Database call on the line above has already
            // loaded.
            var stat = _database.Stats[index];
            return stats[stat.apiName].value;
        }

        public void AddObserver(IAchievementModuleObserver argObserver)
        {
            observers.Add(argObserver);
        }
        
        public void RemoveObserver(IAchievementModuleObserver argObserver)
        {
            observers.Remove(argObserver);
        }

        public void ClearAllStats()
        {
            // Stats marked incrementOnly keep their value, since ChangeStat drops negative changes
            // to them.
            foreach (var (statApiName, statData) in stats)
            {
                ChangeStat(statApiName, -statData.value);
            }
        }

        public void ChangeStat(string argStatApiName, float argChangeValue)
        {
            var statIndex = Database.StatIndex(argStatApiName);
            var removeStat = Database.Stats[statIndex];
            // Caps the change at the stat's maxChange, e.g. a change of 8 with maxChange 5 becomes
            // 5; negative changes are not capped from below.
            argChangeValue = Mathf.Clamp(argChangeValue, float.MinValue, removeStat.maxChange);
            
            if (argChangeValue < 0 && removeStat.incrementOnly) 
                return;
            
            if (!stats.ContainsKey(argStatApiName) || !stats[argStatApiName].key.steamContains)
                return;
            
            stats[argStatApiName].value += argChangeValue;

            // A maxValue of 0 means no bounds; otherwise the new total is clamped, e.g. min 0, max
            // 10 and a total of 12 give 10.
            if (removeStat.maxValue != 0)
            {
                stats[argStatApiName].value = Mathf.Clamp(stats[argStatApiName].value, removeStat.minValue, removeStat.maxValue);
            }
            
            OnStatChanged(removeStat);
        }

        public void UnlockAchievement(string argAchievementApiName)
        {
            if (string.IsNullOrWhiteSpace(argAchievementApiName))
                return;
            if (!achievements.ContainsKey(argAchievementApiName))
                return;
            if (!achievements[argAchievementApiName].key.steamContains)
                return;
            // An already unlocked achievement returns here and notifies no observer again.
            if (achievements[argAchievementApiName].value)
                return;

            achievements[argAchievementApiName].value = true;
            OnAchievementUnlocked(argAchievementApiName);
        }

        #region Processors

        private readonly List<AchievementProcessor> _processors = new List<AchievementProcessor>();
        
        /// <summary>
        /// Starts the processor at once; LazyAddProcessor defers that to StartProcessors.
        /// </summary>
        public void AddProcessor(AchievementProcessor processor)
        {
            _processors.Add(processor);
            processor.StartProcessor();
        }
        
        public void LazyAddProcessor(AchievementProcessor processor)
        {
            _processors.Add(processor);
        }

        public void StartProcessors()
        {
            // Calls StartProcessor on every listed processor, whichever method added it.
            _processors.ForEach(x => x.StartProcessor());
        }
        
        public void RemoveAllProcessor()
        {
            // Ends and then drops every processor, whereas End only ends them and keeps the list.
            _processors.ForEach(x => x.EndProcessor());
            _processors.Clear();
        }
        #endregion

        #region Observers

        private void OnStatChanged(Stat argStat)
        {
            // Only achievements whose stat field names this stat are checked; one unlocks when the
            // stat reaches its maxValue, e.g. maxValue 10 unlocks at 10 but not at 9.5.
            var achievementsWithStat = achievements.Where(x => x.Value.key.stat == argStat.apiName);
            
            foreach (var (key, _) in achievementsWithStat)
            {
                if (achievements[key].key.maxValue > stats[argStat.apiName].value)
                    continue;
                
                UnlockAchievement(key);
            }
            
            foreach (var observer in observers)
            {
                observer.OnStatChanged(argStat.apiName, stats[argStat.apiName].value);
            }
        }

        private void OnAchievementUnlocked(string argApiName)
        {
            Debug.Log("Unlocked achievement: " + argApiName);
            
            foreach (var observer in observers)
            {
                observer.OnAchievementUnlocked(argApiName);
            }
        }

        #endregion
    }

    public class KeyValuePair<TKey, TValue>
    {
        public readonly TKey key;
        public TValue value;
        
        public KeyValuePair(TKey argKey, TValue argValue)
        {
            key = argKey;
            value = argValue;
        }
    }
}
