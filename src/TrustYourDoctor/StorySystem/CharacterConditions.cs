/*
 * Story conditions about one character chosen in the inspector. Three of them read the treatment
 * score from the character's last visit day in the characters save module and compare it against 3
 * or -3. One compares the saved craziness variable to a set value. A missing score or variable
 * makes the check fail, except in CharacterDeadCondition, where the inverted form passes.
 */
using MiteZa.SaveSystem;
using TrustYourDoctor.Character;
using TrustYourDoctor.GameConditions;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem
{
    [System.Serializable]
    public abstract class CharacterConditions : ICondition
    {
        [SerializeField] protected CharacterInfoObject characterInfo;

        public abstract bool Evaluate();
    }

    [System.Serializable]
    public class CharacterHealedCondition : CharacterConditions
    {
        public override bool Evaluate()
        {
            var charSaveModule = SaveUtils.SaveData.GetModule<CharactersSaveModule>();
            var lastCharDay = charSaveModule.LastVisitDay(characterInfo.Id);
            var charResult = charSaveModule.GetTreatmentScore(lastCharDay, characterInfo.Id);

            if (charResult == null)
            {
                return false;
            }

            // Healed means a score of 3 or more; for example, 2 fails and 3 passes.
            return charResult.Value >= 3;
        }
    }
    
    [System.Serializable]
    public class CharacterNotTreatedOrDead : CharacterConditions
    {
        public override bool Evaluate()
        {
            var charSaveModule = SaveUtils.SaveData.GetModule<CharactersSaveModule>();
            var lastCharDay = charSaveModule.LastVisitDay(characterInfo.Id);
            var charResult = charSaveModule.GetTreatmentScore(lastCharDay, characterInfo.Id);
            
            if (charResult == null)
            {
                return false;
            }

            // Passes for a score of -3 or lower, the same threshold CharacterDeadCondition uses.
            return charResult.Value <= -3;
        }
    }

    [System.Serializable]
    public class CharacterDeadCondition : CharacterConditions
    {
        [SerializeField] private bool invert;
        
        public override bool Evaluate()
        {
            var charSaveModule = SaveUtils.SaveData.GetModule<CharactersSaveModule>();
            var lastCharDay = charSaveModule.LastVisitDay(characterInfo.Id);
            var charResult = charSaveModule.GetTreatmentScore(lastCharDay, characterInfo.Id);

            // A null score makes the lifted comparison false, so the result is simply invert;
            // otherwise invert flips the result of score <= -3.
            return invert != (charResult <= -3);
        }
    }

    [System.Serializable]
    public class CrazinessCondition : CharacterConditions
    {
        [SerializeField] private int crazinessValue;
        [SerializeField] private bool invert;
        
        public override bool Evaluate()
        {
            var characterVariables = SaveUtils.SaveData.GetModule<CharactersSaveModule>().characterVariables;
            if (characterVariables.TryGetVariable(characterInfo.Id, CharacterVariablesSave.Craziness,
                out float foundValue))
            {
                // Exact equality between the int setting and the stored float: a setting of 2
                // matches 2.0 but not 2.5. A variable that is not found fails even with invert
                // set.
                return invert != (crazinessValue == foundValue);
            }

            return false;
        }
    }
}
