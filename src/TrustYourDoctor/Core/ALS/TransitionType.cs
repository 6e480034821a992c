/*
 * Three transition behaviors: stop then move, fade out then move, or wait for fadeout.
 */
namespace TrustYourDoctor.Core.ALS
{
	public enum TransitionType
	{
		StopAndMoveNext,
		FadeoutAndMoveNext,
		WaitForFadeout
	}
}
