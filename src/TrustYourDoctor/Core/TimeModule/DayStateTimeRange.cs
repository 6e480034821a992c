/*
 * Asset listing, for each day state type, the clock time that state begins at and the time it ends
 * at. The time module uses the first entry whose type equals a state's exact runtime type.
 */
using System;
using System.Collections.Generic;
using MiteZa.Core;
using TrustYourDoctor.Core.DayTime;
using UnityEngine;

namespace TrustYourDoctor.Core.TimeModule
{
    [CreateAssetMenu(menuName = "TrustYourDoctor/Data/TimeRange", fileName = "New Time Ranges")]
    public class DayStateTimeRange : ScriptableObject
    {
        public List<StateAndRange> timeRanges = new List<StateAndRange>();
        
        [Serializable]
        public class StateAndRange
        {
            [SerializeField]
            public SerializedType<DayState> stateType;
            public TimeRange beginTime;
            public TimeRange endTime;
        }

    }
}
