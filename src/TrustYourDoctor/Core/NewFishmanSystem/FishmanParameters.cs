/*
 * Serializable settings blocks: reputation scaling for one transform level, and a list of
 * difficulties that map to a starting transform level.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Core.NewFishmanSystem
{
    [Serializable]
    public class FishmanParameter
    {
        [SerializeField] private int transformLevel;

        [Header("Reputation By Treatment Score")] [SerializeField]
        private float changeValue;

        [SerializeField] private AnimationCurve reputationCurve;

        public int TransformLevel => transformLevel;

        public float GetReputationChangeByTreatmentScore(float argScore)
        {
            // The curve maps a treatment score to a factor, which is then multiplied by
            // changeValue. For example, a curve value of 0.5 at score 4 with a changeValue of 10
            // gives 5.
            return reputationCurve.Evaluate(argScore) * changeValue;
        }
    }
    
    [Serializable]
    public class TransformLevelForDifficulty
    {
        [SerializeField] public Difficulty[] difficulty;
        [SerializeField] public int transformLevel = 1;
    }
}
