// Stand-in for the Unity engine, written for this project: immediate-mode GUI (nothing is drawn; the host clicks buttons by caption) and ScaleMode.
namespace UnityEngine
{
    public class GUI
    {
        private static GUISkin defaultSkin;
        private static GUISkin currentSkin;

        // host interface of the stand-in: a GUI.Button or GUILayout.Button whose caption equals this returns
        // true, a GUILayout.Toggle with it flips, a GUILayout.SelectionGrid entry with it is selected.
        // The first control that matches takes the click (one click, one control); the core's frame loop
        // sets it back to null after OnGUI.
        public static string HostClickCaption { get; set; }

        // Null sets the default skin back, as in Unity.
        public static GUISkin skin
        {
            get
            {
                if (currentSkin == null)
                    currentSkin = DefaultSkin;
                return currentSkin;
            }
            set { currentSkin = value == null ? DefaultSkin : value; }
        }

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return TakeClick(text);
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
        }

        private static GUISkin DefaultSkin
        {
            get
            {
                if (defaultSkin == null)
                {
                    defaultSkin = ScriptableObject.CreateInstance<GUISkin>();
                    defaultSkin.name = "GameSkin";
                }
                return defaultSkin;
            }
        }

        // True when the host clicked the control with this caption; the click is used up.
        internal static bool TakeClick(string caption)
        {
            if (caption == null || HostClickCaption == null || caption != HostClickCaption)
                return false;
            HostClickCaption = null;
            return true;
        }
    }

    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleToFit = 2,
    }
}
