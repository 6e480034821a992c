/*
 * Stores per-character progress: per-day treatment scores, full treatment records, named float
 * variables and the character queue. PatientLeft writes the day's score; for a score of -3 or
 * below it stores a death code from GameStatistics instead and removes the character from the
 * queue. LastVisitDay, IsDead and GetTreatmentScore read from the same per-day table. Treatment
 * records are serialized only around the JSON write in GetJsonSaveData, and are deserialized then
 * flushed in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Gravedigger;
using TrustYourDoctor.Core.PatientAcceptance;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using UnityEngine;
using System.Linq;
using TrustYourDoctor.Runtime.Variables;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class DayData
    {
        /// <summary>
        /// Maps a character id to the score recorded when that character left on this day.
        /// </summary>
        public SerializableDictionary<int, float> characterTreatment = new SerializableDictionary<int, float>();
    }

    [Serializable]
    public class CharacterVariablesSave
    {
        [SerializeField]
        SerializableDictionary<int, CharacterVariables> variablesDatabase = new SerializableDictionary<int, CharacterVariables>();

        /// <summary>
        /// Creates an empty variable set for an unknown id, so both reads and writes always find an
        /// entry.
        /// </summary>
        void Validate(int id)
        {
            if (!variablesDatabase.ContainsKey(id))
            {
                variablesDatabase.Add(id, new CharacterVariables());
            }
        }

        /// <summary>
        /// Returns false with a value of 0 when the variable is missing, but the character's entry
        /// is still created by Validate.
        /// </summary>
        public bool TryGetVariable(int characterId, string key, out float value)
        {
            Validate(characterId);
            var variables = variablesDatabase[characterId];
            if (variables.HasVariable(key))
            {
                value = variables.GetVariable(key);
                return true;
            }
            value = 0f;
            return false;
        }


        public void SetVariable(int characterId, string key, float value)
        {
            Validate(characterId);
            var variables = variablesDatabase[characterId];
            variables.SetVariable(key, value);
        }

        public static string  Craziness => "Craziness";
    }

    [System.Serializable]
    public class CharactersSaveModule : SaveModule, TrustYourDoctor.Core.SaveModules.IPatientSaveModule
    {
        public SerializableDictionary<int, DayData> dayData = new SerializableDictionary<int, DayData>();

        [SerializeField] SerializableDictionary<int,TreatmentSaveDTO> charactersTreatmentRecords = new SerializableDictionary<int,TreatmentSaveDTO>();

        public CharacterVariablesSave characterVariables = new CharacterVariablesSave();
        /// <summary>
        /// Use this only for backwards-compatibility
        /// </summary>
        [SerializeField, Obsolete("Use this only for backwards-compatibility")] public SerializableDictionary<int, bool> randomPatientFlags;

        [SerializeField] Characters _characters;
        /// <summary>
        /// Creates the Characters object lazily, and calls Init on every access, not only the
        /// first.
        /// </summary>
        public Characters Characters
        {
            get
            {
                if (_characters == null)
                {
                    _characters = new Characters();
                }
                _characters.Init();
                return _characters;
            }
        }

        /// <summary>
        /// Rebuilds each saved treatment record after loading with Deserialize then Flush; Flush is
        /// the same call GetJsonSaveData makes after writing.
        /// </summary>
        public override void Start()
        {
            if (charactersTreatmentRecords != null)
            {
                foreach (var savedTreatment in charactersTreatmentRecords.Values)
                {
                    savedTreatment.Deserialize();
                    savedTreatment.Flush();
                }
            }
        }

        /// <summary>
        /// Records are serialized only for the duration of base.GetJsonSaveData and flushed right
        /// after the JSON is produced.
        /// </summary>
        public override string GetJsonSaveData()
        {
            if (charactersTreatmentRecords != null)
            {
                foreach (var savedTreatment in charactersTreatmentRecords.Values)
                {
                    savedTreatment.Serialize();
                }

                string jsonData = base.GetJsonSaveData();

                foreach (var savedTreatment in charactersTreatmentRecords.Values)
                {
                    savedTreatment.Flush();
                }

                return jsonData;
            }

            return base.GetJsonSaveData();
        }

        public void SaveTreatmentRecord(PatientModel patientModel)
        {
            // Records are grouped by character id; the first record for a character creates its
            // DTO.
            if (!charactersTreatmentRecords.TryGetValue(patientModel.CharacterInfo.Id, out var saveData))
            {
                saveData = new TreatmentSaveDTO();
                charactersTreatmentRecords.Add(patientModel.CharacterInfo.Id, saveData);
            }
            saveData.AddRecord(patientModel);
        }

        /// <summary>
        /// Returns null, not an empty sequence, for a character with no records, so callers must
        /// check for null.
        /// </summary>
        public IEnumerable<TreatmentRecord> GetTreatmentRecords(int characterID, int minDayIncl, int maxDayIncl)
        {
            if (!charactersTreatmentRecords.TryGetValue(characterID, out var saveData))
            {
                return null;
            }
            return saveData.FilterByDay(minDayIncl, maxDayIncl);
        }

        public IEnumerable<TreatmentRecord> GetTreatmentRecords(int characterID)
        {
            if (!charactersTreatmentRecords.TryGetValue(characterID, out var saveData))
            {
                return null;
            }
            return saveData.RecordValues;
        }

        public void PatientLeft(PatientModel pm)
        {
            // Keyed by the current day from the global variables module; that day's entry is
            // created on the first departure.
            var day = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
            if (!dayData.TryGetValue(day, out var dayValue))
            {
                dayData.Add(day, dayValue = new DayData());
            }

            var currentTreatment = pm.TreatmentModel.TreatmentScore;
            // A score of -3 or less is a death. The score is replaced by the gravedigger code if
            // TrySacrifice succeeds, otherwise by the fishman or normal death code, and the
            // character leaves the queue.
            if (currentTreatment <= -3f)
            {
                currentTreatment = GameModulesHandler.GameModules.GetModule<GravediggerGameModule>().TrySacrifice(pm.CharacterInfo) ? GameStatistics.GravediggerDeathCode : pm.IsFishman ? GameStatistics.FishmanDeathCode : GameStatistics.NormalDeathCode;
                dayValue.characterTreatment[pm.CharacterInfo.Id] = currentTreatment;
                Characters.RemoveFromQueue(pm.CharacterInfo.Id);
                return;
            }
            // A later departure on the same day overwrites the earlier score.
            dayValue.characterTreatment[pm.CharacterInfo.Id] = currentTreatment;
        }

        public int LastVisitDay(int argCharacterId)
        {
            // Returned unchanged when the character appears on no day.
            int lastVisit = -100;
            // Keeps the day of the last match in the dictionary's enumeration order.
            foreach ((int day, DayData data) in dayData)
            {
                if (data.characterTreatment.ContainsKey(argCharacterId))
                {
                    lastVisit = day;
                }
            }
            return lastVisit;
        }

        public bool IsDead(int charId)
        {
            // True if any day's stored score for this character is -3 or below.
            return dayData.Values.Any(v => v.characterTreatment.TryGetValue(charId, out var score) && score <= -3f);
        }
        /// <summary>
        /// Returns null when either the day or the character's entry for that day is missing, which
        /// keeps a score of 0 distinct from no data.
        /// </summary>
        public float? GetTreatmentScore(int day, int charID)
        {
            if(!dayData.TryGetValue(day, out var dayInfo))
            {
                return null;
            }
            if(dayInfo.characterTreatment.TryGetValue(charID, out float score))
            {
                return score;
            }
            return null;
        }
        public bool HasDayData => !dayData.IsNullOrEmpty();
    }
}
