/*
 * Endless mode variant where a patient leaving with a treatment score of zero or less ends the
 * game. When each visit process starts, it installs a fragile-patient treatment override and
 * watches the patient's score; other patients leaving are scored by the base module.
 */
using System;
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame.Overrides;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Modes
{
    public class DoNoHarmModule : EndlessBaseModule
    {
        public override void Start()
        {
            base.Start();
            GameModulesHandler.GlobalModules.GetModule<UIModule>().ShowWidget("DoNoHarmModeUI");
            GameModulesHandler.GameModules.GetModule<EventGameModule>().ProcessGenerationEventBus
                .OnProcessStart += OnProcessStart;
        }

        protected override void OnVisitorLeft(IVisitor visitor)
        {
            if (visitor is not PatientModel pm)
            {
                return;
            }
            
            // Zero counts as a loss: a score of 0 raises OnLoseGame and skips base scoring, so
            // neither the score nor the patient count grows.
            if(pm.TreatmentModel.TreatmentScore <= 0)
            {
                OnLoseGame?.Invoke();
                return;
            }
            
            base.OnVisitorLeft(visitor);
        }

        private void OnProcessStart(VisitorProcess argProcess)
        {
            if (argProcess is not PatientVisitProcess visitProcess)
            {
                Debug.LogError("DoNoHarmModule only supports PatientVisitProcess. Current process: " + argProcess.GetType());
                return;
            }

            visitProcess.Patient.TreatmentModel.OnScoreChanged += OnTreatmentScoreChanged;
            // An override already set is kept and only logged, so this mode's override applies
            // only to patients without one.
            if (visitProcess.Patient.TreatmentModel.treatmentOverride == null)
            {
                visitProcess.Patient.TreatmentModel.treatmentOverride =
                    new FragilePatientsOverride(visitProcess.Patient);
            }
            else
            {
                Debug.LogError("Patient already has a treatment override: " +
                               visitProcess.Patient.TreatmentModel.treatmentOverride.GetType());
            }
        }

        private void OnTreatmentScoreChanged(float argScore)
        {
            // Logs for scores above -3 and at most -1, such as -2; -3 and -0.5 do not log.
            if(argScore <= -1f && argScore > -3f)
            {
                Debug.LogError("Patient did not die??? Send logs to Morgan!!");
            }
        }

        public event Action OnLoseGame;
    }
}
