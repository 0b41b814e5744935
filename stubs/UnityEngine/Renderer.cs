// Stand-in for the Unity engine, written for this project: Renderer and MeshRenderer (state only, nothing is drawn; bounds are computed).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material _sharedMaterial;
        // True once this renderer owns its material (Unity's renderer.material makes an instance on first use).
        private bool _ownsMaterial;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return _sharedMaterial; }
            set
            {
                _sharedMaterial = value;
                _ownsMaterial = false;
            }
        }

        // As in Unity: reading it copies the shared material once, so changes stay on this renderer.
        public Material material
        {
            get
            {
                if (!_ownsMaterial && _sharedMaterial != null)
                {
                    _sharedMaterial = new Material(_sharedMaterial);
                    _ownsMaterial = true;
                }
                return _sharedMaterial;
            }
            set
            {
                _sharedMaterial = value;
                _ownsMaterial = true;
            }
        }

        public bool castShadows { get; set; }

        public bool receiveShadows { get; set; }

        public bool useLightProbes { get; set; }

        // World-space box: the TextMesh's text box, else the MeshFilter's mesh bounds, put through the transform.
        // With neither, an empty box at the transform's position.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                TextMesh text = GetComponent<TextMesh>();
                if (text != null)
                {
                    Vector3 tmin, tmax;
                    text.GetLocalBox(out tmin, out tmax);
                    return WorldBox(t, tmin, tmax);
                }
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter != null && filter.sharedMesh != null)
                {
                    Bounds local = filter.sharedMesh.bounds;
                    return WorldBox(t, local.min, local.max);
                }
                return new Bounds(t.position, Vector3.zero);
            }
        }

        // Axis-aligned box around the eight corners of a local box, taken to world space.
        private static Bounds WorldBox(Transform t, Vector3 min, Vector3 max)
        {
            Vector3 wmin = Vector3.zero, wmax = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x,
                                             (i & 2) == 0 ? min.y : max.y,
                                             (i & 4) == 0 ? min.z : max.z);
                Vector3 w = t.TransformPoint(corner);
                if (i == 0)
                {
                    wmin = w;
                    wmax = w;
                    continue;
                }
                if (w.x < wmin.x) wmin.x = w.x;
                if (w.y < wmin.y) wmin.y = w.y;
                if (w.z < wmin.z) wmin.z = w.z;
                if (w.x > wmax.x) wmax.x = w.x;
                if (w.y > wmax.y) wmax.y = w.y;
                if (w.z > wmax.z) wmax.z = w.z;
            }
            return new Bounds((wmin + wmax) * 0.5f, wmax - wmin);
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
