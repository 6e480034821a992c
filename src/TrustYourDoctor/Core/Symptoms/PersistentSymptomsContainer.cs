/*
 * Exposes its serialized body parts while ignoring every activation and deactivation request. No
 * override calls the base, so it never follows treatment score changes.
 */
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.InterationSystem;
using UnityEngine;

namespace TrustYourDoctor.Core.Symptoms
{
    public class PersistentSymptomsContainer : SymptomContainer
    {
        [SerializeField] SymptomBodyPart[] bodyParts;
        
        public override SymptomBodyPart[] ControlledBodyParts => bodyParts;

        public override void TryActivate(Symptom symptom, PatientModel patientModel) { }

        protected override void Deactivate() { }

        public override void Deactivate(Symptom symptom) { }
    }
}
