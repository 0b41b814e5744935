/*
 * A component that passes a new pivot position for its own transform to Utils.SetPivot.
 */
using UnityEngine;

public class EditablePivot : MonoBehaviour 
{
	public void UpdatePivot(Vector3 newPivotPos)
	{
		Utils.SetPivot(transform, newPivotPos);
	}
}
