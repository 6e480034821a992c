/*
 * Gamepad input group for camera focus points of the totems type; on activation it enables three
 * actions of the common gamepad map, and on deactivation it disables that map.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Core.InputSystem;

namespace TrustYourDoctor.Runtime.GamepadControls
{
    public class TotemFocusInputs : GamepadInputsGroup
    {
        protected override void Awake()
        {
            base.Awake();
            SetupInputs();
        }
        
        private void SetupInputs()
        { }

        /// <summary>
        /// Accepts only non-null points whose focus type is Totems; null is rejected before the
        /// field is read.
        /// </summary>
        protected override bool ComparePoint(CameraFocusPoint point) => point != null &&
                                                                        point.cameraFocusType == FixedCamera.FocusPointsType.Totems;

        protected override void OnActivated()
        {
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            inputModule.InputActions.Gamepad_CommonInput.Pause.Enable();
            inputModule.InputActions.Gamepad_CommonInput.LeftTrigger.Enable();
            inputModule.InputActions.Gamepad_CommonInput.Accept.Enable();
        }

        protected override void OnDeactivated()
        {
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            // Disables the whole map, including any action in it enabled elsewhere, not only the
            // three turned on in OnActivated.
            inputModule.InputActions.Gamepad_CommonInput.Disable();
        }
    }
}
