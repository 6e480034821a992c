/*
 * Holds a set of body-part minigame tools and ties them to the lighting events. Setting Active
 * shows or hides the object, subscribes or unsubscribes the lighting handlers, and on deactivation
 * force-stops the current usable if it is one of these tools and allows it. When the light
 * switches off or lighting finishes, character focus returns to the default view and ToolBox hides
 * all tools. ShowTools enables only the tools whose data reference is in the given set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Usables;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.InterationSystem;
using ToolBox = TrustYourDoctor.Runtime.InterationSystem.ToolBox;

namespace TrustYourDoctor.Runtime.Usables
{
	public class ToolsContainer : MonoBehaviour
	{
		[SerializeField]
		BodypartMinigameTool<SymptomBodyPart>[] objectsInside;
		private bool _active;
		
		public bool Active
		{
			get => _active;
			set
			{
				// The early return keeps repeated assignments from subscribing the handlers twice.
				if(_active == value) return;
				_active = value;
				gameObject.SetActive(value);
				LightingCheck();
				
				if(value == false) InterruptActive();
			}

		}

		public void ShowTools(IEnumerable<ScriptableObject> tools)
		{
			var toolsArray = tools.ToArray();
			foreach (BodypartMinigameTool<SymptomBodyPart> toolInside in objectsInside)
			{
				// Tools whose data is absent from the list are deactivated, so each call replaces
				// the previous selection.
				toolInside.gameObject.SetActive(toolsArray.Contains(toolInside.ToolDataReference));
			}
		}

		private void LightingCheck()
		{
			var events = GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus;
			
			if (_active == true)
			{
				events.OnLightSwitch += StateChanged;
				events.OnLightFinished += LightingOver;
			}
			else
			{
				events.OnLightSwitch -= StateChanged;
				events.OnLightFinished -= LightingOver;
			}
		}
			
		private void LightingOver()
		{
			StateChanged(false);
		}
		
		private void StateChanged(bool isOn)
		{
			if (isOn == false)
			{
				var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
				// The camera is refocused only when it is on the character, so other focus points
				// are left unchanged.
				if(cameraModule.CurrentFocusType == FixedCamera.FocusPointsType.Character)
					cameraModule.FocusCamera(FixedCamera.FocusPointsType.Default);
				ToolBox.HideAllTools();
			}
		}

		void InterruptActive()
		{
			var module = GameModulesHandler.GameModules.GetModule<UsablesModule>();
			var current = module.Current;

			// The current usable is stopped only if it belongs to this container and allows being
			// force-stopped.
			if (current != null && objectsInside.Contains(current) &&
			    current.CanBeForceStopped)
			{
				module.StopUsing(current);
			}
		}
	}
}
