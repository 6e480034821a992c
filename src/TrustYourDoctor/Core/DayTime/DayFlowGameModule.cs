/*
 * Owns the day state machine for a play session. Start creates it on a new GameObject after a
 * delay and sets the initial state chosen by the current game mode. Tick then drives it on each
 * module tick. End exits the current state and reports the day to analytics as a failed
 * progression.
 */
using System;
using MiteZa.Core;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SimpleStateSystem;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.EventsBus;
using MiteZa.Extensions;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Runtime.SaveMap;
using DayState = TrustYourDoctor.Core.DayTime.DayState;
using UnityEngine;

namespace TrustYourDoctor.Core.DayTime
{
    [Serializable]
    public class DayFlowGameModule : GameModule
    {
        private DayStateMachine _dayStateMachine;
        public DayStateMachine DayStateMachine => _dayStateMachine;

        public override void Start()
        {
            // Until this delayed callback runs, _dayStateMachine is null, which is why Tick and
            // End test it before use.
            GameModuleManager.Instance.DoAfterTime(2, () =>
            {
                GameObject obj = new GameObject("Day state machine");
                _dayStateMachine = obj.AddComponent<DayStateMachine>();

                var state = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().CurrentGameMode.GetInitialState();
                _dayStateMachine.SetState(state);
            });
        }

        public override void End()
        {
            // Unity's bool test on the component is false both before it is created and after its
            // GameObject is destroyed.
            if (DayStateMachine)
            {
                DayStateMachine.CurrentState?.Exit();
            }
            var currentDay = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
            // The progression name carries the day number, so day 3 gives "Day_3".
            GameModulesHandler.GlobalModules.GetModule<MiteZa.AnalyticsModule.AnalyticsGameModule>().TriggerEvent(new MiteZa.AnalyticsModule.ProgressionEvent() {
                progressionStatus = MiteZa.AnalyticsModule.ProgressionEvent.ProgressionStatus.Fail,
                progression1 = $"Day_{currentDay}"
            });
        }

        public override void Tick()
        {
            if (DayStateMachine)
            {
                DayStateMachine.Tick();
            }
        }
    }
}
