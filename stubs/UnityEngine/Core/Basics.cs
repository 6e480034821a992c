// Stand-in for the Unity engine's Time, Application, Debug, ScriptableObject and TextAsset (UnityEngine), written for this project's scripts.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 60f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = Step;
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; } = Step;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Simulated time, not wall-clock time as in Unity: after 120 frames it reads 2 s, however
        /// fast those frames ran.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;

        /// <summary>
        /// Each frame adds exactly 1/60 s, multiplied by timeScale for time, however long the frame
        /// really took; Unity uses the actual frame duration.
        /// </summary>
        internal static void Advance()
        {
            unscaledDeltaTime = Step;
            unscaledTime += Step;
            deltaTime = Step * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { time = unscaledTime = 0; deltaTime = unscaledDeltaTime = Step; timeScale = 1; }
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        static string dataDir;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static string version => "1.0";
        public static string productName => "TrustYourDoctor";
        public static string companyName => "MiteZa";
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string persistentDataPath
        {
            get
            {
                if (dataDir == null)
                {
                    var env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    dataDir = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", companyName, productName);
                    Directory.CreateDirectory(dataDir);
                }
                return dataDir;
            }
        }
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = CultureInfo.CurrentUICulture;
                while (!c.IsNeutralCulture && c.Parent != CultureInfo.InvariantCulture && c.Parent != c) c = c.Parent;
                // A culture whose English name does not start with a member's name gives English
                // here; Unity reports Unknown for a language it does not recognize.
                return Enum.TryParse(c.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.English;
            }
        }
        /// <summary>
        /// Only logs the URL and opens nothing, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() => EngineHost.quitRequested = true;
        internal static void ResetState() => dataDir = null;
    }

    public static class Debug
    {
        static string Ctx(Object context) => context is null ? "" : " (" + context.name + ")";
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Console.WriteLine(message + Ctx(context));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => Console.Error.WriteLine("Error: " + message + Ctx(context));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
        public static void LogException(Exception exception, Object context) => Console.Error.WriteLine("Exception" + Ctx(context) + ": " + exception);
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Lifecycle.AwakeAsset(so);
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text => content;
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(content);
        public override string ToString() => content;
    }
}
