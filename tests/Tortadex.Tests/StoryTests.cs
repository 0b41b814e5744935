/*
 * Drives the game's story systems end to end by building small scenes in code, feeding them
 * simulated clicks, key presses and elapsed seconds, and then checking HUD texts, scene objects,
 * log lines and the save file. Each test first calls Game.Reset with the Story data, then builds
 * an Office level from a script string and a content callback. RegisterBoard and RegisterMap add
 * the scenes that a button loads later. Text, Shown and Get look objects up by name with
 * GameObject.Find, which returns only active objects, so Shown doubles as a visibility check.
 * HintTargets reads private hint state by reflection, and Save flattens the save file so XML
 * fragments can be matched literally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Builders;

// Story systems: tasks, diary, clues and the clue board, hints, chapters, map.
// Data: Data/Story/Resources (Settings/Project.json, Texts.txt, HintData.txt; Sounds/GUI/Fanfare.wav).
public class StoryTests
{
    // The hint office: Bell and Safe (actions), the Drawer zoom with its KeyBox, the walk to Hall, a Note with a clue.
    const string HintScript = "Object Bell\n\tOnClick\n\t\tHint RingBell\n\t\tNoHint\nObject Clock\n\tOnClick\n\t\tResetHint RingBell\n"
        + "Object Safe\n\tOnClick\n\t\tHint OpenSafe\n\t\tAddClue Motive\nObject KeyBox\n\tOnClick\n\t\tPickItem Key\n\t\tHint TakeKey\n"
        + "Object Note\n\tOnClick\n\t\tSetChapter Chapter1\n\t\tAddClue Ticket\n";

    /// <summary>
    /// Builds the location through Game.Location, then advances one simulated second before
    /// returning. Hint timing in the tests counts this second, so the Casual recharge is reached
    /// after 1 + 19 seconds.
    /// </summary>
    static ScreenMaster Level(string name, string script, Action<ScreenMaster> content)
    {
        ScreenMaster s = Game.Location(name, script, content);
        Game.Seconds(1);
        return s;
    }

    /// <summary>
    /// Resolved once for the class. Every test passes it to Game.Reset, so all tests read the same
    /// task, diary, clue, hint and chapter texts.
    /// </summary>
    static readonly string Data = Game.Data("Story");

    /// <summary>
    /// The scene name "Office" matters beyond the scene itself: the hint save entry is keyed as
    /// &lt;ID&gt;Office&lt;/ID&gt;, and the map and lock tests refer to Office by this name.
    /// </summary>
    static ScreenMaster Office(string script, Action<ScreenMaster> content) { return Level("Office", script, content); }

    /// <summary>
    /// Adds a 120x120 object at (x, y), with y defaulting to 700. Tests space these objects at
    /// least 200 px apart so that a click by name lands on exactly one of them.
    /// </summary>
    static ScreenObject Thing(ScreenMaster s, string name, float x, float y = 700)
    {
        return AddSpriteObject<ScreenObject>(name, s.transform, x, y, 120, 120, true);
    }

    // A HUD-like button of a level (TaskButton task1..3, MapButton map1..3) with its own clickable area.
    static void Button<T>(Transform parent, string frames) where T : ScreenObject
    {
        // The button object is named after its type, so Game.Click("TaskButton") or
        // Game.Click("MapButton") finds it. Its clickable area and the frame sprites are children
        // placed at the same point.
        T b = AddObject<T>(typeof(T).Name, parent, 1500, 900);
        AddSprite("clickable_area", b.transform, 1500, 900, 80, 80, true);
        // Adds the three frames frames+1 to frames+3, for example task1, task2 and task3.
        for (int i = 1; i <= 3; i++) AddSprite(frames + i, b.transform, 1500, 900, 80, 80);
    }

    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so Text and Get throw there,
    /// while Shown returns false.
    /// </summary>
    static string Text(string name) { return GameObject.Find(name).GetComponent<ScreenText>().Text; }
    static bool Shown(string name) { return GameObject.Find(name) != null; }
    static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    // Where HintEffect sends its two particle systems (what GameMaster.ShowHintOnObject(s) computed).
    static Rect[] HintTargets()
    {
        // Reads the private instance field Targets on the HintEffect singleton. Index 0 is the
        // main target, and index 1 is used in one test for the inventory slot the hint points at.
        return (Rect[])typeof(HintEffect).GetField("Targets", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(HintEffect.Instance);
    }

    /// <summary>
    /// Uses the same GetArea flags as the hint code does, so the comparisons with HintTargets() can
    /// be exact equality.
    /// </summary>
    static Rect Area(string name) { return Get<ScreenObject>(name).GetArea(true, false, false); }

    /// <summary>
    /// Removes every whitespace character, so an indented save matches a one-line fragment such as
    /// &lt;Tasks&gt;&lt;TASK&gt;Call&lt;/TASK&gt;&lt;/Tasks&gt;. GameMaster.UpdateSaveGame must run
    /// first for the file to be current.
    /// </summary>
    static string Save() { return Regex.Replace(File.ReadAllText(GameMaster.SaveFileName), @"\s", ""); }

    [Fact]
    public void TaskIsAnnouncedListedAndFinished()
    {
        Game.Reset(Data);
        Office("Object Phone\n\tOnClick\n\t\tAddTask Call\nObject Desk\n\tOnClick\n\t\tFinishTask Call\n", s =>
        {
            Thing(s, "Phone", 100);
            Thing(s, "Desk", 400);
            Button<TaskButton>(s.transform, "task");
        });
        // The first click shows the "New task" announcement with the task's data text. The task
        // list opened by TaskButton later shows the plain text.
        Game.Click("Phone");
        Assert.Contains("New task</color>\nCall the boss", Text("TasksHUD"));
        Assert.True(GameMaster.HasTask("Call"));
        Game.Click("TaskButton");
        Assert.Equal("Call the boss", Text("TasksHUD"));
        Game.Click("Desk");
        Assert.Contains("Task completed", Text("TasksHUD"));
        Game.Click("TaskButton");
        Assert.Equal("No tasks right now.", Text("TasksHUD"));
        // One hundred seconds is far past any message time, so TasksHUD must have closed on its
        // own.
        Game.Seconds(100);
        Assert.False(TasksHUD.IsActive);
    }

    [Fact]
    public void TasksQueueOnceEachAndListInOrder()
    {
        Game.Reset(Data);
        // The script adds Call, Pay and Call again, then finishes Lunch, which was never added.
        // The list and the save show that neither the duplicate nor the unknown finish changes
        // anything.
        Office("Object Phone\n\tOnClick\n\t\tAddTask Call\n\t\tAddTask Pay\n\t\tAddTask Call\n\t\tFinishTask Lunch\n", s =>
        {
            Thing(s, "Phone", 100);
            Button<TaskButton>(s.transform, "task");
        });
        Game.Click("Phone");
        Assert.Contains("Call the boss", Text("TasksHUD"));
        Game.Seconds(6.5f); // the first message's 6 s, then the queued one
        Assert.Contains("New task</color>\nPay the bill", Text("TasksHUD"));
        // After 6.5 + 7 = 13.5 s, both 6 s announcements (12 s in total) are over. A third
        // announcement for the duplicate Call would still be showing.
        Game.Seconds(7);
        Assert.False(TasksHUD.IsActive); // the repeated AddTask was not announced
        Game.Click("TaskButton");
        // Tasks are listed one per line, in the order they were added.
        Assert.Equal("Call the boss\nPay the bill", Text("TasksHUD"));
        GameMaster.UpdateSaveGame();
        Assert.Contains("<Tasks><TASK>Call</TASK><TASK>Pay</TASK></Tasks>", Save());
    }

    [Fact]
    public void DiaryEntryFliesToBookAndPagesTurn()
    {
        Game.Reset(Data);
        Office("Object Letter\n\tOnClick\n\t\tAddDiary D1\nObject Photo\n\tOnClick\n\t\tAddDiaryCenterScreen D2\n"
            + "Object Card\n\tOnClick\n\t\tAddDiary D3\n", s =>
        {
            Thing(s, "Letter", 100);
            Thing(s, "Photo", 400);
            Thing(s, "Card", 700);
        });
        Game.Click("Letter");
        // The flight component is found once and kept. The Photo check below reads the curves of
        // this same instance, so the animation object is reused rather than recreated.
        PickedItemAnimation fly = UnityEngine.Object.FindObjectOfType<PickedItemAnimation>();
        Assert.True(PickedItemAnimation.IsPlaying);
        // The X curve starts at the centre of Letter's first sprite. Both curves end, checked at
        // time 99, on the book button's centre.
        Assert.Equal(Get<ScreenObject>("Letter").AllSprites[0].Center.x, fly.PickingCurveX.Evaluate(0));
        Vector3 book = GameMaster.Instance.BookButton.Center;
        Assert.Equal(new Vector2(book.x, book.y), new Vector2(fly.PickingCurveX.Evaluate(99), fly.PickingCurveY.Evaluate(99)));
        // Four seconds end the flight, after which the book sprite has been switched to a single
        // ping-pong animation.
        Game.Seconds(4);
        Assert.False(PickedItemAnimation.IsPlaying);
        Assert.Equal(AnimatedSprite.AnimationType.PingPongOnce, Get<AnimatedSprite>("booksprite").SpriteAnimation);

        Game.Click("Letter"); // already in the diary: no second entry, no flight
        Assert.Equal(1, GameMaster.Instance.Diary.Count);
        Assert.False(PickedItemAnimation.IsPlaying);
        Game.Click("Photo");
        Assert.Equal(853f, fly.PickingCurveX.Evaluate(0)); // from the centre of the screen
        Game.Seconds(4);
        Game.Click("Card");
        Game.Seconds(4);

        // Three entries fill two pages of two: page 0 holds D1 and D2, page 1 holds D3. The book
        // opens on the highest page.
        Game.Click("BookButton");
        Assert.True(DiaryPage.IsActive);
        Assert.Equal(1, DiaryPage.CurrentPage); // the last page: D3 alone
        Assert.Equal("The boss is missing.", Text("page1"));
        // The ?? "" accepts either a null or an empty text for the unused right-hand page.
        Assert.Equal("", Text("page2") ?? "");
        Assert.False(Get<ScreenButton>("button_pageright").ButtonActive);
        Game.Click("button_pageleft");
        Assert.Equal("Arrived at the office.", Text("page1"));
        Assert.Equal("Found a strange letter.", Text("page2"));
        Assert.False(Get<ScreenButton>("button_pageleft").ButtonActive);
        Game.Click("BookButton");
        Assert.False(DiaryPage.IsActive);
    }

    /// <summary>
    /// TicketSpot sets its header and texts from text keys at start. Each spot's OnClue handler
    /// places a clue only when the dropped id matches through StringSwitch. FinalSpot, on
    /// OnClueboardFinish, adds and places Motive and logs BOARD_Done, which the asserts see as
    /// "Board done".
    /// </summary>
    const string BoardScript = "Object TicketSpot\n\tOnStart\n\t\tSetClueHeader BOARD_Ticket\n\t\tSetClueText BOARD_Where\n\t\tSetClueText2 BOARD_When\n"
        + "\tOnClue $par1\n\t\tStringSwitch $par1\n\t\t\tTicket\n\t\t\t\tPlaceClue Ticket\n"
        + "Object GloveSpot\n\tOnClue $par1\n\t\tStringSwitch $par1\n\t\t\tGlove\n\t\t\t\tPlaceClue Glove\n"
        + "Object FinalSpot\n\tOnClueboardFinish\n\t\tAddClue Motive\n\t\tPlaceClue Motive\n\t\tLog BOARD_Done\n";

    // Chapter1's clue board scene: two clue spots, the final one, a line between them and a rough line.
    static void RegisterBoard()
    {
        // Registers Board1 as a loadable scene. It is loaded only when ClueButton is clicked
        // during Chapter1.
        Engine.RegisterLevel("Board1", Levels.Location("Board1", BoardScript, s =>
        {
            ClueBoard board = s.gameObject.AddComponent<ClueBoard>();
            // The label and its child text show the header of the spot under the cursor.
            board.LabelObject = AddSpriteObject<ScreenObject>("Label", s.transform, 0, 400, 300, 100, false, -5);
            board.LabelObjectText = AddText("LabelText", board.LabelObject.transform, 10, 390, -6);
            string[] ids = { "Ticket", "Glove", "Motive" };
            ClueBoardItem[] items = new ClueBoardItem[3];
            for (int i = 0; i < 3; i++)
            {
                // The names become TicketSpot, GloveSpot and FinalSpot, at x = 200, 600 and 1000.
                // These names must match the objects in BoardScript.
                items[i] = AddSpriteObject<ClueBoardItem>(i < 2 ? ids[i] + "Spot" : "FinalSpot", s.transform, 200 + 400 * i, 800, 200, 200, true);
                items[i].ClueID = ids[i];
            }
            // Only Motive is final. The board finishes when the other spots are filled, and the
            // script then places Motive.
            items[2].IsFinalClue = true;
            foreach (string line in new[] { "Line", "Rough", "String" }) // String: from the glove to the final clue
            {
                // Line and Rough both join Ticket to Glove, and String joins Glove to the final
                // spot. The test expects Rough while only Ticket is placed, and Line in its place
                // once both ends are placed.
                ClueBoardConnection c = AddSpriteObject<ClueBoardConnection>(line, s.transform, 400, line == "Line" ? 700 : 600, 400, 10, false);
                c.SourceClue = items[line == "String" ? 1 : 0];
                c.TargetClue = items[line == "String" ? 2 : 1];
                c.RoughConnection = line == "Rough";
            }
        }));
    }

    /// <summary>
    /// The two extra frames let placement and connection updates run before the caller asserts.
    /// </summary>
    static void UseClue(string slot, string spot)
    {
        Game.Click(slot);
        Game.Click(spot);
        Game.Frames(2);
    }

    [Fact]
    public void ClueBoardFillsAndFinishes()
    {
        Game.Reset(Data);
        Office("Object Note\n\tOnClick\n\t\tSetChapter Chapter1\n\t\tAddClue Ticket\n\t\tAddClue Glove\n", s => Thing(s, "Note", 100));
        RegisterBoard();
        Game.Click("Note");
        // Both Ticket and Glove are unassigned right after the Note click.
        Assert.Equal(2, GameMaster.Instance.UnassignedClues);
        // Objects named by the count ("2", later "1" and "0") follow the number of unplaced clues
        // as spots are filled.
        Assert.True(Shown("clueactive") && Shown("Effect") && Shown("2"));
        Game.Seconds(3);

        Game.Click("ClueButton");
        Game.Seconds(2);
        Assert.Equal("Board1", Application.loadedLevelName);
        ClueBoardItem ticket = Get<ClueBoardItem>("TicketSpot");
        // The BOARD_ keys have been resolved to the data's texts by the OnStart commands.
        Assert.Equal(new[] { "Ticket head", "Bought in Paris", "Yesterday" }, new[] { ticket.ClueHeader, ticket.ClueText, ticket.ClueText2 });
        UseClue("Slot1", "TicketSpot");
        Assert.Equal(ClueBoardItem.ClueItemStatus.Final, ticket.Status);
        Assert.Equal("Ticket head", Text("LabelText")); // the hovered spot's header
        Assert.True(!Shown("Line") && Shown("Rough") && Shown("1"));
        // The board is not finished while Glove is still unplaced.
        Assert.False(Game.Logged("Board done"));

        // Slot1 again: once Ticket is placed, Glove is the clue in the first slot.
        UseClue("Slot1", "GloveSpot");
        // Placing the last regular clue fires OnClueboardFinish, which adds and places Motive. The
        // count drops to 0, and String appears.
        Assert.True(GameMaster.CluePlaced("Glove") && Shown("Line") && !Shown("Rough") && Shown("String") && Shown("0"));
        Assert.Equal(ClueBoardItem.ClueItemStatus.Final, Get<ClueBoardItem>("FinalSpot").Status);
        Assert.True(Game.Logged("Board done"));

        Game.Click("ClueButton"); // on the board it walks back
        Game.Seconds(2);
        Assert.Equal("Office", Application.loadedLevelName);
        Game.Click("ClueButton"); // a finished board opens as it was left, without finishing again
        Game.Seconds(2);
        Assert.True(Shown("Line") && !Shown("Rough"));
        // A single log line shows that reopening did not run the finish handler a second time.
        Assert.Equal(1, Game.Log.FindAll(l => l.Contains("Board done")).Count);
    }

    [Fact]
    public void CluesThatAreHiddenMisplacedOrWithoutBoard()
    {
        Game.Reset(Data);
        // The chapter becomes Chapter2, Motive is added, Glove is added with 1 and a sound path,
        // and Ticket is placed without ever being held.
        Office("Object Note\n\tOnClick\n\t\tSetChapter Chapter2\n\t\tAddClue Motive\n\t\tAddClue Glove 1 Sounds/GUI/Fanfare\n\t\tPlaceClue Ticket\n", s => Thing(s, "Note", 100));
        RegisterBoard();
        Game.Click("Note");
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip != null && a.clip.name == "Fanfare"); // the clue's own sound
        Assert.True(GameMaster.HasClue("Motive"));
        // Glove counts toward Chapter1 rather than the current Chapter2, so each clue is counted
        // under its own chapter.
        Assert.Equal(0, GameMaster.Instance.Clues.GetUnassignedClueCount("Chapter2"));
        Assert.Equal(1, GameMaster.Instance.Clues.GetUnassignedClueCount("Chapter1")); // the hidden clue is not counted
        Assert.True(Game.Logged("Placing clue which is NOT in the inventory! - Ticket"));
        Game.Seconds(3);
        // Chapter2 has no registered board. The click shows a debug message and does not leave the
        // Office.
        Game.Click("ClueButton");
        Game.Seconds(1);
        Assert.True(HudMessage.IsActive);
        Assert.Equal("Debug: This chapter has no clueboard yet!", Text("message_area"));
        Assert.Equal("Office", Application.loadedLevelName);
    }

    /// <summary>
    /// Object names must match HintScript. Bell, Clock, Safe and Note sit at x = 100, 300, 500 and
    /// 700. The Drawer zoom holds KeyBox and is opened by DrawerTrigger, and HallDoor walks to
    /// Hall.
    /// </summary>
    static void HintOffice(ScreenMaster s)
    {
        string[] things = { "Bell", "Clock", "Safe", "Note" };
        for (int i = 0; i < 4; i++) Thing(s, things[i], 100 + 200 * i);
        AddSpriteObject<Transition>("HallDoor", s.transform, 900, 700, 120, 300, true).TransitionScene = "Hall";
        ZoomView drawer = AddSpriteObject<ZoomView>("Drawer", s.transform, 400, 800, 800, 600, false, -10);
        AddSpriteObject<ScreenObject>("KeyBox", drawer.transform, 700, 600, 100, 100, true, -11);
        AddSpriteObject<ZoomTrigger>("DrawerTrigger", s.transform, 1100, 500, 150, 100, true).Zoom = drawer;
    }

    [Fact]
    public void HintRechargesPointsAtTheActionAndIsSaved()
    {
        Game.Reset(Data);
        Office(HintScript, HintOffice);
        Game.Seconds(9); // 10 s of 20 (Casual): red light, a click does nothing
        Assert.True(Shown("light_red") && !Shown("light_green"));
        // A click while the light is red starts no particles.
        Game.Click("Hint");
        Assert.False(Get<ParticleSystem>("HintParticle(Clone)").isPlaying);

        // One second from Level, plus 9, plus 10 makes 20 s, the full Casual recharge.
        Game.Seconds(10);
        Assert.True(Shown("light_green") && !Shown("light_red"));
        Game.Click("Hint");
        // RingBell is still unused, so the first hint points at Bell.
        Assert.Equal(Area("Bell"), HintTargets()[0]);
        Assert.True(Get<ParticleSystem>("HintParticle(Clone)").isPlaying);
        Assert.True(Shown("light_red")); // used: recharging again

        // Bell's Hint RingBell marks the action as used.
        Game.Click("Bell");
        Assert.True(Hints.HintManager.Instance.FindActionByID("RingBell").WasUsed);
        Assert.True(Game.Logged("Attic location id is duplicatd!")); // the data's twice-given location
        Assert.False(Game.Logged("Null action reported")); // NoHint reports nothing
        GameMaster.UpdateSaveGame();
        // The save keeps used actions per location, each followed by a semicolon.
        Assert.Contains("<HintLocation><ID>Office</ID><Used>RingBell;</Used></HintLocation>", Save());

        // Clock's ResetHint RingBell clears the used flag again.
        Game.Click("Clock");
        Assert.False(Hints.HintManager.Instance.FindActionByID("RingBell").WasUsed);

        string saves = Application.persistentDataPath; // start again on the same save: the used hint is loaded
        Game.Reset(Data);
        // Reset points the game at a new save folder. Restoring the old path makes the new run
        // load the previous file.
        Application.persistentDataPath = saves;
        Level("Office", HintScript, HintOffice);
        // The save was written before Clock cleared the flag, so the reloaded RingBell is used
        // again.
        Assert.True(Hints.HintManager.Instance.FindActionByID("RingBell").WasUsed);
    }

    [Fact]
    public void HintFallsBackToZoomItemWalkAndClueButton()
    {
        Game.Reset(Data);
        Office(HintScript, HintOffice);
        Game.Click("Bell");
        Game.Seconds(20);
        Game.Click("Hint"); // RingBell used; "Never" has two condition lines that can't both hold
        // RingBell is used, and the next step is TakeKey on KeyBox inside the zoom, so the hint
        // points at the trigger that opens it.
        Assert.Equal(Area("DrawerTrigger"), HintTargets()[0]);
        Assert.False(Game.Logged("HINT Never"));

        Game.Click("DrawerTrigger");
        Game.Seconds(1);
        Game.Click("KeyBox");
        Game.Seconds(4); // the Key flies to its slot
        Game.Click("Hint"); // nothing left in the zoom: it closes, and the Safe wants the Key from the inventory
        Assert.Null(GameMaster.CurrentZoom);
        Assert.Equal(Area("Safe"), HintTargets()[0]);
        Assert.Equal(Area("Slot1").center.x, HintTargets()[1].center.x); // the HUD bar slides meanwhile

        // Safe reports OpenSafe and adds Motive.
        Game.Click("Safe");
        Game.Seconds(20);
        Game.Click("Hint"); // Hall's hint needs the (hidden) clue Motive the Safe gave
        Assert.Equal(Area("HallDoor"), HintTargets()[0]);
        Game.Click("Note");
        Game.Click("Hint"); // an unplaced clue comes before walking
        // Only the x of the centre is compared, as with the inventory slot above.
        Assert.Equal(GameMaster.Instance.ClueButton.GetArea(true, false, false).center.x, HintTargets()[0].center.x);

        // two exits: the walk goes toward the nearer hint (Cellar, Vault), not the first exit's (Yard, Garden, Shed)
        Game.Reset(Data);
        Level("Lobby", null, s =>
        {
            AddSpriteObject<Transition>("YardDoor", s.transform, 300, 700, 120, 300, true).TransitionScene = "Yard";
            AddSpriteObject<Transition>("CellarDoor", s.transform, 900, 700, 120, 300, true).TransitionScene = "Cellar";
        });
        Game.Seconds(20);
        Game.Click("Hint");
        Assert.Equal(Area("CellarDoor"), HintTargets()[0]);
    }

    [Fact]
    public void ChapterShowsBannerAndFanfare()
    {
        Game.Reset(Data);
        // Sign sets Chapter1 with a banner key, Back sets Prologue with no key, and Bad sets the
        // unknown Epilogue.
        Office("Object Sign\n\tOnClick\n\t\tSetChapter Chapter1 CHAPTER_Chapter1\nObject Back\n\tOnClick\n\t\tSetChapter Prologue\n"
            + "Object Bad\n\tOnClick\n\t\tSetChapter Epilogue CHAPTER_Chapter1\n", s =>
        {
            Thing(s, "Sign", 100);
            Thing(s, "Back", 400);
            Thing(s, "Bad", 700);
        });
        // The error is logged before any click, so the chapter name is checked when the script is
        // read.
        Assert.True(Game.Logged("Wrong chapter for SetChapter command Epilogue"));
        Assert.False(Shown("ClueButton")); // off in the Prologue
        Game.Click("Sign");
        Assert.Equal("Chapter1", GameMaster.CurrentChapter);
        Assert.True(Shown("ClueButton"));
        // The banner shows the text of CHAPTER_Chapter1.
        Assert.Equal("Chapter 1", Get<ChapterText>("ChapterText").TextObject.Text);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.isPlaying && a.clip != null && a.clip.name == "Fanfare");
        Game.Seconds(10);
        Assert.False(Shown("ChapterText"));

        Game.Click("Bad");
        // When Bad is clicked, the unknown chapter is logged again at run time and shows no
        // banner.
        Assert.True(Game.Logged("Attempt to set unknown chapter Epilogue"));
        Assert.False(Shown("ChapterText"));
        Game.Click("Back");
        Assert.Equal("Prologue", GameMaster.CurrentChapter);
        Assert.False(Shown("ClueButton") || Shown("ChapterText"));
    }

    // "GameMap": block Block0 holds Office, Block1 holds Hall and Attic, Block2 Roof; each location has its marker sprites.
    static void RegisterMap()
    {
        Engine.RegisterLevel("GameMap", Levels.Location("GameMap", null, s =>
        {
            MapGui gui = s.gameObject.AddComponent<MapGui>();
            // A 32x32 texture is packed into the MapIcons atlas and named LockIcon. The lock test
            // finds it by that name under a locked pin.
            PackedTexture icon = PackedTexture.Create(32, 32, new Color[32 * 32]);
            icon.name = "LockIcon";
            TextureAtlas.PackTextures("MapIcons", new List<PackedTexture> { icon }, 64, 0, 1);
            gui.LockedIcon = Sprite.CreateFromPackedTexture(icon, Vector3.zero, 32, 32);
            gui.LockedIcon.transform.parent = s.transform;
            gui.LocationName = AddText("BlockName", s.transform, 853, 900);
            gui.PreviousButton = AddButton("Prev", s.transform, 100, 100, 60, 60);
            gui.NextButton = AddButton("Next", s.transform, 1500, 100, 60, 60);
            AddButton("closebutton", s.transform, 1600, 950, 60, 60);
            gui.AllBlocks = new MapLocationBlock[3];
            string[][] places = { new[] { "Office" }, new[] { "Hall", "Attic" }, new[] { "Roof" } };
            for (int b = 0; b < 3; b++)
            {
                gui.AllBlocks[b] = AddObject<MapLocationBlock>("Block" + b, s.transform);
                gui.AllBlocks[b].MapBlockNameID = "BLOCK_" + b;
                for (int i = 0; i < places[b].Length; i++)
                {
                    string scene = places[b][i];
                    // Pins are named scene+"Pin" and placed at x = 200 or 600 inside their block.
                    MapLocation loc = AddObject<MapLocation>(scene + "Pin", gui.AllBlocks[b].transform, 200 + 400 * i, 600);
                    loc.TransitionScene = scene;
                    // Only Hall gets a NameID. The test shows its cursor text is still the walk
                    // name.
                    if (scene == "Hall") loc.NameID = "MAP_Hall";
                    loc.SecondaryLocations = new string[0];
                    // In the tests, the current location shows its _CL sprite, and the other
                    // visited location shows _AA.
                    foreach (string suffix in new[] { "_AA", "_CL", "_SEL" }) AddSprite(scene + suffix, loc.transform, 200 + 400 * i, 600, 100, 100);
                }
            }
        }));
    }

    /// <summary>
    /// Builds Office with a door and a map button, registers Hall (with Lock and Unlock objects)
    /// and the map, then walks to Hall. Both Office and Hall are then visited, and Hall is current.
    /// </summary>
    static void TwoLocations(string hallScript)
    {
        Office(null, s =>
        {
            AddSpriteObject<Transition>("HallDoor", s.transform, 700, 700, 120, 300, true).TransitionScene = "Hall";
            Button<MapButton>(s.transform, "map");
        });
        Engine.RegisterLevel("Hall", Levels.Location("Hall", hallScript, s =>
        {
            Thing(s, "Lock", 100);
            Thing(s, "Unlock", 400);
            Button<MapButton>(s.transform, "map");
        }));
        RegisterMap();
        Game.Click("HallDoor");
        Game.Seconds(2);
    }

    [Fact]
    public void MapShowsVisitedCurrentAndHintedLocationsAndTravels()
    {
        Game.Reset(Data);
        TwoLocations(null);
        Game.Click("MapButton");
        Game.Seconds(2);
        Assert.Equal("GameMap", Application.loadedLevelName);
        Assert.True(Shown("HallPin") && Shown("Hall_CL") && !Shown("Hall_AA")); // here; Hall's hint needs a clue
        Assert.False(Shown("AtticPin") || Shown("Block0")); // never visited; the other block
        Assert.Equal("BLOCK_1", Text("BlockName"));
        Assert.True(Get<ScreenButton>("Next").ButtonActive);
        // ScreenPointOf returns a nullable point, and .Value throws if the pin has none.
        Engine.SetMousePosition(Program.ScreenPointOf("HallPin").Value);
        Game.Frames(2);
        Assert.Equal("The hall", MouseCursor.Instance.MouseCursorMessage); // a NameID set leaves it its walk name

        // Next from Block1 lands on Block0, so block navigation skips the unvisited Block2 and
        // wraps around.
        Game.Click("Next");
        Assert.True(Shown("OfficePin") && Shown("Office_AA") && !Shown("Office_CL") && !Shown("Block1"));
        Game.Click("Prev"); // back past the never visited Block2
        Assert.True(Shown("HallPin") && !Shown("Block0") && !Shown("Block2"));
        Game.Click("Next");
        // Clicking a pin travels to its TransitionScene after the transition time.
        Game.Click("OfficePin");
        Game.Seconds(2);
        Assert.Equal("Office", Application.loadedLevelName);
    }

    [Fact]
    public void MapLocksAreAnnouncedAndKept()
    {
        Game.Reset(Data);
        // Lock locks Office, locks Block1 and locks fast travel. Unlock unlocks fast travel only.
        TwoLocations("Object Lock\n\tOnClick\n\t\tLockLocation Office\n\t\tLockMap Block1\n\t\tLockFastTravel\n"
            + "Object Unlock\n\tOnClick\n\t\tUnlockFastTravel\n");
        Game.Click("Lock");
        Game.Click("MapButton");
        Game.Seconds(2);
        Assert.True(HudMessage.IsActive);
        Assert.Equal("Map locked", Text("header_area"));
        // While fast travel is locked, the map button shows a message and stays in Hall.
        Assert.Equal("Hall", Application.loadedLevelName);
        // Return dismisses the message before the next clicks.
        Game.Key(KeyCode.Return);

        Game.Click("Unlock");
        Game.Click("MapButton");
        Game.Seconds(2);
        Assert.True(Shown("OfficePin") && !Shown("Block1")); // Block1 is locked: Office's block alone
        // Only one block is left, so Next is disabled.
        Assert.False(Get<ScreenButton>("Next").ButtonActive);
        Assert.NotNull(GameObject.Find("OfficePin").transform.Find("LockIcon"));
        Game.Click("OfficePin");
        // A locked pin shows a black-bar text, and the map stays loaded.
        Assert.Equal("Not yet.", Text("BlackbarText"));
        Game.Seconds(2);
        Assert.Equal("GameMap", Application.loadedLevelName);
        // Closing the map returns to Hall, the scene the map was opened from.
        Game.Click("closebutton");
        Game.Seconds(2);
        Assert.Equal("Hall", Application.loadedLevelName);
    }
}
