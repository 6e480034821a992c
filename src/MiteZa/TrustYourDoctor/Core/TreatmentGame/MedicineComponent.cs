/*
 * Tracks one stocked medicine on the table: a unit count bounded by maxCount, a lock flag and a
 * linked VileObject. Every write to Count goes through the protected setter, which raises
 * OnFillValueChanged, and each public refill or load is followed by OnCountChanged so subclasses
 * can update their visuals. CanUse combines the current patient's treatment state with the global
 * medicine switch on the GameInventories singleton and this component's own vile, lock and count
 * state. GetSaveData and the OnLoad overloads round-trip the count under Identifier.
 */
using System;
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.Level.VileEffect;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    public abstract class MedicineComponent : MonoBehaviour
    {
        [field: SerializeField]
        public string Identifier { get; private set; }

        [SerializeField]
        private int count;

        [SerializeField]
        protected int maxCount;

        protected bool isLocked;

        [HideInInspector]
        public VileObject vileObject;

        public event Action<int> OnFillValueChanged;

        /// <summary>
        /// The setter raises OnFillValueChanged on every assignment, even when the value is the
        /// same.
        /// </summary>
        public int Count
        {
            get => count;

            protected set
            {
                count = value;
                OnFillValueChanged?.Invoke(value);
            }
        }

        public int MaxCount => maxCount;

        /// <summary>
        /// Float division: with count 3 and maxCount 4 this gives 0.75; a maxCount of 0 yields NaN
        /// or infinity rather than an exception.
        /// </summary>
        public float AmountAsFraction => (float)count / maxCount;

        public abstract string GetLocalizationKey();

        /// <summary>
        /// CanUse reads vileObject.isActive, so a VileObject is expected on the same GameObject.
        /// </summary>
        private void Awake()
        {
            vileObject = GetComponent<VileObject>();
        }

        public virtual void Use()
        {
        }

        /// <summary>
        /// True once at least one unit has been taken, for example count 4 of maxCount 5.
        /// </summary>
        public bool IsUsed()
        {
            return count < maxCount;
        }

        /// <summary>
        /// True when at least useCount units are gone: with maxCount 5 and count 3, IsUsed(2) is
        /// true and IsUsed(3) is false.
        /// </summary>
        public bool IsUsed(int useCount)
        {
            return maxCount - count >= useCount;
        }

        /// <summary>
        /// Any missing link gives false: no VisitorModule, no VisitorProcess running, or a visitor
        /// that is not an IPatient.
        /// </summary>
        public virtual bool CanUse()
        {
            if (!GameModulesHandler.GameModules.TryGetModule<VisitorModule>(out var visitorModule))
            {
                return false;
            }

            if (!visitorModule.TryGetInsideProcess<VisitorProcess>(out var visitor))
            {
                return false;
            }

            if (visitor.Visitor is not IPatient patient)
            {
                return false;
            }

            var isUseableOnTreatment = patient.TreatmentModel.CanUseMedicine();

            return Singleton<GameInventories>.Instance.medicines.CanUseMedicines && !vileObject.isActive && !isLocked &&
                                                                       count > 0 && isUseableOnTreatment;
        }

        public void Refill()
        {
            Count = maxCount;
            OnCountChanged();
        }

        /// <summary>
        /// Clamped to the range from 0 to maxCount: count 4 plus 3 with maxCount 5 gives 5, and an
        /// amount of -10 gives 0.
        /// </summary>
        public void Refill(int argRefillAmount)
        {
            Count = Mathf.Clamp(count + argRefillAmount, 0, maxCount);
            OnCountChanged();
        }

        protected virtual void OnCountChanged()
        {
            
        }

        public virtual void SetLockedState(bool locked)
        {
            isLocked = locked;
        }

        /// <summary>
        /// Null save data loads the component at full maxCount.
        /// </summary>
        public void OnLoad(MedicinesDTO.MedicineData medicineData)
        {
            OnLoad(medicineData?.amount ?? maxCount);
        }

        /// <summary>
        /// The value is not clamped here, unlike in Refill.
        /// </summary>
        public void OnLoad(int argCount)
        {
            Count = argCount;
            OnCountChanged();
        }

        public void OnAdded()
        {
        }

        public virtual void OnRemoved()
        {
        }

        public MedicinesDTO.MedicineData GetSaveData()
        {
            return new MedicinesDTO.MedicineData
            {
                medicineFullName = Identifier,
                amount = count,
            };
        }
    }
}
