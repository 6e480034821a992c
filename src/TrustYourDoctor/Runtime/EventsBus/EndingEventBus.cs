/*
 * Announces the start of an ending, passing its EndingInfo to any subscribers.
 */
using System;
using TrustYourDoctor.Core.Ending;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class EndingEventBus
	{
		public event Action<EndingInfo> OnEndingStarted;
		
		public void InvokeEndingStarted(EndingInfo argEnding) => OnEndingStarted?.Invoke(argEnding);
	}
}
