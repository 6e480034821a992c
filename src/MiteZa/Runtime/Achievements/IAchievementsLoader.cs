/*
 * Loads achievements keyed by API name, each paired with its unlocked flag.
 */
using System.Collections.Generic;

namespace MiteZa.Runtime.Achievements
{
    public interface IAchievementsLoader
    {
        public Dictionary<string, KeyValuePair<Achievement, bool>> LoadAchievements();
    }
}
