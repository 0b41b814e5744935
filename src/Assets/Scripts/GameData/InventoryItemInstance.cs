/*
 * Wraps a shared InventoryItem definition with a per-instance count and presents it to inventory
 * slots through InventorySlot.ISlotItem, reading the label, ID, icon and cursor type from that
 * definition on every access.
 */
using UnityEngine;

public class InventoryItemInstance : InventorySlot.ISlotItem 
{
    public InventoryItem Data;
    public int Count;
	
	public InventoryItemInstance(InventoryItem data, int count) {
        this.Data = data;
        this.Count = count;
    }
	
    /// <summary>
    /// Stackable items show their count, and also the cap when MaxCount is positive. For example,
    /// Count 3 with MaxCount 5 gives Name(3/5), MaxCount 0 gives Name(3), and a non-stackable item
    /// shows only Name.
    /// </summary>
    public string ItemText {
        get {
            if (Data.Stackable) {
                if (Data.MaxCount > 0)
                    return Data.Name +"("+Count+"/"+Data.MaxCount+")";
                else
                    return Data.Name + "(" + Count + ")";
            }
            return Data.Name;
        }
    }
	
    public string ItemID {
        get {
            return Data.ID;
        }
    }

    public string ScreenNameID
    {
        get
        {
            return Data.NameID;
        }
    }

    public PackedTexture ItemTexture {
        get {
            return Data.InventoryIcon;
        }
    }

    public MouseCursor.MouseCursorType CursorType
    {
        get { return Data.ObjectScene == null ? MouseCursor.MouseCursorType.USEABLE_ITEM_TEXTURE : MouseCursor.MouseCursorType.INTERACTIVE_ITEM_TEXTURE; }
    }

    public int MiniIconIndex
    {
        get
        {
            // Items without an ObjectScene get icon 0.
            if (Data.ObjectScene == null) return 0;
            //Index for item picked in world but that cannot be interacted with
            if (Data.ExamineOnly) return 1;

            return 2;
        }
    }
}
