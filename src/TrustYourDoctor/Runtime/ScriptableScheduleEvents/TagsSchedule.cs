/*
 * Applies authored flag changes once their day is reached, adding or removing each entry's flags
 * through GlobalGameVariablesModule.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MiteZa.GameModules;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.ScriptableScheduleEvents;
using UnityEngine;

namespace TrustYourDoctor.Runtime.ScriptableScheduleEvents
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Schedules/TagSchedule")]
    public class TagsSchedule : Schedule
    {
        [Serializable]
        public class Tags
        {
            public int day;
            public string[] flags;
            public bool remove;
        }

        [SerializeField] private Tags[] tags;

        [NonSerialized] private Queue<Tags> _tagsQueue;

        /// <summary>
        /// Built lazily and sorted by day. OrderBy is stable, so entries on the same day keep their
        /// authored order, which matters when one adds and another removes the same flag.
        /// NonSerialized keeps the queue out of the asset data.
        /// </summary>
        private Queue<Tags> TagsQueue => _tagsQueue ??= new Queue<Tags>(tags.OrderBy(t => t.day));

        protected override void GenerateEvent(int argDay)
        {
            // Drains every entry due by argDay, so skipped days catch up. With days 1, 3, 3 and 5
            // and argDay 3, the first three are applied and the day-5 entry waits. Each entry is
            // applied once per queue.
            while (TagsQueue.TryPeek(out var tags) && argDay >= tags.day)
            {
                TagsQueue.Dequeue();
                var gameVariablesModule = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>();
                if (tags.remove)
                {
                    gameVariablesModule.RemoveFlags(tags.flags);
                }
                else
                {
                    gameVariablesModule.AddFlags(tags.flags);
                }
            }
        }
    }
}
