/*
 * Ranks how much a death matters, with None as the zero default.
 */
namespace TrustYourDoctor.Core.PatientAcceptance {
    public enum DeathImportance {
        None, Default, Gravedigger
    }
}
