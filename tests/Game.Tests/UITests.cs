/*
 * Tests for the game's UI runtime: widgets shown and hidden by the UI module on layered canvases,
 * tween channels of the UI animator, gamepad selection in the tools view, the illness codex's page
 * list and flips, pointer use of bookmarks, the codex book view turning to bookmarked pages, and
 * mouse edge navigation. Each test clears shared module and save state with Fixture.Reset (and
 * InputSystem.Reset where devices are used), builds scene objects by hand, and writes private
 * fields with Fixture.Set. It then advances the engine with EngineHost.Step or RunFrames before
 * asserting, so frame counts are part of what each test checks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evdevel.UI.Animator;
using MiteZa.Core.UI;
using MiteZa.Core.GameCursor;
using MiteZa.Core.Localization;
using MiteZa.GameModules;
using MiteZa.SaveSystem;
using TrustYourDoctor.Core.Illnesses;
using TrustYourDoctor.Runtime.SaveModules;
using TrustYourDoctor.Runtime.UI;
using TrustYourDoctor.Core.GamepadControls;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime;
using TrustYourDoctor.Runtime.EventsBus;
using TrustYourDoctor.Runtime.GamepadControls;
using TrustYourDoctor.Runtime.InputSystem;
using TrustYourDoctor.Runtime.MouseGameplay;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and calls Dispose after it, so the input reset
    /// runs after every test.
    /// </summary>
    public class UITests : System.IDisposable
    {
        // Actions left enabled would reach later tests.
        public void Dispose() => InputSystem.Reset();

        /// <summary>
        /// An empty behaviour whose only use here is to run a coroutine with StartCoroutine.
        /// </summary>
        private class Host : MonoBehaviour { }

        // A widget of a scene's UI that notes its lifecycle calls.
        private class LogWidget : Widget
        {
            /// <summary>
            /// Entries are kept in call order, and tests compare whole sequences, so the order of
            /// lifecycle calls is checked as well as their presence.
            /// </summary>
            public readonly List<string> log = new();
            /// <summary>
            /// The context is joined to the text, so a string context "first" logs "context first".
            /// </summary>
            protected override void OnContextSet() => log.Add("context " + ContextObject);
            protected override void OnActivate() => log.Add("activate");
            protected override void OnDeactivate() => log.Add("deactivate");
        }

        /// <summary>
        /// Builds one node of a UIAnimation; channel defaults to 0, so nodes given no channel share
        /// one channel.
        /// </summary>
        private static TweenNode Node(ITween tween, float start, float duration, int channel = 0) =>
            new TweenNode { tween = tween, startTime = start, duration = duration, channel = channel };

        /// <summary>
        /// The key is the name later passed to UIAnimator.Play, and the widget tests use "Show" and
        /// "Hide".
        /// </summary>
        private static UIAnimation Animation(string key, params TweenNode[] nodes)
        {
            var animation = new UIAnimation { key = key };
            animation.tweenNodes.AddRange(nodes);
            return animation;
        }

        // The module manager and the UI global module, made and started as the bootstrap does.
        private static UIModule StartUI()
        {
            // Reset comes first so that modules from an earlier test are not found by GetModule.
            Fixture.Reset();
            Fixture.StartGlobalModules(typeof(UIModule));
            return GameModulesHandler.GlobalModules.GetModule<UIModule>();
        }

        /// <summary>
        /// The CanvasGroup is what the fade tweens drive, and the first test reads its alpha. An
        /// unanimated prefab has no uiAnimator, while an animated one gets a 0.25-long Show fade
        /// from 0 to 1 and a 0.25-long Hide fade from 1 to 0.
        /// </summary>
        private static LogWidget Prefab(string name, bool animated)
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(CanvasGroup));
            var widget = go.AddComponent<LogWidget>();
            if (!animated) return widget;
            widget.uiAnimator = go.AddComponent<UIAnimator>();
            widget.uiAnimator.animations.Add(Animation("Show", Node(new FadeTween { startAlpha = 0, endAlpha = 1 }, 0, 0.25f)));
            widget.uiAnimator.animations.Add(Animation("Hide", Node(new FadeTween { startAlpha = 1, endAlpha = 0 }, 0, 0.25f)));
            return widget;
        }

        /// <summary>
        /// Yielding the show object suspends the coroutine until the show completes, so Result is
        /// only recorded, and the list only grows, once the widget's Show animation has ended.
        /// </summary>
        private static IEnumerator ShowAndKeep(YieldShowWidget<LogWidget> show, List<LogWidget> result)
        {
            yield return show;
            result.Add(show.Result);
        }

        [Fact]
        public void WidgetsShowOnePerTickOnOrderedLayersAndWaitForTheirShowAndHideAnimations()
        {
            var ui = StartUI();
            // Panel is listed before Hud but has the higher layer, so the canvas order asserted
            // below cannot come from list order.
            ui.uiDatabase = ScriptableObject.CreateInstance<UIDatabase>();
            ui.uiDatabase.widgetInfos = new[]
            {
                new WidgetInfo { key = "Panel", layer = 2, widgetPrefab = Prefab("Panel", true) },
                new WidgetInfo { key = "Hud", layer = 0, widgetPrefab = Prefab("Hud", false) }
            };
            var shown = new List<string>();
            var removed = new List<string>();
            ui.OnWidgetShown += shown.Add;
            ui.OnWidgetRemoved += removed.Add;

            var awaited = new List<LogWidget>();
            var host = new GameObject("State").AddComponent<Host>();
            // Panel is asked for first, through the coroutine, and Hud second. After one step only
            // Panel exists, so requests are served one per step in the order they were made.
            host.StartCoroutine(ShowAndKeep(new YieldShowWidget<LogWidget>("Panel", "first"), awaited));
            ui.ShowWidget("Hud");
            EngineHost.Step();
            Assert.True(ui.GetWidget("Panel", out LogWidget panel));
            Assert.False(ui.HasWidget("Hud"));
            // No layer takes input while a widget animates in.
            Assert.False(panel.transform.parent.GetComponent<CanvasGroup>().blocksRaycasts);
            EngineHost.Step();
            Assert.True(ui.HasWidget("Hud"));

            // Layers sit in their number's order.
            var canvas = ui.Canvas.transform;
            // Only the two layers in use exist, named by their number and ordered 0 then 2.
            Assert.Equal(new[] { "Layer[0]", "Layer[2]" }, Enumerable.Range(0, canvas.childCount).Select(i => canvas.GetChild(i).name));
            Assert.Same(canvas.GetChild(1), panel.transform.parent);
            // The widget is activated before its context is set, and it holds no other lifecycle
            // entries yet.
            Assert.Equal(new[] { "activate", "context first" }, panel.log);
            // Hud has no animation, so it is reported shown within these frames. Panel is still
            // fading in, so neither its shown event nor the awaited result has arrived.
            EngineHost.RunFrames(4);
            Assert.Equal(new[] { "Hud" }, shown);
            Assert.Empty(awaited);

            // Once Panel's Show fade ends, it is reported shown, the awaiting coroutine receives
            // that same instance, its alpha sits at the fade's end value of 1, and its layer takes
            // input again.
            EngineHost.RunFrames(12);
            Assert.Equal(new[] { "Hud", "Panel" }, shown);
            Assert.Same(panel, awaited.Single());
            Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);
            Assert.True(canvas.GetChild(1).GetComponent<CanvasGroup>().blocksRaycasts);

            // Showing a key on screen again only hands the widget its new context.
            ui.ShowWidgetAtOnce("Panel", "second");
            Assert.Equal(new[] { "activate", "context first", "context second" }, panel.log);
            // The key compared is the one the module gave the widget; a single match shows the
            // repeat show made no second copy.
            Assert.Single(Object.FindObjectsOfType<LogWidget>(), w => w.key == "Panel");

            // Hidden at once, it is gone from the module but stays on screen until its Hide ends.
            ui.HideWidgetAtOnce("Panel");
            // The module forgets the key at once, before any frame runs.
            Assert.False(ui.HasWidget("Panel"));
            EngineHost.RunFrames(8);
            // UnityEngine.Object's bool conversion is true while the object is alive. After 8
            // frames the Hide fade is still running, so no removal is reported yet.
            Assert.True(panel);
            Assert.Empty(removed);
            EngineHost.RunFrames(10);
            Assert.Equal(new[] { "Panel" }, removed);
            // After the fade, the removal event fires and the object is destroyed, so its bool
            // conversion is false.
            Assert.False(panel);
            // The managed log outlives the destroyed component, and deactivate is its last entry.
            Assert.Equal("deactivate", panel.log.Last());

            // Only Hud is left; with no Hide animation it is removed within two frames, after
            // Panel in the removed list.
            ui.HideAllUI();
            EngineHost.RunFrames(2);
            Assert.Equal(new[] { "Panel", "Hud" }, removed);
        }

        [Fact]
        public void AnimatorChannelsHoldTheirLastNodeAndCurvesShapeTheTiming()
        {
            Fixture.Reset();
            // The icon starts at (5, 5) so the test can tell whether the slide on channel 1 has
            // written to it yet.
            var (panel, icon, animator) = Scenes.AnimatedPanel();
            var iconRect = (RectTransform)icon.transform;
            iconRect.anchoredPosition = new Vector2(5, 5);
            // The curve reaches its end halfway through the node.
            var slide = new AnchoredPositionViaCurve { bindingKey = "icon" };
            // Fixture.Set writes the private serialized fields by name, as the inspector would.
            Fixture.Set(slide, "endPosition", new Vector2(0, 100));
            Fixture.Set(slide, "curve", AnimationCurve.Linear(0, 0, 0.5f, 1));
            // Channel 0 fades from 0 to 0.5 over [0, 0.2], then from 0.5 to 1 over [0.4, 0.6].
            // Channel 1 slides over [0.3, 0.5], and channel 20 scales over [0, 0.1]. The last node
            // ends at 0.6.
            animator.animations.Add(Animation("Show",
                Node(new FadeTween { startAlpha = 0, endAlpha = 0.5f }, 0, 0.2f),
                Node(new FadeTween { startAlpha = 0.5f, endAlpha = 1 }, 0.4f, 0.2f),
                Node(slide, 0.3f, 0.2f, 1),
                Node(new ScaleTween { endScale = Vector3.one * 2 }, 0, 0.1f, 20)));
            int ends = 0;
            // Counting calls lets the test check that the end callback fires exactly once and only
            // after every channel is done.
            animator.onAnimationEnd = () => ends++;
            animator.Play("Show");
            var group = panel.GetComponent<CanvasGroup>();

            // In the gap between two nodes the first one's end holds; channel 1 has not started.
            EngineHost.RunFrames(15);
            Assert.Equal(0.5f, group.alpha);
            Assert.Equal(new Vector2(5, 5), iconRect.anchoredPosition);
            EngineHost.RunFrames(6);
            // The range allows for where the frame lands in the slide node. For example, a quarter
            // of the way through, the curve Linear(0,0,0.5,1) gives 0.5, so y = 5 + (100 − 5) ×
            // 0.5 = 52.5.
            Assert.InRange(iconRect.anchoredPosition.y, 45, 55);
            EngineHost.RunFrames(4);
            // The curve reaches 1 halfway through the node, so the icon sits exactly at the end
            // position before the node itself ends.
            Assert.Equal(new Vector2(0, 100), iconRect.anchoredPosition);
            Assert.Equal(0, ends);

            EngineHost.RunFrames(16);
            // The second fade on channel 0 is the last node to end. By now the callback has fired
            // once and alpha holds that node's end value.
            Assert.Equal(1, ends);
            Assert.Equal(1f, group.alpha);
            // Channel 20 is past the animator's channels: never played.
            Assert.Equal(Vector3.one, panel.transform.localScale);
        }

        // A selectable of the tools view, with its neighbours as the scene sets them.
        private class Cell : GamepadSelectableObject
        {
            /// <summary>
            /// A refusing cell rejects TryToSelect, but every cell reports outStandOn as true.
            /// </summary>
            public bool refuses;
            public GamepadSelectableObject[] east;
            public List<string> log;
            /// <summary>
            /// Only the east direction has targets. In any other direction the cell offers null, so
            /// a move that way falls back to the selection group's entries.
            /// </summary>
            public override GamepadSelectableObject[] GetSelectionTargets(SelectionDirection direction) =>
                direction == SelectionDirection.East ? east : null;
            public override bool TryToSelect(out bool outStandOn)
            {
                outStandOn = true;
                return !refuses;
            }
            public override void OnSelect() => log.Add("select " + name);
            public override void OnDeselect() => log.Add("deselect " + name);
            public override void OnActivate() => log.Add("activate " + name);
        }

        [Fact]
        public void GamepadMovesTheSelectionPastRefusingNeighboursOnlyWhileTheToolsViewHasFocus()
        {
            Fixture.Reset();
            InputSystem.Reset();
            // A virtual gamepad registered with the freshly reset input system, pressed and
            // released by the tests.
            var pad = InputSystem.AddDevice<Gamepad>();
            Fixture.StartGlobalModules(typeof(InputModule));
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            GameModulesHandler.GameModules.AddModule<EventGameModule>().Start();
            var camera = GameModulesHandler.GameModules.AddModule<CameraModule>();

            // The tools view as the scene holds it, with the camera resting on its focus point.
            var log = new List<string>();
            // A local helper so each cell is a live component on its own GameObject.
            Cell NewCell(string name) => new GameObject(name).AddComponent<Cell>();
            var (a, b, c) = (NewCell("A"), NewCell("B"), NewCell("C"));
            foreach (var cell in new[] { a, b, c }) cell.log = log;
            a.east = new GamepadSelectableObject[] { b };
            b.east = new GamepadSelectableObject[] { c };
            // A leads east to B and B leads east to C, but B refuses, so moving east from A has to
            // pass over B to C.
            b.refuses = true;
            var group = new SelectionGroup();
            // A is the group's only western entry and is what a move into the group from outside
            // selects.
            Fixture.Set(group, "westSelectables", new GamepadSelectableObject[] { a });
            var view = new GameObject("Right Screen");
            // Unity does not wake components on an inactive object. The group is set first, and
            // the view is activated only afterwards, so the view starts up with the group already
            // in place.
            view.SetActive(false);
            Fixture.Set(view.AddComponent<RightScreenInputs>(), "selectionGroup", group);
            view.SetActive(true);
            var tools = new GameObject("Tools Point").AddComponent<CameraFocusPoint>();
            tools.cameraFocusType = FixedCamera.FocusPointsType.Tools;
            // The camera is put on a focus point of type Tools directly through its private field,
            // without moving the camera.
            Fixture.Set(camera, "_currentFocusPoint", tools);

            void Tap(GamepadButton button)
            {
                pad.Press(button);
                pad.Release(button);
            }
            // No input profile is active yet, so the tap reaches no selection code.
            Tap(GamepadButton.DpadLeft);
            Assert.Empty(log);

            input.SetInputProfile<GameStateInputProfile>();
            Tap(GamepadButton.DpadLeft);
            Tap(GamepadButton.DpadRight);
            Tap(GamepadButton.South);
            Tap(GamepadButton.DpadRight);
            Tap(GamepadButton.DpadLeft);
            input.DeactivateInputProfile();
            Tap(GamepadButton.DpadRight);
            Tap(GamepadButton.South);

            // Left selects A from the group. Right passes over the refusing B, deselecting A and
            // selecting C. South activates C. Right from C finds no targets and logs nothing. Left
            // from C falls back to the group, so C is deselected and A selected. Deactivating the
            // profile deselects A, and the two later taps log nothing.
            Assert.Equal(new[] { "select A", "deselect A", "select C", "activate C", "deselect C", "select A", "deselect A" }, log);
        }

        // Gameplay modules as a game mode adds them, with a codex save holding the given unlocked pages.
        private static IllnessCodexGameModule StartCodex(SerializableDictionary<string, int> savedPages)
        {
            // The codex save is made before the codex module starts, so the saved pages and
            // bookmarks are in place when the codex reads them.
            var save = SaveUtils.SaveData.AddModule<CodexSaveModule>(false);
            save.dynamicallyAddedPages = savedPages;
            // One bookmark on page 4, which the bookmark test later expects removed from this
            // dictionary.
            save.bookmarks = new SerializableDictionary<int, BookmarkSaveData> { { 4, new BookmarkSaveData() } };
            GameModulesHandler.GameModules.AddModule<EventGameModule>();
            var codex = GameModulesHandler.GameModules.AddModule<IllnessCodexGameModule>();
            // Both modules are started together, after they have both been added.
            GameModulesHandler.GameModules.Start();
            return codex;
        }

        [Fact]
        public void CodexRestoresSavedPagesAfterTheFixedOnesAndTurnsSpreadsWithinThem()
        {
            Fixture.Reset();
            new GameObject("Game Modules Manager").AddComponent<GameModuleManager>();
            // An old save's tool page stands for its four successors; a page no longer in the book is skipped.
            var codex = StartCodex(new SerializableDictionary<string, int>
            {
                { "ToolSymptomsPage", 7 }, { "StethoscopeSymptomsPage", 8 }, { "LostPage", 9 }
            });
            // 11 pages: 7 fixed ones and the four that the old tool page expands to. The
            // stethoscope entry is already among those four, and the lost page adds none.
            Assert.Equal(11, codex.PagesCount);
            // The lower-case path still finds the first magnifier page at 7, so lookup ignores
            // case. An unknown page gives −1.
            Assert.Equal((7, 10, -1), (codex.PageOf("codex/pages/magnifiersymptomspage_1"),
                codex.PageOf("Codex/Pages/StethoscopeSymptomsPage"), codex.PageOf("Codex/Pages/LostPage")));
            // A page already in the book is accepted without adding a copy, since the count stays
            // 11. A page missing from the database is refused.
            Assert.True(codex.AddPageDynamic("MagnifierSymptomsPage_2"));
            Assert.False(codex.AddPageDynamic("LostPage"));
            Assert.Equal(11, codex.PagesCount);
            // The save still lists the stethoscope page even though it added nothing to the book.
            Assert.Contains("\"StethoscopeSymptomsPage\"", SaveUtils.SaveData.GetModule<CodexSaveModule>().GetJsonSaveData());

            var spreads = new List<Vector2Int>();
            codex.IllnessCodexModel.OnPagesSet += spreads.Add;
            // The book is on its first spread, so a flip to the left raises no OnPagesSet.
            codex.FlipToLeft();
            for (int i = 0; i < 6; i++) codex.FlipToRight();
            // Five of the six flips to the right move the book; the sixth is dropped at the last
            // spread.
            Assert.Equal(new[] { 2, 4, 6, 8, 10 }, spreads.Select(p => p.x));
            // The last spread's right index is 11, one past the last page index, 10.
            Assert.Equal(11, spreads.Last().y);
            Assert.False(codex.CanSwitchToNextPage(CodexPaperSide.Right));
            Assert.True(codex.CanSwitchToNextPage(CodexPaperSide.Left));

            // While a turn runs, flips the other way and any flip while pages are locked are dropped.
            codex.lastChangeSide = 1;
            codex.FlipToLeft();
            codex.lastChangeSide = -1;
            codex.FlipToLeft();
            codex.canChangePage = false;
            codex.FlipToLeft();
            // Only the left flip made while a left turn was marked as running got through, moving
            // the book from 10 back to 8.
            Assert.Equal(new[] { 2, 4, 6, 8, 10, 8 }, spreads.Select(p => p.x));

            // A page added while playing comes after the last one.
            (codex.canChangePage, codex.lastChangeSide) = (true, 0);
            // The handler empties the list, so finding it empty below shows the dynamic-page event
            // was raised.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.OnDynamicPageAdded += () => spreads.Clear();
            // The new page reuses the first page's prefab and is appended to the pages database,
            // so AddPageDynamic can find its key.
            Fixture.Set(codex.codexPagesUIDatabase, "widgetInfos", codex.codexPagesUIDatabase.widgetInfos
                .Append(new WidgetInfo { key = "NewPage", widgetPrefab = codex.codexPagesUIDatabase.widgetInfos[0].widgetPrefab }).ToArray());
            Assert.True(codex.AddPageDynamic("NewPage"));
            Assert.Equal((11, 12), (codex.PageOf("Codex/Pages/NewPage"), codex.PagesCount));
            Assert.Empty(spreads);
            // From spread 8 the first flip reaches (10, 11), where page 11 is now the new page.
            // The second flip is dropped because that is the last spread, so only one spread is
            // recorded.
            codex.FlipToRight();
            codex.FlipToRight();
            Assert.Equal(new Vector2Int(10, 11), spreads.Single());
        }

        [Fact]
        public void PointerHoversAndClicksABookmarkThenRemovesItThroughItsButton()
        {
            Fixture.Reset();
            InputSystem.Reset();
            Fixture.StartGlobalModules(typeof(InputModule));
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            // The cursor module is added as a global module by type and cast back.
            var cursor = (CursorModule)GameModulesHandler.AddGlobalModule(typeof(CursorModule));
            // No saved pages, so only the save's bookmark on page 4 carries over.
            StartCodex(null);
            var codexEvents = GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus;
            var events = new List<string>();
            codexEvents.OnBookmarkClicked += page => events.Add("clicked " + page);
            codexEvents.OnBookmarkRemoved += page => events.Add("removed " + page);

            // The game's camera, back from the book, its raycaster following the mouse as the desktop gameplay input sets it.
            var camera = new GameObject("GameCamera").AddComponent<FixedCamera>();
            camera.unityCamera = camera.gameObject.AddComponent<Camera>();
            // Placed in front of the origin on the z axis, so that the Unity camera, looking along
            // +z by default, faces the book objects.
            camera.transform.position = new Vector3(0, 0, -5);
            Fixture.Set(GameModulesHandler.GameModules.AddModule<CameraModule>(), "gameCamera", camera);
            input.Raycaster.SetCamera(camera.unityCamera);
            input.Raycaster.SetActive(true);
            input.Raycaster.SetMouseInputProvider(null);
            input.Raycaster.SetMouseStateProvider(null);
            // Press and release fall in separate frames, each followed by a step.
            void Click()
            {
                Mouse.current.Press(UnityEngine.InputSystem.LowLevel.MouseButton.Left);
                EngineHost.Step();
                Mouse.current.Release(UnityEngine.InputSystem.LowLevel.MouseButton.Left);
                EngineHost.Step();
            }

            // The book's bookmark, its remove button and the controller, as the gameplay scene holds them.
            var book = new GameObject("Book");
            // The book stays inactive until its private fields are wired, so its components start
            // up with them in place.
            book.SetActive(false);
            var bookmarkObject = new GameObject("Bookmark", typeof(MeshCollider), typeof(MeshRenderer));
            bookmarkObject.transform.SetParent(book.transform);
            var bookmark = bookmarkObject.AddComponent<Bookmark>();
            // Page 4 matches the bookmark held in the codex save, which the removal later clears.
            bookmark.page = 4;
            Fixture.Set(bookmark, "baseMaterial", new Material(Shader.Find("Bookmark")));
            Fixture.Set(bookmark, "frontRenderer", bookmark.GetComponent<MeshRenderer>());
            Fixture.Set(bookmark, "backRenderer", bookmark.GetComponent<MeshRenderer>());
            var button = new GameObject("Remove", typeof(MeshCollider)).AddComponent<BookmarkRemoveButton>();
            button.transform.SetParent(bookmark.transform);
            button.transform.localPosition = Vector3.right;
            // The button starts at zero scale. Hovering the bookmark brings it to full scale, as
            // asserted below.
            button.transform.localScale = Vector3.zero;
            Fixture.Set(button, "bookmark", bookmark);
            Fixture.Set(bookmark, "removeButton", button);
            var controller = book.AddComponent<BookmarksController>();
            var (left, right) = (new GameObject("Left").AddComponent<BookmarksContainer>(), new GameObject("Right").AddComponent<BookmarksContainer>());
            var codexView = new GameObject("Codex View");
            codexView.SetActive(false);
            Fixture.Set(controller, "codexView", codexView.AddComponent<IllnessCodexView>());
            Fixture.Set(controller, "leftContainer", left);
            Fixture.Set(controller, "rightContainer", right);
            Fixture.Set(controller, "bookmarks", new List<Bookmark> { bookmark });
            book.SetActive(true);
            foreach (var box in Object.FindObjectsOfType<MeshCollider>()) Fixture.Set(box, "size", Vector3.one);
            controller.UpdateBookmarks();
            // The book is on its first spread, so the bookmark for page 4 is expected in the right
            // container.
            Assert.Same(right.transform, bookmark.transform.parent);

            Scenes.PointAt(bookmark);
            EngineHost.RunFrames(15);
            // After the hover frames, the cursor reports the bookmark itself as the interactable
            // under the pointer.
            Assert.True(cursor.TryPeekInteractable(out var pointed) && ReferenceEquals(pointed, bookmark));
            Assert.Equal(Vector3.one, button.transform.localScale);
            Click();
            Assert.Equal(new[] { "clicked 4" }, events);

            // Onto its button: the bookmark is left but the button stays; clicking it takes the bookmark out.
            Scenes.PointAt(button);
            EngineHost.Step();
            Assert.False(cursor.TryPeekInteractable(out _));
            Click();
            // The extra step lets the removal finish before it is checked. The bookmark object is
            // destroyed, and its entry is gone from the save.
            EngineHost.Step();
            Assert.Equal(new[] { "clicked 4", "removed 4" }, events);
            Assert.False(bookmark);
            Assert.Empty(SaveUtils.SaveData.GetModule<CodexSaveModule>().bookmarks);
        }

        [Fact]
        public void CodexBookOpensOnItsFirstSpreadAndTurnsPaperByPaperToAClickedBookmark()
        {
            Fixture.Reset();
            Fixture.StartGlobalModules(typeof(LocalizationModule));
            GameModulesHandler.GlobalModules.GetModule<LocalizationModule>().SetLanguage(0);   // as the settings apply it
            Object.Instantiate(Resources.Load<AudioManager>("Prefabs/Audio Manager"));
            // A single saved tool page, so the book has the 11 pages traced in the codex test.
            var codex = StartCodex(new SerializableDictionary<string, int> { { "ToolSymptomsPage", 7 } });

            // The gameplay scene's book: its view with the paper prefab, and the bookmarks beside it.
            var paper = new GameObject("Paper", typeof(Animator)).AddComponent<CodexPageView>();
            var mesh = new GameObject("Mesh").AddComponent<SkinnedMeshRenderer>();
            mesh.transform.SetParent(paper.transform);
            // The three materials are Edge, Front and Back in that order. The spread check reads
            // index 1, the Front, for the right page's texture.
            mesh.sharedMaterials = new[] { "Edge", "Front", "Back" }.Select(n => new Material(Shader.Find(n))).ToArray();
            Fixture.Set(paper, "animator", paper.GetComponent<Animator>());
            Fixture.Set(paper, "meshRenderer", mesh);
            var book = new GameObject("Book");
            book.SetActive(false);
            var view = book.AddComponent<IllnessCodexView>();
            var bookmarks = book.AddComponent<BookmarksController>();
            Fixture.Set(view, "paperPrefab", paper);
            Fixture.Set(view, "papersContainer", book.transform);
            Fixture.Set(view, "changePageTime", 0.1f);
            Fixture.Set(view, "bookmarksController", bookmarks);
            Fixture.Set(bookmarks, "codexView", view);
            book.SetActive(true);
            // One step after the book is activated lets the view lay out its first spread.
            EngineHost.Step();

            void AssertSpread(int left, int right)
            {
                Assert.Equal(new Vector2Int(left, right), view.CurrentPages);
                // The view's spread must agree with the two papers on screen: the left paper's
                // left index and the right paper's right index.
                Assert.Equal((left, right), (view.LeftPage.LeftIndex, view.RightPage.RightIndex));
                Assert.Same(codex.GetPage(left), view.LeftPage.LeftPageInfo);
                Assert.Same(codex.GetPage(right).PageTexture, view.RightPage.GetComponentInChildren<SkinnedMeshRenderer>().materials[1].mainTexture);
                // Page numbers are shown counting from one, so page index 1 shows "1 + 1" = "2".
                Assert.Equal((right + 1).ToString(), codex.GetPage(right).View.pageIndexText.text);
                // Exactly two papers exist after each check, so papers turned during a jump do not
                // remain.
                Assert.Equal(2, book.GetComponentsInChildren<CodexPageView>().Length);
            }
            AssertSpread(0, 1);

            codex.FlipToRight();
            EngineHost.Step();
            // After one step, lastChangeSide is 1, marking a right turn in progress.
            Assert.Equal(1, codex.lastChangeSide);
            // A jump asked for during the turn is dropped.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.InvokeBookmarkClicked(9);
            EngineHost.RunFrames(60);
            // The turn ends and lastChangeSide goes back to 0. The book lands on (2, 3), not on
            // the spread for page 9.
            Assert.Equal(0, codex.lastChangeSide);
            AssertSpread(2, 3);

            // A bookmark's page takes the book to the spread holding it, turning each paper between.
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.InvokeBookmarkClicked(7);
            EngineHost.RunFrames(60);
            // Page 7 is the right page of spread (6, 7).
            AssertSpread(6, 7);
            GameModulesHandler.GameModules.GetModule<EventGameModule>().CodexBookEventBus.InvokeBookmarkClicked(0);
            EngineHost.RunFrames(60);
            // Page 0 takes the book back to its first spread.
            AssertSpread(0, 1);
        }

        // The mouse, as the engine samples it at the start of a frame: pressed before the frame's updates.
        private class Mouse0 : MonoBehaviour
        {
            /// <summary>
            /// Press is a one-shot: Update writes it as the state of the left mouse button and then
            /// clears it, so each request holds the button for one frame.
            /// </summary>
            public bool press;
            private void Update()
            {
                Input.SetKey(KeyCode.Mouse0, press);
                press = false;
            }
        }

        [Fact]
        public void GameplayMouseAtAFocusableEdgeShowsItsArrowAndAClickTurnsTheCameraThatWay()
        {
            Fixture.Reset();
            InputSystem.Reset();
            var mouse = new GameObject("Mouse").AddComponent<Mouse0>();
            Fixture.StartGlobalModules(typeof(InputModule), typeof(UIModule));
            var input = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            var ui = GameModulesHandler.GlobalModules.GetModule<UIModule>();

            // The UI database holds only the navigation widget, loaded from Resources, so that is
            // the only widget the module can show.
            ui.uiDatabase = ScriptableObject.CreateInstance<UIDatabase>();
            ui.uiDatabase.widgetInfos = new[]
            {
                new WidgetInfo { key = "MouseNavigationWidget", widgetPrefab = Resources.Load<MouseNavigationWidget>("UI/MouseNavigationWidget") }
            };

            // The camera rests on the desk, whose left neighbour is the door.
            var events = GameModulesHandler.GameModules.AddModule<EventGameModule>();
            var camera = GameModulesHandler.GameModules.AddModule<CameraModule>();
            events.Start();
            var gameCamera = new GameObject("Game Camera").AddComponent<FixedCamera>();
            gameCamera.unityCamera = gameCamera.gameObject.AddComponent<Camera>();
            Fixture.Set(camera, "gameCamera", gameCamera);
            var desk = new GameObject("Desk").AddComponent<CameraFocusPoint>();
            // The desk has a left neighbour and no right one.
            desk.leftFocusPoint = new GameObject("Door").AddComponent<CameraFocusPoint>();
            Fixture.Set(camera, "_currentFocusPoint", desk);
            var directions = new List<Vector2Int>();
            events.CameraEventBus.OnDirectionSet += d => directions.Add(d);

            input.SetInputProfile<GameStateInputProfile>();
            // Activating the gameplay profile adds the mouse navigation module and shows its
            // widget, both without stepping a frame.
            Assert.True(GameModulesHandler.GameModules.TryGetModule(out MouseNavigationModule _));
            Assert.True(ui.GetWidget("MouseNavigationWidget", out MouseNavigationWidget widget));
            var (left, right) = (widget.transform.Find("LeftArrow").gameObject, widget.transform.Find("RightArrow").gameObject);

            // The right edge leads nowhere from the desk; the left one does.
            Input.mousePosition = new Vector3(Screen.width - 5, Screen.height / 2f);
            mouse.press = true;
            EngineHost.RunFrames(2);
            Assert.False(right.activeSelf || left.activeSelf);
            Input.mousePosition = new Vector3(5, Screen.height / 2f);
            EngineHost.Step();
            // Near the left edge, one step is enough for the left arrow to show.
            Assert.True(left.activeSelf);
            mouse.press = true;
            EngineHost.Step();
            Keyboard.current.Press(Key.A);
            // The first left comes from the click. The second comes from the A key, recorded at
            // once with no further step.
            Assert.Equal(new[] { Vector2Int.left, Vector2Int.left }, directions);

            // Back in the middle the arrow hides and is put away; leaving gameplay input ends mouse navigation.
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
            EngineHost.RunFrames(15);
            // After the pointer returns to the middle of the screen, the left arrow is inactive.
            Assert.False(left.activeSelf);
            input.DeactivateInputProfile();
            EngineHost.RunFrames(2);
            // Leaving the gameplay profile removes the navigation module from the game modules
            // within two frames.
            Assert.False(GameModulesHandler.GameModules.TryGetModule(out MouseNavigationModule _));
        }
    }
}
