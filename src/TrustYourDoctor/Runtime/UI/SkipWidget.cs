/*
 * Shows skip progress by copying a float reactive field, given as context, into a progress image's
 * fill amount. OnContextSet subscribes to the field's changes and OnDeactivate unsubscribes, so
 * the image follows the value only between those calls.
 */
using System;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class SkipWidget : Widget
    {
        [SerializeField]
        private Image progressImage;
        private ReactiveField<float> _skipValueField;

        private bool isVisible = true;
        private float lastChangeTime;
        private const float hideTime = 1f;

        protected override void OnContextSet()
        {
            base.OnContextSet();
            
            // Any other context type throws, so the subscription below always has a field.
            if (ContextObject is not ReactiveField<float> skipValueField)
            {
                throw new Exception("Context of SkipWidget must be ReactiveField");
            }

            _skipValueField = skipValueField;
            _skipValueField.onValueChanged += OnSkipValueChanged;
            lastChangeTime = Time.time - 2 * hideTime;
        }

        protected override void OnDeactivate()
        {
            _skipValueField.onValueChanged -= OnSkipValueChanged;
        }

        private void Update()
        {
        }

        /// <summary>
        /// The value is written straight to fillAmount, which Unity clamps to 0–1. Until the first
        /// change, the image keeps its previous fill.
        /// </summary>
        private void OnSkipValueChanged(float argValue)
        {
            progressImage.fillAmount = argValue;
        }
    }
}
