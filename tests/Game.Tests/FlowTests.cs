/*
 * Drives the game from boot through the main menu, settings, credits, new-game modes, save slots,
 * pause, the game-state machine and cutscenes, and checks what each user action leaves in the UI,
 * the state machine, the game modules and the saves. Most tests boot to the main menu with the
 * fixture, press buttons by invoking their onClick handlers or by feeding keys, then advance the
 * engine with EngineHost frame runs or RunUntil polls capped at a frame count. Shared helpers open
 * and close widgets by key, run until a GameplayState is current, and check what a running game
 * must hold. Blocks wrapped in Errors are compared against an empty string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using MibeFen.com.MiteZa.Common.Miscellaneous;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using MiteZa.SceneManagement;
using TrustYourDoctor.Core.Cutscene;
using TrustYourDoctor.Core.GameStates;
using TrustYourDoctor.Core.Settings;
using TrustYourDoctor.MainMenu.UI;
using TrustYourDoctor.Runtime.Modes;
using TrustYourDoctor.Runtime.Pet;
using TrustYourDoctor.Runtime.SaveMap;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Action = MiteZa.SceneManagement.Action;
using static Game.Tests.Fixture;
using static Game.Tests.Scenes;

namespace Game.Tests
{
    public class FlowTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a fresh instance for every test and disposes it afterwards, so each test
        /// ends the boot with the same EventSystemAndCameraPoint argument it booted with, even when
        /// it failed midway.
        /// </summary>
        public void Dispose() => EndBoot(EventSystemAndCameraPoint);

        private static T Open<T>(UIModule ui, Button button, string key) where T : Widget
        {
            // The click comes first; GetWidget is then polled for at most 10 frames, and the test
            // fails if no widget with that key appears. The type argument makes the out value come
            // back already typed.
            button.onClick.Invoke();
            T widget = null;
            Assert.True(EngineHost.RunUntil(() => ui.GetWidget(key, out widget), 10));
            return widget;
        }

        private static void Closes(UIModule ui, Button close, string key)
        {
            // The widget counts as closed only once the UI module no longer holds its key, which
            // must happen within 10 frames.
            close.onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => !ui.HasWidget(key), 10));
        }

        private static GameplayState RunToGameplay()
        {
            // The wait is capped at 600 frames; five more frames let the new state settle, and the
            // cast cannot fail because the assertion already proved the type.
            Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is GameplayState, 60 * 10));
            EngineHost.RunFrames(5);
            return (GameplayState)Machine.CurrentState;
        }

        /// <summary>
        /// loaded is false for a new game and true for one played from a save slot, and it must
        /// match the state's IsLoaded flag.
        /// </summary>
        private static void AssertInGameplay(UIModule ui, bool loaded)
        {
            var state = Assert.IsType<GameplayState>(Machine.CurrentState);
            Assert.Equal(loaded, state.IsLoaded);
            Assert.True(GameStatesModule.IsGameplay);
            // Build index 2 is where gameplay runs; returning to the menu puts index 1 back as the
            // active scene.
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            Assert.False(ui.HasWidget("MainMenuUI") || ui.HasWidget("Loading_widget"));
            // the classic mode's game modules run, and the pet kept in its save is in the office
            Assert.IsType<ClassicGameMode>(GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().CurrentGameMode);
            Assert.NotNull(GameModulesHandler.GameModules.GetModule<TrustYourDoctor.Core.TimeModule.ClassicModeGameTimeModule>());
            Assert.True(GameModulesHandler.GameModules.GetModule<PetModule>().pets.ContainsKey("Owl"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<PetView>());
        }

        [Fact]
        public void MainMenuOpensSettingsWhoseCloseUndoesThemAndCreditsThatListTheirPeopleAndScrollAway()
        {
            var (ui, menu) = BootToMainMenu(EventSystemAndCameraPoint);

            var settings = Open<SettingsWidget>(ui, Field<Button>(menu, "settingsButton"), "Settings");
            // Assert.Same requires the settings module's own Model object to be the widget's
            // context, not a copy of it.
            Assert.Same(GameModulesHandler.GlobalModules.GetModule<SettingsGameModule>().Model, settings.ContextObject);
            Closes(ui, Field<Button>(settings, "closeButton"), "Settings");

            // the credits list each category of their data with its people, and scroll up until they close
            var credits = Open<com.MiteZa.TrustYourDoctor._Scripts.Runtime.UI.CreditsWidget>(ui, Field<Button>(menu, "creditsButton"), "Credits");
            var content = Field<RectTransform>(credits, "container");
            Assert.Equal(new[] { "Design", "Placeholder Designer", "Programming", "Placeholder Programmer", "Second Placeholder Programmer" },
                System.Linq.Enumerable.Select(content.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text));
            // After ten frames the container's anchored y has gone above zero, which shows the
            // list has started moving up.
            EngineHost.RunFrames(10);
            Assert.True(content.anchoredPosition.y > 0);
            // No close button is pressed here: the credits must leave on their own within 300
            // frames.
            Assert.True(EngineHost.RunUntil(() => !ui.HasWidget("Credits"), 60 * 5));
            // without saves there is nothing to continue
            Assert.False(Field<Button>(menu, "continueButton").interactable);
        }

        [Fact]
        public void SettingsSwitchToTheSecondShippedLanguageWhichRewritesTheShownTextsAndIsKeptAfterARestart()
        {
            var (ui, menu) = BootToMainMenu(EventSystemAndCameraPoint);
            var settings = Open<SettingsWidget>(ui, Field<Button>(menu, "settingsButton"), "Settings");
            // The dialogue speed dropdown is read before and after the language changes, so its
            // option texts show whether a switch rewrites what is already on screen.
            var speeds = settings.transform.Find("Container/DialogueSpeed").GetComponent<TMPro.TMP_Dropdown>();
            Assert.Equal(new[] { "Slow", "Normal", "Fast" }, speeds.options.ConvertAll(o => o.text));
            // Setting a TMP_Dropdown's value fires its change callback. Index 1 is the second
            // language, and the options are rewritten at once, with no frames run.
            settings.transform.Find("Container/Language").GetComponent<TMPro.TMP_Dropdown>().value = 1;
            Assert.Equal(new[] { "[DE] Slow", "[DE] Normal", "[DE] Fast" }, speeds.options.ConvertAll(o => o.text));
            Closes(ui, Field<Button>(settings, "closeButton"), "Settings");

            RestartToMainMenu();
            // After the restart, a key the settings widget never showed comes back in the second
            // language, so the choice was kept and applied again at boot.
            Assert.Equal("[DE] Day {0}", GameModulesHandler.GlobalModules.GetModule<MiteZa.Core.Localization.LocalizationModule>().GetTranslation("UI/Day"));
        }

        [Fact]
        public void NewGameUnfoldsItsModesAndBackOrEscapeFoldsThemAgain()
        {
            var (_, menu) = BootToMainMenu(EventSystemAndCameraPoint);
            var group = Field<MainMenuUIWidget.GameModeSelectionGroup>(menu, "newGameGroup");
            var modes = group.selectionContainer;
            // Every mode entry gets a fixed 300 by 60 size, so the height of the unfolded
            // container is known in advance.
            for (int i = 0; i < modes.childCount; i++) ((RectTransform)modes.GetChild(i)).sizeDelta = new Vector2(300, 60);

            group.newGameButton.onClick.Invoke();
            // Thirty frames let the unfold finish before the sizes are read.
            EngineHost.RunFrames(30);
            Assert.True(modes.gameObject.activeSelf);
            // The expected height, 20 + 2 * 60 = 140, is two 60-high entries plus 20 more,
            // compared to three decimal places.
            Assert.Equal(20 + 2 * 60, modes.sizeDelta.y, 3);
            Assert.False(group.newGameButton.interactable);

            // A press followed by a release makes one Escape stroke, which folds the group the
            // same way the back button does.
            Keyboard.current.Press(Key.Escape);
            Keyboard.current.Release(Key.Escape);
            EngineHost.RunFrames(30);
            Assert.False(modes.gameObject.activeSelf);
            Assert.Equal(0, modes.sizeDelta.y, 3);
            Assert.True(group.newGameButton.interactable);

            // the pointer on a mode shows its description, and leaving it hides it
            var trigger = ModeButton(menu, 0).GetComponent<UnityEngine.EventSystems.EventTrigger>();
            // The trigger's OnPointerEnter is called directly with event data on the current
            // EventSystem, with no real pointer involved.
            trigger.OnPointerEnter(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            Assert.True(group.descriptionText.gameObject.activeSelf);
            // The description must match the translation of the classic mode's key in whatever
            // language is loaded, so the test does not depend on the wording.
            Assert.Equal(GameModulesHandler.GlobalModules.GetModule<MiteZa.Core.Localization.LocalizationModule>().GetTranslation("UI/MainMenu/Classic_Description"),
                group.descriptionText.TextComponent.text);
            trigger.OnPointerExit(null);
            Assert.False(group.descriptionText.gameObject.activeSelf);

            // back folds it too
            group.newGameButton.onClick.Invoke();
            EngineHost.RunFrames(30);
            group.backModeButton.onClick.Invoke();
            EngineHost.RunFrames(30);
            Assert.False(modes.gameObject.activeSelf);
            Assert.True(group.newGameButton.interactable);
        }

        [Fact]
        public void ClassicModeButtonStartsANewGameThroughToTheGameplayState()
        {
            var (ui, menu) = BootToMainMenu(EventSystemAndCameraPoint);
            Assert.Equal("", Errors(() =>
            {
                ModeButton(menu, 0).onClick.Invoke();
                // This is read right after the click, before any frame runs: the menu has already
                // stopped taking pointer hits while the new game loads.
                Assert.False(menu.GetComponent<CanvasGroup>().blocksRaycasts);
                RunToGameplay();
            }));
            AssertInGameplay(ui, loaded: false);
            // Without a recorded ending no modal is asked, and the new save starts with tutorials
            // on.
            Assert.False(SaveUtils.SaveData.GetModule<PlayerSaveModule>().skipTutorials);
        }

        [Fact]
        public void AfterAnEndingAMainModeAsksToSkipTutorialsAndYesStartsTheRunWithoutThem()
        {
            var (ui, menu) = BootToMainMenu(EventSystemAndCameraPoint);
            // Recording an ending in the global save is what makes the mode button ask about
            // tutorials instead of starting at once.
            SaveUtils.GlobalSave.GetModule<AnalyticsSaveModule>().ReachedAnEnding();

            ModeButton(menu, 0).onClick.Invoke();
            YesNoWidget modal = null;
            Assert.True(EngineHost.RunUntil(() => ui.GetWidget("SkipTutorialsModal", out modal), 10));
            // While the modal is open, nothing has left the main menu state.
            Assert.IsType<MainMenuState>(Machine.CurrentState);

            // Pressing yes both starts the run and stores skipTutorials in the new save data.
            Field<Button>(modal, "yes").onClick.Invoke();
            RunToGameplay();
            Assert.True(SaveUtils.SaveData.GetModule<PlayerSaveModule>().skipTutorials);
            Assert.False(ui.HasWidget("SkipTutorialsModal"));
        }

        [Fact]
        public void PauseMainMenuButtonEndsTheRunAndReturnsToTheMainMenu()
        {
            var (ui, menu) = BootToMainMenu(EventSystemAndCameraPoint);
            ModeButton(menu, 0).onClick.Invoke();
            var gameplay = RunToGameplay();

            MainMenuUIWidget menuAgain = null;
            Assert.Equal("", Errors(() =>
            {
                // what the gameplay input's pause key does
                ui.widgetCommand.Execute(new Argument("Pause", "Untitled"));
                // Time scale is set to zero by hand here, and the later check for 1 shows that
                // going back to the menu restores it.
                Time.timeScale = 0f;
                PauseWidget pause = null;
                Assert.True(EngineHost.RunUntil(() => ui.GetWidget("Pause", out pause), 10));

                Field<Button>(pause, "mainMenuButton").onClick.Invoke();
                // Both the menu state and a menu widget are awaited for up to 600 frames. The
                // widget is a new instance, as the NotSame check below requires.
                Assert.True(EngineHost.RunUntil(() => Machine.CurrentState is MainMenuState && ui.GetWidget("MainMenuUI", out menuAgain), 60 * 10));
                EngineHost.RunFrames(5);
            }));
            Assert.NotSame(menu, menuAgain);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(ui.HasWidget("Pause") || ui.HasWidget("Loading_widget"));
            // Ending the run leaves no game modules and no fixed camera, clears the gameplay flag,
            // and unsets the saves map's current node.
            Assert.Empty(GameModulesHandler.GameModules.modules);
            Assert.Null(UnityEngine.Object.FindObjectOfType<FixedCamera>());
            Assert.False(GameStatesModule.IsGameplay);
            Assert.Null(GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().CurrentNode);
        }

        // a save slot on disk and its node in the saves map, as an earlier run leaves them
        private static SaveNode AddSave(string mode)
        {
            // The current save data is written to the slot file "slot", so the node built below
            // points at a file that exists.
            SaveUtils.SaveToSlot("slot");
            // The node has id 0 and parentId -1, is on day 3 with money 7, and its mode is the
            // caller's mode string; it is parsed through the same DTO that the saves map uses.
            var dto = JsonUtility.FromJson<SaveNodeDto>("{\"id\":0,\"parentId\":-1,\"fileName\":\"slot\",\"day\":3,\"version\":\"v.1.1\",\"mode\":\"" + mode +
                                                        "\",\"doctorName\":\"Ann\",\"money\":7,\"createTime\":\"2024-03-05T14:07:00.0000000\",\"updateTime\":\"2024-03-05T14:07:00.0000000\"}");
            var node = new SaveNode(dto);
            // The node goes straight into the map's in-memory list, so the continue menu lists it
            // without the map being saved.
            GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().saveNodes.Add(node);
            return node;
        }

        private static (SavesMenuWidget slots, SaveSlotUI slot) OpenSlots(UIModule ui, MainMenuUIWidget menu)
        {
            var slots = Open<SavesMenuWidget>(ui, Field<Button>(menu, "continueButton"), "SavedSlotsWidget");
            var pool = Field<com.MiteZa.Misc.Pool<SaveSlotUI>>(slots, "saveSlotsPool");
            // The slots widget fills its pool over a few frames. This waits for exactly one slot
            // in use and a first selectable, so callers must have made exactly one save.
            Assert.True(EngineHost.RunUntil(() => pool.used.Count == 1 && slots.FirstSelectableObject != null, 10));
            return (slots, pool.used[0]);
        }

        [Fact]
        public void ContinueListsTheSavedSlotAndItsPlayButtonLoadsItIntoGameplay()
        {
            var (ui, menu) = BootToMainMenu(EventSystemAndCameraPoint);
            var node = AddSave("ClassicMode");
            var (_, slot) = OpenSlots(ui, menu);
            // The doctor line is built as "Dr. " plus the name, then " | ", then the money
            // followed by a pound sign.
            Assert.Equal("Dr. Ann | 7£", Field<TMPro.TMP_Text>(slot, "doctorInfoText").text);
            // The date is written day/month/year with four spaces before the hours and minutes.
            Assert.Equal("05/03/2024    14:07", Field<TMPro.TMP_Text>(slot, "savedDateText").text);
            // the day and mode labels write their texts (whatever the shipped language says for their keys)
            var language = GameModulesHandler.GlobalModules.GetModule<MiteZa.Core.Localization.LocalizationModule>();
            Assert.Equal(string.Format(language.GetTranslation("UI/SaveSlot_Day"), 3), Field<MiteZa.Core.Localization.LocalizedText>(slot, "dayText").TextComponent.text);
            Assert.Equal(language.GetTranslation("UI/ClassicMode_Title"), Field<MiteZa.Core.Localization.LocalizedText>(slot, "gameModeText").TextComponent.text);

            Assert.Equal("", Errors(() =>
            {
                Field<Button>(slot, "playButton").onClick.Invoke();
                RunToGameplay();
            }));
            AssertInGameplay(ui, loaded: true);
            // Loading makes the very node object added above the map's current node.
            Assert.Same(node, GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().CurrentNode);
            Assert.False(ui.HasWidget("SavedSlotsWidget"));
        }

        [Fact]
        public void AReusedSlotShowingASaveWhoseFileIsGoneDoesNotPlayIt()
        {
            var (ui, menu) = BootToMainMenu(EventSystemAndCameraPoint);
            AddSave("ClassicMode");
            // a second save listed in the map whose file is no longer on disk
            var gone = new SaveNode(JsonUtility.FromJson<SaveNodeDto>("{\"id\":1,\"parentId\":-1,\"fileName\":\"gone\",\"day\":2,\"version\":\"v.1.1\",\"mode\":\"ClassicMode\"," +
                                                                    "\"createTime\":\"2024-03-05T14:07:00.0000000\",\"updateTime\":\"2024-03-05T14:07:00.0000000\"}"));
            GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().saveNodes.Add(gone);
            var slots = ContinueSlots(ui, menu, 2);
            var slot = slots[0];

            // deleting the first save lists the other one in the same slot
            Field<Button>(slot, "deleteButton").onClick.Invoke();
            YesNoWidget sure = null;
            Assert.True(EngineHost.RunUntil(() => ui.GetWidget("YesNoPopup", out sure), 10));
            Field<Button>(sure, "yes").onClick.Invoke();
            // After the deletion is confirmed, the list is polled until it holds one slot and the
            // confirmation popup is gone.
            Assert.True(EngineHost.RunUntil(() => slots.Count == 1 && !ui.HasWidget("YesNoPopup"), 10));
            // The pool reuses the same SaveSlotUI object to show the remaining save, so the play
            // button below belongs to the slot now showing the missing file.
            Assert.Same(slot, slots[0]);
            Assert.Same(gone, slot.SaveNode);

            // Thirty frames later nothing has happened: the state is still the main menu, the
            // slots stay open, and no loading widget has appeared.
            Field<Button>(slot, "playButton").onClick.Invoke();
            EngineHost.RunFrames(30);
            Assert.IsType<MainMenuState>(Machine.CurrentState);
            Assert.True(ui.HasWidget("SavedSlotsWidget"));
            Assert.False(ui.HasWidget("Loading_widget"));
        }

        [Fact]
        public void DeletingTheLastSaveClosesTheSlotsAndTurnsContinueOff()
        {
            var (ui, menu) = BootToMainMenu(EventSystemAndCameraPoint);
            AddSave("ChillMode");
            var continueButton = Field<Button>(menu, "continueButton");
            var (_, slot) = OpenSlots(ui, menu);

            Field<Button>(slot, "deleteButton").onClick.Invoke();
            YesNoWidget sure = null;
            Assert.True(EngineHost.RunUntil(() => ui.GetWidget("YesNoPopup", out sure), 10));
            continueButton.interactable = true;   // the menu came up before this save was made
            Field<Button>(sure, "yes").onClick.Invoke();

            // Confirming deletion of the only save closes both the popup and the slots widget.
            Assert.True(EngineHost.RunUntil(() => !ui.HasWidget("SavedSlotsWidget") && !ui.HasWidget("YesNoPopup"), 10));
            Assert.False(continueButton.interactable);
            // The slot's file is deleted from disk and its node is removed from the saves map.
            Assert.False(SaveUtils.CheckSaveFile("slot"));
            Assert.Empty(GameModulesHandler.GlobalModules.GetModule<SavesMapGameModule>().saveNodes);
        }
    
        /// <summary>
        /// Adds each lifecycle call to the shared log as a verb followed by the state's name.
        /// ToString returns that name, so the CurrentStateChanged handler logs lines like "changed
        /// a".
        /// </summary>
        private class LoggedState : GameState
        {
            private readonly string _name;
            private readonly List<string> _log;
            public LoggedState(string name, List<string> log) { _name = name; _log = log; }
            public override void Enter() => _log.Add("enter " + _name);
            public override void Exit() => _log.Add("exit " + _name);
            public override void Tick() => _log.Add("tick " + _name);
            public override string ToString() => _name;
        }

        [Fact]
        public void GameStatesSwitchExitFirstTickOnlyWhenModulesRunAndExitWhenTheModulesEnd()
        {
            // Only the game-states module is started here, with no boot, so nothing but the
            // machine reacts to the steps.
            Fixture.Reset();
            StartGlobalModules(typeof(GameStatesModule));
            var machine = Machine;
            var log = new List<string>();
            machine.OnStateMachineStart += () => log.Add("machine start");
            machine.OnStateMachineEnd += () => log.Add("machine end");
            machine.CurrentStateChanged += state => log.Add("changed " + state);

            // Both states are set before any step. The log shows that SetState first exits the old
            // state, then raises the change, then enters the new one, all at once.
            machine.SetState(new LoggedState("a", log));
            machine.SetState(new LoggedState("b", log));
            // The machine-start event comes only on this first step, and is followed by the first
            // tick of b.
            EngineHost.Step();
            GameModulesHandler.GlobalModules.isPaused = true;
            // With global modules paused, this step adds no tick, so the log holds one "tick b".
            EngineHost.Step();
            // ending is taken at the end of a tick, paused or not
            GameModulesHandler.GlobalModules.End();
            EngineHost.RunFrames(2);

            // The full trace: a enters, is replaced by b before any frame, the machine starts,
            // ticks b once, then on ending exits b and raises its end.
            Assert.Equal(new[] { "changed a", "enter a", "exit a", "changed b", "enter b", "machine start", "tick b", "exit b", "machine end" }, log);
            Assert.Empty(GameModulesHandler.GlobalModules.modules);
            // The machine itself tests false once the modules have ended.
            Assert.False(machine);
        }

        /// <summary>
        /// The scene's play routine never finishes, so it stops only when EStop runs, which sets
        /// stopped.
        /// </summary>
        private class EndlessScene : StoryScene
        {
            public bool stopped;
            public override IEnumerator EPlayScene() { while (true) yield return null; }
            public override IEnumerator EStop() { stopped = true; yield break; }
        }

        [Fact]
        public void CutsceneFreezesTheGameAndHoldingSkipForTwoSecondsEndsIt()
        {
            var (ui, _) = BootToMainMenu(EventSystemAndCameraPoint);
            // A cutscene holding just this one endless scene.
            var info = ScriptableObject.CreateInstance<CutsceneInfo>();
            var scene = new EndlessScene();
            info.storyScenes.Add(scene);
            var ended = false;
            // the menu, once gone, drops whatever input profile is active: leave it first
            Machine.SetState(new GameState());
            // Up to 10 frames for the menu widget to leave, plus one step, before the cutscene
            // starts.
            Assert.True(EngineHost.RunUntil(() => !ui.HasWidget("MainMenuUI"), 10));
            EngineHost.Step();
            // The callback passed in only sets ended, and the last wait of the test uses it.
            Machine.SetState(new CutsceneState(info, () => ended = true));
            EngineHost.Step();
            // One step into the cutscene, time is frozen, game modules are paused, and the skip
            // and background widgets are shown.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(GameModulesHandler.GameModules.isPaused);
            Assert.True(ui.HasWidget("Skip_widget") && ui.HasWidget("Cutscene_bg"));

            // a short hold drains again; a two-second hold skips
            Keyboard.current.Press(Key.Space);
            // A 60-frame hold is released and given 90 frames to drain, and the scene is still
            // running afterwards.
            EngineHost.RunFrames(60);
            Keyboard.current.Release(Key.Space);
            EngineHost.RunFrames(90);
            Assert.False(scene.stopped);
            Keyboard.current.Press(Key.Space);
            // A fresh hold must stop the scene within 125 frames, and stopping it removes the skip
            // and background widgets.
            Assert.True(EngineHost.RunUntil(() => scene.stopped, 125));
            Assert.False(ui.HasWidget("Skip_widget") || ui.HasWidget("Cutscene_bg"));
            // The end callback is allowed 190 frames to arrive, which covers the fade out.
            Assert.True(EngineHost.RunUntil(() => ended, 3 * 60 + 10));   // after the fade out

            // Leaving the cutscene state sets time scale back to 1 and unpauses the game modules.
            Machine.SetState(new GameState());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(GameModulesHandler.GameModules.isPaused);
        }
    }
}
