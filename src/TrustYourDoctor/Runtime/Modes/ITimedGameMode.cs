namespace TrustYourDoctor.Runtime.Modes
{
    /// <summary>
    /// Marks a game mode whose day runs on the clock; treatment reminders are given only in such
    /// modes.
    /// </summary>
    public interface ITimedGameMode
    {
    }
}
