/*
 * Rain scene environment. On Start it plays the rain sound and ties its "Intensity" parameter to
 * door events: 0.9 when the door is open, 0 when it is closed. Each frame it counts down a random
 * interval between flashMinRate and flashMaxRate. When the interval has run out and no flash is
 * running, it picks a random FlashInfo, drives every child FlashLight along that flash's curve and
 * plays its thunder 1 or 2 seconds later. OnDestroy stops and removes the rain sound and
 * unsubscribes from door events.
 */
using System;
using System.Collections;
using MiteZa.Extensions;
using MiteZa.GameModules;
using Evdevel.Extensions;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Weather.Environments
{
    public class RainEnvironment : MonoBehaviour
    {
        [Header("Rain")]
        [SerializeField] private FMODUnity.EventReference rainSounds;
        
        [Header("Flash")]
        [SerializeField] private float flashMinRate;
        [SerializeField] private float flashMaxRate;
        /// <summary>
        /// Gathered in Start from child objects. All are driven with the same value.
        /// </summary>
        private FlashLight[] flashLights;
        
        /// <summary>
        /// Seconds until the next flash may start. It keeps counting below zero while a flash is
        /// still running.
        /// </summary>
        private float flashTimer;
        /// <summary>
        /// Non-null while a flash is running. It prevents a second flash from overlapping.
        /// </summary>
        private Coroutine flashCoroutine;
        
        /// <summary>
        /// One flash variant: intensity curve, peak intensity, duration and thunder sound.
        /// </summary>
        [Serializable]
        private class FlashInfo
        {
            public AnimationCurve flashCurve;
            public float maxFlashIntensity;
            public float flashDuration;
            public FMODUnity.EventReference flashSound;
        }

        [SerializeField] private FlashInfo[] flashInfos;

        private void Start()
        {
            flashLights = GetComponentsInChildren<FlashLight>();
            flashTimer = UnityEngine.Random.Range(flashMinRate, flashMaxRate);
            
            // GetSound may return null, in which case no rain is played.
            AudioManager.instance.TransitionManager.GetSound(rainSounds)?.Play();
            
            var eventsBus = GameModulesHandler.GameModules.GetModule<EventsBus.EventGameModule>().VisitorEventBus;

            eventsBus.OnDoorClosed += OnDoorClose;
            eventsBus.OnDoorOpened += OnDoorOpen;
        }

        private void OnDoorOpen()
        {
            SetRainSoundIntensity(0.9f);
        }

        private void OnDoorClose()
        {
            SetRainSoundIntensity(0);
        }

        private void SetRainSoundIntensity(float intensity)
        {
            // The parameter is changed only if the rain sound is still registered.
            if (AudioManager.instance.TransitionManager.TryGetSound(rainSounds, out var sound))
            {
                sound.audioInstance.setParameterByName("Intensity", intensity);
            }
        }

        private void OnDestroy()
        {
            // The rain sound is stopped and removed, so it does not outlive the environment.
            if (AudioManager.instance.TransitionManager.TryGetSound(rainSounds, out var sound))
            {
                sound.Stop(true);
                AudioManager.instance.TransitionManager.RemoveSound(rainSounds);
            }

            // TryGetModule is used because the events module may already be gone during teardown.
            if (GameModulesHandler.GameModules.TryGetModule(out EventsBus.EventGameModule eventGameModule))
            {
                var eventsBus = eventGameModule.VisitorEventBus;
                eventsBus.OnDoorClosed -= OnDoorClose;
                eventsBus.OnDoorOpened -= OnDoorOpen;
            }
        }
        
        private void Update()
        {
            flashTimer -= Time.deltaTime;

            // A flash starts only once the timer has run out and the previous flash has finished.
            if (!(flashTimer <= 0) || flashCoroutine != null) return;
            Flash();
        }

        private void OnValidate()
        {
            // Raises the maximum to the minimum when they are set the wrong way round, so the
            // random range stays valid.
            if (flashMaxRate < flashMinRate)
            {
                flashMaxRate = flashMinRate;
                return;
            }

            if (flashMinRate > flashMaxRate)
            {
                flashMinRate = flashMaxRate;
            }
        }

        private void Flash()
        {
            FlashInfo flashInfo = flashInfos.GetRandom();
            flashCoroutine = StartCoroutine(EFlash(flashInfo));
            StartCoroutine(EFlashSound(flashInfo));
            // The next interval starts counting when this flash starts. If the interval is shorter
            // than the flash, the next flash waits for this one to end.
            flashTimer = UnityEngine.Random.Range(flashMinRate, flashMaxRate);
        }

        private IEnumerator EFlash(FlashInfo flashInfo)
        {
            float startTime = Time.time;
            float endTime = startTime + flashInfo.flashDuration;

            while (Time.time <= endTime)
            {
                // The curve is sampled at the current time normalised over the flash's start and
                // end, then scaled by the peak intensity.
                float normTime = Time.time.Normalized(startTime, endTime);

                float curveValue = flashInfo.flashCurve.Evaluate(normTime);

                SetFlashIntensity(curveValue * flashInfo.maxFlashIntensity);
                
                yield return null;
            }
            
            // Lights are reset to 0 after the loop so they do not stay at the last sampled value.
            SetFlashIntensity(0f);

            flashCoroutine = null;
        }

        private IEnumerator EFlashSound(FlashInfo flashInfo)
        {
            // Unity's integer Random.Range excludes the maximum, so thunder comes 1 or 2 seconds
            // after the flash starts.
            yield return new WaitForSeconds(UnityEngine.Random.Range(1,3));
            AudioManager.instance.TransitionManager
                .GetSound(flashInfo.flashSound, false, false, true).Play(Vector3.up * 10f);
        }

        private void SetFlashIntensity(float argIntensity)
        {
            // Every light gets the same value, and each one scales it by its own multiplier.
            foreach (var flashLight in flashLights)
            {
                flashLight.UpdateIntensity(argIntensity);
            }
        }
    }
}
