/*
 * Binds a UI toggle to a bool ReactiveField. Init sets the stored state without firing
 * onValueChanged, and each user toggle writes the new state back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.UI.Settings
{
	public class ToggleSettingsField : SettingsField<bool>
	{
		[SerializeField]
		private Toggle toggle;

		private void Start()
		{
			toggle.onValueChanged.AddListener(OnToggleValueChanged);
		}

		private void OnDestroy()
		{
			toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
		}

		protected override void OnInitialized()
		{
			toggle.SetIsOnWithoutNotify(_fieldReference.Value);
		}

		private void OnToggleValueChanged(bool argIsOn)
		{
			_fieldReference.Value = argIsOn;
		}
	}
}
