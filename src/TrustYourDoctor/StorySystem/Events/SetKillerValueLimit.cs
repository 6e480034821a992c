/*
 * Story action that sets the Killer creature's MaxValue to the configured limit, which defaults to
 * 0.5. When no creature has the "Killer" key, it does nothing.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.CreaturesSystem;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class SetKillerValueLimit : ProgrammableEventAction
    {
        [SerializeField] private float limit = 0.5f;
        
        public override void ProcessAction()
        {
            if (GameModulesHandler.GameModules.GetModule<CreaturesModule>().TryGetCreature("Killer", out KillerCreature killerCreature))
            {
                killerCreature.MaxValue = limit;
            }
        }
    }
}
