/*
 * Defines the Do No Harm mode's morning and working phases. The morning only points to the working
 * phase. The working phase calls a random patient when it starts and again after each finished
 * process, following a short delay. Any outstanding process locks hold that call back until they
 * are released. A visitor death or the mode's own lose signal ends the day once and moves to the
 * endless game-over state.
 */
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using System.Collections.Generic;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.Diagnosis;
using TrustYourDoctor.Core.Ending;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.SaveMap;
using UnityEngine;
using DayState = TrustYourDoctor.Core.DayTime.DayState;

namespace TrustYourDoctor.Core.DayTime
{
    public class DoNoHarmMorningState : EndlessMorningStateBase
    {
        public override DayState nextState => new DoNoHarmWorkState();

        public DoNoHarmMorningState(bool isLoaded) : base(isLoaded)
        {
        }
    }

	public class DoNoHarmWorkState : DayState, IWorkingState
    {
        /// <summary>
        /// Starts true so the handlers below ignore events until Enter runs, and becomes true again
        /// on the first loss so that later callbacks stop.
        /// </summary>
        private bool gameOver = true;

        /// <summary>
        /// Pause between one process ending and the next call: π/2, about 1.57, in DoAfterTime's
        /// units.
        /// </summary>
        const float visitorDelay = Mathf.PI / 2f;

        public override DayState nextState => new EndlessGameOverState();

        /// <summary>
        /// Objects currently blocking the next call. Because this is a set, adding the same object
        /// twice counts once, and AddProcessLock then returns false.
        /// </summary>
        HashSet<object> _processLocks = new HashSet<object>();
        public bool IsProcessingLocked => _processLocks.Count > 0;

        public bool AddProcessLock(object lockObj) => _processLocks.Add(lockObj);
        public bool RemoveProcessLock(object lockObj) => _processLocks.Remove(lockObj);


        public override void Enter()
        {
            base.Enter();

            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventModule))
                eventModule.ProcessGenerationEventBus.OnProcessEnd += HandleProcessEnd;


            gameOver = false;

            var timeModule = GameModulesHandler.GameModules.GetModule<TimeGameModule>();
            timeModule.StartDayTimer(this);

            GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.OnVisitorDead += OnLoseGame;
            GameModulesHandler.GameModules.GetModule<DoNoHarmModule>().OnLoseGame += OnLoseGame;

            TryPickNextProcess();
        }

        private void OnLoseGame()
        {
            // Both loss events can fire; only the first one advances the machine.
            if (gameOver)
                return;

            gameOver = true;
			GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState();

		}

		public override void Exit()
        {
            base.Exit();

            if(GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventModule))
            {
                eventModule.ProcessGenerationEventBus.OnProcessEnd -= HandleProcessEnd;
            }
        }

        private void HandleProcessEnd(VisitorProcess argVisitor)
        {
            if (gameOver)
                return;

            GameModuleManager.Instance.DoAfterTime(visitorDelay, TryPickNextProcess);
        }


        private void TryPickNextProcess()
        {
            if (gameOver)
                return;

            if (IsProcessingLocked)
            {
                // Re-enters this method once every lock is released, so gameOver is checked again
                // before a patient is called.
                GameModuleManager.Instance.DoAfterConditionIsTrue
				(
					() => !IsProcessingLocked,
                    TryPickNextProcess
				);
                return;
			}

            PickNextProcess();
		}


		private void PickNextProcess()
        {
            CallRandomPatient();
		}

        private void CallRandomPatient()
        {
            GameModulesHandler.GameModules.GetModule<VisitorModule>().PickRandomPatientProcess();
        }
	}
}
