using System;
using DG.Tweening;
using UnityEngine;

public class SelectionVisual : MonoBehaviour
{
	[SerializeField]
	private Transform visual;
	private bool active;
	private Action onEnd;

	public void SetVisualActive(bool active, Action onEnd = null)
	{
		// The callback is replaced even when the state is unchanged, so it runs when the running
		// tween ends, or at once when no tween is running.
		this.onEnd = onEnd;

		if (this.active == active)
		{
			if (!DOTween.IsTweening(visual))
			{
				HandleOnEnd();
			}
			return;
		}

		this.active = active;
		
		// Kills the opposite tween so scale-in and scale-out do not fight; its callback is lost.
		visual.DOKill();

		if (active)
		{
			visual.DOScale(Vector3.one, 0.2f).OnComplete(HandleOnEnd);
		}
		else
		{
			visual.DOScale(Vector3.zero, 0.1f).OnComplete(HandleOnEnd);
		}
	}

	private void HandleOnEnd() => onEnd?.Invoke();
}
