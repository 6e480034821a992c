/*
 * Serialized list of dialogue lines, each tagged with its own viewport, which a caller iterates as
 * (viewport, entry) pairs in array order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TrustYourDoctor.Core.Dialogues
{
    [Serializable]
    public class MultiViewportEntryContainer : IDialogueProvider
    {
        [Serializable]
        private class Entry
        {
            [SerializeField] public string viewport;
            [SerializeField] public DialogueEntry entry;
        }

        [SerializeField] Entry[] dialoguePhrases;

        public IEnumerator<(string, IDialogueEntry)> GetEnumerator()
        {
            // Each call returns a new enumerator over the same array, so separate iterations do
            // not share a position.
            return new Enumerator(dialoguePhrases);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        [Serializable]
        private class Enumerator : IEnumerator<(string, IDialogueEntry)>
        {
            private readonly Entry[] dialoguePhrases;
            /// <summary>
            /// -1 means before the first element; reading Current there, or after MoveNext has
            /// returned false, indexes outside the array and throws.
            /// </summary>
            private int position = -1;

            public Enumerator(Entry[] dialoguePhrases)
            {
                this.dialoguePhrases = dialoguePhrases;
            }

            public (string, IDialogueEntry) Current
            {
                get
                {
                    var dialoguePhrase = dialoguePhrases[position];
                    return (dialoguePhrase.viewport, dialoguePhrase.entry);
                }
            }

            object IEnumerator.Current => Current;

            public void Dispose()
            {
                
            }

            public bool MoveNext()
            {
                position++;
                // Each call advances, even past the end, so it keeps returning false until Reset;
                // a null array throws here.
                return (position < dialoguePhrases.Length);
            }

            public void Reset()
            {
                position = -1;
            }
        }
    }
}
