/*
 * Base save data shared by endless modes: per-character visit info, per-event save data, elapsed
 * run time, patient count and score. GetJsonSaveData refreshes time, score and patient count from
 * the endless time and base modules when they exist, so those three fields are current only as of
 * the last save. PatientLeft records each surviving patient's visit index and score. A dead
 * patient is instead removed from the CharactersSaveModule queue and gets no visit update.
 */
using System.Linq;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.EndlessMode;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.SaveModules;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.Modes;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [System.Serializable]
    public abstract class EndlessBaseSaveModule : SaveModule, IPatientSaveModule
    {
        [SerializeField]SerializableDictionary<int, EndlessVisitInfo> visitorsInfoData;
        [SerializeField] SerializableDictionary<string, EndlessEventsModule.SaveData> endlessEventsSaveData;
        [SerializeField] float timeSinceStart;
        [SerializeField] int patientsCount;
        [SerializeField] int overallScore;


        public int PatientCount => patientsCount;
        public int Score => overallScore;
        public float TimeSinceStart => timeSinceStart;



        /// <summary>
        /// Creates empty dictionaries so the lookups in PatientLeft and GetEventSaveData never meet
        /// null.
        /// </summary>
        public override void New()
        {
            visitorsInfoData = new SerializableDictionary<int, EndlessVisitInfo>();
            endlessEventsSaveData = new SerializableDictionary<string, EndlessEventsModule.SaveData>();
            overallScore = 0;
            timeSinceStart = 0;
            patientsCount = 0;
        }

        public override string GetJsonSaveData()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EndlessModeGameTimeModule>(out var endlessTimeModule))
            {
                timeSinceStart = endlessTimeModule.RealTimeSinceBeginning;
            }

            if (GameModulesHandler.GameModules.TryGetModule<EndlessBaseModule>(out var endlessModule))
            {
                overallScore = endlessModule.Score;
                patientsCount = endlessModule.TotalPatients;
            }

            return base.GetJsonSaveData();
        }

        public EndlessVisitInfo GetVisitInfo(CharacterInfoObject argCharacterInfoObject) => GetVisitInfo(argCharacterInfoObject.Id);

        public EndlessVisitInfo GetVisitInfo(int id)
        {
            if(visitorsInfoData.TryGetValue(id, out var info))
            {
                return info;
            }
            return null;
        }
    
        public int GetTotalHealedPatients()
        {
            // Counts characters whose most recent visit scored above zero; a character who was
            // healed and later failed no longer counts.
            return visitorsInfoData.Values.Count(v => v.lastVisitScore > 0);
        }

        public virtual void PatientLeft(PatientModel pm)
        {
            if (pm.TreatmentModel.IsDead)
            {
                SaveUtils.SaveData.GetModule<CharactersSaveModule>().Characters.RemoveFromQueue(pm.CharacterInfo.Id);
                return;
            }
            if (!visitorsInfoData.TryGetValue(pm.CharacterInfo.Id, out var info))
            {
                info = new EndlessVisitInfo();
                visitorsInfoData.Add(pm.CharacterInfo.Id, info);
            }

            // Stores the base module's running patient total as this character's position in the
            // run.
            info.lastVisitIndex = GameModulesHandler.GameModules.GetModule<EndlessBaseModule>().TotalPatients;
            info.lastVisitScore = pm.TreatmentModel.TreatmentScore;
        }

        public bool IsDead(int argCharacterID)
        {
            var info = GetVisitInfo(argCharacterID);
            // An unknown character is never dead; otherwise a last score of -3 or below counts as
            // dead.
            return info != null && info.lastVisitScore <= -3;
        }
        /// <summary>
        /// Creates and stores an empty SaveData on first request, so changes callers make to the
        /// result are saved.
        /// </summary>
        public EndlessEventsModule.SaveData GetEventSaveData(string eventKey)
        {
            if(!endlessEventsSaveData.TryGetValue(eventKey, out var result))
            {
                result = new EndlessEventsModule.SaveData();
                endlessEventsSaveData.Add(eventKey, result);
            }
            return result;
        }
    }

    [System.Serializable]
    public class EndlessVisitInfo
    {
        public int lastVisitIndex;
        public float lastVisitScore;
    }
}
