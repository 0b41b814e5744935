using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's inventory: item stacks in the order they were picked
/// </summary>
public class InventoryManager
{
    /// <summary>
    /// Item stacks, one inventory slot each
    /// </summary>
    public List<InventoryItemInstance> Items = new List<InventoryItemInstance>();

    /// <summary>
    /// Number of stacks
    /// </summary>
    public int Count
    {
        get { return Items.Count; }
    }

    /// <summary>
    /// Total number of items of that type, over all stacks
    /// </summary>
    public int GetItemCount(string itemID)
    {
        int count = 0;
        foreach (InventoryItemInstance inst in Items)
        {
            if (inst.Data.ID == itemID)
                count += inst.Count;
        }
        return count;
    }

    /// <summary>
    /// Index of the first stack of that item type, or -1
    /// </summary>
    public int GetItemIndex(string itemID)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i].Data.ID == itemID)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Adds items. Stackable items fill the existing stacks first, then new stacks of at most MaxCount
    /// (0 = no limit); other items take a stack each. A unique item never takes more than one stack.
    /// </summary>
    /// <returns>Index of the last stack that received items, -1 if nothing could be added</returns>
    public int AddItem(InventoryItem data, int count)
    {
        if (data == null || count <= 0)
            return -1;

        int idx = -1;
        int left = count;

        if (data.Stackable)
        {
            for (int i = 0; i < Items.Count && left > 0; i++)
            {
                if (Items[i].Data.ID != data.ID)
                    continue;

                // With MaxCount 0 a stack takes everything left; otherwise it is topped up to
                // MaxCount. For example, MaxCount 10, a stack of 7 and 5 left gives add 3.
                int add = data.MaxCount == 0 ? left : Math.Min(left, data.MaxCount - Items[i].Count);
                // A stack already at or above MaxCount gives zero or less here; it is skipped and
                // never reduced.
                if (add <= 0)
                    continue;

                Items[i].Count += add;
                left -= add;
                idx = i;
            }
        }

        while (left > 0)
        {
            // Checked on every pass, so a unique item gets at most one new stack and none when a
            // stack of it already exists.
            if (data.Unique && GetItemIndex(data.ID) != -1)
            {
                Debug.LogWarning("Unique item " + data.ID + " is already in the inventory, " + left + " not added");
                break;
            }

            // Non-stackable items take one slot per item: adding 3 gives 3 stacks of 1.
            int stack = 1;
            if (data.Stackable)
                stack = data.MaxCount == 0 ? left : Math.Min(left, data.MaxCount);

            Items.Add(new InventoryItemInstance(data, stack));
            left -= stack;
            idx = Items.Count - 1;
        }

        return idx;
    }

    /// <summary>
    /// Removes a number of items of that type, newest stacks first; empty stacks are removed
    /// </summary>
    /// <param name="count">int.MaxValue removes all</param>
    public void RemoveItem(string itemID, int count)
    {
        // Walks backwards so RemoveAt does not shift the stacks still to visit; stops as soon as
        // count is used up.
        for (int i = Items.Count - 1; i >= 0 && count > 0; i--)
        {
            if (Items[i].Data.ID != itemID)
                continue;

            // take never exceeds count, so passing int.MaxValue empties every matching stack
            // without going negative.
            int take = Math.Min(count, Items[i].Count);
            Items[i].Count -= take;
            count -= take;

            if (Items[i].Count <= 0)
                Items.RemoveAt(i);
        }
    }

    public void Clear()
    {
        Items.Clear();
    }

    /// <summary>
    /// Writes the "Inventory" node: Item{ID, Count} per stack
    /// </summary>
    public void SaveToXML(XMLNode holder)
    {
        // Deleting first keeps a single Inventory node when saving into the same holder again.
        holder.DeleteNode("Inventory");
        XMLNode inventoryNode = holder.AddNode("Inventory");

        foreach (InventoryItemInstance inst in Items)
        {
            XMLNode itemNode = inventoryNode.AddNode("Item");
            itemNode.AddString("ID", inst.Data.ID);
            itemNode.AddInt("Count", inst.Count);
        }
    }

    /// <summary>
    /// Restores the stacks from the "Inventory" node
    /// </summary>
    public void LoadFromXML(XMLNode inventoryNode)
    {
        Clear();

        for (int i = 0; i < inventoryNode.NodeCount; i++)
        {
            XMLNode itemNode = inventoryNode.Nodes[i];
            string itemID = itemNode.FindValue("ID", false);
            InventoryItem data = itemID == null ? null : TortadexProjectSettings.GetInventoryData(itemID);
            // Entries with a missing or unknown ID are skipped with a warning; the rest still
            // load.
            if (data == null)
            {
                Debug.LogWarning("Unknown inventory item " + itemID + " in the save file!");
                continue;
            }

            // A missing Count loads as one item, and zero or negative counts are dropped. Stacks
            // are restored as saved, without the MaxCount or Unique checks of AddItem.
            int count = itemNode.FindIntValue("Count", 1);
            if (count > 0)
                Items.Add(new InventoryItemInstance(data, count));
        }
    }
}
