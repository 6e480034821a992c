/*
 * Builds the stats dictionary from the database, reading values from a save module taken from
 * either the global save or the regular save data. That save module is chosen once, in the
 * constructor.
 */
using System.Collections.Generic;
using MiteZa.SaveSystem;

namespace MiteZa.Runtime.Achievements.SaveSystemIntegrations
{
    public class SaveSystemStatsLoader<T> : IStatsLoader where T : AchievementSaveModule
    {
        private readonly T saveModule;
        private readonly AchievementsDatabase database;
        
        
        public SaveSystemStatsLoader(bool argIsGlobalSave, AchievementsDatabase argDatabase)
        {
            database = argDatabase;
            
            var saveData = argIsGlobalSave ? SaveUtils.GlobalSave : SaveUtils.SaveData;
            saveModule = saveData.GetModule<T>();
        }
        
        
        public Dictionary<string, KeyValuePair<Stat, float>> LoadStats()
        {
            var statsDict = new Dictionary<string, KeyValuePair<Stat, float>>();
            foreach (var stat in database.Stats)
            {
	            // A stat missing from the save is added with 0, not its defaultValue, so the
	            // lookup below always finds a value.
	            if (!saveModule.stats.ContainsKey(stat.apiName))
	            {
		            saveModule.stats.Add(stat.apiName, default);
	            }

                var statData = saveModule.stats[stat.apiName];
                // Two database stats sharing an apiName make Dictionary.Add throw.
                statsDict.Add(stat.apiName, new KeyValuePair<Stat, float>(stat, statData));
            }
            
            return statsDict;
        }
    }
}
