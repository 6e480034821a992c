/*
 * Publishes sanity increases as a float value, and anomaly level progress with its
 * AnomalyEventContext, to any subscribers.
 */
using System;

using TrustYourDoctor.Core.SanitySystem;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class SanityEventBus
	{
		public event Action<float> OnSanityIncreased;
		public event Action<AnomalyEventContext> OnAnomalyLevelProgress;


		public void InvokeSanityIncreased(float sanityValue) => OnSanityIncreased?.Invoke(sanityValue);
		public void InvokeAnomalyLevelProgress(AnomalyEventContext context) => OnAnomalyLevelProgress?.Invoke(context);
	}
}
