/*
 * Plays an FMOD sound event in a loop as a sanity anomaly. After a delay the sound starts near the
 * camera's default focus point, stops after a set duration, and the cycle repeats until the
 * controller is hidden or interrupted. The asset creates a new Controller for each request, and
 * every controller reads the delay, duration and event from that asset. Each step is scheduled
 * with DoAfterTime on the GameModuleManager singleton, and the last returned coroutine is kept so
 * Hide can stop the chain.
 */
using System;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using FMODUnity;
using TrustYourDoctor.Core.SanitySystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/Anomaly/AmbientSoundAnomalyProvider")]
    public class AmbientSoundAnomaly : AnomalyProvider
    {
        /// <summary>
        /// Base wait in seconds before each playback.
        /// </summary>
        [SerializeField] 
        private float delaySeconds = 10f;

        /// <summary>
        /// Base playback length in seconds before the sound is stopped.
        /// </summary>
        [SerializeField] 
        private float durationSeconds = 10f;
        
        [SerializeField] 
        private EventReference sound;
            
        public override AnomalyController GetAnomalyController()
        {
            return new Controller(this);
        }

        private class Controller: AnomalyController
        {
            /// <summary>
            /// Holds only the most recently scheduled step, which is the one still pending, so
            /// stopping it breaks the loop.
            /// </summary>
            private Coroutine coroutine;
            
            /// <summary>
            /// These are properties, so each read draws a new RandomAround value and every cycle
            /// gets its own wait and play time.
            /// </summary>
            private float WaitDuration => ((AmbientSoundAnomaly)BoundProvider).delaySeconds.RandomAround(0.2f);
            private float PlayDuration => ((AmbientSoundAnomaly)BoundProvider).durationSeconds.RandomAround(0.2f);
            private EventReference Sound => ((AmbientSoundAnomaly)BoundProvider).sound;
            
            /// <summary>
            /// Starts true, so Hide on a controller that was never activated does nothing; it is
            /// set false only once a loop starts.
            /// </summary>
            private bool end = true;
            
            public Controller(AnomalyProvider root) : base(root)
            {
            }
            
            public override void BeginActivationProcess(Action<AnomalyEndResult> onComplete)
            {
                EventReference soundLocal = ((AmbientSoundAnomaly)BoundProvider).sound;
                // Without an event nothing is scheduled and onComplete is not called.
                if (soundLocal.IsNull)
                    return;
                
                end = false;
                Wait();
                // Success is reported as soon as the first wait is scheduled, before any sound
                // plays.
                onComplete?.Invoke(AnomalyEndResult.Success);
            }

            private void Wait()
            {
                coroutine = Singleton<GameModuleManager>.Instance.DoAfterTime(WaitDuration, Play);
            }

            private void Play()
            {
                // The sound plays one world unit along +Z from the default focus point of the
                // camera module.
                AudioManager.instance.TransitionManager.GetSound(Sound).Play(GameModulesHandler.GameModules.GetModule<CameraModule>().GetFocusPoint(FixedCamera.FocusPointsType.Default).point.position + Vector3.forward);
                coroutine = Singleton<GameModuleManager>.Instance.DoAfterTime(PlayDuration, Fade);
            }

            private void Fade()
            {
                // Fade only stops the sound and leaves removal to Hide, then schedules the next
                // wait.
                if (AudioManager.instance.TransitionManager.TryGetSound(Sound, out AudioData soundData))
                    soundData.Stop();
                Wait();
            }

            public override void Interrupt()
            {
                Hide();
            }

            public override void Hide()
            {
                // This guard makes repeated Hide or Interrupt calls do nothing.
                if (end)
                    return;
                end = true;
                EventReference soundLocal = ((AmbientSoundAnomaly)BoundProvider).sound;
                if (AudioManager.instance.TransitionManager.TryGetSound(soundLocal, out AudioData soundData))
                {
                    soundData.Stop();
                    AudioManager.instance.TransitionManager.RemoveSound(soundLocal);
                }
                if(coroutine != null)
                    Singleton<GameModuleManager>.Instance?.StopCoroutine(coroutine);
            }
        }
    }
}
