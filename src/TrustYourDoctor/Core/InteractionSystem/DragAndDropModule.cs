/*
 * Holds the shared drag state, and only one drag controller can drag at a time. Drop targets
 * report enter and exit only while a drag is in progress. Ending the drag delivers OnDrop and
 * raises OnDropCompleted when a drop target is hovered, and otherwise calls OnDropFailed. KillDrag
 * clears the state without notifying anyone.
 */
using System;
using MiteZa.GameModules;
using UnityEngine;

namespace TrustYourDoctor.Core.InteractionSystem
{
    public class DragAndDropModule : GameModule
    {
        public IDragController currentDragTarget;
        public DropTarget currentDropTarget;
        private bool dragging;

        public bool Dragging => dragging;

        public event Action<DropTarget, DropTarget> OnDropTargetChange;
        public event Action<IDragController, DropTarget> OnDropCompleted;

        public void EnterDrop(DropTarget dropTarget)
        {
            // Hover changes outside a drag are ignored.
            if (!dragging) return;

            OnDropTargetChange?.Invoke(currentDropTarget, dropTarget);
            currentDropTarget = dropTarget;
        }

        public void ExitDrop(DropTarget dropTarget)
        {
            // An exit from a target other than the current one is ignored, so a late exit cannot
            // clear a newer hover.
            if (!dragging || currentDropTarget != dropTarget) return;
            
            OnDropTargetChange?.Invoke(currentDropTarget, null);
            currentDropTarget = null;
        }

        public bool EnterDragState(IDragController dragTarget)
        {
            // A second controller cannot start while another drags; false tells the caller to stay
            // idle.
            if (dragging) return false;
            dragging = true;
            currentDragTarget = dragTarget;
            currentDragTarget.Receiver.OnBeginDrag();
            return true;
        }
        
        /// <summary>
        /// Kill le drag pour pas qu'une autre target ne soit drag-able alors que la précédente ne le siggnal pas comme tel.
        /// </summary>
        public bool KillDrag(IDragController dragTarget)
        {
            if (!dragging || dragTarget != currentDragTarget) return false;
            dragging = false;
            currentDropTarget = null;
            currentDragTarget = null;
            return true;
        }

        public bool ExitDragState(IDragController dragTarget)
        {
            if (!dragging || currentDragTarget != dragTarget) return false;

            dragging = false;

            // Unity's bool conversion also treats a destroyed drop target as no target.
            if (currentDropTarget)
            {
                dragTarget.Receiver.OnDrop(currentDropTarget);
                OnDropCompleted?.Invoke(dragTarget, currentDropTarget);
            }
            else
            {
                dragTarget.Receiver.OnDropFailed();
            }

            // Listeners see the hover go from the last target to null.
            OnDropTargetChange?.Invoke(currentDropTarget, null);
            currentDropTarget = null;
            
            return true;
        }

    }
}
