/// <summary>
/// Supplies a format argument per integer index, along with a maximum formatting index.
/// </summary>
public interface IStringFormatting
{
    public object GetFormat(int argFormatIndex);
    public int MaxFormattingIndex { get; }
}
