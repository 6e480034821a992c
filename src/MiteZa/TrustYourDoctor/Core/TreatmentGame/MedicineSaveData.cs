/*
 * Stores medicines in save files. Each medicine kind has a serializable save-data class that
 * rebuilds it. MedicineSaveDTO wraps any of them as a type name plus its JsonUtility JSON, so
 * different kinds can sit side by side. Loading resolves the type name, parses the JSON into that
 * type and calls its Deserialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.SaveMap;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [Serializable]
    public class MedicineSaveDTO
    {
        public string type;
        public string data;

        public MedicineSaveDTO(MedicineSaveData saveData)
        {
            // Type.ToString gives the namespace-qualified name without an assembly. Type.GetType
            // resolves such a name only from the calling assembly or the core library.
            type = saveData.GetType().ToString();
            data = JsonUtility.ToJson(saveData);
        }

        public Medicine Deserialize()
        {
            var type = System.Type.GetType(this.type);
            var medicineSaveData = JsonUtility.FromJson(data, type) as MedicineSaveData;
            
            return medicineSaveData!.Deserialize();
        }
    }
    
    public abstract class MedicineSaveData
    {
        public abstract Medicine Deserialize();
    }
    
    [Serializable]
    public class MainMedicineSaveData : MedicineSaveData
    {
        public int value;
        public int category;

        public override Medicine Deserialize()
        {
            var mode = GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().CurrentGameMode;
            // Looks the category up by Id in the current game mode's treatment parameters. First
            // throws if no category has the saved Id.
            var firstCategory = mode.GameDataReferences.treatmentParameters.medicineCategories.First(c => c.Id == category);
            
            return new MainMedicine(firstCategory, value);
        }
    }
    
    [Serializable]
    public class CultMedicineSaveData : MedicineSaveData
    {
        public int value;

        public override Medicine Deserialize()
        {
            return new CultMedicine(value);
        }
    }
    
    [Serializable]
    public class PanaceaMedicineSaveData : MedicineSaveData
    {
        public int value;

        public override Medicine Deserialize()
        {
            return new PanaceaMedicine(value);
        }
    }
    
    [Serializable]
    public class ColorMedicineSaveData : MedicineSaveData
    {
        public IllnessHealthType healthType;

        public override Medicine Deserialize()
        {
            return new ColorMedicine(healthType);
        }
    }
    
    [Serializable]
    public class ParityMedicineSaveData : MedicineSaveData
    {
        public IllnessDose dose;

        public override Medicine Deserialize()
        {
            return new ParityMedicine(dose);
        }
    }
    
    [Serializable]
    public class MixedMedicineSaveData : MedicineSaveData
    {
        public MainMedicineSaveData[] medicines;

        public MixedMedicineSaveData(List<MainMedicine> medicines)
        {
            // Stores each contained main medicine through its own Serialize. Deserialize reverses
            // this one by one and wraps the results in a MixedMedicine.
            this.medicines = medicines.Select(m => m.Serialize() as MainMedicineSaveData).ToArray();
        }

        public override Medicine Deserialize()
        {
            return new MixedMedicine(medicines.Select(m => m.Deserialize() as MainMedicine).ToList());
        }
    }
}
