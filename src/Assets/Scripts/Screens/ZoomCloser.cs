/*
 * Clicking this object asks GameMaster to close the open zoom.
 */
using UnityEngine;

public class ZoomCloser : ScreenObject
{
	public override void OnMouseClick (Sprite sprite, float x, float y)
	{
		GameMaster.CloseZoom();
	}
}
