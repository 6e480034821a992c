/*
 * Persists a queue of event path strings. The queue itself is not serialized: GetJsonSaveData
 * copies it into a string array before writing. Continue rebuilds the queue from that array, or
 * starts empty when the array is null or empty. New starts with an empty queue.
 */
using MiteZa.Extensions;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using System.Collections.Generic;
using UnityEngine;

namespace TrustYourDoctor.Runtime.SaveModules
{
    public class EventSaveModule : SaveModule
    {
        [System.NonSerialized] public Queue<string> eventPathsQueue;
        [SerializeField] string[] serializedQueue;

        public override void New()
        {
            base.New();
            eventPathsQueue = new Queue<string>();
        }

        public override void Continue()
        {
            base.Continue();
            eventPathsQueue = serializedQueue.IsNullOrEmpty() ? new Queue<string>() : new Queue<string>(serializedQueue);
        }

        public override string GetJsonSaveData()
        {
            serializedQueue = eventPathsQueue.ToArray();
            return base.GetJsonSaveData();
        }

    }
}
