/*
 * Story action that force-ends the programmable visitor process currently inside. Without one,
 * nothing happens.
 */
using TrustYourDoctor.Core.PatientAcceptance;
using MiteZa.GameModules;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class ForceEndProcess : ProgrammableEventAction
    {
        public override void ProcessAction()
        {
            if (GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out ProgrammableVisitorProcess pvp))
                pvp.ForceEnd();
        }
    }
}
