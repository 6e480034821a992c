/*
 * Turns a source string into a parsed output string.
 */
namespace MiteZa.Core.Localization.Parsers
{
    public interface IStringParser
    {
        public string Parse(string argSource);
    }
}
