/*
 * Asset that holds per-level reputation parameters and the mapping from difficulty to the starting
 * transform level.
 */
using System.Linq;
using UnityEngine;

namespace TrustYourDoctor.Core.NewFishmanSystem
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Treatment/Fishman Parameters")]
    public class FishmanGameplayParameters : ScriptableObject
    {
        [SerializeField] public FishmanParameter[] parameters;
        [SerializeField] private TransformLevelForDifficulty[] transformLevels;

        public int GetTransformLevel(Difficulty argDifficulty)
        {
            // The first entry whose difficulty list contains the requested difficulty wins, so
            // entry order matters. When nothing matches, level 1 is returned, the same as
            // FishmanData's default.
            var difficulty = transformLevels.FirstOrDefault(l => l.difficulty.Contains(argDifficulty));
            if (difficulty == null)
                return 1;

            return difficulty.transformLevel;
        }
    }
}
