/*
 * Callback for a click reported through the raycast input system.
 */
namespace TrustYourDoctor.Core.InputSystem
{
    public interface IDartsRaycastClickListener
    {
        void MouseClick();
    }
}
