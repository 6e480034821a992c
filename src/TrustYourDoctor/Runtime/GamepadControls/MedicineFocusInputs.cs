/*
 * Drives the syringe while the camera is focused on a medicine. Each action in
 * Gamepad_SyringeNavigation maps to one handler, which looks up its game module when called. The
 * dose buttons change the active syringe by one unit, EmptySyringe sets the dose to zero,
 * ToggleMixMode flips its mode, and Inject uses the medicine of the current focus point. Left and
 * right publish a horizontal direction on the camera event bus. Handlers attach in Awake, detach
 * in OnDestroy, and fire only while OnActivated has enabled the map together with
 * Gamepad_CommonInput.
 */
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class MedicineFocusInputs : GamepadInputsGroup
    {
        protected override void Awake()
        {
            base.Awake();
            SetupInputs();
        }

        /// <summary>
        /// A type test, so null and every other kind of focus point give false.
        /// </summary>
        protected override bool ComparePoint(CameraFocusPoint point)
        {
            return point is MedicineFocusPoint;
        }

        private void SetupInputs()
        {
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.Gamepad_SyringeNavigation;
        
            input.MoveLeft.performed += OnMoveLeft;
            input.MoveRight.performed += OnMoveRight;
            input.DoseUp.performed += AddDose;
            input.DoseDown.performed += RemoveDose;
            input.EmptySyringe.performed += EmptySyringe;
            input.Inject.performed += Inject;
            input.ToggleMixMode.performed += ToggleMixMode;
            input.Cancel.performed += OnCancel;
        }

        /// <summary>
        /// Must mirror SetupInputs action for action; all eight handlers added there are removed
        /// here.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.Gamepad_SyringeNavigation;

            input.MoveLeft.performed -= OnMoveLeft;
            input.MoveRight.performed -= OnMoveRight;
            input.DoseUp.performed -= AddDose;
            input.DoseDown.performed -= RemoveDose;
            input.EmptySyringe.performed -= EmptySyringe;
            input.Inject.performed -= Inject;
            input.ToggleMixMode.performed -= ToggleMixMode;
            input.Cancel.performed -= OnCancel;
        }
        
        protected override void OnActivated()
        {
            var inputActions = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions;
            inputActions.Gamepad_CommonInput.Enable();
            inputActions.Gamepad_SyringeNavigation.Enable();
        }
        
        protected override void OnDeactivated()
        {
            var inputActions = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions;
            inputActions.Gamepad_CommonInput.Disable();
            inputActions.Gamepad_SyringeNavigation.Disable();
        }
        
        private void OnCancel(InputAction.CallbackContext argContext)
        {
            
        }
        
        /// <summary>
        /// ActiveSyringe may be null, and the null-conditional then turns the press into a no-op.
        /// </summary>
        private void ToggleMixMode(InputAction.CallbackContext argContext)
        {
            var syringeModule = GameModulesHandler.GameModules.GetModule<SyringeModule>();
            syringeModule.ActiveSyringe?.ToggleMixMode();
        }
        
        /// <summary>
        /// Reads the focus point at press time instead of caching it, and does nothing if the
        /// camera is no longer on a MedicineFocusPoint.
        /// </summary>
        private void Inject(InputAction.CallbackContext argContext)
        {
            var module = GameModulesHandler.GameModules.GetModule<CameraModule>();
            var focusPoint = module.CurrentFocusPoint as MedicineFocusPoint;
            if (focusPoint != null)
            {
                focusPoint.medicineComponent.Use();
            }
        }
        
        /// <summary>
        /// Requests dose 0; the result of TrySetDose is discarded.
        /// </summary>
        private void EmptySyringe(InputAction.CallbackContext argContext)
        {
            var syringeModule = GameModulesHandler.GameModules.GetModule<SyringeModule>();
            syringeModule.ActiveSyringe?.TrySetDose(0);
        }
        
        /// <summary>
        /// Adds one dose step per press. RemoveDose makes the same call with -1 instead of using a
        /// separate method.
        /// </summary>
        private void AddDose(InputAction.CallbackContext argContext)
        {
            var syringeModule = GameModulesHandler.GameModules.GetModule<SyringeModule>();
            syringeModule.ActiveSyringe?.TryAddDose(1);
        }
        
        private void RemoveDose(InputAction.CallbackContext argContext)
        {
            var syringeModule = GameModulesHandler.GameModules.GetModule<SyringeModule>();
            syringeModule.ActiveSyringe?.TryAddDose(-1);
        }
        
        /// <summary>
        /// Publishes (-1, 0), while OnMoveRight sends (1, 0). Listeners on CameraEventBus decide
        /// what the vector does; this class only emits it.
        /// </summary>
        private void OnMoveLeft(InputAction.CallbackContext argContext)
        {
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventModule.CameraEventBus.InvokeDirectionSet(new Vector2Int(-1, 0));
        }
        
        private void OnMoveRight(InputAction.CallbackContext argContext)
        {
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventModule.CameraEventBus.InvokeDirectionSet(new Vector2Int(1, 0));
        }
    }
}
