/*
 * Serializable medicine amounts keyed by full name, filled from the medicine inventory at save
 * time and looked up one medicine at a time after loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GameItems;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    [Serializable]
    public class MedicinesDTO
    {
        [SerializeField]
        private List<MedicineData> medicineDatas;
        
        public MedicineData GetMedicineData(MedicineComponent medicine)
        {
            // Matches stored names against the medicine's Identifier. Returns null when the list
            // is missing or empty or when no entry matches, and the first match wins if names
            // repeat.
            return !medicineDatas.IsNullOrEmpty() ? medicineDatas.FirstOrDefault(md => md.medicineFullName.Equals(medicine.Identifier)) : null;
        }

        public void Serialize()
        {
            medicineDatas = Singleton<GameInventories>.Instance.medicines.GetMedicineSaveData();
        }

        [Serializable]
        public class MedicineData
        {
            public string medicineFullName;
            public int amount;
        }
    }
}
