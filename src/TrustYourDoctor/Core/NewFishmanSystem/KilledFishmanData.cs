/*
 * Serializable record of the transform level a fishman had when killed.
 */
namespace TrustYourDoctor.Core.NewFishmanSystem {
    [System.Serializable]
    public struct KilledFishmanData {
        public int transformLevelWhenKilled;
    }
}
