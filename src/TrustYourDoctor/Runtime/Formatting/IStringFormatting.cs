/*
 * Exposes indexed format arguments and a count bounding valid indexes.
 */
namespace TrustYourDoctor.Runtime.Formatting
{
    public interface IStringFormatting
    {
        int MaxFormattingIndex { get; }
        object GetFormat(int argFormatIndex);
    }
}
