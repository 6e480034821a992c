// Stand-in for the Unity engine's coroutine and async-operation types (UnityEngine), written for this project's scripts.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal bool done;
        internal int kind;          // see Coroutines.Wait*
        internal object waitOn;
        internal float until;
        internal int frame;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float endTime = -1;
        readonly float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (endTime < 0) endTime = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < endTime;
                if (!wait) endTime = -1;
                return wait;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action onDone;           // runs the work when the operation finishes
        internal int framesLeft = 1;
        bool isDoneValue;
        Action<AsyncOperation> completedHandlers;

        public bool isDone => isDoneValue;
        public float progress { get; internal set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDoneValue) value?.Invoke(this); else completedHandlers += value; }
            remove => completedHandlers -= value;
        }

        internal void Tick()
        {
            if (isDoneValue) return;
            // Progress rises in fixed steps of 0.45 per frame up to 0.9 and then jumps to 1,
            // rather than following real loading work as in Unity.
            if (framesLeft > 0) { framesLeft--; progress = Math.Min(0.9f, progress + 0.45f); return; }
            Finish();
        }
        internal void Finish()
        {
            if (isDoneValue) return;
            try { onDone?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            progress = 1;
            isDoneValue = true;
            EngineHost.operations.Remove(this);
            var h = completedHandlers; completedHandlers = null;
            try { h?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
