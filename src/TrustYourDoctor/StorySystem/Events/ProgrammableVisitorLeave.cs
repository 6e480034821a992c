/*
 * Sends the inside visitor away. If the visitor is a patient whose treatment model is dead, it
 * stops before anything happens. Otherwise it can play the patient's goodbye dialogue, then runs
 * the leave sequence and resets the input profile to default. It logs an error and ends when no
 * ProgrammableVisitorProcess is inside.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class ProgrammableVisitorLeave : ProgrammableEventSequence
    {
        /// <summary>
        /// The goodbye dialogue can only play for patients. Other visitors go straight to the leave
        /// sequence.
        /// </summary>
        [SerializeField] private bool enablePatientGoodbyeDialogue = true;
        public override IEnumerator E_Seq()
        {
            var visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            visitorModule.TryGetInsideProcess<ProgrammableVisitorProcess>(out var visitorProcess);

            if (visitorProcess == null)
            {
                Debug.LogError("Visitor is null");
                yield break;
            }

            // patient is set only when the visitor is a patient. For other visitors it is null,
            // and the checks below skip the dead and goodbye branches.
            TreatmentUtils.IsPatient(visitorProcess, out var patient);
            // A dead patient ends the sequence here, so neither the leave sequence nor the input
            // reset runs.
            if (patient is { TreatmentModel: { IsDead: true } })
            {
                yield break;
            }

            if (enablePatientGoodbyeDialogue && patient != null)
            {
                yield return new PatientLeaveDialogueSequence(patient).E_Seq();
            }

            var visitorLeaveSequence = new LeaveSequence(visitorProcess);
            yield return visitorLeaveSequence.E_Seq();
            
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            // Runs only after the leave sequence finishes.
            inputModule.SetInputProfileToDefault();
        }
    }
}
