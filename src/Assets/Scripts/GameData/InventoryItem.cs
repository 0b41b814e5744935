/*
 * Describes an item whose name and pickup text are looked up from text IDs through TextBase,
 * checks stack sizes against its stacking settings, and can be built as a field-by-field copy of
 * another item.
 */
using System;

[Serializable]
public class InventoryItem
{
	public InventoryItem() {}
	
	public InventoryItem(InventoryItem source) {
		CopyFrom(source);
	}
	
	public string Name {
		get {
			return TextBase.GetText(NameID);
		}
	}
	
	public string PickupDescription {
        get
        {
            return TextBase.GetText(PickupDescriptionID);
        }
	}
	
	/// <summary>
	/// A count of 1 always passes; any other count needs Stackable, and a MaxCount of 0 means no
	/// upper limit, so with MaxCount 5 a count of 5 passes but 6 fails.
	/// </summary>
	public bool IsValidCount(int count) {
	    if (count == 1)
	        return true;
	    
	    if (!Stackable)
	        return false;
		
		if (MaxCount == 0)
			return true;
		
		if (count > MaxCount)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Only the fields listed here are copied, so the copy constructor misses any field that is not
	/// added here.
	/// </summary>
	public void CopyFrom(InventoryItem source) {
		ID = source.ID;
		NameID = source.NameID;
		PickupDescriptionID = source.PickupDescriptionID;
		InventoryIcon = source.InventoryIcon;
		Stackable = source.Stackable;
		MaxCount = source.MaxCount;
		Unique = source.Unique;
		ObjectScene = source.ObjectScene;
		ExamineOnly = source.ExamineOnly;
	}

	public string ID;
	public string NameID;
	public string PickupDescriptionID;
	public PackedTexture InventoryIcon;
	public bool Stackable;
	public int MaxCount;
	public Boolean Unique = true;

    public ItemScene ObjectScene;
    public bool ExamineOnly;
}
