using UnityEngine;

/// <summary>
/// Camera path of a cut-scene: an (animated) object that the scene camera follows
/// while attached to it (script commands "SceneCamera name" and "ResetSceneCamera").
/// The camera looks at the object's position, and the object's vertical scale is
/// the zoom: 1 shows the whole screen height, 0.5 half of it.
/// </summary>
public class CameraAni : MonoBehaviour
{
    public Vector3 Position
    {
        get { return transform.position; }
    }

    public float Scale
    {
        get { return transform.localScale.y; }
    }
}
