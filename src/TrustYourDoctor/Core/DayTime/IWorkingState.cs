/*
 * Working day state that adds and removes process lock objects and reports a locked flag.
 */
namespace TrustYourDoctor.Core.DayTime
{
    public interface IWorkingState
    {
        bool AddProcessLock(object lockObj);
        bool RemoveProcessLock(object lockObj);
        bool IsProcessingLocked { get; }
    }
}
