using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evdevel.UI.Animator
{
    /// <summary>
    /// Plays one of its keyed UIAnimations at a time on the bound UI objects, advancing it every
    /// frame in Update. Time is unscaled, so widgets still animate while the game is paused.
    /// </summary>
    public class UIAnimator : MonoBehaviour
    {
        public List<UIAnimation> animations = new List<UIAnimation>();
        public List<Binding>     bindings   = new List<Binding>();

        /// <summary>
        /// Raised when a Single or OneShot animation reaches its end. It is not cleared
        /// afterwards and not raised for an animation cut short by another Play, so a handler set
        /// for one animation also fires at the end of the next unless it is reset.
        /// </summary>
        public Action onAnimationEnd;

        private float   animationTime;
        private Binding selfBinding;

        public UIAnimation CurrentAnimation { get; private set; }

        public bool IsPlaying { get; private set; }

        public bool HasAnimation(string key) => animations.Exists(x => x.key == key);

        /// <summary>
        /// Starts the animation from its beginning, replacing the one playing. The first frame is
        /// applied in the next Update, so handlers set right after Play still see its end.
        /// </summary>
        public void Play(string key)
        {
            UIAnimation animation = animations.Find(x => x.key == key);
            if (animation == null)
            {
                Debug.LogWarning($"UIAnimator on {name} has no animation \"{key}\"");
                return;
            }

            animation.animator = this;
            CurrentAnimation   = animation;
            animationTime      = 0;
            IsPlaying          = true;
        }

        /// <summary>
        /// The binding with that key. An empty key stands for this animator's own object.
        /// </summary>
        public Binding GetBindingByKey(string key)
        {
            foreach (Binding binding in bindings)
            {
                if (binding.key == key)
                {
                    return binding;
                }
            }

            if (string.IsNullOrEmpty(key))
            {
                return selfBinding ??= new Binding { key = key, bindObject = new Binding.BindingObject(gameObject) };
            }

            return null;
        }

        /// <summary>
        /// Stops the current animation where it is and raises onAnimationEnd once.
        /// </summary>
        public void OnCurrentAnimationEnd()
        {
            if (!IsPlaying)
            {
                return;
            }

            IsPlaying = false;
            onAnimationEnd?.Invoke();
        }

        private void Update()
        {
            if (!IsPlaying || CurrentAnimation == null)
            {
                return;
            }

            animationTime += Time.unscaledDeltaTime;

            UIAnimation animation = CurrentAnimation;
            float       duration  = animation.Duration;
            float       time      = animation.animationType switch
            {
                AnimationType.Loop     => duration > 0 ? animationTime % duration : 0,
                AnimationType.PingPong => duration > 0 ? duration - Math.Abs(animationTime % (2 * duration) - duration) : 0,
                _                      => animationTime
            };

            animation.UpdateAnimation(time);

            // A Single animation ends once its last node is over, unless UIAnimation has already
            // ended it as a OneShot. Loop and PingPong run until something else is played.
            if (IsPlaying && CurrentAnimation == animation && animation.animationType == AnimationType.Single
                && animationTime >= duration)
            {
                OnCurrentAnimationEnd();
            }
        }
    }
}
