/*
 * A pooled calendar cell that shows its day number, marks itself as passed or today, and dims days
 * before the story start in the start month. The pool sets Pool, and Release hands the cell back
 * to it.
 */
using TrustYourDoctor.Core.GameVariables;
using com.MiteZa.Misc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TrustYourDoctor.Runtime.Calendar
{
    public class CalendarDay : MonoBehaviour, IPoolItem<CalendarDay>
    {
        [SerializeField]
        private TMP_Text dayText;

        [SerializeField]
        private GameObject passedImage;

        [SerializeField]
        private GameObject todayImage;

        /// <summary>
        /// Alpha of the text as authored, captured in Awake so the dimming can be undone.
        /// </summary>
        private float defaultAlpha;

        private void Awake()
        {
            defaultAlpha = dayText.color.a;
        }

        private int day;
        public int Day
        {
            get => day;
            set
            {
                day = value;
                // Zero marks a padding cell outside the month and shows no text.
                dayText.text = day == 0 ? string.Empty : day.ToString();
            }
        }

        public void UpdateVisual(bool isInStartMonth, int dateDay)
        {
            DateTime startDate = GlobalGameVariablesModule.StoryStartDate;
            // A day is passed when it is real, earlier than the current date, and, in the start
            // month, not before the story start day. With start day 10 and current day 15, day 12
            // is passed and day 8 is not.
            bool passed = Day != 0 && Day < dateDay && (!isInStartMonth || Day >= startDate.Day);
            passedImage.SetActive(passed);
            todayImage.SetActive(Day == dateDay);
            // In the start month, days before the story start are dimmed. Other cells get their
            // original alpha back, so a reused cell does not keep the dimming.
            Color color = dayText.color;
            color.a = isInStartMonth && Day < startDate.Day ? 0.5f : defaultAlpha;
            dayText.color = color;
        }

        public Pool<CalendarDay> Pool { get; set; }
        public void Release()
        {
            Pool.Release(this);
        }

    }
}
