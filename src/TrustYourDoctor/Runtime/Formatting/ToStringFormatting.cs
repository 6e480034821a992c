/*
 * Serves format arguments from a fixed array by position.
 */
namespace TrustYourDoctor.Runtime.Formatting
{
    public class ToStringFormatting : IStringFormatting
    {
        private readonly object[] formatting;
        
        public ToStringFormatting(params object[] formatting)
        {
            this.formatting = formatting;
        }
        
        /// <summary>
        /// Array length, one past the last valid index; GetFormat does no bounds check of its own.
        /// </summary>
        public int MaxFormattingIndex => formatting.Length;
        public object GetFormat(int argFormatIndex)
        {
            return formatting[argFormatIndex];
        }
    }
}
