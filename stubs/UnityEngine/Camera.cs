// Stand-in for the Unity engine, written for this project: Camera (orthographic screen/world conversion) and CameraClearFlags.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        Depth = 3
    }

    public sealed class Camera : Behaviour
    {
        private float m_OrthographicSize = 5f;
        private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;

        // Half the visible height in world units.
        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public CameraClearFlags clearFlags
        {
            get { return m_ClearFlags; }
            set { m_ClearFlags = value; }
        }

        // Screen pixels (origin bottom left) to world, from the camera position, orthographicSize and the screen's aspect.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float halfH = m_OrthographicSize;
            float halfW = halfH * Screen.width / Screen.height;
            return new Vector3(
                c.x + (position.x / Screen.width * 2f - 1f) * halfW,
                c.y + (position.y / Screen.height * 2f - 1f) * halfH,
                c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float halfH = m_OrthographicSize;
            float halfW = halfH * Screen.width / Screen.height;
            return new Vector3(
                ((position.x - c.x) / halfW + 1f) * 0.5f * Screen.width,
                ((position.y - c.y) / halfH + 1f) * 0.5f * Screen.height,
                position.z - c.z);
        }
    }
}
