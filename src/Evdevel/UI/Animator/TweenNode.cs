using System;
using UnityEngine;

namespace Evdevel.UI.Animator
{
    /// <summary>
    /// One tween placed on an animation's timeline: it runs on its channel from startTime for
    /// duration seconds. The tween is kept by reference, so any ITween implementation survives
    /// serialization with its own type.
    /// </summary>
    [Serializable]
    public class TweenNode
    {
        public float startTime;
        public float duration;
        public int   channel;

        [SerializeReference]
        public ITween tween;

        public float EndTime => startTime + duration;
    }
}
