/*
 * Base for components that show symptoms on body parts and switch them off once treatment
 * succeeds. TryActivate finds the current patient through the visitor module, marks the container
 * active and follows the patient's treatment score.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.InterationSystem;
using UnityEngine;

namespace TrustYourDoctor.Core.Symptoms
{
    public abstract class SymptomContainer : MonoBehaviour
    {
        protected bool active;
        
        public abstract SymptomBodyPart[] ControlledBodyParts { get; }
        
        public virtual void TryActivate(Symptom symptom, PatientModel patientModel)
        {
            if(!GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetOutsideProcess<VisitorProcess>(out var process) 
               || process.Visitor is not IPatient patient)
                return;
            
            active = true;
            
            // The current score is checked once right away, so a patient already at 3 or more is
            // deactivated immediately.
            OnScoreChanged(patient.TreatmentModel.TreatmentScore);
            patient.TreatmentModel.OnScoreChanged += OnScoreChanged;
        }

        protected abstract void Deactivate();
        public abstract void Deactivate(Symptom symptom);
        
        protected virtual void OnScoreChanged(float argScore)
        {
            if(!active)
                return;

            // Scores of 3 and above count as treated, and clearing active first makes Deactivate
            // run at most once per activation, even if more score changes arrive.
            if (argScore >= 3f)
            {
                active = false;
                Deactivate();
            }
        }
    }
}
