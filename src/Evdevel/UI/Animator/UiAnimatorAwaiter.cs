/*
 * A coroutine yield instruction that stays pending until the UIAnimator raises onAnimationEnd.
 * Unity polls keepWaiting each frame.
 */
using UnityEngine;

namespace Evdevel.UI.Animator
{
    public class UiAnimatorAwaiter : CustomYieldInstruction
    {
        private bool waiting;

        public override bool keepWaiting => waiting;

        public UiAnimatorAwaiter(UIAnimator uiAnimator)
        {
            // When the animator is not playing at construction, waiting stays false and the yield
            // returns at once.
            if (uiAnimator.IsPlaying == false)
            {
                return;
            }
            
            waiting = true;
            uiAnimator.onAnimationEnd += () =>
                                         {
                                             waiting = false;
                                         };
        }

        public static UiAnimatorAwaiter Await(UIAnimator uiAnimator)
        {
            return new UiAnimatorAwaiter(uiAnimator);
        }
    }
}
