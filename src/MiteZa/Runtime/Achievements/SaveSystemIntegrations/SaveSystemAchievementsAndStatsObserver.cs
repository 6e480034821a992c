/*
 * Mirrors achievement module changes into an AchievementSaveModule's stats and achievements
 * dictionaries. Stat changes and unlocks only touch keys already present, so names never seeded by
 * a loader or by OnAchievementAdded are ignored.
 */
namespace MiteZa.Runtime.Achievements.SaveSystemIntegrations
{
    public class SaveSystemAchievementsAndStatsObserver : IAchievementModuleObserver
    {
        private readonly AchievementSaveModule _saveModule;


        public SaveSystemAchievementsAndStatsObserver(AchievementSaveModule argSaveModule)
        {
            _saveModule = argSaveModule;
        }


        public void OnStatChanged(string argApiName, float argValue)
        {
            // Example: OnStatChanged("x", 5) with no "x" key stores nothing.
            if (_saveModule.stats.ContainsKey(argApiName))
            {
                _saveModule.stats[argApiName] = argValue;
            }
        }


        public void OnAchievementUnlocked(string argApiName)
        {
            if (_saveModule.achievements.ContainsKey(argApiName))
            {
                _saveModule.achievements[argApiName] = true;
            }
        }


        public void OnAchievementAdded(Achievement argAchievement)
        {
	        // An existing entry keeps its state; a new entry starts locked as false.
	        if (!_saveModule.achievements.ContainsKey(argAchievement.apiName))
	        {
		        _saveModule.achievements.Add(argAchievement.apiName, false);
	        }
        }


        public void OnAchievementRemoved(Achievement argAchievement)
        {
           	_saveModule.achievements.Remove(argAchievement.apiName);
        }


        public void OnAchievementRewardClaim()
        {
        }
    }
}
