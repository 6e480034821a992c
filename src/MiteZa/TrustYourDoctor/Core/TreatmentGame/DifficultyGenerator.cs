/*
 * Base asset for anything that produces an IDifficultyProvider; each subclass chooses how.
 */
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public abstract class DifficultyGenerator : ScriptableObject
    {
        public abstract IDifficultyProvider GetProvider();
    }
}
