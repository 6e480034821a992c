/*
 * Pair a dialogue entry with the viewport it is shown in. The event form adds the callback that
 * DialogueModel.AddEntry hands to OnDialogueAdded listeners, to run when that entry is done.
 */
using System;
namespace TrustYourDoctor.Core.Dialogues
{
    [Serializable]
    public class DialogueContext
    {
        public string viewport;
        public IDialogueEntry dialogueEntry;

        public DialogueContext(string viewport, IDialogueEntry dialogueEntry)
        {
            this.viewport = viewport;
            this.dialogueEntry = dialogueEntry;
        }
    }

    [Serializable]
    public class DialogueEventContext
    {
        public DialogueContext dialogueContext;
        public Action onComplete;

        public DialogueEventContext(DialogueContext dialogueContext, Action onComplete)
        {
            this.dialogueContext = dialogueContext;
            this.onComplete = onComplete;
        }
    }
}
