/*
 * Removes the inside visitor at once, without playing a leave sequence. It tells the character
 * model to leave, destroys the character view, raises the visitor-leave event on the bus, and
 * marks the process as Left, all in one frame. Unity's Object.Destroy takes effect at the end of
 * the frame, so the view object still exists while the event handlers run.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class ProgrammableFinishProcessImmediate : ProgrammableEventSequence
    {
        public override IEnumerator E_Seq()
        {
            var eventGameModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            visitorModule.TryGetInsideProcess<ProgrammableVisitorProcess>(out var visitorProcess);

            visitorProcess.CharacterModel.Leave();
            UnityEngine.Object.Destroy(visitorProcess.CharacterView.gameObject);
            eventGameModule.VisitorEventBus.InvokeVisitorLeave(visitorProcess.CharacterModel);
            visitorProcess.ProcessPlaceState = ProcessPlaceState.Left;

            yield break;
        }
    }
}
