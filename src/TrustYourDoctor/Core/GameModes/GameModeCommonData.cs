/*
 * Data asset, created from the editor's asset menu, that bundles reputation, generation, symptom,
 * treatment, difficulty and lighting-tool data. A GameMode exposes it through GameDataReferences.
 */
using TrustYourDoctor.Core.Reputation;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.Lighting;
using UnityEngine;

namespace TrustYourDoctor.Core.GameModes
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/GameMode/GameModeCommonData")]
    public class GameModeCommonData : ScriptableObject
    {
        public ReputationTreatmentParameters reputationParams;
        
        public GenerationParameters generationParameters;
        public SymptomsDatabase symptomsDatabase;
        public TreatmentParameter treatmentParameters;
        public DifficultyGenerator difficultyGenerator;
        public LightingToolStaticData lightingToolData;
    }
}
