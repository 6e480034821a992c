/*
 * Picks a Difficulty at random from weighted entries. Validate rescales the positive weights to
 * sum to 100. GetRandomDifficulty relies on that, because it draws a number between 0.0001 and 100
 * and walks a running total of the weights.
 */
using System;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [Serializable]
    public class DifficultySelector
    {
        [Serializable]
        public class Chance
        {
            public Difficulty difficulty;
            public float probability;
        }

        public Chance[] difficultyProbabilities;

        public void Validate()
        {
            // Only positive weights enter the sum: weights 1 and 3 give a sum of 4 and a factor of
            // 25, and become 25 and 75.
            float sum = difficultyProbabilities.Where(p => p.probability > 0f).Sum(p => p.probability);

            // With no positive weight the entries stay as they are.
            if (sum == 0f)
                return;

            float fraction = 100f / sum;

            foreach (Chance chance in difficultyProbabilities)
                chance.probability *= fraction;
        }

        public Difficulty GetRandomDifficulty()
        {
            float random = UnityEngine.Random.Range(0.0001f, 100f);

            float acumalation = 0f;

            foreach (Chance chance in difficultyProbabilities)
            {
                // Zero and negative entries are never chosen.
                if (chance.probability <= 0f)
                    continue;

                acumalation += chance.probability;

                // With weights 25 and 75, a draw of 30 passes the first total of 25 and stops at
                // 100, giving the second difficulty.
                if (random <= acumalation)
                    return chance.difficulty;
            }
						
            // Reached when the weights sum below the draw, for example when Validate was not run;
            // an error is logged and some Difficulty value is returned at random.
            Debug.LogError($"Rand: {random} not found!!!!");
            
            return Enum.GetValues(typeof(Difficulty))
                .Cast<Difficulty>()
                .GetRandom();
        }     
    }
}
