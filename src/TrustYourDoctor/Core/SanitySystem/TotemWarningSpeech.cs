/*
 * Coroutine that plays a creature's totem spawn warning and waits for it to finish. It stops at
 * once unless the day is in CreaturesActivationState and the creature's totem is active in the
 * hierarchy.
 */
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Core.DayTime;
using UnityEngine;

namespace TrustYourDoctor.Core.SanitySystem
{
    public class TotemWarningSpeech : SpawnSequence
    {
        public override IEnumerator E_Seq(Creature argCreature)
        {
            DayState dayState = GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine
                .CurrentState;
            
            if (dayState is not CreaturesActivationState)
                yield break;

            Totem totem = TotemsController.Instance.GetTotem(argCreature.creatureInfo);
            
            if(!totem.gameObject.activeInHierarchy)
                yield break;

            bool warningEnd = false;
            
            // The callback sets the flag, and the WaitUntil below keeps the coroutine suspended
            // until DoSpawnWarning invokes it.
            totem.DoSpawnWarning(() => warningEnd = true);

            yield return new WaitUntil(() => warningEnd);
        }
    }
}
