/*
 * Treatment action that sets the canUseAnyMedicine flag on the current patient's illness. It
 * prefers the inside visitor and falls back to the outside one. An empty room or a non-patient
 * visitor is ignored.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class CanUseAnyMedicine : TreatmentActions
    {
        [SerializeField] private bool canUseAnyMedicine = true;
        
        public override void ProcessAction()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            // The outside process is only queried when there is no inside process, so an inside
            // patient always takes priority.
            if (!visitorModule.TryGetInsideProcess(out VisitorProcess visitorProcess)
                && !visitorModule.TryGetOutsideProcess(out visitorProcess))
            {
                return;
            }

            if (visitorProcess.Visitor is not PatientModel patient)
            {
                return;
            }

            patient.TreatmentModel.Illness.canUseAnyMedicine = canUseAnyMedicine;
        }

    }
}
