/*
 * Ends a story day. Entering reports the finished day, its coins and its sanity to analytics. Tick
 * waits at least one second, and until no visitor process is inside or outside, before fading the
 * screen and moving to a new MorningState. Leaving advances the day counter, announces it on the
 * day-flow bus and restores the default input profile.
 */
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.MiniEvents;
using TrustYourDoctor.Core.EndlessMode;
using TrustYourDoctor.Core.Utilities;

using MiteZa.SaveSystem;

using UnityEngine;
using TrustYourDoctor.Runtime;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.StorySystem;
using TrustYourDoctor.Core.InputSystem;
using MiteZa.Core.UI;
using MiteZa.AnalyticsModule;


namespace TrustYourDoctor.Core.DayTime
{
    [System.Serializable]
    public class NightState : DayState
    {
        /// <summary>
        /// Seconds that Tick counts down through Time.deltaTime before it checks for running
        /// visitor processes.
        /// </summary>
        private const float DefaultNightTimer = 1f;
        public override DayState nextState => new MorningState();

        private float _remainedTimer;
        /// <summary>
        /// Set when the fade starts, so later frames do not start another fade while it plays.
        /// </summary>
        private bool _startedFade;

        private CalendarRunner _calendarRunner;

        public override void Enter()
        {
            GameModulesHandler.GameModules.GetModule<TimeGameModule>().StartDayTimer(this);
            _remainedTimer = DefaultNightTimer;

            var gameVariables = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            var analyticsModule = GameModulesHandler.GlobalModules.GetModule<AnalyticsGameModule>();

            ProgressionEvent progressionEvent = new ProgressionEvent();
            progressionEvent.progressionStatus = ProgressionEvent.ProgressionStatus.Complete;
            // For example, day 3 gives the label Day_3, which is used for every event sent here.
            progressionEvent.progression1 = $"Day_{gameVariables.GetCurrentDay()}";
            analyticsModule.TriggerEvent(progressionEvent);

            DesignEvent designEvent = new DesignEvent($"Day_{gameVariables.GetCurrentDay()}", "Remained Money");
            designEvent.Value = gameVariables.GetCoins();
            analyticsModule.TriggerEvent(designEvent);
            // Sends the events collected so far; the sanity event below is triggered after this
            // call.
            analyticsModule.TriggerCollectedEvents();

            var sanityModule = GameModulesHandler.GameModules.GetModule<SanityModule>();
            designEvent = new DesignEvent($"Day_{gameVariables.GetCurrentDay()}", "Sanity");
            designEvent.Value = sanityModule.SanityValue;
            analyticsModule.TriggerEvent(designEvent);

            _startedFade = false;
        }
        public override void Tick()
        {
            _remainedTimer -= Time.deltaTime;
            // Once the timer has expired, the check repeats every frame until both visitor checks
            // are false.
            if (_remainedTimer <= 0)
            {
                var module = GameModulesHandler.GameModules.GetModule<VisitorModule>();
                if (module.HasInsideProcess() || module.HasOutsideProcess() || _startedFade)
                {
                    return;
                }
                _startedFade = true;

                var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
                // NextState runs only when the 1.5 fade completes, and only if the day-flow module
                // is still present.
                ScreenFade.GetWidget().FadeOut(1.5f, delegate { 
                    Debug.Log("Fade");
                    if(GameModulesHandler.GameModules.TryGetModule(out DayFlowGameModule flowModule))
                    {
                        Debug.Log("Next state");
                        flowModule.DayStateMachine.NextState();
                    }
                });
            }
        }
        public override void Exit()
        {
            var gameVariablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            gameVariablesModule.SetNextDay();
            // The day number is read again after SetNextDay, so the bus receives the new day.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().DayFlowEventsBus.InvokeDayIncreased(gameVariablesModule.GetCurrentDay());
            GameModulesHandler.GlobalModules.GetModule<InputModule>().SetInputProfileToDefault();
        }
    }
}
