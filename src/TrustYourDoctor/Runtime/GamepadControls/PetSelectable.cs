/*
 * Pets the pet named petName on a gamepad selection, finding it in PetModule's pets dictionary.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Runtime.Pet;
using UnityEngine;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class PetSelectable : GamepadSelectableObject
    {
        [SerializeField] private string petName;
        
        /// <summary>
        /// Succeeds with outStandOn false even when the module or the named pet is missing; in that
        /// case nothing happens.
        /// </summary>
        public override bool TryToSelect(out bool outStandOn)
        {
            outStandOn = false;
            if (GameModulesHandler.GameModules.TryGetModule<PetModule>(out var module) 
                && module.pets.TryGetValue(petName, out var model))
            {
                model.QuickPet();
            }
            
            return true;
        }

    }
}
