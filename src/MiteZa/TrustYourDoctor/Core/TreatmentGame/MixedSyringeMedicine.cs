/*
 * Holds an ordered list of liquid medicines in one syringe, where only the last entry is filled,
 * emptied or capped and earlier entries stay fixed. SetDose appends an entry through AddMedicine
 * when the requested component differs from the last one and hands filling to it, while DoEmpty
 * empties and removes only that entry. Each child fill or empty reports to OnDoseSet, which
 * recomputes every entry's start offset, and CreateMedicine merges the entries into one medicine
 * per illness category.
 */
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [System.Serializable]
    public class MixedSyringeMedicine : SyringeMedicine
    {
        /// <summary>
        /// The last element is the only one SetDose, DoEmpty and GetMaximumDose act on.
        /// </summary>
        [SerializeField, SerializeReference] private List<LiquidSyringeMedicine> medicines = new List<LiquidSyringeMedicine>();
        public MixedSyringeMedicine(LiquidSyringeMedicine argLiquidSyringeMedicine)
        {
            medicines.Add(argLiquidSyringeMedicine);
        }

        public MixedSyringeMedicine()
        {
        }

        public override Medicine CreateMedicine()
        {
            // A single entry bypasses the zero-dose filter and the merging; the as cast gives null
            // if its medicine is not a MainMedicine.
            if (medicines.Count == 1)
            {
                return medicines[0].CreateMedicine() as MainMedicine;
            }

            List<MainMedicine> medicinesResult = new List<MainMedicine>();
            foreach (var siMedicine in medicines)
            {
                if (siMedicine.TotalDose <= 0)
                {
                    continue;
                }

                if (siMedicine.CreateMedicine() is not MainMedicine medicine)
                {
                    continue;
                }
                
                // Same-category entries collapse into the first one found, which is changed in
                // place: values 2 and 3 become one medicine of value 5.
                var existing = medicinesResult.FirstOrDefault(x => x.illnessCategory == medicine.illnessCategory);
                if (existing != null)
                {
                    existing.value += medicine.value;
                }
                else
                {
                    medicinesResult.Add(medicine);
                }
            }

            return new MixedMedicine(medicinesResult);
        }

        public override int TotalDose => medicines.Sum(x => x.TotalDose);
        public override int DosageOf(MedicineComponent argMedicine)
        {
            return medicines.Where(x => x.MedicineComponent == argMedicine).Sum(x => x.DosageOf(x.MedicineComponent));
        }
        /// <summary>
        /// Only the last component may be filled, and the whole syringe stays within 9 doses:
        /// entries of 3 then 2 (total 5) and a Count of 10 give Clamp(12, 0, 9 - 5 + 2) = 6.
        /// </summary>
        public override int GetMaximumDose(MedicineComponent argMedicine)
        {
            var lastMedicine = medicines.LastOrDefault();
            if (lastMedicine != null && argMedicine != lastMedicine.MedicineComponent)
            {
                return 0;
            }

            int lastTotal = lastMedicine?.TotalDose ?? 0;
            
            return Mathf.Clamp(argMedicine.Count + lastTotal, 0, 9 - TotalDose + lastTotal);
        }

        public override System.Collections.IEnumerator SetDose(MedicineComponent argMedicine, int fillDose, System.Action<int, int> argOnDoseChanged = null)
        {
            bool hasNoMedicine = medicines.Count <= 0 || medicines.Last().MedicineComponent != argMedicine;
            var lastMedicine = medicines.LastOrDefault();
            if (hasNoMedicine)
            {
                lastMedicine = Syringe.ComponentToSyringeMedicine(argMedicine as LiquidMedicineComponent);
                lastMedicine.liquidFactory = liquidFactory;
                AddMedicine(lastMedicine);
                // AddMedicine may drop an empty last entry and may skip adding, so the last entry
                // is read again.
                lastMedicine = medicines.LastOrDefault();
            }
            

            if (lastMedicine == null)
            {
                Debug.LogError("Something went wrong");
                yield break;
            }
            
            lastMedicine.InitializeLiquid(lastMedicine.MedicineComponent);
            
            // Child changes go to OnDoseSet, not to argOnDoseChanged, so every entry's offset is
            // refreshed.
            yield return lastMedicine.SetDose(lastMedicine.MedicineComponent, fillDose, OnDoseSet);
        }

        public override System.Collections.IEnumerator DoEmpty(MedicineComponent argMedicine, System.Action<int, int> onDoseChanged = null)
        {
            LiquidSyringeMedicine lastMedicine = medicines.Last();
            if (argMedicine != lastMedicine.MedicineComponent)
            {
                yield break;
            }
            
            yield return lastMedicine.DoEmpty(lastMedicine.MedicineComponent, OnDoseSet);
            
            // Removing the emptied entry makes the previous one the last.
            lastMedicine.Dispose();
            medicines.Remove(lastMedicine);
        }

        public override System.Collections.IEnumerator DoEmptyAll(System.Action argEmptyDone)
        {
            foreach (var siMedicine in medicines.ToArray())
            {
                yield return siMedicine.DoEmpty(siMedicine.MedicineComponent);
            }
            argEmptyDone?.Invoke();
        }

        public override void Dispose()
        {
            foreach (var liquidSyringeMedicine in medicines)
            {
                liquidSyringeMedicine.Dispose();
            }
        }

        public void AddMedicine(LiquidSyringeMedicine syringeMedicine)
        {
            // An empty last entry is disposed first: [A:2, B:0] plus a new B gives [A:2, B];
            // adding A to [A:2] stores nothing.
            var existing = medicines.LastOrDefault();
            if (existing != null && existing.TotalDose <= 0)
            {
                medicines.Remove(existing);
                existing.Dispose();
            }
            
            existing = medicines.LastOrDefault();
            if (existing == null || existing.MedicineComponent != syringeMedicine.MedicineComponent)
            {
                medicines.Add(syringeMedicine);
            }
        }

        public void OnDoseSet(int argTotal, int argDelta)
        {
            var currentDose = 0;
            // Each entry's start dose is the sum of the entries visited before it in SelectReverse
            // order.
            foreach (var medicine in medicines.SelectReverse())
            {
                medicine.SetStartDose(currentDose, Mathf.Abs(argDelta));
                currentDose += medicine.TotalDose;
            }
        }
    }
}
