/// <summary>
/// Contract for a page that can begin and end an anomaly.
/// </summary>
public interface IAnomalyPage
{
    void BeginAnomaly();
    void EndAnomaly();
}
