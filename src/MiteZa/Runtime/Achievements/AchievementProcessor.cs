/*
 * Base type for processors the achievements module starts and ends.
 */
namespace MiteZa.Runtime.Achievements
{
    public abstract class AchievementProcessor
    {
        public abstract void StartProcessor();
        public abstract void EndProcessor();
    }
}
