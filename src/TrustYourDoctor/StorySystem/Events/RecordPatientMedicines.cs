/*
 * Treatment action that saves a treatment record for the patient currently inside through
 * CharactersSaveModule.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class RecordPatientMedicines : TreatmentActions
    {
        public override void ProcessAction()
        {
            // An empty room and a non-patient visitor both take this branch, which logs an error
            // and saves nothing. Outside visitors are never checked.
            if (!GameModulesHandler.GameModules.GetModule<VisitorModule>()
                    .TryGetInsideProcess(out VisitorProcess visitorProcess)
                || visitorProcess.Visitor is not PatientModel patient)
            {
                Debug.LogError("Elvini cagirin");
                return;
            }
            
            SaveUtils.SaveData.GetModule<CharactersSaveModule>().SaveTreatmentRecord(patient);
        }
    }
}
