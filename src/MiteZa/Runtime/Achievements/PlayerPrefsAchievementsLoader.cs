/*
 * Builds the achievement unlock table from PlayerPrefs, one entry per definition in the
 * achievements module's database.
 */
using System.Collections.Generic;
using MiteZa.GameModules;
using UnityEngine;

namespace MiteZa.Runtime.Achievements
{
    public class PlayerPrefsAchievementsLoader : IAchievementsLoader
    {
        public Dictionary<string, KeyValuePair<Achievement, bool>> LoadAchievements()
        {
            var allAchievements = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().Database;
            var achievementsData = new Dictionary<string, KeyValuePair<Achievement, bool>>();
            foreach (var field in allAchievements.Achievements)
            {
                // Unlocked only when the stored string is exactly "true"; a missing "a_" key reads
                // as "false". Duplicate api names make Add throw.
                var value = PlayerPrefs.GetString("a_" + field.apiName, "false") == "true";
                achievementsData.Add(field.apiName, new KeyValuePair<Achievement, bool>(field, value));
            }
            return achievementsData;
        }
    }
}
