using System;
using UnityEngine;

public class ZoomView : ScreenObject
{
	public bool DontShowFrame;
	public ZoomFrame Frame;
	protected bool isOpening;
	protected float timer;

	public void Open()
	{
		//only prevent fading for this, no matter since we need the sprite ctrls to fade out the map around
		GameCommands.EnableObject.DisableFade = true;
		GameCommands.SpriteControll.DisableFade = true;
		IsEnabled = true;
		GameCommands.EnableObject.DisableFade = false;
		GameCommands.SpriteControll.DisableFade = false;

		isOpening = true;
		timer = TimeToFade;
		myTrans.localScale = new Vector3(timer, timer, timer);

		//tell gamemaster a zoom was opened
		GameMaster.ZoomOpened(this);

		//fire the popup event
		if (CustomScript != null)
			CustomScript.FireEvent("OnZoomOpen");

		SoundManager.PlaySound(GameMaster.Instance.WindowOpenSound);
	}

	public void Close()
	{
		if (CustomScript != null)
			CustomScript.FireEvent("OnZoomClose");

		IsEnabled = false;

		SoundManager.PlaySound(GameMaster.Instance.WindowCloseSound);
	}

	public static ZoomView FindByName(String name)
	{
		ScreenMaster master = ScreenMaster.GetCurrentMainScreen();
		foreach (Transform child in master.transform) 
		{
			ZoomView zoom = child.GetComponent<ZoomView>();
			if (zoom != null && zoom.name == name)
				return zoom;
		}
		return null;
	}

	public override void OnScreenReset ()
	{
		base.OnScreenReset ();
		IsEnabled = false;
	}

	protected override void Awake ()
	{
		base.Awake ();
		
		int zoomLayer = LayerMask.NameToLayer("ZoomLayer");
		Utils.SetLayerRecursively(gameObject, zoomLayer, LayerMask.NameToLayer("HUD"));
	}

	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
	}

	// Update is called once per frame
	protected override void Update ()
	{
		//take care of the opening scale
		if (isOpening)
		{
			timer += Time.deltaTime * 3f;
			if (timer > 1f)
			{
				timer = 1f;
				isOpening = false;
			}
			
			myTrans.localScale = new Vector3(timer, timer, timer);

			//scale the frame to the new size
			if (Frame != null)
			{
				//scale the size
				Frame.myTrans.localScale = new Vector3(timer, timer, timer);
				
				//move it if the area has changed size
				Rect area = GetArea(false, false, false);
				Vector2 pos = new Vector2(area.xMin, area.yMin);

				Frame.Move(pos);
			}
		}

		base.Update ();
	}

	public bool IsZooming
	{
		get
		{
			return isOpening;
		}
	}
}
