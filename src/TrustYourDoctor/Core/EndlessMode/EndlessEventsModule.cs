using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Subroutines;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.Core.EndlessMode
{
    /// <summary>
    /// Module that handles processing events in endless mode.
    /// Has all different types of events as runners
    /// </summary>
    public class EndlessEventsModule : GameModule
    {
        public EndlessEventData.Runner CurrentEvent { get; private set; }

        /// <summary>
        /// Runners are built once in Setup and removed from these lists when MoveNext returns
        /// false, so a finished event is never evaluated again until the next Setup.
        /// </summary>
        private List<EndlessEventData.Runner> processEndEvents;
        private List<EndlessEventData.Runner> treatmentEvents;
        private EndlessEventsDatabase database;
        private bool treatmentEventsRunning;
        private bool treatmentEventsPending;

        /// <summary>
        /// Morning presence events get triggered in endless mode morning
        /// </summary>
        public SubroutineBase[] MorningEvents => database.morningEvents;

        public VisitorProcess lastVisitorProcess;
        
        /// <summary>
        /// Structure for endless mode event save data. 
        /// Holds how many times an event has been counted.
        /// </summary>
        [Serializable]
        public class SaveData
        {
            public int eventCount;
        }

        /// <summary>
        /// Setup runners of ProccessEvent type and Treatment type
        /// </summary>
        /// <param name="eventsDatabase"></param>
        public void Setup(EndlessEventsDatabase eventsDatabase)
        {
            database = eventsDatabase;
            PrepareEventRunners(database.events, ref processEndEvents);
            PrepareEventRunners(database.treatmentEvents, ref treatmentEvents);
        }

        private void PrepareEventRunners(EndlessEventData[] events, ref List<EndlessEventData.Runner> refRunners)
        {
            // Each runner takes its saved count from EndlessBaseSaveModule, keyed by Title, so two
            // events sharing a title also share one count.
            refRunners = events.Select(e => e.GetRunner()).ToList();

            var saveModule = SaveUtils.SaveData.GetModule<EndlessBaseSaveModule>();
            foreach (var runner in refRunners)
            {
                runner.eventsCount = saveModule.GetEventSaveData(runner.Title).eventCount;
            }
        }

        /// <summary>
        /// Start listening on the event bus for event triggers
        /// </summary>
        public override void Start()
        {
            EventGameModule eventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventBus.ProcessGenerationEventBus.OnProcessEnd += OnProcessEnd;
            eventBus.ProcessGenerationEventBus.OnProcessStart += OnProcessStart;
        }

        /// <summary>
        /// Event trigger, tries to find all events available on current visitor process
        /// </summary>
        /// <param name="argProcess"></param>
        private void OnProcessEnd(VisitorProcess argProcess)
        {
            // Kept so event conditions can read the visitor that triggered them;
            // E_RunAfterProcessEvents clears it to null once the process-end events finish.
            lastVisitorProcess = argProcess;
            StartCoroutine(E_RunAfterProcessEvents());
        }

        private void OnProcessStart(VisitorProcess argProcess)
        {
            lastVisitorProcess = argProcess;
            // A patient's score changes are watched only while treatment events remain, which
            // avoids starting coroutines that would have nothing to run.
            if (!treatmentEvents.IsNullOrEmpty())
            {
                if (argProcess.Visitor is PatientModel patient)
                {
                    patient.TreatmentModel.OnScoreValueDelta += OnScoreChange;
                }
            }
        }

        /// <summary>
        /// A score change starts the treatment coroutine, or asks the running one for another pass,
        /// so the treatment list is never run twice at the same time.
        /// </summary>
        private void OnScoreChange(float argScoreDelta)
        {
            if (treatmentEventsRunning)
            {
                treatmentEventsPending = true;
                return;
            }
            StartCoroutine(E_RunTreatmentEvents());
        }

        public IEnumerator E_RunAfterProcessEvents()
        {
            yield return E_ProcessEvents(processEndEvents);
            lastVisitorProcess = null;
            // A run still going is saved after each visit's events; an ended one is not.
            if (GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.CurrentState is IWorkingState)
                GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().DoSaveOrCreateNew();
        }

        private IEnumerator E_RunTreatmentEvents()
        {
            treatmentEventsRunning = true;
            do
            {
                treatmentEventsPending = false;
                yield return E_ProcessEvents(treatmentEvents);
            } while (treatmentEventsPending);
            treatmentEventsRunning = false;
            // Once every treatment event has ended, new patients are no longer hooked. Handlers
            // already attached to earlier patients stay attached.
            if (treatmentEvents.Count == 0)
            {
                EventGameModule eventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>();
                eventBus.ProcessGenerationEventBus.OnProcessStart -= OnProcessStart;
            }
        }

        private IEnumerator E_ProcessEvents(List<EndlessEventData.Runner> eventRunners)
        {
            DayState state = GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.CurrentState;
            // Events run only in a working day state, because the process lock used below exists
            // only on IWorkingState.
            if(state is not IWorkingState workState) yield break;
            
            EndlessBaseSaveModule saveModule = SaveUtils.SaveData.GetModule<EndlessBaseSaveModule>();
            bool locked = false;
            for (var i = 0; i < eventRunners.Count; i++)
            {
                var currentEvent = eventRunners[i];
                CurrentEvent = currentEvent;
                if (currentEvent.Evaluate())
                {
                    Debug.Log("Do event: " + currentEvent + " count at: " + currentEvent.eventsCount);
                    // The lock is taken once, just before the first event that passes, so a pass
                    // with no events never blocks the visitor flow. It is released after the loop.
                    if (!locked)
                    {
                        locked = true;
                        workState.AddProcessLock(this);
                    }
                    yield return currentEvent.RunEvents();
                }

                // The count is saved after every runner, whether or not it fired, so a runner's
                // progress is written even if MoveNext then retires it.
                saveModule.GetEventSaveData(currentEvent.Title).eventCount = currentEvent.eventsCount;
                if (currentEvent.MoveNext() == false)
                {
                    Debug.Log($"event {currentEvent} FAIL at {currentEvent.eventsCount}");
                    // Stepping i back after RemoveAt stops the loop from skipping the runner that
                    // moves into the freed slot.
                    eventRunners.RemoveAt(i);
                    i--;
                }
                else
                {
                    Debug.Log($"event {currentEvent} PASS at {currentEvent.eventsCount}");
                }
            }

            if (locked)
            {
                workState.RemoveProcessLock(this);
            }
        }
    }
}
