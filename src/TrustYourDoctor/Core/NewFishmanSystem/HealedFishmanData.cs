/*
 * Serializable record of the transform level a fishman had when healed.
 */
namespace TrustYourDoctor.Core.NewFishmanSystem {
    [System.Serializable]
    public struct HealedFishmanData {
        public int transformLevelWhenHealed;
    }
}
