// Stand-in for the Unity engine's screen, cursor and legacy input (UnityEngine), written for this project's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    [Serializable]
    public struct RefreshRate : IEquatable<RefreshRate>
    {
        public uint numerator, denominator;
        public double value => denominator == 0 ? 0 : (double)numerator / denominator;
        public bool Equals(RefreshRate o) => value == o.value;
        public override bool Equals(object o) => o is RefreshRate r && Equals(r);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString("0.##");
    }

    [Serializable]
    public struct Resolution
    {
        [SerializeField] int m_Width, m_Height;
        [SerializeField] RefreshRate m_RefreshRate;
        public int width { get => m_Width; set => m_Width = value; }
        public int height { get => m_Height; set => m_Height = value; }
        public RefreshRate refreshRateRatio { get => m_RefreshRate; set => m_RefreshRate = value; }
        public override string ToString() => $"{m_Width} x {m_Height} @ {m_RefreshRate}Hz";
        internal static Resolution Of(int w, int h, uint hz = 60) => new Resolution { m_Width = w, m_Height = h, m_RefreshRate = new RefreshRate { numerator = hz, denominator = 1 } };
    }

    public static class Screen
    {
        /// <summary>
        /// Unity lists the display's own supported modes; this stub always lists these three at 60
        /// Hz and starts on the largest.
        /// </summary>
        static readonly Resolution[] modes = { Resolution.Of(1280, 720), Resolution.Of(1600, 900), Resolution.Of(1920, 1080) };
        static Resolution current = modes[modes.Length - 1];
        public static int width => current.width;
        public static int height => current.height;
        public static Resolution currentResolution => current;
        public static Resolution[] resolutions => (Resolution[])modes.Clone();
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, RefreshRate preferredRefreshRate)
        {
            // The new size shows at once in width, height and currentResolution, where Unity
            // switches at the frame's end and, when windowed, keeps the desktop's
            // currentResolution.
            current = new Resolution { width = width, height = height, refreshRateRatio = preferredRefreshRate.denominator == 0 ? current.refreshRateRatio : preferredRefreshRate };
            fullScreenMode = fullscreenMode;
        }
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode) => SetResolution(width, height, fullscreenMode, default);
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; Cursor.hotspot = hotspot; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> downFrame = new Dictionary<KeyCode, int>(), upFrame = new Dictionary<KeyCode, int>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        // a key pressed or released between frames is reported by the next frame, as the engine reads the devices at a frame's start
        public static void SetKey(KeyCode key, bool pressed)
        {
            var frame = EngineHost.InFrame ? EngineHost.Frame : EngineHost.Frame + 1;
            if (pressed && held.Add(key)) downFrame[key] = frame;
            else if (!pressed && held.Remove(key)) upFrame[key] = frame;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => downFrame.TryGetValue(key, out var f) && f == EngineHost.Frame;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => upFrame.TryGetValue(KeyCode.Mouse0 + button, out var f) && f == EngineHost.Frame;
        /// <summary>
        /// Any other name gives 0 here, and GetAxisRaw matches it; Unity reads its Input Manager
        /// axes, smoothing GetAxis, and throws ArgumentException for an undefined name.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? mouseScrollDelta.y : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        // a fresh engine holds no key and no pointer position from before
        internal static void ResetState()
        {
            held.Clear(); downFrame.Clear(); upFrame.Clear();
            mousePosition = default; mouseScrollDelta = default;
        }
    }
}
