/*
 * Runs the laudanum screen effect on a material taken from a settings asset loaded from Resources.
 * StartEffect sets the strength to 1 and starts the spiral sound. Tick counts remainedTime down
 * and sets the strength from the fade-out curve, returning false once time has run out. EndEffect
 * zeroes the strength and stops and removes the sound.
 */
using MiteZa.GameModules;
using Evdevel.Extensions;
using UnityEngine;

namespace TrustYourDoctor.Runtime.UsableItems
{
    public class LaudanumEffect
    {
        readonly LaudanumEffectInfo _laudanumEffectInfo;
        
        /// <summary>
        /// The timer is public, so callers may set it. The parameterless constructor leaves it at
        /// 0, so the first Tick returns false unless it is set.
        /// </summary>
        public float remainedTime;
        
        public LaudanumEffect()
        {
            _laudanumEffectInfo = Resources.Load<LaudanumEffectInfo>(LaudanumEffectInfo.Path);
        }
        
        /// <summary>
        /// When useEffectTimer is false the timer stays at 0, just as with the parameterless
        /// constructor.
        /// </summary>
        public LaudanumEffect(bool useEffectTimer)
        {
            _laudanumEffectInfo = Resources.Load<LaudanumEffectInfo>(LaudanumEffectInfo.Path);
            if(useEffectTimer) remainedTime = _laudanumEffectInfo.activeTime;
        }

        public bool Tick()
        {
            remainedTime -= Time.deltaTime;
            // The remaining time is normalized against the range 0 to activeTime, so the curve is
            // read from its high end toward its low end as time runs out.
            var lerpTime = remainedTime.Normalized(0, _laudanumEffectInfo.activeTime);
            var curveValue = _laudanumEffectInfo.fadeOutCurve.Evaluate(lerpTime);
            // The material belongs to the loaded asset, so every user of that material sees the
            // change.
            _laudanumEffectInfo.effectMaterial.SetFloat("_EffectStrength", curveValue);
            
            return remainedTime > 0;
        }

        public void StartEffect()
        {
            _laudanumEffectInfo. effectMaterial.SetFloat("_EffectStrength", 1);
            
            AudioManager.instance.TransitionManager.GetSound(AudioManager.instance.references.laudanumSpiralSound, false, false, false, false)
                .SetPauseUnpauseBehaviour()
                .Play();
        }

        public void EndEffect()
        {
			Debug.Log("End Laudanum effect");
            _laudanumEffectInfo. effectMaterial.SetFloat("_EffectStrength", 0);
            
            var sound = AudioManager.instance.references.laudanumSpiralSound;
            if (AudioManager.instance.TransitionManager.TryGetSound(sound, out var data))
            {
                data.Stop();
                AudioManager.instance.TransitionManager.RemoveSound(sound);
            }
        }
    }
}
