/*
 * Editor helper: OnValidate runs when inspector values change, and it pushes flashIntensity to
 * every FlashLight on this object and its children.
 */
using TrustYourDoctor.Runtime.Weather.Environments;
using UnityEngine;

public class FlashLightTest : MonoBehaviour
{
    public float flashIntensity;

    private void OnValidate()
    {
        var flashLights = GetComponentsInChildren<FlashLight>();
        foreach (var flashLight in flashLights)
        {
            flashLight.UpdateIntensity(flashIntensity);
        }
    }
}
