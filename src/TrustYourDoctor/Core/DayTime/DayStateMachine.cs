/*
 * Moves the day from one phase to the next and announces each change on the day-flow event bus.
 */
using MiteZa.GameModules;
using MiteZa.SimpleStateSystem;
using TrustYourDoctor.Runtime.EventsBus;

namespace TrustYourDoctor.Core.DayTime
{
    public class DayStateMachine : StateMachine<DayState>
    {
        public void NextState()
        {
            // Needs a current state; it takes whatever nextState returns, which for the states
            // here is a fresh instance or, for the endless game over, null.
            SetState(CurrentState.nextState);
        }

        protected override void OnStateChanged()
        {
            // The bus is told before the base handler runs; if the event module is absent, the
            // change goes unannounced.
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventModule))
            {
                eventModule.DayFlowEventsBus.InvokeChangeDayState(CurrentState);
            }

            base.OnStateChanged();
        }
    }
}
