/*
 * Two-value enum in which White is the zero default.
 */
namespace TrustYourDoctor.Core.PatientAcceptance {
    public enum Race {
        White, Black
    }
}
