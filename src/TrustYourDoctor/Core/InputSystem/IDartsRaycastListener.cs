namespace TrustYourDoctor.Core.InputSystem
{
    /// <summary>
    /// Marks an object that listens to raycast mouse events.
    /// </summary>
    public interface IDartsRaycastListener
    {
    }
}
