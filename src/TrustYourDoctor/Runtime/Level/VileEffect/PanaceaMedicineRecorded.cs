/*
 * Condition that holds when the record contains a panacea whose value lies in the configured
 * range, both ends included. For example, 1 to 1 accepts only 1, and a minimum above the maximum
 * matches nothing. A null or empty list fails it.
 */
using System.Linq;
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Runtime.Variables;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Level.VileEffect
{
    [System.Serializable]
    public class PanaceaMedicineRecorded : MedicineRecordedCondition
    {
        [SerializeField] int minDoseInclusive;
        [SerializeField] int maxDoseInclusive;

        protected override bool Evaluate(TreatmentRecord record)
        {
            if (record.Medicines.IsNullOrEmpty())
                return false;

            return record.Medicines.Any(m =>
                m is PanaceaMedicine panceaMedicine && panceaMedicine.value >= minDoseInclusive &&
                panceaMedicine.value <= maxDoseInclusive);
        }
    }
}
