/*
 * Drives menu-scene UI pieces through the test engine host. Each test resets the shared fixture,
 * builds the objects a scene would hold, steps frames, and then checks what happened. The first
 * test routes clicks from the input system's virtual mouse through an event system whose composite
 * module switches between the standard UI module and the book module. The other two check that the
 * version label writes its text and then drops its component, and that the store-page buttons open
 * their links in order.
 */
using TrustYourDoctor.Core.InputSystem;
using MiteZa.GameModules;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScenePartsTests
    {
        /// <summary>
        /// The click count is returned in a one-element array rather than an int, so the listener
        /// closure can increment a value the caller still reads afterwards; each onClick invocation
        /// adds one to clicks[0].
        /// </summary>
        private static (Button button, int[] clicks) UIButton(string name, Transform canvas, Vector2 at)
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
            go.transform.SetParent(canvas, false);
            go.transform.position = at;
            var clicks = new int[1];
            go.GetComponent<Button>().onClick.AddListener(() => clicks[0]++);
            return (go.GetComponent<Button>(), clicks);
        }

        /// <summary>
        /// The GraphicRaycaster lets the event system hit graphics placed under this canvas.
        /// </summary>
        private static Transform Canvas(string name) =>
            new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster)).transform;

        [Fact]
        public void MouseClicksAMenuButtonThroughTheEventSystemAndOverTheBookTheBookModuleTakesThePointer()
        {
            Fixture.Reset();
            InputSystem.Reset();
            Fixture.StartGlobalModules(typeof(InputModule));
            // the main menu's event system: the composite module holding the Input System UI module and the book module
            var system = new GameObject("EventSystem", typeof(EventSystem));
            var composite = system.AddComponent<CompositePointerInputModule>();
            composite.standaloneInput = system.AddComponent<InputSystemUIInputModule>();
            composite.bookInputModule = system.AddComponent<BookInputModule>();
            var (play, playClicks) = UIButton("Play", Canvas("Canvas"), new Vector2(200, 200));
            // One frame lets the global InputModule find the composite module created after it
            // started, and the assert checks that it did.
            EngineHost.Step();
            Assert.Same(composite, GameModulesHandler.GlobalModules.GetModule<InputModule>().CompositeInput);

            // Move, press and release each get their own frame, so the UI module sees the hover,
            // the button going down and the button coming up in separate updates.
            void MouseClick(Vector2 at)
            {
                Mouse.current.Move(at);
                EngineHost.Step();
                Mouse.current.Press(MouseButton.Left);
                EngineHost.Step();
                Mouse.current.Release(MouseButton.Left);
                EngineHost.Step();
            }
            // (210,190) lands on the Play button placed at (200,200), while (400,400) below misses
            // it.
            MouseClick(new Vector2(210, 190));
            Assert.Equal(1, playClicks[0]);
            MouseClick(new Vector2(400, 400));   // beside the button
            Assert.Equal(1, playClicks[0]);

            // the codex page hands its raycaster, camera, content and pointer data over (CodexPageCamera.ActivateInput)
            var page = Canvas("CodexPage");
            var raycaster = page.GetComponent<GraphicRaycaster>();
            // With the page's own raycaster disabled, the page can be hit in this test only
            // through the book module it is handed to.
            raycaster.enabled = false;
            var (_, bookClicks) = UIButton("Bookmark", page, new Vector2(50, 50));
            // The pointer data sits at (50,50), the same spot as the bookmark button.
            var pointer = new PointerEventData(EventSystem.current) { position = new Vector2(50, 50) };
            composite.ActivateBookInputModule(pointer, new GameObject("PageCamera").AddComponent<Camera>(), (RectTransform)page, raycaster);
            EngineHost.Step();
            // One step after activation, the book module reports the pointer over its UI.
            Assert.True(composite.bookInputModule.pointerIsOverUI);
            MouseClick(new Vector2(200, 200));   // the standalone module is off while the book has the pointer: the page is clicked
            Assert.Equal(1, playClicks[0]);
            // The mouse went to (200,200), yet Play stays at 1 and the bookmark counts 1, so the
            // click went through the book module's pointer data rather than the mouse position.
            Assert.Equal(1, bookClicks[0]);

            // the book hands back: the menu button answers the mouse again and the book no longer clicks
            composite.DeactivateBookInputModule();
            MouseClick(new Vector2(200, 200));
            Assert.Equal(2, playClicks[0]);
            Assert.Equal(1, bookClicks[0]);
            Assert.False(composite.bookInputModule.pointerIsOverUI);
            // Resetting again leaves no virtual mouse behind for later tests.
            InputSystem.Reset();
        }

        [Fact]
        public void AppVersionLabelShowsTheVersionAndTheComponentGoes()
        {
            Fixture.Reset();
            var label = new GameObject("Version", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(AppVersion));
            // The label text is written as soon as the component wakes.
            Assert.Equal("Version: " + Application.version, label.GetComponent<TextMeshProUGUI>().text);
            EngineHost.Step();
            // One frame later the component has removed itself, while the text stays.
            Assert.Null(label.GetComponent<AppVersion>());
        }

        [Fact]
        public void StorePageButtonsWithoutTheOverlayOpenTheBrowserLinkOrDoNothing()
        {
            Fixture.Reset();
            new GameObject("Steam").AddComponent<SteamManager>();
            Assert.True(SteamManager.Initialized);

            // the Steam page button: Steam's overlay is off, so the click does nothing and logs no error
            var store = new GameObject("Store", typeof(RectTransform), typeof(Image), typeof(Button));
            // The object stays inactive while the button field is set, so the component wakes with
            // its field already filled, as after a scene load.
            store.SetActive(false);
            Fixture.Set(store.AddComponent<SteamPageButton>(), "storeButton", store.GetComponent<Button>());
            store.SetActive(true);
            // Fixture.Errors returns what was logged as an error during the click; the empty
            // string means nothing was.
            Assert.Equal("", Fixture.Errors(() => store.GetComponent<Button>().onClick.Invoke()));

            // the link button: the app link first; the app never takes focus, so the browser link follows after the timeout
            var link = new GameObject("Link", typeof(RectTransform), typeof(Image), typeof(Button));
            link.SetActive(false);
            // The one-second timeout is expected to have passed within the 70 frames run below.
            Fixture.With(link.AddComponent<OpenUrlButton>(), ("appUrl", "steam://store/1"), ("browserUrl", "https://store/1"), ("timeout", 1f));
            link.SetActive(true);
            var output = new System.IO.StringWriter();
            var stdout = System.Console.Out;
            System.Console.SetOut(output);
            // Keeps the captured lines that start with the OpenURL prefix, strips that prefix and
            // carriage returns, and joins the rest with spaces; two opens give "app-link
            // browser-link".
            string Opened() => string.Join(" ", System.Linq.Enumerable.Where(output.ToString().Split('\n'), l => l.StartsWith("OpenURL: ")))
                .Replace("OpenURL: ", "").Replace("\r", "");
            // stdout is restored in finally, so a failing assert still leaves later tests writing
            // to the real console.
            try
            {
                link.GetComponent<Button>().onClick.Invoke();
                // Right after the click, only the app link has been opened.
                Assert.Equal("steam://store/1", Opened());
                EngineHost.RunFrames(70);
                Assert.Equal("steam://store/1 https://store/1", Opened());
            }
            finally { System.Console.SetOut(stdout); }
        }
    }
}
