using System;
using System.IO;
using System.Linq;
using MiteZa.Core;
using MiteZa.GameModules;
using MiteZa.TrustYourDoctor.Shaders.DrunkEffect;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.CreaturesSystem;
using TrustYourDoctor.Runtime.TimeVisuals;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.Fixture;
using static Game.Tests.Scenes;
using static UnityEngine.Object;

namespace Game.Tests
{
    public class ModsTests : IDisposable
    {
        private static readonly string folder = Path.Combine(Application.dataPath, "Mods");

        public void Dispose() => Directory.Delete(folder, true);

        // the office's door with its path, its shelves (the doctor's with a place for laudanum) and its totem shelf
        private static void MakeSceneObjects(Scene scene, LoadSceneMode mode)
        {
            EventSystemAndCameraPoint(scene, mode);
            if (scene.buildIndex != 2) return;
            DoorAndPath();
            Shelves();
            Set(Singleton<GameInventories>.Instance.doctorItems, "gameItemPoints",
                new[] { Make<GameItemPoint>("Laudanum point", ("itemFilter", Resources.Load<GameItemInfo>("GameItems/Laudanum"))) });
            new GameObject("Totems").AddComponent<TotemsController>();
            var pig = Make<PigAnomaly>("Pig", ("_animator", new GameObject("Pig animator").AddComponent<Animator>()));
            Make<ClockVisual>("Clock", ("hourArrow", new GameObject("Hour").transform), ("minuteArrow", new GameObject("Minute").transform),
                ("clockAnimations", new ClockAnimalAnimation[] { pig }));
        }

        // a key pressed and released between frames, read by the legacy input
        private static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            EngineHost.Step();
            Input.SetKey(key, false);
            EngineHost.Step();
        }

        [Fact]
        public void ModsFileSetsTheCoinsAndTurnsOnTheCheatsInGameplaySkippingABadEntry()
        {
            // the first entry's money is no number: it is skipped, and the entries after it are applied
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Mods.dgsf"), "{\"mods\": [\"SetMoney_many\", \"SetMoney_17\", \"GiveItems_Laudanum\", \"CheatsActive\"]}");
            var (ui, _) = StartClassicGame(MakeSceneObjects);
            Assert.Equal(17, GameModulesHandler.GameModules.GetModule<GlobalGameVariablesModule>().GetCoins());
            Assert.True(Singleton<GameInventories>.Instance.doctorItems.HasItem("Laudanum"));

            // the cheats' keys: U starts the clock's pig alarm and again stops it at its next loop, O starts the drunk effect, the backquote opens the cheats menu with its cheats
            Press(KeyCode.U);
            var pig = FindObjectOfType<PigAnomaly>();
            Assert.True(pig.Playing);
            Press(KeyCode.U);
            FindObjectOfType<ClockVisual>().A_DoLoop();
            Assert.False(pig.Playing);
            Press(KeyCode.O);
            Assert.NotNull(FindObjectOfType<DrunkEffectController>());
            Press(KeyCode.BackQuote);
            Assert.True(ui.GetWidget("_cheatsMenu", out CheatsWindowWidget cheats));
            Assert.Contains("Set light to", string.Join(",", cheats.GetComponentsInChildren<CheatButton>().Select(b => b.label.text)));
        }
    }
}
