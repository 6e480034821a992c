/*
 * Serialized set of literal dialogue lines that all share one viewport, iterated as (viewport,
 * entry) pairs in array order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TrustYourDoctor.Core.Dialogues
{
    [Serializable]
    public class StaticTextContainer : IDialogueProvider
    {
        [SerializeField] private string viewport;
        /// <summary>
        /// Public, unlike viewport; a null array makes MoveNext throw.
        /// </summary>
        [SerializeField] public DirectDialogueEntry[] data;

        public IEnumerator<(string, IDialogueEntry)> GetEnumerator()
        {
            return new Enumerator(data, viewport);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        [Serializable]
        private class Enumerator : IEnumerator<(string, IDialogueEntry)>
        {
            private readonly DirectDialogueEntry[] entryCollection;
            private readonly string viewport;
            /// <summary>
            /// -1 is before the first element; reading Current there, or past the end, indexes
            /// outside the array and throws.
            /// </summary>
            private int position = -1;

            public Enumerator(DirectDialogueEntry[] entryCollection, string viewport)
            {
                this.entryCollection = entryCollection;
                this.viewport = viewport;
            }

            public (string, IDialogueEntry) Current => (viewport, entryCollection[position]);

            object IEnumerator.Current => Current;

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                position++;
                // Keeps advancing on every call, so after the end it returns false until Reset.
                return position < entryCollection.Length;
            }

            public void Reset()
            {
                position = -1;
            }
        }
    }
}
