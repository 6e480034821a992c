// Stand-in for UniTask (Cysharp.Threading.Tasks), the frame-loop async library, written for this project's scripts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Cysharp.Threading.Tasks.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal readonly UniTaskSource source;

        internal UniTask(UniTaskSource source) { this.source = source; }

        public static UniTask CompletedTask => default;

        public Awaiter GetAwaiter() => new Awaiter(source);

        public static UniTask Yield()
        {
            var s = new UniTaskSource();
            int frame = EngineHost.Frame;
            UniTaskFrameLoop.Add(() =>
            {
                if (EngineHost.Frame == frame) return false;
                s.TrySetResult();
                return true;
            });
            return new UniTask(s);
        }

        public static UniTask WaitWhile(Func<bool> predicate)
        {
            if (!predicate()) return CompletedTask;
            var s = new UniTaskSource();
            UniTaskFrameLoop.Add(() =>
            {
                try
                {
                    if (predicate()) return false;
                    s.TrySetResult();
                }
                catch (Exception e)
                {
                    s.TrySetException(e);
                }
                return true;
            });
            return new UniTask(s);
        }

        public static UniTask WaitForSeconds(float duration)
        {
            var s = new UniTaskSource();
            float elapsed = 0;
            int frame = EngineHost.Frame;
            UniTaskFrameLoop.Add(() =>
            {
                if (EngineHost.Frame == frame) return false;
                elapsed += Time.deltaTime;
                if (elapsed < duration) return false;
                s.TrySetResult();
                return true;
            });
            return new UniTask(s);
        }

        public static UniTask WhenAll(IEnumerable<UniTask> all)
        {
            var tasks = all.ToArray();
            var pending = tasks.Where(t => t.source != null && t.source.Status == UniTaskStatus.Pending).ToArray();
            var s = new UniTaskSource();
            int left = pending.Length;
            // Runs only after every pending task has ended, then reports the first task in input
            // order that did not succeed, whether it faulted or was canceled; UniTask's WhenAll
            // ends as soon as any one task faults or is canceled. For example, if B faults while A
            // is still running, the stub keeps waiting for A.
            void Finish()
            {
                foreach (var t in tasks)
                {
                    if (t.source == null || t.source.Status == UniTaskStatus.Succeeded) continue;
                    t.source.observed = true;
                    if (t.source.Status == UniTaskStatus.Faulted) s.TrySetException(t.source.exception.SourceException);
                    else s.TrySetCanceled();
                    return;
                }
                s.TrySetResult();
            }
            if (left == 0)
            {
                Finish();
                return new UniTask(s);
            }
            foreach (var t in pending)
                t.source.OnCompleted(() =>
                {
                    if (--left == 0) Finish();
                });
            return new UniTask(s);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly UniTaskSource source;

            internal Awaiter(UniTaskSource source) { this.source = source; }

            public bool IsCompleted => source == null || source.Status != UniTaskStatus.Pending;
            public void GetResult() => source?.GetResult();
            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);

            public void UnsafeOnCompleted(Action continuation)
            {
                if (source == null) continuation();
                else source.OnCompleted(continuation);
            }
        }
    }

    public enum UniTaskStatus { Pending, Succeeded, Faulted, Canceled }

    internal sealed class UniTaskSource
    {
        private List<Action> continuations;
        internal ExceptionDispatchInfo exception;
        internal bool observed;

        public UniTaskStatus Status { get; private set; }

        public bool TrySetResult() => Complete(UniTaskStatus.Succeeded, null);
        public bool TrySetCanceled() => Complete(UniTaskStatus.Canceled, null);

        public bool TrySetException(Exception e) =>
            e is OperationCanceledException
                ? Complete(UniTaskStatus.Canceled, null)
                : Complete(UniTaskStatus.Faulted, ExceptionDispatchInfo.Capture(e));

        private bool Complete(UniTaskStatus status, ExceptionDispatchInfo error)
        {
            if (Status != UniTaskStatus.Pending) return false;
            Status = status;
            exception = error;
            var list = continuations;
            continuations = null;
            if (list != null)
            {
                foreach (var c in list) c();
            }
            else if (status == UniTaskStatus.Faulted)
            {
                UniTaskFrameLoop.Add(() =>
                {
                    if (!observed) Debug.LogException(error.SourceException);
                    return true;
                });
            }
            return true;
        }

        /// <summary>
        /// Any number of continuations may wait on one source here, and each runs once on
        /// completion; UniTask lets a task be awaited only once.
        /// </summary>
        public void OnCompleted(Action continuation)
        {
            observed = true;
            if (Status != UniTaskStatus.Pending)
            {
                continuation();
                return;
            }
            (continuations ??= new List<Action>()).Add(continuation);
        }

        public void GetResult()
        {
            observed = true;
            if (Status == UniTaskStatus.Faulted) exception.Throw();
            if (Status == UniTaskStatus.Canceled) throw new OperationCanceledException();
            if (Status == UniTaskStatus.Pending) throw new InvalidOperationException("UniTask is not completed yet.");
        }
    }

    internal static class UniTaskFrameLoop
    {
        private static readonly List<Func<bool>> items = new List<Func<bool>>();

        public static void Add(Func<bool> step)
        {
            items.Add(step);
            EngineHost.FrameUpdate -= Run;
            EngineHost.FrameUpdate += Run;
            EngineHost.Resetting -= items.Clear;
            EngineHost.Resetting += items.Clear;
        }

        private static void Run()
        {
            var snapshot = items.ToArray();
            items.Clear();
            foreach (var step in snapshot)
            {
                bool done = true;
                try
                {
                    done = step();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (!done) items.Add(step);
            }
        }
    }
}

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        private UniTaskSource source;
        private bool completed;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task
        {
            get
            {
                if (source != null) return new UniTask(source);
                if (completed) return UniTask.CompletedTask;
                source = new UniTaskSource();
                return new UniTask(source);
            }
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult()
        {
            if (source == null) completed = true;
            else source.TrySetResult();
        }

        public void SetException(Exception exception)
        {
            source ??= new UniTaskSource();
            source.TrySetException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            source ??= new UniTaskSource();
            IAsyncStateMachine box = stateMachine;
            awaiter.OnCompleted(box.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            source ??= new UniTaskSource();
            IAsyncStateMachine box = stateMachine;
            awaiter.UnsafeOnCompleted(box.MoveNext);
        }
    }
}
