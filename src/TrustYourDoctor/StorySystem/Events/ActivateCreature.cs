/*
 * Story action that looks up a creature by the key stored in its CreatureInfo asset and activates
 * it. If no creature has that key, it does nothing.
 */
using MiteZa.GameModules;
using TrustYourDoctor.CreaturesSystem;
using UnityEngine;
namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class ActivateCreature : ProgrammableEventAction
    {
        [SerializeField] private CreatureInfo creatureInfo;

        public override void ProcessAction()
        {
            if (GameModulesHandler.GameModules.GetModule<CreaturesModule>().TryGetCreature(creatureInfo.creatureKey, out Creature creature))
            {
                creature.Activate();
            }
        }
    }
}
