/*
 * Runs the story-mode morning as a day state. Entering seeds the shared random generator from the
 * game seed and saves a new node unless the state was loaded. It then plays the day's morning
 * mini-events from the story calendar step by step, or skips straight to the end when there is no
 * story module. After the events, input is enabled, the newspaper may be shown, the day clock
 * starts with its time scale at zero, and fake door knocks begin after the MorningDelay parameter.
 * Using the door stops the knocks and advances to the creature activation state, while ForceEnd
 * jumps directly to the day conclusion state.
 */
using System.Collections;
using MiteZa.Core;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.MiniEvents;
using TrustYourDoctor.Core.Newspaper;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Core.Utilities;
using TrustYourDoctor.Runtime;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.StorySystem;
using TrustYourDoctor.StorySystem.Events;
using UnityEngine;

namespace TrustYourDoctor.Core.DayTime
{
    [System.Serializable]
    public class MorningState : DayState, IForceEndableState
    {
        public override DayState nextState => new CreaturesActivationState();

        /// <summary>
        /// coroutine holds the most recently started coroutine (the morning tasks, then the knocks)
        /// so ForceEnd can stop it; fakeKnocks is set only once the knocks start.
        /// </summary>
        private Coroutine fakeKnocks, coroutine;
        /// <summary>
        /// True when the state is rebuilt from a save, which skips creating a new save node.
        /// </summary>
        private readonly bool loaded;

        public MorningState(bool loaded = false) : base()
        {
            this.loaded = loaded;
        }

        public override void Enter()
        {
            // Seeding from the stored seed makes RandomUtility draws repeat the same way for the
            // same seed.
            RandomUtility.InitState(GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetSeed());
            if (!loaded)
            {
                Debug.Log("save");
                var savesMap = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>();
                savesMap.CreateNewSaveNode();
                savesMap.DoSave();
            }
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            // A UI profile is left as it is; any other profile is reset to the default.
            if (inputModule.ActiveInputProfile is not UIInputProfile)
            {
                inputModule.SetInputProfileToDefault();
            }
            if (GameModulesHandler.GameModules.TryGetModule(out GameStoryModule storyModule))
            {
                coroutine = GameModuleManager.Instance.StartCoroutine(E_MorningTasks(storyModule.dayCalendar.GetCurrentDayNodes().morningEvents));
            }
            else
            {
                EventsFinished();
            }
        }

        IEnumerator E_MorningTasks(System.Collections.Generic.List<MiniEvent> morningEvents)
        {
            if (!morningEvents.IsNullOrEmpty())
            {
                foreach (var miniEvent in morningEvents)
                {
                    if (miniEvent is not null)
                    {
                        // Reference null is excluded above; this check uses the type's own bool
                        // conversion, and then Evaluate decides whether the event runs.
                        if(miniEvent && miniEvent.Evaluate())
                        {
                            // Each step runs its start actions, waits for its sequence, then runs
                            // its end actions, in that order; null actions are skipped.
                            foreach (var step in miniEvent.programmableSteps)
                            {
                                // START
                                foreach (var action in step.stepStartActions)
                                {
                                    action?.ProcessAction();
                                }

                                // SEQUENCE
                                if (step.stepSequence != null)
                                {
                                    yield return step.stepSequence.E_Seq();
                                }

                                // END
                                foreach (var action in step.stepEndActions)
                                {
                                    action?.ProcessAction();
                                }
                            }
                        }
                    }
                }
            }
            // Also reached for a null or empty list, so a day without morning events still
            // continues.
            EventsFinished();
        }

        private void EventsFinished()
        {
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputModule.InputEnabled = true;
            GameModulesHandler.GameModules.GetModule<NewspaperGameModule>().TryShowNewspaper();
            var clockModule = GameModulesHandler.GameModules.GetModule<TimeGameModule>();
            clockModule.clockTimeScale = 0f;
            clockModule.StartDayTimer(this);
            var initiatorTime = TrustYourDoctor.Runtime.StaticData.StaticData.gameParameters.GetFloat("MorningDelay");
            // Both fields point at the knock coroutine, so ForceEnd and the door handler stop the
            // same one.
            coroutine = fakeKnocks = GameModuleManager.Instance.StartCoroutine(E_FakeKnocks(initiatorTime));
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventsModule))
            {
                eventsModule.InteractableEventBus.OnInteractedDoor += HandleDoorInteracted;
            }
        }
        public IEnumerator E_FakeKnocks(float timer)
        {
            // The first knock waits MorningDelay; after that, knocks repeat every 7 seconds until
            // stopped.
            yield return new WaitForSeconds(timer);
            while (true)
            {
                GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.InvokeDoorKnocked();
                yield return new WaitForSeconds(7f);
            }
        }

        public override void Exit()
        {
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventsModule))
            {
                eventsModule.InteractableEventBus.OnInteractedDoor -= HandleDoorInteracted;
            }
        }

        protected void HandleDoorInteracted()
        {
            // Stops the knocks so none fire into the next state.
            if (fakeKnocks != null)
                GameModuleManager.Instance.StopCoroutine(fakeKnocks);
            GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState();
        }

        public void ForceEnd()
        {
            if (coroutine != null)
            {
                GameModuleManager.Instance.StopCoroutine(coroutine);
            }
            // SetState is used instead of NextState, so CreaturesActivationState is bypassed.
            GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.SetState(new DayConclusionState());
        }
    }
}
