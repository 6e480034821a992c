/*
 * Pairs a difficulty with its generation rules. The set is available when any rule has an
 * available picker, and ToString lists the rules for error logs.
 */
using System;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using MiteZa.Extensions;
using UnityEngine;
using System.Linq;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [Serializable]
    public class SymptomsGeneration
    {
        public Difficulty difficulty;
        public GenerationRule[] generationRules;
   
        public bool Available() => generationRules.Any(r => r.Available());

        public override string ToString()
        {
            return $"Symptom gen: {difficulty}, rules: {generationRules.CollectionToString()}";
        }
    }
}
