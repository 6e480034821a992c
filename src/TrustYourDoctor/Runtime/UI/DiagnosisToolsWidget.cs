/*
 * While this widget is active, the patient of the visit process currently inside is shown in the
 * naked visibility state. On deactivation that patient is set back to the character state. With no
 * patient visit process inside, both steps do nothing.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI
{
    public class DiagnosisToolsWidget: Widget
    { 
        [SerializeField]
        private GameObject holster;

        /// <summary>
        /// Nothing in this class turns the holster back on.
        /// </summary>
        public void HideHolster()
        {
            holster.SetActive(false);
        }

        protected override void OnActivate()
        {
            if(GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess<PatientVisitProcess>(out var patientVisitProcess)) {
                patientVisitProcess.Patient.SetVisibilityState(CharacterView.VisibilityState.Naked);
            }
        }

        protected override void OnDeactivate()
        {
            if(GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess<PatientVisitProcess>(out var patientVisitProcess)) {
                patientVisitProcess.Patient.SetVisibilityState(CharacterView.VisibilityState.Character);
            }
        }
    }
}
