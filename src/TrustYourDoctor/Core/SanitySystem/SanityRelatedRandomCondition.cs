/*
 * Randomly passes with a probability read from a curve of sanity. Sanity 0 to 100 is scaled to the
 * curve's 0 to 1 input.
 */
using System;
using MiteZa.GameModules;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TrustYourDoctor.Core.SanitySystem
{
    [Serializable]
    public class SanityRelatedRandomCondition : SanityConditions
    {
        [SerializeField, Tooltip("X-sanity value, range: [0;1]. Y- chance, range: [0;1]")]
        private AnimationCurve statisticCurve;
        public override bool Evaluate()
        {
            float sanityDependentChance =
                statisticCurve.Evaluate(GameModulesHandler.GameModules.GetModule<SanityModule>().SanityValue * .01f);

            // The lower bound above zero means a curve value of 0 never passes. Example: sanity 40
            // reading 0.25 passes on about a quarter of rolls.
            float randomResult = Random.Range(.0001f, 1f);

            return sanityDependentChance >= randomResult;
        }
    }
}
