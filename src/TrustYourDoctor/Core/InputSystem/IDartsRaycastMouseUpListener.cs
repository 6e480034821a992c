/*
 * Callback for a mouse release reported through the raycast input system.
 */
namespace TrustYourDoctor.Core.InputSystem
{
    public interface IDartsRaycastMouseUpListener
    {
        void MouseUp();
    }
}
