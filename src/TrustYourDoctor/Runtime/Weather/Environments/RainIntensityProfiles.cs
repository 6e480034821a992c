/*
 * ScriptableObject asset type that declares no fields or members.
 */
using UnityEngine;

namespace TrustYourDoctor.Runtime.Weather.Environments
{
    public class RainIntensityProfiles:ScriptableObject
    {

    }
}
