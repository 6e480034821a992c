/*
 * Relays lamp and lighting events: a lamp given as a gift, lights switched on or off, the light
 * running out, and light time added as a float change.
 */
using System;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class LightingEventBus
	{
		public event Action OnGiveLampGift;
		public event Action<bool> OnLightSwitch;
		public event Action OnLightFinished;
		public event Action<float> OnAddedLightTime;

		public void InvokeLampGiveGift() => OnGiveLampGift?.Invoke();
		public void InvokeSwitchLight(bool isOn) => OnLightSwitch?.Invoke(isOn);
		public void InvokeOnLightFinished() => OnLightFinished?.Invoke();
		public void InvokeOnLightTimeAdded(float argTimeChange) => OnAddedLightTime?.Invoke(argTimeChange);
	}
}
