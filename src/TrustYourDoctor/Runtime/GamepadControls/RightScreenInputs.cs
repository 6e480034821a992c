/*
 * Handles gamepad input for the tools screen. Four directional actions move the selection within a
 * serialized SelectionGroup, SwitchLight toggles the current lighting when it allows switching,
 * and accept activates the selected entry. Unlike the other input groups, accept arrives through
 * InputsEventBus.OnGamepadAcceptAction, which is subscribed in OnActivated and removed in
 * OnDeactivated. The Gamepad_RightScreenNavigation handlers stay attached from Awake to OnDestroy.
 * Deactivation also resets the group's selection to null.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class RightScreenInputs : GamepadInputsGroup
    {
        [SerializeField] private SelectionGroup selectionGroup;
        
        /// <summary>
        /// The null check comes first; only focus points of the Tools type match.
        /// </summary>
        protected override bool ComparePoint(CameraFocusPoint point)
        {
            return point != null && point.cameraFocusType == FixedCamera.FocusPointsType.Tools;
        }

        protected override void Awake()
        {
            base.Awake();
            SetupInputs();
        }
        
        private void SetupInputs()
        {
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.Gamepad_RightScreenNavigation;
        
            input.MoveUp.performed += OnUp;
            input.MoveDown.performed += OnDown;
            input.MoveLeft.performed += OnLeft;
            input.MoveRight.performed += OnRight;
            input.SwitchLight.performed += OnSwitchLight;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.Gamepad_RightScreenNavigation;

            input.MoveUp.performed -= OnUp;
            input.MoveDown.performed -= OnDown;
            input.MoveLeft.performed -= OnLeft;
            input.MoveRight.performed -= OnRight;
            input.SwitchLight.performed -= OnSwitchLight;
        }

        /// <summary>
        /// The accept subscription here pairs with its removal in OnDeactivated; keep the two in
        /// step.
        /// </summary>
        protected override void OnActivated()
        {
            GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.Gamepad_CommonInput.Enable();
            GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.Gamepad_RightScreenNavigation.Enable();
            
            var inputModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            inputModule.InputsEventBus.OnGamepadAcceptAction += OnAccept;
        }

        protected override void OnDeactivated()
        {
            var inputActions = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions;
            inputActions.Gamepad_CommonInput.Disable();
            inputActions.Gamepad_RightScreenNavigation.Disable();
            
            // Resets the group's selection to null on every deactivation.
            selectionGroup.MoveSelectionTo(null);
            
            // TryGetModule rather than GetModule, so if the event module is not found the removal
            // is simply skipped.
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var inputModule))
            {
                inputModule.InputsEventBus.OnGamepadAcceptAction -= OnAccept;
            }
        }
        
        /// <summary>
        /// Each move logs to the console before moving the selection.
        /// </summary>
        private void OnUp(InputAction.CallbackContext argContext)
        {
            Debug.Log("Moving selection up");
            selectionGroup.MoveSelection(SelectionDirection.North);
        }
        
        private void OnDown(InputAction.CallbackContext argContext)
        {
            Debug.Log("Moving selection down");
            selectionGroup.MoveSelection(SelectionDirection.South);
        }
        
        private void OnLeft(InputAction.CallbackContext argContext)
        {
            Debug.Log("Moving selection left");
            selectionGroup.MoveSelection(SelectionDirection.West);
        }
        
        private void OnRight(InputAction.CallbackContext argContext)
        {
            Debug.Log("Moving selection right");
            selectionGroup.MoveSelection(SelectionDirection.East);
        }
        
        /// <summary>
        /// Reads CurrentLighting at press time. The press is ignored when there is no lighting or
        /// its CanSwitch is false.
        /// </summary>
        private void OnSwitchLight(InputAction.CallbackContext argContext)
        {
            var currentLighting = GameModulesHandler.GameModules.GetModule<LightingGameModule>().CurrentLighting;
            if (currentLighting != null && currentLighting.CanSwitch)
            {
                currentLighting.Switch();
            }
        }
        
        /// <summary>
        /// Takes no parameters because it handles a bus event, not an InputAction callback.
        /// </summary>
        private void OnAccept()
        {
            selectionGroup.ActivateCurrent();
        }
    }
}
