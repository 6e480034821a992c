/*
 * Drives a synthetic drag of a UI element from the current pointer position. The constructor
 * checks that the target has a RectTransform, hooks profile changes and starts a coroutine on the
 * standalone input component. The coroutine sends pointer-enter and begin-drag, then one drag
 * event per frame while the button stays held, and ends with end-drag and pointer-exit. The shared
 * @break flag stops the loop, whether it comes from the button going up, from StopDrag or from a
 * profile change.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.Extensions;
using TrustYourDoctor.Core.InputSystem;

namespace TrustYourDoctor.Core.InputSystem
{
    public class AutoDragUI
    {
        private readonly GameObject target;
        private readonly DGRaycaster raycaster;
        private readonly Camera cam;
        private Vector2 prevMousePos;
        /// <summary>
        /// Only sets the flag; the coroutine sees it on a later step and still sends the end
        /// events.
        /// </summary>
        public void StopDrag() => @break = true;
        private Rect boundary;
        private bool @break;
        public AutoDragUI(Component component, Rect? boundary = null) : this(component.gameObject, boundary)
        {
        }
        public AutoDragUI(GameObject target, Rect? boundary = null)
        {
            this.target = target;
            // Without an explicit boundary, positions are limited to a rect at the origin sized by
            // the UI module's viewport size delta.
            this.boundary = boundary.HasValue ? boundary.Value : new Rect(Vector2.zero, GameModulesHandler.GlobalModules.GetModule<UIModule>().ViewportSizeDelta);
            if (!(target.transform is RectTransform))
                throw new ArgumentException("Target gameobject needs to be a ui element");
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            raycaster = input.Raycaster;
            cam = raycaster.RaycastCamera;
            input.ProfileChanged += OnProfileChanged;
            // Unity runs a coroutine up to its first yield inside StartCoroutine, so begin-drag is
            // sent before the constructor returns.
            input.CompositeInput.standaloneInput.StartCoroutine(E_AutoDrag());
        }
        private void OnProfileChanged(InputProfile newProfile)
        {
            @break = true;
        }
        private IEnumerator E_AutoDrag()
        {
            // If the button is already up, @break is set here and no events are sent at all.
            Vector2 concreteMousePos = TryGetMousePosition().ClampToRect(boundary);
            if (@break)
                yield break;
            StartDrag(concreteMousePos);
            prevMousePos = concreteMousePos;
            // Overwritten only by the release branch, so a drag ended by StopDrag, a profile
            // change or a destroyed target sends its end events at the start position.
            Vector2 breakPos = concreteMousePos;
            while (!@break && target)
            {
                concreteMousePos = TryGetMousePosition().ClampToRect(boundary);
                if (@break)
                {
                    // The released-button position comes back as zero, so end events carry the
                    // last dragged position instead.
                    breakPos = prevMousePos;
                    break;
                }
                Drag(concreteMousePos);
                yield return null;
            }
            EndDrag(breakPos);
        }
        private Vector2 TryGetMousePosition()
        {
            var state = raycaster.GetMouseState(0);
            // The button must be held, and the frame it goes up also counts as released.
            if (!state.MouseButton || state.MouseButtonDownOrUp == MouseButtonState.Up)
            {
                @break = true;
                return default;
            }
            return raycaster.GetMousePosition().MousePosition;
        }
        private void StartDrag(Vector2 position)
        {
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = position;
            // prevMousePos is still zero on the first call, so a start at (120, 80) reports a
            // delta of (120, 80).
            ped.delta = position - prevMousePos;
            ExecuteEvents.Execute<IPointerEnterHandler>(target, ped, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.Execute<IBeginDragHandler>(target, ped, ExecuteEvents.beginDragHandler);
        }
        private void Drag(Vector2 position)
        {
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = position;
            ped.delta = position - prevMousePos;
            // Updated after the delta is taken, so each drag event carries the movement since the
            // previous event.
            prevMousePos = position;
            ExecuteEvents.Execute<IDragHandler>(target, ped, ExecuteEvents.dragHandler);
        }
        private void EndDrag(Vector2 position)
        {
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = position;
            ped.delta = position - prevMousePos;
            ExecuteEvents.Execute<IEndDragHandler>(target, ped, ExecuteEvents.endDragHandler);
            ExecuteEvents.Execute<IPointerExitHandler>(target, ped, ExecuteEvents.pointerExitHandler);
        }
    }
}
