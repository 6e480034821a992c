using System.Collections.Generic;
using System.Linq;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Core.Countdown;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.SaveModules;
using UnityEngine;
using Xunit;
using static Game.Tests.Fixture;
using static Game.Tests.Scenes;

namespace Game.Tests
{
    public class ContinueTests
    {
        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        // a new save of the given modules (SaveUtils.NewSave, AddModules, New, Start as the new-game actions run them)
        private static void NewSave(params SaveModule[] modules)
        {
            SaveUtils.NewSave();
            SaveUtils.SaveData.AddModules(modules);
            SaveUtils.SaveData.New();
            SaveUtils.SaveData.Start();
        }

        // the game is written to its file, its modules go, and the file is read back as Continue does
        private static void SaveAndContinue()
        {
            SaveUtils.SaveToSlot("run");
            Game.modules.Clear();
            SaveUtils.LoadFromSlot("run");
            SaveUtils.SaveData.Continue();
            SaveUtils.SaveData.Start();
        }

        [Fact]
        public void AnEndlessRunContinuesWithItsCountdownPointsScoreTimeAndHealedPatients()
        {
            Fixture.Reset();
            StartAllGlobalModules();

            // a time rush run: a new one starts from the parameter, a saved one from the countdown as it was
            NewSave(new TimeRushModeSaveModule());
            Assert.Equal(60f, SaveUtils.SaveData.GetModule<TimeRushModeSaveModule>().TimeLeft);
            Fixture.Set(Game.AddModule<CountdownModule>(), "countdownSeconds", 41.5f);
            Fixture.Set(Game.AddModule<EndlessModeGameTimeModule>(), "realTimeSinceBegin", 123f);
            SaveAndContinue();
            var rush = SaveUtils.SaveData.GetModule<TimeRushModeSaveModule>();
            Assert.Equal((41.5f, 123f), (rush.TimeLeft, rush.TimeSinceStart));

            // an infinity run: the points, score and patients come back into the started modules
            NewSave(new InfinityModeSaveModule());
            Assert.Equal(10f, SaveUtils.SaveData.GetModule<InfinityModeSaveModule>().CurrentPoints);
            var infinity = Game.AddModule<InfinityModule>();
            Fixture.Set(infinity, "points", 17f);
            Fixture.Set(infinity, "score", 5);
            Fixture.Set(infinity, "totalPatients", 3);
            SaveAndContinue();
            Game.AddModule<EventGameModule>().Start();
            infinity = Game.AddModule<InfinityModule>();
            infinity.Start();
            Assert.Equal((17f, 5, 3), (infinity.CurrentPoints, infinity.Score, infinity.TotalPatients));

            // a do-no-harm run: who was healed (and who died) and how often each event ran are kept
            Game.modules.Clear();
            NewSave(new DoNoHarmModeSaveModule());
            var save = SaveUtils.SaveData.GetModule<DoNoHarmModeSaveModule>();
            var visits = Field<SerializableDictionary<int, EndlessVisitInfo>>(save, "visitorsInfoData");
            visits.Add(7, new EndlessVisitInfo { lastVisitIndex = 1, lastVisitScore = 2f });
            visits.Add(8, new EndlessVisitInfo { lastVisitIndex = 2, lastVisitScore = -3f });
            visits.Add(9, new EndlessVisitInfo { lastVisitIndex = 3, lastVisitScore = 1f });
            save.GetEventSaveData("storm").eventCount = 2;
            Fixture.Set(Game.AddModule<DoNoHarmModule>(), "score", 3);
            SaveAndContinue();
            save = SaveUtils.SaveData.GetModule<DoNoHarmModeSaveModule>();
            Assert.Equal((2, true, false, 2, 3), (save.GetTotalHealedPatients(), save.IsDead(8), save.IsDead(7),
                save.GetEventSaveData("storm").eventCount, save.Score));
            Assert.Equal((3, 2f), (save.GetVisitInfo(9).lastVisitIndex, save.GetVisitInfo(7).lastVisitScore));
        }

        private static MedicineComponent Medicine(string id, int count, int max)
        {
            var medicine = Make<ParityMedicineComponent>(id, ("count", count), ("maxCount", max), ("medicineObjects", new TrustYourDoctor.Gadgets.ThrowMedicineAnimation[0]));
            Fixture.Set(medicine, "<Identifier>k__BackingField", id);
            return medicine;
        }

        private static GameItemPoint ItemPoint(string key)
        {
            var info = ScriptableObject.CreateInstance<GameItemInfo>();
            info.itemKey = key;
            info.prefab = new GameObject(key).AddComponent<GameItem>();
            info.prefab.gameItemInfo = info;
            return Make<GameItemPoint>("Point " + key, ("itemFilter", info));
        }

        // the office's shelves as the scene holds them: two medicines and three item points
        private static (GameInventories shelves, MedicineComponent[] medicines, GameItemPoint[] points) Office()
        {
            var medicines = new MedicineComponent[] { Medicine("Medicine/Even", 5, 5), Medicine("Medicine/Odd", 5, 5) };
            var points = new[] { ItemPoint("BrokenTachometer"), ItemPoint("small_syringe"), ItemPoint("Skull") };
            var shelves = Make<GameInventories>("GameInventories",
                ("medicines", Make<TreatmentMedicines>("Medicines", ("medicineComponents", medicines.ToList()))),
                ("doctorItems", Make<GameItemsContainer>("DoctorItems", ("gameItemPoints", points))));
            return (shelves, medicines, points);
        }

        [Fact]
        public void AClassicDayIsContinuedWithItsShelvesAndItsPatientsRecords()
        {
            Fixture.Reset();
            StartAllGlobalModules();
            NewSave(new InventorySaveModule(), new DaySaveModule());

            // a new game's shelves: the two starter items, the medicines full
            var (_, medicines, points) = Office();
            EngineHost.Step();
            Assert.Equal(new[] { false, false, true }, points.Select(p => p.IsFree));
            Assert.Equal(new[] { 5, 5 }, medicines.Select(m => m.Count));

            // the day goes on: a dose is given, the syringe is used up, a patient is recorded
            medicines[1].OnLoad(2);
            points[1].DestroyItem();
            var records = Game.AddModule<DailyRecordsGameModule>();
            records.Start();
            records.DailyRecords.Add(new DailyRecord { result = 2, baseIncome = 40 });
            SaveAndContinue();
            EngineHost.Reset();   // the office scene is loaded anew

            (_, medicines, points) = Office();
            EngineHost.Step();
            Assert.Equal(new[] { false, true, true }, points.Select(p => p.IsFree));
            Assert.Equal(new[] { 5, 2 }, medicines.Select(m => m.Count));
            var day = SaveUtils.SaveData.GetModule<DaySaveModule>();
            Assert.Equal((2, 40), (Assert.Single(day.DailyRecords).result, day.DailyRecords[0].baseIncome));

            // saved again without the records module (another scene), the loaded records are kept
            SaveAndContinue();
            Assert.Single(SaveUtils.SaveData.GetModule<DaySaveModule>().DailyRecords);
        }
    }
}
