/*
 * Shows a save-error marker that reveals a tooltip on hover. SetErrors stores the list and
 * activates the marker only when at least one error is critical. After one second of hovering, the
 * pooled tooltip shows one localized text per error, critical or not, and leaving hides it.
 */
using System.Collections.Generic;
using System.Linq;

using com.MiteZa.Misc;

using MiteZa.Core.Localization;
using static MiteZa.SaveSystem.SaveNode;

using UnityEngine;
using UnityEngine.EventSystems;

namespace TrustYourDoctor.Runtime.UI
{
	public class ErrorIndicator : MonoBehaviour , IPointerEnterHandler, IPointerExitHandler
	{
		private const float TimeToShowTooltip = 1f;
		[SerializeField] private Pool<LocalizedText> tooltip;

		private bool _mouseInside;
		private float _timer;
		private List<SaveError> _saveErrors;
		
		private bool _tooltipActive;

		/// <summary>
		/// Call this before the pointer can enter, since ShowTooltip reads the stored list; with
		/// two errors, one critical, the marker shows and the tooltip lists both.
		/// </summary>
		public void SetErrors(List<SaveError> argErrors)
		{
			_saveErrors = argErrors;
			gameObject.SetActive(_saveErrors.Count(x => x.isCritical) > 0);
		}
		
		public void OnPointerEnter(PointerEventData eventData)
		{
			_timer = TimeToShowTooltip;
			_mouseInside = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			_mouseInside = false;

			if (_tooltipActive)
			{
				HideTooltip();
			}
		}

		private void HideTooltip()
		{
			tooltip.ReleaseAll();
			
			tooltip.Container.gameObject.SetActive(false);

			_tooltipActive = false;
		}

		private void ShowTooltip()
		{
			_tooltipActive = true;
			
			tooltip.Container.gameObject.SetActive(true);
			
			foreach (var error in _saveErrors)
			{
				var newText = tooltip.GetNext();
				newText.SetKey(error.errorKey);
			}
		}

		private void Update()
		{
			if (!_mouseInside) return;

			// Unscaled time keeps the countdown running while game time is paused or slowed.
			_timer -= Time.unscaledDeltaTime;

			if(_timer <= 0 && !_tooltipActive)
			{
				ShowTooltip();
			}
		}
	}
}
