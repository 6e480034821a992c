/*
 * Thin wrappers for random game content: a random illness for a difficulty via its illness
 * generator, a random difficulty for the day from TreatmentModule, and seeding of Unity's global
 * random state.
 */
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.Illnesses;
using UnityEngine;
using MiteZa.GameModules;
using Random = UnityEngine.Random;

namespace TrustYourDoctor.Core.Utilities
{
    public static class RandomUtility
    {
        public static Illness RandomIllness(this Difficulty argDifficulty)
        {
            var illnessGenerator = TreatmentUtils.GetIllnessGenerator(argDifficulty);
            return illnessGenerator.Generate();
        }

        public static Difficulty RandomDifficulty(bool isFishman)
        {
            return GameModulesHandler.GameModules.GetModule<TreatmentModule>().GetRandomDiffucltyForDay(isFishman);
        }

        public static void InitState(int seed)
        {
            // Seeds UnityEngine.Random's shared state, so Unity random calls after it repeat the
            // same sequence for the same seed.
            Random.InitState(seed);
        }
    }
}
