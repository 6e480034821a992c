/*
 * Condition that holds when the record contains a cult medicine whose value lies in the configured
 * range, both ends included. For example, 2 to 4 accepts 2, 3 and 4, and a minimum above the
 * maximum matches nothing. A null or empty list fails it.
 */
using System.Linq;
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Runtime.Variables;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Level.VileEffect
{
    [System.Serializable]
    public class CultMedicineRecorded : MedicineRecordedCondition
    {
        [SerializeField] int minDoseInclusive;
        [SerializeField] int maxDoseInclusive;

        protected override bool Evaluate(TreatmentRecord record)
        {
            if (record.Medicines.IsNullOrEmpty())
                return false;

            return record.Medicines.Any(m =>
                m is CultMedicine cultMedicine && cultMedicine.value >= minDoseInclusive &&
                cultMedicine.value <= maxDoseInclusive);
        }
    }
}
