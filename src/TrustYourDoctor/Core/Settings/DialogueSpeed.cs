/*
 * Dialogue speed setting in which Slow, not Normal, is the zero default.
 */
namespace TrustYourDoctor.Core.Settings {
    public enum DialogueSpeed {
        Slow, Normal, Fast
    }
}
