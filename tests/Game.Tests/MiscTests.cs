/*
 * Exercises a set of smaller game systems through their game modules, save modules and scene
 * components: the priest's and gravedigger's list papers, the cult medicine count, the coin jar,
 * the feedback stars, the mods file, the cockroach infestation, rotting office objects and the
 * nightly bottle removal. Shared helpers load the two shipped villagers into a fresh run, set up
 * the treatment table, make patients with a level-4 fever illness and build the desk's list paper
 * from a pool. Story actions are run by filling their fields by name and calling ProcessAction.
 * Save checks write a save module to JSON, read it back in its place, then remove and restart the
 * game module, so what it reports next has passed through the save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MiteZa.AnalyticsModule;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.Runtime.Achievements;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using Testing.GlobalTests.Priest;
using TMPro;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.Gravedigger;
using TrustYourDoctor.Core.Mods;
using TrustYourDoctor.Core.NewFishmanSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.PriestGameplay;
using TrustYourDoctor.Core.Symptoms;
using TrustYourDoctor.GamesummitDemo;
using TrustYourDoctor.Runtime.Cult;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.InterationSystem;
using TrustYourDoctor.Runtime.ListPaper;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.Symptoms;
using TrustYourDoctor.Runtime.UI.PaperNotes;
using TrustYourDoctor.Runtime.VFX;
using TrustYourDoctor.StorySystem;
using TrustYourDoctor.StorySystem.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MiscTests
    {
        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        /// <summary>
        /// Resolves the event module on each access, so the test must have added it first; Village
        /// does.
        /// </summary>
        private static VisitorEventBus Visitors => Game.GetModule<EventGameModule>().VisitorEventBus;

        // ---- the village: its people in the characters save, the modules a run holds ----

        // the shipped villagers (Villager, Farmer) as the visitor queue loads them, with the classic mode's treatment
        private static CharacterInfoObject[] Village()
        {
            Fixture.Reset();
            Fixture.StartGlobals();
            // The save modules are registered before the game modules that read them are added and
            // started.
            SaveUtils.SaveData.AddModules(new SaveModule[] { new CharactersSaveModule(), new FishmanSaveModule(), new GlobalVariablesSaveModule(), new BaseCharactersSaveModule() });
            Game.AddModule<EventGameModule>().Start();
            Game.AddModule<GlobalGameVariablesModule>().Start();
            Game.AddModule<ClassicFishmanModule>();
            Scenes.ClassicTreatment();
            var queue = SaveUtils.SaveData.GetModule<CharactersSaveModule>().Characters;
            // Index 0 is the villager with ID 1 and index 1 the farmer with ID 2; every test below
            // keeps that order.
            return new[] { queue.GetCharacterByID(1), queue.GetCharacterByID(2) };
        }

        /// <summary>The treatment table: the desk shelf without the big syringe; the classic treatment's vital humor.</summary>
        private static IllnessCategory Treatment()
        {
            // Reads the first medicine category of the TreatmentModule, which must already be in
            // the game container, so Treatment is called after Village.
            var category = Game.GetModule<TreatmentModule>().TreatmentParameters.medicineCategories[0];
            Game.AddModule<SyringeModule>();
            var shelf = new GameObject("GameInventories");
            var container = shelf.AddComponent<GameItemsContainer>();
            // An empty item point array gives the desk shelf nowhere to place items.
            Fixture.Set(container, "gameItemPoints", new GameItemPoint[0]);
            shelf.AddComponent<GameInventories>().doctorItems = container;
            return category;
        }

        private static PatientModel Patient(CharacterInfoObject who, IllnessCategory category, float? score = null)
        {
            var patient = new PatientModel(who);
            // An illness at level 4 of the given category, with Fever added to its symptoms.
            var illness = new Illness(category, 4);
            illness.symptoms.Add(Resources.Load<Symptom>("Illnesses/Symptoms/Fever"));
            // A null score leaves the treatment state as the model starts it; a given score is
            // passed as the predefined state, so a leaving patient carries that score.
            patient.TreatmentModel = new TreatmentModel(illness, patient, predefinedState: score);
            return patient;
        }

        private static T Started<T>() where T : GameModule
        {
            var module = Game.AddModule<T>();
            // Start runs before the module is returned, so the test can use it at once.
            module.Start();
            return module;
        }

        private static void Process(ProgrammableEventAction action, params (string field, object value)[] fields)
        {
            // The action's fields are set by name, then it runs as the story would run it.
            Fixture.With(action, fields).ProcessAction();
        }

        /// <summary>The game is saved and loaded: the save module is written and read back in place of the old one.</summary>
        private static void Reload<T>() where T : SaveModule
        {
            var json = SaveUtils.SaveData.GetModule<T>().GetJsonSaveData();
            SaveUtils.SaveData.RemoveModule<T>();
            // The module is rebuilt by its full type name, so the reloaded module is a new object
            // made only from the JSON.
            SaveUtils.SaveData.AddModule(SaveModule.FromJson(typeof(T).FullName, json));
        }

        /// <summary>The paper on the desk: a list view with its pool of list items, each with a strike line.</summary>
        private static List<ListItem> Paper<T>() where T : Component
        {
            var prefab = new GameObject("ListItem");
            // The prefab stays inactive so it serves only as the pool's template.
            prefab.SetActive(false);
            var item = prefab.AddComponent<ListItem>();
            var strike = new GameObject("strike");
            // The strike object is parented before the text, making it child 0, which Struck
            // relies on.
            strike.transform.SetParent(prefab.transform);
            var text = new GameObject("text").AddComponent<TextMeshProUGUI>();
            text.transform.SetParent(prefab.transform);
            Fixture.Set(item, "itemText", text);
            Fixture.Set(item, "strikethroughObjects", new[] { strike });
            var pool = new com.MiteZa.Misc.Pool<ListItem>();
            Fixture.Set(pool, "poolInfo", new com.MiteZa.Misc.Pool<ListItem>.PoolInfo(item, new GameObject("Paper items").transform));
            var go = new GameObject("Paper");
            // The paper is kept inactive while its pool is set, then switched on and stepped once
            // so its view can draw the current paper.
            go.SetActive(false);
            Fixture.Set(go.AddComponent<T>(), "pool", pool);
            go.SetActive(true);
            EngineHost.Step();
            // The pool's own used list is returned, so later asserts see the items as they are at
            // that moment.
            return pool.used;
        }

        /// <summary>
        /// itemText is private, so it is read through reflection.
        /// </summary>
        private static string Text(ListItem item) => ((TMP_Text)typeof(ListItem).GetField("itemText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item)).text;
        /// <summary>
        /// An item counts as struck when its strike line, child 0, is active.
        /// </summary>
        private static bool Struck(ListItem item) => item.transform.GetChild(0).gameObject.activeSelf;

        /// <summary>
        /// A priest condition over the paper key with an inclusive range: min 1 and max 1 ask for
        /// exactly one.
        /// </summary>
        private static T Condition<T>(string paperKey, int min, int max) where T : PriestGameConditions, new()
        {
            var condition = new T();
            Fixture.Set(condition, "paperKey", paperKey);
            Fixture.Set(condition, "minInclusive", min);
            Fixture.Set(condition, "maxInclusive", max);
            return condition;
        }

        // ---- the priest's papers ----

        [Fact]
        public void PriestTreatmentPaperShowsItsPatientsAndStrikesOneThatLeavesWellTreated()
        {
            var people = Village();
            var priest = Started<PriestGameModule>();
            Symptom Symptom(string name) => Resources.Load<Symptom>("Illnesses/Symptoms/" + name);
            Process(new SetTreatmentListPaper(), ("paperKey", "priest_1"), ("treatmentCharacterList", new List<CharacterTreatmentPair>
            {
                new() { CharacterInfoObject = people[0], symptoms = new[] { Symptom("Chills"), Symptom("Fever") } },
                new() { CharacterInfoObject = people[1], symptoms = new[] { Symptom("Chills") } },
            }));
            var items = Paper<PriestListView>();
            // Each line is the name, a space, a newline and the symptoms joined with a comma:
            // "Villager \nChills, Fever".
            Assert.Equal(new[] { "Villager \nChills, Fever", "Farmer \nChills" }, items.Select(Text));

            // the villager leaves barely treated, then the farmer healed: only the farmer is struck off
            var category = Treatment();
            void Leaving(CharacterInfoObject who, float score) => Visitors.InvokeVisitorLeave(Patient(who, category, score));
            // A score of 2.5 strikes nothing while 3 strikes the farmer, so the line for a
            // well-treated patient lies above 2.5 and at most 3.
            Leaving(people[0], 2.5f);
            Assert.Equal(new[] { false, false }, items.Select(Struck));
            Leaving(people[1], 3);
            Assert.Equal(new[] { false, true }, items.Select(Struck));
            // The key is given as "PRIEST_1" for paper "priest_1", so the test expects keys
            // matched without regard to case.
            Assert.True(Condition<TreatedPatients>("PRIEST_1", 1, 1).Evaluate());

            // a new paper replaces it: the old tasks stop listening, the new list is drawn afresh
            Process(new SetNotesListPaper(), ("paperKey", "priest_2"), ("notes", new[] { new LocalizedField { key = "Symptoms/Fever" } }));
            // Only the new paper's notes are drawn now: its one note reads "Fever".
            Assert.Equal(new[] { "Fever" }, items.Select(Text));
            Leaving(people[0], 3);
            // The old paper is still reachable by key, and a villager leaving with score 3 no
            // longer completes its first task.
            Assert.False(priest.GetPriestNotes("priest_1").paperData[0].isComplete);
            // A key with no paper evaluates false even though its range 0 to 5 includes zero.
            Assert.False(Condition<TreatedPatients>("priest_9", 0, 5).Evaluate()); // no such paper
        }

        [Fact]
        public void PriestMedicineTaskIsDoneOnlyByItsMedicineForItsVillagerAndComesBackFromTheSave()
        {
            var people = Village();
            var category = Treatment();
            var priest = Started<PriestGameModule>();
            // Vital is the medicine the task asks for; Digestive serves below as a wrong one.
            var vital = new ColorMedicine(IllnessHealthType.Vital);
            var medicines = new PolymorphList<Medicine> { vital };
            Process(new SetMedicinesListPaper(), ("paperKey", "vials"), ("medicineTasks", new List<CharacterMedicinesTask> { new() { character = people[0], medicines = medicines } }));
            // Single: the paper holds exactly one task, the villager's.
            var task = (PriestMedicineData)priest.GetPriestNotes().paperData.Single();
            Assert.Equal("Villager: Vital medicine", task.GetText());

            // the farmer's dose and the villager's wrong one score as usual; the villager's right one heals at once and does the task
            var farmer = Patient(people[1], category).TreatmentModel;
            farmer.UseMedicine(vital);
            var villager = Patient(people[0], category).TreatmentModel;
            villager.UseMedicine(new ColorMedicine(IllnessHealthType.Digestive));
            // The farmer's vital dose scores 0.5 and the villager's digestive dose −1, and neither
            // completes the task.
            Assert.Equal((0.5f, -1f, false), (farmer.TreatmentScore, villager.TreatmentScore, task.isComplete));
            villager.UseMedicine(vital);
            // The villager's vital dose now sets the score to 3 at once and completes the task.
            Assert.Equal((3f, true), (villager.TreatmentScore, task.isComplete));
            var again = Patient(people[0], category).TreatmentModel;
            again.UseMedicine(vital); // a done task heals no more
            // A later vital dose for the villager scores 0.5, as for anyone else.
            Assert.Equal(0.5f, again.TreatmentScore);
            Assert.True(Condition<ExactMedicinesGiven>("vials", 1, 1).Evaluate());

            // Priest papers are stored in the base characters save module, so that is the one
            // reloaded.
            Reload<BaseCharactersSaveModule>();
            Game.RemoveModule(priest);
            // Looked up as "VIALS" for paper "vials": the key match again ignores case.
            var loaded = (PriestMedicineData)Started<PriestGameModule>().GetPriestNotes("VIALS").paperData.Single();
            // Assert.Same asks for the very villager asset, not a copy built from the save.
            Assert.Same(people[0], loaded.character);
            Assert.True(loaded.isComplete && loaded.medicines.Single().MedicineEquals(vital));
        }

        // ---- the gravedigger's kill lists ----

        [Fact]
        public void GravediggerCountsHisListedDeadPaysForThemAndUnlocksHisAchievementsWhenListsAreDone()
        {
            var people = Village();
            var category = Treatment();
            var achievements = GameModulesHandler.GlobalModules.GetModule<AchievementsModule>();
            bool Unlocked(string name) => achievements.GetAchievement(name).unlocked;
            var gravedigger = Started<GravediggerGameModule>();
            var saves = SaveUtils.SaveData.GetModule<CharactersSaveModule>();
            Process(new SetKillTargetsListPaper(), ("paperKey", "graves_1"), ("characterList", new List<CharacterInfoObject> { people[0], people[1] }));
            var items = Paper<GravediggerListView>();
            Assert.Equal(new[] { "Villager", "Farmer" }, items.Select(Text));
            var income = new GravediggerIncomeEntry();
            var icon = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            Fixture.Set(income, "paperKey", "graves_1");
            Fixture.Set(income, "icon", icon);
            // No income data exists before any listed person has died.
            Assert.Null(income.IncomeData);

            // the patients leave: the villager dead, the farmer alive
            void Leaves(CharacterInfoObject who, float score) => saves.PatientLeft(Patient(who, category, score));
            // A score of −3 kills the villager; 1 leaves the farmer alive.
            Leaves(people[0], -3);
            Leaves(people[1], 1);
            // The day's record keeps each character's result under its ID: 1 for the villager with
            // the value asserted here, 2 for the farmer with his score 1.
            Assert.Equal((-2512f, 1f), (saves.dayData[1].characterTreatment[1], saves.dayData[1].characterTreatment[2]));
            Assert.Equal(new[] { true, false }, items.Select(Struck));
            // One listed death pays 12; after the farmer's death the total is 24, 12 per death.
            Assert.Equal((12, icon), (income.IncomeData.TotalIncome, income.IncomeData.Icon));
            var kills = new GravediggerCurrentKillsCondition();
            Fixture.Set(kills, "paperKey", "graves_1");
            Fixture.Set(kills, "minKills", 1);
            Fixture.Set(kills, "maxKills", 1);
            // The kill condition counts deaths on paper graves_1 within an inclusive 1 to 1.
            Assert.True(kills.Evaluate());
            // The list is not done while the farmer lives.
            Assert.False(Unlocked("complete_one_gravedigger_list"));

            Leaves(people[1], -3);
            Assert.Equal(24, income.IncomeData.TotalIncome);
            // With both listed dead the one-list achievement unlocks, but not the all-lists one.
            Assert.Equal((true, false), (Unlocked("complete_one_gravedigger_list"), Unlocked("complete_all_gravedigger_list")));

            // the lists are saved; the next list (the villager again), done too, makes all of them done
            Reload<BaseCharactersSaveModule>();
            Game.RemoveModule(gravedigger);
            gravedigger = Started<GravediggerGameModule>();
            // After the reload the count of listed dead for graves_1 is still 2.
            Assert.Equal(2, gravedigger.GetKilledPeople("graves_1"));
            // Entry 1 targets the very farmer asset.
            Assert.Same(people[1], ((GravediggerKillData)gravedigger.GetGravediggerList().paperData[1]).target);
            Process(new SetKillTargetsListPaper(), ("paperKey", "graves_2"), ("characterList", new List<CharacterInfoObject> { people[0] }));
            // TrySacrifice refuses the farmer because graves_2, the current list, names only the
            // villager.
            Assert.False(gravedigger.TrySacrifice(people[1])); // only the current list counts
            Leaves(people[0], -3);
            // Finishing graves_2 completes every list so far, which unlocks the all-lists
            // achievement.
            Assert.True(Unlocked("complete_all_gravedigger_list"));
        }

        // ---- the cult's medicine ----

        [Fact]
        public void CultMedicineGivenInsideAVisitIsCountedPerVillagerAndComesBackFromTheSave()
        {
            var people = Village();
            var category = Treatment();
            // The cult's save module is added before its game module starts.
            SaveUtils.SaveData.AddModule(new CultMedicineSaveModule());
            var cult = Started<CultMedicineGameModule>();
            var visitors = Game.AddModule<VisitorModule>();
            void Visit(CharacterInfoObject who, int doses)
            {
                var patient = Patient(who, category);
                // The visitor module's InsideProcess is set through its backing field to this
                // patient's visit, so the doses below count as given inside a visit.
                Fixture.Set(visitors, "<InsideProcess>k__BackingField", new PatientVisitProcess(patient, Difficulty.Easy));
                for (var i = 0; i < doses; i++) patient.TreatmentModel.UseMedicine(new CultMedicine(1));
            }
            Visit(people[0], 2);
            // The villager gets three doses over two visits; the farmer none.
            Visit(people[0], 1);
            var condition = new CultMedicineUseCount();
            Fixture.Set(condition, "count", 2);
            Assert.False(condition.Evaluate()); // women only, by default: no shipped villager is one
            // Gender.None lifts the filter, and the villager's three doses meet the count of 2.
            Fixture.Set(condition, "gender", Gender.None);
            Assert.True(condition.Evaluate());
            // Excluding the villager leaves only the farmer, who got none.
            Fixture.Set(condition, "excludedCharacters", new[] { people[0] });
            Assert.False(condition.Evaluate());

            Reload<CultMedicineSaveModule>();
            Game.RemoveModule(cult);
            cult = Started<CultMedicineGameModule>();
            // After the reload the villager is still marked and the farmer not, and the total
            // remains 3.
            Assert.True(cult.CultMedicineUsedForCharacter(people[0]) && !cult.CultMedicineUsedForCharacter(people[1]));
            Assert.Equal(3, cult.CultMedicineUseCount());
        }

        // ---- the coin jar on the desk ----

        [Fact]
        public void CoinJarShowsTheCoinsInTheFewestCoinsItHoldsAndItsClickWaitsForTheCoinEffect()
        {
            Fixture.Reset();
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            Game.AddModule<EventGameModule>().Start();
            var variables = Started<GlobalGameVariablesModule>();
            // 27 coins to start.
            variables.SetCoins(27);
            var vfx = new GameObject("Coin vfx");
            var particles = vfx.AddComponent<ParticleSystem>();
            // A non-looping half-second system whose stop action is Callback, so it reports when
            // it has finished.
            Fixture.Set(particles, "loop", false);
            Fixture.Set(particles, "duration", 0.5f);
            Fixture.Set(particles, "startLifetime", (ParticleSystem.MinMaxCurve)0.5f);
            Fixture.Set(particles, "stopAction", ParticleSystemStopAction.Callback);
            var coinVfx = vfx.AddComponent<VfxController>();
            Fixture.Set(coinVfx, "_particleSystem", particles);
            new GameObject("Effects").AddComponent<EffectsManager>().coinVfx = coinVfx;

            // Nominal is a private nested type of CoinJar, so the denomination list is built
            // through reflection.
            var nominal = typeof(CoinJar).GetNestedType("Nominal", BindingFlags.NonPublic);
            var nominals = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(nominal));
            var materials = new Dictionary<int, Material>();
            // Denominations go in from largest to smallest, each with its own material; the
            // dictionary maps a material back to its value.
            foreach (var value in new[] { 10, 5, 1 })
            {
                var entry = Activator.CreateInstance(nominal);
                nominal.GetField("nominal").SetValue(entry, value);
                nominal.GetField("material").SetValue(entry, materials[value] = new Material(Shader.Find("Coin")));
                nominals.Add(entry);
            }
            // Five renderers: the jar shows at most five coins.
            var renderers = Enumerable.Range(0, 5).Select(i => new GameObject("coin" + i).AddComponent<MeshRenderer>()).ToList();
            var go = new GameObject("CoinJar");
            go.SetActive(false);
            var jar = go.AddComponent<CoinJar>();
            Fixture.Set(jar, "nominalValues", nominals);
            Fixture.Set(jar, "_cashRenderers", renderers);
            go.SetActive(true);
            EngineHost.Step();
            // Turns the active renderers, in order, into the denominations their materials stand
            // for.
            int[] Shown() => renderers.Where(r => r.gameObject.activeSelf).Select(r => materials.First(m => m.Value == r.sharedMaterial).Key).ToArray();
            // 27 = 10 + 10 + 5 + 1 + 1, five coins.
            Assert.Equal(new[] { 10, 10, 5, 1, 1 }, Shown());
            variables.SetCoins(8);
            // 8 = 5 + 1 + 1 + 1, four coins, leaving the fifth renderer hidden.
            Assert.Equal(new[] { 5, 1, 1, 1 }, Shown());
            variables.SetCoins(100);
            // 100 would take ten tens; the five renderers show five.
            Assert.Equal(new[] { 10, 10, 10, 10, 10 }, Shown());
            variables.SetCoins(0);
            // 0 hides every coin.
            Assert.Empty(Shown());

            jar.MouseClick();
            // The click switches the coin effect on and plays it, and the jar refuses interaction
            // until the effect has finished.
            Assert.True(coinVfx.gameObject.activeSelf && particles.isPlaying);
            Assert.False(jar.CanInteract());
            Assert.True(EngineHost.RunUntil(() => jar.CanInteract(), 120));
            // Once the jar can be used again the effect object has been switched off.
            Assert.False(coinVfx.gameObject.activeSelf);
        }

        // ---- feedback form of the summit demo ----

        [Fact]
        public void FeedbackStarsLightUpToTheHoveredOneAndFallBackToTheClickedRating()
        {
            Fixture.Reset();
            var row = new GameObject("Art stars");
            var active = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            // Five stars under one row, all sharing the one active sprite, which Lit counts.
            var stars = Enumerable.Range(0, 5).Select(i =>
            {
                var star = new GameObject("star" + i).AddComponent<FeedbackStar>();
                star.transform.SetParent(row.transform);
                star.starImage = star.gameObject.AddComponent<Image>();
                star.activeStar = active;
                return star;
            }).ToArray();
            // StartContainer is added after the stars are under the row; after one step one star
            // is lit and the rating is 1.
            var container = row.AddComponent<StartContainer>();
            EngineHost.Step();
            var pointer = new UnityEngine.EventSystems.PointerEventData(null);
            int Lit() => stars.Count(s => s.starImage.sprite == active);
            Assert.Equal((1, 1), (Lit(), container.Stars));

            // Hovering the fourth star lights it and all before it: 4.
            stars[3].OnPointerEnter(pointer);
            Assert.Equal(4, Lit());
            // The click makes 4 the rating.
            stars[3].OnPointerClick(pointer);
            stars[1].OnPointerEnter(pointer);
            Assert.Equal(2, Lit());
            // Leaving the hovered star brings the lit count back to the clicked rating of 4.
            stars[1].OnPointerExit(pointer);
            Assert.Equal((4, 4), (Lit(), container.Stars));
        }

        // ---- mods of the game's data ----

        private sealed class Recorder : IModApplier
        {
            public readonly List<List<string>> calls = new();
            public Type ApplicableState => typeof(GameplayState);
            public string ModIdentifier => "Recorder";
            /// <summary>
            /// Each call's arguments are kept in order; an entry with no arguments shows up as
            /// null.
            /// </summary>
            public void Apply(List<string> args) => calls.Add(args);
        }

        [Fact]
        public void ModsFileAppliesTheModsRegisteredForTheCurrentStateAndSkipsFailingEntries()
        {
            Fixture.Reset();
            EngineHost.Step(); // the engine has run the mods' registrations
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            var variables = Started<GlobalGameVariablesModule>();
            var states = GameModulesHandler.GlobalModules.AddModule<GameStatesModule>();
            states.Start();
            // The state machine's current state is set to gameplay, so mods registered for
            // GameplayState apply and others do not.
            Fixture.Set(states.gameStateMachine, "_currentState", new GameplayState(false));
            var recorder = new Recorder();
            ModsContainer.Register(recorder);
            // The mods file sits in a Mods folder under the data path, created here and deleted at
            // the end.
            var folder = Path.Combine(Application.dataPath, "Mods");
            Directory.CreateDirectory(folder);
            // The killer time scale is read first so the test can check it is unchanged.
            var speed = TrustYourDoctor.Core.Creatures.KillerCreature.killerTimeScale;
            try
            {
                // "setmoney_25" sets 25 coins though written in lower case; "SetMoney_lots" has no
                // number and is skipped, leaving 25; "KillerSpeed_9" is left alone;
                // "Recorder_'a_b'_c" gives the arguments a_b and c, the quoted part kept whole;
                // "RECORDER" gives a call with no arguments.
                File.WriteAllText(Path.Combine(folder, "Mods.dgsf"),
                    "{\"mods\":[\"setmoney_25\",\"SetMoney_lots\",\"KillerSpeed_9\",\"Recorder_'a_b'_c\",\"RECORDER\"]}");
                ModsContainer.ApplyMods();
                Assert.Equal(25, variables.GetCoins());
                Assert.Equal(speed, TrustYourDoctor.Core.Creatures.KillerCreature.killerTimeScale); // a main menu mod
                // The recorder was called twice, once with a_b and c and once with null.
                Assert.Equal(new[] { new List<string> { "a_b", "c" }, null }, recorder.calls);

                // A file that is not JSON applies nothing and raises nothing out of ApplyMods: the
                // recorder still holds two calls.
                File.WriteAllText(Path.Combine(folder, "Mods.dgsf"), "not json");
                ModsContainer.ApplyMods();
                Assert.Equal(2, recorder.calls.Count);
            }
            finally
            {
                // The folder is deleted even when an assert fails.
                Directory.Delete(folder, true);
            }
        }

        // ---- cockroaches crawling over the office ----

        // the office's infestation, woken: cockroaches from a point at 0 to one at x, on the wave, pooled
        internal static (InfestationManager infestation, com.MiteZa.Misc.Pool<DistortedPathWalker> pool) Infestation(float x, DistortedSineWave wave)
        {
            Transform Point(float at)
            {
                var point = new GameObject("point").transform;
                point.position = new Vector3(at, 0, 0);
                return point;
            }
            var prefab = new GameObject("Cockroach");
            prefab.SetActive(false);
            var pool = new com.MiteZa.Misc.Pool<DistortedPathWalker>();
            // The pool's template is an inactive walker prefab, given no parent.
            Fixture.Set(pool, "poolInfo", new com.MiteZa.Misc.Pool<DistortedPathWalker>.PoolInfo(prefab.AddComponent<DistortedPathWalker>()));
            var go = new GameObject("Infestation");
            // Inactive while its fields are set, then woken and stepped once.
            go.SetActive(false);
            var infestation = go.AddComponent<InfestationManager>();
            Fixture.Set(infestation, "aPoints", new[] { Point(0) });
            Fixture.Set(infestation, "bPoints", new[] { Point(x) });
            Fixture.Set(infestation, "waveSample", wave);
            // Average speed 2 and average delay 100 between walkers.
            Fixture.Set(infestation, "averageMoveSpeed", 2f);
            Fixture.Set(infestation, "averageDelay", 100f);
            Fixture.Set(infestation, "walkersPool", pool);
            go.SetActive(true);
            EngineHost.Step();
            return (infestation, pool);
        }

        [Fact]
        public void InfestationSendsWalkersFromPointToPointAndTheLastOneInAfterItEndsClearsThePool()
        {
            Fixture.Reset();
            var office = Game.AddModule<TrustYourDoctor.Core.OfficeVisuals.OfficeVisualsGameModule>();
            // From 0 to 4 with zero amplitude, the walker's path is a straight line along x.
            var (infestation, pool) = Infestation(4, new DistortedSineWave { amplitude = 0 }); // a straight crawl
            Assert.Same(infestation, office.infestationManager);

            office.infestationManager.BeginInfestation();
            // The second begin adds nothing: the pool holds a single walker.
            office.infestationManager.BeginInfestation(); // one crawl at a time
            var walker = Assert.Single(pool.used);
            EngineHost.RunFrames(30);
            var x = walker.transform.position.x;
            // After 30 frames the walker is between the two ends, kept off each by 0.3, and still
            // at z 0.
            Assert.True(x > 0.3f && x < 3.7f && walker.transform.position.z == 0, x.ToString());
            // The walker is released when it reaches its end and stays in the free list while the
            // infestation goes on.
            Assert.True(EngineHost.RunUntil(() => pool.used.Count == 0, 200));
            Assert.Same(walker, Assert.Single(pool.free)); // released at its end, kept while crawling goes on

            office.infestationManager.EndInfestation();
            // Beginning again takes the released walker from the free list rather than making a
            // new one.
            office.infestationManager.BeginInfestation();
            Assert.Same(walker, Assert.Single(pool.used)); // reused
            office.infestationManager.EndInfestation();
            Assert.True(EngineHost.RunUntil(() => pool.used.Count == 0, 200));
            // Ending the infestation before the walker arrives makes the pool drop it on arrival
            // rather than keep it.
            Assert.Empty(pool.free);
            EngineHost.Step();
            // Unity destroys objects at the end of the frame, so after the step the walker
            // compares equal to null.
            Assert.True(walker == null);
        }

        // ---- the office rots around a creature; empty bottles go at night ----

        private sealed class Creeper : TrustYourDoctor.CreaturesSystem.Creature
        {
            /// <summary>
            /// Empty hooks: the test watches only how the office responds to activation.
            /// </summary>
            protected override void OnActivate() { }
            protected override void OnDeactivate() { }
        }

        [Fact]
        public void OfficeObjectRotsWhileItsCreatureIsActiveAndShowsItsDetailsMeanwhile()
        {
            Fixture.Reset();
            Game.AddModule<EventGameModule>().Start();
            Creeper Creature(string key)
            {
                var creature = new GameObject(key).AddComponent<Creeper>();
                creature.creatureInfo = ScriptableObject.CreateInstance<TrustYourDoctor.CreaturesSystem.CreatureInfo>();
                creature.creatureInfo.creatureKey = key;
                return creature;
            }
            var creature = Creature("Manipulator");
            // The test reads the shelf's rot from this material's _VileValue, from 0 to 1.
            var material = new Material(Shader.Find("Vile"));
            var detail = new GameObject("mould");
            // The mould detail starts hidden.
            detail.SetActive(false);
            var mould = detail.AddComponent<TrustYourDoctor.Runtime.Level.VileEffect.VileDetail>();
            Fixture.Set(mould, "showAnimation", detail.AddComponent<DoTweenAnimation>());
            Fixture.Set(mould, "hideAnimation", detail.AddComponent<DoTweenAnimation>());
            var shelf = new GameObject("Shelf").AddComponent<TrustYourDoctor.Runtime.Level.VileEffect.VileObject>();
            Fixture.Set(shelf, "vileMaterials", new[] { material });
            Fixture.Set(shelf, "vileDetails", new[] { mould });
            // The shelf answers only to the Manipulator's creature info.
            shelf.activateWithCreature = new List<TrustYourDoctor.CreaturesSystem.CreatureInfo> { creature.creatureInfo };
            EngineHost.Step();

            // Another creature's activation leaves the shelf alone.
            Creature("Killer").Activate();
            EngineHost.RunFrames(5);
            Assert.False(shelf.isActive || detail.activeSelf);
            creature.Activate();
            EngineHost.RunFrames(60);
            Assert.True(shelf.isActive && detail.activeSelf);
            // After 60 frames the value is halfway, between 0.4 and 0.6; 70 frames more bring it
            // to 1.
            Assert.InRange(material.GetFloat("_VileValue"), 0.4f, 0.6f);
            EngineHost.RunFrames(70);
            Assert.Equal(1f, material.GetFloat("_VileValue"));

            // Deactivating the creature turns the effect back: after 130 frames the shelf is
            // inactive, the mould hidden and the value 0.
            creature.Deactivate();
            EngineHost.RunFrames(130);
            Assert.False(shelf.isActive || detail.activeSelf);
            Assert.Equal(0f, material.GetFloat("_VileValue"));
        }

        [Fact]
        public void AtNightfallAnEmptyBottleIsTakenOffItsPointAndAFullOneStays()
        {
            Fixture.Reset();
            var events = Game.AddModule<EventGameModule>();
            events.Start();
            GameItem Bottle(int count)
            {
                var go = new GameObject("bottle");
                // The bottle is wired up while inactive, then switched on and placed on its own
                // item point.
                go.SetActive(false);
                var medicine = go.AddComponent<ColorMedicineComponent>();
                Fixture.Set(medicine, "count", count);
                var item = go.AddComponent<GameItem>();
                var removal = go.AddComponent<TrustYourDoctor.Runtime.Level.Managers.MedicineRemovalComponent>();
                Fixture.Set(removal, "medicineComponent", medicine);
                Fixture.Set(removal, "item", item);
                go.SetActive(true);
                new GameObject("point").AddComponent<GameItemPoint>().PlaceItem(item);
                return item;
            }
            var empty = Bottle(0);
            var full = Bottle(2);
            // In the morning both bottles stay.
            events.DayFlowEventsBus.InvokeChangeDayState(new TrustYourDoctor.Core.DayTime.MorningState());
            EngineHost.Step();
            // A Unity object reference converts to false once destroyed, so this checks that both
            // still exist.
            Assert.True(empty && full);
            events.DayFlowEventsBus.InvokeChangeDayState(new TrustYourDoctor.Core.DayTime.NightState());
            EngineHost.Step();
            // At night the empty bottle is destroyed, seen after a step, while the one holding two
            // doses stays.
            Assert.True(empty == null && full);
        }
    }
}
