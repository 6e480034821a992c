/*
 * Picks the system cursor texture from the interactable currently under the pointer, and keeps the
 * cursor's confinement and visibility in step with the fullscreen setting and the input regime.
 * Start subscribes to both sources and applies their current values at once. Tick polls the
 * interactable's CanInteract each frame and redraws only when the answer flips. UpdateCursor
 * chooses between the default, can-interact and cannot-interact textures, and SetCursor skips the
 * platform call when the texture is unchanged. HideCursor sets a flag that makes regime changes
 * leave visibility alone until TryShowCursor clears it.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Core.Settings;
using UnityEngine;

namespace MiteZa.Core.GameCursor
{
	public class CursorModule : GameModule
	{
		private IInteractable currentInteractable;

		private Texture2D defaultCursor;
		private Texture2D currentCursorTex;
		
		private bool isInteractable = true;
		private bool isDefault = true;
		
		private bool shouldCursorBeVisible = true;

		public override void Start()
		{
			base.Start();
			
			var isFullscreenField = GameModulesHandler.GlobalModules.GetModule<SettingsGameModule>().Model.IsFullScreen;
			isFullscreenField.onValueChanged += OnIsFullScreenChanged;
			// Applies the current value now, since the handler only fires on later changes.
			OnIsFullScreenChanged((bool) isFullscreenField);

			defaultCursor = Resources.Load<Texture2D>("cursor");
			UpdateCursor();
			
			var inputMod = GameModulesHandler.GlobalModules.GetModule<InputModule>();
			inputMod.InputRegimeManager.OnInputRegimeChanged += UpdateVisibility;
			UpdateVisibility(inputMod.InputRegimeManager.CurrentInputRegime);
		}

		private void OnIsFullScreenChanged(bool argIsFullScreen)
		{
			// In fullscreen the cursor is confined to the game window; in windowed mode it is
			// free.
			Cursor.lockState = argIsFullScreen ? CursorLockMode.Confined : CursorLockMode.None;
		}

		public override void Tick()
		{
			// With no interactable the default cursor is already set, so there is nothing to poll.
			if (isDefault)
				return;

			if (currentInteractable == null)
			{
				UpdateCursor();
				return;
			}

			var canInteract = currentInteractable.CanInteract();
			if (canInteract != isInteractable)
			{
				isInteractable = canInteract;
				UpdateCursor();
			}
		}

		public void AddCursor(IInteractable argInteractable)
		{
			currentInteractable = argInteractable;
			// A null interactable counts as not interactable.
			isInteractable = argInteractable != null && argInteractable.CanInteract();

			UpdateCursor();
		}

		/// <summary>
		/// The out value is assigned before the test, so it is null whenever this returns false.
		/// </summary>
		public bool TryPeekInteractable(out IInteractable outInteractable) => (outInteractable = currentInteractable) != null;

		public void ClearCursorStack()
		{
			currentInteractable = null;
			UpdateCursor();
		}

		public void CancelCursor(IInteractable argInteractable)
		{
			// Only the interactable currently shown can cancel the cursor. A cancel from one
			// already replaced by AddCursor is ignored.
			if (argInteractable != currentInteractable)
				return;
			
			currentInteractable = null;
			UpdateCursor();
		}

		void UpdateCursor()
		{
			isDefault = currentInteractable == null;

			// The Unity object truth test makes a missing or destroyed interaction type fall back
			// to the default cursor, with its hotspot at the texture's top-left corner.
			if (isDefault || !currentInteractable.InteractionType)
			{
				SetCursor(defaultCursor, Vector2.zero);
				return;
			}

			if (isInteractable)
			{
				SetCursor(currentInteractable.InteractionType.canInteractCursor,
					currentInteractable.InteractionType.interactOffset);
			}
			else
			{
				SetCursor(currentInteractable.InteractionType.cannotInteractCursor,
					currentInteractable.InteractionType.cannotInteractOffset);
			}
		}

		void SetCursor(Texture2D tex, Vector2 offset)
		{
			// Only a change of texture triggers Cursor.SetCursor; the offset alone is not
			// compared.
			if (currentCursorTex != tex)
			{
				currentCursorTex = tex;
				Cursor.SetCursor(tex, offset, CursorMode.Auto);
			}
		}

		/// <summary>
		/// Sets only Cursor.visible; the lock state is set in OnIsFullScreenChanged.
		/// </summary>
		public static void SetCursorLock(bool argVisibility)
		{
			Cursor.visible = argVisibility;
		}

		public void HideCursor()
		{
			shouldCursorBeVisible = false;
			SetCursorLock(false);
		}

		public void TryShowCursor()
		{
			shouldCursorBeVisible = true;
			// Even after this request the cursor stays hidden while the gamepad regime is active.
			SetCursorLock(GameModulesHandler.GlobalModules.GetModule<InputModule>().InputRegimeManager.CurrentInputRegime != InputRegime.Gamepad);
		}

		private void UpdateVisibility(InputRegime argInputRegime)
		{
			// A HideCursor request takes precedence over regime changes until TryShowCursor runs.
			if (!shouldCursorBeVisible)
				return;
				
			SetCursorLock(argInputRegime != InputRegime.Gamepad);
		}
	}
}
