/*
 * Keeps the ordered list of medicines applied during one treatment, up to a slot limit. The
 * constructor takes the limit from the difficulty table but lowers it to 1 unless the big_syringe
 * item is owned. AddTreatmentSlot builds a slot with per-component scores and skips color and
 * parity medicines. RegisterSlot announces the new slot's index and raises OnAllSlotsUsed when the
 * last slot fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using Evdevel.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [Serializable]
    public class TreatmentStoryModel
    {
        public int UsedSlots => treatmentSlots.Count;
        public Medicine[] Medicines => treatmentSlots.Select(s => s.medicine).ToArray();
        public int maxSlots = 5;
        List<TreatmentSlot> treatmentSlots = new List<TreatmentSlot>();

        public event Action<int, TreatmentSlot> OnSlotChanged;
        public event Action OnAllSlotsUsed;

        public TreatmentStoryModel(Difficulty argDifficulty)
        {
            var treatmentCapacityByDifficulty = GameModulesHandler.GameModules.GetModule<TreatmentModule>().TreatmentParameters.treatmentCapacityByDifficulty;
            // First throws if no row matches the difficulty.
            maxSlots = treatmentCapacityByDifficulty.First(x => x.difficulty == argDifficulty).medicinesCount;
            if (!global::TrustYourDoctor.Core.GameItems.GameInventories.Instance.TryGetGameItem("big_syringe", out _))
                maxSlots = 1;
        }
        public IReadOnlyList<TreatmentSlot> Slots => treatmentSlots;

        public bool HasFreeSlots() => treatmentSlots.Count < maxSlots;

        public TreatmentSlot GetSlot(int argIndex) => treatmentSlots[argIndex];

        public TreatmentSlot FirstOrDefaultSlot(Func<TreatmentSlot, bool> func)
        {
            return treatmentSlots.FirstOrDefault(func);
        }

        public void AddTreatmentSlot(Medicine argMedicine, TreatmentModel argTreatmentModel, float argScoreDelta, bool argUsedByPatient)
        {
            // Color and parity medicines take no slot, so they never count toward the limit.
            if (argMedicine is ColorMedicine or ParityMedicine)
            {
                return;
            }
            
            // UseMedicine has already applied the dose, so the slot stores the post-dose score
            // alongside the given delta.
            float score = argTreatmentModel.TreatmentScore;
            float delta = argScoreDelta;
            TreatmentSlot slot = new TreatmentSlot(argMedicine, delta, score, argUsedByPatient);
            void AddMedicineToSlot(Medicine argMedicineToAdd)
            {
                // Each part is scored on its own, so the parts of a mixed medicine carry their
                // individual scores.
                float treatmentScore = argMedicineToAdd.GetTreatmentScore(argTreatmentModel);
                slot.AddUsedMedicine(argMedicineToAdd, treatmentScore);
            }
            if (argMedicine is MixedMedicine mixedMedicine)
            {
                foreach (MainMedicine medicine in mixedMedicine.medicines)
                {
                    AddMedicineToSlot(medicine);
                }
            }
            else
            {
                AddMedicineToSlot(argMedicine);
            }
            RegisterSlot(slot);
        }

        void RegisterSlot(TreatmentSlot argSlot)
        {
            int start = treatmentSlots.Count; 
            treatmentSlots.Add(argSlot);
            // The index is the new slot's position, for example 0 for the first slot.
            OnSlotChanged?.Invoke(start, argSlot);
            // Fires when this slot takes the last place; for example, the fifth slot with maxSlots
            // 5, or the first slot when maxSlots is 1.
            if (!HasFreeSlots())
                OnAllSlotsUsed?.Invoke();
        }
    }
}
