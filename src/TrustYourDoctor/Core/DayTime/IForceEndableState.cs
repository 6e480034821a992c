/*
 * Implemented by day states that can be ended on demand.
 */
namespace TrustYourDoctor.Core.DayTime
{
    public interface IForceEndableState
    {
        void ForceEnd();
    }
}
