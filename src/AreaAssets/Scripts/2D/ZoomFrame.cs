/*
 * A frame shown around a ZoomView. Show links the view to this frame, makes every sprite and
 * subobject visible and puts the background on ZoomLayer, while Move positions the frame by its
 * ZoomArea.
 */
using UnityEngine;

public class ZoomFrame : ScreenObject 
{
    public Sprite ZoomArea;
	public Sprite ZoomBackground;

	protected ZoomView currentZoom;
	protected bool updateZoom = false;

	public void Move(Vector3 pos)
	{
		float deltax = ZoomArea.myTransform.position.x - pos.x;
		// Shifts the frame by the offset that would bring ZoomArea's position to pos.x and to
		// pos.y plus one scaled ZoomArea height.
		float deltay = ZoomArea.myTransform.position.y - pos.y - ZoomArea.Height * myTrans.localScale.y;
		Vector3 newpos = transform.position - new Vector3(deltax, deltay, 0);
        transform.position = newpos;
	}

	public void Hide()
	{
		SetVisibility(false);
	}

	protected void SetVisibility(bool enabled)
	{
		foreach(Sprite sprite in AllSprites)
		{
			sprite.Hidden = !enabled;
		}
		foreach(ScreenObject obj in SubObjects)
		{
			obj.IsEnabled = enabled;
		}
	}

	public void Show(ZoomView zoom)
	{
		currentZoom = zoom;
		updateZoom = true;
		SetVisibility(true);
        zoom.Frame = this;
        // Parks the frame far to the left until a later Move places it.
        Move(new Vector3(-10000, 0, 0));
        ZoomBackground.gameObject.layer = LayerMask.NameToLayer("ZoomLayer");
	}

	protected override void Update()
	{
		base.Update();
	}

    protected override void Awake()
    {
        // Moves the frame up to its grandparent before the base setup runs.
        transform.parent = transform.parent.parent;
        base.Awake();
    }
}
