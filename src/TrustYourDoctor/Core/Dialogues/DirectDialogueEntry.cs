/*
 * Dialogue line holding literal text, which GetMessage returns as is with no localization; its
 * wait time defaults to -1, like the localized entry.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Core.Dialogues
{
    [Serializable]
    public class DirectDialogueEntry : IDialogueEntry
    {
        [SerializeField] private string entry;
        public float WaitTime => waitTime;
        [SerializeField] private float waitTime = -1f;

        public DirectDialogueEntry(string entry, float waitTime = -1f)
        {
            this.entry = entry;
            this.waitTime = waitTime;
        }

        public string GetMessage() => entry;
    }
}
