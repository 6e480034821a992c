/*
 * Static statistics helpers over the saved per-day character data, plus three death-code
 * constants.
 */
using System;
using TrustYourDoctor.Runtime.SaveModules;
using MiteZa.SaveSystem;
using System.Linq;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Core.GameVariables
{
    public class GameStatistics
    {
        public const float NormalDeathCode = -3;
        public const float GravediggerDeathCode = -2512;
        public const float FishmanDeathCode = -4040;
        
        /// <summary>
        /// Counts treatments matching the predicate across saved days. daysCount 0 includes every
        /// day. Otherwise only days with a key of at least the current day minus daysCount are
        /// summed: on day 10 with daysCount 3, days 7 onward count.
        /// </summary>
        public static int GetTreatmentCountByScore(Func<System.Collections.Generic.KeyValuePair<int, float>, bool> predicate, int daysCount = 0)
        {
            var globalVariables = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            
            int minDay = daysCount == 0 ? 0 : globalVariables.GetCurrentDay() - daysCount;
            
            return SaveUtils.SaveData.GetModule<CharactersSaveModule>().dayData
                .Where(x => x.Key >= minDay)
                .ToArray()
                .Sum(x => x.Value.characterTreatment.Count(predicate));
        }
    }
}
