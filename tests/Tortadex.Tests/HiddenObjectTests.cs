// Hidden-object scenes. The HO level (a ScreenMaster holding an HOScreen, its HOIcons and HOItems) is built
// here as the scene would hold it; the HOHUD prefab it loads is the host's.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Builders;

public class HiddenObjectTests
{
    const float W = GamePrefabs.Width, H = GamePrefabs.Height;

    // ---- the HO level -----------------------------------------------------------------------------------------

    /// <summary>Walks from the location "Street" (loaded first if it isn't) into the HO level "HO_Test": an HOScreen
    /// "HO" (PreviousLocation "Street") over a full-screen background, filled by content.</summary>
    static HOScreen Scene(string script, Action<HOScreen> content)
    {
        // The level is registered anew on each call, so the HO_Test that loads is always built
        // with this call's script and content.
        Engine.RegisterLevel("HO_Test", Levels.Location("HO_Test", script, s =>
        {
            // The screen object covers the whole view. Positions in these builders are top-left
            // corners with y growing upward, so (0, H) with size W×H spans from the bottom edge to
            // the top.
            HOScreen ho = AddSpriteObject<HOScreen>("HO", s.transform, 0, H, W, H, true, 100);
            ho.PreviousLocation = "Street";
            // The list starts empty. Item and Trace append to it only the pieces that have an
            // icon, so Find sees only those.
            ho.AllItems = new List<HOItem>();
            content(ho);
        }));
        // Street is loaded first when it isn't current, so the HO's PreviousLocation names a level
        // the quit and leave tests can return to.
        if (Application.loadedLevelName != "Street")
        {
            Game.Location("Street", null, null);
            Game.Seconds(1);
        }
        GameMaster.LoadScene("HO_Test");
        // The 1.5 s wait lets the HO level finish loading before HOMaster is read.
        Game.Seconds(1.5f);
        // The static HOMaster is returned, not the local built in the lambda, so tests use
        // whatever the loaded level registered.
        return HOScreen.HOMaster;
    }

    static HOIcon Icon(HOScreen ho, string name)
    {
        // Icons are parented beside the HOScreen, not under it. Their "_hud" and "_place" sprites
        // are built hidden (false).
        HOIcon icon = AddObject<HOIcon>(name, ho.transform.parent, 0, 0, -12);
        AddSprite(name + "_hud", icon.transform, 0, 100, 100, 100, false, -12);
        AddSprite(name + "_place", icon.transform, 0, 100, 100, 100, false, -12);
        return icon;
    }

    static HOItem Item(HOScreen ho, string name, HOIcon icon, float x, float y,
        HOItem.HOItemType type = HOItem.HOItemType.Standard, Transform parent = null)
    {
        // Without a parent the item sits beside the HOScreen. Passing a zoom's transform puts the
        // item inside that zoom. Each item is a clickable 60×60 sprite at its top-left (x, y).
        HOItem item = AddSpriteObject<HOItem>(name, parent ?? ho.transform.parent, x, y, 60, 60, true, 0);
        item.ItemType = type;
        item.Icon = icon;
        // Icon-less pieces such as blockers, enablers and assembly targets stay out of AllItems.
        // Tests keep their own references to those, since Find cannot reach them.
        if (icon != null) ho.AllItems.Add(item);
        return item;
    }

    /// <summary>A blood or fingerprint trace: its hidden "_detect" art and the "MouseDetect" area, nothing clickable.</summary>
    static HOItem Trace(HOScreen ho, string name, HOIcon icon, float x, float y, HOItem.HOItemType type)
    {
        // No clickable sprite is made here. The trace is found by holding the button over its
        // hidden art with the right tool, as HoldAt does.
        HOItem item = AddObject<HOItem>(name, ho.transform.parent, x, y);
        AddSprite(name + "_detect", item.transform, x, y, 60, 60, false, 0);
        AddSprite("MouseDetect", item.transform, x, y, 60, 60, false, 0);
        item.ItemType = type;
        item.Icon = icon;
        if (icon != null) ho.AllItems.Add(item);
        return item;
    }

    /// <summary>A zoom "name" (ZoomView with HOZoom) opened by the HOZoomTrigger "name"+"Trigger" at (x, y).</summary>
    static ZoomView Zoom(HOScreen ho, string name, float x, float y)
    {
        // The zoom view starts hidden at depth -20. Its trigger is a clickable 100×100 square
        // whose centre is (x + 50, y - 50), so a trigger at 1300 centres at x 1350.
        ZoomView zoom = AddSpriteObject<ZoomView>(name, ho.transform.parent, 400, 800, 800, 500, false, -20);
        HOZoomTrigger trigger = AddSpriteObject<HOZoomTrigger>(name + "Trigger", ho.transform.parent, x, y, 100, 100, true, 0);
        trigger.Zoom = zoom;
        // The link runs both ways: the trigger knows its zoom, and the zoom's HOZoom knows its
        // trigger.
        zoom.gameObject.AddComponent<HOZoom>().ZoomTrigger = trigger;
        return zoom;
    }

    /// <summary>
    /// List.Find returns null when no listed item has that name.
    /// </summary>
    static HOItem Find(HOScreen ho, string name) { return ho.AllItems.Find(i => i.name == name); }

    /// <summary>
    /// Null means the icon has no HUD slot: either it is not fed in yet or all its items are taken.
    /// The tests read both meanings from it.
    /// </summary>
    static HOItemSlot Slot(HOScreen ho, HOIcon icon) { return ho.HUD.GetByIcon(icon); }

    /// <summary>
    /// With the key icon's two items outstanding the text reads "2x ". With one left it reads "".
    /// </summary>
    static string SlotText(HOItemSlot slot) { return slot.GetComponentInChildren<ScreenText>().Text; }

    static void ClickWorld(float x, float y) { Game.ClickAt(new Vector3(x, y, 0)); }

    /// <summary>Holds the left button down over a world point for a few frames, then releases it.</summary>
    static void HoldAt(float x, float y, Action whileHeld)
    {
        // The pointer moves first and settles for two frames, so the press lands over the point
        // and not over the previous position.
        Engine.SetMousePosition(new Vector3(x, y, 0));
        Game.Frames(2);
        Engine.SetMouseButton(0, true);
        Game.Frames(3);
        // whileHeld runs while the button is still down, so assertions inside it see the state
        // mid-hold and not after release.
        whileHeld();
        Engine.SetMouseButton(0, false);
        Game.Frames(2);
    }

    static void RightClick()
    {
        // Button 1 is the right button, which the tests use to put a held tool back.
        Engine.SetMouseButton(1, true);
        Game.Frames(2);
        Engine.SetMouseButton(1, false);
        Game.Frames(2);
    }

    // ---- play -------------------------------------------------------------------------------------------------

    [Fact]
    public void TakingEveryItemFillsAndEmptiesTheSlotsAndFinishes()
    {
        Game.Reset();
        HOIcon key = null, cup = null;
        // The script's Log output appears in the game log with a "TMP:" prefix, which is what
        // Game.Logged looks for.
        HOScreen ho = Scene("Object HO\n\tOnFinish\n\t\tLog \"finished\"\n", s =>
        {
            key = Icon(s, "Key");
            cup = Icon(s, "Cup");
            Item(s, "Key1", key, 300, 700);
            Item(s, "Key2", key, 600, 700);
            Item(s, "Cup1", cup, 900, 700);
        });
        // Key1 and Key2 share one icon, so they share one slot that counts both.
        Assert.Equal("2x ", SlotText(Slot(ho, key)));
        Assert.NotNull(Slot(ho, cup));

        ClickWorld(1200, 500);                      // the background: a wrong click takes nothing
        // A miss takes nothing but still stamps a click time on the HOScreen.
        Assert.True(ho.lastTimeClick > 0);
        Assert.Equal("2x ", SlotText(Slot(ho, key)));

        Game.Click("Key1");
        // The 3 s wait lets the take finish before the slot is read.
        Game.Seconds(3);
        Assert.Equal("", SlotText(Slot(ho, key)));
        Assert.Null(GameObject.Find("Key1"));
        Game.Click("Key2");
        Game.Seconds(3);
        // The key slot goes once both keys are taken. The scene is not finished while Cup1
        // remains.
        Assert.Null(Slot(ho, key));
        Assert.False(Game.Logged("TMP:finished"));
        Game.Click("Cup1");
        Game.Seconds(3);
        Assert.True(ho.HUD.IsEmpty);
        Assert.True(Game.Logged("TMP:finished"));
    }

    // ---- rules ------------------------------------------------------------------------------------------------

    [Fact]
    public void IconsAreFedIntoFreedSlotsAndTheLastObjectComesLast()
    {
        Game.Reset();
        HOIcon[] icons = new HOIcon[5];
        HOScreen ho = Scene("Object HO\n\tOnFinish\n\t\tLog \"finished\"\n", s =>
        {
            for (int i = 0; i < 5; i++)
            {
                icons[i] = Icon(s, "Icon" + i);
                // Only Icon4's item is flagged as the last object. It is the one held back until
                // every other slot is empty.
                Item(s, "Item" + i, icons[i], 200 + i * 200, 700).IsLastObject = i == 4;
            }
        });
        // At the start Icon2 has a slot but Icon3 does not, so Icon3's item must wait for a slot
        // to free up.
        Assert.NotNull(Slot(ho, icons[2]));
        Assert.Null(Slot(ho, icons[3]));
        Game.Click("Item3");                        // not in the HUD yet: can't be taken
        Game.Seconds(2);
        Assert.NotNull(GameObject.Find("Item3"));

        Game.Click("Item0");
        Game.Seconds(3);
        Assert.NotNull(Slot(ho, icons[3]));         // fed into the freed slot
        Assert.Null(Slot(ho, icons[4]));            // the last object waits for an empty HUD
        Game.Click("Item1");
        // Item1 to Item3 are clicked without waits between them. The 3 s after them covers all
        // three takes.
        Game.Click("Item2");
        Game.Click("Item3");
        Game.Seconds(3);
        Assert.NotNull(Slot(ho, icons[4]));
        // Icon4's slot appears only once the others are gone, and the scene is still open until
        // Item4 is taken.
        Assert.False(Game.Logged("TMP:finished"));
        Game.Click("Item4");
        Game.Seconds(3);
        Assert.True(Game.Logged("TMP:finished"));
    }

    [Fact]
    public void BlockersRequiredItemsAssembliesAndEnablersAct()
    {
        Game.Reset();
        HOIcon key = null, knife = null, gear = null, coin = null;
        HOItem clock = null;
        ScreenObject place1 = null, place2 = null;
        HOScreen ho = Scene("Object Key1\n\tOnBlockerClick\n\t\tLog \"blocked\"\nObject Box\n\tOnFailClick\n\t\tLog \"failed\"\n"
            + "Object HO\n\tOnFinish\n\t\tLog \"finished\"\n", s =>
        {
            key = Icon(s, "Key"); knife = Icon(s, "Knife"); gear = Icon(s, "Gear"); coin = Icon(s, "Coin");
            // The lid has no icon and is not counted. Key1 names it as its Blocker, so Key1 can't
            // be taken until the lid is clicked.
            HOItem lid = Item(s, "Lid", null, 100, 500, HOItem.HOItemType.Blocker);
            Item(s, "Key1", key, 200, 500).Blocker = lid;
            HOItem knife1 = Item(s, "Knife1", knife, 300, 500, HOItem.HOItemType.Usable);
            // Box shows under the key icon but needs Knife1 in hand. Clicking it bare fires Box's
            // OnFailClick.
            Item(s, "Box", key, 400, 500).RequiredItem = knife1;
            HOItem gear1 = Item(s, "Gear1", gear, 500, 500, HOItem.HOItemType.Usable);
            HOItem gear2 = Item(s, "Gear2", gear, 600, 500, HOItem.HOItemType.Usable);
            clock = Item(s, "Clock", null, 700, 500);
            // The clock takes Gear1 and Gear2 in turn. Each use enables the next ScreenObject in
            // AssemblyScreenItems.
            clock.AssemblyItems = new HOItem[] { gear1, gear2 };
            place1 = AddSpriteObject<ScreenObject>("GearPlace1", s.transform.parent, 700, 600, 30, 30, false);
            place2 = AddSpriteObject<ScreenObject>("GearPlace2", s.transform.parent, 740, 600, 30, 30, false);
            clock.AssemblyScreenItems = new ScreenObject[] { place1, place2 };
            // Coin1 is made here but starts absent, as the assertion after the scene shows.
            // Clicking Vase brings it in.
            Item(s, "Vase", null, 800, 300, HOItem.HOItemType.Enabler).EnablesItem = Item(s, "Coin1", coin, 800, 500);
            HOItem hammer = Item(s, "Hammer", Icon(s, "HammerIcon"), 900, 300, HOItem.HOItemType.UsableInScreen);
            s.AllItems.Remove(hammer);                 // used from the screen, never listed in the HUD
            // Nail shares the coin icon and needs the hammer held from the screen.
            Item(s, "Nail", coin, 1100, 300).RequiredItem = hammer;
        });
        Assert.Null(GameObject.Find("Coin1"));      // enabled by the vase
        Assert.False(place1.IsEnabled);

        Game.Click("Key1");                         // blocked by the lid
        Game.Seconds(2);
        Assert.True(Game.Logged("TMP:blocked"));
        // The blocked click logs "blocked" through Key1's OnBlockerClick and leaves Key1 untaken.
        Assert.False(Find(ho, "Key1").Taken);
        Game.Click("Lid");
        Game.Click("Key1");
        Game.Seconds(3);
        Assert.True(Find(ho, "Key1").Taken);

        Game.Click("Box");                          // needs the knife in hand
        Assert.True(Game.Logged("TMP:failed"));
        Game.Click("Knife1");
        Game.Seconds(3);
        HOItemSlot knifeSlot = Slot(ho, knife);
        // A Usable item's slot is Pickable. Clicking it puts the item in hand and switches the
        // screen to the Item state.
        Assert.True(knifeSlot.Pickable);
        Game.Click(knifeSlot.name);
        Assert.Equal(HOScreen.HOState.Item, ho.State);
        Game.Click("Gear1");                        // wrong use of the held knife
        // Using the held knife on the wrong object only shows this Blackbar line.
        Assert.Equal("That doesn't work here.", Blackbar.VisibleText);
        Game.Click(knifeSlot.name);
        Game.Click("Box");
        Game.Seconds(3);
        // The knife's slot goes because Box was its only remaining use. The later usable test
        // covers a knife that is still needed.
        Assert.Null(Slot(ho, knife));               // used up
        Assert.True(Find(ho, "Box").Taken);

        Game.Click("Vase");
        Assert.NotNull(GameObject.Find("Coin1"));
        // Coin1 and Nail share the coin icon, so taking Coin1 leaves that slot to Nail.
        Game.Click("Coin1");
        Game.Click("Hammer");                       // picked up from the screen
        Assert.Equal(HOScreen.HOState.Item, ho.State);
        Game.Click("Nail");
        Game.Seconds(3);
        Assert.True(Find(ho, "Nail").Taken);
        // The hammer object is gone once Nail is done, since it was held straight from the screen.
        Assert.Null(GameObject.Find("Hammer"));     // used up

        Game.Click("Gear1");
        Game.Click("Gear2");
        Game.Seconds(3);
        HOItemSlot gearSlot = Slot(ho, gear);
        // Both gears land in one slot counting two.
        Assert.Equal("2x ", SlotText(gearSlot));
        Game.Click(gearSlot.name);
        Game.Click("Clock");
        // The first gear use enables GearPlace1 only. The clock stays untaken and the slot count
        // drops to one ("").
        Assert.True(place1.IsEnabled);
        Assert.False(clock.Taken);
        Assert.Equal("", SlotText(gearSlot));
        Game.Click(gearSlot.name);
        Game.Click("Clock");                        // the assembly is the scene's last act
        Game.Seconds(1);
        Assert.True(place2.IsEnabled);
        Assert.True(clock.Taken);
        Assert.True(ho.HUD.IsEmpty);
        Assert.True(Game.Logged("TMP:finished"));
    }

    [Fact]
    public void AUsableStaysWhileAnAssemblyStillNeedsIt()
    {
        Game.Reset();
        HOIcon knife = null;
        HOItem clock = null;
        HOScreen ho = Scene(null, s =>
        {
            knife = Icon(s, "Knife");
            // Knife1 serves Box as its RequiredItem and also the clock as its only assembly part.
            HOItem knife1 = Item(s, "Knife1", knife, 300, 500, HOItem.HOItemType.Usable);
            Item(s, "Box", Icon(s, "Key"), 400, 500).RequiredItem = knife1;
            clock = Item(s, "Clock", null, 700, 500);
            clock.AssemblyItems = new HOItem[] { knife1 };
            clock.AssemblyScreenItems = new ScreenObject[] { AddSpriteObject<ScreenObject>("KnifePlace", s.transform.parent, 700, 600, 30, 30, false) };
        });
        Game.Click("Knife1");
        Game.Seconds(3);
        Game.Click(Slot(ho, knife).name);
        Game.Click("Box");
        Game.Seconds(3);
        Assert.True(Find(ho, "Box").Taken);
        // After Box the slot remains because the clock still lists Knife1. It goes only after the
        // clock is done.
        Assert.NotNull(Slot(ho, knife));            // the clock still needs it
        Game.Click(Slot(ho, knife).name);
        Game.Click("Clock");
        Game.Seconds(1);
        Assert.True(clock.Taken);
        Assert.Null(Slot(ho, knife));
    }

    [Fact]
    public void TracesShowUnderTheirToolAndDarknessNeedsTheFlashlight()
    {
        Game.Reset();
        HOIcon blood = null, print = null, bat = null;
        HOItem blood1 = null, print1 = null;
        HOScreen ho = Scene("Object Bat1\n\tOnFailClick\n\t\tLog \"dark\"\nObject Smear\n\tOnHOTake\n\t\tLog \"smear\"\n", s =>
        {
            // Smear has no icon, so taking it adds nothing to the HUD. It fires its OnHOTake
            // script instead.
            Trace(s, "Smear", null, 900, 600, HOItem.HOItemType.Blood);          // gives nothing, only fades
            blood = Icon(s, "Blood"); print = Icon(s, "Print"); bat = Icon(s, "Bat");
            blood1 = Trace(s, "Blood1", blood, 300, 600, HOItem.HOItemType.Blood);
            print1 = Trace(s, "Print1", print, 500, 600, HOItem.HOItemType.Fingerprint);
            Item(s, "Bat1", bat, 700, 600, HOItem.HOItemType.Darkness);
        });
        // GetSprite fetches the child sprite by name. The assertion shows the "_detect" art begins
        // hidden.
        Sprite bloodArt = blood1.GetSprite("Blood1_detect");
        Assert.True(bloodArt.Hidden);

        // (330, 570) falls inside Blood1's square (x 300–360, y 540–600). With no tool in hand the
        // hold takes nothing.
        HoldAt(330, 570, () => Assert.False(blood1.Taken));     // no tool
        Game.Click("FingerprintTool");
        // Picking the fingerprint tool sets the Finger state and shows its own Blackbar line.
        Assert.Equal(HOScreen.HOState.Finger, ho.State);
        Assert.Equal("This powder shows fingerprints.", Blackbar.VisibleText);
        HoldAt(330, 570, () => Assert.False(blood1.Taken));     // the wrong tool
        // Print1 at (500, 600) contains (530, 570), and the powder matches a Fingerprint trace.
        HoldAt(530, 570, () => Assert.True(print1.Taken));
        Game.Click("BloodTool");
        Assert.Equal(HOScreen.HOState.Blood, ho.State);
        HoldAt(330, 570, () => Assert.True(blood1.Taken));
        // Taking a trace reveals its hidden "_detect" art.
        Assert.False(bloodArt.Hidden);
        Game.Seconds(3);
        Assert.Null(Slot(ho, blood));
        Assert.Null(Slot(ho, print));
        HoldAt(930, 570, () => Game.Frames(20));                // taken once however long the button is held
        Assert.Single(Game.Log.FindAll(l => l.Contains("TMP:smear")));

        RightClick();                                           // puts the tool back
        Assert.Equal(HOScreen.HOState.Empty, ho.State);
        // Bat1 is a Darkness item. Without the flashlight the click fails and runs its
        // OnFailClick.
        Game.Click("Bat1");                                     // in the dark
        Assert.True(Game.Logged("TMP:dark"));
        Game.Click("FlashlightTool");
        Assert.Equal("The flashlight lights up dark corners.", Blackbar.VisibleText);
        // A flashlight click on empty ground only shows a message.
        ClickWorld(1200, 300);
        Assert.Equal("I don't need the flashlight here.", Blackbar.VisibleText);
        Game.Click("Bat1");
        Game.Seconds(3);
        Assert.Null(Slot(ho, bat));
    }

    [Fact]
    public void TheMagnifierMarksHOZoomTriggersOrSeesNothing()
    {
        Game.Reset();
        HOIcon key = null;
        HOScreen ho = Scene(null, s =>
        {
            key = Icon(s, "Key");
            ZoomView drawer = Zoom(s, "Drawer", 1300, 400);
            // Key1 lives inside the Drawer zoom while Key2 sits in the open. This gives the
            // magnifier a zoom trigger to mark.
            Item(s, "Key1", key, 600, 600, HOItem.HOItemType.Standard, drawer.transform);
            Item(s, "Key2", key, 200, 300);
        });
        HOTool magnifier = ho.HUD.GetTool(HOTool.HOToolType.Magnifier);
        Game.Click("MagnifierTool");
        Assert.Equal(HOScreen.HOState.Magnifier, ho.State);
        // The magnifier aims the hint effect at the trigger. The curve's x at t = 1.5 is 1300 +
        // 100/2 = 1350. The tool is then put down.
        ClickWorld(900, 200);
        Assert.Equal(1350, HintEffect.Instance.testX.Evaluate(1.5f), 1);     // the trigger's centre
        Assert.Equal(HOScreen.HOState.Empty, ho.State);
        Assert.False(magnifier.IsSelected);

        Game.Click("DrawerTrigger");
        Game.Seconds(1);
        Game.Click("Key1");
        Game.Seconds(3);
        // The Drawer's only item, Key1, has been taken, so its trigger is removed.
        Assert.Null(GameObject.Find("DrawerTrigger"));          // retired once its items are taken
        Game.Click("MagnifierTool");
        ClickWorld(900, 200);
        // With no zoom left to mark, the magnifier shows this line and deselects.
        Assert.Equal("I don't see anything here.", Blackbar.VisibleText);
        Assert.False(magnifier.IsSelected);
    }

    [Fact]
    public void FastMisClicksArePunishedByDifficulty()
    {
        Game.Reset();
        HOIcon key = null;
        HOScreen ho = Scene(null, s => { key = Icon(s, "Key"); Item(s, "Key1", key, 300, 700); });
        // Difficulty is set after the scene loads. It takes effect on the clicks that follow.
        GameSettings.Difficulty = GameSettings.DifficultyType.Expert;
        for (int i = 0; i < 6; i++) ClickWorld(1200, 500);      // 5 quick ones after the first
        Assert.False(ho.HUD.BlackEffectEnabled);
        // The seventh quick miss is over the limit. The HUD darkens and input is blocked.
        ClickWorld(1200, 500);
        Assert.True(ho.HUD.BlackEffectEnabled);
        Assert.True(GameMaster.Instance.CustomInputBlocker);
        Game.Frames(10);
        Assert.NotEqual(Input.mousePosition.x, MouseCursor.Instance.transform.position.x);   // the cursor wanders
        Game.Click("Key1");                                     // input is blocked
        Assert.False(Find(ho, "Key1").Taken);

        Game.Seconds(2);
        // After 2 s the black effect and the blocker are off. The cursor is back on the mouse
        // within 1 unit.
        Assert.False(ho.HUD.BlackEffectEnabled);
        Assert.False(GameMaster.Instance.CustomInputBlocker);
        Assert.Equal(Input.mousePosition.x, MouseCursor.Instance.transform.position.x, 1);

        GameSettings.Difficulty = GameSettings.DifficultyType.Casual;
        // Casual allows twelve misses with no effect, and the key can be taken straight after.
        for (int i = 0; i < 12; i++) ClickWorld(1200, 500);     // no limit
        Assert.False(ho.HUD.BlackEffectEnabled);
        Game.Click("Key1");
        Assert.True(Find(ho, "Key1").Taken);
    }

    [Fact]
    public void TheHintShowsTheNextItemOrWhatBlocksIt()
    {
        Game.Reset();
        HOIcon key = null, blood = null;
        HOScreen ho = Scene(null, s =>
        {
            key = Icon(s, "Key"); blood = Icon(s, "Blood");
            HOItem lid = Item(s, "Lid", null, 1000, 500, HOItem.HOItemType.Blocker);
            Item(s, "Key1", key, 200, 500).Blocker = lid;
            Trace(s, "Blood1", blood, 600, 500, HOItem.HOItemType.Blood);
            Item(s, "Key2", key, 600, 600, HOItem.HOItemType.Standard, Zoom(s, "Drawer", 1300, 400).transform);
        });
        // The current curve object is kept. Assert.Same then shows that an uncharged hint click
        // left it unreplaced.
        AnimationCurve none = HintEffect.Instance.testX;
        Game.Click("HOHint");                                   // not charged yet
        Assert.Same(none, HintEffect.Instance.testX);

        // Setting HintTimer to 100 charges the hint. Two frames let the HUD notice.
        GameMaster.Instance.HintTimer = 100;
        Game.Frames(2);
        Game.Click("HOHint");
        // The hint points at the lid, not Key1: the lid's x of 1000 plus half its 60 width gives
        // 1030.
        Assert.Equal(1030, HintEffect.Instance.testX.Evaluate(1.5f), 1);     // the lid blocking the key
        // A hint that shows something uses up the charge.
        Assert.True(GameMaster.Instance.HintTimer < 1);

        Game.Click("Lid");
        Game.Click("Key1");
        Game.Seconds(3);
        GameMaster.Instance.HintTimer = 100;
        Game.Frames(2);
        Game.Click("HOHint");
        Assert.Equal(50, HintEffect.Instance.testX.Evaluate(1.5f), 1);       // the blood trace and its tool

        Game.Click("BloodTool");
        // (630, 470) lies inside Blood1 at (600, 500), 60×60. The right-click after it puts the
        // blood tool back.
        HoldAt(630, 470, () => { });
        RightClick();
        Game.Seconds(3);
        GameMaster.Instance.HintTimer = 100;
        Game.Frames(2);
        Game.Click("HOHint");
        // Only Key2, inside the Drawer, is left. The hint marks the trigger's centre, 1300 + 50.
        Assert.Equal(1350, HintEffect.Instance.testX.Evaluate(1.5f), 1);     // the zoom holding the key
        Assert.True(GameMaster.Instance.HintTimer > 1);                      // and the hint stays charged
    }

    [Fact]
    public void QuitAndLeaveHOReturnToThePreviousLocation()
    {
        Game.Reset();
        HOScreen ho = Scene(null, s =>
        {
            HOIcon key = Icon(s, "Key");
            ZoomView drawer = Zoom(s, "Drawer", 1300, 400);
            Item(s, "Key1", key, 300, 700);
            Item(s, "Key2", key, 600, 600, HOItem.HOItemType.Standard, drawer.transform);
        });
        Game.Click("Key1");
        Game.Click("QuitButton");                   // refused while an item is being picked
        Game.Seconds(1);
        Assert.Equal("HO_Test", Application.loadedLevelName);
        // The extra 2 s lets Key1's pick finish before the next step.
        Game.Seconds(2);
        Game.Click("BloodTool");
        Game.Click("BackTrigger");                  // ignored with a trace tool in hand
        Game.Seconds(1);
        Assert.Equal("HO_Test", Application.loadedLevelName);
        // The right-click drops the blood tool so the zoom trigger can be clicked.
        RightClick();
        Game.Click("DrawerTrigger");
        Game.Seconds(1);
        Game.Click("BackTrigger");                  // only closes the open zoom
        Game.Seconds(1);
        Assert.Null(GameMaster.CurrentZoom);
        Assert.Equal("HO_Test", Application.loadedLevelName);
        // An empty PreviousLocation makes quitting log an error and stay in the level.
        ho.PreviousLocation = "";
        Game.Click("QuitButton");
        Assert.True(Game.Logged("no previous location set!!!"));
        ho.PreviousLocation = "Street";
        Game.Click("QuitButton");
        Game.Seconds(1);
        Assert.Equal("Street", Application.loadedLevelName);

        // Street is now loaded, so this Scene call loads HO_Test straight away. Its OnFinish runs
        // LeaveHO, which returns to Street once Ring1 is taken.
        Scene("Object HO\n\tOnFinish\n\t\tLeaveHO\n", s => Item(s, "Ring1", Icon(s, "Ring"), 300, 700));
        Game.Click("Ring1");
        Game.Seconds(4);
        Assert.Equal("Street", Application.loadedLevelName);
    }

    [Fact]
    public void TakenAndUsedItemsAreSavedAndRestored()
    {
        Game.Reset();
        HOScreen ho = Scene(null, s =>
        {
            HOIcon key = Icon(s, "Key"), knife = Icon(s, "Knife"), saw = Icon(s, "Saw");
            Item(s, "Key1", key, 200, 700);
            Item(s, "Box", key, 400, 700).RequiredItem = Item(s, "Knife1", knife, 600, 700, HOItem.HOItemType.Usable);
            Item(s, "Crate", key, 800, 700).RequiredItem = Item(s, "Saw1", saw, 1000, 700, HOItem.HOItemType.Usable);
        });
        Game.Click("Key1");
        Game.Click("Knife1");
        Game.Click("Saw1");
        Game.Seconds(3);
        // Knife1's slot is found through its icon, because slots are looked up by icon, not by
        // item.
        Game.Click(Slot(ho, Find(ho, "Knife1").Icon).name);
        Game.Click("Box");
        Game.Seconds(3);
        Game.Click("QuitButton");
        Game.Seconds(1);
        string save = System.IO.File.ReadAllText(GameMaster.SaveFileName);
        // Taken lists names in the order they were taken. Used holds only Knife1, since Saw1 is
        // held in the HUD but not used yet.
        Assert.Contains("<Taken>Key1;Knife1;Saw1;Box;</Taken>", save);
        Assert.Contains("<Used>Knife1;</Used>", save);

        GameMaster.LoadScene("HO_Test");
        Game.Seconds(2);
        ho = HOScreen.HOMaster;
        Assert.Null(GameObject.Find("Key1"));
        Assert.Null(GameObject.Find("Box"));
        Assert.NotNull(GameObject.Find("Crate"));
        HOItemSlot sawSlot = Slot(ho, Find(ho, "Saw1").Icon);
        Assert.True(sawSlot.Pickable);
        // Two slots remain: the key icon for Crate, and Saw1's slot.
        Assert.Equal(2, ho.HUD.UsedSlotsCount);
        Game.Click(sawSlot.name);
        Game.Click("Crate");
        Game.Seconds(3);
        Assert.True(ho.HUD.IsEmpty);
        Game.Click("QuitButton");
        Game.Seconds(1);
        // Taking Crate empties the HUD, and quitting then saves the scene as finished.
        Assert.Contains("<Finished />", System.IO.File.ReadAllText(GameMaster.SaveFileName));
        GameMaster.LoadScene("HO_Test");            // a finished scene sends the player back
        Game.Seconds(3);
        Assert.Equal("Street", Application.loadedLevelName);
    }
}
