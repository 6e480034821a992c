/*
 * Indicator that turns a scene GameObject on when activated and off when deactivated.
 */
using UnityEngine;

public class WorldIndicator : IndicatorBase
{
	[SerializeField]
	private GameObject indicatorObject;
	
	protected override void OnIndicatorActivated()
	{
		indicatorObject.SetActive(true);
	}

	protected override void OnIndicatorDeactivated()
	{
		indicatorObject.SetActive(false);
	}
}
