/*
 * Feeds new dialogue entries for its viewport to the view, optionally split at commas into timed
 * pieces, and clears the view when the model clears. On refresh or a language change it rebuilds
 * the whole visible history. It also builds a speaker from the character model and the outside
 * visitor process and hands it to the view.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.Audio;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.Core.NewDialogueSystem
{
    public class MainDialoguePresenter : DialoguePresenter
    {
        [SerializeField]
        protected bool allowsTextSplitting = true;
        protected IDialogueSpeaker dialogueSpeaker;

        public IDialogueSpeaker Speaker => dialogueSpeaker;

        public override void Initialize(CharacterPresenter p, CharacterModel cm)
        {
            // Base must run first: it sets characterModel, which GenerateSpeaker reads, and the
            // view that receives the speaker.
            base.Initialize(p, cm);

            dialogueSpeaker = GenerateSpeaker();
            dialogueView.Speaker = dialogueSpeaker;

            characterModel.DialogueModel.OnDialogueAdded += OnDialogueAdded;
            characterModel.DialogueModel.OnClear += OnDialogueCleared;
            characterModel.DialogueModel.OnRefresh += OnRefresh;
            GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().OnLanguageUpdated += OnLanguageUpdated;
        }

        public override void Dispose()
        {
            base.Dispose();
            if (characterModel != null)
            {
                characterModel.DialogueModel.OnDialogueAdded -= OnDialogueAdded;
                characterModel.DialogueModel.OnClear -= OnDialogueCleared;
                characterModel.DialogueModel.OnRefresh -= OnRefresh;
            }
            // TryGetModule lets Dispose run even after the localization module is gone.
            if (GameModulesHandler.GlobalModules.TryGetModule(out LocalizationModule module))
            {
                module.OnLanguageUpdated -= OnLanguageUpdated;
            }
        }

        protected virtual void OnDialogueAdded(DialogueEventContext argDialogueEventContext)
        {
            if (!IsEntryForThisViewport(argDialogueEventContext.dialogueContext.viewport))
                return;

            string coreMsg = argDialogueEventContext.dialogueContext.dialogueEntry.GetMessage();
            float waitTime = argDialogueEventContext.dialogueContext.dialogueEntry.WaitTime;
            
            void SetEntryImmediate(string msg)
            {
                // A wait time of zero or less falls back to the model's default gap between
                // entries.
                dialogueView.SetDialogueEntry(msg, waitTime <= 0 ? DialogueModel.GetWaitTimeBetweenEntries() : waitTime,
                    argDialogueEventContext.onComplete);
            }
            if (!allowsTextSplitting)
            {
                SetEntryImmediate(coreMsg);
                return;
            }
            
            // With splitting off, or when the message yields a single fragment, the whole message
            // is shown at once.
            List<string> pharseEntries = DialogueModel.SeparateByChar(coreMsg, ',');

            if (pharseEntries.IsNullOrEmpty() || pharseEntries.Count == 1)
            {
                SetEntryImmediate(coreMsg);
                return;
            }

            // The entry's wait time is shared evenly across fragments: 6 over three fragments
            // gives 2 each. A wait of zero gives zero per fragment, so each fragment falls back to
            // the default gap.
            float separatedTime = waitTime / pharseEntries.Count;
            // Shows the fragment at index, then chains to the next one from the view's completion
            // callback. Past the last fragment it fires the entry's own onComplete, so that
            // callback fires once, after all pieces.
            void SetEntrTime(List<string> messages, float waitTime, int index)
            {
                if (index >= messages.Count)
                {
                    argDialogueEventContext.onComplete?.Invoke();
                    return;
                }
                
                dialogueView.SetDialogueEntry(messages[index], waitTime <= 0 ? DialogueModel.GetWaitTimeBetweenEntries() : waitTime,
                    () => SetEntrTime(messages, waitTime, index + 1));
            }
            int i = 0;
            
            SetEntrTime(pharseEntries, separatedTime, i);
        }

        protected virtual void OnDialogueCleared()
        {
            dialogueView.Clear();
        }

        private void OnRefresh()
        {
            dialogueView.Clear();
            // Calls the base viewport check directly, so subclass overrides of
            // IsEntryForThisViewport do not affect the rebuild.
            IEnumerable<DialogueContext> filteredEntries =
                characterModel.DialogueModel.Entries.Where(e => base.IsEntryForThisViewport(e.viewport));

            // Uses the same comma splitting as for new entries, flattened into one list and shown
            // at once without per-piece timing.
            List<string> messages = allowsTextSplitting
                ? filteredEntries.SelectMany(context =>
                {
                    var msg = context.dialogueEntry.GetMessage();
                    
                    List<string> pharseEntries = DialogueModel.SeparateByChar(msg, ',');

                    if (pharseEntries.IsNullOrEmpty() || pharseEntries.Count == 1)
                    {
                        return new List<string> { msg };
                    }

                    return pharseEntries;
                }).ToList()
                : filteredEntries.Select(context => context.dialogueEntry.GetMessage()).ToList();
            dialogueView.SetEntriesImmediate(messages);
        }

        protected virtual void OnLanguageUpdated()
        {
            // The rebuild re-reads every entry's message through GetMessage.
            OnRefresh();
        }

        protected virtual IDialogueSpeaker GenerateSpeaker()
        {
            VisitorModule visitorsModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            // With no outside process, the speaker is created without a character view.
            visitorsModule.TryGetOutsideProcess(out VisitorProcess process);
            return new CharacterSpeaker(characterModel, process?.CharacterView);
        }
    }
}
