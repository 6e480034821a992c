/*
 * Story action that clears the dialogue model of the programmable visitor currently inside. With
 * no such visitor, or with only an outside one, it does nothing.
 */
using TrustYourDoctor.Character;
using MiteZa.GameModules;
using TrustYourDoctor.Core.NewDialogueSystem;

using TrustYourDoctor.Core.PatientAcceptance;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class ClearDialogueEventAction : ProgrammableEventAction
    {
        public override void ProcessAction()
        {
            var gameModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            if (gameModule.TryGetInsideProcess(out ProgrammableVisitorProcess pvp))
            {
                pvp.CharacterModel.DialogueModel.Clear();
            }
        }
    }
}
