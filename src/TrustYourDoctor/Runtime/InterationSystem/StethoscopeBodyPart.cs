/*
 * A stethoscope drop target that holds the symptom and body-part data passed to Init and fades a
 * Spine material overlay in and out. Init must run before Show or Hide, because it creates the
 * material group and sets it fully transparent. Each fade tweens the cached alpha field and pushes
 * every step to the material group.
 */
using Cysharp.Threading.Tasks;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Runtime.Minigames.Stethoscope;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine;

namespace TrustYourDoctor.Runtime.InterationSystem
{
    public class StethoscopeBodyPart : DropTarget
    {
        [SerializeField] private GameObject visual;

        private StethoscopeSymptom symptom;
        public StethoscopeSymptom Symptom => symptom;

        private StethoscopeBodypartData.Data data;
        public StethoscopeBodypartData.Data Data => data;

        private SpineMaterialGroup materialGroup;

        public void Init(StethoscopeSymptom symptom, StethoscopeBodypartData.Data data)
        {
            this.symptom = symptom;
            this.data = data;

            materialGroup = new SpineMaterialGroup(visual, false);
            materialGroup.SetAlpha(0f);
        }

        /// <summary>
        /// Mirrors the last alpha applied to the material group and starts at 0, matching Init.
        /// </summary>
        private float alpha;

        public void Show()
        {
            if(!visual) return;
            
            // Show fades to 0.8 alpha, so the overlay never becomes fully opaque.
            Fade(0.8f);
        }

        public void Hide()
        {
            if(!visual) return;
            
            Fade(0f);
        }

        private void Fade(float target, float time = 0.4f)
        {
            // Killing tweens targeted at visual stops an earlier Show or Hide from fighting the
            // new fade.
            DOTween.Kill(visual);
            DOTween.To(() => alpha, x =>
            {
                alpha = x;
                materialGroup.SetAlpha(x);
            }, target, time).SetTarget(visual);
        }
    }
}
