/*
 * Callback for the pointer entering, reported through the raycast input system.
 */
namespace TrustYourDoctor.Core.InputSystem
{
    public interface IDartsRaycastMouseEnterListener
    {
        void MouseEnter();
    }
}
