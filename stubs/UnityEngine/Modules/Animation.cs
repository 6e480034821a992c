// Stand-in for the Unity engine's animator and particle system (UnityEngine), written for this project's scripts: states and particles run on the frame loop by their lengths, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class RuntimeAnimatorController : Object
    {
        [Serializable]
        public class State
        {
            public string name;
            public float length = 1f;
            public bool loop;
            public string next;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }
        public string defaultState;
        public List<State> states = new List<State>();
        internal State Find(int hash) => states.Find(s => Animator.StringToHash(s.name) == hash);
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public int shortNameHash { get; internal set; }
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public bool loop { get; internal set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly HashSet<int> triggers = new HashSet<int>();
        RuntimeAnimatorController.State state;
        int stateHash;
        float normalizedTime;
        bool hooked;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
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

        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;
        public void SetTrigger(string name) => triggers.Add(StringToHash(name));
        public void SetTrigger(int id) => triggers.Add(id);

        public bool HasState(int layerIndex, int stateID) => runtimeAnimatorController && runtimeAnimatorController.Find(stateID) != null;

        public void Play(string stateName) => Play(StringToHash(stateName), -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            var next = runtimeAnimatorController ? runtimeAnimatorController.Find(stateNameHash) : null;
            Enter(next, stateNameHash, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (state == null && stateHash == 0 && runtimeAnimatorController && !string.IsNullOrEmpty(runtimeAnimatorController.defaultState))
                Play(runtimeAnimatorController.defaultState);
            return Info();
        }

        AnimatorStateInfo Info() => new AnimatorStateInfo
        {
            name = state?.name, shortNameHash = stateHash, fullPathHash = state != null ? StringToHash("Base Layer." + state.name) : stateHash,
            normalizedTime = normalizedTime, length = state?.length ?? 0f, speed = speed, loop = state?.loop ?? false,
        };

        void Enter(RuntimeAnimatorController.State next, int hash, float time)
        {
            if (state != null) foreach (var b in state.behaviours) if (b) b.OnStateExit(this, Info(), 0);
            state = next; stateHash = hash; normalizedTime = time;
            if (state != null) foreach (var b in state.behaviours) if (b) b.OnStateEnter(this, Info(), 0);
            if (!hooked) { hooked = true; EngineHost.FrameUpdate += Tick; }
        }

        void Tick()
        {
            if (this == null) { EngineHost.FrameUpdate -= Tick; hooked = false; return; }
            if (!isActiveAndEnabled || state == null) return;
            normalizedTime += Time.deltaTime * speed / Math.Max(state.length, 1e-4f);
            foreach (var b in state.behaviours) if (b) b.OnStateUpdate(this, Info(), 0);
            if (normalizedTime >= 1f && !state.loop && !string.IsNullOrEmpty(state.next))
                Play(state.next);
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

        public void Play() => Play(true);
        public void Play(bool withChildren)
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
