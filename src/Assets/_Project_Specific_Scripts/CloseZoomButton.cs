/*
 * Closes the current zoom view after the base button click handling has run.
 */
using UnityEngine;

public class CloseZoomButton : ScreenButton 
{
	public override void OnMouseClick (Sprite sprite, float x, float y)
	{
		base.OnMouseClick (sprite, x, y);
		
		GameMaster.CloseZoom();
	}
}
