/*
 * Drives a repeating alarm animation on an Animator. BeginPlay marks it as playing, plays an
 * optional start sound and starts the clip. Each later Play call restarts the clip at half speed
 * until Loops repeats have been counted, and the call after that runs OnStop, which resets the
 * counter, restores normal speed and removes the start sound. Subclasses supply the clip name,
 * start offset, loop count and alarm type.
 */
using FMODUnity;
using TrustYourDoctor.Core.TimeModule;
using UnityEngine;

namespace TrustYourDoctor.Runtime.TimeVisuals
{
    public abstract class ClockAnimalAnimation : MonoBehaviour
    {
        [SerializeField]
        protected Animator _animator;
        
        [SerializeField]
        protected EventReference beginSound;
        
        int repeatCount;
        
        protected virtual float NormalizedTime => 0;
        protected virtual string AnimationName => null;
        protected virtual int Loops { get; } = 2;

        public bool Playing { get; protected set; }
        public virtual ClockAlarmType Type { get; }

        float animationSpeedSlow => 0.5f;
        float animationSpeedNormal => 1f;

        public virtual void Play()
        {
            // With the default Loops of 2, the first two Play calls replay the clip and the third
            // runs OnStop.
            if (repeatCount < Loops)
            {
                // Restarts the clip on layer 0 from the subclass's normalized offset, not from the
                // start.
                _animator.Play(AnimationName, 0, NormalizedTime);
                _animator.speed = animationSpeedSlow;
                repeatCount++;
                
                OnRepeat();
            }
            else
            {
                OnStop();
            }
        }

        public void Stop()
        {
            // Forces the next Play call into OnStop instead of another repeat; it does not halt
            // the Animator itself.
            repeatCount = Loops;
        }

        public virtual void BeginPlay()
        {
            Playing = true;
            if (!beginSound.IsNull)
            {
                AudioManager.instance.TransitionManager.GetSound(beginSound, false, false, false, true).Play(transform.position);
            }
                
            _animator.enabled = true;
            _animator.Play(AnimationName);
        }

        protected virtual void OnRepeat()
        {

        }

        protected virtual void OnStop()
        {
            // Resetting the counter gives a later cycle its full number of repeats.
            repeatCount = 0;

            _animator.speed = animationSpeedNormal;
            Playing = false;

            var sound = beginSound;
            if (AudioManager.instance.TransitionManager.TryGetSound(sound, out var data))
            {
                AudioManager.instance.TransitionManager.RemoveSound(sound);
            }
        }
    }
}
