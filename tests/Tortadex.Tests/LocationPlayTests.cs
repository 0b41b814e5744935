/*
 * These xUnit tests exercise point-and-click play in locations: hover and click events, input
 * blocking, scene transitions, picking items, the inventory bar, held items, item close-up scenes
 * and zooms. Each test calls Reset, builds a level from a script and a callback that places
 * objects, and then drives the game only through simulated mouse, keyboard and elapsed time. The
 * tests then assert on the texts the script logged, the cursor state, the inventory and clue
 * state, the save XML and which level is loaded. The small helpers above the tests share that
 * setup.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Builders;

// Location play: point and click, walking, picking, the inventory bar, item scenes, zooms.
// Levels are built as their scenes hold them; the items, clue and texts come from Data/Location/Resources.
public class LocationPlayTests
{
    /// <summary>
    /// Builds a location level with Game.Location from a script and an object-placing callback,
    /// then advances 0.6 s of game time before returning its ScreenMaster. Tests that check the
    /// load block itself call Game.Location directly and skip this wait.
    /// </summary>
    static ScreenMaster Loc(string name, string script, Action<ScreenMaster> content)
    {
        ScreenMaster s = Game.Location(name, script, content);
        Game.Seconds(0.6f); // input is blocked for 0.5 s after a scene load
        return s;
    }

    /// <summary>
    /// Restores the game from the Location data set. Every test starts here so that inventory,
    /// clue, save and level state from an earlier test do not carry over.
    /// </summary>
    static void Reset() { Game.Reset(Game.Data("Location")); }

    /// <summary>
    /// Reads GameMaster.Instance on every access rather than caching it.
    /// </summary>
    static GameMaster GM { get { return GameMaster.Instance; } }

    // The texts the script's Log command printed, in order.
    static string[] Said()
    {
        // Only log lines with this exact prefix count, and Substring(18) drops exactly those 18
        // characters. For example, "Log: Unknown text enter" yields "enter", and all other log
        // output is ignored.
        return Game.Log.Where(l => l.StartsWith("Log: Unknown text ")).Select(l => l.Substring(18)).ToArray();
    }

    /// <summary>
    /// Puts the cursor on the named object's screen point, which must exist. It then runs two
    /// frames so that hover handling (enter event, cursor type, caption) is done before the caller
    /// asserts.
    /// </summary>
    static void Mouse(string name)
    {
        Engine.SetMousePosition(Program.ScreenPointOf(name).Value);
        Game.Frames(2);
    }

    static string Save()
    {
        // Returns the raw save XML from persistentDataPath, and the tests match substrings in it
        // instead of parsing it.
        return File.ReadAllText(Path.Combine(Application.persistentDataPath, "save_Amanda.xml"));
    }

    [Fact]
    public void ObjectUnderMouseGetsEventsCursorAndName()
    {
        Reset();
        // Each mouse handler logs its own event name, so Said() records the exact order in which
        // the events fired.
        Loc("LocA", "Object Door\n\tOnMouseEnter\n\t\tLog enter\n\tOnMouseExit\n\t\tLog exit\n\tOnMouseDown\n\t\tLog down\n\tOnMouseUp\n\t\tLog up\n\tOnClick\n\t\tLog click\n", s =>
        {
            ScreenObject door = AddSpriteObject<ScreenObject>("Door", s.transform, 100, 700, 200, 300, true);
            door.CursorType = MouseCursor.MouseCursorType.Hand;
            // This name ID resolves to the caption "Old door" through the location texts.
            door.ScriptSetNameID = "OBJ_door";
        });
        Mouse("Door");
        // Hovering alone fires OnMouseEnter and nothing else.
        Assert.Equal(new[] { "enter" }, Said());
        Assert.Equal(MouseCursor.MouseCursorType.Hand, MouseCursor.Instance.CurrentType);
        Assert.Equal("Old door", MouseCursor.Instance.MouseCursorMessage);
        // Press and release each get two frames, and the release yields both "up" and then
        // "click", so the click comes after the up.
        Engine.SetMouseButton(0, true);
        Game.Frames(2);
        Engine.SetMouseButton(0, false);
        Game.Frames(2);
        Assert.Equal(new[] { "enter", "down", "up", "click" }, Said());
        // This point has no object under it, so the door gets OnMouseExit, the cursor falls back
        // to Normal and the caption is cleared.
        Engine.SetMousePosition(new Vector3(1000, 800, 0));
        Game.Frames(2);
        Assert.Equal("exit", Said().Last());
        Assert.Equal(MouseCursor.MouseCursorType.Normal, MouseCursor.Instance.CurrentType);
        Assert.Equal("", MouseCursor.Instance.MouseCursorMessage);
    }

    [Fact]
    public void InputIsBlockedAfterLoadWhileAnEventWaitsAndWhileAZoomOpens()
    {
        Reset();
        // Game.Location is called directly, without Loc's wait, so the first click below still
        // lands inside the load block.
        Game.Location("LocA", ZoomScript + "Object Door\n\tOnClick\n\t\tLog click\n\t\tWaitSeconds 1\n\t\tLog done\n", s =>
        {
            AddSpriteObject<ScreenObject>("Door", s.transform, 1400, 700, 200, 300, true).CursorType = MouseCursor.MouseCursorType.Hand;
            Desk(s);
        });
        Game.Click("Door"); // within 0.5 s of the load
        Assert.Empty(Said());
        // After half a second more the block has lapsed. The click then runs OnClick, which logs
        // and then waits one second.
        Game.Seconds(0.5f);
        Game.Click("Door");
        Assert.Equal(new[] { "click" }, Said());
        // While WaitSeconds is pending, the script VM reports a blocking action and the cursor
        // drops to Normal. The next click is therefore ignored and Said() keeps one entry.
        Assert.True(GameCommands.VM.PendingBlockingAction);
        Assert.Equal(MouseCursor.MouseCursorType.Normal, MouseCursor.Instance.CurrentType);
        Game.Click("Door");
        Assert.Equal(new[] { "click" }, Said());
        // After one second the handler finishes with "done", and the Hand cursor returns because
        // the mouse is still over the door.
        Game.Seconds(1);
        Assert.Equal(new[] { "click", "done" }, Said());
        Assert.Equal(MouseCursor.MouseCursorType.Hand, MouseCursor.Instance.CurrentType);

        // OnZoomOpen logs "open" at once. While the zoom is still opening, the door click is
        // dropped, and half a second later clicks reach the door again.
        Game.Click("Desk");
        Assert.True(GameMaster.CurrentZoom.IsZooming);
        Game.Click("Door");
        Assert.Equal(new[] { "click", "done", "open" }, Said());
        Game.Seconds(0.5f);
        Game.Click("Door");
        Assert.Equal("click", Said().Last());
    }

    [Fact]
    public void TransitionFadesSavesLoadsNextLevelAndRemembersPrevious()
    {
        Reset();
        // LocB must be registered before the transition fires so that there is a level to load.
        // Its sign's ReturnToPrevious goes back to whatever LastLocation holds.
        Engine.RegisterLevel("LocB", Levels.Location("LocB", "Object Sign\n\tOnClick\n\t\tReturnToPrevious\n", s =>
            AddSpriteObject<ScreenObject>("Sign", s.transform, 600, 600, 200, 200, true)));
        Loc("LocA", null, s =>
        {
            Transition exit = AddSpriteObject<Transition>("Exit", s.transform, 1400, 700, 200, 400, true);
            exit.TransitionScene = "LocB";
            exit.CursorType = MouseCursor.MouseCursorType.Up;
            exit.NameID = "SCENEWALK_LocB"; // the scene's name ID: the caption still shows
        });
        Mouse("Exit");
        Assert.Equal(MouseCursor.MouseCursorType.Up, MouseCursor.Instance.CurrentType);
        Assert.Equal("To the yard", MouseCursor.Instance.MouseCursorMessage);
        // The click writes the save at once, before any fade, with the current scene recorded as
        // SCENELocA.
        Game.Click("Exit");
        Assert.Contains("<CurrentScene>SCENELocA</CurrentScene>", Save());
        Game.Seconds(0.3f);
        Assert.InRange(GM.AdventureHUD.PostSceneAlpha, 0.5f, 0.9f); // fading to black
        Assert.Equal("LocA", Application.loadedLevelName);
        // After the fade the next level replaces LocA, and LastLocation keeps LocA so that
        // ReturnToPrevious can go back to it.
        Game.Seconds(1);
        Assert.Equal("LocB", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("Sign"));
        Assert.Equal("LocA", GameMaster.LastLocation);
        Game.Click("Sign");
        Game.Seconds(1);
        Assert.Equal("LocA", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("Exit"));
    }

    [Fact]
    public void TransitionCommandAndPreviousTransition()
    {
        Reset();
        // Both levels get a PreviousTransition named Back, so the same object type is tested
        // before and after there is a previous location.
        Engine.RegisterLevel("LocB", Levels.Location("LocB", null, s =>
            AddSpriteObject<PreviousTransition>("Back", s.transform, 100, 900, 300, 100, true)));
        Loc("LocA", "Object Gate\n\tOnClick\n\t\tTransition LocB\n", s =>
        {
            AddSpriteObject<ScreenObject>("Gate", s.transform, 600, 600, 100, 100, true);
            AddSpriteObject<PreviousTransition>("Back", s.transform, 100, 900, 300, 100, true);
        });
        Game.Click("Back"); // nowhere to return to yet: no save
        Game.Seconds(1);
        // With no previous location, the game logs the failure and stays in LocA.
        Assert.True(Game.Logged("Unknown last location"));
        Assert.Equal("LocA", Application.loadedLevelName);

        Game.Click("Gate");
        Game.Seconds(1);
        Assert.Equal("LocB", Application.loadedLevelName);
        // The PreviousTransition shows the caption "Back" on hover even though no name ID was set
        // for it.
        Mouse("Back");
        Assert.Equal("Back", MouseCursor.Instance.MouseCursorMessage);
        Game.Click("Back");
        Game.Seconds(1);
        Assert.Equal("LocA", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("Gate"));
    }

    [Fact]
    public void PickableItemGoesToInventoryIconFliesToItsSlot()
    {
        Reset();
        Loc("LocA", null, s =>
        {
            PickableItem key = AddSpriteObject<PickableItem>("Key", s.transform, 300, 400, 80, 40, true);
            key.ObjectID = "key";
        });
        GM.AdventureHUD.HudLocked = true;
        // The click removes the pickable's object, adds the item, fills the first slot and starts
        // the flying icon.
        Game.Click("Key");
        Assert.Null(GameObject.Find("Key"));
        Assert.True(GameMaster.HasItem("key"));
        InventorySlot slot = GM.InventoryHUD.Slots[0];
        Assert.Equal("key", slot.CurrentItem.ItemID);
        Assert.True(PickedItemAnimation.IsPlaying);
        Assert.False(slot.IsEnabled); // hidden until the icon arrives
        // Four seconds is enough for the flight to end. The icon's last position lies within 5
        // units of the slot, and the slot is shown again.
        Game.Seconds(4);
        Assert.False(PickedItemAnimation.IsPlaying);
        Assert.True(slot.IsEnabled);
        PickedItemAnimation ani = UnityEngine.Object.FindObjectOfType<PickedItemAnimation>();
        Assert.True(Vector2.Distance(ani.transform.position, slot.Position) < 5);
        // Forces a save write so that the picked item's ID and the reported hint action can be
        // read from the file.
        GameMaster.UpdateSaveGame();
        Assert.Contains("<ID>key</ID>", Save());
        Assert.Contains("<Used>Pick_key;</Used>", Save()); // the hint action is reported
    }

    [Fact]
    public void StacksLimitsCluesCollectiblesAndRemoval()
    {
        Reset();
        // Box runs several picks and a removal in one OnClick, and Purse adds coins quietly.
        // Footprint is a clue and Coin is a collectible, both placed as pickables.
        Loc("LocA", "Object Box\n\tOnClick\n\t\tPickItem coin 5\n\t\tRemoveItem coin 4\n\t\tPickItem key\n\t\tPickItem key\n\t\tPickItem bogus\nObject Purse\n\tOnClick\n\t\tPickItemQuiet coin 4\n", s =>
        {
            AddSpriteObject<ScreenObject>("Box", s.transform, 600, 600, 100, 100, true);
            AddSpriteObject<ScreenObject>("Purse", s.transform, 800, 600, 100, 100, true);
            PickableItem clue = AddSpriteObject<PickableItem>("Footprint", s.transform, 300, 400, 80, 40, true);
            clue.ObjectID = "footprint";
            clue.IsClue = true;
            AddSpriteObject<PickableItem>("Coin", s.transform, 900, 400, 40, 40, true).IsCollectible = true;
        });
        Game.Click("Box");
        // 5 coins: stacks of 3 and 2; 4 removed, newest first: 1 left; the unique key once; bogus refused
        Assert.Equal(new[] { "coin1", "key1" }, GM.Inventory.Items.Select(i => i.ItemID + i.Count));
        Assert.True(Game.Logged("bogus is not valid inventory item type!"));
        Assert.DoesNotContain(Game.Log, l => l.StartsWith("Exception")); // two picks in one event
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<PickedItemAnimation>().Length); // coin and key fly at once
        // The first stack holds 1 coin, so 2 of the 4 fill it to 3. The other 2 start a new stack
        // after the key: coin3, key1, coin2.
        Game.Click("Purse"); // fills the first stack up to 3, then a new stack
        Assert.Equal(new[] { "coin3", "key1", "coin2" }, GM.Inventory.Items.Select(i => i.ItemID + i.Count));
        // The null-conditional makes an empty slot fail the equality check instead of throwing.
        Assert.Equal("coin", GM.InventoryHUD.Slots[2].CurrentItem?.ItemID);

        // A clue goes to GM.Clues as unassigned for Chapter1, not to the inventory.
        Game.Click("Footprint");
        Assert.True(GM.Clues.HasClue("footprint"));
        Assert.Equal(1, GM.Clues.GetUnassignedClueCount("Chapter1"));
        Assert.Null(GameObject.Find("Footprint"));
        // A collectible only raises CollectibleCount and shows the blackbar message, and Frames(2)
        // lets the text update. The inventory count stays 3, so neither the clue nor the
        // collectible was added.
        Game.Click("Coin");
        Game.Frames(2);
        Assert.Equal(1, GM.CollectibleCount);
        Assert.Equal("You found a collectible!", GameObject.Find("BlackbarText").GetComponent<ScreenText>().Text);
        Assert.Equal(3, GM.Inventory.Count);
    }

    [Fact]
    public void InventoryBarPagesHoldsAndUsesItems()
    {
        Reset();
        // 21 coins at 3 per stack make 7 stacks, and with the key that gives 8 entries for the
        // bar.
        Loc("LocA", "Object Box\n\tOnClick\n\t\tPickItem coin 21\n\t\tPickItem key\nObject Chest\n\tOnItemUse\n\t\tkey\n\t\t\tLog opened\n", s =>
        {
            AddSpriteObject<ScreenObject>("Box", s.transform, 600, 600, 100, 100, true);
            AddSpriteObject<ScreenObject>("Chest", s.transform, 900, 600, 100, 100, true);
            AddSpriteObject<ScreenObject>("Wall", s.transform, 1200, 600, 100, 100, true);
        });
        GM.AdventureHUD.HudLocked = true;
        Game.Click("Box");
        Game.Seconds(4);
        InventorySlot[] slots = GM.InventoryHUD.Slots;
        // 7 stacks of 3 coins and the key: the bar scrolled to show the key in the last slot
        Assert.Equal("key", slots[6].CurrentItem.ItemID);
        Assert.Equal(3, ((InventoryItemInstance)slots[0].CurrentItem).Count);
        Assert.All(slots, slot => Assert.True(slot.IsEnabled)); // every coin stack shows once its icon has landed
        // LeftMove shifts the view one entry back, so the last slot shows a coin stack. RightMove
        // restores the key.
        Game.Click("LeftMove");
        Assert.Equal("coin", slots[6].CurrentItem.ItemID);
        Game.Click("RightMove");
        Assert.Equal("key", slots[6].CurrentItem.ItemID);
        // Slot names are 1-based, so Slot7 is slots[6]. Hovering it writes the item's display name
        // into the slot's text.
        Mouse("Slot7");
        Assert.Equal("Key", GameObject.Find("Slot7").GetComponentInChildren<ScreenText>().Text);

        // Clicking a slot picks up its item, and the slot hides while the item is held. Using it
        // on Chest then runs the script's key branch.
        Game.Click("Slot7");
        Assert.Equal("key", GameMaster.HeldItemID);
        Assert.False(slots[6].IsEnabled);
        Game.Click("Chest");
        Assert.Equal(new[] { "opened" }, Said());

        Game.Click("Slot1");
        Assert.Equal("coin", GameMaster.HeldItemID);
        // Wall has no OnItemUse, so using an item there shows the blackbar refusal and drops the
        // item.
        Game.Click("Wall");
        Game.Frames(2);
        Assert.Equal("That doesn't work here.", GameObject.Find("BlackbarText").GetComponent<ScreenText>().Text);
        Assert.Null(GameMaster.HeldItemID);

        Game.Click("Slot1");
        Assert.Equal("coin", GameMaster.HeldItemID);
        // A click with button index 1, even over the chest, releases the held coin, and its slot
        // shows again.
        Game.ClickAt(Program.ScreenPointOf("Chest").Value, 1);
        Assert.Null(GameMaster.HeldItemID);
        Assert.True(slots[0].IsEnabled);
    }

    [Fact]
    public void HeldItemSwitchesDefaultBranchAndDropPaths()
    {
        Reset();
        // The default branch of OnItemUse runs for any held item that no named branch matches.
        Loc("LocA", "Object Box\n\tOnClick\n\t\tPickItem key\n\t\tPickItem coin\nObject Chest\n\tOnItemUse\n\t\tkey\n\t\t\tLog opened\n\t\tdefault\n\t\t\tLog nope\n", s =>
        {
            AddSpriteObject<ScreenObject>("Box", s.transform, 600, 600, 100, 100, true);
            AddSpriteObject<ScreenObject>("Chest", s.transform, 900, 600, 100, 100, true);
            AddSpriteObject<Transition>("Exit", s.transform, 1400, 700, 200, 400, true).TransitionScene = "LocB";
        });
        GM.AdventureHUD.HudLocked = true;
        // With this flag set, played sounds appear in the log as "Playing sound" lines, which are
        // counted below.
        SoundManager.ReportPlayedSounds = true;
        GM.ItemReleaseSound = Game.Clip("Release");
        Game.Click("Box");
        Game.Seconds(4);
        InventorySlot[] slots = GM.InventoryHUD.Slots;
        Game.Click("Slot1");
        // Clicking another slot while holding the key swaps the held item. The key's slot shows
        // again and the coin's slot hides.
        Game.Click("Slot2"); // the key goes back to its slot
        Assert.Equal("coin", GameMaster.HeldItemID);
        Assert.True(slots[0].IsEnabled);
        Assert.False(slots[1].IsEnabled);
        Game.Click("Chest");
        Assert.Equal(new[] { "nope" }, Said());

        // The return area puts the held item back in its slot and plays the release sound.
        Game.Click("InventoryReturnArea");
        Assert.Null(GameMaster.HeldItemID);
        Assert.True(slots[1].IsEnabled);
        Game.Click("Slot1");
        // Clicking an empty spot also drops the item with the release sound.
        Game.ClickAt(new Vector3(300, 700, 0)); // nothing there
        Assert.Null(GameMaster.HeldItemID);
        Game.Click("Slot1");
        Game.Click("Exit"); // drops the item, stays
        Assert.Null(GameMaster.HeldItemID);
        Assert.Equal(2, Game.Log.Count(l => l.Contains("Playing sound Release"))); // return area, empty spot; the exit drops it silently
        // The exit click did not start a transition, so a second later the level is still LocA.
        Game.Seconds(1);
        Assert.Equal("LocA", Application.loadedLevelName);
    }

    // The close-up scene of the item "letter" (InventoryItem.ObjectScene), a prefab asset: a seal that a click removes,
    // a stamp that walks to LocB.
    static void LetterWithScene()
    {
        // Registering the prefab makes Resources.Load of this path return the built screen. Seal
        // and Stamp give the item scene one object to disable and one to leave by.
        Engine.RegisterPrefab("ItemScenes/Item_letter", () =>
        {
            ScreenMaster s = Levels.BuildScreen("Item_letter", "Object Seal\n\tOnClick\n\t\tDisable self\nObject Stamp\n\tOnClick\n\t\tTransition LocB\n");
            s.gameObject.AddComponent<ItemScene>();
            AddSpriteObject<ScreenObject>("Seal", s.transform, 700, 600, 100, 100, true, -10);
            AddSpriteObject<ScreenObject>("Stamp", s.transform, 900, 600, 100, 100, true, -10);
            return s.gameObject;
        });
        GameObject prefab = (GameObject)Resources.Load("ItemScenes/Item_letter", typeof(GameObject));
        // Setting ObjectScene on the letter's inventory data makes a click on its slot open this
        // scene instead of holding the item.
        TortadexProjectSettings.GetInventoryData("letter").ObjectScene = prefab.GetComponent<ItemScene>();
    }

    [Fact]
    public void ItemSceneOpensOnZoomLayerSavesAndCloses()
    {
        Reset();
        LetterWithScene();
        Loc("LocA", "Object Box\n\tOnClick\n\t\tPickItem letter\n", s => AddSpriteObject<ScreenObject>("Box", s.transform, 600, 600, 100, 100, true));
        GM.AdventureHUD.HudLocked = true;
        Game.Click("Box");
        Game.Seconds(4);
        // An item with an ObjectScene opens that scene rather than becoming held, and the screen
        // name switches to the ITEMSCENE_ form.
        Game.Click("Slot1");
        GameObject scene = GameObject.Find("Item_letter");
        Assert.NotNull(scene);
        Assert.Null(GameMaster.HeldItemID);
        Assert.Equal("ITEMSCENE_Item_letter", GameMaster.CurrentScreenName);
        // The scene's objects start on InvisibleLayer and move to ZoomLayer once the opening has
        // run. By then the zoom camera and the close button are on.
        Assert.Equal(LayerMask.NameToLayer("InvisibleLayer"), GameObject.Find("Seal").layer);
        Game.Seconds(0.3f);
        Assert.Equal(LayerMask.NameToLayer("ZoomLayer"), GameObject.Find("Seal").layer);
        Assert.True(SceneCamera.Instance.ZoomCamera.enabled);
        Assert.True(GM.AdventureHUD.ItemSceneClose.IsEnabled);
        Game.Click("Seal");
        Game.Seconds(0.5f);
        Assert.Null(GameObject.Find("Seal"));

        // Closing destroys the scene instance, turns off the zoom camera and stays in LocA. The
        // save records the seal's state under a key built from the scene and object names.
        Game.Click("ItemSceneClose");
        Assert.Null(GameObject.Find("Item_letter"));
        Assert.False(SceneCamera.Instance.ZoomCamera.enabled);
        Assert.Equal("LocA", Application.loadedLevelName);
        Assert.Contains("<SCENE_Item_letter_Seal>", Save());
        // Reopening builds the scene again from the prefab, but the saved state keeps the seal
        // removed.
        Game.Click("Slot1"); // opened again, the seal stays removed
        Game.Seconds(0.3f);
        Assert.NotNull(GameObject.Find("Item_letter"));
        Assert.Null(GameObject.Find("Seal"));
    }

    [Fact]
    public void ItemSceneLeftByATransitionKeepsItsProgress()
    {
        Reset();
        LetterWithScene();
        Engine.RegisterLevel("LocB", Levels.Location("LocB", null, null));
        Loc("LocA", "Object Box\n\tOnClick\n\t\tPickItem letter\n", s => AddSpriteObject<ScreenObject>("Box", s.transform, 600, 600, 100, 100, true));
        GM.AdventureHUD.HudLocked = true;
        Game.Click("Box");
        Game.Seconds(4);
        Game.Click("Slot1");
        Game.Seconds(0.3f);
        // The seal and the stamp are clicked back to back. The seal's removal still reaches the
        // save after the stamp's transition has closed the item scene.
        Game.Click("Seal");
        Game.Click("Stamp");
        Game.Seconds(1);
        Assert.Equal("LocB", Application.loadedLevelName);
        Assert.Null(GameObject.Find("Item_letter"));
        Assert.False(GM.AdventureHUD.ItemSceneClose.IsEnabled);
        Assert.Contains("<SCENE_Item_letter_Seal>", Save());
    }

    /// <summary>
    /// Logs "open" and "close" for the desk zoom. Other scripts are appended to it so that Said()
    /// shows zoom events together with object events.
    /// </summary>
    const string ZoomScript = "Zoom DeskZoom\n\tOnZoomOpen\n\t\tLog open\n\tOnZoomClose\n\t\tLog close\n";

    /// <summary>
    /// Builds a ZoomView that starts inactive, a ZoomCloser inside it and a ZoomTrigger named Desk
    /// that points at it. Tests click Desk to open the view.
    /// </summary>
    static ZoomView Desk(ScreenMaster s)
    {
        ZoomView zoom = AddSpriteObject<ZoomView>("DeskZoom", s.transform, 400, 800, 900, 600, false, -5);
        AddSpriteObject<ZoomCloser>("DeskCloser", zoom.transform, 1250, 800, 50, 50, true, -6);
        AddSpriteObject<ZoomTrigger>("Desk", s.transform, 100, 300, 200, 200, true).Zoom = zoom;
        return zoom;
    }

    [Fact]
    public void ZoomTriggerOpensCloseUpWithFrameCloserClosesIt()
    {
        Reset();
        ZoomView zoom = null;
        Loc("LocA", ZoomScript, s => zoom = Desk(s));
        Assert.False(zoom.gameObject.activeSelf);
        // Opening activates the view, makes it CurrentZoom, binds it to the shared ZoomFrameHUD,
        // shows the frame area, enables the zoom camera and fires OnZoomOpen within the same
        // click.
        Game.Click("Desk");
        Assert.True(zoom.gameObject.activeSelf);
        Assert.Same(zoom, GameMaster.CurrentZoom);
        Assert.Same(GM.ZoomFrameHUD, zoom.Frame);
        Assert.False(GM.ZoomFrameHUD.ZoomArea.Hidden);
        Assert.True(SceneCamera.Instance.ZoomCamera.enabled);
        Assert.Equal(new[] { "open" }, Said());
        // The wait lets the opening finish, because clicks made while a zoom is opening are
        // dropped.
        Game.Seconds(0.5f);
        Game.Click("DeskCloser");
        Assert.Equal(new[] { "open", "close" }, Said());
        Assert.Null(GameMaster.CurrentZoom);
        Assert.True(GM.ZoomFrameHUD.ZoomArea.Hidden);
        Assert.False(SceneCamera.Instance.ZoomCamera.enabled);
        // CurrentZoom, the frame and the camera clear at once, but the view object deactivates
        // only after a further half second.
        Game.Seconds(0.5f);
        Assert.False(zoom.gameObject.activeSelf);
    }

    [Fact]
    public void ZoomCommandsDelayedCloseButtonAndFramelessZoom()
    {
        Reset();
        ZoomView desk = null, shelf = null;
        // Lamp opens the desk by command, Pen closes it after a delay and Ink closes it at once.
        // Pen, Ink and CloseButton are children of the desk zoom, so they can be clicked only
        // while it is open.
        Loc("LocA", ZoomScript + "Object Lamp\n\tOnClick\n\t\tOpenZoom DeskZoom\nObject Pen\n\tOnClick\n\t\tDelayedCloseZoom\nObject Ink\n\tOnClick\n\t\tCloseZoom\n", s =>
        {
            desk = Desk(s);
            AddSpriteObject<ScreenObject>("Lamp", s.transform, 1400, 700, 100, 100, true);
            AddSpriteObject<ScreenObject>("Pen", desk.transform, 500, 700, 100, 100, true, -6);
            AddSpriteObject<ScreenObject>("Ink", desk.transform, 700, 700, 100, 100, true, -6);
            AddButton<CloseZoomButton>("CloseButton", desk.transform, 1100, 300, 100, 50, -6);
            shelf = AddSpriteObject<ZoomView>("ShelfZoom", s.transform, 400, 800, 900, 600, false, -5);
            shelf.DontShowFrame = true;
            AddSpriteObject<ZoomTrigger>("Shelf", s.transform, 1400, 400, 100, 100, true).Zoom = shelf;
        });
        Game.Click("Lamp");
        Assert.Same(desk, GameMaster.CurrentZoom);
        Game.Seconds(0.5f);
        Game.Click("Pen");
        Game.Seconds(1.2f);
        Assert.Same(desk, GameMaster.CurrentZoom); // closes 1.7 s after
        Game.Seconds(0.5f);
        Assert.Null(GameMaster.CurrentZoom);
        Assert.Equal(new[] { "open", "close" }, Said());

        Game.Click("Lamp");
        Game.Seconds(0.5f);
        Game.Click("Ink");
        Assert.Null(GameMaster.CurrentZoom);
        Game.Click("Lamp");
        Game.Seconds(0.5f);
        Game.Click("CloseButton");
        Assert.Null(GameMaster.CurrentZoom);
        // Three open and close pairs were logged: the Pen, Ink and CloseButton rounds.
        Assert.Equal(6, Said().Length);

        Game.Click("Shelf"); // no frame for this one
        Assert.Same(shelf, GameMaster.CurrentZoom);
        Assert.True(GM.ZoomFrameHUD.ZoomArea.Hidden);
        Game.Seconds(0.5f);
        // Clicking another trigger while a zoom is open closes the shelf and opens the desk. The
        // frame area shows again because the desk zoom uses a frame.
        Game.Click("Desk"); // closes the shelf, opens the desk
        Assert.Same(desk, GameMaster.CurrentZoom);
        Assert.False(shelf.gameObject.activeSelf);
        Assert.False(GM.ZoomFrameHUD.ZoomArea.Hidden);
    }

    [Fact]
    public void EscapeClosesTheZoomOfAnHOScreen()
    {
        Reset();
        ZoomView zoom = null;
        // The level holds an HOScreen spanning the view next to the desk zoom, and Escape closes
        // the open zoom, which fires OnZoomClose.
        Loc("HO_Room", ZoomScript, s =>
        {
            AddSpriteObject<HOScreen>("HO", s.transform, 0, 960, 1706, 960, true, 100);
            zoom = Desk(s);
        });
        Game.Click("Desk");
        Game.Seconds(0.5f);
        Game.Key(KeyCode.Escape);
        Assert.Null(GameMaster.CurrentZoom);
        Assert.Equal(new[] { "open", "close" }, Said());
    }
}
