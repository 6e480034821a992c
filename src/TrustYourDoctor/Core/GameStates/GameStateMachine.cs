/*
 * State machine specialised to GameState, adding nothing to the base StateMachine.
 */
using MiteZa.SimpleStateSystem;

namespace TrustYourDoctor.Core.GameStates
{
    public class GameStateMachine : StateMachine<GameState>
    {
        
    }
}
