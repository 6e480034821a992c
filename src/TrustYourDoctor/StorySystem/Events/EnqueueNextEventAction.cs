/*
 * Story action that appends an event resource path to the queue kept in EventSaveModule,
 * scheduling that event through save data.
 */
using MiteZa.SaveSystem;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;

namespace TrustYourDoctor.StorySystem.Events
{
    [System.Serializable]
    public class EnqueueNextEventAction : ProgrammableEventAction
    {
        [SerializeField, Tooltip("Right click on event object, click MiteZa/CopyResourcePath")]
        private string eventPath;

        public override void ProcessAction()
        {
            EventSaveModule eventSave = SaveUtils.SaveData.GetModule<EventSaveModule>();

            // Null, empty or whitespace-only paths are not queued.
            if (!string.IsNullOrWhiteSpace(eventPath))
                eventSave.eventPathsQueue.Enqueue(eventPath);
        }
    } 
}
