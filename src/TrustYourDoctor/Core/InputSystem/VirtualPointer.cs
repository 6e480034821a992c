using System;
using MiteZa.GameModules;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TrustYourDoctor.Core.InputSystem
{
	/// <summary>
	/// Stick-driven cursor. It only moves while the regime is Gamepad; otherwise Position reports
	/// the real mouse, or the last virtual position when there is no mouse.
	/// </summary>
	public class VirtualPointer : IDisposable
	{
		private InputAction action = null;
		private float cursorSpeed;
		private Vector2 position;

		private bool isUpdating;

		private bool isReplacingMouse;

		/// <summary>
		/// If we are currently replacing the mouse, this will be the position we calculated via the virtual pointer.
		/// Otherwise, this will be the current mouse position.
		/// </summary>
		public Vector2 Position => (isReplacingMouse) ? position : Mouse.current?.position.ReadValue() ?? position;
		
		public VirtualPointer(InputAction action, float cursorSpeed = 1000f, Vector2? initialPos = null)
		{
			this.action = action;
			this.cursorSpeed = cursorSpeed;
			// Starts at screen center unless a position is given.
			position = initialPos ?? new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
			action.Enable();
			
			InputRegimeManager inputRegimeManager = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputRegimeManager;
			// Initial setup
			OnInputRegimeChanged(inputRegimeManager.CurrentInputRegime);
			inputRegimeManager.OnInputRegimeChanged += OnInputRegimeChanged;
		}

		private void OnInputRegimeChanged(InputRegime argRegime)
		{
			if (argRegime == InputRegime.Gamepad)
			{
				// isUpdating guards against adding the same update handler twice.
				if (isUpdating) return;
				
				isUpdating = true;
				isReplacingMouse = true;
				UnityEngine.InputSystem.InputSystem.onAfterUpdate += Update;
				return;
			}
			
			if (!isUpdating) return;
			
			isUpdating = false;
			isReplacingMouse = false;
			UnityEngine.InputSystem.InputSystem.onAfterUpdate -= Update;
		}

		private void Update()
		{
			// Adjust position based on joystick input, using time.deltaTime for frame-rate independence
			position += cursorSpeed * Time.deltaTime * action.ReadValue<Vector2>();
			
			// Clamp position to screen bounds
			position.x = Mathf.Clamp(position.x, 0, Screen.width);
			// Clamped to screen size, so the pointer can sit exactly on the right or top edge.
			position.y = Mathf.Clamp(position.y, 0, Screen.height);
		}

		public void Dispose()
		{
			UnityEngine.InputSystem.InputSystem.onAfterUpdate -= Update;
			GameModulesHandler.GlobalModules.GetModule<InputModule>().InputRegimeManager.OnInputRegimeChanged -= OnInputRegimeChanged;
		}

		~VirtualPointer()
		{
		}
	}
}
