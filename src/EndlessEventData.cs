/*
 * Serialized description of a repeating event: entry conditions, removal conditions and a list of
 * subroutines. A Runner wraps one event at run time. Evaluate tells whether the event should fire
 * now, and MoveNext tells whether it stays in rotation. RunEvents counts a run and yields each
 * subroutine's routine in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Extensions;
using TrustYourDoctor.Core.Subroutines;
using TrustYourDoctor.GameConditions;
using UnityEngine;

[Serializable]
public class EndlessEventData
{
    #region members

    [SerializeField]
    private string title;

    [SerializeField, Space(5)]
    private PolymorphList<ICondition> conditions;

    [SerializeField, Tooltip("If conditions are met, this event will stop happening, if empty, the event keeps going")]
    private PolymorphList<ICondition> removalConditions;

    [SerializeField, Space]
    private List<SubroutineBase> subroutines;

    public string Title => title;

    #endregion


    #region methods

    public Runner GetRunner() => new Runner(this);

    #endregion


    #region declaration

    public class Runner
    {
        private readonly EndlessEventData eventRef;
        public int eventsCount;

        public string Title => eventRef.title;


        public Runner(EndlessEventData eventRef)
        {
            this.eventRef = eventRef;
        }


        public bool MoveNext()
        {
            // A null or empty removal list keeps the event forever. Otherwise the event is retired
            // only when every removal condition holds at the same time.
            return eventRef.removalConditions.IsNullOrEmpty() || (!eventRef.removalConditions.All(c => c.Evaluate()));
        }


        /// <summary>
        /// All over an empty list is true, so an event with no entry conditions always qualifies.
        /// </summary>
        public bool Evaluate() => eventRef.conditions.All(c => c.Evaluate());


        public IEnumerator RunEvents()
        {
            // Counted before the empty check, so a run with no subroutines still increases
            // eventsCount.
            eventsCount++;

            if (eventRef.subroutines.IsNullOrEmpty())
                yield break;

            foreach (SubroutineBase subroutine in eventRef.subroutines)
                yield return subroutine.BeginSubroutine();
        }


        public override string ToString() => Title;
    }

    #endregion
}
