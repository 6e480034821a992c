/*
 * Priest instruction naming medicines for one character. It saves the character's ID plus one DTO
 * per medicine, and rebuilds by looking the character up in the characters save module. It checks
 * whether a medicine given to a patient matches the instruction and builds localized display text.
 */
using System;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.Core.Localization.Parsers;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.ListGiver;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.SaveModules;

namespace TrustYourDoctor.Core.PriestGameplay
{
    public class
        PriestMedicineData : PriestTreatmentData
    {
        public Medicine[] medicines;

        [Serializable]
        private class _SaveData : SaveData
        {
            public MedicineSaveDTO[] medicines;

            public override ListElementData Deserialize()
            {
                return new PriestMedicineData()
                {
                    character = SaveUtils.SaveData.GetModule<CharactersSaveModule>().Characters.GetCharacterByID(characterId),
                    isComplete = isComplete,
                    medicines = medicines.Select(m => m.Deserialize()).ToArray()
                };
            }
        }

        public override ListElementSaveData Serialize()
        {
            // Each medicine is serialized and wrapped in a DTO; Deserialize calls Deserialize on
            // each DTO, so the two directions must stay symmetric.
            return new _SaveData()
            {
                isComplete = isComplete,
                characterId = character.Id,
                medicines = medicines.Select(m => new MedicineSaveDTO(m.Serialize())).ToArray()
            };
        }

        public bool CheckAdministerPriestMedicine(Medicine usedMedicine, PatientModel patientModel)
        {
            // Fails when the instruction is already complete or the patient is not the instructed
            // character; the character assets are compared by reference.
            if (isComplete || character != patientModel.CharacterInfo)
                return false;

            if (medicines.Length == 1)
                return usedMedicine.MedicineEquals(medicines[0]);
            else
            {
                UnityEngine.Debug.LogError(
                    "Multiple medicine priest instruction is not implemented yet. Did you mean to make a MixedMedicine instruction instead?");
                return false;
            }
        }


        /// <summary>
        /// Text has the form "Name: first; second". For example, a plain medicine X followed by a
        /// mix of A and B gives "Name: X; A + B".
        /// </summary>
        public override string GetText()
        {
            // Get the locmodule
            LocalizationModule locModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();
            IStringParser[] parsers = locModule.LanguageParsers();

            string GetMedicineString(Medicine medicine)
            {
                // Get the formatted medicine name
                string formattedString = "";

                // For a mix, each component is translated, formatted with its own values and
                // parsed separately, then the components are joined with " + ".
                if (medicine is MixedMedicine mixedMedicine)
                {
                    for (int i = 0; i < mixedMedicine.medicines.Count; i++)
                    {
                        MainMedicine med = mixedMedicine.medicines[i];
                        formattedString += string.Format(locModule.GetTranslation(med.ToString()), med.FormattingValue)
                            .UseParser(parsers);
                        if (i < mixedMedicine.medicines.Count - 1)
                            formattedString += " + ";
                    }

                    return formattedString;
                }

                // Get the medicine tranlation
                object[] medicineFormat = medicine.FormattingValue;
                // string.Format is skipped when there are no values, so placeholders in a
                // translation cannot raise a FormatException.
                formattedString = medicineFormat.IsNullOrEmpty()
                    ? locModule.GetTranslation(medicine.ToString())
                    : string.Format(locModule.GetTranslation(medicine.ToString()), medicineFormat);

                formattedString = formattedString.UseParser(parsers);

                return formattedString;
            }

            string priestMedicineString = locModule.GetTranslation(character.characterName.key) + ": ";
            for (int i = 0; i < medicines.Length; i++)
            {
                priestMedicineString += GetMedicineString(medicines[i]);
                if (i < medicines.Length - 1)
                    priestMedicineString += "; ";
            }

            return priestMedicineString;
        }
    }
}
