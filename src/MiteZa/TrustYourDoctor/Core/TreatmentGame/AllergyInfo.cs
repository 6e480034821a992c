/*
 * Defines an allergy asset: a localized title plus one polymorphic rule that decides, per medicine
 * and patient, whether that medicine is forbidden. Rules here match by the illness category of a
 * main medicine, by the dose of a parity medicine, or by health type across colour and main
 * medicines. OmarMedicineAllergy matches a category with optional dose, age and gender filters.
 * OmarMedicineAllergy also answers IsApplicableTo for a character description, which lets
 * AllergyContainer count only the allergies that fit that character.
 */
using System;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [CreateAssetMenu(fileName = "New AllergyInfo", menuName = "TrustYourDoctor/Treatment/Allergy")]
    public class AllergyInfo : ScriptableObject
    {
        public LocalizedField allergyTitle;
        
        /// <summary>
        /// SerializeReference stores the concrete rule subclass with the asset, so any
        /// MedicineAllergy subclass below can be assigned here.
        /// </summary>
        [PolymorphEditor]
        [SerializeReference] public MedicineAllergy restrictedMedicine;
    }

    public abstract class MedicineAllergy
    {
        public abstract bool IsAllergyFor(Medicine argMedicine, PatientModel argPatient);
    }

    [Serializable]
    public class CategoryMedicineAllergy : MedicineAllergy
    {
        [SerializeField] private IllnessCategory illnessCategoryAllergy;

        public override bool IsAllergyFor(Medicine argMedicine, PatientModel argPatient)
        {
            // Only MainMedicine can match; every other medicine type returns false.
            return argMedicine is MainMedicine medicine && medicine.illnessCategory == illnessCategoryAllergy;
        }
    }

    [Serializable]
    public class DoseMedicineAllergy : MedicineAllergy
    {
        [SerializeField] private IllnessDose doseMedicineAllergy;

        public override bool IsAllergyFor(Medicine argMedicine, PatientModel argPatient)
        {
            // Only ParityMedicine is checked, against its dose.
            return argMedicine is ParityMedicine medicine && medicine.dose == doseMedicineAllergy;
        }
    }

    [Serializable]
    public class HealthMedicineAllergy : MedicineAllergy
    {
        [SerializeField] private IllnessHealthType healthMedicineAllergy;

        public override bool IsAllergyFor(Medicine argMedicine, PatientModel argPatient)
        {
            // A colour medicine matches on its own health type, and a main medicine matches
            // through its category's health type, so one rule blocks both kinds.
            if (argMedicine is ColorMedicine colorMedicine && colorMedicine.healthType == healthMedicineAllergy)
                return true;
            return argMedicine is MainMedicine mainMedicine && mainMedicine.illnessCategory.IllnessHealthType == healthMedicineAllergy;
        }
    }

    [Serializable]
    public class OmarMedicineAllergy : MedicineAllergy
    {
        public IllnessCategory illnessCategory;
        /// <summary>
        /// Each any flag switches its filter off; when it is false, the paired value must match.
        /// </summary>
        public bool anyDose;
        public IllnessDose doseType;
        public bool anyAge;
        public AgeCategory ageCategory;
        public bool anyGender;
        public Gender genderType;

        public override bool IsAllergyFor(Medicine argMedicine, PatientModel argPatient)
        {
            if (argMedicine is not MainMedicine medicine)
                return false;

            if (medicine.illnessCategory != illnessCategory)
                return false;
            bool selectedDose = anyDose || medicine.DoseType == doseType;
            // ageCategory is tested with HasFlag, so it passes when every bit of the patient's
            // category is set in it; setting several bits admits several ages.
            bool selectedAge = anyAge || ageCategory.HasFlag(argPatient.Age.ToAgeCategory());
            bool selectedGender = anyGender || genderType.HasFlag(argPatient.Gender);
            return selectedDose && selectedAge && selectedGender;
        }

        public bool IsApplicableTo(CharacterInfoObject characterInfo)
        {
            // Unlike IsAllergyFor this ignores dose and medicine, checking only that a category is
            // assigned and that age and gender fit the character.
            if (!illnessCategory)
                return false;
            bool selectedAge = anyAge || ageCategory.HasFlag(characterInfo.characterAge.ToAgeCategory());
            bool selectedGender = anyGender || genderType.HasFlag(characterInfo.characterGender);
            return selectedAge && selectedGender;
        }
    }
}
