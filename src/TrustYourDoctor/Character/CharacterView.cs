/*
 * Unity component that shows one character. It holds the Spine animator, cloth layer, silhouette
 * eyes and symptom containers, and tints the Spine materials through a SpineMaterialGroup so the
 * character is drawn normally or as a dark silhouette. InitializeCharacter must run first, because
 * it builds the material group and the CharacterPresenter that most other methods use. The
 * presenter drives visibility, score and fades. SetCharacterDefinition crossfades to another set
 * of parts and then asks the presenter to reapply visibility.
 */
using System;
using System.Collections;
using MiteZa.Extensions;
using DG.Tweening;
using Evdevel.Extensions;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.Runtime.Level;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering;
using SymptomContainer = TrustYourDoctor.Core.Symptoms.SymptomContainer;

namespace TrustYourDoctor.Character
{
    public class CharacterView : MonoBehaviour
    {
        /// <summary>
        /// Present and Hidden share the values of Character and None, so code that compares against
        /// one also matches the other.
        /// </summary>
        public enum VisibilityState
        {
            None,
            Silhouette,
            Character,
            Naked,
            BackSilhouette,
            Present = Character,
            Hidden = None,
        }

        [Header("Components")]
        [SerializeField]
        private GameObject fishmanSilhouette;

        [SerializeField]
        private Animator mainPatientAnimator;

        [SerializeField]
        private GameObject clothPatientImage;

        [SerializeField]
        private GameObject silhouetteEyes;

        [SerializeField]
        private Material[] spineMaterials;

        /// <summary>
        /// Created in InitializeCharacter. OnDestroy and SetCharacterDefinition accept it still
        /// being null.
        /// </summary>
        private CharacterPresenter _presenter;
        private SpineMaterialGroup _characterMatGroup;
        public SpineMaterialGroup MaterialGroup => _characterMatGroup;
        public SymptomContainer[] symptomContainers;
        public Animator CharacterAnimator => mainPatientAnimator;
        public GameObject PatientImage => mainPatientAnimator.gameObject;
        public GameObject SilhouetteEyes => silhouetteEyes;

        public Transform syringePoint;
        /// <summary>
        /// True only when a cloth object is assigned.
        /// </summary>
        public bool CanUndress => clothPatientImage;

        /// <summary>
        /// Set by the presenter when a death, killer or fishman animation finishes.
        /// </summary>
        [HideInInspector]
        public bool visuallyDead = false;
        
        //Consts
        private static readonly Color SilhouetteColor = UnityExtensions.HexToColor("170E1D");

        /// <summary>
        /// The fill range 0.35 to 1 means SetFillAmount(1) writes phase 1 (full silhouette tint)
        /// and SetFillAmount(0) writes phase 0.35. A secondary character starts at alpha 0,
        /// invisible until something fades it in.
        /// </summary>
        public void InitializeCharacter(CharacterModel argCharacterModel, bool asSecondary = false)
        {
            CaptureSpineMaterials();

            _characterMatGroup.SetFillRange(0.35f, 1f);
            _characterMatGroup.SetFillColor(SilhouetteColor);
            _characterMatGroup.SetAlpha(asSecondary ? 0f : 1f);
            _presenter = new CharacterPresenter(argCharacterModel, this);

            if (asSecondary)
            {
                _presenter.InitAsSecondary();
                return;
            }

            _presenter.Init();
        }

        /// <summary>
        /// Kills tweens targeted at this view without completing them. The fill amount is reset
        /// because the tinted materials can be shared, so a fill left on them would outlast this
        /// object.
        /// </summary>
        public void OnDestroy()
        {
            DOTween.Kill(this, false);
            _presenter?.Dispose();
            _characterMatGroup.SetFillAmount(0f);
        }

        public void Arrive()
        {
            CharacterComePath.Instance.StartComeAnimation();
        }

        public void Leave()
        {
            CharacterComePath.Instance.StartLeaveAnimation();
        }

        /// <summary>
        /// Uses the serialized material list when it has entries. Otherwise it collects materials
        /// from the animator's renderers, with shadows turned off.
        /// </summary>
        private void CaptureSpineMaterials()
        {
            this._characterMatGroup = spineMaterials.IsNullOrEmpty()
                ? new SpineMaterialGroup(mainPatientAnimator, false)
                : new SpineMaterialGroup(spineMaterials);
        }

        public void SetTreatmentScore(float score)
        {
            mainPatientAnimator.SetFloat("Score", score);
        }

        public void SetSymptom(Symptom argSymptom)
        {
            foreach (var container in symptomContainers)
            {
                if (!container)
                {
                    continue;
                }

                // Every valid container gets the symptom and decides itself whether to activate.
                // The model is passed as PatientModel, which gives null for other models.
                container.TryActivate(argSymptom, _presenter.Model as PatientModel);
            }
        }

        public void DeactivateSymptom(Symptom argSyptom)
        {
            foreach (var container in symptomContainers)
            {
                if (!container)
                {
                    continue;
                }

                container.Deactivate(argSyptom);
            }
        }

        public void IndirectSetVisibility(VisibilityState argVisibilityState)
        {
            _presenter.SetVisibility(argVisibilityState);
        }

        /// <summary>
        /// None hides every part. Any other state shows the cloth unless the state is Naked. It
        /// takes the silhouette branch for Silhouette, for BackSilhouette, or whenever the light is
        /// off.
        /// </summary>
        public void SetVisibility(VisibilityState argVisibilityState, bool isLit)
        {
            switch (argVisibilityState)
            {
                case VisibilityState.None:
                    mainPatientAnimator.gameObject.SetActive(false);
                    fishmanSilhouette?.SetActive(false);
                    silhouetteEyes.SetActive(false);
                    if (clothPatientImage)
                    {
                        clothPatientImage.SetActive(false);
                    }

                    break;
                default:
                {
                    if (clothPatientImage)
                    {
                        clothPatientImage.SetActive(argVisibilityState != VisibilityState.Naked);
                    }

                    // For example, Character with the light off gives a fully tinted character
                    // with eyes showing. BackSilhouette also tints but hides the eyes.
                    if (argVisibilityState is VisibilityState.BackSilhouette or VisibilityState.Silhouette || !isLit)
                    {
                        _characterMatGroup.SetFillAmount(1f);
                        silhouetteEyes.SetActive(argVisibilityState != VisibilityState.BackSilhouette);
                        bool asFishman = _presenter.IsFullFishman && !_presenter.IsFishmanHealed;
                        // For an unhealed full fishman seen from the back, the animator object is
                        // hidden and the separate fishman silhouette is shown in its place.
                        mainPatientAnimator.gameObject.SetActive(argVisibilityState != VisibilityState.BackSilhouette || !asFishman);
                        fishmanSilhouette?.SetActive(argVisibilityState == VisibilityState.BackSilhouette && asFishman);
                    }
                    else
                    {
                        _characterMatGroup.SetFillAmount(0f);
                        silhouetteEyes.SetActive(false);
                        fishmanSilhouette?.SetActive(false);
                        mainPatientAnimator.gameObject.SetActive(true);
                    }

                    break;
                }
            }
        }

        public CharacterDefinition GetCharacterDefinition()
        {
            return new CharacterDefinition
            {
                animator = mainPatientAnimator,
                cloth = clothPatientImage,
                eyes = silhouetteEyes,
                syringePoint = syringePoint,
                spineMaterials = spineMaterials
            };
        }

        /// <summary>
        /// If the definition uses the current animator there is nothing to swap, so onComplete runs
        /// at once. Otherwise the new animator is activated first so it is visible during the
        /// crossfade. The old one is deactivated and the fields are replaced only once the fade
        /// ends.
        /// </summary>
        public void SetCharacterDefinition(CharacterDefinition otherCharacterDef, float argTime, Action onComplete = null)
        {
            if (otherCharacterDef.animator == mainPatientAnimator)
            {
                onComplete?.Invoke();
                return;
            }

            otherCharacterDef.animator.gameObject.SetActive(true);
            StartCoroutine(ESetCharacterDefinition(otherCharacterDef, argTime, () =>
            {
                mainPatientAnimator.gameObject.SetActive(false);

                mainPatientAnimator = otherCharacterDef.animator;
                spineMaterials = otherCharacterDef.spineMaterials;
                clothPatientImage = otherCharacterDef.cloth;
                silhouetteEyes = otherCharacterDef.eyes;
                // A definition with no syringe point keeps the current one.
                if (otherCharacterDef.syringePoint)
                {
                    this.syringePoint =  otherCharacterDef.syringePoint;
                }

                // The material group is rebuilt from the new parts and gets the same fill range as
                // at initialization. The presenter then redraws the current visibility state on
                // them.
                CaptureSpineMaterials();

                _characterMatGroup.SetFillRange(0.35f, 1f);
                _presenter?.UpdateVisibility();
                onComplete?.Invoke();
            }));
        }

        /// <summary>
        /// Fades the new animator's materials in while the current group fades out, with the old
        /// alpha always the complement of the new. Both end exactly at 1 and 0.
        /// </summary>
        private IEnumerator ESetCharacterDefinition(CharacterDefinition alternateCharacterDef,
            float argTime,
            Action EndCallback)
        {
            // Before InitializeCharacter there is no material group to fade, so the swap finishes
            // at once.
            if (_characterMatGroup == null)
            {
                EndCallback?.Invoke();
                yield break;
            }

            SpineMaterialGroup newCharacterDefinitionMaterialGroup
                = new SpineMaterialGroup(alternateCharacterDef.animator, false);

            _characterMatGroup.SetFillRange(0.35f, 1f);

            float startTime = Time.time;
            float endTime = startTime + argTime;
            // With argTime 0 the loop never runs, and the final alpha values below are set at
            // once.
            while (Time.time < endTime)
            {
                var alpha = Time.time.Normalized(startTime, endTime);
                newCharacterDefinitionMaterialGroup.SetAlpha(alpha);
                _characterMatGroup.SetAlpha(1 - alpha);
                yield return null;
            }

            newCharacterDefinitionMaterialGroup.SetAlpha(1);
            _characterMatGroup.SetAlpha(0);
            EndCallback?.Invoke();
        }

        public Tween FadeOut(float duration)
        {
            return Fade(0f, duration);
        }

        public Tween FadeIn(float duration)
        {
            return Fade(1f, duration);
        }

        /// <summary>
        /// Returns null once the view is destroyed. Other tweens on this view are killed first, so
        /// a new fade replaces one in progress. The tween starts from the group's last set alpha
        /// and applies the same alpha to every sprite under the silhouette eyes.
        /// </summary>
        private Tween Fade(float target, float duration)
        {
            if (!this)
            {
                return null;
            }

            DOTween.Kill(this, false);
            float alpha = _characterMatGroup.GetAlpha();

            SpriteRenderer[] eyes = SilhouetteEyes?.GetComponentsInChildren<SpriteRenderer>();
            Action<float> updateEyes = eyes.IsNullOrEmpty()
                ? _ => { }
                : x => eyes.ForEach(sr => { sr.color = sr.color.SetAlpha(x); });

            return DOTween.To(() => alpha, x =>
                {
                    alpha = x;
                    _characterMatGroup.SetAlpha(x);
                    updateEyes(x);
                }, target, duration)
                .SetTarget(this);
        }

        /// <summary>
        /// Does nothing unless the animator has a SkeletonMecanim. After the skin change, slots are
        /// reset to the setup pose and the skeleton is updated with zero time so the new skin shows
        /// at once.
        /// </summary>
        public void SetSkin(string skin)
        {
            if (mainPatientAnimator.TryGetComponent(out SkeletonMecanim skeletonMecanim))
            {
                skeletonMecanim.Skeleton.SetSkin(skin);
                skeletonMecanim.Skeleton.SetSlotsToSetupPose();
                skeletonMecanim.Update(0);
            }
        }
    }
}
