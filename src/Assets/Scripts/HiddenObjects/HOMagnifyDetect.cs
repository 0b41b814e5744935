/*
 * Forwards every click on the detector to its HOMagnifier.
 */
using UnityEngine;


public class HOMagnifyDetect : ScreenObject {
	public HOMagnifier Magnifier;
	public override void OnMouseClick( Sprite sprite, float x, float y)
	{
		Magnifier.OnMouseClick( sprite, x, y);
	}
}
