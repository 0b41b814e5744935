/*
 * Shows one HOIcon in a HUD slot, with a counter text. Setting Icon parents the icon at the
 * ClickSlot sprite's centre, shown as a contour only; setting null clears the slot. A pickable
 * slot hands clicks to HUD.SelectItem, and after Pick the icon follows the mouse until ReturnItem
 * snaps it back.
 */
using UnityEngine;

public class HOItemSlot : ScreenObject
{
	protected HOIcon	_icon;
	public HOHud	HUD;	// Automatically assigned in Hud		
	protected int		_count;			// Of same item for assembly	

	protected bool		_pickable;		// From ui click to held item
	protected bool		Picked;
	protected bool		isMouseOver;

	protected ScreenText TextCounter;
	protected Sprite	  SpriteSlot;

	public HOIcon Icon
	{
		get
		{
			return _icon;
		}
		set
		{
			if ( value == null )
				ClearSlot();
			else
				SetIcon( value );
		}
	}
	public bool Pickable
	{
		get
		{
			return _pickable;
		}
		set
		{
			_pickable = value;
			if ( Icon != null )
				Icon.OnlyContour = !value;
			UpdateText();
		}
	}

	public override void OnMouseClick( Sprite sprite, float x, float y)
	{	// HUD handles this
		if ( Pickable )
			HUD.SelectItem( this );
	}
	public void Pick()
	{
		Picked = true;
		MouseCursor.Instance.SetScale(0.5f);

	}
	public override void OnMouseEnter( Sprite sprite, float x, float y)
	{
		isMouseOver = true;
		UpdateText();
	}
	public override void OnMouseExit( float x, float y)
	{
		isMouseOver = false;
		UpdateText();
	}

	public void ReturnItem()
	{
		MouseCursor.Instance.SetScale(1.0f);
		Picked = false;
		Icon.myTrans.position = SpriteSlot.Center;
	}
	/// <summary>
	/// Each new icon starts unpickable; _pickable is set directly, so no text update runs here.
	/// </summary>
	protected void SetIcon( HOIcon icon )
	{
		_icon = icon;
		Icon.IsEnabled = true;
		Icon.transform.parent = transform;
		Icon.myTrans.position = SpriteSlot.Center;
		Icon.OnlyContour = true;		// No animation
		_pickable = false;
	}
	protected void ClearSlot()
	{
		_pickable = false;
		if ( _icon != null )
		{
			_icon.IsEnabled = false; 
			_icon.transform.parent = _icon.OriginalParent;
		}
		_icon = null;
	}
	public int Count
	{
		get { return _count; }
		set
		{
			_count = value;
			UpdateText();
		}
	}
	protected void UpdateText()
	{
		switch( _count )
		{
			// A count of 0 also clears the slot. A count of 1 shows no number, while 3, for
			// example, shows "3x ".
			case 0: TextCounter.Text = string.Empty; 	ClearSlot(); break;
			case 1: TextCounter.Text = string.Empty; 	break;
			default: TextCounter.Text = _count.ToString() + "x "; 
					break;
		}
		
		// Hovering a pickable slot appends the localized name looked up as "HOITEM_" plus the
		// icon's object name.
		if ( Pickable && isMouseOver )
		{
			string id = "HOITEM_" + Icon.name;
			TextCounter.Text +=  TextBase.GetText(id);
		}
		
	}
	protected override void Awake()
	{
		base.Awake();
		TextCounter = GetComponentInChildren<ScreenText>();
		TextCounter.LocalizedTextID = string.Empty;
		TextCounter.Text = string.Empty;
		SpriteSlot = GetSprite( "ClickSlot", false );
	}
	protected override void Update()
	{
		base.Update();
		if ( Picked )
		{
			float x = InputManager.Instance.MouseX;
			float y = InputManager.Instance.MouseY;
			SceneCamera.Instance.FromScreenSpace( ref x, ref y );
			Icon.myTrans.position = new Vector3( x, y, -5.0f );
		}
	}
	void LateUpdate() 
	{
		if (Picked)
			MouseCursor.Instance.CurrentType = MouseCursor.MouseCursorType.HandPicked;

	}
}
