/*
 * Drives the emission colour of the renderer's shared material as colour multiplied by emission,
 * either directly when inspector values change or through a tween.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace TrustYourDoctor.Runtime
{

    public class EmissionController : MonoBehaviour
    {
        private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");
        [SerializeField, Range(0f, 1f)] private float emission;
        [SerializeField, ColorUsage(false, hdr: true)] private Color color;
        [SerializeField, GUIDisable] private MeshRenderer _renderer;

        private void OnValidate()
        {
            // The renderer is fetched lazily. Writing to sharedMaterial changes every renderer
            // that uses the same material.
            if(_renderer is null) _renderer = GetComponent<MeshRenderer>();
            SetEmission();
        }

        private void OnDestroy()
        {
            DOTween.Kill(this);
        }

        public Tween SetEmission(float target, float duration)
        {
            // Each tween step stores the value and reapplies it. SetTarget(this) lets OnDestroy
            // kill the tween by this component.
            return DOTween.To(() => emission, x =>
            {
                emission = x;
                SetEmission();
            }, target, duration).SetTarget(this);
        }

        private void SetEmission()
        {
            // For example, an emission of 0.5 halves each channel of the HDR colour.
            Color targetColor = color * emission;
            _renderer.sharedMaterial.SetColor(EmissionColor,targetColor);
        }
    }
}
