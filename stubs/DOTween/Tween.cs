// Stand-in for DOTween (DG.Tweening), the tweening library: tweens, sequences and their frame-loop driver.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only part of DOTween's enums exists here. DOTween also has more eases, such as InSine and
    /// the Elastic kinds, as well as LoopType.Incremental and the WorldAxisAdd and LocalAxisAdd
    /// rotate modes. This stub can express none of them.
    /// </summary>
    public enum Ease { Unset, Linear, InOutSine, InQuad, OutQuad, OutCubic, OutExpo, OutBack, InOutBack, OutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal object target;
        internal float delay, delayElapsed, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, autoKill = true, unscaled;
        internal bool active = true, playing = true, started, complete, delayDone;
        internal int completedLoops;
        internal Sequence parent;
        internal TweenCallback onComplete, onKill, onUpdate, onPlay, onStepComplete;

        internal abstract float CycleDuration { get; }
        internal float FullDuration => loops < 0 ? CycleDuration : CycleDuration * loops;
        internal abstract void Startup();
        internal abstract void Apply(float time, float cycle);

        internal void Tick(float dt)
        {
            if (complete) return;
            if (!delayDone)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayDone = true;
            }
            Goto(position + dt);
        }

        internal void Goto(float pos)
        {
            if (!started)
            {
                started = true;
                Startup();
                onPlay?.Invoke();
            }
            float d = CycleDuration;
            bool done = loops >= 0 && pos >= FullDuration;
            if (pos < 0) pos = 0;
            if (done) pos = FullDuration;
            int cycle;
            float t;
            if (done)
            {
                cycle = Math.Max(loops, 1) - 1;
                t = d;
            }
            else
            {
                cycle = d > 0 ? (int)(pos / d) : 0;
                t = d > 0 ? pos - cycle * d : 0;
            }
            bool backwards = loopType == LoopType.Yoyo && cycle % 2 == 1;
            Apply(backwards ? d - t : t, d);
            int prevLoops = completedLoops;
            completedLoops = done ? Math.Max(loops, 1) : cycle;
            position = pos;
            if (complete && !done) complete = false;
            for (int i = prevLoops; i < completedLoops && active; i++) onStepComplete?.Invoke();
            if (!active) return;
            onUpdate?.Invoke();
            if (done && !complete)
            {
                complete = true;
                onComplete?.Invoke();
                if (autoKill && parent == null) Kill(false);
            }
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && !this.complete && loops >= 0) Goto(FullDuration);
            if (!active) return;
            active = false;
            playing = false;
            if (this is Sequence s) s.KillChildren();
            onKill?.Invoke();
        }

        internal void KillSilently()
        {
            active = false;
            playing = false;
            if (this is Sequence s) s.KillChildren();
        }

        internal static float Evaluate(Ease ease, float time, float duration)
        {
            if (duration <= 0) return 1f;
            float t = Mathf.Clamp01(time / duration);
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.OutBack: return 1f + c3 * Mathf.Pow(t - 1f, 3f) + c1 * Mathf.Pow(t - 1f, 2f);
                case Ease.InOutBack:
                    return t < 0.5f
                        ? Mathf.Pow(2f * t, 2f) * ((c2 + 1f) * 2f * t - c2) / 2f
                        : (Mathf.Pow(2f * t - 2f, 2f) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f) / 2f;
                case Ease.OutBounce: return Bounce(t);
                default: return 1f - (1f - t) * (1f - t);
            }
        }

        private static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d) return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }

    public class Tweener : Tween
    {
        private readonly float duration;
        internal Action startup;
        internal Action<float> apply;

        internal Tweener(float duration) { this.duration = duration; }

        internal override float CycleDuration => duration;
        internal override void Startup() => startup?.Invoke();
        internal override void Apply(float time, float cycle) => apply?.Invoke(Evaluate(ease, time, cycle));
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> items = new List<Item>();
        private float duration, lastStart;

        internal Sequence() { ease = Ease.Linear; }

        internal override float CycleDuration => duration;
        internal override void Startup() { }

        internal override void Apply(float time, float cycle)
        {
            float p = Evaluate(ease, time, cycle) * cycle;
            foreach (var item in items)
            {
                if (!active) return;
                if (item.tween != null)
                {
                    var t = item.tween;
                    float local = p - item.start - t.delay;
                    if (local < 0 && !t.started) continue;
                    t.Goto(Mathf.Clamp(local, 0, t.FullDuration));
                }
                else if (p >= item.start && !item.fired)
                {
                    item.fired = true;
                    item.callback?.Invoke();
                }
                else if (p < item.start) item.fired = false;
            }
        }

        internal Sequence Add(float start, Tween t, TweenCallback callback)
        {
            if (t != null)
            {
                t.parent = this;
                t.playing = false;
                duration = Math.Max(duration, start + t.delay + t.FullDuration);
            }
            else duration = Math.Max(duration, start);
            items.Add(new Item { start = start, tween = t, callback = callback });
            return this;
        }

        public Sequence Append(Tween t)
        {
            lastStart = duration;
            return Add(duration, t, null);
        }

        public Sequence Join(Tween t) => Add(lastStart, t, null);
        public Sequence AppendCallback(TweenCallback callback) => Add(duration, null, callback);

        public Sequence AppendInterval(float interval)
        {
            lastStart = duration;
            duration += interval;
            return this;
        }

        internal void KillChildren()
        {
            foreach (var item in items)
                if (item.tween != null) item.tween.KillSilently();
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// DOTween drives its tweens from a hidden component of its own, through Unity's Update,
        /// LateUpdate and FixedUpdate. Here every tween is ticked only by the host's frame event,
        /// so no late or fixed update timing exists.
        /// </summary>
        internal static T Register<T>(T t) where T : Tween
        {
            tweens.Add(t);
            EngineHost.FrameUpdate -= Update;
            EngineHost.FrameUpdate += Update;
            return t;
        }

        private static void Update()
        {
            var snapshot = tweens.ToArray();
            foreach (var t in snapshot)
            {
                if (!t.active || !t.playing || t.parent != null) continue;
                if (t.target is UnityEngine.Object o && o == null)
                {
                    Kill(t, false, true);
                    continue;
                }
                try
                {
                    t.Tick(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Kill(t, false, true);
                }
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        private static void Kill(Tween t, bool complete, bool silently)
        {
            if (silently) t.KillSilently();
            else t.Kill(complete);
        }

        public static Sequence Sequence() => Register(new Sequence());

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            TweenFactory.Make(getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b, null);

        public static Tweener To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration) =>
            TweenFactory.Make(getter, setter, endValue, duration,
                (a, b, p) => b.Substring(0, (int)Math.Round(b.Length * Mathf.Clamp01(p))), (a, b) => a + b, null);

        /// <summary>
        /// DOTween matches this argument against a tween's id as well as its target. This stub has
        /// no ids, so it compares only the target reference.
        /// </summary>
        public static int Kill(object target, bool complete = false)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null || !ReferenceEquals(t.target, target)) continue;
                Kill(t, complete, false);
                count++;
            }
            return count;
        }

        public static bool IsTweening(object target) =>
            tweens.Exists(t => t.active && t.parent == null && ReferenceEquals(t.target, target));

        public static int KillAll(bool complete = false)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                Kill(t, complete, false);
                count++;
            }
            tweens.Clear();
            return count;
        }
    }

    internal static class TweenFactory
    {
        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, object target)
        {
            T from = default, to = endValue;
            var t = new Tweener(duration) { target = target };
            t.startup = () =>
            {
                from = getter();
                to = t.relative && add != null ? add(from, endValue) : endValue;
            };
            t.apply = p => setter(lerp(from, to, p));
            return DOTween.Register(t);
        }

        internal static Tweener Custom(float duration, object target, Action startup, Action<float> apply)
        {
            var t = new Tweener(duration) { target = target, startup = startup, apply = apply };
            return DOTween.Register(t);
        }
    }
}
