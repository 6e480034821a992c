/*
 * Turns input actions into events that gameplay and UI code can subscribe to. These cover door and
 * sign shortcuts, number keys, gamepad accept, alt action and focus changes, dialogue scroll mode
 * and scrolling, zoom attempts, humor circle rotation and bookmark commands. Each Invoke method
 * only forwards its arguments to the matching event, and does nothing when no one listens.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TrustYourDoctor.Runtime.EventsBus
{
	public class InputsEventBus
	{
		public event Action OnClickedDoorShortcut;
		public event Action<int> OnNumberDown;
		public event Action OnClickedSignShortcut;
		public event Action OnGamepadAltAction;
		public event Action OnGamepadAcceptAction;
		public event Action<CameraFocusPoint> OnGamepadFocusLost;
		public event Action<CameraFocusPoint> OnGamepadFocusGained;

		public event Action<bool> OnToggleDialogueScrollMode;
		/// <summary>
		/// Carries a string key alongside Unity's AxisEventData describing the navigation move.
		/// </summary>
		public event Action<string, AxisEventData> OnScrollDialogue;
		public event Action OnTryZoomIn;
		public event Action<Vector2> OnRotateHumorCircle;
		/// <summary>
		/// Bookmarks here are named by string keys, unlike the page numbers used by
		/// CodexBookEventBus.
		/// </summary>
		public event Action<string> OnSetBookmark;
		public event Action<string> OnMoveToBookmark;
		public event Action<bool> OnHighlightBookmarks;

		public void InvokeHighlightBookmarks(bool argHighlight) => OnHighlightBookmarks?.Invoke(argHighlight);

		public void InvokeTryZoomIn() => OnTryZoomIn?.Invoke();

		public void InvokeNumberDown(int argNumber) => OnNumberDown?.Invoke(argNumber);
		/// <summary>
		/// Raises OnClickedSignShortcut; the method and event names differ.
		/// </summary>
		public void InvokeSignatureShortcutClicked() => OnClickedSignShortcut?.Invoke();
		public void InvokeGamepadFocusGained(CameraFocusPoint argFocusPoint) => OnGamepadFocusGained?.Invoke(argFocusPoint);
		public void InvokeGamepadFocusLost(CameraFocusPoint argFocusPoint) => OnGamepadFocusLost?.Invoke(argFocusPoint);
		public void InvokeGamepadAltAction() => OnGamepadAltAction?.Invoke();
		/// <summary>
		/// Raises OnGamepadAcceptAction.
		/// </summary>
		public void InvokeGamepadAccept() => OnGamepadAcceptAction?.Invoke();
		public void InvokeClickedDoorShortcut() => OnClickedDoorShortcut?.Invoke();
		public void InvokeScrollDialogue(string key, AxisEventData argEventData) => OnScrollDialogue?.Invoke(key, argEventData);
		public void InvokeToggleDialogueScrollMode(bool isEnabled) => OnToggleDialogueScrollMode?.Invoke(isEnabled);
		public void InvokeRotateHumorCircle(Vector2 argDirection) => OnRotateHumorCircle?.Invoke(argDirection);
		public void InvokeSetBookmark(string argKey) => OnSetBookmark?.Invoke(argKey);
		public void InvokeMoveToBookmark(string argKey) => OnMoveToBookmark?.Invoke(argKey);
	}
}
