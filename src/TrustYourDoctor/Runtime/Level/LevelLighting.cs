/*
 * Sets the level's own lights opposite to the communal lighting state: they are disabled while the
 * communal light is on and enabled while it is off. Start gathers the Light components under the
 * container, subscribes to light switches and applies the current state once. A missing lighting
 * module counts as off, which turns these lights on.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Level
{
    public class LevelLighting: MonoBehaviour
    {
        [SerializeField] private Transform levelLightsContainer;

        private List<Light> _lights = new();
        
        private void Start()
        {
            _lights = levelLightsContainer.GetComponentsInChildren<Light>().ToList();

            GameModulesHandler.GameModules.GetModule<EventGameModule>().LightingEventBus.OnLightSwitch += HandleSwitchLights;
            HandleSwitchLights(GameModulesHandler.GameModules.TryGetModule<LightingGameModule>(out var lighting) && lighting.GetCommunalState);
        }

        private void HandleSwitchLights(bool isOn)
        {
            foreach (var light in _lights)
            {
                // The null check skips lights that have been destroyed since Start collected them.
                if(light) light.gameObject.SetActive(!isOn);
            }
        }

        private void OnDestroy()
        {
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var eventBus))
            {
                eventBus.LightingEventBus.OnLightSwitch -= HandleSwitchLights;
            }
        }
    }
}
