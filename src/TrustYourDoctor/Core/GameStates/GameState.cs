/*
 * Base game state whose Enter, Exit and Tick do nothing, so subclasses override only the hooks
 * they need.
 */
using MiteZa.SimpleStateSystem;

namespace TrustYourDoctor.Core.GameStates
{
    public class GameState : IState
    {
        public virtual void Enter()
        {
        }

        public virtual void Exit()
        {
        }

        public virtual void Tick()
        {
        }
    }
}
