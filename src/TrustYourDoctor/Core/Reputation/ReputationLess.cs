/*
 * Condition that is true when current reputation is at most target, equality included.
 */
using MiteZa.GameModules;

namespace TrustYourDoctor.Core.Reputation
{
    public class ReputationLess : ReputationCondition
    {
        public override bool Evaluate()
        {
            return GameModulesHandler.GameModules.GetModule<ReputationModule>().Reputation <= target;
        }
    }
}
