/*
 * Abstract base for the contents a syringe holds. Subclasses report the total dose, build a
 * Medicine from what is loaded, and fill or empty through IEnumerator methods that can be stepped
 * as coroutines and report changes through callbacks. OnTotalDoseChanged is static, so one set of
 * listeners hears every syringe medicine.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using Evdevel.Extensions;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [Serializable]
    public abstract class SyringeMedicine
    {
        public Syringe syringe;

        [HideInInspector]
        public LiquidFactory liquidFactory;

        public static event Action<int, int> OnTotalDoseChanged;

        public abstract int TotalDose { get; }

        public abstract Medicine CreateMedicine();
        public abstract int DosageOf(MedicineComponent argMedicine);
        public abstract int GetMaximumDose(MedicineComponent argMedicine);
        public abstract IEnumerator SetDose(MedicineComponent argMedicine, int fillDose, Action<int, int> argOnDoseChanged = null);
        public abstract IEnumerator DoEmpty(MedicineComponent argMedicine, Action<int, int> onDoseChanged = null);
        public abstract IEnumerator DoEmptyAll(Action argEmptyDone);
        /// <summary>
        /// Releases whatever the subclass holds for this contents.
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Reads TotalDose at call time, so subclasses call this after the dose has been updated;
        /// argDelta is the signed change that produced it.
        /// </summary>
        protected virtual void OnDoseChanged(int argDelta)
        {
            OnTotalDoseChanged?.Invoke(TotalDose, argDelta);
        }
    }
}
