using MiteZa.SaveSystem;

namespace MiteZa.Runtime.Achievements.SaveSystemIntegrations
{
    /// <remarks>if you need generic save system integration for achievements just create your custom save module with generic stat data common
    /// for all achievement modules info. use your custom module for <see cref="SaveSystemAchievementsLoader{T}"/> or
    /// pull and extend code of these components and feel free to implement everything you want in your custom achievements save system integration.</remarks>
    public abstract class AchievementSaveModule : SaveModule
    {
        /// <summary>
        /// Stats and unlock flags keyed by apiName.
        /// </summary>
        public SerializableDictionary<string, float> stats = new SerializableDictionary<string, float>();
        public SerializableDictionary<string, bool> achievements = new SerializableDictionary<string, bool>();
    }
}
