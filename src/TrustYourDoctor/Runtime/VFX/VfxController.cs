/*
 * Plays a particle effect with an optional start delay and an optional delayed sound. It reports
 * IsPlaying from the call until the particle system stops. On stop it deactivates its object and
 * invokes the callback given to the last PlayEffect call once.
 */
using System;
using MiteZa.Extensions;
using UnityEngine;

namespace TrustYourDoctor.Runtime.VFX
{
    public class VfxController : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _particleSystem;
        [SerializeField] private FMODUnity.EventReference particleSound;

        [SerializeField] private float effectDelay;
        [SerializeField] private float soundPlayDelay;

        /// <summary>
        /// Only one callback is kept. Calling PlayEffect again before the stop replaces the earlier
        /// one.
        /// </summary>
        private Action onComplete;
        private bool isPlaying;

        public bool IsPlaying => isPlaying;

        public void PlayEffect(Action onComplete = null)
        {
            gameObject.SetActive(true);
            this.onComplete = onComplete;
            // Marked as playing at once, even while the start delay runs, so a pool will not pick
            // it again.
            isPlaying = true;
            if (effectDelay<=0)
            {
                Play();
            }
            else
            {
                this.DoAfterTime(effectDelay, Play);
            }
        }

        private void Play()
        {
            _particleSystem.Play();
            if (!particleSound.IsNull)
            {
                // The sound delay counts from particle start. For example, an effectDelay of 0.5
                // with a soundPlayDelay of 0.3 plays the sound 0.8 s after PlayEffect.
                if (soundPlayDelay <= 0)
                {
                    PlaySound();
                }
                else
                {
                    this.DoAfterTime(soundPlayDelay, () =>
                    {
                        PlaySound();
                    });
                }
            }
           
        }

        /// <summary>
        /// Unity sends this message when the particle system stops and its stop action is set to
        /// Callback.
        /// </summary>
        private void OnParticleSystemStopped()
        {
            gameObject.SetActive(false);
            isPlaying = false;
            onComplete?.Invoke();
            // Cleared so the callback runs only once per play.
            onComplete = null;
        }

        private void PlaySound()
        {
            AudioManager.instance.TransitionManager
                .GetSound(particleSound)
                .Play(transform.position);
        }
    }
}
