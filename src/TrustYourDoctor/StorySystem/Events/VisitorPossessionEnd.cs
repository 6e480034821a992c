/*
 * Ends the current possession and waits until the possession module stops reporting a transition.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Possession;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class VisitorPossessionEnd : ProgrammableEventSequence
    {
        public override IEnumerator E_Seq()
        {
            var possessionModule = GameModulesHandler.GameModules.GetModule<PossessionModule>();

            possessionModule.EndPossession();

            // Holds while isTransitioning is true. If it is already false when checked, the step
            // ends.
            yield return new WaitWhile(() => possessionModule.isTransitioning);
        }
    }
}
