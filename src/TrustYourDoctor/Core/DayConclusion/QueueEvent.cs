/*
 * Day-end expenditure that, when restocked, adds a story event path to the saved event queue. If a
 * bound event is set and already queued, Replace is applied with the joined event instead of
 * enqueuing the main path.
 */
using System;
using MiteZa.Core.Localization;
using MiteZa.Extensions;
using MiteZa.SaveSystem;
using Evdevel.UI.Animator;
using TrustYourDoctor.Core.Lighting;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.Core.DayConclusion
{
    [Serializable]
    public class QueueEvent : DoctorExpenditureType
    {
        [SerializeField]
        private LocalizedField label;
        [SerializeField]
        private string eventReference;
        [SerializeField]
        [Tooltip("If this event already exists, add joinedEvent")]
        private string boundEvent;
        [SerializeField]
        [Tooltip("If the boundEvent exists, this event is queued instead of eventReference")]
        private string joinedEvent;
        public override bool IsUsed => true;
        public override void Restock()
        {
            var eventSaveModule = SaveUtils.SaveData.GetModule<EventSaveModule>();
            // An empty or whitespace boundEvent always takes this branch, so eventReference is
            // appended behind every path already queued.
            if (string.IsNullOrWhiteSpace(boundEvent) || !eventSaveModule.eventPathsQueue.Contains(boundEvent))
            {
                eventSaveModule.eventPathsQueue.Enqueue(eventReference);
            }
            else
            {
                // The result is assigned back, so the save module holds the queue that Replace
                // returns rather than the one it was given.
                eventSaveModule.eventPathsQueue = eventSaveModule.eventPathsQueue.Replace(boundEvent, joinedEvent);
            }
        }
        public override (int maxcount, int count) GetUsageInfo()
        {
            return (1, 0);
        }
        public override string Label(bool ticked)
        {
            if (string.IsNullOrEmpty(label.key))
            {
                return string.Empty;
            }
            return label.GetTranslation();
        }
    }
}
