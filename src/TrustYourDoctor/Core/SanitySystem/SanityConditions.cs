/*
 * Abstract base for sanity conditions; subclasses supply only Evaluate.
 */
using TrustYourDoctor.GameConditions;

namespace TrustYourDoctor.Core.SanitySystem
{
	public abstract class SanityConditions : ICondition
	{
		public abstract bool Evaluate();
	}
}
