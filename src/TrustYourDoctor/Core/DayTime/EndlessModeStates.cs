/*
 * Runs the morning and working phases of three endless game variants as day states. A shared
 * morning base mutes sound effects and plays either the configured morning events or, after a
 * load, the after-process events. It then waits for the initiator to be signed and knocks on the
 * door every 7 seconds until the player uses the door, which advances the day state machine. Each
 * work state then calls random patients one at a time: a finished process schedules the next pick
 * after a short delay, and any held process lock postpones the pick until every lock is released.
 * Infinity ends when its points fall to zero, Time Rush when its countdown finishes, and the
 * Nightmare loop stops only when the state is left.
 */
using System.Collections;
using System.Collections.Generic;
using MiteZa.AnalyticsModule;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Core.EndlessMode;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.Core.Settings;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;

namespace TrustYourDoctor.Core.DayTime
{
    public abstract class EndlessMorningStateBase : DayState
    {
        /// <summary>
        /// Set by the caller: true makes the morning replay the after-process events instead of the
        /// morning event list.
        /// </summary>
        private readonly bool isLoaded;
        /// <summary>
        /// Handle of the E_Events coroutine, kept so the door handler can stop the endless knocking
        /// loop.
        /// </summary>
        private Coroutine morningRoutine;
        public EndlessMorningStateBase(bool isLoaded) : base()
        {
            this.isLoaded = isLoaded;
        }
        public override void Enter()
        {
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            // Switches to the UI profile for the morning events; E_Events returns to the default
            // profile once the initiator is finished.
            inputModule.SetInputProfile<UIInputProfile>();
            inputModule.InputEnabled = true;
            // The coroutine runs on the shared GameModuleManager instance, so it keeps running
            // past this state object and has to be stopped explicitly.
            morningRoutine = GameModuleManager.Instance.StartCoroutine(E_Events());
        }
        public override void Exit()
        {
            // Only the door handler is removed here; the coroutine itself is stopped in
            // HandleDoorInteracted.
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventsModule))
            {
                eventsModule.InteractableEventBus.OnInteractedDoor -= HandleDoorInteracted;
            }
        }
        private IEnumerator E_Events()
        {
            var eventsGameModule = GameModulesHandler.GameModules.GetModule<EndlessEventsModule>();
            var settingsModule = GameModulesHandler.GlobalModules.GetModule<SettingsGameModule>();
            //eliminate sfx volume because first event is time intro sfx and its annoing
            float resetSfxVol = settingsModule.Model.SfxVolume.Value;
            // For example, a volume of 0.8 is kept in resetSfxVol, set to 0 while the events run,
            // then written back after them.
            settingsModule.Model.SfxVolume.Value = 0;
            if (!isLoaded)
            {
                var morningEvents = eventsGameModule.MorningEvents;
                // Each event's subroutine is yielded in turn, so the events play strictly one
                // after another.
                foreach (var morningEvent in morningEvents)
                {
                    yield return morningEvent.BeginSubroutine();
                }
            }
            else
            {
                Debug.Log("Run events from load");
                yield return eventsGameModule.E_RunAfterProcessEvents();
            }
            settingsModule.Model.SfxVolume.Value = resetSfxVol;
            var initiatorModule = GameModulesHandler.GameModules.GetModule<EndlessInitiatorModule>();
            // Polled each frame; nothing below runs until the initiator reports signed, so the
            // door cannot end the morning earlier.
            yield return new WaitUntil(() => initiatorModule.IsSigned);
            initiatorModule.Finish();
            GameModulesHandler.GlobalModules.GetModule<InputModule>().SetInputProfileToDefault();
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventsModule))
            {
                // Subscribed only now, so using the door before signing does not advance the
                // state.
                eventsModule.InteractableEventBus.OnInteractedDoor += HandleDoorInteracted;
            }
            // Never ends on its own: it knocks at once and then every 7 seconds until
            // HandleDoorInteracted stops it.
            while (true)
            {
                GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.InvokeDoorKnocked();
                yield return new WaitForSeconds(7f);
            }
        }
        private void HandleDoorInteracted()
        {
            // Stopping first keeps further knocks from firing into the next state; NextState then
            // moves to the subclass's nextState work state.
            GameModuleManager.Instance.StopCoroutine(morningRoutine);
            GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState();
        }
    }

    public class InfinityMorningState : EndlessMorningStateBase
    {
        public InfinityMorningState(bool isLoaded) : base(isLoaded) { }
        public override DayState nextState => new InfinityWorkState();
    }

    /// <summary>
    /// Infinity work phase: patients are called one after another while the points kept by
    /// InfinityModule stay above zero.
    /// </summary>
    public class InfinityWorkState : DayState, IWorkingState
    {
        /// <summary>
        /// True while any lock object is held; patient picks wait until the set is empty.
        /// </summary>
        public bool IsProcessingLocked => _processLocks.Count > 0;
        /// <summary>
        /// Starts true, so no patient is picked before Enter clears it.
        /// </summary>
        private bool gameOver = true;
        /// <summary>
        /// A set, so adding the same object twice counts once, and a single removal releases it.
        /// </summary>
        private HashSet<object> _processLocks = new HashSet<object>();
        /// <summary>
        /// About 1.571, the wait passed to DoAfterTime between one process ending and the next
        /// pick.
        /// </summary>
        private const float visitorDelay = Mathf.PI / 2f;

        public override DayState nextState => new EndlessGameOverState();

        public bool AddProcessLock(object lockObj)
        {
            // Returns false when the object already holds a lock.
            return _processLocks.Add(lockObj);
        }

        public bool RemoveProcessLock(object lockObj)
        {
            // Returns false when the object held no lock.
            return _processLocks.Remove(lockObj);
        }

        public override void Enter()
        {
            base.Enter();
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventsModule))
            {
                eventsModule.ProcessGenerationEventBus.OnProcessEnd += HandleProcessEnd;
            }
            gameOver = false;
            GameModulesHandler.GameModules.GetModule<TimeGameModule>().StartDayTimer(this);
            GameModulesHandler.GameModules.GetModule<InfinityModule>().OnPointChange += OnPointsChange;
            // Calls the first patient at once; later ones come from HandleProcessEnd.
            TryPickNextProcess();
        }

        void OnPointsChange(float argPoints, float argDelta)
        {
            // Zero counts as game over: 5 points with a delta of -5 gives 0 and ends the phase.
            if(argPoints <= 0f)
            {
                // Set before NextState, so process ends that are pending or arrive later stop
                // picking patients.
                gameOver = true;
                GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState();
            }
        }

        public override void Exit()
        {
            base.Exit();
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventsModule))
            {
                eventsModule.ProcessGenerationEventBus.OnProcessEnd -= HandleProcessEnd;
            }
            if (GameModulesHandler.GameModules.TryGetModule(out InfinityModule infinityModule))
            {
                infinityModule.OnPointChange -= OnPointsChange;
            }
        }
        private void HandleProcessEnd(VisitorProcess argVisitor)
        {
            if(gameOver)
            {
                return;
            }
            // The delay keeps a gap between patients; the callback checks gameOver again when it
            // fires.
            GameModuleManager.Instance.DoAfterTime(visitorDelay, TryPickNextProcess);
        }
        private void TryPickNextProcess()
        {
            if (gameOver)
            {
                return;
            }
            if (IsProcessingLocked)
            {
                // Retries the whole check once no lock is held, so gameOver is tested again at
                // that moment.
                GameModuleManager.Instance.DoAfterConditionIsTrue(() => !IsProcessingLocked, TryPickNextProcess);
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

    public class NightmareMorningState : EndlessMorningStateBase
    {

        public NightmareMorningState(bool isLoaded) : base(isLoaded) { }

        public override DayState nextState => new NightmareWorkState();
    }

    /// <summary>
    /// Same patient loop as InfinityWorkState but with only a stop flag set on Exit; every process end
    /// schedules another patient, and this state never calls NextState itself.
    /// </summary>
    public class NightmareWorkState : DayState, IWorkingState
    {
        public bool IsProcessingLocked => _processLocks.Count > 0;
        private HashSet<object> _processLocks = new HashSet<object>();
        /// <summary>
        /// Left false until Exit; both direct picks and delayed retries test it.
        /// </summary>
        private bool stopped;
        private const float visitorDelay = Mathf.PI / 2f;

        public override DayState nextState => new EndlessGameOverState();

        public bool AddProcessLock(object lockObj)
        {
            return _processLocks.Add(lockObj);
        }
        public bool RemoveProcessLock(object lockObj)
        {
            return _processLocks.Remove(lockObj);
        }
        public override void Enter()
        {
            base.Enter();
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventsModule))
            {
                eventsModule.ProcessGenerationEventBus.OnProcessEnd += HandleProcessEnd;
            }
            GameModulesHandler.GameModules.GetModule<TimeGameModule>().StartDayTimer(this);
            TryPickNextProcess();
        }
        public override void Exit()
        {
            base.Exit();
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventsModule))
            {
                eventsModule.ProcessGenerationEventBus.OnProcessEnd -= HandleProcessEnd;
            }
            stopped = true;
        }
        private void HandleProcessEnd(VisitorProcess argVisitor)
        {
            // TryPickNextProcess checks stopped, so no patient is called after this state is
            // left.
            GameModuleManager.Instance.DoAfterTime(visitorDelay, TryPickNextProcess);
        }

        private void TryPickNextProcess()
        {
            if (stopped)
            {
                return;
            }
            if (IsProcessingLocked)
            {
                // The same retry as in InfinityWorkState: the pick waits until every lock is
                // released.
                GameModuleManager.Instance.DoAfterConditionIsTrue(() => !IsProcessingLocked, TryPickNextProcess);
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

    public class TimeRushMorningState : EndlessMorningStateBase
    {
        public TimeRushMorningState(bool isLoaded) : base(isLoaded) { }
        public override DayState nextState => new TimeRushWorkState();
    }

    /// <summary>
    /// Time Rush work phase: patients are called until the countdown, started from the saved time
    /// left, runs out.
    /// </summary>
    public class TimeRushWorkState : DayState, IWorkingState
    {
        public bool IsProcessingLocked => _processLocks.Count > 0;
        /// <summary>
        /// Starts true, so no pick happens before Enter starts the countdown.
        /// </summary>
        private bool countdownFinished = true;
        private HashSet<object> _processLocks = new HashSet<object>();
        private const float visitorDelay = Mathf.PI / 2f;
        public override DayState nextState => new EndlessGameOverState();
        public override void Enter()
        {
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventsModule))
            {
                eventsModule.ProcessGenerationEventBus.OnProcessEnd += HandleProcessEnd;
                eventsModule.ProcessGenerationEventBus.OnProcessStart += HandleProcessStart;
                eventsModule.VisitorEventBus.VisitorArrived += OnVisitorArrived;
                eventsModule.VisitorEventBus.OnVisitorDead += OnVisitorDead;
                eventsModule.InteractableEventBus.OnStartToSign += OnStartToSign;
            }
            var countdownModule = GameModulesHandler.GameModules.GetModule<CountdownModule>();
            countdownModule.OnCountdownFinished += OnCountdownFinished;
            countdownFinished = false;
            var saveData = SaveUtils.SaveData.GetModule<TimeRushModeSaveModule>().TimeLeft;
            if (saveData <= 0)
            {
                // throw null raises a NullReferenceException, so a saved time of zero or less
                // stops Enter before the countdown, the day timer or the first patient starts.
                throw null;
            }
            // The countdown length comes from TimeRushModeSaveModule rather than a fixed value.
            countdownModule.StartTimer(saveData);
            GameModulesHandler.GameModules.GetModule<TimeGameModule>().StartDayTimer(this);
            TryPickNextProcess();
        }

        void OnVisitorDead()
        {

        }

        void OnStartToSign()
        {

        }

        private void OnVisitorArrived(IVisitor argVisitor)
        {

        }

        void OnCountdownFinished()
        {
            // Set before NextState, so process ends arriving afterwards schedule no patient.
            countdownFinished = true;
            GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.NextState();
        }

        public override void Exit()
        {
            base.Exit();
            if (GameModulesHandler.GameModules.TryGetModule(out CountdownModule countdownModule))
            {
                countdownModule.OnCountdownFinished -= OnCountdownFinished;
            }
        }

        private void HandleProcessStart(VisitorProcess argProcess)
        {
            
        }

        private void HandleProcessEnd(VisitorProcess argProcess)
        {
            if (countdownFinished)
            {
                return;
            }
            // Picks the next patient after the same short delay as the other work states.
            GameModuleManager.Instance.DoAfterTime(visitorDelay, TryPickNextProcess);
        }

        private void TryPickNextProcess()
        {
            if (countdownFinished)
            {
                return;
            }
            if (IsProcessingLocked)
            {
                GameModuleManager.Instance.DoAfterConditionIsTrue(() => !IsProcessingLocked, TryPickNextProcess);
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

        public bool AddProcessLock(object lockObj)
        {
            return _processLocks.Add(lockObj);
        }

        public bool RemoveProcessLock(object lockObj)
        {
            return _processLocks.Remove(lockObj);
        }
    }
}
