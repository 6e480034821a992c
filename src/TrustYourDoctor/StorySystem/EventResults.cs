/*
 * String constants for positive and negative event results.
 */
namespace TrustYourDoctor.StorySystem {
  public static class EventResults {
    public const string Positive = "positive", Negative = "negative";
  }
}
