/*
 * Contract for swappable gameplay input handlers that a profile activates, deactivates and updates
 * every tick.
 */
namespace TrustYourDoctor.Runtime.InputSystem
{
    public abstract class InputSubprofile
    {
        public abstract void Activate();
        public abstract void Deactivate();
        public abstract void Update();
    }
}
