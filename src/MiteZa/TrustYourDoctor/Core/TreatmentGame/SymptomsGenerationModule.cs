/*
 * Turns an illness and a difficulty into a list of symptoms. Start caches the current game mode's
 * generation parameters, which GenerateSymptoms needs. GenerateSymptoms takes the available sets
 * nearest the difficulty, picks one at random, picks an available rule from it, and runs each
 * available picker of that rule. A failure at either pick logs an error and returns an empty list
 * rather than null.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.Runtime;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using Evdevel.Extensions;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.SaveMap;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
	public class SymptomsGenerationModule : GameModule
	{
		private GenerationParameters _generationParameters;
		public override void Start()
		{
			SavesMapGameModule saveMap = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>();
			_generationParameters = saveMap.CurrentGameMode.GameDataReferences.generationParameters;
		}
		public List<Symptom> GenerateSymptoms(Illness argIllness, Difficulty argDifficulty)
		{
			List<SymptomsGeneration> symptomGenerations = GetClosestGenerations(_generationParameters, argDifficulty);
			
			if (symptomGenerations.IsNullOrEmpty())
			{
				Debug.LogError($"Could not generate symptoms! Difficulty: {argDifficulty}");
				return new List<Symptom>();
			}

			// The set passed the availability filter, but the rule is still picked with Available
			// as the condition, so unusable rules in that set are never chosen.
			GenerationRule generationRule = symptomGenerations.RandomElement().generationRules.RandomFirstOrDefault(rule => rule.Available());

			if (generationRule == null)
			{
				Debug.LogError("No generation rule is Available! See the list below:");
				symptomGenerations.DebugCollection();
				return new List<Symptom>();
			}
			
			List<Symptom> generateSymptoms = new List<Symptom>();
			foreach (SymptomPicker picker in generationRule.symptomPickers)
			{
				if (!picker.Available())
					continue;
							
				// A null result, or one that fails Symptom's bool conversion, adds nothing, so the
				// list can be shorter than the number of pickers.
				if (picker.GetSymptom(argIllness) is { } symptom && symptom)
					generateSymptoms.Add(symptom);
			}
			return generateSymptoms;
		}
		
		public static List<SymptomsGeneration> GetClosestGenerations(GenerationParameters database, Difficulty argDifficulty)
		{
			// Only sets with an available rule take part; if none do, the result is empty.
			var generations = database.symptomsGenerations.Where(gen => gen.Available());

			List<SymptomsGeneration> closestGenerations = new List<SymptomsGeneration>();

			int intDifficulty = (int)argDifficulty;
			int closest = int.MaxValue;
			
			foreach (var generation in generations)
			{
				int intGenDifficulty = (int)generation.difficulty;
				// Distance compares the enum's integer values: asking for 2 with sets at 0, 3 and
				// 1 gives distances 2, 1 and 1.
				int distance = Mathf.Abs(intDifficulty - intGenDifficulty);

				// A new minimum drops earlier matches: in the example the set at 0 is cleared when
				// 3 arrives, then 1 ties and is added, so both are returned.
				if (distance < closest)
				{
					closest = distance;
					closestGenerations.Clear();
				}

				if (distance == closest)
					closestGenerations.Add(generation);
			}
			return closestGenerations;
		}
	}
}
