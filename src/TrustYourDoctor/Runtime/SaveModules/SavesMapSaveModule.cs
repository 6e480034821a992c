/*
 * Saves the global save map: the saved version as a string and one DTO for each save node.
 */
using System;
using System.Collections.Generic;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Runtime.SaveMap;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class SavesMapSaveModule : SaveModule
    {
        public string version;
        public List<SaveNodeDto> saveNodeRoots = new List<SaveNodeDto>();

        public override string GetJsonSaveData()
        {
            // Cleared first so each save rebuilds the list from scratch instead of appending to
            // the previous one.
            saveNodeRoots.Clear();
            
            SavesMapGameModule savesMapGameModule = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>();
            version = savesMapGameModule.savedVersion.ToString();

            // One DTO per entry in saveNodes, in the same order.
            foreach (SaveNode saveNode in savesMapGameModule.saveNodes)
            {
                saveNodeRoots.Add(new SaveNodeDto(saveNode));
            }
            
            
            return base.GetJsonSaveData();
        }
    }
}
