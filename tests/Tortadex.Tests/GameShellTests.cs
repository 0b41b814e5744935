// The game shell: start, profiles, main menu, options, pause, save/continue, end of game,
// driven from the host's Splash and MainMenu levels through the game's own input path.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;
using static Builders;

/// <summary>
/// Each test boots a fresh game with Boot, optionally seeding save files, then drives the Splash
/// and MainMenu levels with clicks, keys and typed text. It checks ProfileManager, GameSettings and
/// the XML save files in that boot's save folder.
/// </summary>
public class GameShellTests
{
    // The Office level's script (4 spaces for a tab): the Door gives a bit of everything the save holds.
    const string Office = @"
Object Door
    State Closed
        OnClick
            SetState Open
            Hint Open_door
            PickItem key
            AddClue note
            AddDiary D1
            AddTask find
            SetTrigger Opened
            SetChapter Chapter1
            Disable Lamp
    State Open
Object Lamp
    OnClick
        FinishGame
";

    /// <summary>
    /// Places the Door and Lamp as enabled objects so Game.Click can find them by name; the Office
    /// script gives them their behaviour.
    /// </summary>
    static void Office_(ScreenMaster s)
    {
        AddSpriteObject<ScreenObject>("Door", s.transform, 100, 700, 200, 300, true);
        AddSpriteObject<ScreenObject>("Lamp", s.transform, 500, 700, 100, 100, true);
    }

    /// <summary>
    /// Save files are named save_&lt;profile ID&gt;.xml in the persistent data folder, which
    /// Game.Reset creates new for each boot.
    /// </summary>
    static string SaveFile(string id) { return Path.Combine(Application.persistentDataPath, "save_" + id + ".xml"); }
    static XElement Save(string id) { return XDocument.Load(SaveFile(id)).Root; }
    /// <summary>
    /// lastprofile.dat holds the last profile's name as plain text.
    /// </summary>
    static string LastProfile() { return File.ReadAllText(Path.Combine(Application.persistentDataPath, "lastprofile.dat")); }

    /// <summary>Starts the game as the host does: Splash, then MainMenu (files: save files and lastprofile.dat put in the save folder first).</summary>
    static void Boot(string data = null, params string[] files)
    {
        Game.Reset(data);
        // files come in name/content pairs: entry i is a file name and entry i+1 is its text. They
        // are written after Game.Reset has made the folder and before Splash loads, so the profile
        // scan sees them.
        for (int i = 0; i < files.Length; i += 2) File.WriteAllText(Path.Combine(Application.persistentDataPath, files[i]), files[i + 1]);
        Engine.RegisterLevel("001_Platform", Levels.Location("001_Platform", null, null));
        // The script is written with four spaces per level; Replace turns them into the tabs the
        // scripts use, as in the Debug tests' Door.
        Engine.RegisterLevel("Office", Levels.Location("Office", Office.Replace("    ", "\t"), Office_));
        Application.LoadLevel("Splash");
        // Six seconds (360 frames) lets Splash hand over to MainMenu before a test acts.
        Game.Seconds(6);
    }

    static string SaveXml(string id, string name, string inner)
    {
        // A minimal save: the ICARUSSAVEDGAME root with a Profile of ID and Name, followed by
        // inner as raw XML.
        return "<ICARUSSAVEDGAME><Profile><ID>" + id + "</ID><Name>" + name + "</Name></Profile>" + inner + "</ICARUSSAVEDGAME>";
    }

    /// <summary>
    /// Sets the input string for one step and then runs two frames; \r and \b in the text act as
    /// Return and Backspace in the name box.
    /// </summary>
    static void Type(string text) { Engine.SetInputString(text); Game.Frames(2); }
    // A sub-object of the options dialogue, looked up as the dialogue does.
    static ScreenObject Option(string name) { return UnityEngine.Object.FindObjectOfType<OptionsDialogue>().GetSubobject(name); }
    static string Welcome() { return GameObject.Find("PlayerName").GetComponent<ScreenText>().Text; }
    /// <summary>
    /// GameObject.Find returns only active objects, so a hidden dialogue counts as not shown.
    /// </summary>
    static bool Shown(string name) { return GameObject.Find(name) != null; }
    static string MessageTitle() { return GameObject.Find("header_area").GetComponent<ScreenText>().Text; }
    /// <summary>
    /// 61 one-second frames take game time past a minute, giving the autosave the tests expect a
    /// chance to run.
    /// </summary>
    static void AutoSave() { for (int i = 0; i < 61; i++) Engine.Step(1f); }

    [Fact]
    public void StartBootsToMainMenuWithTheLastProfile()
    {
        Boot();
        // With the game's own data and no save files, boot ends in MainMenu with one GameMaster
        // and a profile Amanda, whose name is written to lastprofile.dat.
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GameMaster)));
        Assert.Equal("Amanda", ProfileManager.CurrentProfileName);
        Assert.Equal("Amanda", LastProfile());
        Assert.Equal("Amanda", Welcome());

        // lastprofile.dat picks Carol, and her save's settings and triggers are applied on load.
        Boot(Game.Data("GameShell"),
            "save_Amanda.xml", SaveXml("Amanda", "Amanda", ""),
            "save_Carol.xml", SaveXml("Carol", "Carol", "<Triggers><Opened /></Triggers><Settings><MusicVolume>0.3</MusicVolume><Difficulty>Expert</Difficulty></Settings>"),
            "lastprofile.dat", "Carol");
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Equal(new[] { "Amanda", "Carol" }, ProfileManager.GetProfileNames().OrderBy(n => n));
        Assert.Equal("Carol", Welcome());
        Assert.Equal(GameSettings.DifficultyType.Expert, GameSettings.Difficulty);
        Assert.Equal(0.3f, MusicManager.MusicVolume);
        Assert.False(GameSettings.Subtitles);
        Assert.True(GameMaster.EvalTrigger("Opened"));
        // Loading the profile also gives the hint manager the Office location.
        Assert.NotNull(Hints.HintManager.Instance.GetLocation("Office"));
    }

    [Fact]
    public void ProfileScanSkipsBadSavesAndFallsBackToTheFirstProfile()
    {
        // Each bad file covers one skip case: unparsable XML, a wrong root and no Profile. Dan's
        // save holds a trigger that is not defined, which is logged.
        Boot(null,
            "save_bad.xml", "not xml <",
            "save_noroot.xml", "<OTHER><Profile><ID>x</ID></Profile></OTHER>",
            "save_noprofile.xml", "<ICARUSSAVEDGAME></ICARUSSAVEDGAME>",
            "save_Dan.xml", SaveXml("Dan", "Dan", "<Triggers><Gone /></Triggers>"),
            "lastprofile.dat", "Nobody");
        Assert.Equal(new[] { "Dan" }, ProfileManager.GetProfileNames());
        Assert.Equal("Dan", Welcome());
        Assert.True(Game.Logged("save_bad.xml is not valid XML file!"));
        Assert.True(Game.Logged("save_noroot.xml is corrupted!"));
        Assert.True(Game.Logged("Save file doesn't contain profile!"));
        // The profile named in lastprofile.dat doesn't exist, so the change fails, the only valid
        // profile, Dan, is used, and his name is written back.
        Assert.True(Game.Logged("Profile change to Nobody has failed!"));
        Assert.True(Game.Logged("Unknown trigger + Gone in the save file!"));
        Assert.Equal("Dan", LastProfile());
    }

    [Fact]
    public void ProfilesAreCreatedSelectedAndDeletedEachWithItsSave()
    {
        Boot();
        Game.Click("PlayerWelcomeButton");
        Game.Click("NewButton");
        Type("Bob");
        Game.Key(KeyCode.Return);
        Type("\r");
        Assert.Equal("Bob", Welcome());
        Assert.False(Shown("ProfileNameEdit"));
        // The new profile's save appears only after an autosave, under its ID Bob.
        AutoSave();
        Assert.Equal("Bob", Save("Bob").Element("Profile").Element("Name").Value);

        Game.Click("PlayerWelcomeButton");
        // Profile1 is the first selector entry, here Amanda; selecting it also rewrites
        // lastprofile.dat.
        Game.Click("Profile1");
        Game.Click("SelectButton");
        Assert.Equal("Amanda", Welcome());
        Assert.Equal("Amanda", LastProfile());
        AutoSave();
        Assert.Equal("Amanda", Save("Amanda").Element("Profile").Element("ID").Value);

        Game.Click("PlayerWelcomeButton");
        // Profile2 is Bob; buttonok confirms the delete, which removes his save file and keeps
        // Amanda's.
        Game.Click("Profile2");
        Game.Click("DeleteButton");
        Game.Click("buttonok");
        Assert.Equal(new[] { "Amanda" }, ProfileManager.GetProfileNames());
        Assert.False(File.Exists(SaveFile("Bob")));
        Assert.True(File.Exists(SaveFile("Amanda")));
        Assert.False(Shown("Profile2"));
    }

    [Fact]
    public void NameEditAndSelectorRules()
    {
        Boot();
        Game.Click("PlayerWelcomeButton");
        Game.Click("NewButton");
        Game.Click("NameCancelButton");                  // cancel: back to the selector
        Assert.True(Shown("PlayerSelector"));
        Game.Click("NewButton");
        Type("\r");                                     // an empty name is ignored
        Assert.True(Shown("ProfileNameEdit"));
        // Only Amanda exists, so a count of 1 shows the empty name was not turned into a profile.
        Assert.Equal(1, ProfileManager.ProfileCount);
        Game.Click("ProfileNameBox");
        Type("Am@an"); Type("x\b"); Type("da!");         // only letters and digits; backspace deletes
        Type("\r");                                     // "Amanda" is taken: back to the selector
        Assert.False(Shown("ProfileNameEdit"));
        Assert.True(Shown("PlayerSelector"));
        Assert.Equal(1, ProfileManager.ProfileCount);

        Game.Click("DeleteButton");                      // the last profile can't be deleted
        Assert.Equal("This is the last profile. It can't be deleted.", GameObject.Find("message_area").GetComponent<ScreenText>().Text);
        Game.Click("buttonok");
        Assert.Equal(1, ProfileManager.ProfileCount);

        // Created straight through ProfileManager, without the dialogues; Eve, made last, is the
        // current profile, as the welcome text shows.
        foreach (string n in new[] { "Bob", "Carol", "Dan", "Eve" }) ProfileManager.CreateProfile(n);
        Game.Click("SelectorCloseButton");
        Game.Click("PlayerWelcomeButton");
        Assert.Equal("Eve", Welcome());
        Game.Click("NewButton");                         // five profiles fill the list
        Assert.Equal("New player", MessageTitle());
        Game.Click("buttonok");
        Game.Click("Profile1");                          // deleting one before the current keeps the current
        Game.Click("DeleteButton");
        Game.Click("buttonok");
        Game.Click("SelectButton");
        Assert.Equal("Eve", ProfileManager.CurrentProfileName);
        Assert.Equal("Eve", Welcome());
    }

    [Fact]
    public void PlayAsksDifficultyThenIntroBarAndVideoThenStartsTheGame()
    {
        Boot(Game.Data("GameShell"));
        Game.Click("PlayButton");
        Assert.True(Shown("DifficultyDialogue"));
        Game.Click("Expert");
        Game.Click("DifficultyOKButton");
        Assert.False(Shown("DifficultyDialogue"));
        // After OK, the black bar shows first, then about three seconds later the intro movie
        // plays while MainMenu is still loaded; after three more seconds 001_Platform is loaded
        // and the chosen difficulty is saved.
        Assert.True(Blackbar.IsActive);
        Game.Seconds(3);
        Assert.True(FSMoviePlayer.IsPlaying);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Game.Seconds(3);
        Assert.Equal("001_Platform", Application.loadedLevelName);
        Assert.Equal(GameSettings.DifficultyType.Expert, GameSettings.Difficulty);
        Assert.Equal("Expert", Save("Amanda").Element("Settings").Element("Difficulty").Value);
    }

    [Fact]
    public void MainMenuButtons()
    {
        Boot();
        Game.Click("PlayButton");
        Game.Click("DifficultyCancelButton");            // cancel: back to the menu, no game
        Assert.True(Shown("PlayButton"));
        // Five more seconds pass with MainMenu still loaded, showing that the cancel started no
        // game.
        Game.Seconds(5);
        Assert.Equal("MainMenu", Application.loadedLevelName);

        Game.Click("OptionsButton");
        Assert.True(OptionsDialogue.IsActive);
        // The path-style name picks the close button inside the options dialogue under the
        // GameMaster clone.
        Game.Click("GameMaster(Clone)/OptionsDialogue/close_button");
        Assert.True(Shown("PlayButton"));

        // Bonus and Credits each show the demo message over a black screen, and Return closes
        // both.
        foreach (string b in new[] { "BonusButton", "CreditsButton" })
        {
            Game.Click(b);
            Assert.Equal("Not available in the demo.", GameObject.Find("message_area").GetComponent<ScreenText>().Text);
            Assert.True(Shown("BlackScreen"));
            Game.Key(KeyCode.Return);
            Assert.False(HudMessage.IsActive);
            Assert.False(Shown("BlackScreen"));
        }

        // Exit asks first: cancel leaves QuitRequested false, and OK sets it.
        Game.Click("ExitButton");
        Assert.Equal("Quit", MessageTitle());
        Game.Click("buttoncancel");
        Assert.False(Engine.QuitRequested);
        Game.Click("ExitButton");
        Game.Click("buttonok");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void PlayWithASaveContinuesOrRefuses()
    {
        Boot(null, "save_Amanda.xml", "<OTHER />");        // a corrupted save: error, then a new game
        Game.Click("PlayButton");
        Assert.Equal("Error", MessageTitle());
        Assert.True(Shown("DifficultyDialogue"));

        // A save marked FINISHED is not continued: a Finished message shows, no difficulty
        // dialogue appears, and two seconds later MainMenu is still loaded.
        Boot(null, "save_Amanda.xml", SaveXml("Amanda", "Amanda", "<CurrentScene>SCENEOffice</CurrentScene><FINISHED />"));
        Game.Click("PlayButton");
        Assert.Equal("Finished", MessageTitle());
        Assert.False(Shown("DifficultyDialogue"));
        Game.Seconds(2);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void OptionsChangeSettingsSaveThemAndReadThemBack()
    {
        Boot();
        Game.Click("OptionsButton");
        // From the defaults, one step right moves music from 0.6 to 0.7; one step left leaves
        // sounds at 0.9; the three toggles turn subtitles and the custom cursor off and fullscreen
        // on; one difficulty click gives Normal.
        Game.Click("GameMaster(Clone)/OptionsDialogue/slider/right");
        Game.Click("GameMaster(Clone)/OptionsDialogue/slider2/left");
        Game.Click("toggle1");
        Game.Click("toggle2");
        Game.Click("toggle3");
        Game.Click("buttondifficulty");
        Assert.Equal(0.7f, MusicManager.MusicVolume, 4);
        // The music source plays at 0.49 for a music setting of 0.7, while each sound source takes
        // 0.9 as set.
        Assert.Equal(0.49f, GameObject.Find("MusicManager").GetComponent<AudioSource>().volume, 4);
        Assert.Equal(0.9f, SoundManager.Volume, 4);
        Assert.All(GameObject.Find("SoundManager").GetComponents<AudioSource>(), s => Assert.Equal(0.9f, s.volume, 4));
        Assert.False(GameSettings.Subtitles);
        Assert.False(MouseCursor.CustomCursor);
        Assert.True(Screen.fullScreen);
        Assert.Equal(GameSettings.DifficultyType.Normal, GameSettings.Difficulty);
        // OK closes the dialogue and saves the settings into Amanda's file.
        Game.Click("buttonok");
        Assert.False(OptionsDialogue.IsActive);

        XElement s = Save("Amanda").Element("Settings");
        // The Settings element holds exactly these five elements in this order; subtitles and the
        // custom cursor are not among them.
        Assert.Equal(new[] { "Fullscreen", "TutorialEnabled", "MusicVolume", "SoundsVolume", "Difficulty" }, s.Elements().Select(e => e.Name.LocalName));
        Assert.Equal("Normal", s.Element("Difficulty").Value);

        ProfileManager.CreateProfile("Bob");                      // Bob plays with the defaults
        Assert.Equal(0.6f, MusicManager.MusicVolume);
        Assert.True(GameSettings.Subtitles);
        Game.Click("PlayerWelcomeButton");
        Game.Click("Profile1");
        Game.Click("SelectButton");                              // back to Amanda: her settings
        Assert.Equal(0.7f, MusicManager.MusicVolume, 4);
        Assert.Equal(0.9f, SoundManager.Volume, 4);
        Assert.False(GameSettings.Subtitles);
        Assert.False(GameSettings.CustomCursor);
        Assert.True(GameSettings.TutorialEnabled);
        Assert.Equal(GameSettings.DifficultyType.Normal, GameSettings.Difficulty);
    }

    [Fact]
    public void SliderAndDifficultyButtonRules()
    {
        Boot();
        Game.Click("OptionsButton");
        Slider music = (Slider)Option("slider");
        Rect r = music.SlideArea.ScreenRectangle;
        Camera cam = SceneCamera.Instance.GUICamera;
        // Clicks a quarter of the way along the music slider's area, converted from GUI-camera
        // world space to screen, which sets the volume to about 0.25.
        Game.ClickAt(cam.WorldToScreenPoint(new Vector3(r.xMin + r.width / 4, r.center.y, 0)));
        Assert.Equal(0.25f, MusicManager.MusicVolume, 2);
        // Three left steps from 0.25 would reach -0.05, but the volume stops at 0.
        for (int i = 0; i < 3; i++) Game.Click("GameMaster(Clone)/OptionsDialogue/slider/left");
        Assert.Equal(0f, MusicManager.MusicVolume);              // clamped at 0
        for (int i = 0; i < 3; i++) Game.Click("buttondifficulty");
        Assert.Equal(GameSettings.DifficultyType.Casual, GameSettings.Difficulty); // Casual, Normal, Expert, Casual
        // The fourth click lands on Normal, whose button caption reads Advanced.
        Game.Click("buttondifficulty");
        Assert.Equal("Advanced", Option("buttondifficulty").GetComponentInChildren<ScreenText>().Text);
    }

    [Fact]
    public void EscapeInALocationPausesAndThePauseMenuWorks()
    {
        Boot();
        Game.Click("PlayButton");
        Game.Click("DifficultyOKButton");
        // Eight seconds covers the black bar, the movie and the level load.
        Game.Seconds(8);
        Assert.Equal("001_Platform", Application.loadedLevelName);

        Game.Key(KeyCode.Escape);
        Assert.True(PauseDialogue.IsActive);
        Game.Click("button1");                                   // resume
        Assert.False(PauseDialogue.IsActive);

        Game.Key(KeyCode.Escape);
        Game.Click("button2");                                   // options
        Assert.False(PauseDialogue.IsActive);
        Assert.True(OptionsDialogue.IsActive);
        // The save is deleted first, so its return shows that closing the options saved.
        File.Delete(SaveFile("Amanda"));
        Game.Key(KeyCode.Escape);                                // closes the options and saves
        Assert.False(OptionsDialogue.IsActive);
        Assert.False(PauseDialogue.IsActive);
        Assert.True(File.Exists(SaveFile("Amanda")));

        HelpPage.Show();                                         // no button opens it; Escape closes it
        Game.Key(KeyCode.Escape);
        Assert.False(HelpPage.IsActive);
        Assert.False(PauseDialogue.IsActive);

        Game.Key(KeyCode.Escape);
        Game.Click("button3");                                   // extras: demo message
        Assert.Equal("Not available in the demo.", GameObject.Find("message_area").GetComponent<ScreenText>().Text);
        Game.Key(KeyCode.Escape);                                // Escape answers the message, no pause
        Assert.False(HudMessage.IsActive);
        Assert.False(PauseDialogue.IsActive);

        Game.Key(KeyCode.Escape);
        Game.Click("button4");                                   // quit: cancel returns to the pause menu
        Game.Click("buttoncancel");
        Assert.True(PauseDialogue.IsActive);
        Game.Click("button4");
        Game.Click("buttonok");
        Game.Seconds(2);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        // Quitting to the menu saved the current scene, 001_Platform.
        Assert.Equal("SCENE001_Platform", Save("Amanda").Element("CurrentScene").Value);
        Game.Key(KeyCode.Escape);                                // no pause in the menu
        Assert.False(PauseDialogue.IsActive);
    }

    [Fact]
    public void AutosaveHoldsTheGameAndContinueRestoresIt()
    {
        Boot(Game.Data("GameShell"));
        // Loads Office directly without the menu flow; clicking the Door runs its script, which
        // touches each part of the save checked below.
        GameMaster.LoadScene("Office");
        Game.Seconds(2);
        Game.Click("Door");
        Game.Seconds(1);
        AutoSave();
        string xml = File.ReadAllText(SaveFile("Amanda"));
        XElement save = XElement.Parse(xml);
        Assert.Equal("SCENEOffice", save.Element("CurrentScene").Value);
        Assert.Equal("Chapter1", save.Element("CurrentChapter").Value);
        // Scene states sit under SCENES/SCENE_<level>, and each object's state under
        // SCENE_<level>_<object>.
        XElement scene = save.Element("SCENES").Element("SCENE_Office");
        Assert.Equal("Office", scene.Element("SceneID").Value);
        Assert.Equal("Open", scene.Element("SCENE_Office_Door").Element("Script").Element("Door").Element("CurrentState").Value);
        Assert.NotNull(scene.Element("SCENE_Office_Lamp").Element("Disabled"));
        Assert.Equal("key", save.Element("Inventory").Element("Item").Element("ID").Value);
        Assert.Equal("note", save.Element("Clues").Element("Clue").Element("ID").Value);
        Assert.Equal("D1", save.Element("Diary").Element("Entry").Element("ID").Value);
        Assert.Equal("find", save.Element("Tasks").Element("TASK").Value);
        Assert.NotNull(save.Element("Triggers").Element("Opened"));
        Assert.Equal("Open_door;", save.Element("Hints").Element("HintLocation").Element("Used").Value);
        Assert.NotNull(save.Element("Settings"));

        // Boots again with that XML as Amanda's save; Play then continues into Office with
        // everything restored instead of asking for difficulty.
        Boot(Game.Data("GameShell"), "save_Amanda.xml", xml, "lastprofile.dat", "Amanda");
        Game.Click("PlayButton");
        Game.Seconds(2);
        Assert.Equal("Office", Application.loadedLevelName);
        Assert.Equal("Open", GameObject.Find("Door").GetComponent<ScreenObject>().CurrentState);
        Assert.False(Shown("Lamp"));
        Assert.True(GameMaster.HasItem("key") && GameMaster.HasClue("note") && GameMaster.HasDiaryEntry("D1") && GameMaster.HasTask("find"));
        Assert.True(GameMaster.EvalTrigger("Opened"));
        Assert.Equal("Chapter1", GameMaster.CurrentChapter);
        Assert.True(Hints.HintManager.Instance.FindActionByID("Open_door").WasUsed);
    }

    [Fact]
    public void MenuSavesKeepTheSceneAndProfilesDontShareProgress()
    {
        Boot(Game.Data("GameShell"), "save_Amanda.xml", SaveXml("Amanda", "Amanda", "<CurrentScene>SCENEOffice</CurrentScene><Inventory><Item><ID>key</ID><Count>1</Count></Item></Inventory>"));
        AutoSave();                                              // in the menu: the saved game stays
        Assert.Equal("SCENEOffice", Save("Amanda").Element("CurrentScene").Value);
        Assert.Equal("key", Save("Amanda").Element("Inventory").Element("Item").Element("ID").Value);
        Assert.True(GameMaster.HasItem("key"));

        // Creating Bob switches to him with empty progress; his autosave has no CurrentScene, so
        // Play asks for difficulty.
        ProfileManager.CreateProfile("Bob");
        Assert.False(GameMaster.HasItem("key"));
        AutoSave();
        Assert.Null(Save("Bob").Element("CurrentScene"));
        Game.Click("PlayButton");                                // Bob has no game: difficulty first
        Assert.True(Shown("DifficultyDialogue"));
    }

    [Fact]
    public void FinishDemoShowsTheEndThenQuits()
    {
        Boot(Game.Data("GameShell"));
        // A level whose Door runs FinishDemo; Office_ supplies the Door and Lamp layout.
        Engine.RegisterLevel("End", Levels.Location("End", "Object Door\n\tOnClick\n\t\tFinishDemo\n", Office_));
        GameMaster.LoadScene("End");
        Game.Seconds(2);
        Game.Click("Door");
        // The end message waits for OK before quit is requested, and the game is then marked
        // finished.
        Assert.Equal("THE END", MessageTitle());
        Assert.False(Engine.QuitRequested);
        Game.Click("buttonok");
        Assert.True(Engine.QuitRequested);
        Assert.True(GameMaster.FinishedGame);
        Assert.NotNull(Save("Amanda").Element("FINISHED")); // a restart refuses to continue
    }
}
