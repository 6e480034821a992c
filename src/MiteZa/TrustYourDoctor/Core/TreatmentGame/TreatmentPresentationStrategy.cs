/*
 * Decides which score delta and score value are shown; a null result hides that update, and the
 * truthful variant passes both through unchanged.
 */
namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
	public abstract class TreatmentPresentationStrategy
	{
		public abstract float? ScoreChangedStrategy(float input);
		public abstract float? ScoreValueStrategy(float input);
	}

	public class TruthfulTreatmentStrategy : TreatmentPresentationStrategy
	{
		public override float? ScoreChangedStrategy(float input)
		{
			return input;
		}

		public override float? ScoreValueStrategy(float input)
		{
			return input;
		}
	}
}
