/*
 * Applies a skin identified by a string.
 */
namespace TrustYourDoctor.Runtime.Skin {
    public interface ISkinChange {
        public void SetSkin(string skin);
    }
}
