// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI, GUILayout), written for this project's scripts: controls draw nothing; they take the clicks and typed text given by code.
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

        // The player's mouse and keyboard, driven by code: a click at a point (GUI coordinates, from the top left) or on the
        // button with a label, and typed text ('\b' the backspace key), which goes to the text field last clicked. The OnGUI
        // pass of the frame that reports them (the next one when given between frames) takes them; a control drawn
        // elsewhere, or none, loses them.
        static Vector2? clickPoint;
        static string clickLabel, typed;
        static int clickFrame = -1, typedFrame = -1;
        static Rect? keyboardField;
        static int ReportFrame => EngineHost.InFrame ? EngineHost.Frame : EngineHost.Frame + 1;
        public static void Click(Vector2 point) { clickPoint = point; clickLabel = null; clickFrame = ReportFrame; }
        public static void Click(string label) { clickPoint = null; clickLabel = label; clickFrame = ReportFrame; }
        public static void Type(string text) { typed = text; typedFrame = ReportFrame; }
        internal static void ResetState() { clickPoint = null; clickLabel = typed = null; clickFrame = typedFrame = -1; keyboardField = null; }

        static bool Clicked(Rect position, string label)
        {
            if (clickFrame != EngineHost.Frame || !(clickPoint is Vector2 p ? position.Contains(p) : label != null && label == clickLabel)) return false;
            clickFrame = -1;
            return true;
        }

        public static string TextArea(Rect position, string text)
        {
            if (Clicked(position, null)) keyboardField = position;
            if (!keyboardField.Equals(position) || typedFrame != EngineHost.Frame) return text;
            typedFrame = -1;
            foreach (var c in typed) text = c != '\b' ? text + c : string.IsNullOrEmpty(text) ? text : text.Substring(0, text.Length - 1);
            return text;
        }

        public static bool Button(Rect position, string text) => Clicked(position, text);
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void Label(string text, GUIStyle style) { }
    }
}
