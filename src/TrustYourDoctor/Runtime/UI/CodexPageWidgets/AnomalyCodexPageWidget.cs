/*
 * Shows or hides the anomaly on every serialized codex image together, then calls OnUpdate so the
 * page refreshes after the images change.
 */
using MiteZa.Core;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UI.CodexPageWidgets
{
	public class AnomalyCodexPageWidget : CodexPageWidget, IAnomalyPage
	{
		[SerializeField] private CodexAnomalyImage[] anomalyImages;

		public void BeginAnomaly()
		{
			foreach (CodexAnomalyImage image in anomalyImages)
			{
				image.ShowAnomaly();
			}

			OnUpdate();
		}

		public void EndAnomaly()
		{
			foreach (CodexAnomalyImage image in anomalyImages)
			{
				image.HideAnomaly();
			}

			OnUpdate();
		}
	}
}
