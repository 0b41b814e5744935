/*
 * Keeps the player's collected clues in two structures. ClueDictionary holds every collected clue
 * by ID. Items holds, for each chapter, only the clues that are neither hidden nor placed on a
 * board, in the order they were added. AddClue checks the ID against the project settings and
 * rejects duplicates, while PlaceClue and RemoveClue take the clue out of its chapter list.
 * SaveToXML writes every clue with its placed flag, and LoadFromXML replays AddClue, so placed
 * clues stay out of the chapter lists.
 */
using System.Collections.Generic;

/// <summary>
/// Wraps a Clue definition so that it can sit in an inventory slot; most members forward to Data,
/// and the cursor and mini icon are fixed.
/// </summary>
public class ClueInstance : InventorySlot.ISlotItem
{
    public Clue Data;
    public bool PlacedInBoard;

    public ClueInstance(Clue data)
    {
        Data = data;
    }


    public string ItemID // ISlotItem.ItemID
    {
        get { return Data.ID; }
    }

    public string ScreenNameID // ISlotItem.ScreenNameID
    {
        get { return Data.NameID; }
    }

    public PackedTexture ItemTexture // ISlotItem.ItemTexture
    {
        get { return Data.InventoryIcon; }
    }

    public string ItemText // ISlotItem.ItemText
    {
        get { return Data.Name; }
    }

    public MouseCursor.MouseCursorType CursorType // ISlotItem.CursorType
    {
        get { return MouseCursor.MouseCursorType.Hand; }
    }

    public int MiniIconIndex // ISlotItem.MiniIconIndex
    {
        get { return 0; }
    }
}

public class ClueManager
{
    /// <summary>
    /// Chapter ID to unassigned clues; the index methods use each list's positions.
    /// </summary>
    protected Dictionary<string, List<ClueInstance>> Items = new Dictionary<string, List<ClueInstance>>();
    /// <summary>
    /// Every collected clue, including hidden and placed ones.
    /// </summary>
    protected Dictionary<string,ClueInstance> ClueDictionary = new Dictionary<string, ClueInstance>();

    public int Count{
        get
        {
            return ClueDictionary.Count;
        }
    }
    /// <summary>
    /// Returns 0 for an empty or null chapter and for a chapter that has never had an unassigned
    /// clue.
    /// </summary>
    public int GetUnassignedClueCount(string chapter)
    {
        if (string.IsNullOrEmpty(chapter)) return 0;
        List<ClueInstance> clues;
        if (Items.TryGetValue(chapter, out clues))
        {
            return clues.Count;
        }
        return 0;
    } 

    /// <summary>
    /// Returns the clue's position in its chapter's unassigned list, or -1 once the clue is placed,
    /// hidden or not collected.
    /// </summary>
    public int GetClueIndex(string clue, string chapter)
    {
        List<ClueInstance> chapterClues;
        if (Items.TryGetValue(chapter, out chapterClues))
        {
            for (int i = 0; i < chapterClues.Count; i++)
            {
                if (chapterClues[i].ItemID == clue) return i;
            }
        }
        return -1;
    }

    public ClueInstance GetClueByIndex(int idx, string chapter)
    {
        if (string.IsNullOrEmpty(chapter)) return null;
        List<ClueInstance> clues;
        if (Items.TryGetValue(chapter, out clues))
        {
            // idx must lie between 0 and the list count minus one, for example a value from
            // GetClueIndex; otherwise the List indexer throws.
            return clues[idx];
        }
        return null;
    }

    public void RemoveClue(string clue)
    {
        // Uncollected IDs are ignored. A collected clue is removed from its chapter list and from
        // ClueDictionary.
        var clueDef = GetClue(clue);
        if (clueDef != null)
        {
            // For a known chapter this returns the list stored in Items, so RemoveAt edits Items
            // directly.
            var chapterClues = GetUnassignedByChapter(clueDef.Chapter);
            for (int i = 0; i < chapterClues.Count; i++)
            {
                if (chapterClues[i].Data.ID == clue){
                    chapterClues.RemoveAt(i);
                    break;
                }
            }
            ClueDictionary.Remove(clue);
        }
    }

    public bool CluePlaced(string clue)
    {
        // Also returns false for clues that were never collected.
        var clueInst = GetClueInstance(clue);
        if (clueInst != null)
        {
            return clueInst.PlacedInBoard;
        }
        return false;
    }

    public void PlaceClue(string clue)
    {
        var clueInst = GetClueInstance(clue);
        if (clueInst != null)
        {
            // The clue stays in ClueDictionary, so HasClue remains true and the next save records
            // it with Placed set to True. A second call finds nothing left to remove.
            clueInst.PlacedInBoard = true;
            var chapterClues = GetUnassignedByChapter(clueInst.Data.Chapter);
            for (int i = 0; i < chapterClues.Count; i++)
            {
                if (chapterClues[i].Data.ID == clue)
                {
                    chapterClues.RemoveAt(i);
                    break;
                }
            }
        }
        else
        {
            UnityEngine.Debug.LogError("Placing clue which is NOT in the inventory! - " + clue);
        }
    }

    /// <summary>
    /// Adds the clue to the collected clues
    /// </summary>
    /// <param name="clue"></param>
    /// <param name="placedInBoard">If this is true, the clue is not added to the unassigned clues</param>
    /// <returns>true if the clue was added</returns>
    public bool AddClue(string clue, bool placedInBoard = false)
    {
        // Only IDs known to the project settings can be collected.
        var clueData = TortadexProjectSettings.GetClueData(clue);
        if (clueData == null)
        {
            UnityEngine.Debug.LogError("Clue " + clue + " is not a valid clue!");
            return false;
        }

        // The first instance and its PlacedInBoard flag are kept.
        if (ClueDictionary.ContainsKey(clue))
        {
            UnityEngine.Debug.Log("Already contained");
            return false;
        }

        var clueInst = new ClueInstance(clueData);
        clueInst.PlacedInBoard = placedInBoard;
        // Registered before the hidden/placed filter, so those clues still count toward Count and
        // are saved.
        ClueDictionary.Add(clue, clueInst);

        if (!clueData.HiddenClue && !placedInBoard)
        {
            List<ClueInstance> chapterClues;

            // A chapter's list is created when its first unassigned clue arrives; after that the
            // stored list is fetched and appended to.
            if (!Items.ContainsKey(clueData.Chapter))
            {
                chapterClues = new List<ClueInstance>();
                Items.Add(clueData.Chapter, chapterClues);
            }
            else
            {
                chapterClues = GetUnassignedByChapter(clueData.Chapter);
            }

            chapterClues.Add(clueInst);
        }

        return true;
    }

    public void Clear()
    {
        Items.Clear();
        ClueDictionary.Clear();
    }

    public ClueInstance GetClueInstance(string clueID)
    {
        ClueInstance clue = null;
        if (ClueDictionary.TryGetValue(clueID, out clue))
        {
            return clue;
        }
        return null;
    }

    public Clue GetClue(string clueID)
    {
        ClueInstance clue = null;
        if (ClueDictionary.TryGetValue(clueID, out clue))
        {
            return clue.Data;
        }
        return null;
    }

    public bool HasClue(string clueID)
    {
        return ClueDictionary.ContainsKey(clueID);
    }

    public void SaveToXML(XMLNode holder)
    {
        // Deleting first means repeated saves replace the Clues node rather than adding another
        // one.
        holder.DeleteNode("Clues");
        var cluesNode = holder.AddNode("Clues");

        foreach (KeyValuePair<string, ClueInstance> v in ClueDictionary)
        {
            var clueNode = cluesNode.AddNode("Clue");
            clueNode.AddString("ID", v.Key);
            clueNode.AddString("Placed", v.Value.PlacedInBoard? "True" : "False");
            clueNode.Content = v.Key;
        }
    }

    public void LoadFromXML(XMLNode inventoryNode)
    {
        for(int i = 0; i < inventoryNode.NodeCount; i++)
        {
            var clueNode = inventoryNode.Nodes[i];
            var clueID = clueNode.FindValue("ID");
            var clueBeenPlaced = clueNode.FindValue("Placed");
            // Only the exact string "True" counts as placed; anything else, including a missing
            // value, loads as unplaced. Existing clues are not cleared, and IDs already present
            // are skipped by AddClue.
            bool boolPlaced = clueBeenPlaced == "True"? true : false;
            AddClue(clueID, boolPlaced);
        }
    }

    /// <summary>
    /// Scans every collected clue, including placed and hidden ones, and builds a new list on each
    /// call.
    /// </summary>
    public List<ClueInstance> GetAllByChapter(string chapter)
    {
        var result = new List<ClueInstance>();
        foreach(var v in ClueDictionary){
            if(v.Value.Data.Chapter == chapter){
                result.Add(v.Value);
            }
        }
        return result;
    }

    public List<ClueInstance> GetUnassignedByChapter(string chapter)
    {
        // An empty or unknown chapter gets a new empty list that is not stored in Items, so adding
        // to it has no effect on the manager.
        if (string.IsNullOrEmpty(chapter)) return new List<ClueInstance>();
        List<ClueInstance> clues;
        if (Items.TryGetValue(chapter, out clues))
        {
            return clues;
        }
        return new List<ClueInstance>();
    }
}
