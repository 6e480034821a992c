/*
 * Starts a possession with the given creature and waits until the possession module finishes its
 * transition.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core.Possession;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class VisitorPossessionStart : ProgrammableEventSequence
    {
        [SerializeField] private CreatureInfo creatureInfo;

        public override IEnumerator E_Seq()
        {
            var possessionModule = GameModulesHandler.GameModules.GetModule<PossessionModule>();

            // creatureInfo is passed straight to StartPossession.
            possessionModule.StartPossession(creatureInfo);

            // Holds while isTransitioning is true, so the sequence continues only once the
            // possession transition is over.
            yield return new WaitWhile(() => possessionModule.isTransitioning);
        }
    }
}
