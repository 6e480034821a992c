/*
 * Continue or Break result, with Continue as the zero default.
 */
namespace TrustYourDoctor.Core.PatientAcceptance {
    public enum ResultType {
        Continue, Break
    }
}
