using MiteZa.GameModules;

namespace TrustYourDoctor.Core.Reputation
{
    /// <summary>
    /// True if reputation is at least the set value
    /// </summary>
    public class ReputationMore : ReputationCondition
    {
        public override bool Evaluate()
        {
            // Inclusive, so reputation equal to the target passes.
            return GameModulesHandler.GameModules.GetModule<ReputationModule>().Reputation >= target;
        }
    }
}
