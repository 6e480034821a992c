/*
 * Runs gameplay modules inside the hosted engine through the shared GameModulesHandler containers
 * and checks what they report back. Every test calls Fixture.Reset first. It then builds only the
 * scene objects and save modules it needs with the small builders at the top: item infos, shelf
 * points, the GameInventories shelf, expenditure types and a coins-holding variables module. The
 * tests cover four areas: the profile chosen when Steam is not running, a dialogue sequence
 * stepped frame by frame against a fake view, the day conclusion's list of expenditures and their
 * prices, and a patient's treatment slots, score and income.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using MiteZa.AnalyticsModule;
using MiteZa.Common.Profile;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.TrustYourDoctor.Core.TreatmentGame;
using TrustYourDoctor.Character;
using TrustYourDoctor.Core.DayConclusion;
using TrustYourDoctor.Core.Dialogues;
using TrustYourDoctor.Core.GameItems;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.TimeModule;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.Symptoms;
using TrustYourDoctor.Runtime.UI.Expenditures;
using UnityEngine;
using Xunit;
using static TrustYourDoctor.Core.DayConclusion.DoctorExpenditureData;

namespace Game.Tests
{
    public class GameplayTests
    {
        /// <summary>
        /// Expression-bodied, so each use reads the current GameModules container, including a
        /// fresh one made by Fixture.Reset.
        /// </summary>
        private static GameModuleContainer Game => GameModulesHandler.GameModules;

        // ---- scene and save pieces, made the way the game's scene and save would hold them ----

        private static GameItemInfo Item(string key, int id)
        {
            // The key also names the GameObjects that Point creates, which makes shelf contents
            // readable by name in the hierarchy.
            var info = ScriptableObject.CreateInstance<GameItemInfo>();
            info.itemKey = key;
            info.Id = id;
            return info;
        }

        private static GameItemPoint Point(GameItemInfo filter, bool placed)
        {
            // The filter goes into the private itemFilter field by name. An unplaced point stands
            // for an item that has been used up. A placed point gets a GameItem carrying the same
            // info, put there through PlaceItem.
            var point = new GameObject("Point " + filter.itemKey).AddComponent<GameItemPoint>();
            Fixture.Set(point, "itemFilter", filter);
            if (placed)
            {
                var item = new GameObject(filter.itemKey).AddComponent<GameItem>();
                item.gameItemInfo = filter;
                point.PlaceItem(item);
            }
            return point;
        }

        /// <summary>The desk shelf of the office scene: GameInventories with its doctor items container.</summary>
        private static void Shelf(params GameItemPoint[] points)
        {
            // The day-conclusion and treatment tests depend on which of these points still hold an
            // item, so each test passes its whole shelf in one call.
            var go = new GameObject("GameInventories");
            var container = go.AddComponent<GameItemsContainer>();
            Fixture.Set(container, "gameItemPoints", points);
            go.AddComponent<GameInventories>().doctorItems = container;
        }

        private static DoctorItem ItemType(GameItemInfo info)
        {
            // Wraps an item info as an expenditure type by setting the private itemRef field, so
            // an entry can be matched against shelf points holding that item.
            var type = new DoctorItem();
            Fixture.Set(type, "itemRef", info);
            return type;
        }

        private static GlobalGameVariablesModule Variables(int coins)
        {
            // The order is fixed: the save module is registered first, then the variables module
            // is added and started, and only then are the coins set. The day-conclusion tests rely
            // on this amount when TryAdd checks the price.
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            var variables = Game.AddModule<GlobalGameVariablesModule>();
            variables.Start();
            variables.SetCoins(coins);
            return variables;
        }

        // ---- the profile ----

        [Fact]
        public void ProfileWithoutSteamIsBadProfileOnFirstRunThenTheStoredName()
        {
            Fixture.Reset();
            Steamworks.SteamAPI.Running = false;   // this run is without Steam
            // AddGlobalModule returns the module untyped, so it is cast here to read Profile.
            var profile = (ProfileModule)GameModulesHandler.AddGlobalModule(typeof(ProfileModule));
            GameModulesHandler.GlobalModules.Start();
            // With Steam off and nothing stored yet, the name is BadProfile, and the config path
            // ends in a folder built from it.
            Assert.Equal("BadProfile", profile.Profile.ProfileName);
            Assert.EndsWith(Path.Combine("Profile_BadProfile", "Config"), SaveUtils.ConfigPath);

            // This stored profile is what the second run below has to find again.
            profile.SetProfile(new ProfileInfo("Alice"));
            // The next run of the game: a fresh engine and modules over the same data folder.
            EngineHost.Reset();
            Steamworks.SteamAPI.Running = false;   // and so is the next
            // Emptying the global list makes the next AddGlobalModule create a new ProfileModule
            // instead of reusing the first run's instance.
            GameModulesHandler.GlobalModules.modules.Clear();
            profile = (ProfileModule)GameModulesHandler.AddGlobalModule(typeof(ProfileModule));
            GameModulesHandler.GlobalModules.Start();
            // The second run picks up the stored name instead of falling back to BadProfile.
            Assert.Equal("Alice", profile.Profile.ProfileName);
        }

        // ---- a dialogue sequence and the day's conclusion ----

        [Fact]
        public void DialogueSequencePlaysEachContainersEntriesInOrderOneAtATime()
        {
            Fixture.Reset();
            var camera = Game.AddModule<CameraModule>();
            Game.AddModule<EventGameModule>();
            Game.AddModule<ClassicModeGameTimeModule>();
            // The camera already rests on the desk, and a locked camera stays locked after the talk.
            camera.CurrentFocusPoint = new GameObject("Desk").AddComponent<CameraFocusPoint>();
            camera.isLocked = true;
            // A MonoBehaviour host for the coroutine started below, so that the engine host's
            // frames can advance it.
            var runner = new GameObject("GameModuleManager").AddComponent<GameModuleManager>();

            // One provider of each container kind. The first keeps one viewport for all its
            // phrases, the second gives every phrase its own viewport, and the third shows plain
            // strings in its viewport.
            var providers = new IDialogueProvider[]
            {
                JsonUtility.FromJson<DialogueEntryContainer>(
                    "{'viewport':'main','dialoguePhrases':[{'messageLocalized':{'key':'Hi'}},{'messageLocalized':{'key':'Bye'}}]}"),
                JsonUtility.FromJson<MultiViewportEntryContainer>(
                    "{'dialoguePhrases':[{'viewport':'left','entry':{'messageLocalized':{'key':'A'}}},{'viewport':'right','entry':{'messageLocalized':{'key':'B'}}}]}"),
                JsonUtility.FromJson<StaticTextContainer>(
                    "{'viewport':'card','data':[{'entry':'One'},{'entry':'Two'},{'entry':'Three'}]}"),
            };
            // Each entry shows up as viewport:text. Localized entries show their key, static ones
            // their message, for example "left:A right:B" for the multi-viewport container.
            var expected = new[] { "main:Hi main:Bye", "left:A right:B", "card:One card:Two card:Three" };

            for (var p = 0; p < providers.Length; p++)
            {
                // A new character for each provider, so the entries one sequence shows never mix
                // with the next one's.
                var character = new CharacterModel(null);
                var shown = new List<string>();
                // Holds the completion callback of the bubble on screen. Null means no entry is
                // waiting to be dismissed.
                System.Action pending = null;
                // The dialogue view: shows the entry and reports back when its bubble is done.
                character.DialogueModel.OnDialogueAdded += c =>
                {
                    var entry = c.dialogueContext.dialogueEntry;
                    shown.Add(c.dialogueContext.viewport + ":" + (entry is DialogueEntry d ? d.LocalizationKey : entry.GetMessage()));
                    pending = c.onComplete;
                };
                runner.StartCoroutine(new CustomDialogueSequence(character, providers[p]).E_Seq());

                // Each pass waits up to 5 for an entry to appear. The loop ends on the first wait
                // that sees none, and count is the 1-based number of that entry.
                for (var count = 1; EngineHost.RunUntil(() => pending != null, 5); count++)
                {
                    // Three more frames while the bubble is still open must not bring a second
                    // entry, which proves the entries come one at a time.
                    EngineHost.RunFrames(3);
                    Assert.Equal(count, shown.Count);
                    // The callback is taken and pending is cleared before done runs. If done shows
                    // the next entry right away, its new callback is kept instead of wiped.
                    var done = pending;
                    pending = null;
                    done();
                }
                Assert.Equal(expected[p], string.Join(" ", shown));
            }
            // The talk hands the camera back still locked, as it was set before.
            Assert.True(camera.isLocked);
        }

        [Fact]
        public void DayConclusionCostsSingleMultipleAndCountedExpenditures()
        {
            Fixture.Reset();
            // 20 coins, the budget that the last TryAdd below runs out of.
            var variables = Variables(20);
            var candle = Item("candle", 1);
            var laudanum = Item("Laudanum", 2);
            var pen = Item("pen", 3);
            // The candle is used up, one of two laudanum bottles is left, the pen is still there.
            Shelf(Point(candle, false), Point(laudanum, true), Point(laudanum, false), Point(pen, true));

            // The candle has two prices, 3 alone and 2 as part of the mix. The laudanum has two as
            // well, 5 in the mix and 4 when counted.
            var candleInfo = new DoctorExpenditureInfo { type = ItemType(candle), price = 3 };
            var candleInMix = new DoctorExpenditureInfo { type = ItemType(candle), price = 2 };
            var laudanumInMix = new DoctorExpenditureInfo { type = new Laudanum(), price = 5 };
            var laudanumCounted = new DoctorExpenditureInfo { type = new Laudanum(), price = 4 };
            var data = ScriptableObject.CreateInstance<DoctorExpenditureData>();
            data.doctorExpenditures.Add(new SingleExpenditure { group = "light", isAutoCheck = true, expenditureInfo = candleInfo });
            data.doctorExpenditures.Add(new MultipleExpenditure { group = "light", isAutoCheck = true, expenditureInfos = new[] { candleInMix, laudanumInMix } });
            data.doctorExpenditures.Add(new CountedExpenditure { group = "drugs", expenditureInfo = laudanumCounted });
            // The pen's only point still holds it, so this entry has nothing to replace.
            data.doctorExpenditures.Add(new SingleExpenditure { isAutoCheck = true, expenditureInfo = new DoctorExpenditureInfo { type = ItemType(pen), price = 1 } });

            var conclusion = Game.AddModule<DayConclusionGameModule>();
            // Setup takes the expenditure data; InitDayConclusion then builds one model per
            // offered entry.
            conclusion.Setup(null, data);
            conclusion.InitDayConclusion();

            // The unused pen is not offered; only the first of the "light" group is auto-checked.
            var models = conclusion.expenditureModels;
            Assert.Equal(3, models.Length);
            Assert.IsType<SingleExpenditureModel>(models[0]);
            Assert.IsType<MultipleExpenditureModel>(models[1]);
            var counted = Assert.IsType<CountedExpenditureModel>(models[2]);
            // Only the single candle's 3 is checked, because the mix is in the same "light" group
            // after it.
            Assert.Equal(3, conclusion.GetCheckedPrice());

            var failed = 0;
            counted.OnSwitchFailed += _ => failed++;
            // Two counted bottles at 4 and both mix parts (5 and 2) bring the total to 3 + 8 + 7 =
            // 18, leaving 2 of the 20 coins.
            counted.TryAdd(laudanumCounted);
            counted.TryAdd(laudanumCounted);
            models[1].TryAdd(laudanumInMix);
            models[1].TryAdd(candleInMix);
            Assert.Equal(3 + 2 * 4 + 5 + 2, conclusion.GetCheckedPrice());
            counted.TryAdd(laudanumCounted); // 2 coins left, 4 needed
            Assert.Equal(1, failed);
            // The refused add leaves the count at 2 and fires OnSwitchFailed once.
            Assert.Equal(2, counted.SelectedCount(laudanumCounted));
            // Leaving out the "drugs" group drops its 8, so 3 + 5 + 2 = 10 remains.
            Assert.Equal(3 + 5 + 2, conclusion.GetCheckedPrice("drugs"));
            // A model's own price covers only its checked entries, here 5 + 2.
            Assert.Equal(7, models[1].GetPrice());
        }

        [Fact]
        public void DayConclusionWhenBrokeAutoChecksOnlyFreeEntriesAndHidesUnusedOnes()
        {
            Fixture.Reset();
            // No coins at all, so only entries costing nothing can be checked by the game.
            Variables(0);
            var candle = Item("candle", 1);
            var pen = Item("pen", 2);
            Shelf(Point(candle, false), Point(pen, true));
            var free = new DoctorExpenditureInfo { type = ItemType(candle), price = 0 };
            var paid = new DoctorExpenditureInfo { type = ItemType(candle), price = 2 };
            var data = ScriptableObject.CreateInstance<DoctorExpenditureData>();
            data.doctorExpenditures.Add(new MultipleExpenditure { isAutoCheck = true, expenditureInfos = new[] { free, paid } });
            // A second mix whose only item, the pen, is still on the shelf; it is expected to be
            // hidden.
            data.doctorExpenditures.Add(new MultipleExpenditure { isAutoCheck = true, expenditureInfos = new[] { new DoctorExpenditureInfo { type = ItemType(pen), price = 1 } } });

            var conclusion = Game.AddModule<DayConclusionGameModule>();
            conclusion.Setup(null, data);
            conclusion.InitDayConclusion();

            var model = Assert.Single(conclusion.expenditureModels);
            // Auto-check takes the free candle but skips the paid one that the empty purse cannot
            // cover.
            Assert.Equal(1, model.SelectedCount(free));
            Assert.Equal(0, model.SelectedCount(paid));
            model.TryAdd(paid);
            // TryAdd refuses the 2-coin entry with 0 coins, so the checked total stays at the free
            // entry's 0.
            Assert.Equal(0, conclusion.GetCheckedPrice());
            // A ticked box adds without the money check; a blank group is never excepted.
            model.Add(paid);
            Assert.Equal(2, conclusion.GetCheckedPrice(""));
        }

        // ---- the treatment ----

        // the classic mode's treatment (three medicines for an easy patient) and its humors
        private static IllnessCategory[] TreatmentSetup(GameItemPoint syringePoint)
        {
            // Global modules start before the game modules, which are added next.
            Fixture.StartGlobals();
            Game.AddModule<EventGameModule>().Start();
            // The categories come from the classic mode's treatment setup; the tests use c[1] as
            // the patient's illness and c[2] as a wrong medicine.
            var categories = Scenes.ClassicTreatment().TreatmentParameters.medicineCategories;
            Game.AddModule<SyringeModule>();
            Game.AddModule<TrustYourDoctor.Core.Reputation.ReputationModule>();
            // Zero coins are enough here; the variables module only has to exist.
            Variables(0);
            // The syringe point is the only thing on the shelf, so placing or removing its item
            // decides the syringe capacity.
            Shelf(syringePoint);
            return categories;
        }

        private static TreatmentModel NewPatient(IllnessCategory category, int value)
        {
            // One dialogue symptom is added so that the illness has a symptom.
            var illness = new Illness(category, value);
            illness.symptoms.Add(ScriptableObject.CreateInstance<DialogueSymptom>());
            return new TreatmentModel(illness, new PatientModel(ScriptableObject.CreateInstance<CharacterInfoObject>()));
        }

        private static MixedMedicine Mix(params MainMedicine[] medicines) => new MixedMedicine(new List<MainMedicine>(medicines));

        [Fact]
        public void TreatmentFillsItsStorySlotsUpToTheCapacityTheBigSyringeAllows()
        {
            Fixture.Reset();
            var syringe = Point(Item("big_syringe", 9), true);
            var c = TreatmentSetup(syringe);
            // An easy patient of category c[1] with value 4.
            var model = NewPatient(c[1], 4);
            var story = model.treatmentStoryModel;
            var full = 0;
            story.OnAllSlotsUsed += () => full++;
            var changed = new List<int>();
            // Records the index of each slot as it is filled.
            story.OnSlotChanged += (index, _) => changed.Add(index);

            model.UseMedicine(new ColorMedicine(IllnessHealthType.Digestive)); // takes no slot
            // A mix fills one slot however many medicines it contains; this one puts two into slot
            // 0.
            model.UseMedicine(Mix(new MainMedicine(c[1], 5), new MainMedicine(c[2], 9)));
            model.UseMedicine(Mix(new MainMedicine(c[1], 5)));
            Assert.True(model.CanUseMedicine());
            Assert.Equal(0, full);
            // The third mix fills the last of three slots. OnAllSlotsUsed fires once here, not on
            // the earlier fills.
            model.UseMedicine(Mix(new MainMedicine(c[1], 6)));

            Assert.Equal(1, full);
            Assert.Equal(new[] { 0, 1, 2 }, changed);
            Assert.False(story.HasFreeSlots());
            Assert.False(model.CanUseMedicine());
            // In slot 0 the c[1] dose of 5 scored 1, and the c[2] dose of 9 scored -3.
            Assert.Equal(new[] { 1f, -3f }, story.GetSlot(0).slotMedicines.ConvertAll(m => m.scoreDelta));

            // Without the big syringe on the shelf, one medicine fills the story.
            syringe.DestroyItem();
            // A new patient, because the first one's story is already full.
            model = NewPatient(c[1], 4);
            full = 0;
            model.treatmentStoryModel.OnAllSlotsUsed += () => full++;
            model.UseMedicine(Mix(new MainMedicine(c[1], 4)));
            Assert.Equal(1, full);
            Assert.False(model.CanUseMedicine());
        }

        [Fact]
        public void TreatmentScoreEndsInFullHealOrDeathAndPaysByTheClampedScore()
        {
            Fixture.Reset();
            // The big syringe stays on the shelf, so every patient here gets three slots.
            var c = TreatmentSetup(Point(Item("big_syringe", 9), true));

            var healed = NewPatient(c[1], 4);
            var events = new List<string>();
            healed.OnFullyHealed += () => events.Add("healed");
            healed.OnScoreChanged += s => events.Add(System.FormattableString.Invariant($"score {s}"));
            // The first mix brings the score to 1.
            healed.UseMedicine(Mix(new MainMedicine(c[1], 5)));
            healed.UseMedicine(new PanaceaMedicine(1)); // one dose of 3 or more heals at once
            // Healing is reported between two score changes, and the raw score jumps to 1000.
            Assert.Equal(new[] { "score 1", "healed", "score 1000" }, events);
            // The kept score is clamped to 3, both on the model and in slot 1.
            Assert.Equal(3, healed.TreatmentScore);
            Assert.Equal(3, healed.treatmentStoryModel.GetSlot(1).score);
            Assert.False(healed.CanUseMedicine());
            // The income is read from the clamped 3, not from 1000; it is expected as (10, 0).
            Assert.Equal((10, 0), healed.GetTreatmentIncome());

            var dying = NewPatient(c[1], 4);
            var deaths = 0;
            dying.OnDead += () => deaths++;
            dying.UseMedicine(Mix(new MainMedicine(c[1], 8)));
            dying.UseMedicine(Mix(new MainMedicine(c[1], 8)));
            // Two doses are not yet enough to kill; the third is.
            Assert.False(dying.IsDead);
            dying.UseMedicine(Mix(new MainMedicine(c[1], 8))); // small doses add up to -3
            Assert.True(dying.IsDead);
            Assert.Equal(1, deaths);
            // A dead patient takes no more medicine.
            Assert.False(dying.CanUseMedicine());

            // Once the doctor starts signing the card, no more medicine is taken.
            var signed = NewPatient(c[1], 4);
            Assert.True(signed.CanUseMedicine());
            // A sign started on the interactable bus is what stops this patient from taking
            // medicine.
            Game.GetModule<EventGameModule>().InteractableEventBus.InvokeSignStarted();
            Assert.False(signed.CanUseMedicine());
        }
    }
}
