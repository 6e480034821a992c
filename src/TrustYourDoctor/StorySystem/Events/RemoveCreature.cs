/*
 * Removes the creature described by creatureInfo through the creatures module and ends in the same
 * frame, without waiting.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.CreaturesSystem;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class RemoveCreature : ProgrammableEventSequence
    {
        [SerializeField] private CreatureInfo creatureInfo;

        public override IEnumerator E_Seq()
        {
            var creaturesModule = GameModulesHandler.GameModules.GetModule<CreaturesModule>();
            creaturesModule.RemoveCreature(creatureInfo);
            yield break;
        }
    }
}
