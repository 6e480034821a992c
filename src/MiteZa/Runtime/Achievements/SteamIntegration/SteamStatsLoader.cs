/*
 * Reads each database stat's current value from Steam, choosing the integer or float getter by
 * stat type, and returns the values keyed by API name. A failed lookup marks the stat
 * steamContains false but still adds the returned value.
 */
using System;
using System.Collections.Generic;
using MiteZa.GameModules;
using Steamworks;

namespace MiteZa.Runtime.Achievements.SteamIntegration
{
	public class SteamStatsLoader : IStatsLoader
	{
		public Dictionary<string, KeyValuePair<Stat, float>> LoadStats()
		{
			var database = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().Database;
			var statsDictionary = new Dictionary<string, KeyValuePair<Stat, float>>();

			foreach (var stat in database.Stats)
			{
				switch (stat.statType)
				{
					case Stat.StatType.Int:
						// Int stats are read as integers and widened to float when stored.
						var integerResult = SteamUserStats.GetStat(stat.apiName, out int integerValue);
						if (!integerResult)
						{
							stat.steamContains = false;
						}

						statsDictionary.Add(stat.apiName, new KeyValuePair<Stat, float>(stat, integerValue));
						break;
					// Avgrate stats share the float read path.
					case Stat.StatType.Avgrate:
					case Stat.StatType.Float:
						var floatResult = SteamUserStats.GetStat(stat.apiName, out float floatValue);
						if (!floatResult)
						{
							stat.steamContains = false;
						}

						statsDictionary.Add(stat.apiName, new KeyValuePair<Stat, float>(stat, floatValue));
						break;
					// Any other stat type throws here.
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			return statsDictionary;
		}
	}
}
