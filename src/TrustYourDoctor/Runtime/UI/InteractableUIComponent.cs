/*
 * Bridges Unity's pointer and selection events to the cursor module's stack and to hover feedback.
 * Pointer enter can select this object in the EventSystem and pushes this component onto the
 * cursor stack; pointer exit can clear that selection and cancels the cursor entry. Selection, not
 * the pointer itself, drives the hover sound and the indicator objects, so selecting by other
 * input gives the same feedback. With clickBeginsInteraction set, CanInteract is true only while a
 * press on this component is held.
 */
using MiteZa.Core;
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InteractionSystem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TrustYourDoctor.Runtime.UI
{
    /// <summary>
    /// A wrapper for registering UI components to the Cursor's Stack System
    /// This was designed specifically for UI but can be used in other components.
    /// However! make sure it's registered only to UI components.
    /// </summary>
    public class InteractableUIComponent : MonoBehaviour, IInteractable, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler,
                                           IPointerUpHandler, ISelectHandler, IDeselectHandler
    {
        [field: SerializeField]
        public InteractionType InteractionType { get; set; }
        [SerializeField]
        private bool hoverSound = true;
        [SerializeField]
        private bool clickSound = true;
        [SerializeField]
        private bool hoverSelectsThis = true;
        [SerializeField]
        private bool deselectOnPointerExit = true;
        [SerializeField]
        private GameObject[] hoverIndicators;
        [SerializeField]
        private GameObject[] unhoverIndicators;
        /// <summary>
        /// When true, CanInteract returns false until a pointer-down arrives, and false again after
        /// pointer-up.
        /// </summary>
        [SerializeField]
        private bool clickBeginsInteraction;
        /// <summary>
        /// When true, entering this component leaves the cursor stack alone if an
        /// InteractableUIComponent under this transform is already on top, so a nested element
        /// keeps its cursor.
        /// </summary>
        [SerializeField]
        private bool doNotOverrideChildComponentCursors;
        /// <summary>
        /// Only written when clickBeginsInteraction is set.
        /// </summary>
        private bool isPointerDown;
        public virtual bool CanInteract()
        {
            bool canInteract = !clickBeginsInteraction || isPointerDown;
            return canInteract;
        }
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (hoverSelectsThis) EventSystem.current.SetSelectedGameObject(gameObject);

            CursorModule cursorModule = GameModulesHandler.GlobalModules.GetModule<CursorModule>();
            // IsChildOf is also true for this transform itself, so this same component already on
            // top is not pushed a second time.
            if (doNotOverrideChildComponentCursors && 
                cursorModule.TryPeekInteractable(out IInteractable topInteractable) && 
                topInteractable is InteractableUIComponent component && 
                component.transform.IsChildOf(transform)) return;
           
            cursorModule.AddCursor(this);
        }
        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (hoverSelectsThis && deselectOnPointerExit)
            {
                EventSystem eventSystem = EventSystem.current;
                // Clears the selection only if it is still this object; a selection that has moved
                // to another element is left as it is.
                if (eventSystem.currentSelectedGameObject == gameObject) eventSystem.SetSelectedGameObject(null);
            }

            // Removes this component's cursor whether or not OnPointerEnter added it.
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().CancelCursor(this);
        }
        public virtual void OnSelect(BaseEventData eventData)
        {
            if (hoverSound) AudioManager.instance.PlayOneShot(AudioManager.instance.references.UIHover, Vector3.zero);
            // Hover indicators go on and unhover indicators go off; OnDeselect reverses both.
            foreach (GameObject hoverIndicator in hoverIndicators) hoverIndicator.SetActive(true);
            foreach (GameObject unhoverIndicator  in unhoverIndicators) unhoverIndicator.SetActive(false);
        }
        public virtual void OnDeselect(BaseEventData eventData)
        {
            foreach (GameObject hoverIndicator in hoverIndicators) hoverIndicator.SetActive(false);
            foreach (GameObject hoverIndicator in unhoverIndicators) hoverIndicator.SetActive(true);
        }
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (clickSound) AudioManager.instance.PlayOneShot(AudioManager.instance.references.UIClick, Vector3.zero);
            // The click sound plays for every press; the flag only changes CanInteract.
            if (clickBeginsInteraction) isPointerDown = true;
        }
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (clickBeginsInteraction) isPointerDown = false;
        }
    }
}
