/*
 * Serializable list of dialogue entries tied to one viewport key. Enumerating it yields, for each
 * entry, a pair of that key and the entry. The enumerator starts before the first element, so
 * MoveNext has to be called before Current is read. After the last element, MoveNext returns
 * false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace TrustYourDoctor.Core.Dialogues
{
    [Serializable]
    public class DialogueEntryContainer : IDialogueProvider
    {
        [SerializeField]
        string viewport;

        public DialogueEntry[] dialoguePhrases;


        #region internal enumerator
        [Serializable]
        class Enumerator : IEnumerator<(string,IDialogueEntry)>
        {
            readonly DialogueEntry[] entryCollection;
            readonly string viewport;
            /// <summary>
            /// -1 means "before the first element"; Reset returns the enumerator to this state.
            /// </summary>
            int position = -1;

            public Enumerator(DialogueEntry[] entryCollection, string viewport)
            {
                this.entryCollection = entryCollection;
                this.viewport = viewport;
            }

            public (string, IDialogueEntry) Current
            {
                // Every pair carries the same viewport string. Reading this before the first
                // MoveNext indexes at -1.
                get => (viewport, entryCollection[position]);
            }

            object IEnumerator.Current => Current;

            public void Dispose() { }

            public bool MoveNext()
            {
                position++;
                return position < entryCollection.Length;
            }

            public void Reset()
            {
                position = -1;
            }
        }
        #endregion
        #region interface implementation

        /// <summary>
        /// Each call builds a new enumerator over the array as it is at that moment.
        /// </summary>
        public IEnumerator<(string, IDialogueEntry)> GetEnumerator() => new Enumerator(dialoguePhrases, viewport);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        #endregion
    }
}
