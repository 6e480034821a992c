/*
 * Generation-parameter asset tagged with a transform level. FishmanGameplayModule loads all of
 * these assets and keys them by this level, so each level must appear on only one asset.
 */
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using UnityEngine;

namespace TrustYourDoctor.Core.NewFishmanSystem
{
    [CreateAssetMenu(
        menuName = "TrustYourDoctor/Treatment/Generation/Fishman/Fishman Generation parameters")]
    public class FishmanGenerationParameters : GenerationParameters
    {
        [SerializeField] private int transformLevel;
        public int TransformLevel => transformLevel;
    }
}
