/*
 * Saves the contents of the priest and gravedigger modules' lists. At save time, GetJsonSaveData
 * snapshots each module that exists into a dictionary keyed by paper key, serializes, then nulls
 * both dictionaries. Between loading and the Deserialize calls, the dictionaries hold the loaded
 * data. Each Deserialize method clears its dictionary after reading, so a second call returns an
 * empty list.
 */
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using System.Collections.Generic;
using System.Linq;
using Testing.GlobalTests.Priest;
using TrustYourDoctor.Core.Gravedigger;
using TrustYourDoctor.Core.ListGiver;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [System.Serializable]
    public class BaseCharactersSaveModule : SaveModule
    {
        [SerializeField] SerializableDictionary<string, ListSaveDTO> gravediggerSaveData;
        [SerializeField] SerializableDictionary<string,ListSaveDTO> priestSaveData;

        public override string GetJsonSaveData()
        {
            if (GameModulesHandler.GameModules.TryGetModule<PriestGameModule>(out var priestModule))
            {
                var allLists = priestModule.GetAllLists();
                priestSaveData = SerializeFrom(allLists);
            }
            if (GameModulesHandler.GameModules.TryGetModule<GravediggerGameModule>(out var gravediggerModule))
            {
                var allLists = gravediggerModule.GetAllLists();
                gravediggerSaveData = SerializeFrom(allLists);
            }

            var data = base.GetJsonSaveData();
            priestSaveData = null;
            gravediggerSaveData = null;
            return data;
        }

        SerializableDictionary<string, ListSaveDTO> SerializeFrom(List<ListData> listData)
        {
            // ToDictionary throws if two lists share the same paper key.
            return new SerializableDictionary<string, ListSaveDTO>(listData.ToDictionary(data => data.paperKey, data =>
            {
                var saveData = new ListSaveDTO();
                saveData.dataType = new string[data.paperData.Count];
                saveData.data = new string[data.paperData.Count];
                for (int i = 0; i < data.paperData.Count; i++)
                {
                    var saveObject = data.paperData[i].Serialize();
                    saveData.data[i] = JsonUtility.ToJson(saveObject);
                    // The element is stored as JSON plus its runtime type name. On load,
                    // Type.GetType turns that name back into the class passed to
                    // JsonUtility.FromJson.
                    saveData.dataType[i] = saveObject.GetType().ToString();
                }
                return saveData;
            }));
        }

        public List<ListData> DeserializePriestList()
        {
            var serializedData = Deserialize(priestSaveData);
            priestSaveData = null;
            return serializedData;
        }
        public List<ListData> DeserializeGravediggerList()
        {
            var serializedData = Deserialize(gravediggerSaveData);
            gravediggerSaveData = null;
            return serializedData;
        }

        List<ListData> Deserialize(SerializableDictionary<string, ListSaveDTO> saveData)
        {
            // A module with no saved data yields an empty list, not null.
            if (saveData == null) return new List<ListData>();
            return saveData.Select(kvp => new ListData(kvp.Key)
            {
                paperData = kvp.Value.dataType.Select((type, index) => (JsonUtility.FromJson(kvp.Value.data[index], System.Type.GetType(type)) as ListElementData.ListElementSaveData).Deserialize()).ToList()
            }).ToList();
        }
    }
}
