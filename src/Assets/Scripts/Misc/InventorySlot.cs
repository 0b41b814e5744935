/*
 * Shows one inventory item in a slot: its icon, an optional mini icon, and a name that appears on
 * hover. Items come through ISlotItem; assigning CurrentItem either empties and disables the slot
 * or loads the item's texture, name and cursor. Hover enlarges the icon and shows the name; a
 * click passes the item and slot to GameMaster.SelectInventoryItem.
 */
using UnityEngine;

public class InventorySlot : ScreenObject 
{
	public interface ISlotItem
	{
		string ItemID
		{
			get;
		}
		
		string ScreenNameID
		{
			get;
		}
		
		PackedTexture ItemTexture
		{
			get;
		}
		
		string ItemText
		{
			get;
		}
		
		MouseCursor.MouseCursorType CursorType
		{
			get;
		}
		
		/// <summary>
		/// 0 hides the mini icon, 1 shows ExamineIcon, any other value shows CombinableIcon.
		/// </summary>
		int MiniIconIndex
		{
			get;
		}
	}
	
	protected ISlotItem _item;
	
	private Sprite slot;
	private Sprite iconSlot;
	
	public PackedTexture MissingIcon;
	
	protected Vector3 _pos;
	
	/// <summary>
	/// Centre of the item sprite, cached once in Awake.
	/// </summary>
	public Vector3 Position
	{
		get
		{
			return _pos;
		}
	}
	
	public ISlotItem CurrentItem
	{
		get
		{
			return _item;
		}
		set
		{
			// Reference equality; reassigning the same item does no work and keeps the hover
			// scale.
			if (_item == value)
			{
				return;
			}
			
			_item = value;
			// Resets any hover enlargement before the new item is shown.
			slot.transform.localScale = new Vector3(1f, 1f, 1f);
			
			if (_item == null)
			{
				EmptySlot();
			}
			else
			{
				SetNewItem();
			}
		}
	}
	
	protected void EmptySlot()
	{
		slot.IsClickable = false;
		slot.spriteTexture = null;
		
		Text.LocalizedTextID = string.Empty;
		Text.Text = string.Empty;
		
		IsEnabled = false;
	}
	
	protected void SetNewItem()
	{
		if (!IsEnabled)
		{
			IsEnabled = true;
		}
		
		slot.IsClickable = true;
		
		PackedTexture texture = _item.ItemTexture;
		
		// Items without a texture fall back to MissingIcon.
		if (texture == null)
		{
			texture = MissingIcon;
		}
		
		slot.spriteTexture = texture;
		slot.IsClickable = true;
		
		slot.UpdateTexture();
		
		// NameID is what hover later shows through Text.
		NameID = CurrentItem.ScreenNameID;
		CursorType = CurrentItem.CursorType;
		
		if (_item.MiniIconIndex == 0)
		{
			iconSlot.Hidden = true;
		}
		else
		{
			iconSlot.Hidden = false;
			iconSlot.spriteTexture = _item.MiniIconIndex == 1 ? ExamineIcon : CombinableIcon;
			iconSlot.UpdateTexture();
		}
	}
	
	public override void OnMouseEnter (Sprite sprite, float x, float y)
	{
		base.OnMouseEnter (sprite, x, y);
		slot.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
		Text.LocalizedTextID = NameID;
	}
	
	public override void OnMouseExit (float x, float y)
	{
		base.OnMouseExit (x, y);
		slot.transform.localScale = new Vector3(1f, 1f, 1f);
		Text.LocalizedTextID = string.Empty;
		Text.Text = string.Empty;
	}
	
	protected ScreenText Text;
	
	public PackedTexture ExamineIcon;
	public PackedTexture CombinableIcon;
	
	protected override void Awake ()
	{
		base.Awake();
		slot = GetSprite("ItemSprite", false);
		_pos = slot.Center;
		
		Text = GetComponentInChildren<ScreenText>();
		Text.Text = string.Empty;
		Text.LocalizedTextID = string.Empty;
		
		// The mini icon is sized to the item sprite and placed at its position, with z lowered by
		// the inherited TimeToFade value.
		iconSlot = GetSprite("SlotIcon");
		
		iconSlot.Width = slot.Width;
		iconSlot.Height = slot.Height;
		iconSlot.ResetVertices();
		iconSlot.RecenterPivot();
		
		var pos = slot.transform.position;
		pos.z -= TimeToFade;
		iconSlot.transform.position = pos;
	}
	
	protected override void Start ()
	{
		base.Start();
	}
	
	public override void OnMouseClick(Sprite sprite, float x, float y)
	{
		GameMaster.Instance.SelectInventoryItem(CurrentItem, this);
	}
}
