/*
 * UI indicator that, while shown, also hides itself when the interactable event bus reports that
 * an injection is starting.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;

public class SyringeDoseIndicator : UiIndicator
{
	protected override void OnIndicatorActivated()
	{
		base.OnIndicatorActivated();
		
		// This handler is removed in OnIndicatorDeactivated, whether that runs from the codex
		// event or from the injection event.
		GameModulesHandler.GameModules.GetModule<EventGameModule>().InteractableEventBus.OnStartToInject += OnIndicatorDeactivated;
	}

	protected override void OnIndicatorDeactivated()
	{
		base.OnIndicatorDeactivated();
		
		GameModulesHandler.GameModules.GetModule<EventGameModule>().InteractableEventBus.OnStartToInject -= OnIndicatorDeactivated;
	}
}
