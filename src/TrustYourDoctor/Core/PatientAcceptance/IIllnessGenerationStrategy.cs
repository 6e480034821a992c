/*
 * Strategy interface whose Generate call yields an Illness.
 */
using MiteZa.TrustYourDoctor.Core.TreatmentGame;

namespace TrustYourDoctor.Core.PatientAcceptance {
    public interface IIllnessGenerationStrategy {
        public Illness Generate();
    }
}
