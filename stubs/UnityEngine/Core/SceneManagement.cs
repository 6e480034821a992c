// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement), written for this project's scripts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    [Flags] public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int handleValue;
        internal Scene(int handle) { handleValue = handle; }
        internal SceneManager.SceneInfo Info => SceneManager.Info(handleValue);
        public int handle => handleValue;
        public string name => Info?.name;
        public string path => Info?.path;
        public int buildIndex => Info?.buildIndex ?? -1;
        public bool IsValid() => Info != null;
        public GameObject[] GetRootGameObjects()
        {
            int h = handleValue;
            return EngineHost.gameObjects.Where(g => !g.destroyed && g.transform.parent == null && g.sceneHandle == h).ToArray();
        }
        public bool Equals(Scene other) => handleValue == other.handleValue;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handleValue;
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo { public int handle, buildIndex; public string name, path; public bool loaded; }

        static readonly List<SceneInfo> scenes = new List<SceneInfo>();
        static int nextHandle = 1;
        internal static int ActiveHandle;
        internal static int DontDestroyHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static SceneInfo Info(int handle) => scenes.FirstOrDefault(s => s.handle == handle && s.loaded);

        internal static void Init()
        {
            scenes.Clear();
            var dd = new SceneInfo { handle = nextHandle++, buildIndex = -1, name = "DontDestroyOnLoad", path = "", loaded = true };
            scenes.Add(dd);
            DontDestroyHandle = dd.handle;
            ActiveHandle = Create(0).handle;
        }

        /// <summary>
        /// Build indices come from names of the form Scene&lt;N&gt; here, not from the build
        /// settings as in Unity, so "Scene3" gives 3 and any other name gives -1.
        /// </summary>
        static int BuildIndexOf(string nameOrPath)
        {
            var n = Path.GetFileNameWithoutExtension(nameOrPath);
            return n.StartsWith("Scene") && int.TryParse(n.Substring(5), out var i) ? i : -1;
        }

        static SceneInfo Create(int buildIndex, string nameOrPath = null)
        {
            var info = new SceneInfo
            {
                handle = nextHandle++, buildIndex = buildIndex, loaded = true,
                name = nameOrPath == null ? "Scene" + buildIndex : Path.GetFileNameWithoutExtension(nameOrPath),
                path = nameOrPath == null ? "Assets/Scenes/Scene" + buildIndex + ".unity" : nameOrPath
            };
            scenes.Add(info);
            return info;
        }
        public static Scene GetActiveScene() => new Scene(ActiveHandle);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid()) return false;
            ActiveHandle = scene.handle;
            return true;
        }
        public static Scene GetSceneByName(string name) => new Scene(scenes.FirstOrDefault(s => s.loaded && s.handle != DontDestroyHandle && s.name == name)?.handle ?? 0);
        public static Scene GetSceneByPath(string path) => new Scene(scenes.FirstOrDefault(s => s.loaded && s.handle != DontDestroyHandle && s.path == path)?.handle ?? 0);

        internal static void AnnounceBootScene() => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);

        static void DoLoad(int buildIndex, string nameOrPath, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.Where(s => s.loaded && s.handle != DontDestroyHandle).ToList()) Unload(s);
            // Any index or name creates a new loaded scene here, whereas Unity logs an error and
            // loads nothing for a scene that is not in the build settings.
            var info = Create(buildIndex, nameOrPath);
            var scene = new Scene(info.handle);
            if (mode == LoadSceneMode.Single) ActiveHandle = info.handle;
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unload(SceneInfo s)
        {
            foreach (var root in new Scene(s.handle).GetRootGameObjects()) Lifecycle.DestroyNow(root);
            s.loaded = false;
            if (ActiveHandle == s.handle)
                ActiveHandle = scenes.FirstOrDefault(x => x.loaded && x.handle != DontDestroyHandle)?.handle ?? 0;
        }

        static AsyncOperation Schedule(Action work, int frames)
        {
            var op = new AsyncOperation { onDone = work, framesLeft = frames };
            EngineHost.operations.Add(op);
            return op;
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Schedule(() => DoLoad(sceneBuildIndex, null, mode), 0);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Schedule(() => DoLoad(BuildIndexOf(sceneName), sceneName, mode), 0);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Schedule(() => DoLoad(sceneBuildIndex, null, mode), 2);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Schedule(() => DoLoad(BuildIndexOf(sceneName), sceneName, mode), 2);
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
        {
            var info = scene.Info;
            if (info == null) return null;
            // Unity refuses to unload the last loaded scene; this stub unloads it as well and then
            // leaves no active scene (handle 0).
            return Schedule(() => { if (info.loaded) Unload(info); }, 1);
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options)
        {
            var s = GetSceneByPath(sceneName);
            if (!s.IsValid()) s = GetSceneByName(Path.GetFileNameWithoutExtension(sceneName));
            return UnloadSceneAsync(s, options);
        }
    }
}
