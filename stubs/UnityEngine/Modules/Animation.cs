// Stand-in for the Unity engine's animator and particle system (UnityEngine), written for this project's scripts: states and particles run on the frame loop by their lengths, states change on their parameters' transitions and send their animation events, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only OnStateEnter exists and is called in this stub; the engine's StateMachineBehaviour also
    /// has update, exit and other callbacks.
    /// </summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public enum AnimatorConditionMode { If = 1, Less = 4 }

    // a controller asset: its states, the transitions into them from any other state on parameters, and each state's
    // animation events at a time (seconds) in it
    public class RuntimeAnimatorController : Object
    {
        [Serializable]
        public class State
        {
            public string name;
            public float length = 1f;
            public bool loop;
            public string next;
            public List<Event> events = new List<Event>();
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }
        [Serializable]
        public class Event
        {
            public float time;
            public string functionName;
            public string stringParameter;
        }
        [Serializable]
        public class Condition
        {
            public AnimatorConditionMode mode;
            public string parameter;
            public float threshold;
        }
        [Serializable]
        public class Transition
        {
            public string to;
            public List<Condition> conditions = new List<Condition>();
        }
        public string defaultState;
        public List<State> states = new List<State>();
        public List<Transition> transitions = new List<Transition>();
        internal State Find(int hash) => states.Find(s => Animator.StringToHash(s.name) == hash);
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly HashSet<int> triggers = new HashSet<int>();
        [SerializeField] RuntimeAnimatorController controller;
        [NonSerialized] RuntimeAnimatorController.State state;
        [NonSerialized] int stateHash;
        [NonSerialized] float normalizedTime;
        [NonSerialized] bool hooked;

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (var c in name ?? "") h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) { floats[id] = value; Hook(); }
        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) { bools[id] = value; Hook(); }
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) { triggers.Add(id); Hook(); }

        /// <summary>
        /// layerIndex is ignored and the state is looked up in the single controller list, where
        /// the engine checks the given layer.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) => controller && controller.Find(stateID) != null;

        public void Play(string stateName) => Play(StringToHash(stateName), -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            var next = controller ? controller.Find(stateNameHash) : null;
            Enter(next, stateNameHash, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        /// <summary>
        /// The returned info carries only shortNameHash; the engine's struct also reports
        /// normalized time, length and more.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (state == null && stateHash == 0 && controller && !string.IsNullOrEmpty(controller.defaultState))
                Play(controller.defaultState);
            return Info();
        }

        AnimatorStateInfo Info() => new AnimatorStateInfo { shortNameHash = stateHash };

        void Enter(RuntimeAnimatorController.State next, int hash, float time)
        {
            state = next; stateHash = hash; normalizedTime = time;
            if (state != null) foreach (var b in state.behaviours) if (b) b.OnStateEnter(this, Info(), 0);
            Hook();
        }

        // the animator runs from when its object is first active (its default state plays, as the engine plays it on enable)
        internal void Hook()
        {
            if (!hooked) { hooked = true; EngineHost.FrameUpdate += Tick; }
        }

        void Tick()
        {
            if (this == null) { EngineHost.FrameUpdate -= Tick; hooked = false; return; }
            if (!isActiveAndEnabled || !controller) return;
            if (state == null && stateHash == 0 && !string.IsNullOrEmpty(controller.defaultState)) Play(controller.defaultState);
            // Transitions switch at once, with no blend or exit time, where the engine cross-fades
            // over the transition's duration.
            var transition = controller.transitions.Find(t => t.to != state?.name && t.conditions.TrueForAll(Holds));
            if (transition != null)
            {
                foreach (var c in transition.conditions) triggers.Remove(StringToHash(c.parameter));
                Play(transition.to);
            }
            if (state == null) return;
            float from = normalizedTime * state.length;
            normalizedTime += Time.deltaTime * speed / Math.Max(state.length, 1e-4f);
            float to = normalizedTime * state.length;
            var current = state;
            // a non-looping state's events at or past its end are sent when the end is reached
            foreach (var e in current.events.ToArray())
                if (e.time >= from && (e.time < to || !current.loop && normalizedTime >= 1f && from < current.length)) Send(e);
            if (state != current) return;
            if (normalizedTime >= 1f && !state.loop && !string.IsNullOrEmpty(state.next))
                Play(state.next);
        }

        bool Holds(RuntimeAnimatorController.Condition c)
        {
            int id = StringToHash(c.parameter);
            switch (c.mode)
            {
                case AnimatorConditionMode.If: return GetBool(id) || triggers.Contains(id);
                // Every mode other than If is tested as Less here; the engine also has IfNot,
                // Greater, Equals and NotEqual.
                default: return GetFloat(id) < c.threshold;
            }
        }

        // as the engine sends an animation event: to the method of that name on each script of the animator's object
        void Send(RuntimeAnimatorController.Event e)
        {
            bool received = false;
            foreach (var mb in GetComponents<MonoBehaviour>())
                foreach (var m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != e.functionName) continue;
                    var ps = m.GetParameters();
                    if (ps.Length > 1) continue;
                    var type = ps.Length == 0 ? null : ps[0].ParameterType;
                    // Only a string parameter or none is matched, while the engine can also pass a
                    // float, an int, an object reference or the AnimationEvent itself.
                    object arg = type == typeof(string) ? e.stringParameter : null;
                    if (type != null && arg == null) continue;
                    received = true;
                    try { m.Invoke(mb, type == null ? null : new[] { arg }); }
                    catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                    break;
                }
            if (!received) Debug.LogError($"'{name}' AnimationEvent '{e.functionName}' has no receiver!");
        }
    }

    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }

    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
        }

        [SerializeField] MinMaxCurve rateOverTime = 10f;
        [SerializeField] float duration = 5f;
        [SerializeField] bool loop = true;
        [SerializeField] MinMaxCurve startLifetime = 5f;
        [SerializeField] ParticleSystemStopAction stopAction;
        float elapsed;
        bool playing, emitting, hooked;

        public EmissionModule emission => new EmissionModule(this);
        public bool isPlaying => playing;

        public void Play()
        {
            if (!emitting) elapsed = 0f;
            playing = emitting = true;
            if (!hooked) { hooked = true; EngineHost.FrameUpdate += Tick; }
        }

        void Tick()
        {
            if (this == null) { EngineHost.FrameUpdate -= Tick; hooked = false; return; }
            if (!playing || !gameObject.activeInHierarchy) return;
            elapsed += Time.deltaTime;
            if (emitting && !loop && elapsed >= duration) emitting = false;
            if (!emitting && elapsed >= duration + startLifetime.constant) Finish();
        }

        void Finish()
        {
            playing = emitting = false;
            switch (stopAction)
            {
                case ParticleSystemStopAction.Disable: gameObject.SetActive(false); break;
                case ParticleSystemStopAction.Destroy: Destroy(gameObject); break;
                case ParticleSystemStopAction.Callback:
                    foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
                        mb.GetType().GetMethod("OnParticleSystemStopped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(mb, null);
                    break;
            }
        }
    }
}
