/*
 * Base for priest list entries tied to one character: the list visual is that character's profile
 * picture, and the save record carries the character's ID.
 */
using System;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.ListGiver;

namespace TrustYourDoctor.Core.PriestGameplay
{
    public abstract class PriestTreatmentData : ListElementData
    {
        public CharacterInfoObject character;

        [Serializable]
        protected abstract class SaveData : ListElementSaveData
        {
            public int characterId;
        }

        public override UnityEngine.Sprite GetVisual()
        {
            return character?.characterProfilePicture;
        }
    }
}
