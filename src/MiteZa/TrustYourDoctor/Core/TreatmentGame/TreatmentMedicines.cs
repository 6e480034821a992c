/*
 * Owns the list of medicine components on the treatment table and acts on them as a group: lookup
 * by identifier or type, restocking, locking from command strings, vile effects, fill level and
 * save data. The canUseMedicines flag is the global switch that MedicineComponent.CanUse reads
 * through the GameInventories singleton. Add and remove keep each component's OnAdded and
 * OnRemoved hooks in step with list membership.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public class TreatmentMedicines : MonoBehaviour
    {
        [SerializeField]
        private List<MedicineComponent> medicineComponents;

        private bool canUseMedicines;

        public bool CanUseMedicines => canUseMedicines;

        public bool AnyMedicineLeft => medicineComponents.Any(m => m.Count > 0);

        public List<MedicineComponent> Medicines => medicineComponents;

        /// <summary>
        /// Starts the vile effect on vileCount components, picked through RandomIndices over the
        /// list size; vileCount must not exceed the number of indices returned. An empty list does
        /// nothing.
        /// </summary>
        public void StartManipulatorEffect(int vileCount)
        {
            if (medicineComponents.IsNullOrEmpty())
            {
                return;
            }

            var randomIndices = medicineComponents.Count.RandomIndices();

            for (var i = 0; i < vileCount; i++)
            {
                medicineComponents[randomIndices[i]].vileObject.StartVileEffect();
            }
        }

        public void ResetManipulatorEffect()
        {
            foreach (var medicineComponent in medicineComponents)
            {
                medicineComponent.vileObject.EndVileEffect();
            }
        }

        public MedicineComponent GetMedicineComponent(string medicineIdentifier)
        {
            return medicineComponents.FirstOrDefault(mc => mc.Identifier == medicineIdentifier);
        }

        public MainMedicineComponent GetMainMedicine(IllnessCategory illnessCategory)
        {
            return medicineComponents.OfType<MainMedicineComponent>()
                .FirstOrDefault(x => x.illnessCategory == illnessCategory);
        }

        /// <summary>
        /// Returns the first ColorMedicineComponent of the requested health type, or null if there
        /// is none.
        /// </summary>
        public ColorMedicineComponent GetHealthTypeMedicine(IllnessHealthType argHealthType)
        {
            return medicineComponents.Where(x => x is ColorMedicineComponent).Cast<ColorMedicineComponent>()
                .FirstOrDefault(x => x.medicineHealthType == argHealthType);
        }

        public ParityMedicineComponent GetDoseMedicine(IllnessDose argDose)
        {
            return medicineComponents.Where(x => x is ParityMedicineComponent).Cast<ParityMedicineComponent>()
                .FirstOrDefault(x => x.medicineDose == argDose);
        }

        /// <summary>
        /// Type matching includes subclasses: passing MedicineComponent counts every component that
        /// has dropped below its max.
        /// </summary>
        public bool UsedMedicines(Type argMedicineType)
        {
            return medicineComponents.Any(m => m.IsUsed() && argMedicineType.IsAssignableFrom(m.GetType()));
        }

        public void RestockAllMedicines()
        {
            foreach (var medicine in medicineComponents)
            {
                medicine.Refill();
            }
        }

        public void RestockMedicines(Type argMedicineType)
        {
            foreach (var medicine in medicineComponents.Where(m => argMedicineType.IsAssignableFrom(m.GetType())))
            {
                medicine.Refill();
            }
        }

        public void SetCanUseMedicines(bool argCanUseMedicines)
        {
            canUseMedicines = argCanUseMedicines;
        }

        /// <summary>
        /// "All" and "!All" (any case) lock or unlock everything; otherwise a comma list is read,
        /// where a leading '!' unlocks and a bare name locks. For example, "Panacea,!Black bile"
        /// locks Panacea and unlocks Black bile. Entries are not trimmed, so in "A, B" the second
        /// name is " B".
        /// </summary>
        public void LockUnlockMedicines(string args)
        {
            if (args.Equals("All", StringComparison.OrdinalIgnoreCase))
            {
                LockUnlockAllMedicines(true);
                return;
            }

            if (args.Equals("!All", StringComparison.OrdinalIgnoreCase))
            {
                LockUnlockAllMedicines(false);
                return;
            }

            var medSplit = args.Split(',');
            foreach (var medName in medSplit)
            {
                if (medName.StartsWith('!'))
                {
                    var name = medName[1..];
                    LockUnlockMedicine(name, false);
                    continue;
                }

                LockUnlockMedicine(medName, true);
            }
        }

        public void LockUnlockAllMedicines(bool locked)
        {
            foreach (var medicine in medicineComponents)
            {
                medicine.SetLockedState(locked);
            }
        }

        /// <summary>
        /// Takes the first case-insensitive identifier match; an unknown name changes nothing.
        /// </summary>
        public void LockUnlockMedicine(string medicineIdentifier, bool locked)
        {
            var medicine = medicineComponents
                .FirstOrDefault(m => m.Identifier.Equals(medicineIdentifier, StringComparison.OrdinalIgnoreCase));

            medicine?.SetLockedState(locked);
        }

        /// <summary>
        /// Pooled rather than averaged: counts 3/5 and 5/10 give 8/15 × 100 ≈ 53.3. An empty list
        /// gives 0/0, which is NaN.
        /// </summary>
        public float FillPercentage()
        {
            var totalCount = medicineComponents.Sum(x => x.Count);
            var maxCount = medicineComponents.Sum(x => x.MaxCount);

            return (float)totalCount / maxCount * 100;
        }

        /// <summary>
        /// Hooks run before the components join the list, and the sequence is enumerated twice,
        /// once for the hooks and once for AddRange.
        /// </summary>
        public void AddMedicines(IEnumerable<MedicineComponent> medicines)
        {
            foreach (var newMed in medicines)
            {
                newMed.OnAdded();
            }

            medicineComponents.AddRange(medicines);
        }

        /// <summary>
        /// OnRemoved runs only when the component was actually in the list.
        /// </summary>
        public bool RemoveMedicine(MedicineComponent medicineComponent)
        {
            if (medicineComponents.Remove(medicineComponent))
            {
                medicineComponent.OnRemoved();
                return true;
            }

            return false;
        }

        /// <summary>
        /// A component for which GetMedicineData yields null loads at full maxCount through
        /// MedicineComponent.OnLoad.
        /// </summary>
        public void Load(MedicinesDTO medData)
        {
            foreach (var medicineComponent in medicineComponents)
            {
                medicineComponent.OnLoad(medData.GetMedicineData(medicineComponent));
            }
        }

        /// <summary>
        /// Reads the components from the TreatmentMedicines held by the GameInventories singleton,
        /// not from this instance's own field.
        /// </summary>
        public List<MedicinesDTO.MedicineData> GetMedicineSaveData()
        {
            return Singleton<GameInventories>.Instance.medicines.medicineComponents
                .Select(m => m.GetSaveData()).ToList();
        }
    }
}
