/*
 * Input profile for the stethoscope minigame. On Initiate it points the input raycaster at the
 * loaded minigame's camera and activates it, with mouse state taken from
 * InputUtility.ForceStayInDrag. On Suspend it clears that camera.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Minigames;

namespace TrustYourDoctor.Runtime.Minigames.Stethoscope
{
    public class StethoscopeInputProfile : MinigameDefaultInput
    {
        public override void Initiate()
        {
            base.Initiate();

            var inputModule = GetInputModule();

            // Reads LoadedMinigame without a check, so a minigame must already be loaded when the
            // profile is initiated.
            var camera = GameModulesHandler.GameModules.GetModule<MinigameModule>().LoadedMinigame.MinigameCamera;
            inputModule.Raycaster.SetCamera(camera);
            inputModule.Raycaster.SetMouseStateProvider(InputUtility.ForceStayInDrag);
            inputModule.Raycaster.SetMouseInputProvider(null);
            inputModule.Raycaster.SetActive(true);
        }

        public override void Suspend()
        {
            base.Suspend();
            GetInputModule().Raycaster.SetCamera(null);
        }
    }
}
