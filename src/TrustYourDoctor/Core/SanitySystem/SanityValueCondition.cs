/*
 * Compares sanity to target using strict comparisons, so a value equal to target is false
 * whichever direction is set.
 */
using System;
using MiteZa.GameModules;
using UnityEngine;
using UnityEngine.Serialization;

namespace TrustYourDoctor.Core.SanitySystem
{
    [Serializable]
    public class SanityValueCondition : SanityConditions
    {
        [SerializeField] private bool greater;
        
        [SerializeField] private float target;

        public override bool Evaluate()
        {
            float sanityValue = GameModulesHandler.GameModules.GetModule<SanityModule>().SanityValue;

            // Example: target 50 with greater on passes at 50.1 but not at 50.
            return greater ? sanityValue > target : sanityValue < target;
        }
    }
}
