/*
 * Handles clicks and hovers on the pencil, but only after MedicalCardFocusObserver has activated
 * it. A click raises the sign-started event when the card view allows interaction, and hovering
 * adds the card view's cursor.
 */
using MiteZa.Core;
using MiteZa.Core.GameCursor;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.MedicineCard
{
    public class MedicalPencil : MonoBehaviour, IDartsRaycastClickListener, IDartsRaycastMouseEnterListener,
        IDartsRaycastMouseExitListener
    {
        private bool _isActivated;

        public void Activate()
        {
            _isActivated = true;
        }

        public void OnDeactivate()
        {
            _isActivated = false;
        }

        public void MouseClick()
        {
            if (!Singleton<MedicineCardView>.Instance.CanInteract() || !_isActivated) return;
            // With TryGetModule, the click does nothing when no EventGameModule is loaded instead
            // of throwing.
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var module))
                module.InteractableEventBus.InvokeSignStarted();
        }

        public void MouseEnter()
        {
            if (!_isActivated) return;
            var m = GameModulesHandler.GlobalModules.GetModule<CursorModule>();
            m.AddCursor(Singleton<MedicineCardView>.Instance);
        }

        public void MouseExit()
        {
            // Exit cancels the cursor without checking _isActivated, so a cursor added before
            // deactivation is still removed.
            var m = GameModulesHandler.GlobalModules.GetModule<CursorModule>();
            m.CancelCursor(Singleton<MedicineCardView>.Instance);
        }
    }
}
