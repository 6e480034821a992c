/*
 * Story action that writes a craziness value for one character into the per-character variables of
 * the characters save module, keyed by the character's Id.
 */
using System;
using TrustYourDoctor.Character;
using MiteZa.SaveSystem;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class SetCharacterCraziness : ProgrammableEventAction
    {
        [SerializeField] private CharacterInfoObject character;
        /// <summary>
        /// Defaults to 1 and is passed on as given, with no range check here.
        /// </summary>
        [SerializeField] private int craziness = 1;

        public override void ProcessAction() => SaveUtils.SaveData.GetModule<CharactersSaveModule>()
            .characterVariables.SetVariable(character.Id, CharacterVariablesSave.Craziness, craziness);
    }
}
