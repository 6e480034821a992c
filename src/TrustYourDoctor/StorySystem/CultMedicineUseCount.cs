/*
 * Story condition on a cult medicine use count, taken from the cult medicine game module for the
 * configured gender and excluded characters.
 */
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using MiteZa.GameModules;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.Cult;
using UnityEngine;

namespace TrustYourDoctor.StorySystem
{
    [System.Serializable]
    public class CultMedicineUseCount : CharacterConditions
    {
        [SerializeField] private bool invert;
        [SerializeField] private CharacterInfoObject[] excludedCharacters;
        [SerializeField] private Gender gender = Gender.Female;
        [SerializeField] private int count = 1;

        public override bool Evaluate()
        {
            int currentCount = GameModulesHandler.GameModules
                .GetModule<CultMedicineGameModule>()
                .CultMedicineUseCount(gender, excludedCharacters);

            // Passes when the count reaches count, or, with invert, when it stays below. With the
            // default count of 1 and invert set, it passes only at zero uses.
            return invert != (currentCount >= count);
        }
    }
}
