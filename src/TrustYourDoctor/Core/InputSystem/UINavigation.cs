using System.Collections.Generic;
using MiteZa.Extensions;
using MiteZa.GameModules;
using TrustYourDoctor.Core.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TrustYourDoctor.Core.InputSystem
{
	/// <summary>
	/// Stack of menu layers; the last entry is the front layer that owns selection.
	/// </summary>
	public class UINavigation
	{
		private class NavData
		{
			public INavigationIntiator navigator;
			public GameObject lastSelected;

			public NavData(INavigationIntiator navigator) => this.navigator = navigator;
		}

		private List<NavData> navigationStack;

		public UINavigation()
		{
			navigationStack = new List<NavData>();
		}

		public void RegisterNavigator(INavigationIntiator argNavigator)
		{
			// Re-registering removes the existing entry and pushes a new one, so its remembered
			// selection is lost.
			int existingIndex = navigationStack.FindIndex(n => n.navigator == argNavigator);

			bool wasReset = existingIndex >= 0;
			// If we have the navigator in stack already, we move it to the front instead of adding it on the top.
			if (wasReset)
			{
				// We need to sacrifice the last selected option here
				navigationStack.RemoveAt(existingIndex);
			}

			if (navigationStack.Count > 0)
			{
				NavData navData = navigationStack.LastOf();
				navData.navigator.OnMoveToBack();
				// Stores the selection of the layer going to the back so it can be restored when
				// it returns to front.
				navData.lastSelected = EventSystem.current.currentSelectedGameObject;
			}

			// Invoke MoveToFront only if we had this menu already registered
			if (wasReset) argNavigator.OnMoveToFront();

			// Only gamepad play preselects an element; keyboard-and-mouse starts with nothing
			// selected.
			if (GameModulesHandler.GlobalModules.GetModule<InputModule>().InputRegimeManager.CurrentInputRegime == InputRegime.Gamepad)
			{
				EventSystem.current.SetSelectedGameObject(AssertSelectedObjectNotNull(argNavigator));
			}
			else
			{
				EventSystem.current.SetSelectedGameObject(null);
			}

			// We add new even if it exists already, so that we get only one current menu at a time
			navigationStack.Add(new NavData(argNavigator));
		}

		public void UnregisterNavigator(INavigationIntiator argNavigator) 
		{
			int originalIndex = navigationStack.FindIndex(n => n.navigator == argNavigator);

			if (originalIndex < 0) return;

			// Whether we invoke MoveToFront for the previous menu
			bool moveFront = originalIndex == (navigationStack.Count - 1) && originalIndex != 0;

			navigationStack.RemoveAt(originalIndex);

			if (moveFront)
			{
				NavData navData = navigationStack.LastOf();

				navData.navigator.OnMoveToFront();

				// The current menu will keep its selected element
				if (navData.lastSelected != null)
				{
					EventSystem.current.SetSelectedGameObject(navData.lastSelected);
					return;
				}
				EventSystem.current.SetSelectedGameObject(AssertSelectedObjectNotNull(navData.navigator));
			}
			else if (navigationStack.Count == 0)
			{
				EventSystem.current?.SetSelectedGameObject(null);
			}
		}

		public GameObject GetCurrentLayerSelectable()
		{
			if(navigationStack.Count == 0) return null;

			NavData activeNavData = navigationStack.LastOf();

			// Entries whose navigator compares to null are dropped, repeating until a valid layer
			// or an empty stack.
			if (activeNavData.navigator == null)
			{
				navigationStack.RemoveAt(navigationStack.Count - 1);
				return GetCurrentLayerSelectable();
			}

			return AssertSelectedObjectNotNull(activeNavData.navigator);
		}

		/// <summary>
		/// Returns null when the first selectable is missing, inactive or disabled.
		/// </summary>
		private GameObject AssertSelectedObjectNotNull(INavigationIntiator navigator)
		{
			// Never select an invalid element
			Behaviour firstSelectableObject = navigator.FirstSelectableObject;
			if (firstSelectableObject)
			{
				if (firstSelectableObject.isActiveAndEnabled) return firstSelectableObject.gameObject;
				Debug.Log("FirstSelectableObject is not active or enabled, returning null selectable instead.");
			}
			
			return null;
		}
	}
}
