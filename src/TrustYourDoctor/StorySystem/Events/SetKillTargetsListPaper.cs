/*
 * Story action that passes a list of characters and a paper key to the gravedigger module's
 * SetKillList, which ties that kill-target list to the paper with that key.
 */
using System.Collections.Generic;
using MiteZa.GameModules;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.Gravedigger;
using UnityEngine;


namespace TrustYourDoctor.StorySystem.Events
{
    public class SetKillTargetsListPaper : ProgrammableEventAction
    {
        [SerializeField] private string paperKey;

        [SerializeField] private List<CharacterInfoObject> characterList = new();

        public override void ProcessAction()
        {
            GameModulesHandler.GameModules.GetModule<GravediggerGameModule>().SetKillList(characterList, paperKey);
        }
    }
}
