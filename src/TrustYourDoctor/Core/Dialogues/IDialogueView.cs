/*
 * Dialogue display contract: set one entry with its wait time and completion callback, show, hide,
 * clear, or set many entries at once, with a settable speaker and a viewport key.
 */
using System;
using System.Collections.Generic;
using TrustYourDoctor.Core.NewDialogueSystem;

namespace TrustYourDoctor.Core.Dialogues
{
    public interface IDialogueView
    {
        IDialogueSpeaker Speaker { get; set; }

        void SetDialogueEntry(string entry, float waitTime, Action onComplete);
        void ShowDialogue();
        void HideDialogue();
        void Clear();
        void SetEntriesImmediate(List<string> dialogueEntries);
        string ViewportKey { get; }
    }
}
