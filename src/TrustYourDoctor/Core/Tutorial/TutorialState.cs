/*
 * Runs the tutorial part of a day. After a delay it shows a hint to click the door and knocks
 * every seven seconds until the door is used. A door interaction stops the knocking, hides the
 * hint and starts the tutorial story event's visitor process. When that visit ends, the day state
 * machine moves on to a new MorningState, and Exit only drops the door subscription.
 */
namespace TrustYourDoctor.Core.Tutorial
{
    using System.Collections;
    using Core.DayTime;
    using MiteZa.Core;
    using MiteZa.Core.Localization;
    using MiteZa.Core.UI;
    using MiteZa.GameModules;
    using InputSystem;
    using PatientAcceptance;
    using StorySystem.Events;
    using TrustYourDoctor.Runtime.EventsBus;
    using TrustYourDoctor.Runtime.StaticData;
    using UnityEngine;

    public class TutorialState : DayState
    {
        private readonly StoryEvent tutorialEvent;
        private Coroutine knockRoutine;

        public override DayState nextState => new MorningState(false);

        public TutorialState(StoryEvent tutorialEvent)
        {
            this.tutorialEvent = tutorialEvent;
        }

        public override void Enter()
        {
            GameModulesHandler.GlobalModules.GetModule<InputModule>().SetInputProfileToDefault();
            // The handle is kept so a door interaction can stop the knocking.
            knockRoutine = GameModuleManager.Instance.StartCoroutine(E_Knock());
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventGameModule))
            {
                eventGameModule.InteractableEventBus.OnInteractedDoor += HandleDoorInteracted;
            }
        }

        public override void Exit()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventGameModule))
            {
                eventGameModule.InteractableEventBus.OnInteractedDoor -= HandleDoorInteracted;
            }
        }

        private void HandleDoorInteracted()
        {
            GameModuleManager.Instance.StopCoroutine(knockRoutine);
            GameModulesHandler.GlobalModules.GetModule<UIModule>().HideWidgetAtOnce("TutorialSubtitles");
            CallEvent();
        }

        private IEnumerator E_Knock()
        {
            yield return new WaitForSeconds(StaticData.gameParameters.GetFloat("MorningDelay"));
            GameModulesHandler.GlobalModules.GetModule<UIModule>().ShowWidget("TutorialSubtitles", new LocalizedField() { key = "HowToPlay/ClickTheDoor"});
            // Knocks until HandleDoorInteracted stops the routine.
            while (true)
            {
                GameModulesHandler.GameModules.GetModule<EventGameModule>()
                    .VisitorEventBus.InvokeDoorKnocked();
                yield return new WaitForSeconds(7f);
            }
        }

        private void CallEvent()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            // While a visitor waits outside, no tutorial visit is started.
            if (visitorModule.HasOutsideProcess())
            {
                return;
            }

            var proc = tutorialEvent.VisitorProcess;
            // Ending the tutorial visit moves the day to its next state, the MorningState that
            // nextState returns.
            proc.OnEnd += () => { GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState(); };
            visitorModule.StartProcess(proc);
        }
    }
}
