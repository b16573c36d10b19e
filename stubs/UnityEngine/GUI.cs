// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, Event): nothing is drawn and no control is clicked.
namespace UnityEngine
{
    public enum TextAnchor { UpperRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text = "") { this.text = text; }
    }

    public class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    /// <summary>The current GUI event; Use marks it consumed.</summary>
    public class Event
    {
        /// <summary>
        /// A single event whose used flag never resets, unlike Unity, where current is the event
        /// being handled and is null outside OnGUI.
        /// </summary>
        public static Event current { get; } = new Event();
        public bool used { get; private set; }
        public void Use() { used = true; }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return false; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return false; }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return value; }
    }
}
