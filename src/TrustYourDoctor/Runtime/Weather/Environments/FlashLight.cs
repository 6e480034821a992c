/*
 * Scales a light's intensity by a per-light multiplier. Because of ExecuteAlways it also runs in
 * the editor, and OnValidate previews the intensity from a FlashLightTest on the parent.
 */
using System;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Weather.Environments
{
    [ExecuteAlways]
    public class FlashLight : MonoBehaviour
    {
        [Range(0f, 1f)]
        public float intensityMultiplier = 1f;
        
        private Light _light;

        private void Start()
        {
            ValidateLight();
        }

        private void OnValidate()
        {
            ValidateLight();

            // Uses Unity's object-to-bool conversion, so a missing Light logs a message and stops
            // here.
            if (_light == false)
            {
                Debug.Log("Light component does not exist on " + gameObject.name, gameObject);
                return;
            }

            if (transform.parent.TryGetComponent(out FlashLightTest flashLightTest))
            {
                UpdateIntensity(flashLightTest.flashIntensity);
            }
        }

        private void ValidateLight()
        {
            if(!_light)
                _light = GetComponent<Light>();
        }

        public void UpdateIntensity(float argIntensity)
        {
            // For example, an intensity of 2 with a multiplier of 0.5 gives 1.
            _light.intensity = argIntensity * intensityMultiplier;
        }
    }
}
