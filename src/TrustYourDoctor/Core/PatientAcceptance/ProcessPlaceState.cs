/*
 * Place states Inside, Outside or Left, with Inside as the zero default.
 */
namespace TrustYourDoctor.Core.PatientAcceptance {
    public enum ProcessPlaceState {
        Inside, Outside, Left
    }
}
