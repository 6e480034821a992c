/*
 * Drives a clock face from the countdown module's tick and time-added events. Each tick turns
 * remaining time into a position s from 0 to 1, which rotates the handle, picks the fill colour
 * and sets the fill amount to 1 - s. The dial is split at stabFrac. The last stabDuration seconds
 * sweep the rest of the dial at a fixed speed. Any time above that is squeezed into the first
 * stabFrac of the dial: a slow constant speed that later accelerates to meet the fixed one.
 * SetMaxTime rebuilds that curve when the total grows past maxTime or drops back into the final
 * stretch, and added or lost time is flashed as a coloured arc for incrementAnimDuration seconds.
 */
using System.Collections;
using System.Collections.Generic;
using MiteZa.GameModules;
using TrustYourDoctor.Core.Countdown;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.UI
{
    public class CountdownClock : MonoBehaviour
    {
        [SerializeField] private RectTransform clockHandle;
        [SerializeField] private Image fill;

        /// <summary>
        /// stabFrac is the share of the dial reached when remaining time equals stabDuration; with
        /// 0.25 and minTime 60, stabDuration is 45, so the final 45 seconds cover the last three
        /// quarters.
        /// </summary>
        [Header("Clock scaling")]
        [SerializeField] 
        private float stabFrac = 0.25f;
        
        [SerializeField]
        private float minTime = 60f;

        [Header("Fill")]
        [SerializeField]
        private List<ColorRange> colorRanges = new List<ColorRange>();
        
        /// <summary>
        /// Width in s just below each activation point over which the previous colour fades into
        /// the next.
        /// </summary>
        [SerializeField, Min(0f)]
        private float blendWidth = 0.015f;

        [Header("Increment anim")]
        [SerializeField] private Image incrementBlip;
        [SerializeField] private RectTransform incrementTransform;
        [SerializeField] private Color positiveIncrColor;
        [SerializeField] private Color negativeIncrColor;
        [SerializeField] private float incrementAnimDuration = 0.5f;
        
        /// <summary>
        /// Acceleration, in dial fractions per second squared, between accelStartT and the start of
        /// the final stretch; it is 0 when maxTime equals minTime.
        /// </summary>
        private float a;
        /// <summary>
        /// Starting speed in dial fractions per second while remaining time is above stabDuration:
        /// v when maxTime is minTime, otherwise stabFrac / maxTime.
        /// </summary>
        private float v0;
        /// <summary>
        /// Fixed speed 1 / minTime, which covers the remaining 1 - stabFrac of the dial in exactly
        /// stabDuration seconds.
        /// </summary>
        private float v;
        private float stabDuration;
        private float maxTime;
        /// <summary>
        /// Elapsed seconds, counted from maxTime, at which the constant v0 phase ends and
        /// acceleration begins.
        /// </summary>
        private float accelStartT;
        
        private float currentWaypoint;
        private Color currentFillColor;
        private Coroutine blipRoutine;

        /// <summary>
        /// Change this method if clock logic changed!
        /// </summary>
        private void Start()
        {
            // Sorted ascending so GetBlendedColor can walk thresholds in order; the list needs at
            // least one entry because index 0 is read unconditionally.
            colorRanges.Sort((a, b) => a.activationPoint.CompareTo(b.activationPoint));
            
            var countdown = GameModulesHandler.GameModules.GetModule<CountdownModule>();
            countdown.OnCountdownTimeAdded += OnTimeAdded;
            countdown.OnCountdownTick += OnTimeTick;
            
            // v and stabDuration must be set before SetMaxTime, which reads both.
            v = 1 / minTime;
            stabDuration = minTime * (1 - stabFrac);
            SetMaxTime(minTime);
        }
        
        private void OnDestroy()
        {
            // TryGetModule lets teardown go ahead when the module is already gone.
            if (GameModulesHandler.GameModules.TryGetModule<CountdownModule>(out var countdown))
            {
                countdown.OnCountdownTimeAdded -= OnTimeAdded;
                countdown.OnCountdownTick -= OnTimeTick;
            }
        }

        /// <summary>
        /// Update all logic that deals with arrow rotation here
        /// </summary>
        /// <param name="argTime">time left on countdown</param>
        private void OnTimeTick(float argTime)
        {
            float s = GetClockWaypoint(argTime);
            currentWaypoint = s;
            clockHandle.transform.localRotation = Quaternion.Euler(0, 0, -s * 360);
            
            var fillColor = GetBlendedColor(s);
            if (!currentFillColor.Equals(fillColor))
            {
                currentFillColor = fillColor;
                fill.color = currentFillColor;
            }

            // The fill shows what is left, emptying as s rises to 1.
            fill.fillAmount = 1 - s;
        }

        private float GetClockWaypoint(float argTime)
        {
            float s;

            // Example with minTime 60, stabFrac 0.25 and maxTime 120: stabDuration 45, v0 = 1/480,
            // accelStartT ≈ 62.14 and a ≈ 0.001134; at 45 seconds left t = 75, so s = 0.15625 + a
            // * 12.86² / 2 ≈ 0.25, which meets the final-stretch branch.
            if (argTime > stabDuration)
            {
                float t = maxTime - argTime;
                // t is time progressed
                if (t <= accelStartT)
                {
                    s = v0 * t;
                }
                else
                {
                    t -= accelStartT;
                    s = v0 * accelStartT + v0 * t + a * t * t * 0.5f;
                }
            }
            else
            {
                // Time spent in the final stretch; s reaches 1 when argTime hits 0.
                float t = stabDuration - argTime;
                s = stabFrac + v * t;
                if (maxTime > minTime)
                {
                    // Entering the final stretch drops any extended curve, so a later OnTimeAdded
                    // compares its total against minTime again.
                    SetMaxTime(minTime);
                }
            }

            // The clamp keeps s within [0, 1] when argTime is above maxTime or below 0.
            return Mathf.Clamp01(s);
        }

        private void OnTimeAdded(float argExtraTime, float argTotalTime)
        {
            // A new peak total rebuilds the curve around it; a total at or below stabDuration
            // restores the minTime curve.
            if (argTotalTime > maxTime)
            {
                SetMaxTime(argTotalTime);
            }
            else if (argTotalTime <= stabDuration)
            {
                SetMaxTime(minTime);
            }

            float s = GetClockWaypoint(argTotalTime);
            
            // Cancels a pending hide so the new arc gets its full display time.
            StopBlip();

            // A higher s means the clock jumped forward, so the arc is drawn from the old position
            // in negativeIncrColor; a lower s draws it from the new position in positiveIncrColor.
            if (s == currentWaypoint)
            {
                HideBlip();
            }
            else if (s > currentWaypoint)
            {
                ShowIncrementBlip(currentWaypoint, s - currentWaypoint, negativeIncrColor);
            }
            else
            {
                ShowIncrementBlip(s, currentWaypoint - s, positiveIncrColor);
            }
        }

        private void StopBlip()
        {
            if (blipRoutine != null)
            {
                StopCoroutine(blipRoutine);
                blipRoutine = null;
            }
        }

        private IEnumerator E_HideBlip()
        {
            yield return new WaitForSeconds(incrementAnimDuration);
            HideBlip();
            // Clearing the handle keeps StopBlip from stopping a coroutine that has already
            // finished.
            blipRoutine = null;
        }

        private void HideBlip()
        {
            incrementTransform.gameObject.SetActive(false);
        }

        private void ShowIncrementBlip(float position, float fill, Color color)
        {
            incrementTransform.gameObject.SetActive(true);
            incrementTransform.localRotation = Quaternion.Euler(0, 0, -position * 360);
            incrementBlip.color = color;
            incrementBlip.fillAmount = fill;
            blipRoutine = StartCoroutine(E_HideBlip());
        }

        private void SetMaxTime(float argMaxTime)
        {
            maxTime = argMaxTime;
            float normalTime = maxTime - stabDuration;
            
            // accelStartT is chosen so that v0 * normalTime plus the triangle (v - v0) *
            // accelPhase / 2 adds up to exactly stabFrac, ending at speed v when the final stretch
            // begins.
            v0 = minTime == argMaxTime ? v : stabFrac / argMaxTime;
            accelStartT = argMaxTime == minTime ? 0 : (normalTime - 2 * (stabFrac - v0 * normalTime) / (v - v0));
            
            Debug.Log("ACC start cut is " + accelStartT * v0);
            
            float accelPhase = normalTime - accelStartT;
            // With maxTime equal to minTime, v0 equals v, accelStartT is 0 and a is 0, giving one
            // straight sweep.
            a = (v - v0) / accelPhase;
        }

        [System.Serializable]
        public class ColorRange
        {
            public Color color;
            [Range(0f, 1f)]
            public float activationPoint;
        }

        /// <summary>
        /// Example with thresholds 0 and 0.5 and blendWidth 0.015: s = 0.4 gives the first colour,
        /// s = 0.4925 an even mix, and s above 0.5 the second; past the last threshold the last
        /// colour is returned.
        /// </summary>
        public Color GetBlendedColor(float s)
        {
            if (s <= colorRanges[0].activationPoint)
            {
                return colorRanges[0].color;
            }

            for (int i = 1; i < colorRanges.Count; i++)
            {
                float currentRangeThreshold = colorRanges[i].activationPoint;
                float blendStart = currentRangeThreshold - blendWidth;
                
                if (s <= blendStart)
                {
                    return colorRanges[i - 1].color;
                }

                if (s <= currentRangeThreshold)
                {
                    float t = Mathf.InverseLerp(blendStart, currentRangeThreshold, s);
                    return Color.Lerp(colorRanges[i - 1].color, colorRanges[i].color, t);
                }
            }

            return colorRanges[^1].color;
        }
    }
}
