/*
 * Payload sent on the sanity bus when anomaly progress is reported.
 */
namespace TrustYourDoctor.Core.SanitySystem
{
    public class AnomalyEventContext
    {
        public AnomalyProvider majorMissedAnomaly;
        public int progressLevel;
    }
}
