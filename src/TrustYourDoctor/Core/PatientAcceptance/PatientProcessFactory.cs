/*
 * Creates a patient visit process for each patient and passes on the one difficulty fixed when the
 * factory was built.
 */
namespace TrustYourDoctor.Core.PatientAcceptance
{
    public class PatientProcessFactory : IVisitorProcessFactory<PatientVisitProcess>
    {
        private Difficulty _difficulty;
        
        public PatientProcessFactory(Difficulty argDifficulty)
        {
            _difficulty = argDifficulty;
        }

        public PatientVisitProcess CreateProcess(PatientModel patient) => new PatientVisitProcess(patient, _difficulty);
    }
}
