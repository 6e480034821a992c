using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiteZa.Core;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.SceneActions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// Counts how often the container ticked and ended each module, so tests can tell a skipped
        /// tick from an ended module.
        /// </summary>
        public class BaseModule : GameModule
        {
            public int ticks, ends;
            public override void Tick() => ticks++;
            public override void End() => ends++;
        }

        public class DerivedModule : BaseModule
        {
        }

        public class CountingModule : BaseModule
        {
            public float resumedAt = -1;

            public IEnumerator Wait(float seconds)
            {
                yield return new WaitForSeconds(seconds);
                resumedAt = Time.time;
            }
        }

        [Fact]
        public void SingletonKeepsTheFirstInstanceAndDestroysLaterCopies()
        {
            Fixture.Reset();
            var first = new GameObject("GameModuleManager").AddComponent<GameModuleManager>();
            var copyObject = new GameObject("GameModuleManager (copy)");
            copyObject.AddComponent<GameModuleManager>();
            // One step lets the copy's startup run. The whole copy GameObject is expected to be
            // gone, not just its component.
            EngineHost.Step();

            Assert.True(copyObject == null);
            Assert.Same(first, Singleton<GameModuleManager>.Instance);

            Object.Destroy(first.gameObject);
            // After the kept instance is destroyed, Instance must return to null instead of
            // pointing at the dead manager.
            EngineHost.Step();
            Assert.Null(Singleton<GameModuleManager>.Instance);
        }

        [Fact]
        public void GameModulesTickWithTheManagerAcrossScenesAndTheirCoroutinesWaitTheirTime()
        {
            Fixture.Reset();
            var level = new GameObject("Level");
            new InitializeGameModuleManagerAction().Start();
            var manager = Singleton<GameModuleManager>.Instance;
            var module = GameModulesHandler.GameModules.AddModule<CountingModule>();

            // The module survives the scene change: 2 frames before the load and 1 after give 3
            // ticks. The 2 frames with the manager disabled must add none.
            EngineHost.RunFrames(2);
            SceneManager.LoadScene("MainMenu");
            EngineHost.RunFrames(1);
            manager.enabled = false;
            EngineHost.RunFrames(2);
            Assert.True(level == null);
            Assert.Equal(3, module.ticks);

            manager.enabled = true;
            float start = Time.time;
            var stopped = module.StartCoroutine(module.Wait(0.1f));
            // The stopped 0.1 s wait must never set resumedAt, so only the 0.5 s wait can end the
            // loop.
            module.StopCoroutine(stopped);
            module.StartCoroutine(module.Wait(0.5f));
            Assert.True(EngineHost.RunUntil(() => module.resumedAt >= 0, 120));
            // At 60 fps the resume may come up to one and a half frames late: 0.5 s to 0.525 s
            // after the start.
            Assert.InRange(module.resumedAt - start, 0.5f, 0.5f + 1.5f / 60);
        }

        [Fact]
        public void ModuleContainerFindsAwaitsRemovesAndEndsItsModules()
        {
            Fixture.Reset();
            var container = GameModulesHandler.GameModules;
            var awaited = new List<BaseModule>();
            container.AwaitModule<DerivedModule>(awaited.Add);
            // string is not a module and is skipped, so the container holds a single module. The
            // DerivedModule awaiter is still not called here.
            container.AddModules(typeof(DerivedModule), typeof(string));
            Assert.Empty(awaited);
            var first = (DerivedModule)container.modules.Single();

            var derived = (DerivedModule)GameModulesHandler.AddGameModule(typeof(DerivedModule));
            container.AddModule<DerivedModule>();
            // The DerivedModule awaiter fired once, for the handler-added module, and not for the
            // third add. An awaiter registered after the fact resolves at once to the earliest
            // module assignable to the type.
            container.AwaitModule<BaseModule>(awaited.Add);
            Assert.Equal(new BaseModule[] { derived, first }, awaited);
            Assert.Same(first, container.GetModule<BaseModule>());
            Assert.False(container.TryGetModule<CountingModule>(out var none));
            Assert.Null(none);

            var removed = new List<GameModule>();
            container.OnModuleRemoved += removed.Add;
            var exact = container.AddModule<BaseModule>();
            // Removal by type matches only the exact type: the two derived modules stay, and
            // OnModuleRemoved reports just the one module.
            container.RemoveModule(typeof(BaseModule));
            Assert.Equal(new GameModule[] { exact }, removed);

            var left = container.modules.Cast<BaseModule>().ToList();
            // Even while paused, End ends every module exactly once and empties the list, and the
            // paused tick adds no Tick.
            container.isPaused = true;
            container.End();
            GameModulesHandler.TickModules();
            Assert.Empty(container.modules);
            Assert.Equal(3, left.Count);
            Assert.All(left, m => Assert.Equal((0, 1), (m.ticks, m.ends)));
        }

        [Fact]
        public void ContinuedSaveKeepsLoadedModulesAndAddsTheMissingOnes()
        {
            Fixture.Reset();
            var loaded = new AnalyticsSaveModule();
            loaded.ReachedAnEnding();
            SaveUtils.GlobalSave = new SaveData { modules = { loaded } };
            SaveUtils.GlobalSave.Continue();
            // AddGlobalModules(true) keeps the loaded instance and appends only the missing
            // modules after it, in the order asserted below.
            SaveUtils.AddGlobalModules(true);

            Assert.True(loaded.FinishedGameOnce);
            // Adding a second instance of a type already present returns the existing module
            // instead of replacing it.
            Assert.Same(loaded, SaveUtils.GlobalSave.AddModule(new AnalyticsSaveModule(), true));
            Assert.NotNull(SaveUtils.GlobalSave.AddModule<NightmareModeSaveModule>(true).GetEventSaveData("plague"));
            Assert.Equal(new[] { typeof(AnalyticsSaveModule), typeof(SavesMapSaveModule), typeof(SettingsSaveModule), typeof(NightmareModeSaveModule) },
                SaveUtils.GlobalSave.modules.Select(m => m.GetType()));
        }
    }
}
