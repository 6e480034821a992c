/*
 * Asset wrapping a serialized Gradient so callers can sample a colour at a given position through
 * Evaluate.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.Symptoms
{
    [CreateAssetMenu(fileName = "New TintGradientInfo", menuName = "TrustYourDoctor/Data/TintGradientInfo")]
    public class TintGradientInfo : ScriptableObject
    {
        [SerializeField] Gradient symptomTintGradient;

        public Color Evaluate(float argValue) => symptomTintGradient.Evaluate(argValue);
    }
}
