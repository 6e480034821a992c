/*
 * Loads one minigame at a time as an additive scene and unloads it again. BeginLoadMinigame looks
 * up the name among MinigameData assets, records the scene path, turns off input and waits for
 * sceneLoaded. It then finds the MinigameManager and either shows a widget for it and waits for
 * that widget's shown event, or focuses the camera on the character. Both paths end in
 * OnLoadComplete, which passes the context and raises the loaded event. Unloading is a coroutine
 * that hides widgets, waits for the scene to go, clears state, restores default input and raises
 * the end event.
 */
using System;
using System.Collections;
using System.Linq;
using MiteZa.Core.UI;
using MiteZa.GameModules;
using TrustYourDoctor.Core.InputSystem;
using TrustYourDoctor.Runtime.EventsBus;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace TrustYourDoctor.Core.Minigames
{
    public class MinigameModule : GameModule
    {
        public MinigameManager LoadedMinigame { get; private set; }
        
        public Widget ActiveWidget
        {
            get
            {
                // Null when no widget was requested or the UI module can no longer find it.
                if (activeWidget != null && uiModule.GetWidget<Widget>(activeWidget, out var widget))
                    return widget;

                return null;
            }
        }

        public string CurrentlyActiveMinigame { get; private set; }

        /// <summary>
        /// True from the moment the scene path is recorded until unloading finishes, so a second
        /// load made during loading or unloading is rejected.
        /// </summary>
        public bool IsMinigameActive => CurrentlyActiveMinigame != null;

        private const string ResourceFolder = "Minigames";

        private UIModule uiModule;
        private MinigameData[] minigames;

        private string activeWidget;

        public override void Start()
        {
            base.Start();

            uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();
            // Loaded once here, so Start must run before any BeginLoadMinigame call.
            minigames = Resources.LoadAll<MinigameData>(ResourceFolder);
        }

        public void BeginLoadMinigame(string minigame, string customWidget = "MinigameViewport",
            MinigameContext context = null)
        {
            if (IsMinigameActive)
            {
                Debug.LogError("Can not double load minigames. Ignoring " + minigame);
                return;
            }

            var minigameData = minigames.FirstOrDefault(m => m.MinigameName.Equals(minigame,
                StringComparison.OrdinalIgnoreCase));

            if (!minigameData)
            {
                Debug.LogError("Minigame " + minigame +
                               " not found. Make sure name is correct or and its data is placed in Resources/Minigames");
                return;
            }

            // Recorded before loading starts so the sceneLoaded handler can pick out this scene by
            // its path.
            CurrentlyActiveMinigame = minigameData.MinigameScene.ScenePath;

            GameModulesHandler.GlobalModules.GetModule<InputModule>().InputEnabled = false;

            UnityAction<Scene, LoadSceneMode> onLoad = null;

            Action<string> OnWidgetShown = null;
            // Ignores shown events for other widgets, then removes itself so the load completes
            // only once.
            OnWidgetShown = (w) =>
            {
                if (w == activeWidget && uiModule.GetWidget<Widget>(w, out _))
                {
                    uiModule.OnWidgetShown -= OnWidgetShown;

                    OnLoadComplete(context);
                }
            };

            onLoad = (scene, _) =>
            {
                // Other scenes loading at the same time are skipped; the handler unsubscribes once
                // its own scene arrives.
                if (scene.path != CurrentlyActiveMinigame) return;

                SceneManager.sceneLoaded -= onLoad;

                var manager = FindManagerInScene(in scene);
                LoadedMinigame = manager;

                // A null widget name means no widget, so the camera path is used. An empty or
                // whitespace name falls back to the default viewport widget.
                if (customWidget != null)
                {
                    if (string.IsNullOrWhiteSpace(customWidget))
                        customWidget = "MinigameViewport";

                    activeWidget = customWidget;
                    // The subscription is made before ShowWidget so that a shown event raised
                    // during that call is not missed.
                    uiModule.OnWidgetShown += OnWidgetShown;
                    uiModule.ShowWidget(customWidget, manager);
                }
                else
                {
                    activeWidget = null;
                    LoadWithoutWidget(context);
                }
            };

            SceneManager.sceneLoaded += onLoad;
            SceneManager.LoadSceneAsync(CurrentlyActiveMinigame, LoadSceneMode.Additive);
        }

        public void BeginUnloadMinigame()
        {
            // Does nothing when no minigame is active. The active state is only cleared at the end
            // of the unload coroutine.
            if (!IsMinigameActive) return;

            StartCoroutine(E_UnloadMinigame());
        }

        private void OnLoadComplete(MinigameContext context)
        {
            LoadedMinigame.OnDataSet(context);
            GameModulesHandler.GameModules.GetModule<EventGameModule>().MinigameEventBus.Invoke_OnMinigameLoaded(
                LoadedMinigame);
        }

        private void LoadWithoutWidget(MinigameContext context)
        {
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();
            // If the camera already faces the character, loading completes at once; otherwise it
            // completes in the focus callback.
            if (cameraModule.CurrentFocusType == FixedCamera.FocusPointsType.Character)
            {
                OnLoadComplete(context);
                return;
            }

            cameraModule.FocusCamera(FixedCamera.FocusPointsType.Character, () => { OnLoadComplete(context); });
        }

        private IEnumerator E_UnloadMinigame()
        {
            var inputModule = GameModulesHandler.GlobalModules.GetModule<InputModule>();
            var eventsModule = GameModulesHandler.GameModules.GetModule<EventGameModule>();
            var cameraModule = GameModulesHandler.GameModules.GetModule<CameraModule>();

            var uiModule = GameModulesHandler.GlobalModules.GetModule<UIModule>();

            inputModule.DeactivateInputProfile();

            // Raised while LoadedMinigame is still set, so listeners can still reach the manager.
            eventsModule.MinigameEventBus.Invoke_OnBeforeMinigameUnloaded(LoadedMinigame);

            if (activeWidget != null)
            {
                uiModule.HideWidget(activeWidget);
                activeWidget = null;
            }

            // The helper text widget is hidden on every unload, whether or not a minigame widget
            // was used.
            uiModule.HideWidget("HelperText");

            var unloadOp = SceneManager.UnloadSceneAsync(CurrentlyActiveMinigame,
                UnloadSceneOptions.UnloadAllEmbeddedSceneObjects);

            yield return new WaitUntil(() => unloadOp.isDone);

            // Cleared only after the scene is gone, so IsMinigameActive stays true for the whole
            // unload.
            LoadedMinigame = null;
            CurrentlyActiveMinigame = null;

            inputModule.SetInputProfileToDefault();

            // Raised last, after default input is back; this is the event that releases any
            // MinigameAwaiter.
            eventsModule.MinigameEventBus.Invoke_OnMinigameEnd();
        }

        private MinigameManager FindManagerInScene(in Scene scene)
        {
            // Only root objects are searched, so a manager on a child object is not found and null
            // is returned.
            var rootObjects = scene.GetRootGameObjects();

            foreach (var root in rootObjects)
            {
                if (root.TryGetComponent(out MinigameManager manager))
                {
                    return manager;
                }
            }

            Debug.LogError("minigame manager not found");
            return null;
        }
    }
}
