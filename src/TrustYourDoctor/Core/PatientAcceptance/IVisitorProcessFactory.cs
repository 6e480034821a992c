/*
 * Builds a VisitorProcess of subtype T for a given PatientModel.
 */
namespace TrustYourDoctor.Core.PatientAcceptance {
    public interface IVisitorProcessFactory<T> where T : VisitorProcess {
        public T CreateProcess(PatientModel patient);
    }
}
