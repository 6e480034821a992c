/*
 * Marks a minigame's lifecycle with three events. Loading and the moment before unloading each
 * pass the MinigameManager; the end event passes nothing. Each raise does nothing without
 * subscribers.
 */
using System;
using TrustYourDoctor.Core.Minigames;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class MinigameEventsBus
	{
		public event Action<MinigameManager> OnMinigameLoaded;
		public event Action<MinigameManager> OnBeforeMinigameUnloaded;
		public event Action OnMinigameEnd;

		public void Invoke_OnMinigameLoaded(MinigameManager minigameManager) => OnMinigameLoaded?.Invoke(minigameManager);
		public void Invoke_OnBeforeMinigameUnloaded(MinigameManager minigameManager) => OnBeforeMinigameUnloaded?.Invoke(minigameManager);
		public void Invoke_OnMinigameEnd() => OnMinigameEnd?.Invoke();
	}
}
