/*
 * Story action that adds a configured character's id to, or removes it from, the
 * CharactersSaveModule queue. Unlike AffectRandomPatientPool, it targets a chosen
 * CharacterInfoObject, so it needs no visitor to be present.
 */
using UnityEngine;
using TrustYourDoctor.Character;
using TrustYourDoctor.Runtime.SaveModules;
using MiteZa.SaveSystem;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class ChangeRandomPatientFlag : ProgrammableEventAction
    {
        [SerializeField] private CharacterInfoObject character;
        [SerializeField] private bool add;

        public override void ProcessAction()
        {
            CharactersSaveModule characterModule = SaveUtils.SaveData.GetModule<CharactersSaveModule>();

            if (add)
                characterModule.Characters.AddToQueue(character.Id);
            else
                characterModule.Characters.RemoveFromQueue(character.Id);
        }
    }
}
