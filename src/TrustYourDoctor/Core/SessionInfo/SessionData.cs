/*
 * Keeps hint rotation per dialogue symptom for one session. On first request, each symptom gets
 * one pair of IndexingQueues, sized by its hint and weak-hint counts. Both getters share that
 * entry, so a call to either creates both queues. Later calls continue from the state the queues
 * already hold. Each getter returns whatever its queue's GetNext yields.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TrustYourDoctor.Runtime.Symptoms;
using UnityEngine.Assertions;

namespace TrustYourDoctor.Core.SessionInfo
{
    public class SessionData
    {
        private Dictionary<DialogueSymptom, SymptomHintsQueue> hintsQueue;

        public SessionData()
        {
            hintsQueue = new Dictionary<DialogueSymptom, SymptomHintsQueue>();
        }

        public int GetHintIndex(DialogueSymptom dialogueSymptom)
        {
            // First request creates and stores the entry; later requests reuse it, so the rotation
            // persists for the session.
            if (!hintsQueue.TryGetValue(dialogueSymptom, out var indexQueue))
            {
                indexQueue = new SymptomHintsQueue(dialogueSymptom);
                hintsQueue.Add(dialogueSymptom, indexQueue);
            }
            
            return indexQueue.hintsQueue.GetNext();
        }

        public int GetWeakHintIndex(DialogueSymptom dialogueSymptom)
        {
            if (!hintsQueue.TryGetValue(dialogueSymptom, out var indexQueue))
            {
                indexQueue = new SymptomHintsQueue(dialogueSymptom);
                hintsQueue.Add(dialogueSymptom, indexQueue);
            }
            
            return indexQueue.weakHintsQueue.GetNext();
        }

        class SymptomHintsQueue
        {
            public IndexingQueue hintsQueue;
            public IndexingQueue weakHintsQueue;
            
            public SymptomHintsQueue(DialogueSymptom dialogueSymptom)
            {
                // Queue sizes are fixed at creation, so later changes to the symptom's counts are
                // not picked up.
                hintsQueue = new IndexingQueue(dialogueSymptom.HintsCount);
                weakHintsQueue = new IndexingQueue(dialogueSymptom.WeakHintsCount);
            }
        }
    }
}
