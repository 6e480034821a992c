/*
 * Maps gamepad input on the diagnosis screen onto a serialized SelectionGroup. Left and right
 * presses move the selection west or east, and accept activates the current entry. Handlers attach
 * to the shared Gamepad_DiagnosisNavigation map in Awake and detach in OnDestroy. OnActivated and
 * OnDeactivated enable or disable that map together with Gamepad_CommonInput. ComparePoint matches
 * only camera focus points of the Character type.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Core.InputSystem;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class DiagnosisScreenInputs : GamepadInputsGroup
    {
        [SerializeField] private SelectionGroup selectionGroup;
        
        protected override void Awake()
        {
            base.Awake();
            SetupInputs();
        }

        /// <summary>
        /// The null check comes first, so a missing focus point never matches and the field access
        /// is never reached on null.
        /// </summary>
        protected override bool ComparePoint(CameraFocusPoint point)
        {
            return point != null && point.cameraFocusType == FixedCamera.FocusPointsType.Character;
        }

        private void SetupInputs()
        {
            // Handlers are subscribed once at Awake and stay attached until OnDestroy; whether they
            // fire is governed only by enabling or disabling the action map.
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.Gamepad_DiagnosisNavigation;
        
            input.MoveLeft.performed += MoveLeft;
            input.MoveRight.performed += MoveRight;
            input.Accept.performed += Accept;
        }

        /// <summary>
        /// Removes the same three method groups that SetupInputs added. Keep both lists in step, or
        /// a destroyed component stays subscribed to actions owned by the global input module.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.Gamepad_DiagnosisNavigation;

            input.MoveLeft.performed -= MoveLeft;
            input.MoveRight.performed -= MoveRight;
            input.Accept.performed -= Accept;
        }
        
        protected override void OnActivated()
        {
            var inputActions = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions;
            inputActions.Gamepad_CommonInput.Enable();
            inputActions.Gamepad_DiagnosisNavigation.Enable();
        }
        
        /// <summary>
        /// This also disables Gamepad_CommonInput, so any other group that needs the common map has
        /// to enable it again itself.
        /// </summary>
        protected override void OnDeactivated()
        {
            var inputActions = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions;
            inputActions.Gamepad_CommonInput.Disable();
            inputActions.Gamepad_DiagnosisNavigation.Disable();
        }
        
        /// <summary>
        /// The callback context is ignored, and each performed event produces exactly one
        /// MoveSelection call.
        /// </summary>
        private void MoveLeft(InputAction.CallbackContext argContext)
        {
            selectionGroup.MoveSelection(SelectionDirection.West);
        }
        
        private void MoveRight(InputAction.CallbackContext argContext)
        {
            selectionGroup.MoveSelection(SelectionDirection.East);
        }
        
        private void Accept(InputAction.CallbackContext argContext)
        {
            selectionGroup.ActivateCurrent();
        }
    }
}
