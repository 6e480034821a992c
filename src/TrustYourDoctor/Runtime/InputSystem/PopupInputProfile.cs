/*
 * Enables the popup Close action when the profile is initiated and disables it when suspended, in
 * each case after the base profile handling.
 */
using TrustYourDoctor.Core.InputSystem;

namespace TrustYourDoctor.Runtime.InputSystem
{
    public class PopupInputProfile : InputProfile
    {
        public override bool KeepCached => false;

        public override void Initiate()
        {
            base.Initiate();
            GetInputModule().InputActions.PopupInput.Close.Enable();
        }

        public override void Suspend()
        {
            base.Suspend();
            GetInputModule().InputActions.PopupInput.Close.Disable();
        }
    }
}
