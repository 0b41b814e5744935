// Stand-in for the Unity engine, written for this project: GUILayout and GUILayoutOption (nothing is laid out or drawn; controls answer the host's click as GUI does).
namespace UnityEngine
{
    public class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void BeginArea(Rect screenRect, GUIStyle style)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        // The scroll position comes back unchanged.
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.TakeClick(text);
        }

        // Flips when the host clicks its caption.
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            return GUI.TakeClick(text) ? !value : value;
        }

        // The entry whose caption the host clicks becomes the selection.
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            if (texts == null || GUI.HostClickCaption == null)
                return selected;
            for (int i = 0; i < texts.Length; i++)
            {
                if (GUI.TakeClick(texts[i]))
                    return i;
            }
            return selected;
        }

        public static GUILayoutOption ExpandHeight(bool expand)
        {
            return new GUILayoutOption();
        }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }
}
