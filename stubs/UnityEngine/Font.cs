// Stand-in for the Unity engine, written for this project: Font (a name and the material its text is drawn with).
namespace UnityEngine
{
    public sealed class Font : Object
    {
        private Material _material;

        public Material material
        {
            get { return _material; }
            set { _material = value; }
        }
    }
}
