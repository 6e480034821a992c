/*
 * Asks the creatures module to spawn the configured creatures and holds the sequence until the
 * module's completion callback fires.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using TrustYourDoctor.CreaturesSystem;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable] 
    public class CallCreature : ProgrammableEventSequence
    {
        [SerializeField] private CreatureInfo[] _creatureInfo;

        public override IEnumerator E_Seq()
        {
            // Set only by the spawn callback, so the wait below ends exactly when the module
            // reports the spawn is done.
            var isActivated = false;
            var creaturesModule = GameModulesHandler.GameModules.GetModule<CreaturesModule>();
            creaturesModule.SpawnCreatures(_creatureInfo, ()=> isActivated = true );
            yield return new WaitUntil(()=> isActivated);
        }
    }
}
