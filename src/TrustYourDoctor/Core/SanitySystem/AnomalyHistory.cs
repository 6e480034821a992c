/*
 * Records providers in the order they are shown, and tells whether a provider was shown too
 * recently to show again.
 */
using System.Collections.Generic;

namespace TrustYourDoctor.Core.SanitySystem
{
    public class AnomalyHistory
    {
        private List<AnomalyProvider> anomaliesHistory = new List<AnomalyProvider>();

        public void AddAnomaly(AnomalyProvider argAnomalyType)
        {
            anomaliesHistory.Add(argAnomalyType);
        }
        
        public bool AnomalyRepeats(AnomalyProvider argAnomalyType)
        {
            // The most recent showing counts.
            var index = anomaliesHistory.LastIndexOf(argAnomalyType);
            if (index < 0)
            {
                return false;
            }
            // With history [A, B, C], A gives 3 - 0 = 3 > 2, so it may show again; B gives 3 - 1 =
            // 2, so it still repeats. At least two other entries must follow it.
            return !(anomaliesHistory.Count - index > 2);
        }

    }
}
