/*
 * Handles gamepad input while the camera rests on one serialized table focus point. One action
 * focuses the next observer, another returns to the default observer, and Sign raises the
 * signature shortcut on the inputs event bus. The two focus actions share a one-second cooldown
 * kept in lastPaperFlipTime, so a press of either one within that second is dropped. Handlers live
 * from Awake to OnDestroy and fire only while OnActivated has enabled the table map.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class TableFocusInputs : GamepadInputsGroup
    {
        [SerializeField]
        private CameraFocusPoint point;
        
        /// <summary>
        /// Starts at -99 so that the first flip at any Time.time of 0 or more passes the cooldown.
        /// </summary>
        private float lastPaperFlipTime = -99f;
        
        protected override void Awake()
        {
            base.Awake();
            SetupInputs();
        }

        /// <summary>
        /// Reference comparison with the serialized point; this.point separates the field from the
        /// parameter of the same name.
        /// </summary>
        protected override bool ComparePoint(CameraFocusPoint point)
        {
            return this.point == point;
        }
        
        private void SetupInputs()
        {
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.Gamepad_TableNavigation;
        
            input.FocusLeftItem.performed += FocusLeftItem;
            input.FocusMedcard.performed += FocusMedcard;
            input.Sign.performed += Sign;
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.Gamepad_TableNavigation;
        
            input.FocusLeftItem.performed -= FocusLeftItem;
            input.FocusMedcard.performed -= FocusMedcard;
            input.Sign.performed -= Sign;
        }
        
        protected override void OnActivated()
        {
            var inputActions = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions;
            inputActions.Gamepad_CommonInput.Enable();
            inputActions.Gamepad_TableNavigation.Enable();
        }
        
        protected override void OnDeactivated()
        {
            var inputActions = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions;
            inputActions.Gamepad_CommonInput.Disable();
            inputActions.Gamepad_TableNavigation.Disable();
        }
        
        /// <summary>
        /// Example: a flip at 5.0 s sets lastPaperFlipTime to 5.0. A press at 5.6 s fails (5.6 &lt;
        /// 6.0) and leaves the timestamp unchanged, while a press at 6.0 s passes. Time.time is
        /// scaled time, so while Time.timeScale is 0 the cooldown never expires.
        /// </summary>
        private bool CheckPaperFlipTime()
        {
            float time = Time.time;
            if (time >= lastPaperFlipTime + 1f)
            {
                lastPaperFlipTime = time;
                return true;
            }

            return false;
        }
        
        private void FocusLeftItem(InputAction.CallbackContext argContext)
        {
            if (CheckPaperFlipTime())
            {
                GameModulesHandler.GameModules.GetModule<CameraModule>().FocusNextObserver(point);
            }
        }
        
        private void FocusMedcard(InputAction.CallbackContext argContext)
        {
            if (CheckPaperFlipTime())
            {
                GameModulesHandler.GameModules.GetModule<CameraModule>().FocusDefaultObserver(point);
            }
        }
        
        /// <summary>
        /// Sign has no cooldown.
        /// </summary>
        private void Sign(InputAction.CallbackContext argContext)
        {
            GameModulesHandler.GameModules.GetModule<EventGameModule>().InputsEventBus.InvokeSignatureShortcutClicked();
        }
    }
}
