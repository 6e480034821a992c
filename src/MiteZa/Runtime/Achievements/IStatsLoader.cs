/*
 * Loads stats keyed by API name, each paired with its current float value.
 */
using System.Collections.Generic;

namespace MiteZa.Runtime.Achievements
{
	public interface IStatsLoader
	{
		public Dictionary<string, KeyValuePair<Stat, float>> LoadStats();
	}
}
