/*
 * Abstract list entry with a completion flag, a sprite and text. Its nested save form holds the
 * same flag, and its Deserialize rebuilds an entry from what Serialize produced.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Core.ListGiver
{
    public abstract class ListElementData
    {
        public bool isComplete;

        public abstract ListElementSaveData Serialize();

        public abstract Sprite GetVisual();

        public abstract string GetText();

        [Serializable]
        public abstract class ListElementSaveData
        {
            public bool isComplete;

            public abstract ListElementData Deserialize();
        }

        public virtual void Dispose()
        {
        }
    }
}
