// The menu levels as their scene files held them ("Splash", "MainMenu"), and a small helper that builds a
// content level (a ScreenMaster with its script and ScreenObjects) for tests. Register a builder with
// Engine.RegisterLevel: the objects it makes get Awake/OnEnable once it returns, as in a loaded scene.
using System;
using UnityEngine;
using static Builders;

public static class Levels
{
    const float W = GamePrefabs.Width, H = GamePrefabs.Height;

    /// <summary>Registers the "GameMaster" and "HOHUD" prefabs and the "Splash" and "MainMenu" levels with the stand-in.</summary>
    public static void RegisterAll()
    {
        Engine.RegisterPrefab("GameMaster", GamePrefabs.BuildGameMaster);
        Engine.RegisterPrefab("HOHUD", GamePrefabs.BuildHOHud);
        Engine.RegisterLevel("Splash", BuildSplash);
        Engine.RegisterLevel("MainMenu", () => BuildMainMenu());
    }

    /// <summary>"Splash": the Splash behaviour with the AudioSource it plays with the logo video.</summary>
    public static void BuildSplash()
    {
        GameObject go = Node("Splash", null);
        go.AddComponent<AudioSource>();
        go.AddComponent<Splash>();
    }

    /// <summary>"MainMenu": a ScreenMaster with MainMenu (MainMenu.cs fields), its buttons, the profile
    /// dialogues (PlayerWelcomeButton, PlayerSelector, ProfileNameEdit) and DifficultyDialogue.</summary>
    public static MainMenu BuildMainMenu()
    {
        ScreenMaster screen = BuildScreen("MainMenu", null);
        Transform root = screen.transform;
        MainMenu menu = screen.gameObject.AddComponent<MainMenu>();

        menu.ArtData = Node("ArtData", root);
        AddSprite("Background", menu.ArtData.transform, 0, H, W, H, false, 100);
        // The intro animation MainMenu.Update waits for (the scene had none playing at load).
        menu.AnimatedIntro = menu.ArtData.AddComponent<Animation>();
        menu.BlackScreen = AddSprite("BlackScreen", root, 0, H, W, H, false, 10).gameObject;

        menu.MainButtons = AddObject<ScreenObject>("MainButtons", root);
        Transform buttons = menu.MainButtons.transform;
        menu.PlayButton = AddButton("PlayButton", buttons, 703, 600, 300, 60);
        menu.OptionsButton = AddButton("OptionsButton", buttons, 703, 520, 300, 60);
        menu.BonusButton = AddButton("BonusButton", buttons, 703, 440, 300, 60);
        menu.CreditsButton = AddButton("CreditsButton", buttons, 703, 360, 300, 60);
        menu.ExitButton = AddButton("ExitButton", buttons, 703, 280, 300, 60);

        PlayerWelcomeButton welcome = AddSpriteObject<PlayerWelcomeButton>("PlayerWelcomeButton", root, 40, 920, 400, 60, true);
        welcome.PlayerNameObject = AddText("PlayerName", welcome.transform, 60, 900, -1);
        menu.WelcomeButton = welcome;

        Transform dialogs = Node("Dialogs", root).transform;
        menu.PlayerSelector = BuildPlayerSelector(dialogs);
        menu.PlayerNameEdit = BuildProfileNameEdit(dialogs);
        menu.Difficulty = BuildDifficulty(dialogs);
        // No OptionsDialogue here: its static instance is the GameMaster prefab's, which the menu shows too.
        return menu;
    }

    /// <summary>PlayerSelector: Close/New/Delete/Select buttons and five ProfileSelectButtons (a "select" sprite and a text each).</summary>
    static PlayerSelector BuildPlayerSelector(Transform parent)
    {
        PlayerSelector s = AddSpriteObject<PlayerSelector>("PlayerSelector", parent, 503, 800, 700, 640, false, -5);
        Transform t = s.transform;
        s.CloseButton = AddButton("SelectorCloseButton", t, 1140, 795, 50, 50, -6);
        s.NewButton = AddButton("NewButton", t, 543, 250, 180, 50, -6);
        s.DeleteButton = AddButton("DeleteButton", t, 763, 250, 180, 50, -6);
        s.SelectButton = AddButton("SelectButton", t, 983, 250, 180, 50, -6);
        s.ProfileButtons = new ProfileSelectButton[5];
        for (int i = 0; i < 5; i++)
        {
            float y = 700 - i * 80;
            ProfileSelectButton b = AddObject<ProfileSelectButton>("Profile" + (i + 1), t, 603, y, -6);
            AddSprite("select", b.transform, 603, y, 500, 60, false, -6);
            AddText("ProfileName", b.transform, 623, y - 10, -7);
            s.ProfileButtons[i] = b;
        }
        return s;
    }

    /// <summary>ProfileNameEdit: OK/Cancel buttons and the EditableText name box (its ScreenText comes with it).</summary>
    static ProfileNameEdit BuildProfileNameEdit(Transform parent)
    {
        ProfileNameEdit e = AddSpriteObject<ProfileNameEdit>("ProfileNameEdit", parent, 553, 650, 600, 300, false, -5);
        Transform t = e.transform;
        e.OKButton = AddButton("NameOKButton", t, 603, 420, 200, 50, -6);
        e.CancelButton = AddButton("NameCancelButton", t, 903, 420, 200, 50, -6);
        EditableText box = AddSpriteObject<EditableText>("ProfileNameBox", t, 603, 560, 500, 60, true, -6);
        AddText(box.GetComponent<ScreenText>());
        e.TextBox = box;
        return e;
    }

    /// <summary>DifficultyDialogue: Casual/Advanced/Expert, Close, OK and Cancel buttons and four description texts.</summary>
    static DifficultyDialogue BuildDifficulty(Transform parent)
    {
        DifficultyDialogue d = AddSpriteObject<DifficultyDialogue>("DifficultyDialogue", parent, 403, 850, 900, 740, false, -5);
        Transform t = d.transform;
        d.Casual = AddButton("Casual", t, 453, 750, 240, 60, -6);
        d.Advanced = AddButton("Advanced", t, 733, 750, 240, 60, -6);
        d.Expert = AddButton("Expert", t, 1013, 750, 240, 60, -6);
        d.CasDesc = AddText("CasDesc", t, 573, 670, -6);
        d.AdvDesc = AddText("AdvDesc", t, 853, 670, -6);
        d.ExpDesc = AddText("ExpDesc", t, 1133, 670, -6);
        d.Description = AddText("Description", t, 453, 600, -6);
        d.CloseButton = AddButton("DifficultyCloseButton", t, 1240, 845, 50, 50, -6);
        d.OkButton = AddButton("DifficultyOKButton", t, 553, 200, 200, 50, -6);
        d.CancelButton = AddButton("DifficultyCancelButton", t, 953, 200, 200, 50, -6);
        return d;
    }

    /// <summary>A screen root as a location scene holds one: a ScreenMaster named name with its script
    /// (null: none). Add the level's ScreenObjects under it (Builders.AddSpriteObject and friends).</summary>
    public static ScreenMaster BuildScreen(string name, string scriptText)
    {
        ScreenMaster screen = AddObject<ScreenMaster>(name, null);
        screen.MusicList = new AudioClip[0];
        if (scriptText != null)
        {
            screen.ScreenScript = new TextAsset(scriptText);
            screen.ScreenScript.name = name;
        }
        return screen;
    }

    /// <summary>A level builder for Engine.RegisterLevel: a screen named name with its script, filled by content.
    /// Example: Engine.RegisterLevel("001_Platform", Levels.Location("001_Platform", script,
    /// s => Builders.AddSpriteObject&lt;ScreenObject&gt;("Door", s.transform, 100, 500, 200, 300, true)));</summary>
    public static Action Location(string name, string scriptText, Action<ScreenMaster> content)
    {
        return () =>
        {
            ScreenMaster screen = BuildScreen(name, scriptText);
            if (content != null) content(screen);
        };
    }
}
