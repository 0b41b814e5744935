// Stand-in for the Unity engine, written for this project: TextMesh (text state and the size of its text box) and TextAnchor.
using System.Text.RegularExpressions;

namespace UnityEngine
{
    // As in Unity, adding a TextMesh adds the MeshRenderer it needs.
    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        // Unity's fontSize 0 means the font's own size; the stand-in's fonts have none, so this one stands for it.
        private const int DefaultFontSize = 16;

        private static readonly Regex RichTextTag = new Regex("</?(b|i|color|size|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        private string _text = "";
        private Font _font;
        private int _fontSize;
        private float _characterSize = 1f;
        private TextAnchor _anchor = TextAnchor.UpperLeft;
        private Color _color = new Color(1f, 1f, 1f, 1f);

        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public Font font
        {
            get { return _font; }
            set { _font = value; }
        }

        public int fontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        public float characterSize
        {
            get { return _characterSize; }
            set { _characterSize = value; }
        }

        public TextAnchor anchor
        {
            get { return _anchor; }
            set { _anchor = value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        // The text box in local space, for Renderer.bounds. Rule of the stand-in (rich-text tags don't count):
        // line height = fontSize x characterSize x 0.1, character width = half of that,
        // width = longest line's characters x character width, height = lines x line height,
        // placed around the origin as the anchor says.
        internal void GetLocalBox(out Vector3 min, out Vector3 max)
        {
            int size = _fontSize > 0 ? _fontSize : DefaultFontSize;
            float lineHeight = size * _characterSize * 0.1f;
            string plain = RichTextTag.Replace(_text, "");
            int lines = 0, longest = 0;
            if (plain.Length > 0)
            {
                string[] parts = plain.Split('\n');
                lines = parts.Length;
                foreach (string line in parts)
                {
                    int length = line.TrimEnd('\r').Length;
                    if (length > longest)
                        longest = length;
                }
            }
            float width = longest * lineHeight * 0.5f;
            float height = lines * lineHeight;

            float left;
            switch (_anchor)
            {
                case TextAnchor.UpperCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.LowerCenter:
                    left = -width * 0.5f;
                    break;
                case TextAnchor.UpperRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.LowerRight:
                    left = -width;
                    break;
                default:
                    left = 0f;
                    break;
            }
            float bottom;
            switch (_anchor)
            {
                case TextAnchor.UpperLeft:
                case TextAnchor.UpperCenter:
                case TextAnchor.UpperRight:
                    bottom = -height;
                    break;
                case TextAnchor.MiddleLeft:
                case TextAnchor.MiddleCenter:
                case TextAnchor.MiddleRight:
                    bottom = -height * 0.5f;
                    break;
                default:
                    bottom = 0f;
                    break;
            }
            min = new Vector3(left, bottom, 0f);
            max = new Vector3(left + width, bottom + height, 0f);
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }
}
