/*
 * Sets fill color, fill phase and total alpha on every material that draws a Spine character, so
 * the whole character can be tinted or faded as one. Materials come either from the renderers on a
 * game object or from an explicit array. Fill amounts are mapped into the phase range given to
 * SetFillRange.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering;

namespace TrustYourDoctor.Character
{
    public class SpineMaterialGroup
    {
        /// <summary>
        /// The shader property names are turned into IDs once and shared by all groups.
        /// </summary>
        private static readonly int FillColorKey = Shader.PropertyToID("_FillColor");
        private static readonly int FillPhaseKey = Shader.PropertyToID("_FillPhase");
        private static readonly int FillAlphaKey = Shader.PropertyToID("_TotalAlpha");

        /// <summary>
        /// Both are 0 until SetFillRange is called, so any earlier SetFillAmount writes phase 0.
        /// </summary>
        private float minFill;
        private float maxFill;
        private readonly Material[] materials;
        /// <summary>
        /// The last value passed to SetAlpha, kept because shader values are not read back. It
        /// starts at 0.
        /// </summary>
        private float alpha;

        /// <summary>
        /// With a SkeletonRenderSeparator, materials come from each part renderer. Otherwise they
        /// come from the object's own MeshRenderer. The shadow mode is set on each renderer
        /// visited, as a side effect.
        /// </summary>
        public SpineMaterialGroup(GameObject gameObject, bool castShadows)
        {
            ShadowCastingMode shadowMode = castShadows ? ShadowCastingMode.On : ShadowCastingMode.Off;
            var tryGetComponent = gameObject.TryGetComponent<SkeletonRenderSeparator>(out var tRenderSeparator);

            IEnumerable<Material> mats;
            if (tryGetComponent)
            {
                mats = tRenderSeparator.partsRenderers.SelectMany(pr =>
                {
                    var meshRenderer = pr.GetComponent<MeshRenderer>();
                    meshRenderer.shadowCastingMode = shadowMode;
                    return meshRenderer.sharedMaterials;
                });
            }
            else
            {
                var meshRenderer = gameObject.GetComponent<MeshRenderer>();
                meshRenderer.shadowCastingMode = shadowMode;
                mats = meshRenderer.sharedMaterials;
            }


            // ToArray runs the lazy SelectMany, so shadow modes are applied here in the
            // constructor. Null entries are dropped and duplicates removed, so each shared
            // material is written once per call.
            this.materials = mats
                .Where(m => m)
                .Distinct()
                .ToArray();
        }

        public SpineMaterialGroup(Component component, bool castShadows) : this(component.gameObject, castShadows)
        {
        }

        public SpineMaterialGroup(Material[] materials)
        {
            this.materials = materials;
        }

        public void SetFillColor(Color color)
        {
            foreach (var mat in materials)
            {
                mat.SetColor(FillColorKey, color);
            }
        }

        public float GetAlpha()
        {
            return alpha;
        }

        public void SetAlpha(float tAlpha)
        {
            alpha = tAlpha;
            foreach (var mat in materials)
            {
                mat.SetFloat(FillAlphaKey, tAlpha);
            }
        }

        public void SetFillAmount(float amount)
        {
            // LerpUnclamped lets amounts outside 0 to 1 reach beyond the range. With the range
            // 0.35 to 1, an amount of 0.5 gives phase 0.675.
            float phase = Mathf.LerpUnclamped(minFill, maxFill, amount);
            foreach (var mat in materials)
            {
                mat.SetFloat(FillPhaseKey, phase);
            }
        }

        public void SetFillRange(float min, float max)
        {
            minFill = min;
            maxFill = max;
        }
    }
}
