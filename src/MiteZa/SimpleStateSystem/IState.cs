/*
 * State contract offering Enter, Exit and Tick methods.
 */
namespace MiteZa.SimpleStateSystem
{
    public interface IState
    {
        void Enter();
        void Exit();

        void Tick();
    }
}
