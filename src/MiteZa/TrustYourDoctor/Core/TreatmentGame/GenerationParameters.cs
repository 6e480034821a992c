/*
 * Asset listing the symptom generation sets for each difficulty; the nearest-difficulty lookup is
 * passed to SymptomsGenerationModule's static method.
 */
using System.Collections.Generic;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.Runtime;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [CreateAssetMenu(fileName = "New GenerationParameters", menuName = "TrustYourDoctor/Treatment/Generation/Generation parameters")]
    public class GenerationParameters : ScriptableObject
    {
        /// <summary>
        /// Several sets may share a difficulty, and all sets tied at the nearest distance are
        /// returned together.
        /// </summary>
        public List<SymptomsGeneration> symptomsGenerations = new();

        /// <summary>
        /// The usable sets nearest to the difficulty, as SymptomsGenerationModule picks them.
        /// </summary>
        public List<SymptomsGeneration> GetClosestGenerations(Difficulty argDifficulty) =>
            SymptomsGenerationModule.GetClosestGenerations(this, argDifficulty);
    }
}
