/*
 * An input profile that enables the UI action map while active and disables it while suspended. It
 * also maps Escape to the widget command's Undo, which closes the top widget. KeepCached returns
 * true.
 */
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Settings;
using UnityEngine.InputSystem;

namespace TrustYourDoctor.Runtime.UI
{
    public class UIInputProfile: InputProfile
    {
        public override bool KeepCached => true;

        public UIInputProfile()
        {
            // The Escape handler is attached once per instance in the constructor. It fires only
            // while Initiate has the map enabled.
            GetInputModule().InputActions.UI_Input.Escape.performed += OnEscape;
        }

        public override void Initiate()
        {
            base.Initiate();
            GetInputModule().InputActions.UI_Input.Enable();
        }

        public override void Suspend()
        {
            base.Suspend();
            GetInputModule().InputActions.UI_Input.Disable();
        }

        private void OnEscape(InputAction.CallbackContext argCallbackContext)
        {
            GameModulesHandler.GlobalModules.GetModule<UIModule>().widgetCommand.Undo();
        }
    }
}
