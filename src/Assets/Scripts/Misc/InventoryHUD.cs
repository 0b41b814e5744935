/*
 * Shows a scrolling window of inventory slots over GameMaster's inventory list, starting at
 * inventoryIndex. Type picks the header and either fills slots (Adventure, Clue) or disables them
 * all (Puzzle). UpdateInventory only sets a flag, so the refill happens in the next Update through
 * PerformUpdateInventory, which clamps the window, fills slots, reapplies hidden items and enables
 * the arrows. HiddenItems keeps item IDs whose slots stay disabled across refills.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryHUD : MonoBehaviour 
{
	public enum HudType
	{
		Adventure,
		Clue,
		Puzzle
	}
	
	public InventorySlot[] Slots;
	
	public PackedTexture MissingIcon;
	public PackedTexture ExamineIcon;
	public PackedTexture ItemSceneIcon;
	
	public ScreenButton LeftMove;
	public ScreenButton RightMove;
	
	public ScreenText Header;
	public ScreenText HelpText;
	
	protected HudType _type;
	
	/// <summary>
	/// The same ID can be listed more than once; each HideItem adds an entry.
	/// </summary>
	public List<string> HiddenItems = new List<string>();
	
	public HudType Type
	{
		get
		{
			return _type;
		}
		set
		{
			_type = value;
			
			switch (_type)
			{
				case HudType.Adventure:
					Header.LocalizedTextID = "GUI_INVENTORY";
					HelpTextID = null;
					PerformUpdateInventory();
					break;
				case HudType.Clue:
					Header.LocalizedTextID = "GUI_UNCLASSIFIED";
					HelpTextID = null;
					PerformUpdateInventory();
					break;
				// Puzzle keeps whatever HelpTextID was set, unlike the other two types.
				case HudType.Puzzle:
					Header.LocalizedTextID = "GUI_HELP";
					PerformUpdateInventory();
					break;
			}
		}
	}
	
	/// <summary>
	/// Write-only; null or empty clears both the key and the shown text.
	/// </summary>
	public string HelpTextID
	{
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				HelpText.LocalizedTextID = null;
				HelpText.Text = null;
			}
			else
			{
				HelpText.LocalizedTextID = value;
			}
		}
	}
	
	public bool IsEnabled
	{
		get 
		{
			return gameObject.activeSelf;
		}
		set
		{
			gameObject.SetActive(value);
		}
	}
	
	protected bool doUpdate;
	
	void Awake () 
	{
		// Hands the shared icons to each slot before any item is assigned.
		foreach (InventorySlot slot in Slots)
		{
			slot.MissingIcon = MissingIcon;
			slot.ExamineIcon = ExamineIcon;
			slot.CombinableIcon = ItemSceneIcon;
		}
		
		LeftMove.UserClick = (x) => MoveInventoryLeft();
		RightMove.UserClick = (x) => MoveInventoryRight();
		
		HelpText.Text = string.Empty;
		Header.LocalizedTextID = "GUI_INVENTORY";
	}
	
	void Start () {
	
	}
	
	void Update () {
	
		if (doUpdate)
		{
			PerformUpdateInventory();
		}
	}
	
	public void UpdateInventory()
	{
		doUpdate = true;
	}
	
	public InventorySlot GetSlotForItem(string itemID)
	{
		foreach(var slot in Slots)
		{
			if (slot.CurrentItem != null && slot.CurrentItem.ItemID == itemID)
			{
				return slot;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Maps an inventory index to a visible slot; with inventoryIndex 3 and 7 slots, index 5 gives
	/// slot 2 and index 12 gives null unless forced.
	/// </summary>
	public InventorySlot GetSlotForItem(int idx, bool forceShowing = false)
	{
		int relative = idx - inventoryIndex;
		
		if (relative < 0 || relative >= Slots.Length)
		{
			if (!forceShowing)
			{
				return null;
			}
			else
			{
				//Move to item!
				
				inventoryIndex = idx;
				
				// Forced, index 12 with 15 items and 7 slots clamps the window start to 8,
				// returning slot 4.
				int length = GameMaster.Instance.InventoryCount - Slots.Length;
				
				// Clamp with min 0 turns a negative length into 0, so fewer items than slots keeps
				// the window at 0.
				length = Mathf.Clamp(length, 0, length);
				
				inventoryIndex = Mathf.Clamp(inventoryIndex, 0, length);
				PerformUpdateInventory();
				return Slots[idx - inventoryIndex];
			}
		}
		
		return Slots[relative];
	}
	
	
	
	/// <summary>
	/// Only the first slot holding the item is disabled here; later refills apply the list to all.
	/// </summary>
	public void HideItem(string item)
	{
		HiddenItems.Add(item);
		
		foreach(var slot in Slots)
		{
			if (slot.CurrentItem != null && slot.CurrentItem.ItemID == item)
			{
				slot.IsEnabled = false;
				return;
			}
		}
	}
	
	public void UnHideItem(string item)
	{
		// Remove drops one entry, so an ID added twice needs two calls before the list loses it.
		if (HiddenItems.Remove(item))
		{
			foreach(var slot in Slots)
			{
				if (slot.CurrentItem != null && slot.CurrentItem.ItemID == item)
				{
					slot.IsEnabled = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Re-enables only slots that hold an item; empty slots stay disabled.
	/// </summary>
	public void ClearHidden()
	{
		HiddenItems.Clear();
		foreach(var slot in Slots)
		{
			if (slot.CurrentItem != null)
			{
				slot.IsEnabled = true;
			}
		}
	}
	
	public void PerformUpdateInventory()
	{
		switch (_type)
		{
			case HudType.Adventure:
			case HudType.Clue:
				int invCount = GameMaster.Instance.InventoryCount;
			
				// Cleared here, so a refill done directly also cancels a pending deferred one.
				doUpdate = false;
				int length = invCount - Slots.Length;
				length = Mathf.Clamp(length, 0, length);
				
				inventoryIndex = Mathf.Clamp(inventoryIndex, 0, length);
				
				for (int i = 0; i < Slots.Length; i++)
				{
					int idx = i + inventoryIndex;
					if (idx < invCount)
					{
						var item = GameMaster.Instance.GetInventoryItem(idx);
						
						if (item == null)
						{
							UnityEngine.Debug.LogError("Null item gained from game master!!!");
						}
						
						Slots[i].CurrentItem = item;
						// Null items stay enabled, so the error above remains visible in the HUD.
						Slots[i].IsEnabled = item == null || !HiddenItems.Contains(item.ItemID);
					}
					else
					{
						// The slot's setter empties and disables it.
						Slots[i].CurrentItem = null;
					}
				}
				
				LeftMove.ButtonActive = inventoryIndex > 0;
				// Right arrow is active only while items lie beyond the window's end.
				RightMove.ButtonActive = invCount > (inventoryIndex + Slots.Length);
			break;
			
			case HudType.Puzzle:
				for (int i = 0; i < Slots.Length; i++)
				{
					Slots[i].IsEnabled = false;
				}
				
				LeftMove.ButtonActive = false;
				RightMove.ButtonActive = false;
			break;
		}
	}
	
	protected void MoveInventoryLeft()
	{
		
		if (inventoryIndex == 0)
		{
			return;
		}
		
		inventoryIndex--;
		
		UpdateInventory();
		// Scrolling drops any held item.
		GameMaster.Instance.ClearHeldItem(false);
	}
	
	protected void MoveInventoryRight()
	{
		// Stops once inventoryIndex + 7 reaches the item count.
		if ((inventoryIndex + 7) >= GameMaster.Instance.InventoryCount)
		{
			return;
		}
		
		inventoryIndex++;
		
		
		UpdateInventory();
		GameMaster.Instance.ClearHeldItem(false);
	}
	
	protected int inventoryIndex;
}
