/*
 * Advances the clock linearly each frame by the frame time multiplied by the combined clock scale.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.TimeModule
{
    public class ClassicModeGameTimeModule : TimeGameModule
    {
        protected override void TickElapsedTime()
        {
            elapsedGameSeconds += Time.deltaTime * ScaledClockDeltaTime;
        }
    }
}
