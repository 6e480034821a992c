/*
 * Shows or hides its GameObject to follow the lighting event bus. The object is visible when the
 * light is on, or when it is off if invert is set, and is hidden whenever the bus reports the
 * light finished.
 */
using MiteZa.GameModules;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

public class LightDependentObject : MonoBehaviour
{
    #region members

    [SerializeField]
    private bool invert;

    #endregion


    #region Unity events

    private void Awake()
    {
        EventGameModule eventModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
        eventModule.LightingEventBus.OnLightSwitch +=OnLightSwitched;
        eventModule.LightingEventBus.OnLightFinished +=OnLightFinish;
        
        // Applies the current state right away. If LightingGameModule cannot be found, the state
        // counts as off.
        OnLightSwitched(GameModulesHandler.GameModules.TryGetModule(out LightingGameModule lightingModule) && lightingModule.GetCommunalState);
    }

    private void OnLightFinish() => gameObject.SetActive(false);

    private void OnLightSwitched(bool isOn)
    {
        if (invert)
            isOn = !isOn;

        gameObject.SetActive(isOn);
    }

    private void OnDestroy()
    {
        // Skips unsubscribing when EventGameModule can no longer be found.
        if (!GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventModule)) return;
        
        eventModule.LightingEventBus.OnLightFinished -= OnLightFinish;
        eventModule.LightingEventBus.OnLightSwitch -=OnLightSwitched;
    }

    #endregion
}
