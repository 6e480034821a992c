/*
 * Base for scene objects that respond to raycast mouse events. A mouse-down runs the subclass's
 * OnClick only while IsInteractable is true, and hovering registers this object with the global
 * CursorModule until the pointer leaves. Subclasses supply IsInteractable, CanInteract and
 * OnClick, and the serialized InteractionType is exposed through the interaction interface.
 */
using IInteractable = TrustYourDoctor.Core.InteractionSystem.IInteractable;
using CursorModule = MiteZa.Core.GameCursor.CursorModule;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.InteractionSystem;
using MiteZa.Core;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Clickable
{
    public abstract class Interactable : MonoBehaviour, IDartsRaycastMouseDownListener, IInteractable , IDartsRaycastMouseEnterListener, IDartsRaycastMouseExitListener
    {
        [SerializeField]
        InteractionType interactionType;
        
        public abstract bool IsInteractable { get; }
        
        protected abstract void OnClick();

        public InteractionType InteractionType => interactionType;
        
        public abstract bool CanInteract();

        protected virtual void OnInteractableChanged()
        {
            
        }

        /// <summary>
        /// Public so other input sources can call it directly; the IsInteractable gate applies to
        /// every caller, not only raycast clicks.
        /// </summary>
        public void MouseDown()
        {
            if (IsInteractable)
            {
                OnClick();
            }
        }
        
        /// <summary>
        /// Enter and exit pair up: the same instance passed to AddCursor here is passed to
        /// CancelCursor on exit, so the cursor module can drop this object's entry.
        /// </summary>
        public void MouseEnter()
        {
            var cursorModule = GameModulesHandler.GlobalModules.GetModule<CursorModule>();
            cursorModule.AddCursor(this);
        }

        public void MouseExit()
        {
            var cursorModule = GameModulesHandler.GlobalModules.GetModule<CursorModule>();
            cursorModule.CancelCursor(this);
        }
    }
}
