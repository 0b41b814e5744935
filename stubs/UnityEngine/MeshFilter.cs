// Stand-in for the Unity engine, written for this project: MeshFilter, the component that holds a GameObject's mesh.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        private Mesh _sharedMesh;

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set { _sharedMesh = value; }
        }
    }
}
