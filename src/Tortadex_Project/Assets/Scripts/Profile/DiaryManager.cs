/*
 * Keeps an ordered list of the diary entries the player has collected. AddEntry looks each ID up
 * in the project settings, skips unknown and duplicate IDs, and appends the entry. SaveToXML
 * writes only the IDs under a new Diary node, and LoadFromXML feeds each child node's ID back
 * through AddEntry, so entry data always comes from the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Data object of Diary entry
/// </summary>
[Serializable]
public class DiaryEntry
{
    public string ID;
    public string DescriptionID;
    public PackedTexture InventoryIcon;

    /// <summary>
    /// Default constructor for XML serializer
    /// </summary>
    public DiaryEntry() 
    {
    }

    public DiaryEntry(string id, string textID)
    {
        ID = id;
        DescriptionID = textID;
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="other"> object to copy </param>
    public DiaryEntry(DiaryEntry other) { CopyFrom(other); }

    public string Description
    {
        get { return TextBase.GetText(DescriptionID); }
    }

    /// <summary>
    /// copy data from other
    /// </summary>
    /// <param name="other">object to copy from</param>
    public void CopyFrom(DiaryEntry other)
    {
        ID = other.ID;
        // InventoryIcon is not copied and keeps its current value.
        DescriptionID = other.DescriptionID;
    }
}

public class DiaryManager
{
    public List<DiaryEntry> AllEntries = new List<DiaryEntry>();

    public DiaryEntry this[int index]
    {
        get
        {
            // An out-of-range index returns null instead of throwing.
            if (index < 0 || index >= AllEntries.Count) return null;
            return AllEntries[index];
        }
    }

    public int Count
    {
        get { return AllEntries.Count; }
    }

    public DiaryEntry AddEntry(string id)
    {
        var diaryData = TortadexProjectSettings.GetDiaryEntry(id);
        if (diaryData == null)
        {
            UnityEngine.Debug.LogError(id + " is not valid diary entry!");
            return null;
        }
        // Duplicates also return null, the same result as an invalid ID, but without a log
        // message.
        if (HasEntry(id))
        {
            return null;
        }
        // Stores the object GetDiaryEntry returns; no copy is made here.
        AllEntries.Add(diaryData);
        return diaryData;
    }

    public bool HasEntry(string id)
    {
        // Linear search by ID.
        foreach (DiaryEntry entry in AllEntries)
        {
            if (entry.ID == id)
            {
                return true;
            }
        }

        return false;
    }

    public void Clear()
    {
        AllEntries.Clear();
    }

    public void LoadFromXML(XMLNode diaryNode)
    {
        for (int i = 0; i < diaryNode.NodeCount; i++)
        {
            var entryNode = diaryNode.Nodes[i];
            var entryID = entryNode.FindValue("ID");
            // Entries keep the order of the XML nodes, and invalid or repeated IDs are dropped.
            AddEntry(entryID);
        }
    }

    public void SaveToXML(XMLNode holder)
    {
        // Removes any earlier Diary node so that repeated saves do not stack copies.
        holder.DeleteNode("Diary");
        var diaryNode = holder.AddNode("Diary");

        foreach (DiaryEntry entry in AllEntries)
        {
            var entryNode = diaryNode.AddNode("Entry");
            entryNode.AddString("ID", entry.ID);
        }
    }
}
