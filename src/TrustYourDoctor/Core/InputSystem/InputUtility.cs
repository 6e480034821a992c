/*
 * Builds the delegates a DGRaycaster polls for pointer position and button state. They cover plain
 * mouse buttons, a virtual pointer position, a button forced to stay held, and a mapping from a UI
 * widget's screen area into a camera's screen space.
 */
using MiteZa.Core.UI;
using MiteZa.Extensions;
using MiteZa.GameModules;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TrustYourDoctor.Core.InputSystem
{
	public static class InputUtility
	{
		/// <summary>
		/// Returns null for a null widget. The returned delegate recomputes the widget rect on
		/// every call, so it follows layout changes. Example: a widget whose lower-left corner is
		/// at (100, 50) with size (200, 100), and the mouse at (200, 100), gives viewport (0.5,
		/// 0.5), the centre of the camera's view.
		/// </summary>
		public static DGRaycaster.MouseInputDelegate RaycastFromWidgetViewport(Widget widget, Camera camera) 
		{
			if (widget == null) return null;
			RectTransform rect = widget.transform as RectTransform;
			UIModule uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
			return () => 
			{
				Vector2 absoluteCenter = rect.GetAbsoluteCenter(uiModule.CanvasScaleFactor);
				
				// Calculate widget bounds in screen space
				Vector2 elementSize = rect.rect.size;
				Vector2 elementScreenMin = absoluteCenter - elementSize * 0.5f;
				
				// Get mouse position
				Vector2 mousePos = Input.mousePosition;
				
				// Transform mouse position to camera's viewport space
				Vector2 cameraViewportPos = (mousePos - elementScreenMin) / elementSize;
				
				// Convert from camera viewport space to screen space
				Vector2 adjustedMousePosition = camera.ViewportToScreenPoint(cameraViewportPos);
				
				return new() 
				{
					MousePosition = adjustedMousePosition
				};
			};
		}

		public static DGRaycaster.MouseStateDelegate DefaultMouseState => delegate(int mouseButton) 
		{
			MouseState result = new MouseState();
			// If the button is both pressed and released in the same frame, Down is reported.
			result.MouseButtonDownOrUp = Input.GetMouseButtonDown(mouseButton) ? 
			MouseButtonState.Down 
			: Input.GetMouseButtonUp(mouseButton) ? 
			MouseButtonState.Up 
			: MouseButtonState.None;
			result.MouseButton = Input.GetMouseButton(mouseButton);
			return result;
		};

		public static DGRaycaster.MouseInputDelegate DefaultMouseInput 
		{ 
			get 
			{ 
				// Each read of this property creates a new scope, which the returned delegate
				// keeps alive. The scope only weakly references its VirtualPointer and yields a
				// zero vector once that pointer is gone.
				VirtualPointerScope mouseInput = new();
				return () => new MouseInput() { MousePosition = mouseInput.GetPointerPosition() };
			} 
		}

		/// <summary>
		/// For any button, reports it as held with no press or release edge, every time it is
		/// polled.
		/// </summary>
		public static DGRaycaster.MouseStateDelegate ForceStayInDrag => delegate(int mouseButton) 
		{
			MouseState result = new MouseState();
			result.MouseButton = true;
			result.MouseButtonDownOrUp = MouseButtonState.None;
			return result;
		};

		/// <summary>
		/// Keeps a virtual pointer for the time of the lifetime it has been created in.
		/// Disposed automatically by GC.
		/// </summary>
		private class VirtualPointerScope
		{
			private System.WeakReference<VirtualPointer> pointerRef;
			
			public VirtualPointerScope()
			{
				InputAction inputAction = GameModulesHandler.GlobalModules.GetModule<InputModule>().InputActions.VirtualPointer.StickPosition;
				pointerRef = new System.WeakReference<VirtualPointer>(new VirtualPointer(inputAction));
			}
		
			public Vector2 GetPointerPosition()
			{
				if (!pointerRef.TryGetTarget(out VirtualPointer pointer)) return default;
				return pointer.Position;
			}
			
			~VirtualPointerScope()
			{
				if (!pointerRef.TryGetTarget(out VirtualPointer pointer)) return;
				pointer.Dispose();
			}
		}
	
	}
}
