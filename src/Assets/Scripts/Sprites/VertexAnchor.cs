using UnityEngine;

/// <summary>
/// Handle of one vertex of a mesh-animated sprite (see Sprite.CreateMeshAnimation).
/// The anchor is a child of the sprite, so its local position is the vertex position
/// in sprite space; moving the anchor (by an animation) moves the vertex, because
/// Sprite.LateUpdate copies LocalPosition and UV into the mesh every frame.
/// </summary>
public class VertexAnchor : MonoBehaviour
{
	public Vector2 UV;

	public Vector3 LocalPosition
	{
		get
		{
			return transform.localPosition;
		}
		set
		{
			transform.localPosition = value;
		}
	}
}
