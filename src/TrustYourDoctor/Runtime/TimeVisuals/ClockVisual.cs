/*
 * Draws the office wall clock and plays its alarm animations. The hands follow the game's elapsed
 * time every frame, except while advancingTime is set. That flag is set from Awake until the first
 * time-set sweep finishes, and during any sweep a time-set event starts. A sweep moves the hands
 * forward to the new time over about two seconds. Alarm events choose an animal animation by alarm
 * type. SetDirection switches the hands to run backwards from where they stand, using stored
 * offsets that HandleArrowsDegree adds in.
 */
using System;
using System.Collections;
using System.Linq;
using MiteZa.Core.Assets;
using MiteZa.Extensions;
using MiteZa.GameModules;
using Spine.Unity;
using TrustYourDoctor.Core.OfficeVisuals;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;

namespace TrustYourDoctor.Runtime.TimeVisuals
{
    public class ClockVisual : MonoBehaviour
    {
        [SerializeField] private Transform minuteArrow;
        [SerializeField] private Transform hourArrow;

        [SerializeField] private ClockAnimalAnimation[] clockAnimations;
        [SerializeField] private TimeRange defaultTime;

        private ClockAnimalAnimation currentAnimation;
        private bool advancingTime;
        private readonly float advanceDuration = 2;
        private int direction = 1;

        private float hrAngleOffset;
        private float minAngleOffset;
        private float hrReference;
        private int minReference;

        private TimeGameModule TimeGameModule => GameModulesHandler.GameModules.GetModule<TimeGameModule>();

        public enum ClockDirection
        {
            Forward,
            Reversed,
        }

        private void Awake()
        {
            GameModulesHandler.GameModules.GetModule<OfficeVisualsGameModule>().clockVisual = this;
            
            // advancingTime stays true from here until an OnTimeSet sweep completes, so until then
            // Update leaves the default time on the dial.
            advancingTime = true;
            HandleArrowsDegree(defaultTime.hours, defaultTime.minutes);
        }

        private void Start()
        {
            GameModulesHandler.GameModules.TryGetModule(out EventGameModule argTimeEventBus);
            argTimeEventBus.TimeEventBus.OnAlarmStarted += HandleAlarmStarted;
            argTimeEventBus.TimeEventBus.OnTimeSet += TimeUpdated;
        }

        private void OnDestroy()
        {
            if (!GameModulesHandler.GameModules.TryGetModule(out EventGameModule argTimeEventBus))
                return;
            argTimeEventBus.TimeEventBus.OnAlarmStarted -= HandleAlarmStarted;
            argTimeEventBus.TimeEventBus.OnTimeSet -= TimeUpdated;
        }

        private void TimeUpdated(int hr, int min)
        {
            advancingTime = true;
            StartCoroutine(E_AdvanceTime(hr, min));
        }

        private IEnumerator E_AdvanceTime(int hr, int min)
        {
            var currentTime = CurrentSecondsOnClock();
            var targetTime = TimeGameModule.TimeToSeconds(hr, min);
            // The target is first folded into one twelve-hour dial, then moved a full dial ahead
            // if it is behind the hands. The hands therefore only turn forward, and a target just
            // behind the current reading becomes almost a full turn.
            if (targetTime > TimeGameModule.SecondsInTwelveHours)
                targetTime -= TimeGameModule.SecondsInTwelveHours;
            
            if (targetTime < currentTime)
                targetTime += TimeGameModule.SecondsInTwelveHours;

            // This is the speed in game seconds per real second, chosen so the sweep lasts
            // advanceDuration: a 3600-second gap moves at 1800 per second.
            var delta = Mathf.Abs(targetTime - currentTime) / advanceDuration;

            // Only a gap under 20 seconds makes the hands jump straight to the target; larger ones
            // are moved over advanceDuration.
            if (targetTime - currentTime < 20)
                currentTime = targetTime;

            // The do-while runs at least once, so the hands are drawn even when a gap under 20
            // already set currentTime to targetTime.
            do
            {
                currentTime = Mathf.MoveTowards(currentTime, targetTime, Time.deltaTime * delta);
                var (newHr, newMin) = TimeGameModule.SecondsToTime(currentTime);
                HandleArrowsDegree(newHr, newMin);
                yield return null;
            } while (Math.Abs(currentTime - targetTime) > .1f);

            // Hands control back to Update; TimeUpdated sets the flag again for the next sweep.
            advancingTime = false;
        }

        private void HandleAlarmStarted(ClockAlarmType clockAlarmType)
        {
            // While an animation is playing, only an Off alarm stops it; any other alarm type is
            // ignored and does not replace it.
            if (currentAnimation && currentAnimation.Playing)
            {
                if (clockAlarmType == ClockAlarmType.Off)
                    currentAnimation.Stop();
                return;
            }
            
            // If no animation has the requested type, currentAnimation becomes null and nothing
            // plays.
            currentAnimation = clockAnimations.FirstOrDefault(c => c.Type == clockAlarmType);
            currentAnimation?.BeginPlay();
        }

        public void A_DoLoop()
        {
            // Replays the selected animation; nothing happens before an alarm has chosen one.
            currentAnimation?.Play();
        }

        private void Update()
        {
            if (advancingTime) return;

            var (hr, min) = TimeGameModule.ElapsedGameTime;
            HandleArrowsDegree(hr, min);
        }

        private void HandleArrowsDegree(int hour, int minute)
        {
            // Moving forward with zero references, 3:30 gives (3 + 0.5) * 30 = 105 degrees for the
            // hour hand and 30 * 6 = 180 for the minute hand. Both angles are applied as negative
            // Z rotations about Vector3.back.
            float hrAngle = (hrReference + direction * (hour + minute / 60f)) * 30;
            var hrVec = hrAngleOffset + hrAngle;
            hourArrow.localRotation = Quaternion.Euler(Vector3.back * hrVec);

            float minAngle = (minReference + minute * direction) * 6;
            var minVec = minAngleOffset + minAngle;
            minuteArrow.localRotation = Quaternion.Euler(Vector3.back * minVec);
        }

        /// <summary>
        /// Reads the time back from the hand angles. The hour hand also carries the minutes, so the
        /// minute hand's share is taken out of it before both are added.
        /// </summary>
        private float CurrentSecondsOnClock()
        {
            var hrAngle = hourArrow.GetAngle();
            var minAngle = minuteArrow.GetAngle();

            // With hand angles of 105 and 180, this gives (105 - 180/12) / 30 = 3 hours and 180 /
            // 6 = 30 minutes.
            var hr = (hrAngle - minAngle / 12f) / 30f;
            var min = minAngle / 6;
            return TimeGameModule.TimeToSeconds(hr, min);
        }

        public void SetDirection(ClockDirection argDirection)
        {
            if (argDirection == ClockDirection.Forward)
            {
                // Repeated calls with the current direction return early, so the stored references
                // are not overwritten while running.
                if (direction == 1)
                    return;
                // Going forward drops all offsets, so the hands are again driven straight from
                // game time.
                hrReference = hrAngleOffset = minAngleOffset = minReference = 0;
                direction = 1;
            }else if (direction == -1)
                return;
            else
            {
                // Stores the hand angles and game time so that switching causes no jump. Right
                // after the switch, hour + minute/60 equals hrReference, so the hour term is 0 and
                // the hand sits at the negated stored Z offset, where it already was. As game time
                // grows, the hands then turn back.
                var elapsedTime = TimeGameModule.ElapsedGameTime;
                hrAngleOffset = -hourArrow.localRotation.eulerAngles.z;
                minAngleOffset = -minuteArrow.localRotation.eulerAngles.z;
                hrReference = elapsedTime.hours + elapsedTime.minutes / 60f;
                minReference = elapsedTime.minutes;
                direction = -1;
            }
        }
    }
}
