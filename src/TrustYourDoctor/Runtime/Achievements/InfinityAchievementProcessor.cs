/*
 * Unlocks two infinity-mode achievements. StartProcessor subscribes a handler only for
 * achievements that are still locked. Each handler removes itself once its condition is met.
 * EndProcessor removes both handlers if the module still exists, which is harmless for a handler
 * that was never added or was already removed.
 */
using TrustYourDoctor.Runtime.Modes;
using MiteZa.GameModules;
using MiteZa.Runtime.Achievements;
using Debug = UnityEngine.Debug;

namespace TrustYourDoctor.Runtime.Achievements
{
    public class InfinityAchievementProcessor : AchievementProcessor
    {
        public override void StartProcessor()
        {
            InfinityModule infinityModule = GameModulesHandler.GameModules.GetModule<InfinityModule>();
            AchievementsModule module = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();

            // Skipping the subscription for an unlocked achievement avoids a check on every point
            // change.
            if(!module.GetAchievement("Inf_get_100hp").unlocked)
            {
                infinityModule.OnPointChange += Get100Hp_HandleOnHpChange;
            }

            if(!module.GetAchievement("Inf_treat_50_and_get_100xp").unlocked)
            {
                infinityModule.OnScoreChanged += Treat50_HandleOnScoreChanged;
            }
        }

        private void Treat50_HandleOnScoreChanged(float argScore)
        {
            int healedPatients = GameModulesHandler.GameModules.GetModule<InfinityModule>().TotalPatients;
            Debug.Log($"infinity score: {argScore}, healed patients {healedPatients}");
            // Both conditions must hold in the same score change: a score of 120 with 49 healed
            // patients does not unlock, but the next change with 50 healed does.
            if (argScore >= 100 && healedPatients >= 50)
            {
                GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().UnlockAchievement("Inf_treat_50_and_get_100xp");
                // TryGetModule makes the unsubscribe a no-op when the module is gone.
                if (GameModulesHandler.GameModules.TryGetModule(out InfinityModule infinityModule))
                {
                    infinityModule.OnScoreChanged -= Treat50_HandleOnScoreChanged;
                }
            }
        }

        private void Get100Hp_HandleOnHpChange(float argPoints, float argPointsDelta)
        {
            // The delta is ignored; only the new total matters, so a jump from 80 to 105 unlocks
            // just as a step from 99 to 100 does.
            if (argPoints >= 100)
            {
                GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().UnlockAchievement("Inf_get_100hp");
                if(GameModulesHandler.GameModules.TryGetModule(out InfinityModule infinityModule))
                {
                    infinityModule.OnPointChange -= Get100Hp_HandleOnHpChange;
                }
            }
        }

        public override void EndProcessor()
        {
            if (GameModulesHandler.GameModules.TryGetModule(out InfinityModule module))
            {
                module.OnPointChange -= Get100Hp_HandleOnHpChange;
                module.OnScoreChanged -= Treat50_HandleOnScoreChanged;
            }
        }
    }
}
