/*
 * Two serializable story-event actions for achievements: one unlocks the achievement named in the
 * inspector, the other copies a configured flag into the achievements module's isBlocked field.
 */
using MiteZa.GameModules;
using MiteZa.Runtime.Achievements;
using TrustYourDoctor.StorySystem.Events;
using System;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Achievements
{
    [Serializable]
    public class UnlockAchievementAction : ProgrammableEventAction
    {
        [SerializeField]
        private string achievementName;
        public override void ProcessAction()
        {
            // GetModule is used without a check, so the global achievements module must exist when
            // the action runs.
            GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().UnlockAchievement(achievementName);
        }
    }

    [Serializable]
    public class SetAchievementBlock : ProgrammableEventAction
    {
        [SerializeField]
        public bool isBlocked;

        public override void ProcessAction()
        {
            // If the module is absent, the action does nothing.
            if(GameModulesHandler.GlobalModules.TryGetModule(out AchievementsModule achievementsModule))
            {
                achievementsModule.isBlocked = isBlocked;
            }
        }
    }
}
