/*
 * Comparison results with CompareTo-style signs: Less is -1, Equal 0, Greater 1.
 */
namespace TrustYourDoctor.Core.ALS
{
	public enum TransitionEquation
	{
		Less = -1,
		Equal = 0,
		Greater = 1
	}
}
