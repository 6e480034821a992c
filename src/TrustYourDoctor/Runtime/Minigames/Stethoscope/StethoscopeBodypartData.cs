/*
 * Serializable lookup from body-part names to the stethoscope sound, prefab and tint used for that
 * part.
 */
using System;
using System.Linq;
using FMODUnity;
using TrustYourDoctor.Runtime.InterationSystem;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Minigames.Stethoscope
{
    [Serializable]
    public class StethoscopeBodypartData
    {
        [Serializable]
        public class Data
        {
            public string bodyPart;
            public EventReference sound;
            public StethoscopeBodyPart prefab;
            public Color bodypartColor = Color.white;
        }

        [SerializeField] private Data[] data;

        public Data GetData(string bodyPart)
        {
            // Matches names case-insensitively, so "Chest" and "chest" find the same entry.
            // Returns the first match, or null when none matches.
            return data.FirstOrDefault(d => d.bodyPart.Equals(bodyPart, StringComparison.OrdinalIgnoreCase));
        }
    }
}
