/*
 * Tutorial action that moves a visitor process between place states. It picks the inside or
 * outside process according to from, then sets that process's ProcessPlaceState to to.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class SetVisitorPlacingState : TutorialEventActions
    {
        [SerializeField] private ProcessPlaceState from;
        [SerializeField] private ProcessPlaceState to;
        
        public override void ProcessAction()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            VisitorProcess process = null;
            
            // Any from value other than Inside or Outside leaves process null, as does an empty
            // inside or outside slot, and then nothing changes.
            switch (from)
            {
                case ProcessPlaceState.Inside:
                    visitorModule.TryGetInsideProcess(out process);
                    break;
                case ProcessPlaceState.Outside:
                    visitorModule.TryGetOutsideProcess(out process);
                    break;
            }
            
            if (process != null)
                process.ProcessPlaceState = to;
        }
    }
}
