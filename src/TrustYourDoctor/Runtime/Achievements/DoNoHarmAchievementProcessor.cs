/*
 * Unlocks achievements for the do-no-harm mode from game events. StartProcessor subscribes to
 * visitor deaths and arrivals on the event bus and to score changes on the mode module. Each
 * arriving patient's treatment model reports medicine use into one shared flag, which marks
 * whether the latest medicine was a parity or color medicine. On a death, that flag, the mode's
 * patient total and the current inside visit decide which achievements unlock. StartProcessor uses
 * GetModule results directly, so both game modules must exist when it runs.
 */
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.Modes;
using MiteZa.GameModules;
using MiteZa.Runtime.Achievements;

namespace TrustYourDoctor.Runtime.Achievements
{
    public class DoNoHarmAchievementProcessor : AchievementProcessor
    {
        /// <summary>
        /// Shared by every patient's treatment model, so it holds the kind of the most recent
        /// medicine used by anyone. It stays false until some medicine is used.
        /// </summary>
        private bool lastMedicineIsSplash;
        public override void StartProcessor()
        {
            DoNoHarmModule module = GameModulesHandler.GameModules.GetModule<DoNoHarmModule>();
            EventGameModule dayEvent = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            dayEvent.VisitorEventBus.OnVisitorDead += OnVisitorDead;
            dayEvent.VisitorEventBus.VisitorArrived += OnVisitorArrived;
            module.OnScoreChanged += OnScoreChanged;
        }

        private void OnScoreChanged(float argScore)
        {
            // The check uses the module's patient total, not the score argument, and repeats on
            // every later score change once the total reaches 50.
            if(GameModulesHandler.GameModules.GetModule<DoNoHarmModule>().TotalPatients >= 50)
            {
                GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().UnlockAchievement("DNH_heal_50");
            }
        }

        private void OnVisitorArrived(IVisitor argVisitor)
        {
            // Visitors that are not patients have no treatment model, so they are ignored.
            if(argVisitor is not PatientModel patient)
            {
                return;
            }
            patient.TreatmentModel.OnMedicineUsed += OnMedicineUsed;
        }

        private void OnMedicineUsed(MiteZa.TrustYourDoctor.Core.TreatmentGame.Medicine argMedicine)
        {
            // Overwritten on every use, so only the last medicine before a death counts: a color
            // medicine followed by any other kind leaves false.
            lastMedicineIsSplash = argMedicine is MiteZa.TrustYourDoctor.Core.TreatmentGame.ParityMedicine || argMedicine is MiteZa.TrustYourDoctor.Core.TreatmentGame.ColorMedicine;
        }

        private void OnVisitorDead()
        {
            AchievementsModule module = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
            // A total of zero or less at the time of death means no patient has been counted yet,
            // so this death is the first.
            if (GameModulesHandler.GameModules.GetModule<DoNoHarmModule>().TotalPatients <= 0)
            {
                module.UnlockAchievement("DNH_kill_first_patient");
            }
            if(lastMedicineIsSplash)
            {
                module.UnlockAchievement("DNH_kill_with_alternative");
            }
            // Unlocks only if a patient is currently inside, its override is the fragile patients
            // override, and triggeredAllergy is set. If any part fails, nothing unlocks.
            if(GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out PatientVisitProcess process) && process.Patient.TreatmentModel.treatmentOverride is MiteZa.TrustYourDoctor.Core.TreatmentGame.Overrides.FragilePatientsOverride fragilePatient && fragilePatient.triggeredAllergy)
            {
                module.UnlockAchievement("DNH_kill_with_allergy");
            }
        }

        public override void EndProcessor()
        {
        }
    }
}
