/*
 * Callback for a mouse press reported through the raycast input system.
 */
namespace TrustYourDoctor.Core.InputSystem
{
    public interface IDartsRaycastMouseDownListener
    {
        void MouseDown();
    }
}
