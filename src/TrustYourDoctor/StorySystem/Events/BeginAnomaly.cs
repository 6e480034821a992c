/*
 * Sanity-system action that asks the spawned creature with the key "Manipulator" to start the
 * configured AnomalyBatch. It logs an error when no such creature is found.
 */
using TrustYourDoctor.Core.Creatures;
using TrustYourDoctor.Core.SanitySystem;
using MiteZa.GameModules;
using UnityEngine;
using TrustYourDoctor.CreaturesSystem;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class BeginAnomaly : SanitySystemActions
    {
        /// <summary>
        /// The batch passed on to the Manipulator when it is found.
        /// </summary>
        [SerializeField] private AnomalyBatch targetBatch;

        public override void ProcessAction()
        {
            if (GameModulesHandler.GameModules.GetModule<CreaturesModule>().TryGetCreature("Manipulator", out ManipulatorCreature manipulator))
                manipulator.BeginAnomaly(targetBatch);
            else
                Debug.LogError("Manipulator not spawned. Maybe use CallCreature sequence first?");
        }
    }
}
