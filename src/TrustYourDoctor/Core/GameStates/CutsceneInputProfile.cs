/*
 * Input profile for cutscenes. Initiate resets IsSkip, subscribes to the Skip action's performed
 * and canceled events, enables the cutscene action map, and cancels and disables the raycaster so
 * world clicks stop. Suspend disables the map and unsubscribes, so IsSkip reports whether skip is
 * currently held.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;

namespace TrustYourDoctor.Core.GameStates
{
    public class CutsceneInputProfile : InputProfile
    {
        public override bool KeepCached => false;
        public bool IsSkip { get; private set; }

        public override void Initiate()
        {
            base.Initiate();

            InputModule module = GetInputModule();
            // Reset before subscribing so a held state from an earlier activation does not carry
            // over.
            IsSkip = false;

            module.InputActions.CutsceneInput.Skip.performed += OnSkipPress;
            module.InputActions.CutsceneInput.Skip.canceled += OnSkipRelease;
            module.InputActions.CutsceneInput.Enable();

            module.Raycaster.CancelAndDisable();
        }

        public override void Suspend()
        {
            base.Suspend();
            InputModule module = GetInputModule();
            module.InputActions.CutsceneInput.Disable();

            // Removes exactly the handlers added in Initiate, so repeated activations never stack
            // duplicate handlers.
            module.InputActions.CutsceneInput.Skip.performed -= OnSkipPress;
            module.InputActions.CutsceneInput.Skip.canceled -= OnSkipRelease;
        }

        private void OnSkipPress(UnityEngine.InputSystem.InputAction.CallbackContext argCallbackContext)
        {
            IsSkip = true;
        }

        private void OnSkipRelease(UnityEngine.InputSystem.InputAction.CallbackContext argCallbackContext)
        {
            IsSkip = false;
        }
    }
}
