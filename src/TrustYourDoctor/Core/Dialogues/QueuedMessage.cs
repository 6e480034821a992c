/*
 * One queued dialogue line: its text, extra seconds to wait after speaking, and the callback run
 * when it finishes, is skipped or is cleared.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Core.Dialogues
{
    public class QueuedMessage
    {
        public QueuedMessage(string message, float waitTime, Action onComplete)
        {
            this.message = message;
            this.waitTime = waitTime;
            this.onComplete = onComplete;
        }

        public string message;

        public float waitTime;

        public Action onComplete;
    }
}
