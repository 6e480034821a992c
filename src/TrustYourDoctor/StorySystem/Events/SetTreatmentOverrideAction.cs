/*
 * Treatment action that builds a treatment override from a provider chosen in the inspector and
 * assigns it to the current patient. It checks the inside visitor first and uses the outside one
 * as a fallback.
 */
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame.Overrides;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class SetTreatmentOverrideAction : TreatmentActions
    {
        /// <summary>
        /// SerializeReference lets the inspector store any ITreatmentOverrideProvider
        /// implementation here. If it is left empty, the value is null and the action does nothing.
        /// </summary>
        [SerializeField]
        [SerializeReference, PolymorphEditor]
        private ITreatmentOverrideProvider overrideProvider;
        
        public override void ProcessAction()
        {
            if (overrideProvider == null)
                return;

            if (!GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess visitorProcess)
                && !GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetOutsideProcess(out visitorProcess))
            {
                return;
            }
            
            if (visitorProcess.Visitor is not PatientModel patient)
                return;
            
            var treatmentOverride = overrideProvider.GenerateTreatmentOverride();
            // A provider that returns null leaves the patient's existing override in place.
            if (treatmentOverride == null)
                return;
            
            patient.TreatmentModel.treatmentOverride = treatmentOverride;
        }
    }
}
