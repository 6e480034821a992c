/*
 * Keeps this object's material colour property in step with the office light. On Awake it
 * subscribes to the lighting bus and applies the colour for the current light state; later switch
 * events recolour it, and a light-finished event forces the off colour.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Core.Lighting
{
    public class LightDepEmission : MonoBehaviour
    {

        [SerializeField] private string prop;
        [SerializeField] [ColorUsage(true, true)] private Color valueLightOn;
        [SerializeField] [ColorUsage(true, true)] private Color valueLightOff;


        private Material mat;

        private void Awake()
        {
            var eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            eventModule.LightingEventBus.OnLightSwitch += OnLightSwitched;
            eventModule.LightingEventBus.OnLightFinished += OnLightFinish;
            // Renderer.material returns an instance owned by this renderer, so other objects using
            // the same asset keep their colour; it has to be fetched before the initial colour
            // call below.
            mat = GetComponent<Renderer>().material;

            // When no LightingGameModule is registered, or it has no current light, the off colour
            // is applied.
            OnLightSwitched(GameModulesHandler.GameModules.TryGetModule(out LightingGameModule module) && module.GetCommunalState);
        }

        private void OnLightFinish() => OnLightSwitched(false);

        private void OnLightSwitched(bool isOn)
        {
            mat.SetColor(prop, isOn ? valueLightOn : valueLightOff);
        }

        private void OnDestroy()
        {
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule module))
            {
                module.LightingEventBus.OnLightFinished -= OnLightFinish;
                module.LightingEventBus.OnLightSwitch -= OnLightSwitched;
            }
        }
    }
}
