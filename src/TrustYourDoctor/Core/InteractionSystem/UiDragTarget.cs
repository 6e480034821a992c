/*
 * UI version of the drag target, driven by Unity's EventSystem drag callbacks. Begin claims the
 * drag from the shared module. Each drag event moves the RectTransform by the pointer delta
 * converted to canvas units. End releases the drag and can return the element to its start. Its
 * CanvasGroup stops blocking raycasts while dragging so drop targets beneath receive pointer
 * events. Destroying it mid-drag kills the drag and reports a failed drop.
 */
using MiteZa.Core.UI;
using MiteZa.GameModules;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TrustYourDoctor.Core.InteractionSystem
{
    public class UiDragTarget : MonoBehaviour, IDragController, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
    {
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        public bool ReturnToPosition = true;
        [SerializeField]
        private bool startDragFromCenter;

        private RectTransform rt;
        private IDragEventReceiver receiver;
        private Vector3 originalPos;
        private bool dragging;
        private float inverseCanvScaleFactor;

        public IDragEventReceiver Receiver => receiver;
        public DragAndDropModule Module => GameModulesHandler.GameModules.GetModule<DragAndDropModule>();
        
        void Awake()
        {
            // Uses the assigned CanvasGroup, else a sibling one, else adds a new one.
            if(!canvasGroup && !TryGetComponent(out canvasGroup))
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }

            if(!TryGetComponent(out receiver))
            {
                Destroy(this);
            }

            rt = transform as RectTransform;
            
            if(rt == null)
            {
                // Throws when the object has no RectTransform.
                throw new System.NotSupportedException("UiDragTarget component must be on a ui component");
            }

            // Pointer values are in screen pixels; multiplying by the inverse scale factor gives
            // canvas units, e.g. a factor of 2 turns a 100-pixel move into 50 units.
            inverseCanvScaleFactor = 1/GameModulesHandler.GlobalModules.GetModule<UIModule>().CanvasScaleFactor;
        }

        #region dragHandlers

        public void OnPointerDown(PointerEventData eventData)
        {
            
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if(!Module.EnterDragState(this))
            {
                return;
            }

            dragging = true;
            
            if (startDragFromCenter)
            {
                // With both anchors at the bottom-left corner, the anchored position equals the
                // converted screen position, so the element jumps to the pointer.
                rt.anchorMin = rt.anchorMax = Vector2.zero;
                rt.anchoredPosition = eventData.position * inverseCanvScaleFactor;
            }
            
            // Recorded after any recentering, so with startDragFromCenter the return position is
            // the pointer-centered one.
            originalPos = rt.anchoredPosition;
            canvasGroup.blocksRaycasts = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!dragging)
            {
                return;
            }
            // Moves by the per-event delta rather than to an absolute position, so the grab offset
            // under the pointer is kept.
            rt.anchoredPosition += eventData.delta * inverseCanvScaleFactor ;

            receiver.OnDrag();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if(!Module.ExitDragState(this))
            {
                return;
            }

            dragging = false;
            canvasGroup.blocksRaycasts = true;
            if (ReturnToPosition)
            {
                rt.anchoredPosition = originalPos;
            }
        }

        #endregion
        
        private void OnDestroy()
        {
            // Only a drag this object still owns is killed, and the receiver hears OnDropFailed
            // only if it is still alive.
            if(Module.KillDrag(this))
            {
                if (receiver as Component)
                {
                    receiver.OnDropFailed();
                    canvasGroup.blocksRaycasts = true;
                }
            }
        }
    }
}
