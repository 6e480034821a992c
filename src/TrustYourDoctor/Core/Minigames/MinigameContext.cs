/*
 * Data given to a minigame manager's OnDataSet: the VisitorProcess and, for diagnosis minigames,
 * also the DiagnosisMinigameTool in use.
 */
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.DiagnosisTools;

namespace TrustYourDoctor.Core.Minigames
{
    public class MinigameContext
    {
        public readonly VisitorProcess Visitor;

        public MinigameContext(VisitorProcess visitor)
        {
            Visitor = visitor;
        }
    }

    public class DiagnosisMinigameContext : MinigameContext
    {
        public readonly DiagnosisMinigameTool DiagnosisTool;

        public DiagnosisMinigameContext(VisitorProcess visitor, DiagnosisMinigameTool diagnosisTool) : base(visitor)
        {
            DiagnosisTool = diagnosisTool;
        }
    }
}
