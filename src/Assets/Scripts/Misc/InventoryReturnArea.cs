/*
 * Makes a sprite clickable only while GameMaster reports a held item ID, and a click there returns
 * that item by calling ClearHeldItem(true).
 */
using UnityEngine;

public class InventoryReturnArea : ScreenObject 
{
	
	private Sprite area;
	
	protected override void Start ()
	{
		base.Start ();
		
		area = GetComponent<Sprite>();
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		area.IsClickable = !string.IsNullOrEmpty(GameMaster.HeldItemID);
		
	}
	
	public override void OnMouseClick(Sprite sprite, float x, float y)
	{
		GameMaster.Instance.ClearHeldItem(true);
	}
}
