// Stand-in for the Unity engine, written for this project: Material (holds its shader, texture and colour).
namespace UnityEngine
{
    public class Material : Object
    {
        private Shader _shader;
        private Texture _mainTexture;
        private Color _color = new Color(1f, 1f, 1f, 1f);

        public Material(Shader shader)
        {
            _shader = shader;
            name = "";
        }

        // The copy Renderer.material makes (Unity's Material(Material)); named as Unity names instances.
        internal Material(Material source)
        {
            _shader = source._shader;
            _mainTexture = source._mainTexture;
            _color = source._color;
            name = source.name + " (Instance)";
        }

        public Texture mainTexture
        {
            get { return _mainTexture; }
            set { _mainTexture = value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
