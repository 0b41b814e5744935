// Stand-in for the Unity engine, written for this project: Mesh, the vertex data of a MeshFilter.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private Color[] _colors = new Color[0];
        private int[] _triangles = new int[0];
        private Bounds _bounds;

        public Mesh()
        {
            name = "";
        }

        // Assigning vertices recalculates the bounds, as Unity does.
        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set
            {
                _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        /// <summary>
        /// Arrays of any length are kept here. Unity rejects uv and colors arrays whose length
        /// differs from the vertex count.
        /// </summary>
        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])_colors.Clone(); }
            set { _colors = value == null ? new Color[0] : (Color[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            // Indices are not checked here, while Unity refuses triangles that point past the
            // vertex array.
            set { _triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        // Local-space bounds of the vertices.
        public Bounds bounds
        {
            get { return _bounds; }
        }

        // The stand-in holds one submesh.
        public void SetTriangles(int[] triangles, int submesh)
        {
            this.triangles = triangles;
        }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _uv = new Vector2[0];
            _colors = new Color[0];
            _triangles = new int[0];
            _bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                _bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = _vertices[0];
            Vector3 max = _vertices[0];
            for (int i = 1; i < _vertices.Length; i++)
            {
                Vector3 v = _vertices[i];
                if (v.x < min.x) min.x = v.x;
                if (v.y < min.y) min.y = v.y;
                if (v.z < min.z) min.z = v.z;
                if (v.x > max.x) max.x = v.x;
                if (v.y > max.y) max.y = v.y;
                if (v.z > max.z) max.z = v.z;
            }
            _bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Nothing lights the stand-in's meshes, so there are no normals to keep.
        public void RecalculateNormals()
        {
        }
    }
}
