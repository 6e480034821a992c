/*
 * Singleton calendar view built from pooled cells. Start fills the weekday labels, draws the month
 * for the current day and subscribes to day changes; BeforeDestroy unsubscribes.
 * CreateOrUpdateCalendar turns a one-based day count from the story start date into a date. It
 * rebuilds the whole grid when the month changes and otherwise only refreshes each cell's passed
 * and today marks. Without the global variables module, the component removes itself before
 * subscribing.
 */
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Core.GameVariables;
using MiteZa.Core;
using MiteZa.Core.Localization;
using TrustYourDoctor.Core.InteractionSystem;
using MiteZa.GameModules;
using com.MiteZa.Misc;
using System;
using System.Globalization;
using UnityEngine;

namespace TrustYourDoctor.Runtime.Calendar
{
    public class CalendarView : Singleton<CalendarView>, IInteractable
    {
        [SerializeField]
        private InteractionType interactionType;

        [SerializeField]
        private Pool<CalendarDay> dayPool;

        [SerializeField]
        private Pool<CalendarWeekdayLabel> weekdayNamesPool;

        [SerializeField]
        private LocalizedText monthName;

        /// <summary>
        /// -1 matches no month, so together with the null cell array it forces the first build.
        /// </summary>
        private int calendarViewMonth = -1;
        private CalendarDay[] _cells;

        private void Start()
        {
            if(!GameModulesHandler.GameModules.TryGetModule(out GlobalGameVariablesModule globalModule))
            {
                // Destroy(this) removes only this component, and the early return skips the
                // subscription.
                Destroy(this);
                return;
            }
            SetWeekdayLabels();
            CreateOrUpdateCalendar(globalModule.GetCurrentDay());
            GameModulesHandler.GameModules.GetModule<EventGameModule>().DayFlowEventsBus.OnDayChanged += OnDayChanged;
        }

        protected override void BeforeDestroy()
        {
            base.BeforeDestroy();
            if (GameModulesHandler.GameModules.TryGetModule(out EventGameModule eventsBus))
            {
                eventsBus.DayFlowEventsBus.OnDayChanged -= OnDayChanged;
            }
        }

        private void OnDayChanged(int argDay)
        {
            CreateOrUpdateCalendar(argDay);
        }

        private void SetWeekdayLabels()
        {
            // Invariant abbreviated day names run from Sunday to Saturday. This is the order of
            // the DayOfWeek values used for the grid columns, so the labels line up with the
            // cells.
            string[] weekdays = CultureInfo.InvariantCulture.DateTimeFormat.AbbreviatedDayNames;
            weekdayNamesPool.ReleaseAll();
            foreach (var name in weekdays)
            {
                CalendarWeekdayLabel label = weekdayNamesPool.GetNext();
                label.SetWeekdayKey(name);
            }
        }

        private void CreateOrUpdateCalendar(int day)
        {
            CalendarViewData viewData = new()
            {
                storyStartDate = GlobalGameVariablesModule.StoryStartDate,
            };
            // Day 1 is the story start date itself; day 3 is two days later.
            viewData.date = viewData.storyStartDate.AddDays(day - 1);
            viewData.monthIsDifferentFromStart = viewData.date.Month != viewData.storyStartDate.Month;
            if (_cells == null || calendarViewMonth != viewData.date.Month)
            {
                string monthString = CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(viewData.date.Month);
                monthName.SetKey("Calendar/" + monthString, string.Format(", {0}", viewData.date.Year));
                int monthDays = DateTime.DaysInMonth(viewData.date.Year, viewData.date.Month);
                DateTime firstOfMonth = new(viewData.date.Year, viewData.date.Month, 1);
                // Sunday is 0, so this is both the column of the 1st and the number of leading
                // blank cells.
                int firstWeekday = (int)firstOfMonth.DayOfWeek;
                // This is a ceiling division. A month that starts on Wednesday (3) with 31 days
                // gives 34 / 7 = 4 with remainder 6, so 5 rows and 35 cells.
                int gridTotal = (firstWeekday + monthDays) / 7;
                if((firstWeekday + monthDays) %7 > 0)
                {
                    gridTotal++;
                }
                int[] cells = new int[gridTotal * 7];
                // Cells before firstWeekday and after the last day stay 0, which CalendarDay shows
                // as blank.
                for (int i = 0; i < monthDays; i++)
                {
                    cells[firstWeekday + i] = i + 1;
                }
                _cells = new CalendarDay[cells.Length];
                // Releasing everything first lets the pool reuse the previous month's cells.
                dayPool.ReleaseAll();
                for (int i = 0; i < cells.Length; i++)
                {
                    int cell = cells[i];
                    CalendarDay calendarDay = dayPool.GetNext();
                    calendarDay.Day = cell;
                    // True while the shown month is the start month, so days before the story
                    // start are dimmed.
                    calendarDay.UpdateVisual(!viewData.monthIsDifferentFromStart, viewData.date.Day);
                    _cells[i] = calendarDay;
                }
                calendarViewMonth = viewData.date.Month;
                return;
            }
            // Same month: the cells already hold their numbers, so only the marks need refreshing.
            foreach (var day_ in _cells)
            {
                day_.UpdateVisual(!viewData.monthIsDifferentFromStart, viewData.date.Day);
            }
        }

        public InteractionType InteractionType => interactionType;

        public bool CanInteract() => true;

        private struct CalendarViewData
        {
            public DateTime date;

            public bool monthIsDifferentFromStart;

            public DateTime storyStartDate;
        }
    }
}
