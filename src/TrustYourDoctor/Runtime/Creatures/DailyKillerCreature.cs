/*
 * Runs the daily killer threat. While inactive, it counts down on each minute update during which
 * the lighting module's communal state is off, and it activates when the countdown reaches zero.
 * While active, Update raises a value in darkness and lowers it in light every frame, deactivates
 * the threat when the value falls to 0, and starts the killer ending once it reaches 1. Light and
 * visitor events from the event bus feed this loop: switching the lights on past a threshold plays
 * a discovery sound once per activation, and the death of any arrived patient deactivates the
 * threat.
 */
using System;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.MainMenu;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using Random = UnityEngine.Random; 

namespace TrustYourDoctor.Runtime.Creatures
{
    public class DailyKillerCreature : KillerCreature
    {
        /// <summary>
        /// Value killerValue must have reached when the lights are switched on for the discovery
        /// sound to play; with the default .1, switching on at 0.05 plays nothing.
        /// </summary>
        [SerializeField] 
        private float killerDiscoveryValue = .1f;  
        /// <summary>
        /// Current threat level, reset to 0 on activation and deactivation and clamped to
        /// 0..MaxValue in Update; it is serialized, so it shows in the inspector.
        /// </summary>
        [SerializeField]
        float killerValue;

        /// <summary>
        /// Rate per second at which killerValue rises while the lights are off, multiplied by
        /// killerTimeScale.
        /// </summary>
        [SerializeField] 
        float increaseSpeed;
        
        /// <summary>
        /// Rate per second at which killerValue falls while the lights are on, multiplied by
        /// killerTimeScale.
        /// </summary>
        [SerializeField] 
        float decreaseSpeed;

        /// <summary>
        /// Bounds for the activation countdown; Random.Range with ints excludes the maximum, so 30
        /// and 60 give 30 to 59 before the result is multiplied by the time module's
        /// normalizedTimeScale.
        /// </summary>
        [SerializeField] 
        int minActivationRate;
        
        [SerializeField] 
        int maxActivationRate;

        [SerializeField]
        private FMODUnity.EventReference discoverySound;
        
        /// <summary>
        /// Set once the ending has begun, so the ending sequence is not restarted on later frames
        /// while killerValue stays at 1 or above.
        /// </summary>
        private bool _isEndingStarted;
    
        //Activation

        private bool isDiscovered;
        /// <summary>
        /// Mirror of the light state, seeded from the lighting module on enable and updated by
        /// OnLightSwitch; it decides whether Update raises or lowers killerValue.
        /// </summary>
        private bool lightIsOn;
        /// <summary>
        /// Countdown to the next activation. OnGameTick lowers it by the value each minute update
        /// passes in, and it is rerolled on enable and on every deactivation.
        /// </summary>
        private float nextActivationTimer;

        public override bool DemandsSacrifice => IsActive;

        /// <summary>
        /// Subscribes to minute, light and visitor events and seeds the countdown and light state;
        /// OnDisable removes the same three handlers.
        /// </summary>
        private void OnEnable()
        {
            var eventsBusModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventsBusModule.TimeEventBus.OnMinuteUpdated += OnGameTick;
            eventsBusModule.LightingEventBus.OnLightSwitch += OnLightSwitch;
            eventsBusModule.VisitorEventBus.VisitorArrived += OnVisitorArrived;
            var timeModule = GameModulesHandler.GameModules.GetModule<TimeGameModule>();
            nextActivationTimer = Random.Range(minActivationRate, maxActivationRate) * timeModule.normalizedTimeScale;
            var lightModule = GameModulesHandler.GameModules.GetModule<LightingGameModule>();
            lightIsOn = lightModule.GetCommunalState;
        }

        private void OnDisable()
        {
            // TryGetModule lets disabling work even when the event module is already gone, whereas
            // OnEnable uses GetModule and expects it to exist.
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule gameModule))
            {
                gameModule.TimeEventBus.OnMinuteUpdated -= OnGameTick;
                gameModule.LightingEventBus.OnLightSwitch -= OnLightSwitch;
                gameModule.VisitorEventBus.VisitorArrived -= OnVisitorArrived;
            }
        }

        /// <summary>
        /// Starts each activation undiscovered and at zero, and notifies listeners of the reset
        /// value.
        /// </summary>
        protected override void OnActivate()
        {
            isDiscovered = false;
            Debug.Log("Killer activated");
            killerValue = 0;
            InvokeOnValueChanged(killerValue);
            
        }
        
        /// <summary>
        /// Only a switch to on can trigger discovery; a switch to off just records the state, so
        /// Update starts raising killerValue.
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
        private void RemoveSound()
        {
            if (AudioManager.instance)
            {
                AudioManager.instance.TransitionManager.RemoveSound(discoverySound);
            }
        }
        /// <summary>
        /// Resets the threat and notifies listeners. It drops the discovery sound only while the
        /// event module is still present, then rolls a fresh countdown, so the next activation
        /// waits a new random number of minutes.
        /// </summary>
        protected override void OnDeactivate()
        {
            Debug.Log("Killer deactivated");
            killerValue = 0;
            InvokeOnValueChanged(killerValue);
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule gameModule))
            {
                RemoveSound();
            }
            var timeModule = GameModulesHandler.GameModules.GetModule<TimeGameModule>();
            nextActivationTimer = Random.Range(minActivationRate, maxActivationRate) * timeModule.normalizedTimeScale;
        }

        public override void OnCheat()
        {
            base.OnCheat();
            // A negative countdown plus a direct Activate call makes the cheat start the threat at
            // once instead of waiting for the next minute update.
            nextActivationTimer = -1;
            Activate();
        }

        /// <summary>
        /// Drives the active threat every frame; the countdown while inactive is handled in
        /// OnGameTick instead.
        /// </summary>
        private void Update()
        {
            if (IsActive)
            {
                if (lightIsOn)
                {
                    // Example: with decreaseSpeed 0.2 and killerTimeScale 1, a value of 0.5 drains
                    // to 0 after 2.5 seconds of light.
                    killerValue -= decreaseSpeed * killerTimeScale * Time.deltaTime;
                }
                else
                {
                    killerValue += increaseSpeed * killerTimeScale * Time.deltaTime;
                }
                killerValue = Mathf.Clamp(killerValue, 0, MaxValue);
                InvokeOnValueChanged(killerValue);
                
                // Reaching 0 ends the activation. Because activation starts at 0, a frame with the
                // lights on right after activation deactivates the threat immediately.
                if (killerValue <= 0)
                {
                    Deactivate();
                }
                
                // The ending triggers at 1 regardless of MaxValue. It locks the camera, shows
                // KillerEndingWidget at once, waits until that widget's animator stops, and then
                // asks the ending module for the killer ending, passing ToMainMenu as its
                // callback.
                if (killerValue >= 1 && !_isEndingStarted)
                {
                    _isEndingStarted = true;
                    var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
                    cameraModule.isLocked = true;
                    var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
                    uiModule.ShowWidgetAtOnce("KillerEndingWidget");
                    uiModule.GetWidget("KillerEndingWidget", out Widget killerEndingWidget);
                    this.DoAfterConditionIsTrue(() => !killerEndingWidget.uiAnimator.IsPlaying,
                        () =>
                        {  
                            var endingModule = GameModulesHandler.GameModules.GetModule<EndingModule>();
                            endingModule.StartEnding("KillerCreatureEnding", ToMainMenu);
                        }
                        );
                }
            }
            
        }

        /// <summary>
        /// Counts down only while inactive and while the lighting module reports its communal state
        /// as off; ticks with the lights on leave the countdown untouched.
        /// </summary>
        private void OnGameTick(int argGameTick)
        {
            if (IsActive) return;
            
            var lightingGameModule = GameModulesHandler.GameModules.GetModule<LightingGameModule>();
            if (lightingGameModule.GetCommunalState) return;

            // Example: with a countdown of 45, if each update passes 1, activation happens on the
            // 45th dark minute update.
            nextActivationTimer -= argGameTick;
            if (nextActivationTimer <= 0)
            {
                Activate();
            }
        }

        /// <summary>
        /// Callback handed to the ending module; it runs the return-to-main-menu action container
        /// and awaits it.
        /// </summary>
        private async void ToMainMenu()
        {
            var mainMenuModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            var toMainMenuAction = new ToMainMenuActionContainer();
            await toMainMenuAction.RunTask(null);
        }

        /// <summary>
        /// Attaches OnVisitorDead to the death event of each arriving patient, so a patient dying
        /// deactivates the threat.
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
