/*
 * None aliases Allowed, so an unset value of 0 means visits are allowed.
 */
namespace TrustYourDoctor.Core.NewFishmanSystem {
    public enum FishmanVisit {
        Allowed, 
        Forced, 
        Disallowed,
        None = Allowed
    }
}
