// Stand-in for the Unity engine, written for this project: GUIStyle, GUIStyleState, GUISkin and GUIContent (state only).
namespace UnityEngine
{
    public sealed class GUIStyle
    {
        private readonly GUIStyleState _normal = new GUIStyleState();
        private TextAnchor _alignment = TextAnchor.UpperLeft;

        public GUIStyleState normal
        {
            get { return _normal; }
        }

        public int fontSize { get; set; }

        public TextAnchor alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }

        public Font font { get; set; }

        public bool wordWrap { get; set; }
    }

    public sealed class GUIStyleState
    {
        private Color _textColor = new Color(0f, 0f, 0f, 1f);

        public Color textColor
        {
            get { return _textColor; }
            set { _textColor = value; }
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        private GUIStyle _box = new GUIStyle();
        private GUIStyle _label = new GUIStyle();

        public GUIStyle box
        {
            get { return _box; }
            set { _box = value ?? new GUIStyle(); }
        }

        public GUIStyle label
        {
            get { return _label; }
            set { _label = value ?? new GUIStyle(); }
        }
    }

    public class GUIContent
    {
        private readonly string _text;

        /// <summary>
        /// The text is only stored. Unlike Unity's GUIContent, this stub has no text, image or
        /// tooltip property to read it back.
        /// </summary>
        public GUIContent(string text)
        {
            _text = text;
        }
    }
}
