/*
 * Binds a UI slider to a float ReactiveField. Init shows the stored value without firing
 * onValueChanged, and each slider move writes the new value back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.UI.Settings
{
	public class SliderSettingsField : SettingsField<float>
	{
		[SerializeField]
		private Slider slider;

		private void Start()
		{
			slider.onValueChanged.AddListener(OnSliderValueChanged);
		}

		private void OnDestroy()
		{
			slider.onValueChanged.RemoveListener(OnSliderValueChanged);
		}

		protected override void OnInitialized()
		{
			slider.SetValueWithoutNotify(_fieldReference.Value);
		}

		private void OnSliderValueChanged(float argValue)
		{
			_fieldReference.Value = argValue;
		}
	}
}
