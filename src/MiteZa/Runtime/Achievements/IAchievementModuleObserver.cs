/*
 * Notified when a stat value changes or an achievement unlocks, each identified by API name.
 */
namespace MiteZa.Runtime.Achievements
{
    public interface IAchievementModuleObserver
    {
        void OnStatChanged(string argApiName, float argValue);
        void OnAchievementUnlocked(string argApiName);
    }
}
