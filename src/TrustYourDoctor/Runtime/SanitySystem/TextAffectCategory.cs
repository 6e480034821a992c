/*
 * Kinds of affected text, Dialogue or Codex, with Dialogue as the zero default.
 */
namespace TrustYourDoctor.Runtime.SanitySystem {
    public enum TextAffectCategory {
        Dialogue,
        Codex
    }
}
