/*
 * Base MonoBehaviour for a group of gamepad inputs tied to a camera focus point. It listens to
 * gamepad focus gained and lost events on the inputs event bus. When the subclass's ComparePoint
 * accepts the point, it flips isActive and calls OnActivated or OnDeactivated. Transitions fire
 * only on a real state change, so repeated focus events for the same point do nothing.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Core.GamepadControls
{
    public abstract class GamepadInputsGroup : MonoBehaviour
    {
        public bool IsActive => isActive;
        private bool isActive;
        private System.Action unsubscribe;

        protected virtual void Awake()
        {
            var eventBus = GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus;
            
            // Subscribed in Awake and unsubscribed in OnDestroy.
            eventBus.OnGamepadFocusLost += OnFocusLost;
            eventBus.OnGamepadFocusGained += OnGamepadFocusGained;
            // The lambda captures the same bus instance, so OnDestroy removes the handlers from
            // the bus they were added to. Subclasses that override Awake or OnDestroy must call
            // the base to keep this pairing.
            unsubscribe = () =>
            {
                eventBus.OnGamepadFocusLost -= OnFocusLost;
                eventBus.OnGamepadFocusGained -= OnGamepadFocusGained;
            };
        }

        protected virtual void OnDestroy()
        {
            unsubscribe?.Invoke();
            // Cleared so a second OnDestroy cannot unsubscribe twice.
            unsubscribe = null;
        }

        private void OnFocusLost(CameraFocusPoint argFocusPoint)
        {
            if (isActive && ComparePoint(argFocusPoint))
            {
                Deactivate();
            }   
        }

        private void OnGamepadFocusGained(CameraFocusPoint argFocusPoint)
        {
            if (!isActive && ComparePoint(argFocusPoint))
            {
                Activate();
            }
        }

        private void Activate()
        {
            isActive = true;
            OnActivated();
        }

        private void Deactivate()
        {
            isActive = false;
            OnDeactivated();
        }

        protected abstract bool ComparePoint(CameraFocusPoint argFocusPoint);
        protected abstract void OnActivated();
        protected abstract void OnDeactivated();
    }
}
