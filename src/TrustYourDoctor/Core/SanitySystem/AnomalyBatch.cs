/*
 * Holds one batch of anomaly providers as an asset, with the anomaly level that activates it, the
 * sanity it adds, and whether it raises the anomaly level. PickRandom shuffles a pre-filtered
 * provider array and returns either that whole array or a copy of its first `random` entries.
 */
using System;
using MiteZa.Extensions;
using UnityEngine;

namespace TrustYourDoctor.Core.SanitySystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Sanity/AnomalyBatch")]
    public class AnomalyBatch : ScriptableObject
    {
        [SerializeField] private int activationAnomalyLevel;
        [SerializeField] private float sanityIncrease;
        [SerializeField] private bool increasesAnomaly;

        [SerializeField, Tooltip("If set to <= 0, all effects are used. If set to \"n\" , \"n\" effects will be selected randomly for punishment")]
        private int random;
        
        [SerializeField, Tooltip("Note: all the anomalies in this batch that meet their activation condition activate at once. But only the one that was successfully shown first stays. The rest are discarded. The same anomaly can not repeat after at least 2 different ones are shown in between")]
        private AnomalyProvider[] anomalyProviders;
        
        public int ActivationAnomalyLevel => activationAnomalyLevel;
        /// <summary>
        /// The flag becomes a step of exactly 0 or 1.
        /// </summary>
        public int AnomalyIncrease => increasesAnomaly ? 1 : 0;
        public float SanityIncrease => sanityIncrease;
        
        public AnomalyProvider[] AnomalyProviders => anomalyProviders;

        public AnomalyProvider[] PickRandom(AnomalyProvider[] filteredProviders)
        {
            // The return value is not used, so what counts is the order filteredProviders holds
            // afterwards, which the caller also sees.
            filteredProviders.ShuffleInPlace();
            
            // A value of 0 or less, or one at least the array length, returns the same array
            // instance. For example, random = 7 with 5 providers returns all 5.
            if (random <= 0 || random >= filteredProviders.Length)
            {
                return filteredProviders;
            }

            // With random = 3 and 5 providers, the first 3 shuffled entries are copied into a new
            // array.
            var result = new AnomalyProvider[random];
            Array.Copy(filteredProviders, result, random);
            return result;
        }
    }
}
