/*
 * Plays the Spine door animation at Awake and again after a random unscaled delay between the min
 * and max times, rescheduling itself every time. OnDestroy stops this component's coroutines.
 */
using MiteZa.Extensions;
using Spine.Unity;
using UnityEngine;

public class MenuDoorAnim : MonoBehaviour
{
	[SerializeField]
	private SkeletonGraphic doorSkeleton;
	[SerializeField]
	private float minDoorOpenTime;
	[SerializeField]
	private float maxDoorOpenTime;

	private Spine.Animation doorAnim;
	
	private void Awake()
	{
		doorAnim = doorSkeleton.SkeletonData.FindAnimation("animation");
		DoDoorOpen();
	}
	
	private void OnDestroy()
	{
		StopAllCoroutines();
	}

	private void DoDoorOpen()
	{
		doorSkeleton.AnimationState.AddAnimation(0, doorAnim, false, 0f);
		this.DoAfterUnscaledTime(Random.Range(minDoorOpenTime, maxDoorOpenTime), DoDoorOpen);
	}
}
