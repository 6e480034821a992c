/*
 * Treatment action that sets the maximum number of treatment slots on the current patient's story
 * model. It checks the inside visitor first and uses the outside one as a fallback.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class SetTreatmentSlotsAction : TreatmentActions
    {
        [SerializeField] private int maxSlotsCount = 1;

        public override void ProcessAction()
        {
            // Zero or negative counts are ignored, so a value of 0 leaves the patient's existing
            // maxSlots unchanged.
            if (maxSlotsCount <= 0)
            {
                return;
            }
            
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            if (!visitorModule.TryGetInsideProcess(out VisitorProcess visitorProcess)
                && !visitorModule.TryGetOutsideProcess(out visitorProcess))
            {
                return;
            }
            
            if (visitorProcess.Visitor is not PatientModel patient)
            {
                return;
            }
            
            patient.TreatmentModel.treatmentStoryModel.maxSlots = maxSlotsCount;
        }

    }
}
