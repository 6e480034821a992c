/*
 * Nightmare-mode variant of the killer threat. Its activation countdown runs in Update on seconds
 * of darkness, while lightIsOn is false, and is not scaled by the time module. Once active, it
 * raises or lowers its value by light state, plays a discovery sound when the lights come on past
 * a threshold, and deactivates at 0 or on a patient's death. Reaching 1 disables input, fixes the
 * camera on its default view and plays KillerEndingWidget, then advances the day state machine
 * instead of starting an ending.
 */
using System;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using FMODUnity;
using TrustYourDoctor.Core;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.MainMenu;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using AnalyticsGameModule = MiteZa.AnalyticsModule.AnalyticsGameModule;
using Random = UnityEngine.Random;

namespace TrustYourDoctor.Runtime.Creatures
{
    public class NightmareModeKillerCreature : KillerCreature
    {
        /// <summary>
        /// Minimum killerValue at the moment the lights come on for the discovery sound to play, at
        /// most once per activation.
        /// </summary>
        [SerializeField] 
        private float killerDiscoveryValue = .1f;        
        [SerializeField]
        float killerValue;

        [SerializeField] 
        float increaseSpeed;
        
        [SerializeField] 
        float decreaseSpeed;

        /// <summary>
        /// Activation delay bounds in seconds of darkness; the int Random.Range excludes the
        /// maximum, so 20 and 40 give 20 to 39 seconds.
        /// </summary>
        [SerializeField] 
        int minActivationRate;
        
        [SerializeField] 
        int maxActivationRate;
        
        [SerializeField]
        private FMODUnity.EventReference discoverySound;
        
        /// <summary>
        /// Guards the game-over sequence so it runs once even while killerValue stays at or above
        /// 1.
        /// </summary>
        private bool _isGameOver;
    
        //Activation

        private bool isDiscovered;
        /// <summary>
        /// Light state seeded from the lighting module on enable and updated by switch and finish
        /// events; it drives both the activation countdown and the direction the value moves.
        /// </summary>
        private bool lightIsOn;
        private float nextActivationTimer;

        public override bool DemandsSacrifice => IsActive;

        /// <summary>
        /// Subscribes to light switch, light finish and visitor arrival, and rolls the first
        /// countdown without the time-scale factor.
        /// </summary>
        private void OnEnable()
        {
            var eventsBusModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventsBusModule.LightingEventBus.OnLightSwitch += OnLightSwitch;
            eventsBusModule.LightingEventBus.OnLightFinished += OnLightFinish;
            eventsBusModule.VisitorEventBus.VisitorArrived += OnVisitorArrived;
            nextActivationTimer = Random.Range(minActivationRate, maxActivationRate);
            var lightModule = GameModulesHandler.GameModules.GetModule<LightingGameModule>();
            lightIsOn = lightModule.GetCommunalState;
        }

        private void OnDisable()
        {
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule gameModule))
            {
                gameModule.LightingEventBus.OnLightSwitch -= OnLightSwitch;
                gameModule.LightingEventBus.OnLightFinished -= OnLightFinish;
                gameModule.VisitorEventBus.VisitorArrived -= OnVisitorArrived;
            }
        }

        protected override void OnActivate()
        {
            isDiscovered = false;
            Debug.Log($"Killer {GetType()} activated");
            killerValue = 0;
            InvokeOnValueChanged(killerValue);
            
        }
        
        /// <summary>
        /// Switching on with killerValue at or above the threshold plays the discovery sound once
        /// per activation; switching off only records the state.
        /// </summary>
        private void OnLightSwitch(bool argLightOn)
        {
            lightIsOn = argLightOn;
            if (argLightOn)
            {
                if (!isDiscovered && killerValue >= killerDiscoveryValue)
                {
                    isDiscovered = true;
                    AudioManager.instance.TransitionManager.GetSound(discoverySound, false, false, false, true)?.Play(false);
                }
            }
        }

        /// <summary>
        /// A finished light counts as a switch to off, so the threat grows or counts down as it
        /// does in darkness.
        /// </summary>
        private void OnLightFinish()
        {
            OnLightSwitch(false);
        }
        
        private void RemoveSound()
        {
            if (AudioManager.instance)
            {
                AudioManager.instance.TransitionManager.RemoveSound(discoverySound);
            }
        }
        /// <summary>
        /// Clears the threat value and notifies listeners, removes the discovery sound while the
        /// event module is present, and rerolls the countdown in seconds for the next activation.
        /// </summary>
        protected override void OnDeactivate()
        {
            Debug.Log("Killer deactivated");
            killerValue = 0;
            InvokeOnValueChanged(killerValue);
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule gameModule))
            {
                gameModule.VisitorEventBus.OnVisitorDead -= OnVisitorDead;
                RemoveSound();
            }
            nextActivationTimer = Random.Range(minActivationRate, maxActivationRate);
        }

        /// <summary>
        /// Empty override that does not call the base, so cheats have no effect on this variant.
        /// </summary>
        public override void OnCheat()
        {
        }

        /// <summary>
        /// While inactive, the countdown drops by real seconds only in darkness and activation
        /// happens at 0; light pauses the countdown without resetting it.
        /// </summary>
        private void Update()
        {
            if (!IsActive)
            {
                if (!lightIsOn)
                {
                    nextActivationTimer -= Time.deltaTime;
                    if (nextActivationTimer <= 0)
                    {
                        Activate();
                    }
                }
                return;
            }
            
            // Example: with increaseSpeed 0.1 and killerTimeScale 1, the value climbs from 0 to 1
            // after 10 seconds of darkness.
            if (lightIsOn)
            {
                killerValue -= decreaseSpeed * killerTimeScale * Time.deltaTime;
            }
            else
            {
                killerValue += increaseSpeed * killerTimeScale * Time.deltaTime;
            }
            killerValue = Mathf.Clamp(killerValue, 0, MaxValue);
            InvokeOnValueChanged(killerValue);
                
            if (killerValue <= 0)
            {
                Deactivate();
            }
            
            // Disables input, then unlocks the camera, focuses it on the default point and locks
            // it again, so it stays there while KillerEndingWidget plays.
            if (killerValue >= 1 && !_isGameOver)
            {
                _isGameOver = true;
                var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
                inputModule.InputEnabled = false;
                var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
                cameraModule.isLocked = false;
                cameraModule.FocusCamera(FixedCamera.FocusPointsType.Default);
                cameraModule.isLocked = true;
                var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
                uiModule.ShowWidgetAtOnce("KillerEndingWidget");
                uiModule.GetWidget("KillerEndingWidget", out Widget killerEndingWidget);
                // Once the widget's animator stops playing, ToEndingState advances the day state
                // machine.
                this.DoAfterConditionIsTrue(() => !killerEndingWidget.uiAnimator.IsPlaying,
                    ToEndingState);
            }
            
        }

        /// <summary>
        /// Moves the day state machine to its next state; the machine itself decides which state
        /// follows.
        /// </summary>
        private void ToEndingState()
        {
            GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState();
        }
        
        /// <summary>
        /// Attaches OnVisitorDead to each arriving patient's death event, so a patient dying ends
        /// the current activation.
        /// </summary>
        private void OnVisitorArrived(IVisitor argVisitor)
        {
            if (argVisitor is PatientModel patient)
            {
                patient.OnDeath += OnVisitorDead;
            }
        }
        private void OnVisitorDead()
        {
            Deactivate();
        }
    }
}
