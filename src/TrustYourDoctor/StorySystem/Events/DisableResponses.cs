/*
 * Treatment action that disables the TreatmentResponsePresenter component found from the current
 * visitor's view. It checks the inside visitor first and uses the outside one as a fallback.
 */
using TrustYourDoctor.Core.NewDialogueSystem;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;
namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class DisableResponses : TreatmentActions
    {
        public override void ProcessAction()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            if (!visitorModule.TryGetInsideProcess(out VisitorProcess visitorProcess)
                && !visitorModule.TryGetOutsideProcess(out visitorProcess))
            {
                return;
            }

            var responses = visitorProcess.CharacterView.GetComponentInOneParent<TreatmentResponsePresenter>();
            
            // Unity's bool conversion on the component skips this step when no presenter was
            // found.
            if (responses)
                responses.enabled = false;
        }
    }
}
