/*
 * Plays one UIAnimator animation, chosen by animationKey, after a random delay. Awake finds the
 * animator and starts the delay coroutine, so it runs once per component.
 */
using System;
using System.Collections;
using Evdevel.UI.Animator;
using UnityEngine;
using Random = UnityEngine.Random;

public class AnimationStarter : MonoBehaviour{
          private UIAnimator animator;
          [SerializeField] private string animationKey;
          [SerializeField] private float minWaitTime;
          [SerializeField] private float maxWaitTime;

          private void Awake(){
                    if (animator == null){
                              animator = GetComponent<UIAnimator>();    
                    }
                    
                    StartCoroutine(EStartAnimation());
          }

          private IEnumerator EStartAnimation(){
                    // Float Random.Range includes both ends, so min 0.5 and max 2 gives a delay
                    // anywhere from 0.5 to 2 seconds; equal bounds give a fixed delay.
                    float waitTime = Random.Range(minWaitTime, maxWaitTime);

                    yield return new WaitForSeconds(waitTime);
                    
                    animator.Play(animationKey);
          }
}
