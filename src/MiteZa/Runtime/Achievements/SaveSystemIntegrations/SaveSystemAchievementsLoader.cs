using System.Collections.Generic;
using System.Linq;
using MiteZa.SaveSystem;

namespace MiteZa.Runtime.Achievements.SaveSystemIntegrations
{
    /// <remarks>if you need generic save system integration for achievements just create your custom save module with generic stat data common
    /// for all achievement modules info. use your custom module for <see cref="SaveSystemAchievementsLoader{T}"/> or
    /// pull and extend code of these components and feel free to implement everything you want in your custom achievements save system integration.</remarks>
    public class SaveSystemAchievementsLoader<T> : IAchievementsLoader where T : AchievementSaveModule
    {
        /// <summary>
        /// The generic save module that holds unlock flags.
        /// </summary>
        private readonly T saveModule;
        private readonly AchievementsDatabase database;


        /// <summary>
        /// The flag chooses the global save over the current save slot.
        /// </summary>
        public SaveSystemAchievementsLoader(bool argIsGlobalSave, AchievementsDatabase argDatabase)
        {
            database = argDatabase;
            
            var saveData = argIsGlobalSave ? SaveUtils.GlobalSave : SaveUtils.SaveData;
            saveModule = saveData.GetModule<T>();
        }


        /// <summary>
        /// Seeds missing database achievements as locked in the save, so the observer can update
        /// them later.
        /// </summary>
        public Dictionary<string, KeyValuePair<Achievement, bool>> LoadAchievements()
        {
            var achievementsDict = new Dictionary<string, KeyValuePair<Achievement, bool>>();
            foreach (var achievement in database.Achievements)
            {
	            if (!saveModule.achievements.ContainsKey(achievement.apiName))
	            {
		            saveModule.achievements.Add(achievement.apiName, default);
	            }

                var achievementState = saveModule.achievements[achievement.apiName];
                
                // Add throws if two database entries share an apiName.
                achievementsDict.Add(achievement.apiName, new KeyValuePair<Achievement, bool>(achievement, achievementState));
            }

            return achievementsDict;
        }
    }
    
    /// <summary>
    /// Builds achievements from the save's entries rather than from the database.
    /// </summary>
    public class DailySaveSystemAchievementsLoader<T> : IAchievementsLoader where T : AchievementSaveModule
    {
	    private readonly T saveModule;
	    private readonly AchievementsDatabase database;


	    public DailySaveSystemAchievementsLoader(bool argIsGlobalSave, AchievementsDatabase argDatabase)
	    {
		    database = argDatabase;
            
		    var saveData = argIsGlobalSave ? SaveUtils.GlobalSave : SaveUtils.SaveData;
		    saveModule = saveData.GetModule<T>();
	    }

	    public Dictionary<string, KeyValuePair<Achievement, bool>> LoadAchievements()
	    {
		    var achievementsDict = new Dictionary<string, KeyValuePair<Achievement, bool>>();
		    // Entries with no matching database achievement are skipped, and database entries
		    // absent from the save are left out.
		    foreach (var (apiName, state) in saveModule.achievements)
		    {
			    var achievement = database.Achievements.FirstOrDefault(x => x.apiName == apiName);
			    if (achievement != null)
			    {
				    achievementsDict.Add(apiName, new KeyValuePair<Achievement, bool>(achievement, state));
			    }

		    }

		    return achievementsDict;
	    }
    }
}
