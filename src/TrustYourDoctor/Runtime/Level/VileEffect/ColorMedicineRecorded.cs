/*
 * Condition that holds when the treatment record contains at least one color medicine of the
 * configured health type. A list that IsNullOrEmpty reports as null or empty fails it.
 */
using System.Linq;
using MiteZa.Extensions;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Runtime.Variables;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Level.VileEffect
{
    [System.Serializable]
    public class ColorMedicineRecorded : MedicineRecordedCondition
    {
        [SerializeField] IllnessHealthType healthType;

        protected override bool Evaluate(TreatmentRecord record)
        {
            if (record.Medicines.IsNullOrEmpty())
                return false;

            return record.Medicines.Any(m =>
                m is ColorMedicine colorMedicine && colorMedicine.healthType == healthType);
        }
    }
}
