/*
 * Tracks whether input is from a gamepad or from keyboard and mouse, and raises
 * OnInputRegimeChanged when that changes. On desktop the regime follows whether any enabled
 * gamepad is connected, and it is re-checked on every gamepad device change. On other platforms it
 * is fixed to Gamepad.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TrustYourDoctor.Core.InputSystem
{
	public class InputRegimeManager
	{
		private readonly InputModule inputModule;
		
		public event Action<InputRegime> OnInputRegimeChanged;

		private InputRegime currentInputRegime;
		
		public InputRegime CurrentInputRegime
		{
			get => currentInputRegime;
			private set
			{
				// Assigning the same regime again neither logs nor raises the event.
				if (currentInputRegime == value) return;
				currentInputRegime = value;
				Debug.Log($"Input regime set to {value}");
				OnInputRegimeChanged?.Invoke(value);
			}
		}

		public InputRegimeManager(InputModule inputModule)
		{
			this.inputModule = inputModule;
		}

		public void Initialize()
		{
			if (InputModule.IsDesktopPlatform())
			{
				AssignInputRegime();
				UnityEngine.InputSystem.InputSystem.onDeviceChange += OnDeviceChange;
				return;
			}

			CurrentInputRegime = InputRegime.Gamepad;
		}

		private void OnDeviceChange(InputDevice argDevice, InputDeviceChange argChange)
		{
			// Changes to keyboards, mice or other non-gamepad devices never re-evaluate the
			// regime.
			if (argDevice is not Gamepad) return;

			AssignInputRegime();
		}

		private void AssignInputRegime()
		{
			CurrentInputRegime = HasAnyConnectedGamepad() ? InputRegime.Gamepad : InputRegime.KeyboardAndMouse;
		}

		public static bool HasAnyConnectedGamepad()
		{
			return UnityEngine.InputSystem.InputSystem.devices.Any(device => device is Gamepad && device.enabled);
		}
	}
}
