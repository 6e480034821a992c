/*
 * Branch selection mode, First or Any, with First as the zero default.
 */
namespace TrustYourDoctor.StorySystem.Events {
    public enum BranchSelectionType {
        First,
        Any
    }
}
