using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using MiteZa.AnalyticsModule;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using MiteZa.Core.GameCursor;
using MiteZa.Core.Localization;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.Runtime.Achievements;
using MiteZa.SaveSystem;
using TMPro;
using TrustYourDoctor.Core.Dlc;
using TrustYourDoctor.Core.GameVariables;
using TrustYourDoctor.Core.InteractionSystem;
using TrustYourDoctor.Core.PatientAcceptance;
using TrustYourDoctor.Core.Settings;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.SanitySystem;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.SceneActions;
using TrustYourDoctor.TextSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Version = MiteZa.Common.Miscellaneous.Version.Version;
using static Game.Tests.Fixture;

namespace Game.Tests
{
    public class SaveAndSettingsTests
    {
        /// <summary>
        /// Shortcuts read through GameModulesHandler on each access, so after a Restart they
        /// resolve to the freshly started containers, never to ones held from before.
        /// </summary>
        private static GameModuleContainer Global => GameModulesHandler.GlobalModules;
        private static GameModuleContainer Game => GameModulesHandler.GameModules;
        private static SavesMapGameModule Saves => Global.GetModule<SavesMapGameModule>();

        // ---- the start, as the bootstrap runs it ----

        /// <summary>The program quits and starts again on the same data folder, with the monitor's own screen mode.</summary>
        private static void Restart(bool steam = true)
        {
            // A unique temp name keeps concurrent or repeated restarts from colliding; the folder
            // is moved out so the reset cannot touch it.
            var kept = Path.Combine(Path.GetTempPath(), "kept-" + Guid.NewGuid().ToString("N"));
            Directory.Move(Application.persistentDataPath, kept);
            Fixture.Reset();
            // Moves the data back to the path named by GAME_DATA_PATH; Directory.Move throws if
            // that target already exists, so the reset must leave it absent.
            Directory.Move(kept, Environment.GetEnvironmentVariable("GAME_DATA_PATH"));
            EngineHost.Reset();
            // Set before StartGlobals, because the start reads it; with false, the test on profile
            // names relies on the stored profile name being used.
            Steamworks.SteamAPI.Running = steam;
            // Puts the screen into full-screen window at 1920x1080 again, so a test can see that
            // the saved settings, not leftovers, set the mode and size after the start.
            Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
            StartGlobals();
        }

        /// <summary>
        /// A new game of the mode (InitializeGameMode, InitializeSavesAction), holding only the save modules whose
        /// data lives in the save itself, and its game variables module.
        /// </summary>
        private static GlobalGameVariablesModule NewGame(SaveNode.GameMode mode, string doctor, int coins)
        {
            // The mode is chosen before the save exists; only the player and global-variables
            // modules are added here, and the continue test checks that loading adds the rest.
            Saves.SetGameMode(mode);
            SaveUtils.NewSave();
            SaveUtils.SaveData.AddModules(new SaveModule[] { new PlayerSaveModule(), new GlobalVariablesSaveModule() });
            SaveUtils.SaveData.New();
            SaveUtils.SaveData.Start();
            // The doctor's name is written after Start and becomes node.doctorName once saved.
            SaveUtils.SaveData.GetModule<PlayerSaveModule>().doctorName = doctor;
            var variables = Game.AddModule<GlobalGameVariablesModule>();
            variables.Start();
            // Coins go through the variables module; the first test reads 42 back from
            // GlobalVariablesSaveModule, showing SetCoins reaches that save module.
            variables.SetCoins(coins);
            return variables;
        }

        /// <summary>A morning's save (MorningState): a new node below the current one, written at once.</summary>
        private static SaveNode MorningSave()
        {
            // The new node becomes current, which is why a second MorningSave gets the first as
            // its parent, as the deletion test asserts.
            Saves.CreateNewSaveNode();
            Saves.DoSave();
            return Saves.CurrentNode;
        }

        // ---- saves ----

        [Fact]
        public void SavedGameIsListedAfterARestartAndLoadsBackWithAllItsModesModules()
        {
            Fixture.Reset();
            StartGlobals();
            Assert.False(Saves.HasAnySaves);
            NewGame(SaveNode.GameMode.ClassicMode, "Dr. Moreau", 42);
            var saved = MorningSave();

            Restart();
            Assert.True(Saves.HasAnySaves);
            var node = Assert.Single(Saves.saveNodes);
            // A first save is day 1 with no parent, shown as parentId -1, and carries the coins as
            // money.
            Assert.Equal((saved.fileName, 1, 42, "Dr. Moreau", SaveNode.GameMode.ClassicMode, -1),
                (node.fileName, node.day, node.money, node.doctorName, node.gameMode, node.parentId));
            Assert.Empty(node.saveErrors);

            // the continue sequence (ContinueGameActionContainer) up to its gameplay modules
            GameAnalyticsSDK.GameAnalytics.SentEvents.Clear();
            // The three steps are queued in the continue order, and one Step runs them; the
            // assertions below need that frame.
            new InitializeGameMode(node.gameMode).Start();
            new LoadSavesAction(node).Start();
            new SendAnalyticsEventAction(new DesignEvent("UserActivity", "Continue")).Start();
            EngineHost.Step();

            Assert.Same(node, Saves.CurrentNode);
            Assert.Equal("Dr. Moreau", SaveUtils.SaveData.GetModule<PlayerSaveModule>().doctorName);
            Assert.Equal(42, SaveUtils.SaveData.GetModule<GlobalVariablesSaveModule>().GlobalVariables.coins);
            // the mode's save modules the file lacks are added, each once
            Assert.Equal(new ClassicGameMode().GenerateSaveModules().Select(m => m.GetType()).OrderBy(t => t.Name),
                SaveUtils.SaveData.modules.Select(m => m.GetType()).OrderBy(t => t.Name));
            Assert.Equal("UserActivity:Continue", Assert.Single(GameAnalyticsSDK.GameAnalytics.SentEvents).EventId);
        }

        [Fact]
        public void AProfileWhoseNameHoldsAnUnderscoreKeepsItsSavesOverARestart()
        {
            Fixture.Reset();
            // PlayerPrefs must be set before StartGlobals so the profile is picked at start.
            Steamworks.SteamAPI.Running = false;   // without Steam the stored profile name is used
            PlayerPrefs.SetString("LastProfile", "Dr_Who");
            StartGlobals();
            NewGame(SaveNode.GameMode.ClassicMode, "Dr. Moreau", 42);
            MorningSave();

            Restart(steam: false);
            // The profile folder keeps the underscore, and the saves are still found in it after
            // the restart.
            Assert.True(Directory.Exists(Path.Combine(Application.persistentDataPath, "Profile_Dr_Who")));
            Assert.True(Saves.HasAnySaves);
        }

        [Fact]
        public void DeletingASaveTakesTheSavesBranchedFromItAndAVersionChangeWipesThemAll()
        {
            Fixture.Reset();
            StartGlobals();
            var variables = NewGame(SaveNode.GameMode.ClassicMode, "Dr. Jekyll", 10);
            var day1 = MorningSave();
            variables.SetNextDay();
            var day2 = MorningSave();
            Saves.SetCurrentNode(null);   // back to the main menu, then a new game
            var other = MorningSave();
            // day2 hangs under day1 as day 2; with no current node the next save is a new root
            // (-1); all three ids differ.
            Assert.Equal((day1.id, 2, -1), (day2.parentId, day2.day, other.parentId));
            Assert.Equal(3, new[] { day1.id, day2.id, other.id }.Distinct().Count());

            var deletions = 0;
            Saves.OnSaveSlotDeleted += () => deletions++;
            // Deleting day1 also removes day2 below it, yet the event fires once; other, on its
            // own branch, stays.
            Saves.DoDelete(day1);
            // Listing changes reach disk only through SaveGlobal, so without it the restart would
            // see the old map.
            SaveUtils.SaveGlobal();   // as the saves menu does after a delete
            Assert.Equal(1, deletions);
            Assert.Equal(new[] { other }, Saves.saveNodes);
            Assert.False(SaveUtils.CheckSaveFile(day1.fileName) || SaveUtils.CheckSaveFile(day2.fileName));

            // a slot whose file went missing is listed with its error
            var lost = MorningSave();
            // Only the file goes; the map entry stays, so after the restart the slot is listed
            // second with the "SaveErrors/File error" key while other has no errors.
            SaveUtils.DeleteSlot(lost.fileName);
            Restart();
            Assert.Equal(new[] { other.fileName, lost.fileName }, Saves.saveNodes.Select(n => n.fileName));
            Assert.Equal(new[] { "SaveErrors/File error" }, Saves.saveNodes[1].saveErrors.Select(e => e.errorKey));
            Assert.Empty(Saves.saveNodes[0].saveErrors);

            // saves of another version are all deleted on the next start
            Saves.savedVersion = new Version("v.1.0");
            SaveUtils.SaveGlobal();
            Restart();
            Assert.False(Saves.HasAnySaves);
            Assert.False(SaveUtils.CheckSaveFile(other.fileName));
            Restart();
            Assert.Equal("v.1.1", Saves.savedVersion.ToString());
        }

        // ---- settings and language ----

        /// <summary>The main menu's settings button, with the settings model as the widget's context.</summary>
        private static SettingsWidget OpenSettings()
        {
            var ui = Global.GetModule<UIModule>();
            // The model goes in as the second argument and becomes the widget's context.
            ui.widgetCommand.Execute(new Argument("Settings"), new Argument(Global.GetModule<SettingsGameModule>().Model));
            SettingsWidget settings = null;
            // RunUntil returns false if the widget never shows within its bound of 30, failing the
            // test; one more Step follows before controls are used.
            Assert.True(EngineHost.RunUntil(() => ui.GetWidget("Settings", out settings), 30));
            EngineHost.Step();
            return settings;
        }

        private static void CloseSettings(SettingsWidget settings)
        {
            // Closing goes through the real button, since that is where the settings are saved;
            // the five frames let the widget be removed.
            settings.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
            EngineHost.RunFrames(5);
            Assert.False(Global.GetModule<UIModule>().HasWidget("Settings"));
        }

        [Fact]
        public void ChangedSettingsApplyAtOnceAndAreSavedOnCloseAndAppliedOnTheNextStart()
        {
            Fixture.Reset();
            StartGlobals();
            var model = Global.GetModule<SettingsGameModule>().Model;
            var settings = OpenSettings();
            // Every control sits under "Container/"; a wrong path makes Find return null and the
            // test fail on GetComponent.
            T Control<T>(string path) where T : Component => settings.transform.Find("Container/" + path).GetComponent<T>();

            Control<Slider>("Music").value = 0.25f;
            Control<Toggle>("WindowMode").isOn = false;
            Control<TMP_Dropdown>("DialogueSpeed").value = 2;
            var resolutions = Control<TMP_Dropdown>("Resolution");
            // The resolution is picked by its option text, not a fixed index, so the option order
            // may change.
            resolutions.value = resolutions.options.FindIndex(o => o.text == "1280x720");
            AudioManager.instance.musicVca.getVolume(out var volume);
            // Each change applies at once: music volume 0.25, windowed mode with an unlocked
            // cursor, width 1280, and dialogue-speed index 2 on the model.
            Assert.Equal((0.25f, FullScreenMode.Windowed, CursorLockMode.None, 1280, 2),
                (volume, Screen.fullScreenMode, Cursor.lockState, Screen.width, model.DialogueSpeed.Value));
            CloseSettings(settings);

            Restart();
            model = Global.GetModule<SettingsGameModule>().Model;
            AudioManager.instance.musicVca.getVolume(out volume);
            AudioManager.instance.sfxVca.getVolume(out var sfx);
            // Untouched values come back too: sfx at 1, English, and full screen false after the
            // window toggle.
            Assert.Equal((0.25f, 1f, false, 2, "English"),
                (volume, sfx, model.IsFullScreen.Value, model.DialogueSpeed.Value, Global.GetModule<LocalizationModule>().CurrentLanguageKey));
            // The restart set 1920x1080 full-screen window, so windowed 1280x720 here proves the
            // saved settings were applied at start.
            Assert.Equal((FullScreenMode.Windowed, CursorLockMode.None, 1280, 720),
                (Screen.fullScreenMode, Cursor.lockState, Screen.width, Screen.height));
        }

        /// <summary>A label as a prefab holds it: its text component and its localized text with key and font.</summary>
        private static TMP_Text Label(string key, Action<GameObject> setup = null)
        {
            var go = new GameObject("Label");
            // Unity calls Awake and OnEnable on added components only once the object is active,
            // so the fields below are set first and LocalizedText sees them at its start.
            go.SetActive(false);
            var text = go.AddComponent<TextMeshProUGUI>();
            // Extra components from setup go on before LocalizedText.
            setup?.Invoke(go);
            var localized = go.AddComponent<LocalizedText>();
            Fixture.Set(localized, "textComponent", text);
            Fixture.Set(localized, "localizedField", new LocalizedField { key = key });
            Fixture.Set(localized, "localizedFont", new LocalizedFont { key = "Title" });
            go.SetActive(true);
            return text;
        }

        // (the switch in the settings, kept after a restart, is FlowTests'; here the branches the shipped data lacks)
        [Fact]
        public void AMissingPhraseShowsItsKeyAndASavedLanguageNoLongerShippedFallsBackToTheFirst()
        {
            Fixture.Reset();
            StartGlobals();
            var missing = Label("UI/Nothing");
            var day = Label("UI/Day");
            day.GetComponent<LocalizedText>().SetFormatting(3);
            // Formatting 3 fills the phrase to "Day 3"; a key with no phrase shows the key itself
            // wrapped in italic red tags.
            Assert.Equal(("Day 3", "<i><color=\"red\">UI/Nothing</color></i>"), (day.text, missing.text));

            // the second language saved, then named in the settings file by a language no longer shipped
            var settings = OpenSettings();
            // Index 1 is the second language; the file text then names it German, which is
            // replaced with Latin so the saved name matches no shipped language.
            settings.transform.Find("Container/Language").GetComponent<TMP_Dropdown>().value = 1;
            CloseSettings(settings);
            var file = Path.Combine(SaveUtils.ConfigPath, "settings.dgsf");
            File.WriteAllText(file, File.ReadAllText(file).Replace("German", "Latin"));
            Restart();
            // An unknown saved language falls back to index 0, English.
            Assert.Equal((0, "English"), (Global.GetModule<SettingsGameModule>().Model.Language.Value, Global.GetModule<LocalizationModule>().CurrentLanguageKey));
        }

        [Fact]
        public void AManipulatorScramblesTheStartOfItsCategorysLocalizedTextsUntilReset()
        {
            Fixture.Reset();
            StartGlobals();
            // The text module is added to the game container, so it lives with a game.
            var texts = Game.AddModule<TextModule>();
            TMP_Text Manipulated(string key, TextAffectCategory category)
            {
                var text = Label(key, go =>
                {
                    // ManipulatedText is added through setup so it is on the object before
                    // LocalizedText, with its category and text component set.
                    var manipulated = go.AddComponent<ManipulatedText>();
                    manipulated.textAffectCategory = category;
                    manipulated.textComponent = go.GetComponent<TMP_Text>();
                });
                return text;
            }
            var dialogue = Manipulated("HowToPlay/SingatureNotif", TextAffectCategory.Dialogue);
            var codex = Manipulated("Allergy/NoAllergy", TextAffectCategory.Codex);
            Assert.Equal(("Sign the medical card", "No allergies"), (dialogue.text, codex.text));

            // the dialogue effect of the manipulator creature, at half strength (on a seed whose shuffle moves a letter)
            UnityEngine.Random.InitState(1);
            texts.SetTextEffect(ScriptableObject.CreateInstance<ManipulatorDialogueEffect>(), 0.5f);
            Assert.NotEqual("Sign the m", dialogue.text[..10]);
            // Sorting "Sign the m" gives "  Seghimnt", so the first 10 of 21 characters are only
            // reordered; the rest, and the codex text of another category, stay as they were.
            Assert.Equal(("  Seghimnt", "edical card", "No allergies"), (string.Concat(dialogue.text[..10].OrderBy(c => c)), dialogue.text[10..], codex.text));
            texts.ResetTextEffect();
            // Reset brings the dialogue text back in full.
            Assert.Equal("Sign the medical card", dialogue.text);
        }

        // ---- achievements ----

        [Fact]
        public void ProcessorsUnlockAchievementsOnlyWhileGameplayRunsThemAndAStatMovesByAtMostItsMaxChange()
        {
            Fixture.Reset();
            StartGlobals();
            var achievements = Global.GetModule<AchievementsModule>();
            // the game mode adds its processors; the gameplay state starts them
            var events = Game.AddModule<EventGameModule>();
            events.Start();
            // Lazily added processors do nothing until StartProcessors, so the first pet
            // interaction leaves the achievement locked.
            achievements.LazyAddProcessor(new PetAchievementProcessors());
            achievements.LazyAddProcessor(new StatsAchievementProcessors());
            events.InteractableEventBus.InvokePetInteracted();
            Assert.False(achievements.GetAchievement("interact_with_owl").unlocked);
            achievements.StartProcessors();
            events.InteractableEventBus.InvokePetInteracted();
            // A doctor's name holding "Dr." twice is expected to unlock double_md.
            events.InteractableEventBus.InvokeSignDefineApply("Dr. Dr. Faustus");
            Assert.True(achievements.GetAchievement("interact_with_owl").unlocked && achievements.GetAchievement("double_md").unlocked);

            // a stat moves by at most its max change (1), and unlocks at its goal
            achievements.ChangeStat("healed_patients", 5);
            Assert.Equal((1f, true), (achievements.GetStat("healed_patients"), achievements.GetAchievement("heal_1_patient").unlocked));

            // the global modules end: their processors are ended with them
            Global.End();
            Global.Tick();
            events.InteractableEventBus.InvokePetInteracted();
        }

        // ---- analytics ----

        [Fact]
        public void DayEndAndNightSendTheDaysRecordsAndTheMergedTreatmentsToTheAnalyticsService()
        {
            Fixture.Reset();
            StartGlobals();
            Assert.True(GameAnalyticsSDK.GameAnalytics.Initialized);
            var analytics = Global.GetModule<AnalyticsGameModule>();
            SaveUtils.SaveData.AddModule(new GlobalVariablesSaveModule());
            var variables = Game.AddModule<GlobalGameVariablesModule>();
            variables.Start();
            variables.SetCurrentDay(3);
            // treatments collect their scores, merged by difficulty (TreatmentSequence)
            analytics.CollectEvent(new DesignEvent("Day 3", "Treatment", "Easy") { Value = 2 });
            analytics.CollectEvent(new DesignEvent("Day 3", "Treatment", "Hard") { Value = 3 });
            analytics.CollectEvent(new DesignEvent("Day 3", "Treatment", "Easy") { Value = -1 });
            var records = Game.AddModule<DailyRecordsGameModule>();
            records.Start();
            // The day's records: result 3 becomes FullyHealed and -3 becomes Death, and reputation
            // changes sum to 2 + -0.5 = 1.5.
            records.DailyRecords.Add(new DailyRecord { result = 3, reputationChange = 2 });
            records.DailyRecords.Add(new DailyRecord { result = -3, reputationChange = -0.5f });
            GameAnalyticsSDK.GameAnalytics.SentEvents.Clear();

            // The sent order is the day end's events first, then the progression, then the merged
            // treatments from the night.
            analytics.OnDayEnded();   // the day conclusion
            analytics.TriggerEvent(new ProgressionEvent { progressionStatus = ProgressionEvent.ProgressionStatus.Complete, progression1 = "Day_3" });
            analytics.TriggerCollectedEvents();   // the night
            // A Value of 7.9 is expected to be sent as 7.
            analytics.TriggerEvent(new ProgressionEvent { progressionStatus = ProgressionEvent.ProgressionStatus.Fail, progression1 = "Endless", progression2 = "TimeRush", Value = 7.9f });
            Assert.Equal(new (string, string, Enum, float?)[]
                {
                    ("Design", "Day 3:Treatment:FullyHealed", null, null),
                    ("Design", "Day 3:Treatment:Death", null, null),
                    ("Design", "Day 3:Reputation", null, 1.5f),
                    ("Progression", "Day_3", GAProgressionStatus.Complete, null),
                    ("Design", "Day 3:Treatment:Easy", null, 1f),
                    ("Design", "Day 3:Treatment:Hard", null, 3f),
                    ("Progression", "Endless:TimeRush", GAProgressionStatus.Fail, 7f),
                },
                GameAnalyticsSDK.GameAnalytics.SentEvents.Select(e => (e.Kind, e.EventId, e.ProgressionStatus, e.Value)));
            // A blank first progression part makes TriggerEvent throw.
            Assert.ThrowsAny<Exception>(() => analytics.TriggerEvent(new ProgressionEvent { progression1 = " ", progression2 = "TimeRush" }));

            // an ending reached is remembered across starts (it decides the replay event and the skip-tutorial offer)
            SaveUtils.GlobalSave.GetModule<AnalyticsSaveModule>().ReachedAnEnding();
            // The ending flag is saved in the global save, so FinishedGameOnce is true after the
            // restart.
            SaveUtils.SaveGlobal();
            Restart();
            Assert.True(SaveUtils.GlobalSave.GetModule<AnalyticsSaveModule>().FinishedGameOnce);
        }

        // ---- DLC and cursor ----

        [Fact]
        public void DlcContentStaysLockedWithoutOwnership()
        {
            Fixture.Reset();
            StartGlobals();
            var condition = new HasDlc();
            // The DLC name is set the way serialized data would set it; with no ownership Evaluate
            // is false.
            Fixture.Set(condition, "dlcName", "Supporter Pack");
            Assert.False(condition.Evaluate());
        }

        /// <summary>
        /// A test interactable whose CanInteract follows the public can field.
        /// </summary>
        private sealed class Interactable : IInteractable
        {
            public InteractionType InteractionType { get; set; }
            public bool can = true;
            public bool CanInteract() => can;
        }

        [Fact]
        public void CursorShowsWhetherTheInteractableUnderThePointerCanBeUsedNow()
        {
            Fixture.Reset();
            StartGlobals();
            var cursor = Global.GetModule<CursorModule>();
            var type = ScriptableObject.CreateInstance<InteractionType>();
            type.canInteractCursor = new Texture2D(32, 32);
            type.cannotInteractCursor = new Texture2D(32, 32);
            type.interactOffset = new Vector2(4, 4);
            var door = new Interactable { InteractionType = type };
            var shipped = Resources.Load<Texture2D>("cursor");
            Assert.NotNull(shipped);
            // Before any interactable, the cursor is the "cursor" texture from Resources.
            Assert.Same(shipped, Cursor.texture);   // the default cursor from the start

            cursor.AddCursor(door);
            // The can-interact texture is used with the type's offset as hotspot.
            Assert.Equal((type.canInteractCursor, new Vector2(4, 4)), (Cursor.texture, Cursor.hotspot));
            door.can = false;
            // The cursor follows CanInteract only after a frame, so the Step is needed to see the
            // cannot-interact texture.
            EngineHost.Step();
            Assert.Same(type.cannotInteractCursor, Cursor.texture);
            // Cancelling an interactable other than the current one leaves the cursor as it is.
            cursor.CancelCursor(new Interactable { InteractionType = type });   // an older one leaving late
            Assert.Same(type.cannotInteractCursor, Cursor.texture);
            cursor.CancelCursor(door);
            // Cancelling the current one restores the default cursor, and no interactable remains
            // to peek.
            Assert.Same(shipped, Cursor.texture);
            Assert.False(cursor.TryPeekInteractable(out _));
        }
    }
}
