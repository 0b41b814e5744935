/*
 * Runs one hidden-object scene. It tracks which items in AllItems still wait for a HUD slot, which
 * have been taken and which usable items are used up, and it drives the HUD, tools, hints and
 * scene exit. Items call the Report methods as the player picks or uses them. Those methods reset
 * the held tool or item, retire usable items nothing else needs, refill the HUD through
 * UpdateInventory and call FinishScene once nothing waits and the HUD is empty. Taken and used
 * names are saved to and loaded from an HOSaves XML node. After a load, the HUD is refilled on the
 * next Update, and quick repeated clicks on the screen itself can trigger a timed input block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HOScreen : ScreenObject
{
    /// <summary>
    /// Blockers shown while the Finger or Blood tool is held and hidden again by SetToEmptyState;
    /// either may be null.
    /// </summary>
    public Sprite ToolBlockerSprite, BloodToolBlockerSprite;
    /// <summary>
    /// When true, Awake hides the HUD's left frame.
    /// </summary>
    public bool NoToolkit = false;
    public enum HOState
    {
        Empty,
        Flashlight,
        Finger,
        Blood,
        Magnifier,
        Item
    }

    /// <summary>
    /// Cached scene instance returned by HOMaster.
    /// </summary>
    protected static HOScreen _instance;
    protected HOState _state;
    protected HOIcon _heldItem;
    public int OriginalScreenWidth;
    public HOHud HUD;
    public String PreviousLocation;
    /// <summary>
    /// In-scene item currently held by the player; SetToEmptyState resets it and clears this field.
    /// </summary>
    private HOItem ScreenHeldItem;
    protected int LastScreenWidth, LastScreenHeight;
    /// <summary>
    /// Every HOIcon found at Awake, keyed by object name; names must be unique, since
    /// Dictionary.Add throws on a duplicate key.
    /// </summary>
    protected Dictionary<string, HOIcon> AllIcons;
    /// <summary>
    /// Names of taken items and of usable items that nothing needs any more; both are saved as
    /// semicolon-terminated lists.
    /// </summary>
    protected List<string> TakenItems = new List<string>();
    protected List<string> UsedItems = new List<string>();
    /// <summary>
    /// Items the player must find, in the order UpdateInventory offers them to the HUD.
    /// </summary>
    public List<HOItem> AllItems;
    /// <summary>
    /// AllItemsInScene holds every HOItem found at Awake; RemainingItems holds items whose icons
    /// have not yet been placed in the HUD.
    /// </summary>
    protected List<HOItem> AllItemsInScene, RemainingItems;
    protected Boolean IsFinished;

    public static GameObject PickEffectPrefab
    {
        get
        {
            return HOMaster.HUD.PickEffect;
        }
    }
    /// <summary>
    /// Found lazily and cached; stays null if the scene has no HOScreen.
    /// </summary>
    public static HOScreen HOMaster
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<HOScreen>();
            }
            return _instance;
        }
    }
    public HOState State
    {
        get
        {
            return _state;
        }
        set
        {
            // Clears the previous tool or item first; passing false keeps SetToEmptyState from
            // assigning State again and recursing into this setter.
            SetToEmptyState(false);
            _state = value;
            // Only Blood and Finger need extra work: they show their blocker and close any open
            // zoom.
            switch (value)
            {
                case HOState.Blood:
                    if (BloodToolBlockerSprite != null)
                        BloodToolBlockerSprite.Hidden = false;
                    GameMaster.CloseZoom();
                    break;
                case HOState.Finger:
                    if (ToolBlockerSprite != null)
                        ToolBlockerSprite.Hidden = false;
                    GameMaster.CloseZoom();
                    break;
            }
        }
    }
    public HOIcon HeldItem
    {
        get
        {
            return _heldItem;
        }
        set
        {
            _heldItem = value;
        }
    }
    /// <summary>
    /// An item with no icon logs an error but can still be taken; otherwise it can be taken only
    /// while its icon is in the HUD inventory.
    /// </summary>
    public bool CanBeTaken(HOItem item)
    {
        if (item.Icon == null)
        {
            Debug.LogError("item " + item.name + " doesn't have icon set!", item);
            return true;
        }
        return HUD.ItemInInventory(item.Icon);
    }

    /// <summary>
    /// Resets the HUD and any held in-screen item, then hides both blockers. With true it also sets
    /// State to Empty, and that setter runs this method once more with false.
    /// </summary>
    private void SetToEmptyState(bool setinteralstate = true)
    {
        HUD.SetEmptyState();
        if (ScreenHeldItem != null)
        {
            ScreenHeldItem.SetToEmptyState();
        }
        ScreenHeldItem = null;
        if (setinteralstate)
        {
            State = HOState.Empty;
        }
        if (ToolBlockerSprite != null)
            ToolBlockerSprite.Hidden = true;
        if (BloodToolBlockerSprite != null)
            BloodToolBlockerSprite.Hidden = true;
    }

    public void ReportZoomOpened()
    {
        // Every successful action resets the misclick counter.
        misClickCount = 0;
        SetToEmptyState(true);
    }

    public void ReportScreenUsablePicked(HOItem item)
    {
        misClickCount = 0;
        // State is set before ScreenHeldItem so that the setter's reset clears the previous
        // in-screen item, not the new one.
        State = HOState.Item;
        HeldItem = item.Icon;
        if (HeldItem == null)
        {
            Debug.LogError("Picked item without fake icon!!!");
        }
        ScreenHeldItem = item;
    }

    /// <summary>
    /// Retires a usable item once UsesLeft finds no untaken item still needing it: the item is
    /// recorded as used and is then either taken from the scene or removed from the HUD.
    /// </summary>
    protected void CheckRequiredItem(HOItem item)
    {
        if (!UsesLeft(item))
        {
            UsedItems.Add(item.name);
            if (item.ItemType == HOItem.HOItemType.UsableInScreen)
            {
                item.Take();
            }
            else
            {
                RemoveItem(item);
            }
        }
    }

    /// <summary>
    /// Called when an item is taken or used. Returns true for Usable items and for items whose icon
    /// is in the HUD. When usedItem is given, it returns false early without recording the item as
    /// taken.
    /// </summary>
    public bool ReportItemTaken(HOItem item, HOItem usedItem = null)
    {
        misClickCount = 0;
        bool addedItem = false;
        // Finger and Blood tools stay active between takes; any other state is reset.
        switch (State)
        {
            case HOState.Finger:
            case HOState.Blood:
                break;
            default:
                SetToEmptyState(true);
                break;
        }
        if (item.RequiredItem != null)
        {
            CheckRequiredItem(item.RequiredItem);
        }
        if (usedItem != null)
        {
            CheckRequiredItem(usedItem);
            return false;
        }
        // Only items in AllItems are recorded, so the saved Taken list holds only their names.
        if (AllItems.Contains(item))
        {
            TakenItems.Add(item.name);
        }

        if (item.ItemType == HOItem.HOItemType.Usable)
        {
            addedItem = true;
        }
        else
            if (item.Icon != null)
            {
                addedItem = HUD.ItemInInventory(item.Icon);
            }
        // Ends the scene when no item waits for a slot and every HUD slot is empty.
        if (RemainingItems.Count == 0 && HUD.IsEmpty)
        {
            FinishScene();
        }
        // Refills any slots the take may have freed.
        UpdateInventory();
        return addedItem;
    }
    /// <summary>
    /// After the pick finishes, a Usable item becomes usable in the HUD, and any other item loses
    /// its HUD icon.
    /// </summary>
    public void ReportPickingFinished(HOItem item)
    {
        if (item.ItemType == HOItem.HOItemType.Usable)
        {
            HUD.EnableUsableObject(item.Icon);
        }
        else
        {
            RemoveItem(item);
        }
        if (RemainingItems.Count == 0 && HUD.IsEmpty)
        {
            FinishScene();
        }
    }
    /// <summary>
    /// Removes the item's icon from the HUD and the item from RemainingItems, then refills the HUD
    /// when a slot is free. Returns whether the HUD held the icon.
    /// </summary>
    protected Boolean RemoveItem(HOItem item)
    {
        Boolean removed = false;
        if (item.Icon != null)
        {
            removed = HUD.RemoveItem(item.Icon.name);
        }
        RemainingItems.Remove(item);
        if (HUD.HasEmptySlot)
        {
            UpdateInventory();
        }

        return removed;
    }
    /// <summary>
    /// True while any untaken scene item still needs usableItem, either as its RequiredItem or for
    /// an assembly slot not yet enabled. AssemblyItems and AssemblyScreenItems are read as parallel
    /// arrays by index.
    /// </summary>
    protected Boolean UsesLeft(HOItem usableItem)
    {
        foreach (HOItem item in AllItemsInScene)
        {
            if (TakenItems.Contains(item.name))
                continue;
            if (item.Taken)
                continue;

            if (item.RequiredItem == usableItem)
            {
                return true;
            }
            for (int i = 0; i < item.AssemblyItems.Length; i++)
            {
                if (item.AssemblyItems[i] == usableItem &&
                    !item.AssemblyScreenItems[i].IsEnabled)
                    return true;
            }
        }
        return false;
    }

    protected override void Awake()
    {
        if (ToolBlockerSprite != null)
            ToolBlockerSprite.Hidden = true;
        if (BloodToolBlockerSprite != null)
            BloodToolBlockerSprite.Hidden = true;
        // Zero leaves the position as it is; otherwise the screen is centred. For example, a
        // project width of 1366 with OriginalScreenWidth 1024 puts it at x = 171.
        if (OriginalScreenWidth != 0)
        {
            int ScreenWidth = TortadexProjectSettings.Instance.ScreenWidth;
            float CenterX = 0.5f * (ScreenWidth - OriginalScreenWidth);
            transform.position = new Vector3(CenterX, 0, 0);
        }
        UnityEngine.Object hudPrefab = Resources.Load("HOHUD");
        GameObject HOGUI = Instantiate(hudPrefab) as GameObject;
        HUD = HOGUI.GetComponent<HOHud>();
        HUD.LeftFrame.gameObject.SetActive(!NoToolkit);
        AllIcons = new Dictionary<string, HOIcon>();
        HOIcon[] allIcons = FindObjectsOfType<HOIcon>();
        foreach (HOIcon icon in allIcons)
        {
            AllIcons.Add(icon.name, icon);
            icon.gameObject.SetActive(false);
        }
        // Captures every HOItem, whether in AllItems or not, for UsesLeft and QuitHOScene.
        HOItem[] itemsInScene = FindObjectsOfType<HOItem>();
        AllItemsInScene = new List<HOItem>(itemsInScene);

        base.Awake();
    }

    /// <summary>
    /// Marks the scene finished, so the next save writes only the Finished marker, and fires
    /// OnFinish on CustomScript if one is set.
    /// </summary>
    protected void FinishScene()
    {
        IsFinished = true;
        if (CustomScript != null)
        {
            CustomScript.FireEvent("OnFinish");
        }
    }

    /// <summary>
    /// Without forced, an open zoom is only closed and the scene stays, and the quit also waits
    /// while any item is being picked or a pick animation plays. With forced, these checks are
    /// skipped. The scene then loads PreviousLocation, or logs an error if it is empty.
    /// </summary>
    public void QuitHOScene(bool forced = false)
    {
        if (GameMaster.CurrentZoom != null)
        {
            GameMaster.CloseZoom();
            if (!forced)
            {
                return;
            }
        }
        if (!forced)
        {
            foreach (HOItem item in AllItemsInScene)
            {
                if (item.IsBeingPicked())
                {
                    return;
                }
            }
            if (PickedItemAnimation.IsPlaying)
            {
                return;
            }
        }
        if (String.IsNullOrEmpty(PreviousLocation))
        {
            Debug.LogError("no previous location set!!!");
            return;
        }
        GameMaster.LoadScene(PreviousLocation, true);
    }

    /// <summary>
    /// Setting true plays the misclick sound, blocks input through GameMaster and enables the HUD's
    /// black effect; setting false lifts the block and the effect.
    /// </summary>
    Boolean isMisClick
    {
        get
        {
            return _ismisClick;
        }
        set
        {
            if (value)
            {
                SoundManager.PlaySound(HUD.MisClickSound);
            }
            _ismisClick = value;
            GameMaster.Instance.CustomInputBlocker = value;
            HUD.BlackEffectEnabled = value;
        }
    }
    public float lastTimeClick = 0;
    int misClickCount = 0;
    Boolean _ismisClick = false;
    float misClickTimer = 0;
    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        switch (State)
        {
            // Finger and Blood clicks are ignored here, and Flashlight clicks only show a message.
            case HOState.Finger:
            case HOState.Blood:
                return;
            case HOState.Flashlight:
                GameMaster.ShowBlackBar(TextBase.GetText("HOSCREEN_02_G"));
                return;
        }
        // Any other click drops the held tool or item and may count toward the misclick penalty.
        SetToEmptyState(true);
        // The count grows only for a click within one second of the previous one. Slower clicks do
        // not reset it; only actions, opening a zoom and the penalty itself do.
        if (Time.realtimeSinceStartup - lastTimeClick < 1f)
        {
            misClickCount++;
        }
        lastTimeClick = Time.realtimeSinceStartup;
        // Difficulties other than Normal and Expert keep int.MaxValue, so the penalty never
        // triggers. On Expert, the sixth counted click raises the count to 6, which exceeds 5.
        int limit = int.MaxValue;
        switch (GameSettings.Difficulty)
        {
            case GameSettings.DifficultyType.Normal:
                limit = 10;
                break;
            case GameSettings.DifficultyType.Expert:
                limit = 5;
                break;
        }
        // The penalty lasts as long as the misclick sound: input stays blocked and the cursor
        // moves randomly until Update brings misClickTimer below zero.
        if (misClickCount > limit)
        {
            misClickCount = 0;
            lastTimeClick = 0;
            isMisClick = true;
            misClickTimer = HUD.MisClickSound.length;
            MouseCursor.Instance.StartRandomMovement(misClickTimer);
        }
    }

    /// <summary>
    /// Rebuilds RemainingItems from AllItems on every load, even without saved data. Used names are
    /// read before Taken names, because a taken Usable item goes back into the HUD only if it was
    /// not used.
    /// </summary>
    public override void OnCustomLoad(XMLNode objectNode)
    {
        RemainingItems = new List<HOItem>(AllItems);
        XMLNode HOsavesNode = objectNode.FindNode("HOSaves");
        if (HOsavesNode == null)
        {
            return;
        }
        // A finished scene is left at once through QuitHOScene.
        if (HOsavesNode.FindNode("Finished") != null)
        {
            IsFinished = true;
            Debug.LogWarning("Loading finished screen, this shouldn't happen!");
            QuitHOScene();
            return;
        }
        TakenItems = new List<string>();
        UsedItems = new List<string>();

        XMLNode UsedNode = HOsavesNode.FindNode("Used");
        if (UsedNode != null)
        {
            string Items = UsedNode.Content;
            // Each entry ends in ';', so splitting "a;b;" yields a trailing empty string, which is
            // skipped below.
            string[] itemArray = Items.Split(';');
            foreach (string item in itemArray)
            {
                if (String.IsNullOrEmpty(item))
                {
                    continue;
                }
                UsedItems.Add(item);
            }
        }

        XMLNode TakenNode = HOsavesNode.FindNode("Taken");
        if (TakenNode != null)
        {
            string Items = TakenNode.Content;
            string[] itemArray = Items.Split(';');
            foreach (string item in itemArray)
            {
                if (String.IsNullOrEmpty(item))
                {
                    continue;
                }
                TakenItems.Add(item);
                // FindItemById searches RemainingItems, so a name listed twice is not found the
                // second time and logs an error.
                HOItem hoitem = FindItemById(item);
                if (hoitem == null)
                {
                    Debug.LogError("Unknown taken item " + item);
                }
                else
                {
                    RemoveFromRemaining(item);
                    // A taken Usable item is restored to the HUD and made usable; any other taken
                    // item has its icon removed from the HUD.
                    if (hoitem.ItemType == HOItem.HOItemType.Usable)
                    {
                        if (!UsedItems.Contains(item))
                        {
                            if (!HUD.AddItem(hoitem.Icon))
                            {
                                Debug.LogError("Can't add usable item from the save!");
                            }
                            HUD.EnableUsableObject(hoitem.Icon);
                        }
                    }
                    else
                    {
                        HUD.RemoveItem(GetIconName(item));
                    }
                }
            }
        }
        // The HUD is refilled on the next Update rather than here.
        performInventoryUpdate = true;

    }

    /// <summary>
    /// Looks the name up in AllItems and returns null when it is absent or has no icon.
    /// </summary>
    string GetIconName(string itemName)
    {
        foreach (HOItem ho in AllItems)
        {
            if (ho.name == itemName)
            {
                if (ho.Icon == null)
                {
                    Debug.LogError("null icon " + itemName);
                    return null;
                }
                return ho.Icon.name;
            }
        }
        Debug.LogWarning("icon name not found!");
        return null;
    }

    protected override void Update()
    {
        if (performInventoryUpdate)
        {
            performInventoryUpdate = false;
            UpdateInventory();
        }
        base.Update();
        // A right click drops any held tool or item.
        if (State != HOState.Empty
                && InputManager.Instance.RightButtonPressed)
        {
            SetToEmptyState(true);
        }
        if (isMisClick)
        {
            misClickTimer -= Time.deltaTime;
            if (misClickTimer < 0)
            {
                isMisClick = false;
            }
        }
        // The LastScreen values start at zero, so this also runs on the first Update.
        if (Screen.width != LastScreenWidth || Screen.height != LastScreenHeight)
        {
            LastScreenHeight = Screen.height;
            LastScreenWidth = Screen.width;
            if (LeftEdgeTransform != null)
            {
                // Aligns the screen's right side with the window's right edge: the window's right
                // edge in scene units, minus the project width.
                float left = Screen.width;
                float ignored = 0;
                SceneCamera.Instance.FromScreenSpace(ref left, ref ignored);
                left -= TortadexProjectSettings.Instance.ScreenWidth;
                myTrans.position = new Vector3(left, 0, 0);
                // If that leaves LeftEdgeTransform past the window's left side, the screen shifts
                // right by the gap so the transform sits at the window's left edge instead.
                if (SceneCamera.Instance.ToScreenSpace(LeftEdgeTransform.position).x < 0)
                {
                    left = 0;
                    SceneCamera.Instance.FromScreenSpace(ref left, ref ignored);
                    myTrans.position -= new Vector3(LeftEdgeTransform.position.x - left, 0, 0);
                }
            }
        }
    }
    public Transform LeftEdgeTransform;
    public Boolean performInventoryUpdate = false;

    /// <summary>
    /// Moves items from RemainingItems into HUD slots in list order until AddItem fails. An item is
    /// skipped while its RequiredTakenItem is untaken, or when it is marked IsLastObject and the
    /// HUD is not empty. For [A, B marked last, C] with two free slots, A is added, B is skipped
    /// because A is now shown, and C is added.
    /// </summary>
    private void UpdateInventory()
    {
        int i = 0;
        while (RemainingItems.Count > 0 && i < RemainingItems.Count)
        {
            HOItem item = RemainingItems[i];
            // A single item without an icon stops the whole pass.
            if (item.Icon == null)
            {
                Debug.LogError("Item " + item.name + " doesnt have icon set!", item);
                return;
            }
            if (item.RequiredTakenItem != null &&
               !item.RequiredTakenItem.Taken)
            {
                i++;
                continue;
            }
            if (item.IsLastObject &&
                !HUD.IsEmpty)
            {
                i++;
                continue;
            }
            // On success i stays put, since RemoveAt shifts the next item into its place; a failed
            // add ends the pass.
            if (HUD.AddItem(item.Icon))
            {
                RemainingItems.RemoveAt(i);
            }
            else
            {
                return;
            }
        }
    }

    /// <summary>
    /// Searches only RemainingItems, so items already placed in the HUD are not found.
    /// </summary>
    private HOItem FindItemById(string id)
    {
        foreach (HOItem item in RemainingItems)
        {
            if (item.name == id)
            {
                return item;
            }
        }
        return null;
    }

    protected void RemoveFromRemaining(string id)
    {
        HOItem item = FindItemById(id);
        if (item == null)
        {
            Debug.LogError("Can't find item " + id);
            return;
        }
        RemainingItems.Remove(item);
    }

    /// <summary>
    /// Replaces any earlier HOSaves node. A finished scene stores only the Finished marker;
    /// otherwise each list is written as names each followed by ';', such as "a;b;".
    /// </summary>
    public override void OnCustomSave(XMLNode objectNode)
    {
        objectNode.DeleteNode("HOSaves");
        XMLNode HOsavesNode = objectNode.AddNode("HOSaves");
        if (IsFinished)
        {
            HOsavesNode.AddNode("Finished");
            return;
        }

        XMLNode TakenNode = HOsavesNode.AddNode("Taken");
        string Items = "";
        foreach (string item in TakenItems)
        {
            Items = Items + item + ";";
        }
        TakenNode.Content = Items;

        XMLNode UsedNode = HOsavesNode.AddNode("Used");
        Items = "";
        foreach (string item in UsedItems)
        {
            Items = Items + item + ";";
        }
        UsedNode.Content = Items;
    }

    /// <summary>
    /// Puts every item in AllItems back in the waiting list and refills the HUD; TakenItems and
    /// UsedItems are left as they are.
    /// </summary>
    public override void OnCustomScreenReset()
    {
        RemainingItems = new List<HOItem>(AllItems);
        UpdateInventory();

    }

    /// <summary>
    /// Decides whether an item can be hinted now. A taken item never can. An icon-less item can
    /// only when it is checked as a blocker, and an item whose icon is not in the HUD can only if
    /// it is UsableInScreen.
    /// </summary>
    protected bool CheckHint(HOItem item, bool checkBlocker = false)
    {
        if (item.Taken)
        {
            return false;
        }
        if (item.Icon == null &&
            !checkBlocker)
        {
            Debug.Log("blocker failed");
            return false;
        }
        if (item.Icon != null && !HUD.ItemInInventory(item.Icon) &&
            item.ItemType != HOItem.HOItemType.UsableInScreen)
        {
            return false;
        }
        // An untaken blocker must be a Blocker, Darkness or Enabler item that is itself hintable;
        // it is checked with checkBlocker set, so it need not have an icon.
        if (item.Blocker != null)
        {
            Debug.Log("Blocker for " + item.name);
            if (!item.Blocker.Taken)
            {
                if (item.Blocker.ItemType != HOItem.HOItemType.Blocker &&
                    item.Blocker.ItemType != HOItem.HOItemType.Darkness &&
                    item.Blocker.ItemType != HOItem.HOItemType.Enabler)
                {
                    return false;
                }
                if (!CheckHint(item.Blocker, true))
                {
                    Debug.Log("blocker failed");
                    return false;
                }
            }
        }
        // With a required item, the item is hintable only if that required item is usable in the
        // HUD or is a hintable UsableInScreen item.
        if (item.RequiredItem != null)
        {
            if (HUD.HasUsableItem(item.RequiredItem.Icon))
            {

                return true;
            }

            if (item.RequiredItem.ItemType == HOItem.HOItemType.UsableInScreen)
            {
                return CheckHint(item.RequiredItem);
            }
            return false;
        }
        // With assembly slots, the item is hintable only if the HUD holds a usable item for some
        // slot not yet enabled.
        if (item.AssemblyScreenItems.Length > 0)
        {
            for (int i = 0; i < item.AssemblyItems.Length; i++)
            {
                HOItem assemblyItem = item.AssemblyItems[i];
                if (item.AssemblyScreenItems[i].IsEnabled)
                    continue;

                if (HUD.HasUsableItem(assemblyItem.Icon))
                {
                    return true;
                }
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Points the hint at what the player must act on first. Returns false only when it points at
    /// the trigger of another zoom; otherwise it returns true, or the result for the blocker.
    /// </summary>
    protected bool ShowHint(HOItem item)
    {
        // The item is in a different zoom: hint its untaken blocker, or else the trigger that
        // opens that zoom.
        if (item.AssignedZoom != GameMaster.CurrentZoom)
        {
            if (item.Blocker != null && !item.Blocker.Taken)
            {
                return ShowHint(item.Blocker);
            }
            HOZoom zoom = item.AssignedZoom.GetComponent<HOZoom>();
            ScreenObject zoomTrigger = zoom.ZoomTrigger;
            Debug.Log("Showing zoom for item " + item.name, item);
            GameMaster.ShowHintOnObject(zoomTrigger);
            return false;
        }
        if (item.Blocker != null && !item.Blocker.Taken)
        {
            return ShowHint(item.Blocker);
        }
        // Items found with a tool are highlighted together with the HUD tool of the matching type.
        switch (item.ItemType)
        {
            case HOItem.HOItemType.Blood:
                GameMaster.ShowHintOnObjects(item, HUD.GetTool(HOTool.HOToolType.Blood));
                return true;
            case HOItem.HOItemType.Darkness:
                GameMaster.ShowHintOnObjects(item, HUD.GetTool(HOTool.HOToolType.Flashlight));
                return true;
            case HOItem.HOItemType.Fingerprint:
                GameMaster.ShowHintOnObjects(item, HUD.GetTool(HOTool.HOToolType.Fingerprint));
                return true;
        }
        // A required item is shown next to the target: as the scene object if it is
        // UsableInScreen, otherwise as its HUD slot.
        if (item.RequiredItem != null)
        {
            if (item.RequiredItem.ItemType == HOItem.HOItemType.UsableInScreen)
            {
                GameMaster.ShowHintOnObjects(item, item.RequiredItem);
            }
            else
            {
                HOItemSlot slot = HUD.GetByIcon(item.RequiredItem.Icon);
                if (slot == null)
                {
                    Debug.LogError("FATAL");
                }
                GameMaster.ShowHintOnObjects(item, slot);
            }
            return true;
        }
        // For assembly, the first unfilled slot whose usable item the HUD holds is paired with
        // that item's HUD slot.
        if (item.AssemblyScreenItems.Length > 0)
        {
            for (int i = 0; i < item.AssemblyItems.Length; i++)
            {
                HOItem assemblyItem = item.AssemblyItems[i];
                if (item.AssemblyScreenItems[i].IsEnabled)
                    continue;

                if (HUD.HasUsableItem(assemblyItem.Icon))
                {
                    GameMaster.ShowHintOnObjects(item, HUD.GetByIcon(assemblyItem.Icon));
                    return true;
                }
            }
        }
        // Otherwise the item itself is highlighted.
        GameMaster.ShowHintOnObject(item);
        return true;
    }

    /// <summary>
    /// Hints the first hintable item, checking ZoomItems inside an open zoom or AllItems otherwise.
    /// When nothing in the open zoom qualifies, the zoom is closed and the search runs again. If
    /// nothing is found anywhere, it logs an error and returns false.
    /// </summary>
    public bool ShowHint()
    {
        if (GameMaster.CurrentZoom != null)
        {
            HOZoom zoom = GameMaster.CurrentZoom.GetComponent<HOZoom>();
            HOItem[] items = zoom.ZoomItems;
            foreach (HOItem item in items)
            {
                if (CheckHint(item))
                {
                    return ShowHint(item);
                }
            }
            GameMaster.CloseZoom();
            return ShowHint();
        }
        else
        {
            foreach (HOItem item in AllItems)
            {
                if (CheckHint(item))
                {
                    return ShowHint(item);
                }
            }
        }
        Debug.LogError("NO HINT FOUND!!!!");
        return false;
    }

    /// <summary>
    /// Marks every zoom trigger in the scene and returns how many were marked.
    /// </summary>
    public int ShowZoomLocations()
    {
        HOZoomTrigger[] hoZooms = FindObjectsOfType<HOZoomTrigger>();
        int result = 0;
        foreach (HOZoomTrigger zoom in hoZooms)
        {
            result++;
            zoom.MarkPosition();
        }
        return result;
    }
}
