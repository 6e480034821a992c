/*
 * Base class for scene objects the player can click to use. It registers with the UsablesModule on
 * Awake and removes itself on destroy. A mouse press calls IUsable.Use, and hovering adds or
 * cancels this object's cursor in the global CursorModule. The other interaction and drag
 * callbacks do nothing unless a subclass overrides them. Subclasses supply the usage strategy, the
 * usage-loop coroutine, and whether the object can be interacted with or force-stopped.
 */
using System.Collections;
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using TrustYourDoctor.Core.DayTime;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Usables;
using UnityEngine;

namespace MiteZa.TrustYourDoctor.Core.Usables
{
    public abstract class UsableObject : MonoBehaviour, IUsable, IInteractable, IInteractionEventReceiver, IDragEventReceiver,
        IDartsRaycastMouseEnterListener, IDartsRaycastMouseExitListener
    {
        [SerializeField] InteractionType interactionType;
        public InteractionType InteractionType => interactionType;

        /// <summary>
        /// Subclasses that override this must call base.Awake, or the object is never registered.
        /// </summary>
        protected virtual void Awake()
        {
            GameModulesHandler.GameModules.GetModule<UsablesModule>().Register(this);
        }

        protected virtual void OnDestroy()
        {
            // TryGetModule means destruction does not need the module to still exist.
            if (GameModulesHandler.GameModules.TryGetModule<UsablesModule>(out var module))
                module.Remove(this);
        }
        
        public abstract bool CanInteract();
        public virtual void OnForceStopped()
        {
            
        }

        public virtual void MouseDown()
        {
            ((IUsable)this).Use();
        }

        public virtual void MouseUp()
        {
           
        }

        public virtual void MouseUpOnThis()
        {
           
        }

        public virtual void OnBeginDrag()
        {
        }

        public virtual void OnDrag()
        { }

        public virtual void OnDropFailed()
        {
        }

        public virtual void OnDrop(DropTarget target)
        {
        }

        public virtual void MouseEnter()
        {
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().AddCursor(this);
        }

        public virtual void MouseExit()
        {
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().CancelCursor(this);
        }

        public abstract string UniqueName { get; }
        public abstract IUsableStrategy UsabilityStrategy { get; }
        public abstract bool CanBeForceStopped { get; }
        public abstract IEnumerator E_UsageLoop();
    }
}
