/*
 * Defines the story calendar asset as an ordered list of day containers. Each container's dayIndex
 * is one-based and kept equal to its list position plus one. Adding or deleting a day raises an
 * event for listeners, and a deletion renumbers the days that remain. Each day holds its duration,
 * weather, flow nodes, news, creature availability and morning mini events, and raises its own
 * events when nodes are added or removed. At runtime GetCurrentDayNodes maps the current day from
 * GlobalGameVariablesModule to its container.
 */
using System;
using System.Collections.Generic;
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Core.Illnesses.EditorOnly;
using TrustYourDoctor.Runtime.Weather;
using TrustYourDoctor.StorySystem.Events;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.MiniEvents;
using TrustYourDoctor.StorySystem.Nodes;
using TrustYourDoctor.Core.Newspaper;
using TrustYourDoctor.CreaturesSystem;
using UnityEngine;

namespace TrustYourDoctor.StorySystem
{
    [CreateAssetMenu(fileName = "New Story Calendar", menuName = "TrustYourDoctor/Story/Story Calendar")]
    public class StoryCalendar : ScriptableObject
    {
        public List<DayEventsContainer> dayEventsContainers = new List<DayEventsContainer>();
        
        public event Action<DayEventsContainer> OnDayAdded;
        public event Action<DayEventsContainer> OnDayRemoved;
        
        public void AddDay()
        {
            // The new day takes the next one-based index; with three days stored it gets dayIndex
            // 4.
            var eventContainer = new DayEventsContainer
            {
                dayIndex = dayEventsContainers.Count + 1
            };
            
            dayEventsContainers.Add(eventContainer);
            OnDayAdded?.Invoke(eventContainer);
        }

        public void DeleteDay(DayEventsContainer argDayEventsContainer)
        {
            dayEventsContainers.Remove(argDayEventsContainer);
            OnDayRemoved?.Invoke(argDayEventsContainer);
            
            // Renumbering keeps the indices contiguous: deleting day 2 of four leaves days
            // numbered 1, 2 and 3.
            for (int i = 0; i < dayEventsContainers.Count; i++)
            {
                dayEventsContainers[i].dayIndex = i + 1;
            }
        }

        public DayEventsContainer GetDayNodes(int argDayIndex)
        {
            // Expects a one-based day, so day 1 reads element 0; a day below 1 or past the count
            // makes the list indexer throw.
            return dayEventsContainers[argDayIndex - 1];
        }
        
        public DayEventsContainer GetCurrentDayNodes()
        {
            var dayIndex = GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCurrentDay();
            return GetDayNodes(dayIndex);
        }
    }

    [Serializable]
    public class DayEventsContainer
    {
        [HideFromCalendarDrawer, GUIDisable]
        public int dayIndex;
        public float dayDuration = 6.0f;
        public WeatherInfo weather;
        
        [CustomDrawer("DayEventsDrawer")]
        public PolymorphList<FlowNode> eventNodes = new PolymorphList<FlowNode>();
        public List<NewsInfo> dailyNews = new List<NewsInfo>();
        
        [SerializeField]
        [HideInInspector]
        [CustomDrawer("CreaturesDataDrawer")]
        public SerializableDictionary<CreatureInfo, CreatureAvailability> creatures = new SerializableDictionary<CreatureInfo, CreatureAvailability>();
        [SerializeField] public List<MiniEvent> morningEvents;

        public event Action<FlowNode> OnNodeAdded;
        public event Action<FlowNode> OnNodeRemoved;

        public int EventsCount
        {
            get => eventNodes.Count;
        }

        public void AddFlowNode<T>() where T : FlowNode, new()
        {
            // The id is requested from eventNodes before the new node is added to it.
            var node = new T
            {
                Id = eventNodes.GetUniqueId(),
            };
            eventNodes.Add(node);
            
            OnNodeAdded?.Invoke(node);
        }

        public void RemoveNode(FlowNode argNode)
        {
            eventNodes.Remove(argNode);
            OnNodeRemoved?.Invoke(argNode);
        }

        public CreatureAvailability GetCreatureAvailability(CreatureInfo creatureInfo)
        {
            // Creatures without an entry count as Disabled.
            return creatures.TryGetValue(creatureInfo, out var state) ? state : CreatureAvailability.Disabled;
        }
    }
}
