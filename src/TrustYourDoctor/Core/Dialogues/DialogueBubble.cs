/*
 * Animates one dialogue bubble in two stages: a connector fills first, and once it reaches
 * bubbleAppearsAt the bubble image starts filling, then the optional callback runs. Both stages
 * run as coroutines on the game module manager, and their handles are kept so Appear_Immediate and
 * OnDestroy can stop them. A click handler on the bubble's button, a fade-out and a typewriter
 * text tween are separate tools the scroll view calls on the same bubble.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using MiteZa.GameModules;
using TrustYourDoctor.TextSystem;
using FMODUnity;
using FMOD.Studio;
using TrustYourDoctor.Core.PatientAcceptance;

namespace TrustYourDoctor.Core.Dialogues
{
    public class DialogueBubble: MonoBehaviour
    {

        #region tools
        /// <summary>
        /// Splits the requested time so that connector and bubble together take exactly that long.
        /// For 0.36 s each fill lasts 0.2 s; the bubble starts at 0.16 s and is full at 0.36 s.
        /// </summary>
        float FillDurationFromTime(float time) => time / (1 + bubbleAppearsAt);
        /// <summary>
        /// Coroutines run on the manager rather than on this object, so StopRoutines must end them
        /// explicitly.
        /// </summary>
        Coroutine StartCoroutineSafe(IEnumerator routineEnumerator) => GameModuleManager.Instance.StartCoroutine(routineEnumerator);
        #endregion

        const float connectionAppearDuration = 0.2f;
        const float bubbleAppearsAt = 0.8f;
        const float bubbleFadeOutDuration = 1.2f;
        const float defaultAppearDuration = 0.35999998f;

        #region fields
        [SerializeField] private FMODUnity.EventReference popupSound = new()
        { Guid = FMOD.GUID.Parse("{66d62b2e-6343-4946-8849-9ee1f3bcf63b}") };
        [SerializeField] ManipulatedText manipulatedText;
        [SerializeField] Image bubbleImage;
        [SerializeField] public Decorator.Connector connector;
        #endregion

        /// <summary>
        /// Handles of the running fill coroutines, nulled when each one finishes.
        /// </summary>
        Coroutine c_Connect, c_Appear;

        #region handling
        public void Appear(float appearDuration = defaultAppearDuration, Action onAppear = null)
        {
            c_Connect = StartCoroutineSafe(E_Connect(appearDuration, onAppear));
        }

        public void RegisterBubbleClick(UnityEngine.Events.UnityAction action)
        {
            if (!bubbleImage) return;

            Button button = bubbleImage.GetComponent<Button>();

            // Listeners are removed first, so registering again replaces the previous handler
            // rather than adding a second one.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(action);
        }

        public void UnRegisterBubbleClick()
        {
            if (!bubbleImage) return;

            Button button = bubbleImage.GetComponent<Button>();

            button.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// The fill routines are stopped first so they cannot lower the fill after it is set to 1.
        /// The onAppear callback of a stopped routine never runs.
        /// </summary>
        public void Appear_Immediate()
        {
            StopRoutines();
            connector?.SetFill(1);
            bubbleImage.fillAmount = 1;
        }

        public void Hide_Immediate()
        {
            connector?.SetFill(0);
            bubbleImage.fillAmount = 0;
        }
        /// <summary>
        /// The tween always starts from alpha 1, whatever the current alpha is. It targets this
        /// object so that DOTween.Kill in OnDestroy stops it.
        /// </summary>
        public void Hide_FadeOut(float duration = bubbleFadeOutDuration, Action onHidden = null)
        {
            if (!TryGetComponent(out CanvasGroup canvasGroup))
                canvasGroup = gameObject.AddComponent<CanvasGroup>();

            float alpha = 1;

            DOTween.To(() => alpha, f => canvasGroup.alpha = alpha = f, 0, duration)
                .OnComplete(() => onHidden?.Invoke())
                .SetTarget(this);
        }

        public void DoTypewriter(string twTarget, float typeWriterDuration, Action onAppear = null)
        {
            string beginText = string.Empty;

            // A string tween from empty to the target reveals characters at a linear rate over the
            // duration.
            var tween = DOTween.To(() => beginText, t => { beginText = t; manipulatedText.SetText(t); }, twTarget, typeWriterDuration)
                .SetEase(Ease.Linear);
            if (onAppear != null)
                tween.OnComplete(() => onAppear.Invoke());
        }

        public void SetText(string txt) => this.manipulatedText.SetText(txt);
        #endregion

        #region enumerators
        IEnumerator E_Connect(float appearDuration, Action onAppear)
        {
            if (connector)
            {
                // Fill gained per second; for an appear time of 0.36 s the fill duration is 0.2 s,
                // so delta is 5.
                float delta = (1f / FillDurationFromTime(appearDuration));
                float fill = 0;
                bool appear = false;

                while (fill < 1)
                {
                    fill += delta * Time.deltaTime;

                    connector.SetFill(fill);

                    // The flag makes sure the bubble stage is started only once, even though fill
                    // stays above the threshold on later frames.
                    if (!appear && fill >= bubbleAppearsAt)
                    {
                        appear = true;
                        c_Appear = StartCoroutineSafe(E_Bubble(appearDuration, onAppear));
                    }

                    yield return null;
                }
            }
            else
            {
                // Without a connector the bubble starts at once, so the whole animation takes only
                // the single fill duration.
                c_Appear = StartCoroutineSafe(E_Bubble(appearDuration, onAppear));
            }

            c_Connect = null;
        }
        IEnumerator E_Bubble(float appearDuration, Action onAppear)
        {
            float delta = (1f / FillDurationFromTime(appearDuration));
            float fill = 0;

            // The popup sound plays only while a visitor process is running, and it plays at that
            // visitor's character position.
            if(!popupSound.IsNull)
            {
                if (GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess<VisitorProcess>(out var visitor))
                    AudioManager.instance.PlayOneShot(popupSound, visitor.CharacterView.transform.position);
            }

            while (fill < 1)
            {
                fill += delta * Time.deltaTime;

                bubbleImage.fillAmount = fill;

                yield return null;
            }

            // Runs only after a full fill; stopping the routine skips this callback.
            onAppear?.Invoke();

            c_Appear = null;
        }
        #endregion

        private void OnDestroy()
        {
            StopRoutines();
            DOTween.Kill(this);
        }
        private void StopRoutines()
        {
            // The manager may already be gone during teardown, so its presence is checked before
            // stopping coroutines on it.
            if(GameModuleManager.Instance)
            {
                if (c_Appear != null)
                    GameModuleManager.Instance.StopCoroutine(c_Appear);

                if (c_Connect != null)
                    GameModuleManager.Instance.StopCoroutine(c_Connect);
            }
        }
    }
}
