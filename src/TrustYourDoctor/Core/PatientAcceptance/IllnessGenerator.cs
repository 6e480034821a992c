/*
 * Builds illnesses by pairing a random medicine category from the treatment parameters with a
 * dose. IllnessGenerator draws the dose from the range whose difficulty is nearest the requested
 * one, while ConcreteDoseIllnessGenerator uses the dose it was given.
 */
using System.Collections.Generic;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using UnityEngine;

namespace TrustYourDoctor.Core.PatientAcceptance
{
    public class IllnessGenerator : IIllnessGenerationStrategy
    {
        private readonly Difficulty _difficulty;
        public IllnessGenerator(Difficulty argDifficulty)
        {
            _difficulty = argDifficulty;
        }

        public MiteZa.TrustYourDoctor.Core.TreatmentGame.Illness Generate()
        {
            var treatmentModule = GameModulesHandler.GameModules.GetModule<TreatmentModule>();
            var randomMedicine = treatmentModule.TreatmentParameters.medicineCategories.RandomElement();

            var selectedOptions = new List<ValueByDifficulty>();
            int targetDifficultyInt = (int)_difficulty;
            // Starts at the largest int so that the first option always becomes the best so far.
            int minimalDifficultyDelta = int.MaxValue;
            
            foreach (var option in treatmentModule.TreatmentParameters.valuesByDifficulty)
            {
                int optionDifficultyInt = (int)option.difficulty;
                // A closer option discards the earlier ones, and equally close options are all
                // kept. Example: a target of 2 with options at 1, 3 and 4 gives deltas 1, 1 and 2,
                // so the options at 1 and 3 remain.
                int delta = Mathf.Abs(targetDifficultyInt - optionDifficultyInt);

                //Если дельта меньше - удаляем старые, добавляем новый
                if (delta < minimalDifficultyDelta)
                {
                    minimalDifficultyDelta = delta;
                    selectedOptions.Clear();            
                    selectedOptions.Add(option);
                    continue;
                }

                // если приближается к установленной - добавляем сложность в доступные
                if (delta == minimalDifficultyDelta)
                {
                    selectedOptions.Add(option);
                }
            }

            var result = selectedOptions.GetRandom();
            // With integer bounds Random.Range excludes the upper one, so the +1 lets max itself
            // be chosen; min 3 and max 5 yield 3, 4 or 5.
            var dose = Random.Range(result.min, result.max + 1);

            return new MiteZa.TrustYourDoctor.Core.TreatmentGame.Illness(randomMedicine, dose);
        }
    }

    public class ConcreteDoseIllnessGenerator : IIllnessGenerationStrategy
    {
        private readonly int _concreteDose;
        private readonly Difficulty _difficulty;

        public ConcreteDoseIllnessGenerator(Difficulty argDifficulty, int argConcreteDose)
        {
            _concreteDose = argConcreteDose;
            _difficulty = argDifficulty;
        }
        /// <summary>
        /// The medicine is still picked at random; only the dose is fixed.
        /// </summary>
        public MiteZa.TrustYourDoctor.Core.TreatmentGame.Illness Generate()
        {
            var treatmentModule = GameModulesHandler.GameModules.GetModule<TreatmentModule>();
            var randomMedicine = treatmentModule.TreatmentParameters.medicineCategories.RandomElement();
            return new MiteZa.TrustYourDoctor.Core.TreatmentGame.Illness(randomMedicine, _concreteDose);
        }
    }
}
