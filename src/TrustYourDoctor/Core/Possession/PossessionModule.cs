/*
 * Drives the possession effect on the visitor currently inside. A creature prefab is instantiated
 * under the character's view and flickered against the character using the glitch-in timings.
 * Later it is flickered out with the glitch-out timings and destroyed. A separate glitch path
 * animates the shared glitch material's noise and color. isTransitioning and transitionCoroutine
 * are shared by every path: a new start is refused while a transition runs, and the Cut methods
 * stop the running coroutine and reset the material. Start must run first, because the other paths
 * read possessionInfo.
 */
using System;
using System.Collections;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using Evdevel.Extensions;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime;
using UnityEngine;
using UnityEngine.Serialization;

namespace TrustYourDoctor.Core.Possession
{

    /// <summary>
    /// Property IDs are resolved once through Shader.PropertyToID, so the material setters below
    /// use cached integers instead of string names.
    /// </summary>
    public static class GlitchKeys
    {
        public static readonly int
            NoiseScale = Shader.PropertyToID("_NoiseScale"),
            Color = Shader.PropertyToID("_Color");
    }

    public class PossessionModule : GameModule
    {
        /// <summary>
        /// Set when a glitch or possession sequence begins and cleared when it finishes or is cut;
        /// StartGlitch and StartPossession refuse to start while it is true.
        /// </summary>
        public bool isTransitioning = false;
        /// <summary>
        /// Visitor process captured by StartPossession; EndPossession plays the exit sequence only
        /// when this and creatureView are both set.
        /// </summary>
        private VisitorProcess possessionProcess;
        private CreatureInfo possessedCreature;
        private GameObject creatureView;

        public CreatureInfo PossessingCreature => possessedCreature;
        public GameObject PossesingCreatureObject => creatureView;

        [FormerlySerializedAs("_possessionInfo")] public PossessionInfo possessionInfo;

        private CharacterView _characterView;
        private CharacterModel _characterModel;

        private Color startPossessionColor;


        /// <summary>
        /// Handle of the running start sequence, so EndPossession and the Cut methods can stop it;
        /// the sequences set it back to null when they finish.
        /// </summary>
        private Coroutine transitionCoroutine;

        public override void Start()
        {
            possessionInfo = Resources.Load<PossessionInfo>("PossessionInfo");
        }

        public bool StartGlitch()
        {
            if (isTransitioning)
            {
                return false;
            }

            isTransitioning = true;
            transitionCoroutine = StartCoroutine(E_StartGlitch());
            return true;
        }

        /// <summary>
        /// Stops the running sequence at once and snaps the material back to zero noise and white,
        /// with no fade.
        /// </summary>
        public void CutGlitch()
        {
            if (transitionCoroutine is not null)
                StopCoroutine(transitionCoroutine);
            possessionInfo.glitchMaterial.SetFloat(GlitchKeys.NoiseScale, 0.0f);
            possessionInfo.glitchMaterial.SetColor(GlitchKeys.Color, Color.white);
            isTransitioning = false;
        }

        /// <summary>
        /// Resets the shared material when the module ends, so noise or tint from an interrupted
        /// sequence is not left on it; unlike the Cut methods, it first checks that the asset and
        /// material exist.
        /// </summary>
        public override void End()
        {
            if (possessionInfo && possessionInfo.glitchMaterial)
            {
                possessionInfo.glitchMaterial.SetFloat(GlitchKeys.NoiseScale, 0.0f);
                possessionInfo.glitchMaterial.SetColor(GlitchKeys.Color, Color.white);
            }
        }

        public void StartPossession(CreatureInfo argCreatureInfo)
        {
            if (!argCreatureInfo.possessionPrefab)
            {
                Debug.LogError($"PossessionPrefab of creature {argCreatureInfo.creatureKey} is not set");
                return;
            }

            VisitorModule visitorModule = GameModulesHandler.GameModules.GetModule<VisitorModule>();
            // Nothing starts while another transition runs or when no visitor is inside.
            if (isTransitioning || !visitorModule.TryGetInsideProcess(out VisitorProcess process))
            {
                return;
            }

            possessionProcess = process;

            possessedCreature = argCreatureInfo;
            // The visitor is cast with as, so _characterModel is null when the visitor is not a
            // CharacterModel.
            _characterModel = process.Visitor as CharacterModel;
            _characterView = process.CharacterView;
            isTransitioning = true;
            transitionCoroutine = StartCoroutine(E_DoPosssesionSimple(argCreatureInfo));
        }

        public void EndPossession()
        {
            // Stopping the entry first means an end requested mid-entry runs the exit from
            // whatever flicker state was reached.
            if (transitionCoroutine is not null)
                StopCoroutine(transitionCoroutine);
            // isTransitioning is set true only when a creature is possessed, and then only
            // E_EndPossesionSimple clears it again.
            isTransitioning = creatureView && possessionProcess is not null;
            if (creatureView && possessionProcess is not null)
            {
                StartCoroutine(E_EndPossesionSimple());
            }
        }

        public void CutPossession()
        {
            // Clears possessedCreature but not creatureView or possessionProcess, so a later
            // EndPossession can still play the exit sequence.
            if (transitionCoroutine is not null)
                StopCoroutine(transitionCoroutine);
            possessionInfo.glitchMaterial.SetFloat(GlitchKeys.NoiseScale, 0.0f);
            possessionInfo.glitchMaterial.SetColor(GlitchKeys.Color, Color.white);
            possessedCreature = null;
            isTransitioning = false;
        }

        IEnumerator EStartPossession(CreatureInfo argCreatureInfo)
        {
            // Deactivating the prefab before Instantiate makes the copy start inactive, so it
            // appears only when the flicker callback shows it.
            argCreatureInfo.possessionPrefab.SetActive(false);
            creatureView = Instantiate(argCreatureInfo.possessionPrefab, _characterView.transform);
            yield return E_DoGlitch(argCreatureInfo.creatureColor);
        }

        private IEnumerator E_StartGlitch()
        {
            yield return E_DoGlitch(new Color(0.5f, 0.5f, 1f, 1f));
        }

        /// <summary>
        /// Raises the noise to 50 with a white tint, plays the glitch-start sound and flickers the
        /// color per glitchInInfo. Unless keepNoise is set, it then holds for 0.5 s and fades the
        /// noise out over 0.6 s.
        /// </summary>
        IEnumerator E_DoGlitch(Color secondaryColor, bool keepNoise = false)
        {
            // Saved before the color is overwritten, so that EEndPossession can restore it.
            startPossessionColor = possessionInfo.glitchMaterial.GetColor(GlitchKeys.Color);
            possessionInfo.glitchMaterial.SetFloat(GlitchKeys.NoiseScale, 50.0f);
            possessionInfo.glitchMaterial.SetColor(GlitchKeys.Color, Color.white);
            AudioManager.instance.TransitionManager
                .GetSound(AudioManager.instance.references.glitchStart)
                .Play();
            // The view toggle is passed only when a creature view exists, because the toggle
            // dereferences it.
            if (creatureView)
                creatureView.transform.position = _characterView.transform.position;
            yield return E_DoGlitchColor(
                possessionInfo.glitchInInfo,
                secondaryColor,
                possessionInfo.glitchMaterial,
                creatureView ? ToggleCharacterAndCreatureView : null);

            if (keepNoise)
            {
                isTransitioning = false;
                transitionCoroutine = null;
                yield break;
            }

            yield return new WaitForSeconds(0.5f);
            float fadeOutTime = 0.6f;

            float startTime = Time.time;
            while (Time.time - startTime < fadeOutTime)
            {
                float lerpedValue = Mathf.Lerp(1f, 0.0f, Time.time.Normalized(startTime, startTime + fadeOutTime));
                possessionInfo.glitchMaterial.SetFloat(GlitchKeys.NoiseScale, lerpedValue * 50.0f);
                yield return null;
            }

            // The loop exits on the first frame past the window, before the lerp reaches 0, so the
            // final value is set explicitly.
            possessionInfo.glitchMaterial.SetFloat(GlitchKeys.NoiseScale, 0.0f);
            isTransitioning = false;
            transitionCoroutine = null;
        }


        private IEnumerator E_DoGlitchColor(PossessionInfo.GlitchInfo glitchInfo,
            Color secondaryColor, Material glitchMaterial, Action<bool> CallbackForIsMain = null)
        {
            for (int i = 0; i < glitchInfo.glitchCount; i++)
            {
                bool isMain = i % 2 == 0;
                CallbackForIsMain?.Invoke(isMain);
                // The curve sample splits glitchTime between the two kinds of step: for glitchTime
                // 1 and a sample of 0.25, a main step waits 0.75 s and a secondary step waits 0.25
                // s.
                float lerpedValue = glitchInfo.glitchCurve.Evaluate(i.Normalized(0, glitchInfo.glitchCount));
                float glitchTime = isMain
                    ? (1.0f - lerpedValue) * glitchInfo.glitchTime
                    : lerpedValue * glitchInfo.glitchTime;
                Color newColor = isMain ? new Color(1, 1, 1) : secondaryColor;
                glitchMaterial.SetColor(GlitchKeys.Color, newColor);
                yield return new WaitForSeconds(glitchTime);
            }
        }

        /// <summary>
        /// Entry flicker without material effects: the creature view is created under the character
        /// view and aligned with it, then shown on odd steps and hidden on even steps.
        /// </summary>
        private IEnumerator E_DoPosssesionSimple(CreatureInfo argCreatureInfo)
        {
            AudioManager.instance.TransitionManager
                .GetSound(AudioManager.instance.references.glitchStart)
                .Play();
            creatureView =
                Instantiate(argCreatureInfo.possessionPrefab, _characterView.transform);
            creatureView.transform.position = _characterView.transform.position;
            // The last step decides what stays visible: with glitchCount 4 the final index is 3
            // (odd), so the creature stays shown; with 5 the final index is 4, so the character
            // stays shown.
            for (int i = 0; i < possessionInfo.glitchInInfo.glitchCount; i++)
            {
                bool isMain = i % 2 == 0;
                ToggleCharacterAndCreatureView(isMain);
                float lerpedValue = possessionInfo.glitchInInfo.glitchCurve.Evaluate(
                    i.Normalized(0, possessionInfo.glitchInInfo.glitchCount));
                float glitchTime = isMain
                    ? (1.0f - lerpedValue) * possessionInfo.glitchInInfo.glitchTime
                    : lerpedValue * possessionInfo.glitchInInfo.glitchTime;
                yield return new WaitForSeconds(glitchTime);
            }

            isTransitioning = false;
            transitionCoroutine = null;
        }

        /// <summary>
        /// Exit flicker with the glitchOutInfo timings. It is not stored in transitionCoroutine, so
        /// the Cut methods cannot stop it.
        /// </summary>
        private IEnumerator E_EndPossesionSimple()
        {
            AudioManager.instance.PlayOneShot(AudioManager.instance.references.glitchEnd);
            // An odd glitchCount ends on an even index, which leaves the character Present when
            // the creature view is destroyed.
            for (int i = 0; i < possessionInfo.glitchOutInfo.glitchCount; i++)
            {
                bool isMain = i % 2 == 0;
                ToggleCharacterAndCreatureView(isMain);
                float lerpedValue = possessionInfo.glitchOutInfo.glitchCurve.Evaluate(
                    i.Normalized(0, possessionInfo.glitchOutInfo.glitchCount));
                float glitchTime = isMain
                    ? (1.0f - lerpedValue) * possessionInfo.glitchOutInfo.glitchTime
                    : lerpedValue * possessionInfo.glitchOutInfo.glitchTime;
                yield return new WaitForSeconds(glitchTime);
            }

            possessedCreature = null;
            Destroy(creatureView);
            creatureView = null;
            isTransitioning = false;
        }

        /// <summary>
        /// Main steps show the character and hide the creature, and other steps do the reverse;
        /// both creatureView and _characterModel must be set.
        /// </summary>
        private void ToggleCharacterAndCreatureView(bool isMain)
        {
            creatureView.SetActive(!isMain);
            _characterModel.SetVisibilityState(isMain
                ? CharacterView.VisibilityState.Present
                : CharacterView.VisibilityState.Hidden);
        }

        /// <summary>
        /// Material-driven exit: flicker per glitchOutInfo, hold 0.2 s, fade the noise over 0.2 s,
        /// then restore the color saved by E_DoGlitch and destroy the creature view.
        /// </summary>
        private IEnumerator EEndPossession()
        {
            possessionInfo.glitchMaterial.SetFloat(GlitchKeys.NoiseScale, 50.0f);
            possessionInfo.glitchMaterial.SetColor(GlitchKeys.Color, Color.white);

            AudioManager.instance.PlayOneShot(AudioManager.instance.references.glitchEnd);

            creatureView.transform.position = _characterView.transform.position;

            yield return E_DoGlitchColor(
                possessionInfo.glitchOutInfo,
                new Color(0.5f, 0.5f, 1f, 1f),
                possessionInfo.glitchMaterial,
                ToggleCharacterAndCreatureView);
            yield return new WaitForSeconds(0.2f);
            float fadeOutTime = 0.2f;
            float startTime = Time.time;
            while (Time.time - startTime < fadeOutTime)
            {
                float lerpedValue = Mathf.Lerp(1f, 0.0f, Time.time.Normalized(startTime, startTime + fadeOutTime));
                possessionInfo.glitchMaterial.SetFloat(GlitchKeys.NoiseScale, lerpedValue * 50.0f);
                yield return null;
            }

            possessionInfo.glitchMaterial.SetFloat(GlitchKeys.NoiseScale, 0.0f);
            possessionInfo.glitchMaterial.SetColor(GlitchKeys.Color, startPossessionColor);
            possessedCreature = null;
            Destroy(creatureView);
            creatureView = null;
            isTransitioning = false;
        }
    }
}
