/*
 * Story action that puts the current inside visitor's character id into, or takes it out of, the
 * queue held by CharactersSaveModule, depending on canBeRandomPatient. The change is written to
 * save data, not to the live visitor.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.SaveModules;
using MiteZa.Extensions;
using MiteZa.SaveSystem;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class AffectRandomPatientPool : ProgrammableEventAction
    {
        [SerializeField] private bool canBeRandomPatient = true;


        public override void ProcessAction()
        {
            var gameModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();

            // Only a ProgrammableVisitorProcess inside the room qualifies; with no such process,
            // it logs the error and changes nothing.
            if (!gameModule.TryGetInsideProcess(out ProgrammableVisitorProcess pvp))
            {
                Debug.LogError($"{this.GetType()} only works for inside process! This action should be invoked before character leaves!");
                return;
            }

            CharactersSaveModule charactersSaveModule = SaveUtils.SaveData.GetModule<CharactersSaveModule>();
            // The visitor is treated as a CharacterModel to reach the character's Id, which is the
            // value the queue stores.
            int characterId = ((CharacterModel)pvp.Visitor).CharacterInfo.Id;

            if (canBeRandomPatient)
                charactersSaveModule.Characters.AddToQueue(characterId);
            else
                charactersSaveModule.Characters.RemoveFromQueue(characterId);
        }
    }
}
