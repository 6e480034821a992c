/*
 * Describes one creature as an asset: its key, name, prefab, colour, possession prefab, speech
 * sounds, spawn conditions and spawn sequence. Equality is a case-insensitive match on the key, so
 * two separate assets that share a key compare equal.
 */
using System;
using System.Linq;
using MiteZa.Core.Localization;
using FMODUnity;
using TrustYourDoctor.Core.SanitySystem;
using TrustYourDoctor.GameConditions;
using UnityEngine;

namespace TrustYourDoctor.CreaturesSystem
{
    [CreateAssetMenu(fileName = "New CreatureInfo", menuName = "TrustYourDoctor/Sanity/Creature")]
    public class CreatureInfo : ScriptableObject
    {
        public string creatureKey;
        [Space(10)]
        public LocalizedField creatureName;
        public Creature creaturePrefab;
        public Color creatureColor;
        public GameObject possessionPrefab;
        public EventReference speakSounds;
        [SerializeField]
        private PolymorphList<ICondition> spawnConditions;
        [SerializeField, SerializeReference, PolymorphEditor]
        public SpawnSequence spawnSequence;

        public bool EvaluateSpawnConditions()
        {
            // True only when every condition passes, so an empty condition list yields true.
            return spawnConditions.All(c => c.Evaluate());
        }

        public static bool operator==(CreatureInfo left, CreatureInfo right)
        {
            // Unity's bool conversion treats destroyed objects as null. Two missing infos
            // therefore compare equal, and a missing info never equals a present one.
            if (!left) return !right;
            if (!right) return false;
            return left.creatureKey.Equals(right.creatureKey, StringComparison.OrdinalIgnoreCase);
        }
        
        public static bool operator!=(CreatureInfo left, CreatureInfo right)
        {
            return !(left == right);
        }
        
        public override bool Equals(object other)
        {
            return other is CreatureInfo otherInfo ? this == otherInfo : base.Equals(other);
        }
        
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
