/*
 * Serializable lookup, filled in the inspector as a list of variations, that maps a body-part name
 * and a race to a component of type T.
 */
using System;
using System.Linq;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.InterationSystem;
using UnityEngine;

namespace TrustYourDoctor.Core.Body
{
    [Serializable]
    public class CloseupBodyPart<T> where T : MonoBehaviour
    {
        [SerializeField]
        private Variation[] variations;
        public T FindBodyPart(SymptomBodyPart bodyPart, Race race)
        {
            // The name match ignores case but the race must be equal; the first matching variation
            // wins, so later duplicates are never reached.
            Variation variation = variations.FirstOrDefault(v => v.BodypartName.Equals(bodyPart.BodyPart, StringComparison.OrdinalIgnoreCase) && v.Race == race);
            if (variation == null)
            {
                return null;
            }
            return variation.Part;
        }
        [Serializable]
        public class Variation
        {
            public string BodypartName;
            public Race Race;
            public T Part;
        }
    }
}
