/*
 * Is told when a patient leaves and answers whether the character with a given ID is dead.
 */
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.Core.SaveModules {
    public interface IPatientSaveModule {
        public void PatientLeft(PatientModel argPatientModel);
        public bool IsDead(int argCharacterID);
    }
}
