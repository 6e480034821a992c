/*
 * Tests for ActionContainer, using FramesAction to log, with the frame number, when each action
 * starts and ends. Actions added between waiters form one batch that starts together. The next
 * batch starts only once every action in the earlier one has finished, and the completion callback
 * runs after the last. The second test checks that consecutive waiters do not stall the run, and
 * that an exception in an action stops later batches and is rethrown by the task.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MiteZa.SceneManagement;
using UnityEngine;
using Xunit;
using Action = MiteZa.SceneManagement.Action;

namespace Game.Tests
{
    public class LibraryTests
    {
        private class FramesAction : Action
        {
            private readonly string name;
            private readonly int frames;
            private readonly List<string> log;

            public FramesAction(string name, int frames, List<string> log)
            {
                this.name = name;
                this.frames = frames;
                this.log = log;
            }

            public override float Progress => 0;

            public override async UniTask Start()
            {
                log.Add($"{name} start {EngineHost.Frame}");
                // Yields once per frame, so an action of n frames ends n frames after it starts; a
                // negative count skips the loop and throws at once.
                for (int i = 0; i < frames; i++) await UniTask.Yield();
                if (frames < 0) throw new InvalidOperationException(name);
                log.Add($"{name} end {EngineHost.Frame}");
            }
        }

        [Fact]
        public void ActionContainerStartsEachBatchAfterThePreviousOneCompleted()
        {
            Fixture.Reset();
            var log = new List<string>();
            var container = new ActionContainer();
            container.AddAction(new FramesAction("a", 3, log));
            container.AddAction(new FramesAction("b", 1, log));
            container.AddWaiter();
            container.AddAction(new DelegateAction(() => log.Add($"delegate {EngineHost.Frame}")));
            container.AddAction(new FramesAction("c", 2, log));

            var task = container.RunTask(() => log.Add($"done {EngineHost.Frame}"));
            EngineHost.RunFrames(10);

            // Trace: a and b start at frame 0, and b ends at 1 while a ends at 3. The waiter holds
            // the delegate and c until a ends, so both start at 3. c ends two frames later at 5,
            // and done follows in that same frame.
            Assert.Equal(new[] { "a start 0", "b start 0", "b end 1", "a end 3", "delegate 3", "c start 3", "c end 5", "done 5" }, log);
        }

        [Fact]
        public void ActionContainerPassesEmptyBatchesAndStopsAtAFailedAction()
        {
            Fixture.Reset();
            var log = new List<string>();
            var container = new ActionContainer();
            container.AddAction(new FramesAction("a", 1, log));
            container.AddWaiter();
            container.AddWaiter();
            container.AddAction(new FramesAction("b", 1, log));
            bool done = false;
            var task = container.RunTask(() => done = true);
            EngineHost.RunFrames(4);
            Assert.True(done);

            var failing = new ActionContainer();
            failing.AddAction(new FramesAction("bad", -1, log));
            failing.AddWaiter();
            failing.AddAction(new FramesAction("never", 1, log));
            var failed = failing.RunTask(() => log.Add("failed done"));
            EngineHost.RunFrames(3);
            Assert.DoesNotContain(log, x => x.StartsWith("never") || x == "failed done");
            // The container's task carries the action's InvalidOperationException, so GetResult
            // rethrows it.
            Assert.Throws<InvalidOperationException>(() => failed.GetAwaiter().GetResult());
        }
    }
}
