/*
 * Base asset for sanity punishment effects, each started and ended through the two abstract hooks.
 */
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    public abstract class ManipulatorEffect : ScriptableObject
    {
        public abstract void StartEffect();

        public abstract void EndEffect();
    }
}
