/*
 * Turns treatment and fishman events into stats and achievements. StartProcessor subscribes to
 * visitor process ends and fishman heals; EndProcessor unsubscribes only while the event module is
 * still available. A finished process that belongs to a patient is classed as killed when dead,
 * healed when its treatment score is at least 3, and neither otherwise; each path raises a stat
 * and may unlock a multidose-syringe achievement. A healed fishman unlocks an achievement named
 * after its stored transform level and raises a healed count.
 */
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.EventsBus;

namespace MiteZa.Runtime.Achievements
{
	public class TreatmentAchievementProcessors : AchievementProcessor
	{
		public override void StartProcessor()
		{
			var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
			eventModule.ProcessGenerationEventBus.OnProcessEnd += OnProcessEnded;
			eventModule.FishmanEventBus.OnFishmanHealed += OnFishmanHealed;
		}


		public override void EndProcessor()
		{
			if (!GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventModule))
			{
				return;
			}

			eventModule.ProcessGenerationEventBus.OnProcessEnd -= OnProcessEnded;
			eventModule.FishmanEventBus.OnFishmanHealed -= OnFishmanHealed;
		}


		private void OnProcessEnded(global::TrustYourDoctor.Core.PatientAcceptance.VisitorProcess argProcess)
		{
			if (TreatmentUtils.IsPatient(argProcess, out var patient))
			{
				OnPatientProcessEnd(patient);
			}
		}


		private void OnFishmanHealed(global::TrustYourDoctor.Character.CharacterInfoObject argCharacter)
		{
			var achievementModule = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
			// While the achievements module is blocked, both the unlock and the stat change are
			// skipped.
			if (achievementModule.isBlocked)
			{
				return;
			}

			var fishmanSaveModule = SaveSystem.SaveUtils.SaveData.GetModule<global::TrustYourDoctor.Core.NewFishmanSystem.FishmanSaveModule>();
			// Without a stored treated-fishman record for this character id, nothing is recorded.
			if (!fishmanSaveModule.GetTreatedFishman(argCharacter.Id, out var fishmanData))
			{
				return;
			}

			var levelName = fishmanData.transformLevelWhenHealed;
			// The stored level is interpolated into the key, so level L gives
			// heal_transform_L_fishman.
			achievementModule.UnlockAchievement($"heal_transform_{levelName}_fishman");
			achievementModule.ChangeStat("fishman_healed", 1f);
		}


		private void OnPatientProcessEnd(global::TrustYourDoctor.Core.PatientAcceptance.PatientModel argPatient)
		{
			// Death takes precedence, so a dead patient is never also counted as healed, whatever
			// the score.
			if (argPatient.TreatmentModel.IsDead)
			{
				KillPatient(argPatient);
			}
			else if (argPatient.TreatmentModel.TreatmentScore >= 3f)
			{
				HealPatient(argPatient);
			}

			// Runs after either path: character id 0 with no used treatment slots unlocks
			// give_no_medicine_to_nyarla, dead or alive.
			if (argPatient.CharacterInfo.Id == 0 && argPatient.TreatmentModel.treatmentStoryModel.UsedSlots == 0)
			{
				GameModulesHandler.GlobalModules.GetModule<AchievementsModule>().UnlockAchievement("give_no_medicine_to_nyarla");
			}
		}


		private void KillPatient(global::TrustYourDoctor.Core.PatientAcceptance.PatientModel argPatient)
		{
			var achievementModule = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
			achievementModule.ChangeStat("killed_patients", 1f);

			// Picks the first non-null slot that is not marked as used by the patient.
			var medicineUsedOnThisPatient = argPatient.TreatmentModel.treatmentStoryModel.FirstOrDefaultSlot(x => x != null && !x.isUsedByPatient);
			// Example: mixed medicine scoring -3 unlocks; -2.5 does not.
			if (medicineUsedOnThisPatient != null && medicineUsedOnThisPatient.medicine is MixedMedicine && medicineUsedOnThisPatient.score <= -3f)
			{
				achievementModule.UnlockAchievement("kill_with_multidose_syringe");
			}

			var creaturesModule = GameModulesHandler.GameModules.GetModule<CreaturesModule>();
			// Only whether a creature keyed "Killer" exists matters; the creature itself is
			// discarded.
			var isLurkerInside = creaturesModule.TryGetCreature("Killer", out var _);
			if (isLurkerInside)
			{
				achievementModule.UnlockAchievement("kill_patient_when_lurker_inside");
			}
		}


		private void HealPatient(global::TrustYourDoctor.Core.PatientAcceptance.PatientModel argPatient)
		{
			var achievementModule = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
			achievementModule.ChangeStat("healed_patients", 1f);

			// Like the kill path, this predicate skips null slots.
			var medicineUsedOnThisPatient = argPatient.TreatmentModel.treatmentStoryModel.FirstOrDefaultSlot(x => x != null && !x.isUsedByPatient);
			// Mirrors the kill check: mixed medicine scoring 3 unlocks, 2.9 does not.
			if (medicineUsedOnThisPatient?.medicine is MixedMedicine && medicineUsedOnThisPatient.score >= 3f)
			{
				achievementModule.UnlockAchievement("heal_with_multidose_syringe");
			}
		}
	}
}
