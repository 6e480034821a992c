/*
 * Candle light models whose Duration burns down only while the day is in a working state and the
 * candle is lit. Tick subtracts frame time and turns the candle off at zero. At the end of the day
 * every candle is put out, and a burnt-out one raises the light-finished event. The two special
 * candles only start melting after a fishman patient's visit ends with a score that fits them.
 * Once started, the melting goes on for as long as that object lives.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Core.Lighting
{
    [System.Serializable]
    public abstract class Candle : LightingTool
    {
        private readonly DayFlowGameModule dayFlowGameModule;
        public bool blocked = false;

        public Candle(DayFlowGameModule dayFlowGameModule)
        {
            this.dayFlowGameModule = dayFlowGameModule;
        }

        /// <summary>
        /// Raises the event only when nothing is left, and the presenter handles it by destroying
        /// the whole light object.
        /// </summary>
        public override void HandleEndOfDay()
        {
            base.HandleEndOfDay();
            IsOn = false;
            if (Duration <= 0)
            {
                GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus
                    .InvokeOnLightFinished();
            }
        }

        protected virtual bool IsMelting => true;

        public override void Tick()
        {
            // A null state machine also returns here, because null is not an IWorkingState.
            if (dayFlowGameModule.DayStateMachine?.CurrentState is not IWorkingState) return;
            if (IsOn && IsMelting)
            {
                // Duration can drop slightly below zero on the last frame; CanSwitch treats that
                // the same as zero.
                Duration -= Time.deltaTime;
                if (Duration <= 0)
                {
                    IsOn = false;
                }
            }
        }

        /// <summary>
        /// Once burnt out, the candle can never be switched on again, and blocked vetoes switching
        /// regardless of time.
        /// </summary>
        public override bool CanSwitch => !blocked && Duration > 0;
    }

    [System.Serializable]
    public class WhiteCandle : Candle
    {
        public WhiteCandle(DayFlowGameModule dayFlowGameModule) : base(dayFlowGameModule)
        {
        }

        public override LightingType Type => LightingType.WhiteCandle;
    }

    [System.Serializable]
    public class PriestCandle : Candle
    {
        public PriestCandle(DayFlowGameModule dayFlowGameModule) : base(dayFlowGameModule)
        {
        }

        /// <summary>
        /// Starts false, so this candle does not burn down until a qualifying visit.
        /// </summary>
        private bool _isMelting = false;
        protected override bool IsMelting => _isMelting;

        public override LightingType Type => LightingType.BlueCandle;

        public override void Init()
        {
            base.Init();
            // Init and Dispose must be paired so the handler does not outlive the model.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().ProcessGenerationEventBus.OnProcessEnd +=
                OnVisitorProcessEnd;
        }

        public override void Dispose()
        {
            base.Dispose();
            GameModulesHandler.GameModules.GetModule<EventGameModule>().ProcessGenerationEventBus.OnProcessEnd -=
                OnVisitorProcessEnd;
        }

        private void OnVisitorProcessEnd(VisitorProcess argVisitor)
        {
            if (!MiteZa.TrustYourDoctor.Core.TreatmentGame.TreatmentUtils.IsPatient(argVisitor, out var patientModel))
                return;
            if (!patientModel.IsFishman) return;

            var fishScore = patientModel.TreatmentModel.TreatmentScore;
            // Only extreme results count: scores 3 or -3 start melting, while scores from -2 to 2
            // do not.
            if (fishScore >= 3 || fishScore <= -3) _isMelting = true;
        }
    }

    [System.Serializable]
    public class WitchCandle : Candle
    {
        public WitchCandle(DayFlowGameModule dayFlowGameModule) : base(dayFlowGameModule)
        {
        }

        private bool _isMelting = false;
        protected override bool IsMelting => _isMelting;

        public override LightingType Type => LightingType.GreenCandle;

        public override void Init()
        {
            base.Init();
            GameModulesHandler.GameModules.GetModule<EventGameModule>().ProcessGenerationEventBus.OnProcessEnd +=
                OnVisitorProcessEnd;
        }

        public override void Dispose()
        {
            base.Dispose();
            GameModulesHandler.GameModules.GetModule<EventGameModule>().ProcessGenerationEventBus.OnProcessEnd -=
                OnVisitorProcessEnd;
        }

        private void OnVisitorProcessEnd(VisitorProcess argVisitor)
        {
            if (!MiteZa.TrustYourDoctor.Core.TreatmentGame.TreatmentUtils.IsPatient(argVisitor, out var patientModel))
                return;
            if (!patientModel.IsFishman) return;
            var fishScore = patientModel.TreatmentModel.TreatmentScore;
            // Opposite of the priest candle at the low end: score 0 or 5 starts melting, score -3
            // does not.
            if (fishScore > -3) _isMelting = true;
        }
    }
}
