/*
 * Reads each database achievement's achieved flag from Steam user stats, keyed by API name. An
 * achievement whose lookup fails is marked steamContains false but is still added with the
 * returned flag.
 */
using System.Collections.Generic;
using MiteZa.GameModules;
using Steamworks;

namespace MiteZa.Runtime.Achievements.SteamIntegration
{
	public class SteamAchievementsLoader : IAchievementsLoader
	{
		public Dictionary<string, KeyValuePair<Achievement, bool>> LoadAchievements()
		{
			var database = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().Database;
			var achievementsDictionary = new Dictionary<string, KeyValuePair<Achievement, bool>>();

			foreach (var achievement in database.Achievements)
			{
				var result = SteamUserStats.GetAchievement(achievement.apiName, out var true_false);
				if (!result)
				{
					achievement.steamContains = false;
				}

				achievementsDictionary.Add(achievement.apiName, new KeyValuePair<Achievement, bool>(achievement, true_false));
			}

			return achievementsDictionary;
		}
	}
}
