/*
 * Anything whose text can be set from a string.
 */
namespace TrustYourDoctor.TextSystem {
    public interface ITextSetter {
        public void SetText(string text);
    }
}
