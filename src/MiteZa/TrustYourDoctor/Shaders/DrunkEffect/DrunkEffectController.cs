/*
 * Drives a full-screen drunk look built from a post-processing Volume and a material that blends
 * three render-texture snapshots. StartEffect fades in the volume weight and the material's
 * maximum opacity over one second. While the effect is enabled, Update spins the hue. Every half
 * second, a camera parented to the main camera also renders a snapshot into the next texture,
 * which fades up and back down. EndEffect stops any fade-in, fades out over two seconds and then
 * destroys this GameObject, so each controller serves one run.
 */
using System;
using System.Collections;
using MiteZa.Core;
using MiteZa.GameModules;
using Evdevel.Extensions;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Object = UnityEngine.Object;

namespace MiteZa.TrustYourDoctor.Shaders.DrunkEffect
{
    public class DrunkEffectController : MonoBehaviour
    {
        private const float EffectFadeInTime = 1f;
        private const float EffectFadeOutTime = 2f;
        /// <summary>
        /// Each snapshot fades for this long, 40% rising and 60% falling. With a snapshot every 0.5
        /// s and three textures, a slot is reused 1.5 s later, after its fade has ended.
        /// </summary>
        private const float TextureFadingTime = 1f;
        private const float TextureUpdateRate = .5f;
        private const int TexturesCount = 3;

        [SerializeField] private Camera renderCamera;
        [SerializeField] private RenderTexture renderTextureTemplate;
        [SerializeField] private Material drunkEffectMaterial;

        [Serializable]
        private class TextureRenders : IDisposable
        {
            public RenderTexture renderTexture;
            public float opacityValue;

            public TextureRenders(RenderTexture argRenderTexture)
            {
                renderTexture = argRenderTexture;
                opacityValue = 0f;
            }

            public void Dispose()
            {
                Destroy(renderTexture);
            }
        }

        private readonly TextureRenders[] _textureRendersList = new TextureRenders[TexturesCount];
        private static readonly int MaxOpacityProperty = Shader.PropertyToID("_MaxOpacity");
        private bool isEnabled = false;
        public bool IsEnabled => isEnabled;
        
        private Volume _volume;
        private float _timer;
        private int _index;
        private Coroutine _activationRoutine;
        private ColorAdjustments _colorAdjustments;
        private float hueShiftValue;

        /// <summary>
        /// Coroutines run on the GameModuleManager singleton, so disabling or destroying this
        /// GameObject does not stop them. Nothing starts, and null is returned, when no instance
        /// exists.
        /// </summary>
        private Coroutine Safe_StartCoroutine(IEnumerator routine)
        {
            if (!Singleton<GameModuleManager>.Instance)
            {
                return null;
            }

            return Singleton<GameModuleManager>.Instance.StartCoroutine(routine);
        }

        private void Safe_StopCoroutine(Coroutine routine)
        {
            if (!Singleton<GameModuleManager>.Instance)
            {
                return;
            }

            Singleton<GameModuleManager>.Instance.StopCoroutine(routine);
        }

        private void Awake()
        {
            InitializeCamera();
            InitializeRenderers();
            // A Volume on this GameObject is required; the ColorAdjustments override is optional,
            // and Update skips the hue shift without it.
            _volume = GetComponent<Volume>();
            _volume.profile.TryGet(out _colorAdjustments);
            // Maximum opacity starts at zero, so the snapshot blend stays invisible until
            // StartEffect ramps it up.
            drunkEffectMaterial.SetFloat(MaxOpacityProperty, 0f);
        }

        private void OnDestroy()
        {
            foreach (var textureRenders in _textureRendersList)
            {
                textureRenders.Dispose();
            }

            drunkEffectMaterial.SetFloat(MaxOpacityProperty, 0f);
            if (renderCamera)
            {
                // The render camera was reparented under the main camera, so it is not destroyed
                // with this object and must be removed here.
                Destroy(renderCamera.gameObject);
            }
        }

        private void InitializeCamera()
        {
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            // SetParent keeps the world position, so the render camera sits exactly at the main
            // camera with no local offset or rotation and follows it from then on.
            renderCamera.transform.position = cameraModule.Camera.transform.position;
            renderCamera.transform.SetParent(cameraModule.Camera.transform);
            renderCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        private void InitializeRenderers()
        {
            for (int i = 0; i < TexturesCount; i++)
            {
                var newRenderTexture = Instantiate(renderTextureTemplate);
                _textureRendersList[i] = new TextureRenders(newRenderTexture);
                drunkEffectMaterial.SetTexture(String.Format("_Texture_{0}", i + 1), newRenderTexture);
                drunkEffectMaterial.SetFloat(String.Format("_Opacity_{0}", i + 1), 0f);
            }
        }

        private void Update()
        {
            if (!isEnabled)
            {
                return;
            }

            if (_colorAdjustments)
            {
                // The hue shifts 50 degrees per second and wraps from 180 to -180, one full cycle
                // every 7.2 seconds.
                hueShiftValue += Time.deltaTime * 50f;
                if (hueShiftValue >= 180f)
                {
                    hueShiftValue = -180f;
                }

                _colorAdjustments.hueShift.Override(hueShiftValue);
            }

            _timer -= Time.deltaTime;
            // _timer starts at zero, so the first snapshot is taken on the first enabled frame and
            // then every 0.5 seconds.
            if (_timer < 0f)
            {
                BeginRenderer();

                _timer = TextureUpdateRate;
                _index++;
            }
        }

        public void StartEffect()
        {
            // The handle is kept so EndEffect can stop an unfinished fade-in; it is null when no
            // manager exists.
            _activationRoutine = Safe_StartCoroutine(EStartEffect());
        }

        public void EndEffect()
        {
            if (_activationRoutine != null)
            {
                Safe_StopCoroutine(_activationRoutine);
            }

            Safe_StartCoroutine(EEndEffect());
        }

        private IEnumerator EStartEffect()
        {
            isEnabled = true;
            var startTime = Time.time;
            var endTime = startTime + EffectFadeInTime;
            while (Time.time < endTime)
            {
                var norm = Time.time.Normalized(startTime, endTime);
                // The loop exits before the end time is reached, so the final values are set after
                // it: full weight and opacity 0.3.
                _volume.weight = norm * 1f;
                drunkEffectMaterial.SetFloat(MaxOpacityProperty, norm * 0.3f);
                yield return null;
            }

            _volume.weight = 1f;
            drunkEffectMaterial.SetFloat(MaxOpacityProperty, 0.3f);

            _activationRoutine = null;
        }

        private IEnumerator EEndEffect()
        {
            // Clearing the flag at once stops new snapshots and hue changes while the volume
            // fades.
            isEnabled = false;
            var startTime = Time.time;
            var endTime = startTime + EffectFadeOutTime;
            while (Time.time < endTime)
            {
                var norm = 1f - Time.time.Normalized(startTime, endTime);
                _volume.weight = norm * 1f;
                drunkEffectMaterial.SetFloat(MaxOpacityProperty, norm * 0.3f);
                yield return null;
            }

            _volume.weight = 0f;
            drunkEffectMaterial.SetFloat(MaxOpacityProperty, 0f);

            Destroy(gameObject);
        }

        private void BeginRenderer()
        {
            // The index is wrapped here, before use, while Update only counts it up, so snapshots
            // cycle through slots 0, 1, 2, 0.
            _index %= TexturesCount;
            Safe_StartCoroutine(EFadeOut(_index));
        }

        private IEnumerator EFadeOut(int argIndex)
        {
            // The camera is enabled only around a manual Render call, so each snapshot is a single
            // frame captured into this slot's texture.
            this.renderCamera.enabled = true;
            this.renderCamera.targetTexture = _textureRendersList[argIndex].renderTexture;
            this.renderCamera.Render();
            this.renderCamera.enabled = false;

            var startTime = Time.time;
            var endTime = startTime + TextureFadingTime * 0.4f;
            while (Time.time <= endTime)
            {
                var factor = Time.time.Normalized(startTime, endTime);
                var value = Mathf.Lerp(0f, 1f, factor);
                _textureRendersList[argIndex].opacityValue = value;
                drunkEffectMaterial.SetFloat(String.Format("_Opacity_{0}", argIndex + 1), value);
                yield return null;
            }

            // Exact end values are set after each loop because the last loop frame can stop short
            // of 1 or 0.
            drunkEffectMaterial.SetFloat(String.Format("_Opacity_{0}", argIndex + 1), 1f);

            startTime = Time.time;
            endTime = startTime + TextureFadingTime * 0.6f;
            while (Time.time <= endTime)
            {
                var factor = Time.time.Normalized(startTime, endTime);
                var value = Mathf.Lerp(1f, 0f, factor);
                _textureRendersList[argIndex].opacityValue = value;
                drunkEffectMaterial.SetFloat(String.Format("_Opacity_{0}", argIndex + 1), value);
                yield return null;
            }

            drunkEffectMaterial.SetFloat(String.Format("_Opacity_{0}", argIndex + 1), 0f);
        }
    }
}
