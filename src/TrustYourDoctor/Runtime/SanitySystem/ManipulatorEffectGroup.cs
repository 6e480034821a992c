/*
 * A group of punishment effects tied to a sanity level, which starts either every effect or a
 * random subset. The subset is chosen on the first StartEffects after construction or
 * ClearEffects, and it is then reused. This means EndEffects ends the same effects that were
 * started, and repeated starts rerun that same selection until ClearEffects resets it.
 */
using System;
using System.Linq;
using MiteZa.Extensions;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SanitySystem
{
    [Serializable]
    public class ManipulatorEffectGroup
    {
        [SerializeField] 
        private float sanityLevel;

        [SerializeField, Tooltip("If set to <= 0, all effects are used. If set to \"n\" , \"n\" effects will be selected randomly for punishment")]
        private int random;

        [SerializeField] 
        private ManipulatorEffect[] effects;

        /// <summary>
        /// This field is not serialized, so the selection starts empty after a load and is picked
        /// anew.
        /// </summary>
        [NonSerialized] 
        private ManipulatorEffect[] currentlyActiveEffects;

        public float SanityLevel => sanityLevel;

        public void StartEffects()
        {
            if (currentlyActiveEffects.IsNullOrEmpty())
            {
                // Example: with 5 effects, a random value of 0 or 7 uses all 5, while a value of 2
                // shuffles the effects and keeps the first 2.
                if (random <= 0 || random >= effects.Length)
                {
                    // Keeps a reference to the serialized array itself, not a copy.
                    currentlyActiveEffects = effects;
                }
                else
                {
                    ManipulatorEffect[] activationOrder = effects.Shuffle();
                    currentlyActiveEffects = new ManipulatorEffect[random];
                    Array.Copy(activationOrder, currentlyActiveEffects, random);
                }
            }
            
            // Covers an empty or missing effects array, which leaves nothing to start.
            if (!currentlyActiveEffects.IsNullOrEmpty())
            {
                foreach (ManipulatorEffect effect in currentlyActiveEffects)
                {
                    effect.StartEffect();
                }
            }
        }

        public void EndEffects()
        {
            if (!currentlyActiveEffects.IsNullOrEmpty())
            {
                foreach (ManipulatorEffect effect in currentlyActiveEffects)
                {
                    effect.EndEffect();
                }
            }
        }

        public void ClearEffects()
        {
            currentlyActiveEffects = null;
        }
    }
}
