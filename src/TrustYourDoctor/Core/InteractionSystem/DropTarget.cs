/*
 * Hover-driven drop zone that forwards mouse enter and exit to the drag-and-drop module when the
 * module exists; the module records it as current only during a drag.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;

namespace TrustYourDoctor.Core.InteractionSystem
{
    public class DropTarget : MonoBehaviour, IDartsRaycastMouseEnterListener, IDartsRaycastMouseExitListener
    {
        public virtual void MouseEnter()
        {
            if (GameModulesHandler.GameModules.TryGetModule(out DragAndDropModule dndModule))
            {
                dndModule.EnterDrop(this);
            }
        }

        public virtual void MouseExit()
        {
            if (GameModulesHandler.GameModules.TryGetModule(out DragAndDropModule dndModule))
            {
                dndModule.ExitDrop(this);
            }
        }
    }
}
