/*
 * Builds the stat value table from PlayerPrefs, one entry per stat definition in the achievements
 * module's database, each stored under "s_" plus its api name.
 */
using System;
using System.Collections.Generic;
using MiteZa.GameModules;
using UnityEngine;

namespace MiteZa.Runtime.Achievements
{
    public class PlayerPrefsStatsLoader : IStatsLoader
    {
        public Dictionary<string, KeyValuePair<Stat,float>> LoadStats()
        {
            var allStats = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().Database;
            var stats = new Dictionary<string, KeyValuePair<Stat,float>>();
            foreach (var field in allStats.Stats)
            {
                switch (field.statType)
                {
                    case Stat.StatType.Int:
                        // Int stats read an int whose default is the float defaultValue cast down,
                        // e.g. 2.7 becomes 2, then widen to float in the pair.
                        var intValue = PlayerPrefs.GetInt("s_" + field.apiName, (int)field.defaultValue);
                        stats.Add(field.apiName, new KeyValuePair<Stat,float>(field, intValue));
                        break;
                    // Avgrate shares the float path, so it is stored as one float just like a
                    // Float stat.
                    case Stat.StatType.Avgrate:
                    case Stat.StatType.Float:
                        var floatValue = PlayerPrefs.GetFloat("s_" + field.apiName, field.defaultValue);
                        stats.Add(field.apiName, new KeyValuePair<Stat,float>(field, floatValue));
                        break;
                    default:
                        // Any other stat type stops the whole load.
                        throw new ArgumentOutOfRangeException();
                }
            }

            return stats;
        }
    }
}
