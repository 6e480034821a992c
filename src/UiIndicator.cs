/*
 * Indicator that shows its Image's GameObject when activated and hides it when deactivated.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiIndicator : IndicatorBase
{
	[SerializeField]
	protected Image imageComponent;
	
	protected override void OnIndicatorActivated()
	{
		imageComponent.gameObject.SetActive(true);
	}

	protected override void OnIndicatorDeactivated()
	{
		imageComponent.gameObject.SetActive(false);
	}
}
