/*
 * Signals that a queued dialogue message was skipped, passing that QueuedMessage to every
 * subscriber.
 */
using System;
using TrustYourDoctor.Core.Dialogues;

namespace TrustYourDoctor.Runtime.EventsBus
{
    public class DialogueEventsBus
    {
        public event Action<QueuedMessage> OnDialogueSkip;

        public void Invoke_OnDialogueSkip(QueuedMessage entry)
        {
            OnDialogueSkip?.Invoke(entry);
        }
    }
}
