/*
 * Holds the visit step that waits for a treatment outcome, plus the greeting and goodbye
 * dialogues. TreatmentSequence subscribes to medical-card, signing and death events when it is
 * constructed. It then waits frame by frame until one of them sets its result, and afterwards
 * raises the treatment-end event that the daily records turn into income. Each dialogue sequence
 * queues a phrase on the patient's dialogue model and waits for its speak callback before going
 * on.
 */
using System;
using System.Collections;
using MiteZa.AnalyticsModule;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.StaticData;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;

namespace TrustYourDoctor.Core.PatientAcceptance
{
    public class TreatmentSequence : Sequence
    {
        public enum TreatmentSequenceResult
        {
            None, CanLeave, Dead
        }

        /// <summary>
        /// Stays None until a handler runs. E_Seq ends on the first other value, but a later
        /// handler call still overwrites the field the visit reads.
        /// </summary>
        public TreatmentSequenceResult treatmentSequenceResult;
        private VisitorProcess _process;
        

        /// <summary>
        /// Subscribing in the constructor means events fired before E_Seq begins still set the
        /// result.
        /// </summary>
        public TreatmentSequence(VisitorProcess argProcess)
        {
            _process = argProcess;
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventGameModule))
            {
                eventGameModule.InteractableEventBus.OnMedcardGivenToPatient += HandleSendVisitor;
                eventGameModule.InteractableEventBus.OnFinishSign += OnSignFinished;
            }
            
            if (TreatmentUtils.IsPatient(_process, out PatientModel patient))
            {
                patient.TreatmentModel.OnDead += OnDead;
            }
        }

        /// <summary>
        /// After the card is signed, the camera is freed and refocused, and an analytics event
        /// records the day, the treatment difficulty and the score.
        /// </summary>
        private void OnSignFinished()
        {
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            cameraModule.isLocked = false;
            cameraModule.FocusCamera(FixedCamera.FocusPointsType.Default);

            if (!TreatmentUtils.IsPatient(_process, out PatientModel patient)) return;
            patient.TreatmentModel.OnDead += OnDead;

            
            GlobalGameVariablesModule globalGameVariablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();

            GameModulesHandler.GlobalModules.GetModule<AnalyticsGameModule>().CollectEvent(
                new DesignEvent($"Day {globalGameVariablesModule.GetCurrentDay()}", "Treatment",
                    patient.TreatmentModel._difficulty.ToString())
                { Value = patient.TreatmentModel.TreatmentScore });
        }

        /// <summary>
        /// Death and a card hand-over write the same field, so whichever comes last decides the
        /// outcome.
        /// </summary>
        private void OnDead()
        {
            Debug.Log("On Dead");
            treatmentSequenceResult = TreatmentSequenceResult.Dead;
        }

        private void HandleSendVisitor()
        {
            treatmentSequenceResult = TreatmentSequenceResult.CanLeave;
        }

        public override IEnumerator E_Seq()
        {
            // Polls once per frame; with no death and no card hand-over, this step never ends.
            while (treatmentSequenceResult == TreatmentSequenceResult.None)
            {
                yield return null;
            }

            if (_process.Visitor is PatientModel patientModel)
            {
                GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.InvokeTreatmentEnd(patientModel.TreatmentModel);
            }
        }
    }

    public class PatientLeaveDialogueSequence : Sequence
    {
        PatientModel patient;

        public PatientLeaveDialogueSequence(PatientModel argPatient)
        {
            patient = argPatient;
        }

        /// <summary>
        /// Frees the camera just long enough to focus on the default point, then locks it for the
        /// farewell.
        /// </summary>
        public override IEnumerator E_Seq()
        {
            CameraModule cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            cameraModule.isLocked = false;
            cameraModule.FocusCamera(FixedCamera.FocusPointsType.Default);
            cameraModule.isLocked = true;

            DialogueModel dialogueModel = patient.DialogueModel;
            
            float treatmentTotalScore = patient.TreatmentModel.TreatmentScore;
            GenericDialogueEntryDatabase templates = Runtime.StaticData.StaticData.dialogueTemplates;

            // Healed means a score above zero, which selects the healed goodbyes; when no phrase
            // is returned, the step ends at once.
            DialogueEntry phrase = treatmentTotalScore > 0 ? templates.goodbyeHealedContainer.dialoguePhrases.TryRandomElement() : templates.goodbyeNotHealedContainer.dialoguePhrases.TryRandomElement();
            if (phrase == null)
            {
                yield break;
            }
            
            bool spoken = false;
            // The speak callback flips a flag captured by the lambda, so WaitUntil ends once the
            // line has been spoken.
            Action onSpeak = () => { spoken = true; };

            dialogueModel.AddEntry(phrase, null, onSpeak);

            yield return new WaitUntil(() => spoken);
        }
    }

    public class PatientArriveDialogueSequence : Sequence
    {
        public PatientArriveDialogueSequence(PatientVisitProcess patientVisitProcess)
        {
            this.patientVisitProcess = patientVisitProcess;
        }

        private PatientVisitProcess patientVisitProcess;

        public override IEnumerator E_Seq()
        {
            var dialogueModel = patientVisitProcess.Patient.DialogueModel;
            var templates = Runtime.StaticData.StaticData.dialogueTemplates;

            bool spoken = false;
            Action onSpeak = () => { spoken = true; };
            // Local helper that skips a null entry and otherwise queues it and waits. Resetting
            // the shared flag first keeps an earlier line from ending the wait for the next one.
            IEnumerator ReadDialogue(DialogueEntry entry)
            {
                if (entry == null)
                {
                    yield break;
                }

                spoken = false;

                dialogueModel.AddEntry(entry, null, onSpeak);

                yield return new WaitUntil(() => spoken);
            }


            yield return ReadDialogue(templates.greetingsContainer.dialoguePhrases.TryRandomElement());

            // Hints depend on the patient's illness and the visit difficulty. Each hint is spoken
            // in turn, and a no-hint phrase is used only when there are none.
            var hints = GameModulesHandler.GameModules.GetModule<MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints.HintsModule>()
                .GetHints(patientVisitProcess.Patient.TreatmentModel.Illness, patientVisitProcess.Difficulty);
            var hasHints = !hints.IsNullOrEmpty();
            
            if (hasHints)
            {
                foreach (var hint in hints)
                {
                    yield return ReadDialogue(hint);
                }
            }
            else
            {
                yield return ReadDialogue(templates.hasNoHintContainer.dialoguePhrases.TryRandomElement());
            }
        }
    }
}
