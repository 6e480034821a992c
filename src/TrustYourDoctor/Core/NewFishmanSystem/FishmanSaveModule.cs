/*
 * Persists fishman progress: the live records, plus archives of killed, healed and fully
 * transformed characters. The live records pass to FishmanGameplayModule on load, and that
 * module's copy is written back only while the save JSON is being produced. The lookups let other
 * systems learn a character's fishman fate after it has left the live records.
 */
using System;
using System.Collections.Generic;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using UnityEngine;

namespace TrustYourDoctor.Core.NewFishmanSystem
{
    [Serializable]
    public class FishmanSaveModule : SaveModule
    {
        [SerializeField] private SerializableDictionary<int, FishmanData> fishmenRecords =
            new SerializableDictionary<int, FishmanData>();

        [SerializeField] private SerializableDictionary<int, KilledFishmanData> killedFishmen =
            new SerializableDictionary<int, KilledFishmanData>();

        [SerializeField] private SerializableDictionary<int, HealedFishmanData> healedFishmen =
            new SerializableDictionary<int, HealedFishmanData>();

        [SerializeField] private List<int> fullyTransformedCharacters = new List<int>();

        /// <summary>
        /// A one-time handover. The field is cleared, so a second call returns null, and the
        /// gameplay module becomes the owner. Null also comes back when nothing was stored.
        /// </summary>
        public Dictionary<int, FishmanData> GetFishmanRecords()
        {
            if (fishmenRecords.IsNullOrEmpty())
                return null;

            var data = fishmenRecords.Data;
            fishmenRecords = null;
            return data;
        }

        /// <summary>
        /// Adds or overwrites, so only the latest death data for a character is kept.
        /// </summary>
        public void RegisterDeadFishmen(int characterID, KilledFishmanData killData)
        {
            if (!killedFishmen.ContainsKey(characterID))
            {
                killedFishmen.Add(characterID, killData);
            }
            else
            {
                killedFishmen[characterID] = killData;
            }
        }

        public void RegisterHealedFishmen(int characterID, HealedFishmanData healData)
        {
            if (!healedFishmen.ContainsKey(characterID))
            {
                healedFishmen.Add(characterID, healData);
            }
            else
            {
                healedFishmen[characterID] = healData;
            }
        }

        /// <summary>
        /// List entries are not deduplicated, so registering the same id twice counts it twice in
        /// FullyTransformedCount.
        /// </summary>
        public void RegisterFullyTransformedCharacter(int characterID)
        {
            fullyTransformedCharacters.Add(characterID);
        }

        public int KillCount => killedFishmen.Count;

        public int FullyTransformedCount => fullyTransformedCharacters.Count;

        public bool GetTreatedFishman(int characterID, out HealedFishmanData healData)
        {
            return healedFishmen.TryGetValue(characterID, out healData);
        }

        public bool GetDeadFishman(int characterID, out KilledFishmanData killData)
        {
            return killedFishmen.TryGetValue(characterID, out killData);
        }

        public bool IsFullyTransformed(int characterID)
        {
            return fullyTransformedCharacters.Contains(characterID);
        }

        /// <summary>
        /// Used when a healed character becomes a fishman again, so that character no longer reads
        /// as treated.
        /// </summary>
        public bool RemoveHealedFishman(int characterID)
        {
            return healedFishmen.Remove(characterID);
        }

        public override string GetJsonSaveData()
        {
            // A copy of the live records is put in place only while serializing and cleared
            // afterwards. If the gameplay module is absent, whatever the field holds is written
            // instead and kept.
            bool hasModule = GameModulesHandler.GameModules.TryGetModule<FishmanGameplayModule>(out var module);
            if (hasModule)
                fishmenRecords = new SerializableDictionary<int, FishmanData>(module.FishmanRecords);

            // The base class serializes the fields, which include the temporary copy of the
            // records set just above.
            var result = base.GetJsonSaveData();
            if (hasModule)
                fishmenRecords = null;
            return result;
        }
    }
}
