/*
 * Runs the hidden-object screen's HUD and a few helpers that position frames and set up icons.
 * HOHud wires the quit and back buttons, gives every tool and inventory slot a reference back to
 * itself, and switches HOScreen.HOMaster.State when a tool or item is picked. Inventory slots are
 * matched by HOIcon reference, and repeated icons stack by count. The left and right frame
 * components move themselves only when the screen resolution changes. HOIcon records its parent,
 * recenters itself and finds its contour and main sprites.
 */
using UnityEngine;

public class HOHud : MonoBehaviour
{
	public AudioClip MisClickSound;
	/// <summary>
	/// Hidden in Awake; BlackEffectEnabled just reads and sets this object's active flag.
	/// </summary>
	public GameObject BlackEffect;
	public bool BlackEffectEnabled
	{
		get { return BlackEffect.activeSelf; }
		set { BlackEffect.SetActive(value);  }
	}

	public GameObject PickEffect;
	public ScreenButton QuitButton;
	public ScreenButton BackTrigger;
	public HintButton Hint;

	public HOHudLeftFrame LeftFrame;

	public HOItemSlot[] InventorySlots;
	public HOTool[] Tools;

	public PackedTexture ZoomIcon;

	/// <summary>
	/// First-use flags, so that each tool's black-bar hint text appears only once per HUD instance.
	/// </summary>
	public bool BloodUsed = false;
	public bool LightUsed = false;
	public bool FingerUsed = false;

	/// <summary>
	/// Set by SelectItem; SetEmptyState returns its item and clears it.
	/// </summary>
	protected HOItemSlot HeldItemSlot;

	void QuitScene()
	{
		HOScreen.HOMaster.QuitHOScene(false);
	}


	void Awake()
	{
		QuitButton.UserClick += x =>
		{
			QuitScene();
		};
		// While the Finger or Blood tool is active the back trigger does nothing; in every other
		// state it quits the scene.
		BackTrigger.UserClick += x =>
		{
			switch(HOScreen.HOMaster.State)
			{
				case HOScreen.HOState.Finger:
				case HOScreen.HOState.Blood:
					return;
			}
			QuitScene();
		};

		// Replaces any inspector-assigned array with the HOTool components found on this object
		// and its active children.
		Tools = GetComponentsInChildren<HOTool>();

		foreach(var tool in Tools)
		{
			tool.HUD = this;
		}

		foreach(var slot in InventorySlots)
		{
			slot.HUD = this;
		}

		BlackEffectEnabled = false;
	}
	
	
	void Update()
	{
		
	}

	/// <summary>
	/// Matches by the icon's object name rather than by reference, and decrements only the first
	/// matching slot. Returns false for a null or empty id or when no slot matches.
	/// </summary>
	public bool RemoveItem(string id)
	{
		if(string.IsNullOrEmpty(id))
		{
			Debug.LogError("Can't remove null item");
			return false;

		}

		foreach(var slot in InventorySlots)
		{
			if(slot.Icon != null && slot.Icon.name == id)
			{
				slot.Count--;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Counts slots whose Icon is set, whatever their Count; for example, 5 slots with 2 filled
	/// give 2, so HasEmptySlot is true.
	/// </summary>
	public int UsedSlotsCount
	{
		get
		{
			int count = 0;
			foreach(var slot in InventorySlots)
			{
				if(slot.Icon != null)
				{
					count++;
				}
			}

			return count;
		}
	}

	public int TotalSlotCount
	{
		get { return InventorySlots.Length; }
	}

	public bool HasEmptySlot
	{
		get { return UsedSlotsCount < TotalSlotCount; }
	}

	public bool IsEmpty
	{
		get { return UsedSlotsCount == 0; }
	}

	public bool ItemInInventory(HOIcon icon)
	{
		var node = GetByIcon(icon);
		return node != null;
	}

	/// <summary>
	/// Uses reference equality, so passing null returns the first empty slot, or null when all
	/// slots are full.
	/// </summary>
	public HOItemSlot GetByIcon(HOIcon icon)
	{
		foreach(var slot in InventorySlots)
		{
			if( slot.Icon == icon )
			{
				return slot;
			}
		}

		return null;
	}

	public bool HasUsableItem(HOIcon icon)
	{
		var node = GetByIcon(icon);
		if(node == null)
		{
			return false;
		}

		return node.Pickable;
	}

	HOItemSlot GetEmptySlot()
	{
		foreach(var slot in InventorySlots)
		{
			if(slot.Icon == null)
			{
				return slot;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Stacks onto an existing slot first. For example, adding a key already held with Count 2
	/// makes it 3. A new icon takes the first empty slot with Count 1. Returns false only when the
	/// icon is absent and no slot is free.
	/// </summary>
	public bool AddItem(HOIcon icon)
	{
		var sl = GetByIcon(icon);
		if(sl != null)
		{
			sl.Count++;

			return true;
		}

		sl = GetEmptySlot();
		if(sl == null)
		{
			return false;
		}

		sl.Icon = icon;
		sl.Count = 1;

		return true;
	}
	
	/// <summary>
	/// Picking the already selected tool switches the state to Empty without clearing its
	/// IsSelected here. Picking another tool sets the matching state, shows that tool's hint once
	/// (Magnifier has none), and marks the tool selected; other tools are not deselected by this
	/// method.
	/// </summary>
	public void PickTool(HOTool pickedTool)
	{
		if(pickedTool.IsSelected)
		{
			HOScreen.HOMaster.State = HOScreen.HOState.Empty;
		}
		else
		{
			switch(pickedTool.ToolType)
			{
				case HOTool.HOToolType.Blood:
					HOScreen.HOMaster.State = HOScreen.HOState.Blood;
					if(!BloodUsed)
					{
						BloodUsed = true;
						GameMaster.ShowBlackBar(TextBase.GetText("HOSCREEN_02_C"), null);
					}
					break;
				case HOTool.HOToolType.Fingerprint:
					HOScreen.HOMaster.State = HOScreen.HOState.Finger;
					if(!FingerUsed)
					{
						FingerUsed = true;
						GameMaster.ShowBlackBar(TextBase.GetText("HOSCREEN_02_D"), null);
					}
					break;
				case HOTool.HOToolType.Flashlight:
					HOScreen.HOMaster.State = HOScreen.HOState.Flashlight;
					if(!LightUsed)
					{
						LightUsed = true;
						GameMaster.ShowBlackBar(TextBase.GetText("HOSCREEN_02_E"), null);
					}
					break;
				case HOTool.HOToolType.Magnifier:
					HOScreen.HOMaster.State = HOScreen.HOState.Magnifier;
					break;
			}

			
			pickedTool.IsSelected = true;
		}
	}

	/// <summary>
	/// Deselects every tool and gives the held item back to its slot before forgetting the slot.
	/// </summary>
	public void SetEmptyState()
	{
		foreach(var tool in Tools)
		{
			tool.IsSelected = false;
		}
		
		if(HeldItemSlot != null) HeldItemSlot.ReturnItem();
		HeldItemSlot = null;
	}

	public void SelectItem(HOItemSlot slot)
	{
		// HeldItem is read from the slot after Pick has been called on it.
		HOScreen.HOMaster.State = HOScreen.HOState.Item;
		HeldItemSlot = slot;
		slot.Pick();
		HOScreen.HOMaster.HeldItem = HeldItemSlot.Icon;
	}
	
	/// <summary>
	/// Makes HasUsableItem return true for this icon; an icon that is not in the inventory is only
	/// logged.
	/// </summary>
	public void EnableUsableObject(HOIcon ico)
	{

		var node = GetByIcon(ico);
		if(node == null)
		{
			Debug.LogError("not found");
			return;
		}
		node.Pickable = true;
	}
	
	
	public HOTool GetTool(HOTool.HOToolType type)
	{
		foreach(var tool in Tools)
		{
			if(tool.ToolType == type)
			{
				return tool;
			}
		}
		
		return null;
	}
}

/// <summary>
/// Both frame classes start with zero for the last known size, so the first Update always positions
/// them.
/// </summary>
public class HOHudLeftFrame : MonoBehaviour
{
	
	protected int LastScreenWidth = 0;
	protected int LastScreenHeight = 0;
	protected Transform myTrans;
	
	void Awake()
	{
		myTrans = transform;
	}
	
	void Update()
	{
		if(Screen.width != LastScreenWidth || Screen.height != LastScreenHeight)
		{
			LastScreenHeight = Screen.height;
			LastScreenWidth = Screen.width;
			
			float minx = 0, maxx = 0;
			
			// Passes 0 through SceneCamera.Instance.FromScreenSpace and uses the resulting minx as
			// the frame's x position.
			SceneCamera.Instance.FromScreenSpace(ref minx, ref maxx);
			
			myTrans.position = new Vector3(minx, 0, 0);
			
		}
	}
}

public class HOHudRightFrame : MonoBehaviour
{
	protected Transform myTrans;
	
	protected int LastScreenWidth = 0;
	protected int LastScreenHeight = 0;

	void Awake()
	{
		myTrans = transform;
	}
	
	void Update()
	{
		if(Screen.width != LastScreenWidth || Screen.height != LastScreenHeight)
		{
			LastScreenHeight = Screen.height;
			LastScreenWidth = Screen.width;
			
			// Starts from the right screen edge instead of 0, then shifts left by the project's
			// ScreenWidth setting.
			float minx = Screen.width, maxx = 0;
			
			SceneCamera.Instance.FromScreenSpace(ref minx, ref maxx);

			minx -= TortadexProjectSettings.Instance.ScreenWidth;
			
			myTrans.position = new Vector3(minx, 0, 0);
		}
	}
}

public class HOIcon : ScreenObject
{
	public Transform OriginalParent;
	public Sprite ContourSprite;
	public Sprite MainSprite;

	/// <summary>
	/// The getter returns false when no main sprite exists. Setting true hides the main sprite and
	/// shows the contour, and false does the reverse. Nothing changes without a main sprite, even
	/// if a contour sprite exists.
	/// </summary>
	public bool OnlyContour
	{
		get
		{
			if(MainSprite != null)
			{
				return MainSprite.Hidden;
			}

			return false;
		}
		set
		{
			if(MainSprite != null)
			{
				if(ContourSprite != null)
				{
					ContourSprite.Hidden = !value;
				}
				MainSprite.Hidden = value;
			}
		}
	}

	protected override void Awake()
	{

		// The parent is recorded before base.Awake and before the icon is moved to the origin.
		OriginalParent = transform.parent;

		base.Awake();

		Recenter();

		transform.position = new Vector3(0, 0, 0);

		// Looks up the contour sprite by the "_hud$" pattern and the main sprite by "_place$",
		// giving each found sprite depth 0.
		ContourSprite = GetSprite("_hud$", true);
		if(ContourSprite != null)
		{
			ContourSprite.Depth = 0;
		}
		MainSprite = GetSprite("_place$", true);
		if(MainSprite != null)
		{
			MainSprite.Depth = 0;
		}
	}

}
