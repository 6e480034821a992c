/*
 * A queued menu character driven by MainMenuAnimator: it stores its current and next path
 * positions and plays a Spine walk loop sped up so a set number of cycles fill the move time, then
 * switches to an idle loop.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using TrackEntryDelegate = Spine.AnimationState.TrackEntryDelegate;

public class MainMenuPerson : MonoBehaviour
{
	[SerializeField]
	private SkeletonGraphic skeletonGraphic;
	[SerializeField]
	private string walkAnimName;
	[SerializeField]
	private string idleAnimName;

	[HideInInspector]
	public float currentDist;
	[HideInInspector]
	public float nextdist;
	[HideInInspector]
	public RectTransform rectTransform;

	public float NextDist
	{
		get => nextdist;
		// Clamped to 0–1, the path range, so the front person's target never goes past the door.
		set => nextdist = Mathf.Clamp01(value);
	}


	private Spine.Animation walkAnim, idleAnim;

	private float timeScale;
	private int requriedCycles, walkCycles;


	private void Awake()
	{
		rectTransform = transform as RectTransform;
		walkAnim = skeletonGraphic.SkeletonData.FindAnimation(walkAnimName);
		idleAnim = skeletonGraphic.SkeletonData.FindAnimation(idleAnimName);
	}

	public void SetTimeScaleToDuration(float duration, int cycles)
	{
		// Stores the cycle count too. Example: 3 cycles of a 0.8 s walk over a 1.2 s move gives
		// time scale 3 × 0.8 / 1.2 = 2. Relies on Awake having found walkAnim.
		timeScale = (requriedCycles = cycles) * walkAnim.Duration / duration;
	}

	public void Walk()
	{
		var animationState = skeletonGraphic.AnimationState;
		animationState.ClearTrack(0);
		TrackEntry trackEntry = animationState.SetAnimation(0, walkAnim, true);
		trackEntry.TimeScale = timeScale;
		// The Complete handler counts finished loops; the counter restarts for each walk.
		trackEntry.Complete += WalkCycle;
		this.walkCycles = 0;
	}
	
	private void WalkCycle(TrackEntry trackEntry)
	{
		this.walkCycles++;
		// After the required number of loops the walk track is cleared and idle plays on loop.
		if (this.walkCycles < requriedCycles)
		{
			return;
		}
		var animationState = skeletonGraphic.AnimationState;
		animationState.ClearTrack(0);
		animationState.SetAnimation(0, idleAnim, true);
	}
}
