/*
 * A patient exposes only its TreatmentModel.
 */
using Cysharp.Threading.Tasks;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;

namespace TrustYourDoctor.Core.PatientAcceptance {
    public interface IPatient {
        public TreatmentModel TreatmentModel { get; }
    }
}
