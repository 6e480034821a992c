/*
 * Plays a patient's greeting and then their illness hints one by one, and lets the player cut it
 * short. The constructor subscribes to the splash-medicine and injection events and starts E_Seq
 * at once. Either event stops the routine and puts every hint not yet spoken into the dialogue
 * model together, followed by a single refresh. Hints leave the front of entriesLeft as they are
 * spoken, so the list holds only unspoken ones.
 */
namespace TrustYourDoctor.Core.PatientAcceptance
{
    using System.Collections;
    using System.Collections.Generic;
    using MiteZa.Extensions;
    using MiteZa.GameModules;
    using TrustYourDoctor.Core.Dialogues;
    using MiteZa.TrustYourDoctor.Core.TreatmentGame;
    using MiteZa.TrustYourDoctor.Core.TreatmentGame.Hints;
    using TrustYourDoctor.Runtime.EventsBus;
    using TrustYourDoctor.Runtime.StaticData;
    using UnityEngine;

    public class SkippablePatientDialogueSequence : Sequence
    {
        private PatientVisitProcess patientVisitProcess;
        private Coroutine seq;
        /// <summary>
        /// Stays null until the greeting has been spoken and the hints fetched.
        /// </summary>
        private List<DialogueEntry> entriesLeft;

        public SkippablePatientDialogueSequence(PatientVisitProcess patientVisitProcess)
        {
            this.patientVisitProcess = patientVisitProcess;
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventModule.InteractableEventBus.OnStartSplashMedUse += OnUseSplash;
            eventModule.InteractableEventBus.OnStartToInject += OnStartToInject;
            seq = GameModuleManager.Instance.StartCoroutine(E_Seq());
        }

        private void OnStartToInject()
        {
            SkipDialogue();
        }

        private void OnUseSplash(MedicineComponent obj)
        {
            SkipDialogue();
        }

        private void SkipDialogue()
        {
            // seq is cleared just below, so only the first skip acts while the routine runs.
            if (seq == null) return;
            GameModuleManager.Instance.StopCoroutine(seq);
            seq = null;
            // entriesLeft is still null if the skip lands during the greeting, before hints were
            // fetched; then they are fetched here before flushing.
            if (entriesLeft == null)
                entriesLeft = GameModulesHandler.GameModules.GetModule<HintsModule>().GetHints(patientVisitProcess.Patient.TreatmentModel.Illness, patientVisitProcess.Difficulty);
            if (entriesLeft.IsNullOrEmpty()) return;
            var model = patientVisitProcess.Patient.DialogueModel;
            foreach (var entry in entriesLeft)
            {
                model.AddEntrySilent(entry);
            }

            // Entries are added without notifications, and the model is refreshed once after all
            // of them.
            model.Refresh();
        }

        public override IEnumerator E_Seq()
        {
            var dialogueModel = patientVisitProcess.Patient.DialogueModel;
            var templates = StaticData.dialogueTemplates;
            bool spoken = false;
            System.Action onSpeak = () => spoken = true;
            var speakAwaiter = new WaitUntil(() => spoken);

            IEnumerator E_DialogueRoutine(DialogueEntry entry)
            {
                // A null entry is skipped without waiting, so a missing phrase cannot stall the
                // sequence.
                if (entry == null) yield break;
                spoken = false;
                dialogueModel.AddEntry(entry, null, onSpeak);
                yield return speakAwaiter;
            }

            yield return E_DialogueRoutine(templates.greetingsContainer.dialoguePhrases.TryRandomElement());

            var hintsModule = GameModulesHandler.GameModules.GetModule<HintsModule>();
            entriesLeft = hintsModule.GetHints(patientVisitProcess.Patient.TreatmentModel.Illness, patientVisitProcess.Difficulty);
            // With no hints, one no-hint phrase is spoken instead and the sequence ends.
            if (entriesLeft.IsNullOrEmpty())
            {
                yield return E_DialogueRoutine(templates.hasNoHintContainer.dialoguePhrases.TryRandomElement());
                yield break;
            }

            while (entriesLeft.Count > 0)
            {
                // Each entry is removed before it is spoken, so a skip during a line re-adds only
                // the lines after it.
                var entry = entriesLeft[0];
                entriesLeft.RemoveAt(0);
                yield return E_DialogueRoutine(entry);
            }
        }
    }
}
