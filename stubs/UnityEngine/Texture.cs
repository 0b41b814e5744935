// Stand-in for the Unity engine, written for this project: Texture, the base of Texture2D and MovieTexture, and TextureWrapMode.
namespace UnityEngine
{
    public class Texture : Object
    {
        private TextureWrapMode _wrapMode = TextureWrapMode.Repeat;

        public virtual int width
        {
            // Fixed at 0 in this stub, and MovieTexture does not override it. Unity gives the
            // texture's size in pixels.
            get { return 0; }
        }

        public virtual int height
        {
            get { return 0; }
        }

        public TextureWrapMode wrapMode
        {
            get { return _wrapMode; }
            set { _wrapMode = value; }
        }
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }
}
