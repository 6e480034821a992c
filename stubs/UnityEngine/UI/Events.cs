// Stand-in for the Unity engine's event types (UnityEngine.Events), written for this project's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// These events keep and call only listeners added at run time, unlike Unity, which also
    /// serializes and invokes persistent listeners set in the inspector.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> _calls;
        private List<Delegate> Calls => _calls ??= new List<Delegate>();

        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
        protected void RemoveCall(Delegate call) { if (call != null) Calls.RemoveAll(c => c.Equals(call)); }
        protected Delegate[] GetCalls() => _calls == null ? Array.Empty<Delegate>() : _calls.ToArray();
        public void RemoveAllListeners() => _calls?.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (var c in GetCalls()) ((UnityAction)c)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { foreach (var c in GetCalls()) ((UnityAction<T0>)c)(arg0); }
    }
}
