/*
 * Playback modes for UI animator tweens; OneShot is an alias with the same value as Single.
 */
namespace Evdevel.UI.Animator
{
	public enum AnimationType
	{
		Single,
		PingPong,
		Loop,
		OneShot = Single
	}
}
