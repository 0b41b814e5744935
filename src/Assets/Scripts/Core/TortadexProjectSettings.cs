/*
 * Holds the game's design data (inventory items, trigger names, clues, chapters and diary entries)
 * in one ScriptableObject asset and exposes it through static lookups. Instance loads the asset
 * lazily from Resources and StartUp builds three ID-to-list-index dictionaries, which the
 * inventory, clue and diary queries use; triggers and chapters are searched linearly in their
 * lists. The Add and Remove methods change a list and then call Reload, which rebuilds all three
 * dictionaries from the lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class TortadexProjectSettings : ScriptableObject
{
	public List<InventoryItem> InventoryItems;
	public List<string> Triggers;
	public List<Clue> Clues;
	public List<Chapter> Chapters;
	public List<DiaryEntry> DiaryEntries;
	
	public int ScreenHeight = 960;
	public int ScreenWidth = 1706;
	
	#region Data handling
	
	/// <summary>
	/// Cached asset; stays null until the first Instance access loads it, and is shared by every
	/// static method.
	/// </summary>
	protected static TortadexProjectSettings _instance;
	
	/// <summary>
	/// Each dictionary maps an entry's ID to its position in the matching list; positions hold only
	/// until the list changes and StartUp runs again.
	/// </summary>
	protected Dictionary<string, int> InventoryDictionary;
	protected Dictionary<string, int> ClueDictionary;
	protected Dictionary<string, int> DiaryDictionary;
	
	/// <summary>
	/// Create a new empty game data
	/// </summary>
	public static TortadexProjectSettings CreateNew()
	{
		// The returned instance lives only in memory and has not been through StartUp; the static
		// lookups never use it, since they all go through Instance.
		TortadexProjectSettings asset = ScriptableObject.CreateInstance<TortadexProjectSettings>();
		return asset;
	}
	
	/// <summary>
	/// Accesses the game settings file
	/// </summary>
	public static TortadexProjectSettings Instance
	{
		get {
			// First access loads the asset at Resources path Settings/Project and builds its
			// dictionaries; later accesses return the cached object without reloading.
			if (_instance == null)
			{				
				_instance = Resources.Load("Settings/Project", typeof(TortadexProjectSettings)) as TortadexProjectSettings;
                if (_instance == null)
				{
                    throw new System.Exception("Can't load settings - file doesn't exist, regenerate it!");
				}
			    _instance.StartUp();
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Rebuilds the dictionaries on the cached asset; if nothing is loaded yet, Instance loads it
	/// first, so StartUp runs twice in that call.
	/// </summary>
	public static void Reload()
	{
		Instance.StartUp();
		Debug.Log("Reloading settings.");
	}
	
	protected void StartUp()
	{
        // Dictionary.Add throws on a repeated inventory ID, which stops StartUp; clue IDs behave
        // the same below, unlike diary IDs.
        InventoryDictionary = new Dictionary<string, int>(InventoryItems.Count);
        for (int i = 0; i < InventoryItems.Count; ++i)
        {
            InventoryDictionary.Add(InventoryItems[i].ID, i);
        }

        ClueDictionary = new Dictionary<string, int>(Clues.Count);
        for (int i = 0; i < Clues.Count; ++i)
        {
            ClueDictionary.Add(Clues[i].ID, i);
        }

        DiaryDictionary = new Dictionary<string, int>();
        for (int i = 0; i < DiaryEntries.Count; ++i)
        {
            // A repeated diary ID is logged and skipped, so lookups return the first entry with
            // that ID; e.g. IDs a, b, a give a->0, b->1.
            if (DiaryDictionary.ContainsKey(DiaryEntries[i].ID))
            {
                Debug.LogError("Duplicated diary id " + DiaryEntries[i].ID);
            }
            else
            {
                DiaryDictionary.Add(DiaryEntries[i].ID, i);
            }
        }
	}
    #endregion

    #region Inventory
    public static string GetItemName(string itemID)
    {
        InventoryItem inventoryItem = GetInventoryData(itemID);
        if (inventoryItem == null)
        {
            return null;
        }
        return inventoryItem.Name;
    }
	
	public static bool IsValidInventoryItem(string id)
	{
		return Instance.InventoryDictionary.ContainsKey(id);
	}
	
	public static bool IsStackableItem(string id)
	{
		InventoryItem item = GetInventoryData(id);
		
		return item != null && item.Stackable;
	}
	
	public static string[] GetAllValidItems()
	{
		// Copies the keys into a new array, so changing the array does not touch the dictionary;
		// the order follows the dictionary's enumeration, not the list.
		var keyCollection = Instance.InventoryDictionary.Keys;
		
		string[] keys = new string[keyCollection.Count];
		keyCollection.CopyTo(keys, 0);
		
		return keys;
	}
	
	public static InventoryItem GetInventoryData(string id)
	{
		int index;
		if (Instance.InventoryDictionary.TryGetValue(id, out index))
		{
			return Instance.InventoryItems[index];
		}
		
		return null;
	}
	
	public static void RemoveInventoryData(string id)
	{
		int index;
		if (Instance.InventoryDictionary.TryGetValue(id, out index))
		{
			// RemoveAt shifts every later item down one slot, so their stored indices are stale
			// until Reload rebuilds the dictionary from the list.
			Instance.InventoryItems.RemoveAt(index);
			Instance.InventoryDictionary.Remove(id);
			
			Reload();
		}
	}
	
	public static void AddInventoryData(InventoryItem item)
	{
		// Duplicate IDs are rejected before anything is added, so a failed call leaves the list
		// unchanged.
		if (Instance.InventoryDictionary.ContainsKey(item.ID))
		{
			throw new System.Exception("Item with id " + item.ID + " is already in the database!");
		}
		
		Instance.InventoryItems.Add(item);
		// The new item sits at the end of the list; e.g. with 3 items before the add, it gets
		// index 3.
		Instance.InventoryDictionary.Add(item.ID, Instance.InventoryItems.Count - 1);
		
		Reload();
	}
	#endregion
    #region Triggers
	public static bool IsTrigger(string id)
	{
		// Triggers have no dictionary, so this is a linear, case-sensitive search of the list.
		return Instance.Triggers.Contains(id);
	}
	
	public static string[] GetAllTriggers()
	{
		return Instance.Triggers.ToArray();
	}
    #endregion
    #region Clues
    public static string GetClueName(string itemID)
    {
        Clue clueItem = GetClueData(itemID);
        if (clueItem == null)
        {
            return null;
        }
        return clueItem.Name;
    }

    public static Clue GetClueData(string id)
    {
        // Null or empty IDs return null here, before TryGetValue, which would throw on a null key.
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }

        int index;
        if (Instance.ClueDictionary.TryGetValue(id, out index))
        {
            return Instance.Clues[index];
        }

        return null;
    }

    public static void AddClue(Clue item)
    {
        if (Instance.ClueDictionary.ContainsKey(item.ID))
        {
            throw new System.Exception("Clue with id " + item.ID + " is already in the database!");
        }

        Instance.Clues.Add(item);
        Instance.ClueDictionary.Add(item.ID, Instance.InventoryItems.Count - 1);

        Reload();
    }
	
	public static bool IsValidClue(string item)
	{
        return Instance.ClueDictionary.ContainsKey(item);
	}
	
	public static string[] GetAllValidClues()
	{
        var keyCollection = Instance.ClueDictionary.Keys;

		string[] keys = new string[keyCollection.Count];
		keyCollection.CopyTo(keys, 0);
		
		return keys;
	}

    /// <summary>
    /// Scans the clue list rather than the dictionary, returning in list order the IDs whose
    /// Chapter equals chapterID exactly; no match gives an empty array.
    /// </summary>
    public static string[] GetAllValidClues(string chapterID)
    {
        List<string> ids = new List<string>();

        foreach (var item in Instance.Clues)
        {
            if (item.Chapter == chapterID)
            {
                ids.Add(item.ID);
            }
        }

        return ids.ToArray();
    }

    public static void RemoveClue(string id)
    {
        int index;
        if (Instance.ClueDictionary.TryGetValue(id, out index))
        {
            Instance.Clues.RemoveAt(index);
            Instance.ClueDictionary.Remove(id);

            Reload();
        }
    }

    public static string GetClueChapter(string clueID)
    {
        int clueIndex;
        if (Instance.ClueDictionary.TryGetValue(clueID, out clueIndex))
        {
            var clue = Instance.Clues[clueIndex];
            return clue.Chapter;
        }

        return null;
    }
    #endregion
    #region Diary entries
    public static bool IsValidDiaryEntry(string id)
	{
		return GetDiaryEntry(id) != null;
    }

    public static DiaryEntry GetDiaryEntry(string id)
    {
        int index;
        if (Instance.DiaryDictionary.TryGetValue(id, out index))
        {
            return Instance.DiaryEntries[index];
        }
        return null;
    }
	
	public static void AddDiaryEntry(DiaryEntry item)
	{
		if (Instance.DiaryDictionary.ContainsKey(item.ID))
		{
			throw new System.Exception("Diary entry with id " + item.ID + " is already in the database!");
		}
		
		Instance.DiaryEntries.Add(item);
        Instance.DiaryDictionary.Add(item.ID, Instance.InventoryItems.Count - 1);
		
		Reload();
	}

    public static void RemoveDiaryEntry(string id)
    {
        int index;
        if (Instance.DiaryDictionary.TryGetValue(id, out index))
        {
            Instance.DiaryEntries.RemoveAt(index);
            Instance.DiaryDictionary.Remove(id);

            Reload();
        }
    }
    #endregion
    #region Chapters

    /// <summary>
    /// Chapters have no dictionary; names and IDs come back in list order, so index i in both
    /// arrays refers to the same chapter.
    /// </summary>
    public static string[] GetChapterNames()
    {
        string[] names = new string[Instance.Chapters.Count];
        for (int i = 0; i < Instance.Chapters.Count; ++i)
        {
            names[i] = Instance.Chapters[i].Name;
        }
        return names;
    }

    public static string[] GetChapterIDs()
    {
        string[] names = new string[Instance.Chapters.Count];
        for (int i = 0; i < Instance.Chapters.Count; ++i)
        {
            names[i] = Instance.Chapters[i].ID;
        }
        return names;
    }
	
	public static int GetChapterIndexByID(string id)
	{
		for (int i = 0; i < Instance.Chapters.Count; ++i)
        {
            if (Instance.Chapters[i].ID == id)
			{
				return i;
			}
        }
		// -1 means no chapter has this ID; if IDs repeat, the first match wins.
		return -1;
	}
    
    public static bool IsValidChapter(string id)
    {
        foreach (var item in Instance.Chapters)
        {
            if (item.ID == id)
            {
                return true;
            }
        }

        return false;
    }

    public static Chapter GetChapter(string chapterID)
    {
        foreach (var item in Instance.Chapters)
        {
            if (item.ID == chapterID)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null for an unknown chapter ID instead of throwing.
    /// </summary>
    public static string GetChapterClueboardScene(string chapter)
    {
        Chapter item = GetChapter(chapter);
        if (item == null)
        {
            return null;
        }
        return item.ClueBoardScene;
    }
    #endregion
}
