/*
 * Unlocks the owl interaction achievement whenever the interactable bus reports a pet interaction.
 * Start and end subscribe and unsubscribe that one handler.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;

namespace MiteZa.Runtime.Achievements
{
	public class PetAchievementProcessors : AchievementProcessor
	{
		public override void StartProcessor()
		{
			var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
			eventModule.InteractableEventBus.OnPetInteracted += OnPetInteracted;
		}


		public override void EndProcessor()
		{
			var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
			eventModule.InteractableEventBus.OnPetInteracted -= OnPetInteracted;
		}


		private void OnPetInteracted()
		{
			var achievementModule = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
			// Unlock is requested on every interaction, with no blocked check made here.
			achievementModule.UnlockAchievement("interact_with_owl");
		}
	}
}
