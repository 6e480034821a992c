/*
 * Plays a named Spine animation on a bound SkeletonGraphic in step with tween progress, advancing
 * its animation state by hand.
 */
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;
using Animation = Spine.Animation;

namespace Evdevel.UI.Animator
{
    public class SpineAnimationTween : ITween
    {
        public string animationName;
        
        /// <summary>
        /// Animation seconds reached on the previous call. Each call advances the state by the
        /// difference.
        /// </summary>
        private float lastTime;
        public string bindingKey;
        
        public string BindingKey
        {
            get => bindingKey;
            set => bindingKey = value;
        }

        public void UpdateTween(float time, UIAnimator animator, TweenNode tweenNode)
        {
            Binding binding = animator.GetBindingByKey(BindingKey);
            if (binding != null)
            {
                if (binding.bindObject.graphic is SkeletonGraphic skeletonGraphic)
                {
                    // First throws InvalidOperationException when no animation has this name.
                    Animation animation =
                        skeletonGraphic.Skeleton.Data.Animations.First(x => x.Name == animationName);

                    float animationTimer = time * animation.Duration;
                    if (skeletonGraphic.AnimationState.GetCurrent(0) == null)
                    {
                        // Track 0 is set only when empty, so the animation starts once without
                        // looping and later calls just advance it.
                        skeletonGraphic.AnimationState.SetAnimation(0, animation, false);
                    }

                    float delta = animationTimer - lastTime;

                    lastTime = animationTimer;
                    // For a 2 second animation, progress 0.25 then 0.5 gives times 0.5 and 1.0, so
                    // Update advances 0.5 seconds; ApplyAnimation then poses the skeleton.
                    skeletonGraphic.AnimationState.Update(delta);
                    skeletonGraphic.ApplyAnimation();
                }
            }
        }
    }
}
