/*
 * Plays a coin toss whenever the coin count rises. Awake stores the start position, subscribes to
 * coin changes and caches the current count. OnCoinsChanged compares each new value with that
 * cache to decide whether to play. EAnimation moves the visual along a vertical arc while spinning
 * it, hides it once it falls below the drop point, then plays the coin effect.
 */
using MiteZa.Core;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Runtime.VFX;
using System.Collections;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Animations
{
    public class PennyAnimation : DoTweenAnimation
    {
        [SerializeField]
        private Transform targetVisual;

        [SerializeField]
        private float gravityForce = 9.81f;

        [SerializeField]
        private Transform dropPoint;

        [SerializeField]
        private float tossSpeed;

        [SerializeField]
        private float tossRotateForce = 720f;

        /// <summary>
        /// Captured once in Awake, so every toss starts from the original position even though the
        /// visual moves during the animation.
        /// </summary>
        private Vector3 throwPoint;

        private int coins;

        private void Awake()
        {
            throwPoint = targetVisual.position;
            GlobalGameVariablesModule module = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
            module.OnCoinsChanged(OnCoinsChanged, false);
            coins = module.GetCoins();
        }

        private void OnCoinsChanged(int argCoins)
        {
            // Only increases play: 10 to 15 plays, 15 to 12 does not, but both update the cache.
            if(argCoins > coins)
            {
                PlayAnimation();
            }
            coins = argCoins;
        }

        protected override IEnumerator EAnimation()
        {
            float t = 0f;
            Vector3 vec = Vector3.up;
            Vector3 rotation = Vector3.zero;
            targetVisual.gameObject.SetActive(true);
            targetVisual.localRotation = Quaternion.identity;
            do
            {
                // Height is v·t − g·t²/2. With tossSpeed 5 and gravity 9.81, the coin peaks near
                // t≈0.51 s, about 1.27 above the throw point, and is back at the throw height near
                // t≈1.02 s.
                vec.y = (tossSpeed * t) - (0.5f * gravityForce * t * t);
                targetVisual.position = throwPoint + vec;
                t += Time.deltaTime;
                // The spin rate also scales with tossSpeed, so faster tosses spin faster.
                rotation.x += Time.deltaTime * tossSpeed * tossRotateForce;
                targetVisual.localRotation = Quaternion.Euler(rotation);
                yield return null;
            }
            while (targetVisual.position.y >= dropPoint.position.y);
            targetVisual.gameObject.SetActive(false);
            Singleton<EffectsManager>.Instance.coinVfx.PlayEffect();
        }
    }
}
