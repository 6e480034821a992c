/*
 * Callback for a mouse drag reported through the raycast input system.
 */
namespace TrustYourDoctor.Core.InputSystem
{
    public interface IDartsRaycastMouseDragListener
    {
        void MouseDrag();
    }
}
