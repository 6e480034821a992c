/*
 * Ending of an anomaly: Success, Failed or Interrupted, with Success as the zero default.
 */
namespace TrustYourDoctor.Core.SanitySystem {
    public enum AnomalyEndResult {
        Success, Failed, Interrupted
    }
}
