/*
 * Interactables report their InteractionType and whether they can be used; receivers get
 * mouse-down, mouse-up and mouse-up-on-this-object callbacks.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.InteractionSystem
{
    public interface IInteractable {
        public InteractionType InteractionType { get; }
        public bool CanInteract();
    }

    public interface IInteractionEventReceiver
    {
        public void MouseDown();
        public void MouseUp();
        public void MouseUpOnThis();
    }
}
