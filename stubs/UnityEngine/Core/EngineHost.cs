// Stand-in for the Unity engine's player loop and message dispatch (UnityEngine), written for this project's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Collections.Concurrent;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static event Action FrameUpdate;
        public static int Frame { get; private set; }
        public static bool QuitRequested => quitRequested;
        // while a frame runs: input given then is seen by this frame, input given between frames by the next
        internal static bool InFrame { get; private set; }

        internal static bool quitRequested;
        static bool quitHandled, started, initMethodsRun;
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();

        internal static void ScheduleDestroy(Object obj, float time) => pendingDestroy.Add((obj, time));

        // like the engine's main-thread context: awaits resume in the frame loop, async void exceptions are logged
        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback cb, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            /// <summary>
            /// Send runs the callback at once on whichever thread calls it; Unity's main-thread
            /// context does this only on the main thread, and from other threads queues the work
            /// and waits for the frame loop to run it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
            internal void Clear() { while (queue.TryDequeue(out _)) { } }
            internal void Execute()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var w); n--)
                {
                    try { w.cb(w.state); } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
        static readonly MainThreadContext context = new MainThreadContext();

        internal static void EnsureStarted()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
            if (started) return;
            started = true;
            SceneManager.Init();
            if (initMethodsRun) return;
            initMethodsRun = true;
            // the engine's module assemblies (UnityEngine.*Module), named in the scripts' reflection, are this one
            AppDomain.CurrentDomain.AssemblyResolve += (_, e) => e.Name.StartsWith("UnityEngine.") ? typeof(EngineHost).Assembly : null;
            var methods = new List<(MethodInfo m, RuntimeInitializeLoadType t)>();
            var stubs = typeof(EngineHost).Assembly;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm != stubs && !asm.GetReferencedAssemblies().Any(n => n.Name == stubs.GetName().Name)) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is { } a && m.GetParameters().Length == 0)
                            methods.Add((m, a.loadType));
            }
            int Rank(RuntimeInitializeLoadType t) => t switch
            {
                RuntimeInitializeLoadType.SubsystemRegistration => 0, RuntimeInitializeLoadType.AfterAssembliesLoaded => 1,
                RuntimeInitializeLoadType.BeforeSplashScreen => 2, RuntimeInitializeLoadType.BeforeSceneLoad => 3, _ => 4
            };
            methods = methods.OrderBy(x => Rank(x.t)).ToList();
            CallStatic(methods.Where(x => Rank(x.t) < 4).Select(x => x.m));
            afterSceneLoad = methods.Where(x => Rank(x.t) == 4).Select(x => x.m).ToList();
        }

        static List<MethodInfo> afterSceneLoad;
        static bool bootSceneAnnounced;

        static void CallStatic(IEnumerable<MethodInfo> methods)
        {
            foreach (var m in methods)
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static void Step()
        {
            EnsureStarted();
            if (!bootSceneAnnounced)
            {
                bootSceneAnnounced = true;
                SceneManager.AnnounceBootScene();
                if (afterSceneLoad != null) { var m = afterSceneLoad; afterSceneLoad = null; CallStatic(m); }
            }
            Frame++;
            InFrame = true;
            Time.Advance();
            foreach (var op in operations.ToArray()) op.Tick();

            var all = behaviours.ToArray();
            foreach (var mb in all)
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    if (Lifecycle.Call(mb, Lifecycle.Get(mb).Start) is IEnumerator e && mb.isActiveAndEnabled) mb.StartCoroutine(e);
                }
            // FixedUpdate runs exactly once per Step whenever timeScale is above zero, whereas
            // Unity runs it zero or more times per frame, as many as fixed timesteps have built
            // up.
            if (Time.timeScale > 0) Dispatch(all, m => m.FixedUpdate);
            Dispatch(all, m => m.Update);
            Coroutines.Tick(Coroutines.WaitFrame);
            context.Execute();
            try { FrameUpdate?.Invoke(); } catch (Exception ex) { Debug.LogException(ex); }
            Dispatch(all, m => m.LateUpdate);
            // the engine destroys the frame's objects before it renders (OnGUI), end-of-frame comes after rendering
            if (pendingDestroy.Count > 0)
            {
                var due = pendingDestroy.Where(p => p.time <= Time.time).ToList();
                pendingDestroy.RemoveAll(p => p.time <= Time.time);
                foreach (var (obj, _) in due) Lifecycle.DestroyNow(obj);
            }
            // OnGUI is called once per frame here, while Unity calls it at least twice per frame
            // (layout and repaint) and again for each input event.
            Dispatch(all, m => m.OnGUI);
            Coroutines.Tick(Coroutines.WaitEndOfFrame);

            if (quitRequested && !quitHandled)
            {
                quitHandled = true;
                foreach (var mb in behaviours.ToArray())
                    if (!mb.destroyed) Lifecycle.Call(mb, Lifecycle.Get(mb).OnApplicationQuit);
                foreach (var go in gameObjects.ToArray())
                    if (!go.destroyed && go.transform.parent == null) Lifecycle.DestroyNow(go);
            }
            InFrame = false;
        }

        static void Dispatch(MonoBehaviour[] all, Func<Lifecycle.Messages, MethodInfo> pick)
        {
            foreach (var mb in all)
            {
                var m = pick(Lifecycle.Get(mb));
                if (m != null && mb.started && mb.isActiveAndEnabled) Lifecycle.Call(mb, m);
            }
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Step(); }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        // set by the start program: Run then paces its frames to real time instead of running them at full speed
        public static bool RealTime { get; set; }

        public static void Run(int maxFrames = int.MaxValue)
        {
            EnsureStarted();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < maxFrames && !quitRequested; i++)
            {
                Step();
                if (RealTime && (i + 1) * (double)Time.Step * 1000 - clock.ElapsedMilliseconds is var ahead && ahead >= 1) Thread.Sleep((int)ahead);
            }
        }

        // raised first thing in Reset, so the libraries running on the frame loop drop their pending work
        public static event Action Resetting;

        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (var go in gameObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null) Lifecycle.DestroyNow(go);
            gameObjects.Clear();
            behaviours.Clear();
            operations.Clear();
            pendingDestroy.Clear();
            Coroutines.all.Clear();
            context.Clear();
            Resources.ClearCache();
            Time.Reset();
            Frame = 0;
            InFrame = false;
            quitRequested = quitHandled = false;
            started = bootSceneAnnounced = false;
            Application.ResetState();
            Input.ResetState();
            GUI.ResetState();
            PlayerPrefs.Reload();
            EnsureStarted();
        }
    }

    static class Lifecycle
    {
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit;
        }
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

        internal static Messages Get(Object o)
        {
            var type = o.GetType();
            if (cache.TryGetValue(type, out var m)) return m;
            m = new Messages();
            foreach (var f in typeof(Messages).GetFields()) f.SetValue(m, FindMethod(type, f.Name, 0));
            return cache[type] = m;
        }

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition) return m;
            return null;
        }

        internal static object Call(Object target, MethodInfo m)
        {
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            return null;
        }

        internal static void AwakeAsset(ScriptableObject so)
        {
            var m = Get(so);
            Call(so, m.Awake);
            Call(so, m.OnEnable);
        }

        internal static void Activate(Component c)
        {
            if (c is Animator animator && !c.destroyed) animator.Hook();
            if (!(c is MonoBehaviour mb) || c.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, Get(mb).Awake);
                if (mb.destroyed || mb.go == null || !mb.go.activeInHierarchy) return;
            }
            Enable(mb);
        }

        internal static void Enable(Behaviour b)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (!mb.awoken) { Activate(mb); return; }
            if (mb.onEnableCalled || !mb.enabled) return;
            mb.onEnableCalled = true;
            Call(mb, Get(mb).OnEnable);
        }

        internal static void Disable(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Call(mb, Get(mb).OnDisable);
        }

        // Called after go's activeInHierarchy flipped.
        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive)
            {
                foreach (var g in go.SelfAndDescendants(false).ToArray())
                    foreach (var c in g.components.ToArray())
                        if (g.activeInHierarchy) Activate(c);
            }
            else DeactivateTree(go);
        }

        static void DeactivateTree(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    Coroutines.Stop(mb, _ => true);
                }
            foreach (var child in g.transform.children.ToArray())
                if (child.gameObject.activeSelf) DeactivateTree(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) DeactivateTree(go);
                    var all = go.SelfAndDescendants(true).ToList();
                    foreach (var g in all)
                        foreach (var c in g.components.ToArray())
                            if (c is MonoBehaviour mb && mb.awoken) Call(mb, Get(mb).OnDestroy);
                    go.transform.parentT?.children.Remove(go.transform);
                    go.transform.parentT = null;
                    foreach (var g in all)
                    {
                        foreach (var c in g.components) Kill(c);
                        g.destroyed = true;
                        EngineHost.gameObjects.Remove(g);
                    }
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour m2)
                    {
                        Disable(m2);
                        if (m2.awoken) Call(m2, Get(m2).OnDestroy);
                    }
                    c.go?.components.Remove(c);
                    Kill(c);
                    break;
                case ScriptableObject so:
                    Call(so, Get(so).OnDisable);
                    Call(so, Get(so).OnDestroy);
                    so.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, _ => true);
                EngineHost.behaviours.Remove(mb);
            }
        }
    }

    static class Coroutines
    {
        internal const int WaitNone = 0, WaitFrame = 1, WaitTime = 2, WaitEndOfFrame = 3, WaitCoroutine = 5, WaitAsync = 6;
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            all.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in all.ToArray())
                if (c.owner == (object)owner && match(c)) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            all.Remove(c);
        }

        static void Advance(Coroutine c)
        {
            c.kind = WaitNone;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.owner); Finish(c); return; }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                c.frame = EngineHost.Frame;
                switch (top.Current)
                {
                    case WaitForSeconds w: c.kind = WaitTime; c.until = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: c.kind = WaitEndOfFrame; return;
                    case Coroutine other: if (other.done) continue; c.kind = WaitCoroutine; c.waitOn = other; return;
                    case AsyncOperation op: if (op.isDone) continue; c.kind = WaitAsync; c.waitOn = op; return;
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    // A yielded WaitForFixedUpdate also lands here and resumes after the next
                    // frame's Update, not after FixedUpdate as in Unity.
                    default: c.kind = WaitFrame; return;
                }
            }
        }

        static bool Ready(Coroutine c, int phase)
        {
            switch (c.kind)
            {
                case WaitFrame: return phase == WaitFrame && EngineHost.Frame > c.frame;
                case WaitTime: return phase == WaitFrame && EngineHost.Frame > c.frame && Time.time >= c.until;
                case WaitEndOfFrame: return phase == WaitEndOfFrame;
                case WaitCoroutine: return phase == WaitFrame && ((Coroutine)c.waitOn).done;
                case WaitAsync: return phase == WaitFrame && ((AsyncOperation)c.waitOn).isDone;
                default: return false;
            }
        }

        internal static void Tick(int phase)
        {
            foreach (var c in all.ToArray())
                if (!c.done && Ready(c, phase)) Advance(c);
        }
    }
}
