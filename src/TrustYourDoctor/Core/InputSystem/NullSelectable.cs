using MiteZa.GameModules;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TrustYourDoctor.Core.InputSystem
{
	/// <summary>
	/// We need to provide a fallback selectable so that UI buttons remain navigateable from multiple places.
	/// Simple null fallback doesn't allow the navigation UI to remember the selected current button, that's why this class is here.
	/// </summary>
	public class NullSelectable : MonoBehaviour, IMoveHandler
	{
		/// <summary>
		/// When navigation starts from nothing selected, selection jumps to the top layer's first
		/// selectable, which may be null.
		/// </summary>
		public void OnMove(AxisEventData eventData)
		{
			GameObject currentSelectable = GameModulesHandler.GlobalModules.GetModule<InputModule>().UINavigation.GetCurrentLayerSelectable();
			eventData.selectedObject = currentSelectable;
		}
	}
}
