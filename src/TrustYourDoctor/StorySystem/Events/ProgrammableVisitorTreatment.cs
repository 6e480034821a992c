/*
 * Runs the treatment sequence for the inside visitor. It throws if that visitor's character model
 * is not a PatientModel.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class ProgrammableVisitorTreatment : ProgrammableEventSequence
    {
        public override IEnumerator E_Seq()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            visitorModule.TryGetInsideProcess<ProgrammableVisitorProcess>(out var visitorProcess);
            // Built before the patient check. The type check still runs before any treatment step
            // is yielded.
            var treatmentSequence = new TreatmentSequence(visitorProcess);

            if (visitorProcess.CharacterModel is not PatientModel)
                throw new Exception("Visitor is not patient!!");

            yield return treatmentSequence.E_Seq();
        }
    }
}
