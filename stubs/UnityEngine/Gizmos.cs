// Stand-in for the Unity engine, written for this project: Gizmos (editor drawing; nothing is drawn).
namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
