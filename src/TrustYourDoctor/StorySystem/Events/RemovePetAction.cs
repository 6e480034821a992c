/*
 * Story action that asks the pet module to remove the pet whose name is set in the inspector.
 */
using System;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.Pet;

namespace TrustYourDoctor.StorySystem.Events
{
    [Serializable]
    public class RemovePetAction : PetEventAction
    {
        public override void ProcessAction() => GameModulesHandler.GameModules.GetModule<PetModule>().RemovePet(petName);
    }
}
