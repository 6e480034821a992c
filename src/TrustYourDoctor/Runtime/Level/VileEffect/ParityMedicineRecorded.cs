/*
 * Condition that holds when the record contains a parity medicine with exactly the configured
 * dose. A medicine list that IsNullOrEmpty reports as null or empty fails it without checking any
 * entries.
 */
using System.Linq;
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Runtime.Variables;
using UnityEngine;
using Medicine = MiteZa.TrustYourDoctor.Core.TreatmentGame.Medicine;

namespace TrustYourDoctor.Runtime.Level.VileEffect
{
    [System.Serializable]
    public class ParityMedicineRecorded : MedicineRecordedCondition
    {
        [SerializeField] IllnessDose dose;

        protected override bool Evaluate(TreatmentRecord record)
        {
            if (record.Medicines.IsNullOrEmpty())
                return false;
            return record.Medicines.Any(m =>
                m is ParityMedicine parityMedicine && parityMedicine.dose == dose);
        }
    }
}
