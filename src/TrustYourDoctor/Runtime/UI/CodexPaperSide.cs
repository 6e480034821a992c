/*
 * Left or right side of a codex paper, with Left as the zero default.
 */
namespace TrustYourDoctor.Runtime.UI {
    public enum CodexPaperSide {
        Left, Right
    }
}
