/*
 * Component holding a serialized reference to a rain particle system and exposing a rain intensity
 * setter.
 */
using UnityEngine;

namespace TrustYourDoctor.Runtime.Weather.Environments
{
    public class RainParticleController : MonoBehaviour
    {
        [SerializeField] private ParticleSystem particleSystem;
        
        public void SetRainIntensity(float argIntensity)
        {
            
        }
    }
}
