/*
 * Callback for pointer movement reported through the raycast input system.
 */
namespace TrustYourDoctor.Core.InputSystem
{
    public interface IDartsRaycastMouseMoveListener
    {
        void MouseMove();
    }
}
