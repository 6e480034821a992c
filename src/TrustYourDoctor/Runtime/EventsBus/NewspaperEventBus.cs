/*
 * Signals subscribers to reset the newspaper; carries no data.
 */
using System;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class NewspaperEventBus
	{
		public event Action OnResetNewspaper;

		public void InvokeResetNewspaper() => OnResetNewspaper?.Invoke();
	}
}
