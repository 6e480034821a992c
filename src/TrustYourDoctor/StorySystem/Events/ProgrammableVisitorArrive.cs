/*
 * Brings the waiting outside visitor in. It marks the process as Inside and raises the
 * visitor-arrived event. Only after that does it play the arrive sequence, so event listeners see
 * the visitor as inside before the arrival animation runs.
 */
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;

namespace TrustYourDoctor.StorySystem.Events
{
    public class ProgrammableVisitorArrive : ProgrammableEventSequence
    {
        public override IEnumerator E_Seq()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            visitorModule.TryGetOutsideProcess<ProgrammableVisitorProcess>(out var visitorProcess);
            // Built from the process before its place state changes.
            var visitorComeSequence = new ArriveSequence(visitorProcess);

            var eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            
            visitorProcess.ProcessPlaceState = ProcessPlaceState.Inside;
            eventGameModule.VisitorEventBus.InvokeVisitorArrived(visitorProcess.CharacterModel);
            
            yield return visitorComeSequence.E_Seq();
        }
    }
}
