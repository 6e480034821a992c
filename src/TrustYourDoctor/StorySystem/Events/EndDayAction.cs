/*
 * Story action that ends the current day-flow state early, but only when that state implements
 * IForceEndableState. Any other state keeps running.
 */
using TrustYourDoctor.Core.DayTime;
using MiteZa.GameModules;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class EndDayAction : ProgrammableEventAction
    {
        public override void ProcessAction()
        {
            if (GameModulesHandler.GameModules.GetModule<DayFlowGameModule>().DayStateMachine.CurrentState is IForceEndableState currentState)
                currentState.ForceEnd();
        }
    }
}
