/*
 * Exercises the in-game debug menu and the frame-rate-driven detail switch by driving a small
 * level built in code frame by frame. Each test starts from Office or Switched, which call
 * Game.Reset on the Debug data set, so statics are restored and the save folder starts empty. Menu
 * opens the debug menu, and Gui clicks captions one by one with two frames each, so each page is
 * drawn before the next caption is sought. Results are read back from GameMaster's state, the save
 * file and object activity, and Run fixes the frame length the switcher sees.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static Builders;

// The in-game debug menu (IngameDebug on the GameMaster prefab) and the low-FPS detail switch (DetailSwitcher).
// Data: Data/Debug/Resources (Settings: items Key/Coin, trigger Dark, clues Ticket (Prologue)/Glove (Chapter1);
// DBGData/DBGSave0 jumps to 001_Platform, DBGSave2 lacks CurrentScene, DBGSave1 is missing).
public class DebugToolsTests
{
    // "Office" with a Door that sets Dark and disables itself; the debug menu needs a debug build (or -dev).
    static void Office(bool debugBuild = true)
    {
        // Must come first: the level registrations below go into the engine that this call resets.
        Game.Reset(Game.Data("Debug"));
        // Set on every call, so a second Office call in the same test turns the debug build back
        // on.
        Engine.DebugBuild = debugBuild;
        // The Chap1 start chapter jump moves to 001_Platform, so it is registered here as an empty
        // location with no script and no content.
        Engine.RegisterLevel("001_Platform", Levels.Location("001_Platform", null, null));
        // Clicking the Door sets Dark, records the OpenDoor hint and disables the Door, which
        // DoorShown then reports as false.
        Game.Location("Office", "Object Door\n\tOnClick\n\t\tSetTrigger Dark\n\t\tHint OpenDoor\n\t\tDisable self\n", m =>
            AddSpriteObject<ScreenObject>("Door", m.transform, 100, 700, 120, 120, true));
        // Game.Location runs only two frames; one more second (60 frames of 1/60 s) passes before
        // the test acts.
        Game.Seconds(1);
    }

    /// <summary>
    /// Each caption is handed to GUI.HostClickCaption and followed by two frames, so a page opened
    /// by one caption is drawn before the next caption is clicked.
    /// </summary>
    static void Gui(params string[] captions)
    {
        foreach (string c in captions)
        {
            GUI.HostClickCaption = c;
            Game.Frames(2);
        }
    }

    /// <summary>
    /// BackQuote toggles the menu's availability and the DBG caption then opens it, so pressing
    /// BackQuote twice leaves DBG with nothing to open.
    /// </summary>
    static void Menu() { Game.Key(KeyCode.BackQuote); Gui("DBG"); }

    /// <summary>
    /// Looks the Door up by name each time and reads IsEnabled; the Door script's Disable self
    /// makes this false.
    /// </summary>
    static bool DoorShown { get { return GameObject.Find("Door").GetComponent<ScreenObject>().IsEnabled; } }

    [Fact]
    public void DebugMenuBlocksInputAndForceSaves()
    {
        Office();
        Menu();
        // While the menu is open, game input is off, so the next Door click runs no script and
        // Dark stays unset.
        Assert.False(GameMaster.Instance.InputActive);
        Game.Click("Door");
        Assert.False(GameMaster.EvalTrigger("Dark"));
        // Game.Reset gave an empty save folder and nothing has saved yet.
        Assert.False(File.Exists(GameMaster.SaveFileName));
        Gui("Force Save");
        // Force Save writes the current scene with the SCENE prefix.
        Assert.Contains("<CurrentScene>SCENEOffice</CurrentScene>", File.ReadAllText(GameMaster.SaveFileName));
        Gui("Close debug");
        // After the menu closes, the same click reaches the Door and its script sets Dark.
        Game.Click("Door");
        Assert.True(GameMaster.EvalTrigger("Dark"));
    }

    [Fact]
    public void MenuNeedsDebugBuildAndBackQuoteTogglesIt()
    {
        // Without a debug build, BackQuote and DBG leave input active and Force Save writes no
        // file.
        Office(false);
        Menu();
        Assert.True(GameMaster.Instance.InputActive);
        Gui("Force Save");
        Assert.False(File.Exists(GameMaster.SaveFileName));

        // A debug build again, but BackQuote is pressed twice, so the DBG click opens no menu and
        // input stays active.
        Office();
        Game.Key(KeyCode.BackQuote);
        Game.Key(KeyCode.BackQuote);
        Gui("DBG");
        Assert.True(GameMaster.Instance.InputActive);
    }

    [Fact]
    public void InventoryTriggerClueAndChapterEdits()
    {
        Office();
        Menu();
        Gui("Add item", "Key");
        Assert.True(GameMaster.HasItem("Key"));
        Assert.True(GameMaster.Instance.InputActive); // picking closed the menu
        // The Brass key caption on the Remove Item page removes the Key item, while Coin stays.
        Gui("DBG", "Add item", "Coin", "DBG", "Remove Item", "Brass key");
        Assert.False(GameMaster.HasItem("Key"));
        Assert.True(GameMaster.HasItem("Coin"));
        // Clear Inventory asks first: Escape cancels it and Return confirms it.
        Gui("DBG", "Clear Inventory");
        Game.Key(KeyCode.Escape); // cancel keeps the items
        Assert.True(GameMaster.HasItem("Coin"));
        Gui("DBG", "Clear Inventory");
        Game.Key(KeyCode.Return);
        Assert.False(GameMaster.HasItem("Coin"));

        // The Trigger page shows each trigger's state in its caption: Dark(OFF) sets Dark, the
        // same button then reads Dark(ON), and clicking it clears Dark; the page stays open
        // between clicks.
        Gui("DBG", "Trigger", "Dark(OFF)");
        Assert.True(GameMaster.EvalTrigger("Dark"));
        Gui("Dark(ON)", "Back");
        Assert.False(GameMaster.EvalTrigger("Dark"));

        // From the Clues page, a click on a clue not held adds it.
        Gui("Clues", "Glove", "Ticket");
        Assert.True(GameMaster.HasClue("Glove") && GameMaster.HasClue("Ticket"));
        Gui("Chapter1", "Glove", "Ticket"); // the Chapter1 page lists only Glove
        Assert.False(GameMaster.HasClue("Glove"));
        Assert.True(GameMaster.HasClue("Ticket"));

        // Chapters sets CurrentChapter directly, and the clue button follows the chapter: it is on
        // in Chapter1 and off in Prologue.
        Gui("Back", "Chapters", "Chapter1");
        Assert.Equal("Chapter1", GameMaster.CurrentChapter);
        Assert.True(GameMaster.Instance.ClueButton.IsEnabled);
        Gui("Prologue");
        Assert.Equal("Prologue", GameMaster.CurrentChapter);
        Assert.False(GameMaster.Instance.ClueButton.IsEnabled);
    }

    [Fact]
    public void HintCheatKeepsTheHintCharged()
    {
        Office();
        Game.Seconds(21); // Casual: 20 s to charge
        // Using the charged hint drops the timer below 1 s.
        Game.Click("Hint");
        Assert.True(GameMaster.Instance.HintTimer < 1);
        // The hint recharges for another 21 s before the cheat is switched on.
        Game.Seconds(21);
        Menu();
        Gui("Hint cheat", "Close debug");
        Assert.True(GameMaster.HintCheat);
        Game.Click("Hint");
        // With the cheat on, using the hint leaves the timer above the 20 s charge time.
        Assert.True(GameMaster.Instance.HintTimer > 20);
    }

    [Fact]
    public void ResetLocationAndResetGameAskFirst()
    {
        Office();
        Game.Click("Door");
        Assert.False(DoorShown);
        Menu();
        // Reset location asks first: Escape cancels, and the Door stays disabled.
        Gui("Reset location");
        Game.Key(KeyCode.Escape);
        Assert.False(DoorShown);
        Gui("DBG", "Reset location");
        // Return confirms, and three seconds are given for the location to reload.
        Game.Key(KeyCode.Return);
        Game.Seconds(3);
        Assert.True(Game.Logged("Reset location!"));
        Assert.True(DoorShown); // the location's saved state is gone, the story's is kept
        Assert.True(GameMaster.EvalTrigger("Dark"));
        Gui("DBG", "Force Save", "Close debug");
        Assert.DoesNotContain("OpenDoor;", File.ReadAllText(GameMaster.SaveFileName)); // and so are its used hints

        Game.Click("Door");
        // Reset game, unlike Reset location, also clears story state, so Dark is unset again along
        // with the Door coming back.
        Gui("DBG", "Reset game");
        Game.Key(KeyCode.Return);
        Game.Seconds(3);
        Assert.True(DoorShown);
        Assert.False(GameMaster.EvalTrigger("Dark"));
    }

    [Fact]
    public void ResetLocationInAnItemSceneResetsThatScene()
    {
        Office();
        // The item scene's prefab is built on demand under the path Resources.Load reads below,
        // and its Seal disables itself when clicked.
        Engine.RegisterPrefab("ItemScenes/Item_letter", () =>
        {
            ScreenMaster s = Levels.BuildScreen("Item_letter", "Object Seal\n\tOnClick\n\t\tDisable self\n");
            s.gameObject.AddComponent<ItemScene>();
            AddSpriteObject<ScreenObject>("Seal", s.transform, 700, 600, 100, 100, true, -10);
            return s.gameObject;
        });
        // Links the Key item to that item scene, so clicking Key in Slot1 opens Item_letter.
        TortadexProjectSettings.GetInventoryData("Key").ObjectScene = ((GameObject)Resources.Load("ItemScenes/Item_letter", typeof(GameObject))).GetComponent<ItemScene>();
        GameMaster.Instance.AdventureHUD.HudLocked = true;
        Menu();
        Gui("Add item", "Key");
        Game.Seconds(4);
        // Slot1 holds Key, and clicking it opens the item scene; the short waits let the scene
        // open and close.
        Game.Click("Slot1");
        Game.Seconds(0.3f);
        Game.Click("Seal");
        Game.Seconds(0.5f);
        Game.Click("ItemSceneClose"); // saves the seal's removal
        Game.Click("Slot1");
        Game.Seconds(0.3f);
        // When the item scene is reopened, the Seal stays gone because closing the scene saved its
        // removal.
        Assert.Null(GameObject.Find("Seal"));
        // Reset location runs while the item scene is open and resets that scene's saved state, so
        // the Seal is back on the next open.
        Gui("DBG", "Reset location");
        Game.Key(KeyCode.Return);
        Game.Seconds(3);
        Game.Click("Slot1");
        Game.Seconds(0.3f);
        Assert.NotNull(GameObject.Find("Seal"));
    }

    [Fact]
    public void ChapterJumpAndTeleportLoadTheirLevels()
    {
        Office();
        Menu();
        // Chap1 finish reads DBGSave1, which is missing, so the load fails with a logged error.
        Gui("Chapter jump", "Chap1 finish");
        Game.Key(KeyCode.Return);
        Assert.True(Game.Logged("DBG data 1 loading failed!"));
        Gui("DBG", "Chapter jump", "Chap2 start");
        Game.Key(KeyCode.Return);
        // DBGSave2 has no CurrentScene, so it is refused and Office stays loaded.
        Assert.True(Game.Logged("DBG save data 2 is corrupted - no CurrentScene!"));
        Assert.Equal("Office", Application.loadedLevelName);

        // Chap1 start reads DBGSave0, loads 001_Platform, and takes Chapter1, two Coins and Dark
        // from that save.
        Gui("DBG", "Chapter jump", "Chap1 start");
        Game.Key(KeyCode.Return);
        Game.Seconds(3);
        Assert.Equal("001_Platform", Application.loadedLevelName);
        Assert.Equal("Chapter1", GameMaster.CurrentChapter);
        Assert.True(GameMaster.HasItem("Coin", 2));
        Assert.True(GameMaster.EvalTrigger("Dark"));

        // Teleport loads by level name, so the target must be registered first.
        Engine.RegisterLevel("003_MailCart2", Levels.Location("003_MailCart2", null, null));
        Gui("DBG", "Teleport", "003_MailCart2");
        Game.Seconds(3);
        Assert.Equal("003_MailCart2", Application.loadedLevelName);
        Assert.Contains("SCENE001_Platform", File.ReadAllText(GameMaster.SaveFileName)); // saved on the way out
    }

    // Frames of dt seconds for the time given (a bigger dt: a lower frame rate).
    static void Run(float dt, float seconds)
    {
        // Steps while t < seconds with t summed in floats, so there are about seconds/dt steps;
        // 0.1 s for 3 s gives about 30 steps.
        for (float t = 0; t < seconds; t += dt) Engine.Step(dt);
    }

    // A level with a DetailSwitcher (defaults: off below 15 fps, on above 45, checked every 2 s) over Fog and Rain.
    static GameObject[] Switched()
    {
        // Reset first, since the switcher and its objects must sit in the fresh engine.
        Game.Reset(Game.Data("Debug"));
        GameObject[] objs = new GameObject[2];
        Game.Location("Office", null, m =>
        {
            objs[0] = AddSprite("Fog", m.transform, 0, 900, 300, 300).gameObject;
            objs[1] = AddSprite("Rain", m.transform, 400, 900, 300, 300).gameObject;
            // ToSwitchOff gets the same array this method returns, so tests check activeSelf on
            // the very objects switched.
            m.gameObject.AddComponent<DetailSwitcher>().ToSwitchOff = objs;
        });
        return objs;
    }

    [Fact]
    public void DetailSwitcherFollowsTheFrameRate()
    {
        GameObject[] o = Switched();
        // The 2 s check falls within the 3 s run, sees 10 fps (below 15) and turns both objects
        // off.
        Run(0.1f, 3); // 10 fps
        Assert.False(o[0].activeSelf || o[1].activeSelf);
        // At 60 fps (above 45), the next check turns them back on.
        Run(1 / 60f, 3);
        Assert.True(o[0].activeSelf && o[1].activeSelf);
    }

    [Fact]
    public void DetailSwitcherChecksEveryTwoSecondsAndHoldsBetweenLimits()
    {
        GameObject[] o = Switched();
        Run(1 / 30f, 2.5f); // checked at 2 s: 30 fps is between 15 and 45, stays on
        Assert.True(o[0].activeSelf);
        Run(0.1f, 1.2f); // 10 fps, but the next check is at 4 s
        Assert.True(o[0].activeSelf);
        // Total time reaches 4.3 s (2.5 + 1.2 + 0.6), past the 4 s check, which sees 10 fps and
        // switches off.
        Run(0.1f, 0.6f);
        Assert.False(o[0].activeSelf);
        Run(1 / 30f, 3); // 30 fps: stays off
        Assert.False(o[0].activeSelf || o[1].activeSelf);
    }
}
