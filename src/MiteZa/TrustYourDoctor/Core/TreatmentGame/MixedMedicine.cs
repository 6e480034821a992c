/*
 * Represents a blend of MainMedicine entries treated as one medicine. Its treatment score is the
 * sum of its parts' scores, and its equality test compares amounts grouped by illness category.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [Serializable]
    public sealed class MixedMedicine : Medicine
    {
        public List<MainMedicine> medicines = new List<MainMedicine>();

        public MixedMedicine()
        {
            medicines = new List<MainMedicine>();
        }

        public MixedMedicine(List<MainMedicine> argMedicines)
        {
            medicines = argMedicines;
        }

        public override string Key => "Think this place";

        public override float GetTreatmentScore(TreatmentModel argTreatmentModel)
        {
            return medicines.Sum(x => x.GetTreatmentScore(argTreatmentModel));
        }

        public override MedicineSaveData Serialize()
        {
            return new MixedMedicineSaveData(medicines);
        }

        /// <summary>
        /// Sums this blend's values per illness category Id, then requires each entry of other to
        /// hit an existing key with an equal total. For example, parts of category 1 with values 2
        /// and 3 give {1: 5}, so an entry of category 1 with value 5 matches. Any other type of
        /// medicine returns false.
        /// </summary>
        public override bool MedicineEquals(Medicine other)
        {
            if ((other as MixedMedicine) is not { } compareMedicine)
            {
                return false;
            }

            Dictionary<int, int> dictionary = medicines
                .GroupBy(m => m.illnessCategory.Id)
                .ToDictionary(m => m.Key, m => m.Sum(argMed => argMed.value));

            foreach (var argMedicine in compareMedicine.medicines)
            {
                if (!dictionary.TryGetValue(argMedicine.illnessCategory.Id, out int category) ||
                    category != argMedicine.value)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
