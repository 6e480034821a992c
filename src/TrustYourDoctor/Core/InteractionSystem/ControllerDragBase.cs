/*
 * Drag contracts: a drag controller exposes its receiver, which gets begin, drag, failed-drop and
 * drop callbacks, the last one carrying the DropTarget.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TrustYourDoctor.Core.InteractionSystem {
    public interface IDragController {
        public IDragEventReceiver Receiver { get; }
    }

    public interface IDragEventReceiver {
        public void OnBeginDrag();
        public void OnDrag();
        public void OnDropFailed();
        public void OnDrop(DropTarget target);
    }
}
