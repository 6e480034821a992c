/*
 * Callback for the pointer exiting, reported through the raycast input system.
 */
namespace TrustYourDoctor.Core.InputSystem
{
    public interface IDartsRaycastMouseExitListener
    {
        void MouseExit();
    }
}
