/*
 * Pushes stat changes and achievement unlocks to Steam and stores them right away, doing nothing
 * while SteamManager is not initialized.
 */
using Steamworks;

namespace MiteZa.Runtime.Achievements.SteamIntegration
{
	public class SteamAchievementsObserver : IAchievementModuleObserver
	{
		public void OnStatChanged(string argApiName, float argValue)
		{
			if (!SteamManager.Initialized)
			{
				return;
			}

			SteamUserStats.SetStat(argApiName, argValue);
			SteamUserStats.StoreStats();
		}


		public void OnAchievementUnlocked(string argApiName)
		{
			if (!SteamManager.Initialized)
			{
				return;
			}

			SteamUserStats.SetAchievement(argApiName);
			SteamUserStats.StoreStats();
		}
	}
}
