/*
 * Gravedigger list entry that names a target character. It shows the character's translated name
 * and profile picture, and it saves as the character's Id plus the completion flag. Deserializing
 * looks the character up again by that Id in the characters save module.
 */
using MiteZa.SaveSystem;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.ListGiver;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.Core.Gravedigger
{
    public class GravediggerKillData : ListElementData
    {
        //Template cible.
        public CharacterInfoObject target;

        [System.Serializable]
        class _SaveData : ListElementSaveData
        {
            /// <summary>
            /// The id, not the character asset, is written so the entry can be rebuilt from save
            /// data.
            /// </summary>
            public int characterId;

            public override ListElementData Deserialize()
            {
                return new GravediggerKillData
                {
                    isComplete = isComplete,
                    target = SaveUtils.SaveData.GetModule<CharactersSaveModule>().Characters.GetCharacterByID(characterId)
                };
            }
        }
        
        public override ListElementSaveData Serialize() => new _SaveData
        {
            isComplete = this.isComplete,
            characterId = target.Id
        };

        //Récupère le nom de la cible.
        public override string GetText() => target.characterName.GetTranslation();

        //Récupère l'aspect du truc.
        public override Sprite GetVisual() => target.characterProfilePicture;
    }
}
