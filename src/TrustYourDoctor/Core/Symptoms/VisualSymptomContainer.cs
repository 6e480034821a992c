using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core;
using MiteZa.Extensions;
using FMODUnity;
using Evdevel.Extensions;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.InterationSystem;
using UnityEngine;

namespace TrustYourDoctor.Core.Symptoms
{
    /// <summary>
    /// Shows one symptom on a character's body. When TryActivate receives this container's symptom,
    /// it hides every body-part view, picks one at random, assigns the symptom to it and begins it.
    /// Without tools, parts not under clothing are preferred. Score changes recolor the active
    /// renderers from a tint gradient. Deactivation fades their alpha from the last tint over
    /// frames. OnDestroy releases every part that is still shown.
    /// </summary>
    public class VisualSymptomContainer : SymptomContainer
    {
        [SerializeField]
        private SymptomBodyPart[] symptomViews;

        [SerializeField]
        private TintGradientInfo tintGradientInfo;

        private const float FadeOutDuration = 1f;

        public Symptom symptom;

        /// <summary>
        /// Renderers of parts that have a symptom assigned, with missing SpriteRenderers filtered
        /// out by Unity object truthiness.
        /// </summary>
        private IEnumerable<SpriteRenderer> ActiveSymptomRenderers => (from s in symptomViews where s.assignedSymptom select s.GetComponent<SpriteRenderer>()).Where((SpriteRenderer sr) => sr);

        private Color _symptomColor;

        public override SymptomBodyPart[] ControlledBodyParts => symptomViews;

        public void Show()
        {
            symptomViews.ForEach(delegate (SymptomBodyPart x)
            {
                x.gameObject.SetActive(false);
            });
            SymptomBodyPart symptomBodyPart;
            // With any tool, any part may be picked, including ones under clothing.
            if (Singleton<GameInventories>.Instance.toolBox.HasAnyTool)
            {
                symptomBodyPart = symptomViews.RandomElement();
            }
            else
            {
                // Without tools, an uncovered part is preferred; if none exists, any part is used.
                symptomBodyPart = symptomViews.RandomFirstOrDefault((SymptomBodyPart p) => !p.UnderCloth);
                if (!symptomBodyPart)
                {
                    symptomBodyPart = symptomViews.RandomElement();
                }
            }
            symptomBodyPart.assignedSymptom = symptom;
            symptomBodyPart.Begin();
        }

        private void OnDestroy()
        {
            SymptomBodyPart[] array = symptomViews;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].Shown)
                {
                    array[i].Release();
                }
            }
        }

        private TintGradientInfo gradientInfo;

        public override void TryActivate(Symptom symptom, PatientModel patientModel)
        {
            // The double negation means "same symptom"; requests for other symptoms are ignored.
            if (!(this.symptom != symptom))
            {
                // "is null" tests only the C# reference. When nothing is serialized, the default
                // gradient is loaded from Resources.
                if (tintGradientInfo is null)
                {
                    tintGradientInfo = Resources.Load<TintGradientInfo>("Illnesses/Default_SymptomTintGradientInfo");
                }
                Show();
                base.TryActivate(symptom, patientModel);
            }
        }

        public override void Deactivate(Symptom symptom)
        {
            // Same symptom check as TryActivate; other symptoms leave this container untouched.
            if (!(this.symptom != symptom))
            {
                Debug.Log("Deactivating " + gameObject.name, gameObject);
                SpriteRenderer[] array = ActiveSymptomRenderers.ToArray();
                // Nothing to fade when no part has a renderer.
                if (!array.IsNullOrEmpty())
                {
                    StartCoroutine(E_FadeSymptomsAll(array));
                }
            }
        }

        /// <summary>
        /// This overload fades without checking which symptom is meant.
        /// </summary>
        protected override void Deactivate()
        {
            SpriteRenderer[] array = ActiveSymptomRenderers.ToArray();
            if (!array.IsNullOrEmpty())
            {
                StartCoroutine(E_FadeSymptomsAll(array));
            }
        }

        private IEnumerator E_FadeSymptomsAll(IEnumerable<SpriteRenderer> activeSymptoms)
        {
            // At 1 alpha per second, a tint starting at alpha 1 fades out in about a second. If
            // _symptomColor was never set, its default alpha is 0 and the loop ends at once.
            float delta = 1f;
            Color color = _symptomColor;
            while (color.a > 0f)
            {
                color.a -= delta * Time.deltaTime;
                // The frame is yielded before the color is written, so the first visible write
                // already has the reduced alpha.
                yield return null;
                foreach (SpriteRenderer item in activeSymptoms)
                {
                    item.color = color;
                }
            }
        }

        protected override void OnScoreChanged(float argScore)
        {
            SetSymptomsColor(argScore);
            // The tint is applied before the base class handles the score.
            base.OnScoreChanged(argScore);
        }

        private void SetSymptomsColor(float treatmentScore)
        {
            // While inactive, both the renderers and _symptomColor keep their previous tint.
            if (active)
            {
                // The score passes through Normalized with bounds -3 and 3 before it samples the
                // gradient.
                var t = treatmentScore.Normalized(-3, 3);
                _symptomColor = tintGradientInfo.Evaluate(t);
                foreach (SpriteRenderer item in ActiveSymptomRenderers)
                {
                    item.color = _symptomColor;
                }
            }
        }
    }
}
