/*
 * Command that raises the drank-laudanum event on the interactable bus when the event module is
 * present. Its arguments are ignored, and Undo and Redo do nothing.
 */
using MiteZa.GameModules;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UsableItems
{
    public class LaudanumUseCommand : ICommand
    {
        public void Execute(Argument[] argArguments)
        {
            if(GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var module))
                module.InteractableEventBus.InvokeDrankLaudanum();
        }

        public void Redo()
        {
        }

        public void Undo()
        {
        }
    }
}
