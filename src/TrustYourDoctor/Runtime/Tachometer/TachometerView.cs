/*
 * Drives a treatment-score gauge made of a needle rotated on its local X axis and a scrolling
 * strip of localized score labels. Start builds one label for each whole score from -3 to 3 plus a
 * blank label. It then follows the treatment score of the patient inside, including one who is
 * already inside when the view starts. Each score change tweens the needle and scrolls the strip
 * to the matching label over one second, and plays a sound when the value differs from the last
 * one. When the patient leaves, the gauge returns to zero with the blank label.
 */
using System.Collections.Generic;
using com.MiteZa.Misc;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using DG.Tweening;
using TMPro;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.Tachometer
{
    public class TachometerView : MonoBehaviour
    {
        [SerializeField] private TMP_Text degreesText;
        [SerializeField] private Pool<TachometerValue> valuePool;
        [SerializeField] private RectTransform valuesContainer;
        [SerializeField] private ScrollRect valuesScroll;
        [SerializeField] private Transform arrow;

        [SerializeField] private float minXRotation;
        [SerializeField] private float maxXRotation;

        /// <summary>
        /// This starts far outside the score range, so the very first update always plays the move
        /// sound.
        /// </summary>
        private float previousValue = -9999;

        private Dictionary<int, TachometerValue> valuesDictionary;
        private TachometerValue emptyValue;

        private void Start()
        {
            Initialize(-3, 3);
            GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.VisitorArrived += HandleVisitorArrived;
            GameModulesHandler.GameModules.GetModule<EventGameModule>().VisitorEventBus.VisitorLeft += HandleVisitorLeft;
            if (GameModulesHandler.GameModules.GetModule<VisitorModule>().TryGetInsideProcess(out VisitorProcess argInProcess))
                HandleVisitorArrived(argInProcess.Visitor);
        }

        private void OnDestroy()
        {
            if (!GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventModl)) return;
                
            eventModl.VisitorEventBus.VisitorArrived -= HandleVisitorArrived;
            eventModl.VisitorEventBus.VisitorLeft -= HandleVisitorLeft;
        }

        public void Initialize(int minValue, int maxValue)
        {
            // The capacity is (maxValue - minValue + 1) entries plus one spare slot; for -3..3
            // that is 8.
            valuesDictionary = new Dictionary<int, TachometerValue>(maxValue - minValue + 2);
            var degText = "";
            // Earlier labels go back to the pool before the new range is built.
            valuePool.ReleaseAll();
            for (int i = minValue; i <= maxValue; i++)
            {
                var entry = valuePool.GetNext();
                entry.localizer.SetKey(TreatmentUtils.TreatmentScoreAsLocalizationKey(i));
                valuesDictionary.Add(i, entry);
                // Non-negative numbers get a leading space to match the width of a minus sign,
                // giving "-3 -2 -1  0  1  2  3 ".
                degText += i < 0 ? i.ToString() + " " : " " + i.ToString() + " ";
            }
            
            // The blank label is used when no patient is being scored and when a score has no
            // matching entry.
            emptyValue = valuePool.GetNext();
            emptyValue.localizer.SetKey(string.Empty);
            degreesText.text = degText;

            UpdateHandle(0, emptyValue);
        }

        private void HandleVisitorArrived(IVisitor visitor)
        {
            if (visitor is PatientModel pm)
            {
                // This is subscribed here and removed in HandleVisitorLeft. The current score is
                // drawn at once, so the gauge does not wait for the next change.
                pm.TreatmentModel.OnScoreChanged += UpdateHandle;
                UpdateHandle(pm.TreatmentModel.TreatmentScore);
            }
        }

        private void UpdateHandle(float argTreatmentScore)
        {
            // The clamp bounds match the -3..3 range built in Start. The int cast truncates toward
            // zero, so 1.7 selects the 1 label and -1.7 selects the -1 label.
            var clampedTreatScore = Mathf.Clamp(argTreatmentScore, -3, 3);
            UpdateHandle(clampedTreatScore, valuesDictionary.TryGetValue((int)clampedTreatScore, out var argTarget) ? argTarget : emptyValue);
        }

        private void UpdateHandle(float argTreatmentScore, TachometerValue argTargetValue)
        {
            var final = Vector3.zero;
            var localEulerRot = arrow.localRotation.eulerAngles;
            // Scores map linearly onto the X angle while Y and Z are kept. With maxXRotation at
            // 90, a score of 1.5 gives 45. A negative score takes |score|/3 of minXRotation, so
            // -1.5 with minXRotation at -90 gives -45. Scores at or beyond ±3 use the limits.
            if (argTreatmentScore > 0 && argTreatmentScore < 3)
            {
                var normalizedScore = maxXRotation / 3 * argTreatmentScore;
                final = new Vector3(normalizedScore, localEulerRot.y, localEulerRot.z);
            }
            else if (argTreatmentScore >= 3)
            {
                final = new Vector3(maxXRotation, localEulerRot.y, localEulerRot.z);
            }
            else if (argTreatmentScore < 0 && argTreatmentScore > -3)
            {
                var normalizedScore = -(minXRotation / 3 * argTreatmentScore);
                final = new Vector3(normalizedScore, localEulerRot.y, localEulerRot.z);
            }
            else if (argTreatmentScore <= -3)
            {
                final = new Vector3(minXRotation, localEulerRot.y, localEulerRot.z);
            }
            else if (argTreatmentScore == 0)
            {
                final = new Vector3(0, localEulerRot.y, localEulerRot.z);
            }
            arrow.DOLocalRotate(final, 1).SetEase(Ease.OutBounce);

            // The comparison is exact, so any change in the float plays the sound, even one that
            // stays within the same label.
            if (previousValue != argTreatmentScore)
                AudioManager.instance.PlayOneShot(AudioManager.instance.references.tachometerHandleMove, transform.position);
            
            previousValue = argTreatmentScore;

            UpdateUI(argTargetValue);
        }

        private void UpdateUI(TachometerValue argItem)
        {
            // The layout is rebuilt first so that the label's localPosition is current when it is
            // read.
            Canvas.ForceUpdateCanvases();
            var viewportLocalPosition = valuesScroll.viewport.localPosition;
            var itemLocalPosition = argItem.transform.localPosition;
            // The container moves by the negated sum of the viewport and label offsets, which
            // brings the chosen label to the viewport's position.
            var newPosition = new Vector2(0 - (viewportLocalPosition.x + itemLocalPosition.x), 0 - (viewportLocalPosition.y + itemLocalPosition.y));
            valuesContainer.DOLocalMove(newPosition, 1).SetEase(Ease.OutBounce);
        }

        private void HandleVisitorLeft(IVisitor visitor)
        {
            if (visitor is PatientModel pm)
            {
                pm.TreatmentModel.OnScoreChanged -= UpdateHandle;
                // Resets the needle and strip to zero with the blank label; this also plays the
                // sound unless the last value was already 0.
                UpdateHandle(0, emptyValue);
            }
        }
    }
}
