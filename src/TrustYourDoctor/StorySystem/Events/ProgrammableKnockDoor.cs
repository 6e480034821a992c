/*
 * Plays the door-knock sequence only when the visitor module reports more than one started
 * process. Otherwise it ends at once.
 */
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;

namespace TrustYourDoctor.StorySystem.Events
{
    public class ProgrammableKnockDoor : ProgrammableEventSequence
    {
        public override IEnumerator E_Seq()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            if (visitorModule.StartedProcessesCount <= 1) yield break;

            var knockSequence = new KnockSequence();
            yield return knockSequence.E_Seq();
        }
    }
}
