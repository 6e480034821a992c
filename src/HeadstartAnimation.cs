/*
 * On its first state entry, replays that state on layer 0 from the normalized time freezeTime, so
 * it starts part-way through.
 */
using System;
using UnityEngine;

public class HeadstartAnimation : StateMachineBehaviour{
	[SerializeField, Range(0f, 1f)] 
	private float freezeTime;

	private bool called;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if (called) return;
		called = true;
		animator.Play(stateInfo.shortNameHash, 0, freezeTime);

	}
}
