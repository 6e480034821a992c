/*
 * Routes stethoscope symptoms onto the configured body-part views. Activation runs the base score
 * tracking and then assigns the symptom to each view whose body part matches. Deactivation clears
 * those views again.
 */
using MiteZa.GameModules;
using System;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.InterationSystem;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Core.Symptoms
{
    public class AudioSymptomContainer : SymptomContainer
    {
        [SerializeField] private SymptomBodyPart[] symptomView;

        public override SymptomBodyPart[] ControlledBodyParts => symptomView;

        public override void TryActivate(Symptom symptom, PatientModel pm)
        {
            // Other symptom types are ignored entirely, so they neither start score tracking nor
            // touch any view.
            if(symptom is not StethoscopeSymptom s)  return;
            
            base.TryActivate(symptom, pm);
            
            foreach (var view in symptomView)
            {
                // Names match case-insensitively, and several views sharing one body part all
                // receive the symptom.
                if (view.BodyPart.Equals(s.bodyPart, StringComparison.OrdinalIgnoreCase))
                    view.assignedSymptom = s;
            }
        }

        public override void Deactivate(Symptom symptom)
        {
            if(symptom is not StethoscopeSymptom s)  return;
            
            foreach (var view in symptomView)
            {
                // Clears the matching views whatever symptom they currently hold.
                if (view.BodyPart.Equals(s.bodyPart, StringComparison.OrdinalIgnoreCase))
                    view.assignedSymptom = null;
            }
        }

        protected override void Deactivate()
        {
            foreach (var view in symptomView)
                view.assignedSymptom = null;
        }
    }
}
