/*
 * Base for indicators switched by the codex book event bus. Start subscribes to
 * OnIndicatorChanged; each event carries the set of active keys, and the subclass hooks fire only
 * when this indicator's key enters or leaves that set. OnDestroy unsubscribes if the event module
 * still exists.
 */
using System.Linq;
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class IndicatorBase : MonoBehaviour
{
	[SerializeField]
	private string indicatorKey;

	protected bool indicatorActive = false;
	
	protected virtual void Start()
	{
		GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.OnIndicatorChanged += OnIndicatorChanged;
	}

	protected abstract void OnIndicatorActivated();

	protected abstract void OnIndicatorDeactivated();

	private void OnDestroy()
	{
		if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventGameModule))
		{
			eventGameModule.CodexBookEventBus.OnIndicatorChanged -= OnIndicatorChanged;
		}
	}

	private void OnIndicatorChanged(string[] argIndicators)
	{
		if (argIndicators.Contains(indicatorKey))
		{
			// A repeated event that still contains the key does not fire activation again.
			if (!indicatorActive)
			{
				indicatorActive = true;
				OnIndicatorActivated();
			}
		}
		else if (indicatorActive)
		{
			indicatorActive = false;
			OnIndicatorDeactivated();
		}
	}

	/// <summary>
	/// A new key takes effect at the next event; the current state is not re-checked here.
	/// </summary>
	public void SetIndicatorKey(string argKey)
	{
		indicatorKey = argKey;
	}
}
