/*
 * Holds a serialized list of allergy assets and answers three questions about it: whether a given
 * medicine triggers any allergy for a patient, how many allergies apply to a character, and how to
 * describe them as text. Each check passes the work to the allergy's restrictedMedicine rule.
 * Entries that are null or have no rule are ignored by both checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.TreatmentGame
{
    [Serializable]
    public class AllergyContainer
    {
        [SerializeField] private List<AllergyInfo> allergies = new List<AllergyInfo>();

        public bool HasAllergy(Medicine medicine, PatientModel argPatient)
        {
            // The bare allergy test uses the Unity object truth check, so missing or destroyed
            // assets are skipped before restrictedMedicine is read.
            return allergies.Any(allergy => allergy && allergy.restrictedMedicine != null && allergy.restrictedMedicine.IsAllergyFor(medicine, argPatient));
        }

        public int RestrictedAllergiesCount(CharacterInfoObject charInfo) => allergies.Count(allergy =>
        {
            if (!allergy || allergy.restrictedMedicine == null)
            {
                return false;
            }
            // Rules other than OmarMedicineAllergy always count; an OmarMedicineAllergy counts
            // only when its age and gender settings fit charInfo.
            return allergy.restrictedMedicine is not OmarMedicineAllergy omarMedicineAllergy || omarMedicineAllergy.IsApplicableTo(charInfo);
        });

        
        public override string ToString()
        {
            // Without the allergy_active global flag the text is empty, whatever the list holds.
            bool allergyModuleIsActive = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().HasFlags("allergy_active");
            return !allergyModuleIsActive ? string.Empty :
                allergies.IsNullOrEmpty() ? GameModulesHandler.GlobalModules.GetModule<MiteZa.Core.Localization.LocalizationModule>().GetTranslation("Allergy/NoAllergy") : GetText();

            string GetText()
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                // Every title but the last gets a comma and the last gets a full stop, so titles A
                // and B give "A, B." and a single title A gives "A.".
                for (int index = 0; index < allergies.Count - 1; index++)
                    stringBuilder.Append(allergies[index].allergyTitle.GetTranslation() + ", ");
                stringBuilder.Append(allergies[^1].allergyTitle.GetTranslation() + ".");
                return stringBuilder.ToString();
            }
        }
    }
}
