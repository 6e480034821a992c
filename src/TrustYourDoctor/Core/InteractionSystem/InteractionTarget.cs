/*
 * Routes raycast mouse down, up and click events to a sibling IInteractionEventReceiver and
 * destroys itself at Awake if there is none. A UI pointer click is forwarded as MouseDown, and UI
 * pointer down does nothing.
 */
using TrustYourDoctor.Core.InputSystem;
using UnityEngine.EventSystems;
using UnityEngine;


namespace TrustYourDoctor.Core.InteractionSystem
{
    public class InteractionTarget : MonoBehaviour, IDartsRaycastMouseUpListener, IDartsRaycastMouseDownListener, IDartsRaycastClickListener, IPointerClickHandler, IPointerDownHandler
    {
        private IInteractionEventReceiver receiver;

        public void MouseDown()
        {
            receiver.MouseDown();
        }

        public void MouseUp()
        {
            receiver.MouseUp();
        }

        public void MouseClick()
        {
            // A raycast click reaches the receiver as MouseUpOnThis.
            receiver.MouseUpOnThis();
        }

        private void Awake()
        {
            if (!TryGetComponent(out receiver))
            {
                Destroy(this);
            }
        }
        
        #region PointerHandlers

        public void OnPointerClick(PointerEventData eventData)
        {
            MouseDown();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        #endregion
    }
}
