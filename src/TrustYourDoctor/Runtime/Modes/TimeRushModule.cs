/*
 * Drives time rush audio from countdown ticks: a clock ring in the last two seconds, a clock tick
 * in the last fifteen whose speed label rises as time runs out, and an ambient music intensity
 * label set from the remaining time. Flag fields track what is playing, so each sound starts or
 * stops only on a change, not on every tick.
 */
using System.Collections.Generic;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Modes
{
    public class TimeRushModule : EndlessBaseModule
    {
        /// <summary>
        /// -1 means no phase has been sent yet, so the first computed phase always differs and is
        /// applied.
        /// </summary>
        private int currentTickPhase = -1;
        private int currentMusicPhase = -1;
        private bool gameOver;
        private bool ringing;
        private bool clockTicking;
        /// <summary>
        /// Labels sent to the audio parameters, keyed by phases 1 to 3.
        /// </summary>
        private Dictionary<int, string> musicPhases = new Dictionary<int, string>() {{1, "Phase 1"}, {2, "Phase 2"}, {3, "Phase 3"}};

        public override void Start()
        {
            base.Start();

            GameModulesHandler.GlobalModules.GetModule<UIModule>().ShowWidget("TimeRushUI");
            GameModulesHandler.GameModules.GetModule<CountdownModule>().OnCountdownTick += OnTimeTick;

            var audio = AudioManager.instance;
            // Both clock sounds stop immediately on a transition to the main menu, in addition to
            // their pause behaviour.
            audio.TransitionManager.GetSound(audio.references.timeRushClockTick).SetPauseUnpauseBehaviour()
                .SetTransitionBehaviour(AudioTransitionState.MainMenu,
                    AudioTransitionBehaviour.StopImmediate);
            audio.TransitionManager.GetSound(audio.references.timeRushClockRing).SetPauseUnpauseBehaviour()
                .SetTransitionBehaviour(AudioTransitionState.MainMenu,
                    AudioTransitionBehaviour.StopImmediate);
        }

        private void OnTimeTick(float argSeconds)
        {
            // Tick speed phase: 5 seconds or less gives 3, up to 10 gives 2, and anything above
            // gives 1.
            int GetTickPhase(float _time)
            {
                if (_time <= 5)
                {
                    return 3;
                }

                if (_time <= 10)
                {
                    return 2;
                }

                return 1;
            }
            
            if (argSeconds <= 2)
            {
                if (!ringing)
                {
                    ringing = true;
                    if (AudioManager.instance.TransitionManager.TryGetSound(
                            AudioManager.instance.references.timeRushClockRing, out var clockRing))
                    {
                        clockRing.Play();
                    }
                }
            }
            else if (ringing)
            {
                // Rising back above 2 seconds stops the ring, so it can start again later.
                ringing = false;
                if (AudioManager.instance.TransitionManager.TryGetSound(
                        AudioManager.instance.references.timeRushClockRing, out var clockRing))
                {
                    clockRing.Stop();
                }
            }
            
            if (argSeconds <= 15)
            {
                if (AudioManager.instance.TransitionManager.TryGetSound(
                        AudioManager.instance.references.timeRushClockTick, out var clockTick))
                {
                    if (!clockTicking)
                    {
                        clockTicking = true;
                        clockTick.Play();
                    }

                    // The label is sent only on a phase change: 12 seconds is phase 1, 8 is phase
                    // 2, 4 is phase 3.
                    var tickPhase = GetTickPhase(argSeconds);
                    if (tickPhase != currentTickPhase)
                    {
                        currentTickPhase = tickPhase;
                        clockTick.audioInstance.setParameterByNameWithLabel("Clock Speed",
                            currentTickPhase.ToString());
                    }

                    // gameOver makes this stop happen once; clockTicking stays true, so Play is
                    // not called again while time is at or below 15.
                    if (argSeconds <= 0 && !gameOver)
                    {
                        gameOver = true;
                        clockTick.Stop();
                    }
                }
            }
            else if (clockTicking)
            {
                clockTicking = false;
                if (AudioManager.instance.TransitionManager.TryGetSound(
                        AudioManager.instance.references.timeRushClockTick, out var clockTick))
                {
                    clockTick.Stop();
                }

                // Resetting the phase forces the speed label to be sent again the next time
                // ticking starts.
                currentTickPhase = -1;
            }

            // Music phase is ceil((60 - seconds) * 0.05) clamped to 1..3: 45 seconds gives 0.75,
            // so 1; 35 gives 1.25, so 2; 10 gives 2.5, so 3.
            var musicPhase = Mathf.Clamp(Mathf.CeilToInt((60f - argSeconds) * 0.05f), 1,
                3);

            if (musicPhase != currentMusicPhase)
            {
                currentMusicPhase = musicPhase;

                AudioManager.instance.TransitionManager.TryGetSound(
                    AudioManager.AmbientSoundGuid, out var ambientSound);
                Debug.Log($"Setting music phase to {musicPhase} ({musicPhases[musicPhase]})");
                ambientSound.audioInstance.setParameterByNameWithLabel("Intensity Time Rush", musicPhases[musicPhase]);
            }
        }
    }
}
