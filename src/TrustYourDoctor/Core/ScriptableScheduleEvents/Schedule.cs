/*
 * An asset base for day-driven events. Begin passes the day to the subclass's GenerateEvent only
 * while the serialized enabled flag is true.
 */
using UnityEngine;

namespace TrustYourDoctor.Core.ScriptableScheduleEvents
{
    public abstract class Schedule : ScriptableObject
    {
        [SerializeField] protected bool enabled = true;
        
        
        protected abstract void GenerateEvent(int argDay);

        public void Begin(int argDay)
        {
            if (enabled)
            {
                GenerateEvent(argDay);
            }
        }
    }
}
