/*
 * Runs the working part of a day. Enter starts the day timer, resets daily records, subscribes to
 * the end of each visitor process, builds a calendar runner, scales time to the day's duration and
 * starts the first process. Each finished process schedules PickNextProcess. It first tries a
 * queued event path from the save data, then any bankruptcy flow. While the time target is
 * unreached it tries calendar or sheriff events, falling back to random patients. After that it
 * runs the remaining story events before moving to the day conclusion. Process locks pause
 * picking, ForceEnd ends the day after the current process, and Exit undoes the subscription and
 * stops the timer.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.Bankruptcy;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.StorySystem;
using TrustYourDoctor.StorySystem.Events;
using TrustYourDoctor.StorySystem.Nodes;
using UnityEngine;
using MiteZa.AnalyticsModule;
using Testing.GlobalTests.Sheriff;

namespace TrustYourDoctor.Core.DayTime
{
    [System.Serializable]
    public class WorkTimeState : DayState, IWorkingState, IForceEndableState
    {
        /// <summary>
        /// A new DayConclusionState is created on each read.
        /// </summary>
        public override DayState nextState => new DayConclusionState();
        
        /// <summary>
        /// Wait passed to DoAfterTime between one process ending and the next pick. PI/2 is about
        /// 1.57.
        /// </summary>
        float visitorDelay = Mathf.PI / 2f;

        TimeGameModule TimeGameModule => GameModulesHandler.GameModules.GetModule<TimeGameModule>();
        
        /// <summary>
        /// Any object can hold a lock. Because this is a set, adding the same object twice counts
        /// once, and one removal frees it.
        /// </summary>
        private readonly HashSet<object> _processLocks = new();

        public bool IsProcessingLocked => _processLocks.Count > 0;
        
        /// <summary>
        /// Lets the sheriff be tried at most once per state instance.
        /// </summary>
        bool sheriffCame = false;
        bool forcefullyEnded = false;
        
        StorySystem.CalendarRunner _calendarRunner;

        public override void Enter()
        {
            TimeGameModule.StartDayTimer(this);
            if (GameModulesHandler.GameModules.TryGetModule(out DailyRecordsGameModule dailyRecordsGameModule))
            {
                dailyRecordsGameModule.ResetDailyRecords();
            }
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule))
            {
                // Exit removes this handler again. Without that, each later day would add another
                // subscription and schedule extra picks per process end.
                eventGameModule.ProcessGenerationEventBus.OnProcessEnd += HandleProcessEnd;
            }

            GameStoryModule gameStoryModule = GameModulesHandler.GameModules.GetModule<GameStoryModule>();

            // A fresh runner is built on each Enter. CallNextEvent tries the sheriff only while
            // the runner's storyIndex is 0.
            _calendarRunner = new CalendarRunner(gameStoryModule.dayCalendar, 0);
            
            PickNextProcess();
            
            //事故を防ぐために、毎日ドアを開けるようにします
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InteractableEventBus.InvokeDoorInteracted();

            var globalGameVariablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            
            
            
            GameModulesHandler.GlobalModules.GetModule<AnalyticsGameModule>().TriggerEvent(new ProgressionEvent()
            {
                progressionStatus = ProgressionEvent.ProgressionStatus.Start,
                progression1 = $"Day_{globalGameVariablesModule.GetCurrentDay()}",
            });

            // Days are counted from 1, so day 1 reads the first entry of dayEventsContainers.
            int currentDayIndex = globalGameVariablesModule.GetCurrentDay() - 1;
            var currentDayContainer = gameStoryModule.dayCalendar.dayEventsContainers[currentDayIndex];

            float dayDuration = currentDayContainer.dayDuration;
            
            TimeGameModule.clockTimeScale = 1;
            // The scale is 720 divided by the day's duration: a duration of 360 gives 2, and 1440
            // gives 0.5.
            TimeGameModule.normalizedTimeScale = 720 / dayDuration;
        }

        public bool CallNextEvent()
        {
            // Refuses while an outside process runs, and PickNextProcess then calls a random
            // patient instead.
            if (GameModulesHandler.GameModules.GetModule<VisitorModule>().HasOutsideProcess())
            {
                Debug.LogError("Try to call event when has outside process");
                return false;
            }

            FlowNode flowNode = null;
            if (_calendarRunner.storyIndex == 0 && !sheriffCame)
            {
                Debug.Log("Try call sheriff");
                GameModulesHandler.GameModules.GetModule<SheriffModule>().TryCallSheriff(out flowNode);
                sheriffCame = true;
            }

            // If the sheriff gave no node, the calendar supplies the next event. False means
            // neither had one.
            if (flowNode == null && !_calendarRunner.TryCallNextEvent(out flowNode))
            {
                return false;
            }
            

            flowNode.StartProcess();
            return true;
        }
        
        public bool CallNextStoryEvent()
        {
            if (GameModulesHandler.GameModules.GetModule<VisitorModule>().HasOutsideProcess())
            {
                return false;
            }

            if (!_calendarRunner.TryCallNextStoryEvent(out FlowNode flowNode))
            {
                return false;
            }

            flowNode.StartProcess();
            return true;
        }
        public void CallRandomPatient()
        {
            GameModulesHandler.GameModules.GetModule<VisitorModule>().PickRandomPatientProcess();
        }

        public bool AddProcessLock(object lockObj)
        {
            return _processLocks.Add(lockObj);
        }

        public bool RemoveProcessLock(object lockObj)
        {
            return _processLocks.Remove(lockObj);
        }

        public void ForceEnd()
        {
            forcefullyEnded = true;
        }
        
        void HandleProcessStart(VisitorProcess argVisitorProcess)
        {
        }


        void HandleProcessEnd(VisitorProcess argProcess)
        {
            // Process ends that arrive outside the gameplay state start nothing.
            if (GameModulesHandler.GlobalModules.GetModule<GameStatesModule>().gameStateMachine.CurrentState is not GameplayState)
            {
                return;
            }

            // After ForceEnd the day moves on as soon as the current process finishes, skipping
            // the normal pick.
            if (forcefullyEnded)
            {
                GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState();
                return;
            }

            Singleton<GameModuleManager>.Instance.DoAfterTime(visitorDelay, PickNextProcess);
        }

        void PickNextProcess()
        {
            UnityEngine.Debug.Log("Pick next process");
            // Delayed or condition-waiting calls can arrive after the day state has changed. They
            // stop here instead of starting a process in another state.
            if (GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.CurrentState != this)
            {
                return;
            }
            if (IsProcessingLocked)
            {
                // Re-runs this method once every lock is released, instead of picking now.
                Singleton<GameModuleManager>.Instance.DoAfterConditionIsTrue(() => !IsProcessingLocked, PickNextProcess);
                return;
            }

            // Starts a remaining story event if one can start, and otherwise ends the working
            // state.
            void CallJustStoryEvent()
            {
                if (_calendarRunner.StoryEventsRemained())
                {
                    if (!CallNextStoryEvent())
                    {
                        GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState();
                    }
                }
                else
                {
                    GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState();
                }
            }
            
            // セーブファイルから呼び出す予定のイベントをチェックする。
            // もし存在すれば、優先して呼び出す。
            if (SaveUtils.SaveData
                .GetModule<EventSaveModule>().eventPathsQueue
                .TryDequeue(out var eventPath))
            {
                // The dequeued path is consumed even when the event is missing or its conditions
                // fail. In those cases the normal flow below continues.
                var storyEvent = Resources.Load<StoryEvent>(eventPath);

                if (storyEvent)
                {
                    var result = storyEvent.conditions.All(x => x.Evaluate());
                    if (result)
                    {
                        Debug.Log($"Call from save {storyEvent.name}");
                        GameModulesHandler.GameModules.GetModule<VisitorModule>()
                            .StartProcess(storyEvent.VisitorProcess);
                        return;
                    }

                    Debug.Log($"Conditions of event {eventPath} failed when calling from save file. Ignored event!");
                }
                else
                {
                    Debug.LogError(
                        $"Event with path {eventPath} could not be found in Resources. Carrying on the regular event flow.");
                }
            }
            
            var bankruptcyModule = GameModulesHandler.GameModules.GetModule<BankruptcyModule>();
            // Bankruptcy_1 limits the day to story events, and Bankruptcy_2 starts the ending
            // event. Any other value falls through to the regular flow.
            switch (bankruptcyModule.bankruptcyType)
            {
                case BankruptcyModule.BankruptcyType.Bankruptcy_1:
                    CallJustStoryEvent();
                    return;
                case BankruptcyModule.BankruptcyType.Bankruptcy_2:
                    bankruptcyModule.StartBankruptcyEndingEvent();
                    return;
            }
            
            Debug.Log("Calling next event");
            // Before the time target, calendar events come first and random patients fill any gap.
            // Once the target is reached, only story events remain before the day ends.
            if (!TimeGameModule.IsTargetReached())
            {
                if (!_calendarRunner.IsEnded)
                {
                    if (!CallNextEvent())
                    {
                        CallRandomPatient();
                    }
                }
                else
                {
                    CallRandomPatient();
                }
            }
            else
            {
                CallJustStoryEvent();
            }
        }

        public override void Exit()
        {
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule))
            {
                // Matches the subscription made in Enter.
                eventGameModule.ProcessGenerationEventBus.OnProcessEnd -= HandleProcessEnd;
            }
            
            TimeGameModule.EndDayTimer(this);
        }
    }
}
