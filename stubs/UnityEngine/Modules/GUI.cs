// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI, GUILayout), written for this project's scripts: controls draw nothing and report no clicks.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyle() { }
        public string name { get; set; }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
    }

    public static class GUI
    {
        static GUISkin skinValue;
        public static GUISkin skin { get => skinValue ??= ScriptableObject.CreateInstance<GUISkin>(); set => skinValue = value; }
        public static Color color { get; set; } = Color.white;
        public static string TextArea(Rect position, string text) => text;
        public static bool Button(Rect position, string text) => false;
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void Label(string text, GUIStyle style) { }
    }
}
