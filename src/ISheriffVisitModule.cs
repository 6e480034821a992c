/// <summary>
/// Exposes a read-only integer sheriff visit index for a game module.
/// </summary>
public interface ISheriffVisitModule
{
    int SheriffVisitIndex { get; }
}
