/*
 * Knock mark that picks a language-specific material when created, animates a float shader
 * property, and removes itself as soon as the door is clicked. The material comes from
 * LocalizedMaterials, which matches on the current language key and falls back to a default entry.
 * The door-interacted event from the interactable bus destroys every live mark, so marks vanish
 * when the player answers the door.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using DG.Tweening;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

using Sequence = DG.Tweening.Sequence;

namespace TrustYourDoctor.Runtime.Clickable
{
    public class KnockAnimation : DoTweenAnimation
    {
        [SerializeField]
        Renderer knockRenderer;

        Material _knockMaterial;
    
        [SerializeField]
        float endMaterialScaleValue;
    
        [SerializeField]
        float animationDuration;

        [SerializeField] 
        LocalizedMaterials _localizedKnockMaterials;

        void Awake()
        {
                // Subscribed in Awake so a mark spawned mid-sequence still hears a click that
                // arrives before it finishes.
                GameModulesHandler.GameModules.GetModule<EventGameModule>().InteractableEventBus
                        .OnInteractedDoor += OnDoorClick;

                
                var localizationModule = GameModulesHandler.GlobalModules.GetModule<LocalizationModule>();

                // The renderer receives a one-element material list, replacing whatever materials
                // the prefab had.
                var material = _localizedKnockMaterials.GetLocalizedMaterial(localizationModule.CurrentLanguageKey);
                    
                var materials = new List<Material>(){ material.material };
                knockRenderer.SetMaterials(materials);
        }

        void OnDestroy()
        {
            // TryGetModule rather than GetModule because the event module may already be gone when
            // marks are destroyed during teardown.
            if (GameModulesHandler.GameModules.TryGetModule<EventGameModule>(out var gameModule))
            {
                gameModule.InteractableEventBus.OnInteractedDoor -= OnDoorClick;
            }
        }

        void OnDoorClick()
        {
            // Stops the running EAnimation before destroying, so the coroutine does not outlive
            // the click.
            StopAllCoroutines();
            Destroy(gameObject);
        }

        protected override System.Collections.IEnumerator EAnimation()
        {
            var seq = DOTween.Sequence();
            // Renderer.material returns this renderer's own material instance, so tweening
            // "_Scale" to endMaterialScaleValue over animationDuration affects only this mark.
            _knockMaterial = knockRenderer.material;
            seq.Append(_knockMaterial.DOFloat(endMaterialScaleValue, "_Scale", animationDuration));
            
            yield return seq.WaitForCompletion();
        }
    }

    [Serializable]
    public class LocalizedMaterials
    {
        public List<LocalizedMaterial> materials = new();
        public LocalizedMaterial defaultMaterial;

        [Serializable]
        public class LocalizedMaterial
        {
            public string   key;
            public Material material;
        }

        public LocalizedMaterial GetLocalizedMaterial(string argKey)
        {
            // With duplicate keys the first match wins; with no match, including a null key, the
            // default entry is returned and may itself be null.
            var targetShape = materials.FirstOrDefault(x => x.key == argKey);
            return targetShape ?? defaultMaterial;
        }
    }
}
