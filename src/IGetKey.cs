/// <summary>
/// Exposes a read-only key whose type T the implementer chooses.
/// </summary>
public interface IGetKey<T>
{
    T Key { get; }
}
