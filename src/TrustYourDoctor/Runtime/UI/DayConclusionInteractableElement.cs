/*
 * Lets a day-conclusion UI element take part in the custom cursor. When the pointer enters, the
 * element asks the global cursor module to add a cursor for it, and when the pointer leaves, it
 * cancels that cursor. It always allows interaction and exposes an interaction type set in the
 * inspector.
 */
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InteractionSystem;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TrustYourDoctor.Runtime.UI
{
    public class DayConclusionInteractableElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
        IPointerDownHandler, IInteractable
    {
        [SerializeField]
        private InteractionType interactionType;

        public InteractionType InteractionType => interactionType;

        public bool CanInteract()
        {
            return true;
        }

        /// <summary>
        /// Pointer presses are accepted here but trigger nothing.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        { }

        public void OnPointerEnter(PointerEventData eventData)
        {
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().AddCursor(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            GameModulesHandler.GlobalModules.GetModule<CursorModule>().CancelCursor(this);
        }
    }
}
