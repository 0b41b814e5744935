// The GameMaster prefab as Unity would load it (Resources "GameMaster", GameMaster.cs Instance): the
// GameMaster with its IngameDebug and InputManager, the camera rig and the HUD objects whose fields and
// lookups the game's code dereferences, named as the code looks them up. Likewise the HO HUD prefab that
// every HO scene loads (Resources "HOHUD", HOScreen.Awake). Only objects the code reaches.
using UnityEngine;
using static Builders;

public static class GamePrefabs
{
    public const float Width = 1706, Height = 960;

    /// <summary>Builds the "GameMaster" prefab (call it from the prefab builder the host registers).</summary>
    public static GameObject BuildGameMaster()
    {
        GameObject root = Node("GameMaster", null);
        GameMaster gm = root.AddComponent<GameMaster>();
        root.AddComponent<IngameDebug>();
        // GameMaster.Awake hooks InputManager.Instance, which finds this one: it lives as long as the GameMaster.
        root.AddComponent<InputManager>();

        BuildCamera(root.transform);
        BuildMouseCursor(root.transform);
        BuildActivePlaceSparkle(root.transform);

        // Objects whose Awake/Start moves them one level up (transform.parent = transform.parent.parent) sit in "HUD".
        Transform hud = Node("HUD", root.transform).transform;
        gm.AdventureHUD = BuildAdventureHUD(hud, out gm.InventoryHUD);
        gm.ZoomFrameHUD = BuildZoomFrame(hud);
        BuildHudMessage(hud);
        BuildBlackbar(hud);
        BuildDialogue(hud);
        BuildTasksHUD(hud);
        BuildTutorialWindow(hud);
        BuildOptionsDialogue(hud);
        BuildPauseDialogue(hud);
        BuildHelpPage(hud);
        BuildDiaryPage(hud);
        BuildPickedItemAnimation(hud);
        BuildHintEffect(hud);
        // The HUD is drawn by its own camera on layer "HUD" (ActivePlaceSparkle, MouseHoverObject and ZoomView tell it by that).
        Utils.SetLayerRecursively(hud.gameObject, LayerMask.NameToLayer("HUD"));

        Serialize(root.transform);
        // The GUI windows GameMaster.GUIWinActive names take clicks while one of them is open.
        foreach (ScreenObject dlg in root.GetComponentsInChildren<ScreenObject>(true))
        {
            if (dlg is PauseDialogue || dlg is HelpPage || dlg is HudMessage || dlg is OptionsDialogue) SetPriority(dlg, 10);
        }
        return root;
    }

    /// <summary>Builds the "HOHUD" prefab (HOUI.cs HOHud fields): the mis-click sound and black effect, the pick
    /// effect prefab, quit/back buttons, the HO hint, three slots (a "ClickSlot" sprite and a text each) and the
    /// toolkit frame: a tool ("Tool" sprite) and its cursor per tool type, the magnifier with its full-screen click area.</summary>
    public static GameObject BuildHOHud()
    {
        GameObject root = Node("HOHUD", null);
        HOHud hud = root.AddComponent<HOHud>();
        Transform t = root.transform;
        hud.MisClickSound = Resources.Load("Sounds/GUI/MisClick", typeof(AudioClip)) as AudioClip;
        hud.BlackEffect = AddSprite("BlackEffect", t, 0, Height, Width, Height, false, -80).gameObject;
        hud.PickEffect = ParticlePrefab("PickEffect");
        hud.QuitButton = AddButton("QuitButton", t, 1580, 950, 110, 40, -10);
        hud.BackTrigger = AddButton("BackTrigger", t, 1580, 900, 110, 40, -10);

        hud.Hint = AddHintButton("HOHint", t, -10);

        hud.InventorySlots = new HOItemSlot[3];
        for (int i = 0; i < 3; i++)
        {
            float x = 400 + i * 140;
            HOItemSlot slot = AddObject<HOItemSlot>("Slot" + i, t, x, 120, -10);
            AddSprite("ClickSlot", slot.transform, x, 120, 110, 110, true, -10);
            AddText("SlotText", slot.transform, x + 55, 20, -11);
            hud.InventorySlots[i] = slot;
        }

        // HOHud.Awake finds the tools under it; the order of the names is HOTool.HOToolType's.
        hud.LeftFrame = Node("LeftFrame", t).AddComponent<HOHudLeftFrame>();
        System.Type[] cursors = { typeof(HOMagnifier), typeof(HOSpray), typeof(HOBrush), typeof(HOFlashlight) };
        string[] names = { "Magnifier", "Blood", "Fingerprint", "Flashlight" };
        for (int i = 0; i < 4; i++)
        {
            float y = 900 - i * 100;
            HOTool tool = AddObject<HOTool>(names[i] + "Tool", hud.LeftFrame.transform, 10, y, -10);
            tool.ToolType = (HOTool.HOToolType)i;
            AddSprite("Tool", tool.transform, 10, y, 80, 80, true, -10);
            HOToolCursor cursor = (HOToolCursor)Node(names[i] + "Cursor", t).AddComponent(cursors[i]);
            if (cursor is HOMagnifier)
            {
                ((HOMagnifier)cursor).Detector = AddSpriteObject<HOMagnifyDetect>("MagnifyDetector", t, 0, Height, Width, Height, true, -90).gameObject;
            }
            tool.CursorTool = cursor;
        }
        Serialize(t);
        return root;
    }

    /// <summary>SceneCamera with its GUI, location and zoom cameras (orthographic, half the screen height,
    /// centred as SceneCamera.ReturnSceneCamera puts them) and the zoom backdrop sprite with its AlphaFader.</summary>
    static void BuildCamera(Transform parent)
    {
        SceneCamera sc = AddObject<SceneCamera>("SceneCamera", parent);
        sc.GUICamera = MakeCamera("GUICamera", sc.transform);
        sc.LocationCamera = MakeCamera("LocationCamera", sc.transform);
        sc.ZoomCamera = MakeCamera("ZoomCamera", sc.transform);
        sc.ZoomCamera.enabled = false;
        sc.ZoomBackground = AddSprite("ZoomBackground", sc.transform, 0, Height, Width, Height, false, 50);
        sc.ZoomBackground.gameObject.AddComponent<AlphaFader>();
    }

    /// <summary>MouseCursor with a cursor object per MouseCursorType it shows (Generic falls back to Normal);
    /// the Hand cursor plays its AnimatedSprite while a button is down (MouseAnimatedCursor).</summary>
    static void BuildMouseCursor(Transform parent)
    {
        GameObject cursor = Node("MouseCursor", parent, 0, 0, -100);
        foreach (string type in System.Enum.GetNames(typeof(MouseCursor.MouseCursorType)))
        {
            if (type == "Generic") continue;
            if (type != "Hand") { AddSprite(type, cursor.transform, 0, 0, 48, 48, false, -100); continue; }
            GameObject hand = Node(type, cursor.transform, 0, 0, -100);
            AnimatedSprite ani = AddObject<AnimatedSprite>("HandAnimation", hand.transform, 0, 0, -100);
            for (int i = 0; i < 3; i++) AddSprite("Hand" + i, ani.transform, 0, 0, 48, 48, false, -100);
            hand.AddComponent<MouseAnimatedCursor>();
        }
        cursor.AddComponent<MouseCursor>();
    }

    /// <summary>ActivePlaceSparkle (GameMaster.Awake finds it) with the sparkle animation it plays on a clickable place.</summary>
    static void BuildActivePlaceSparkle(Transform parent)
    {
        GameObject sparkle = Node("ActivePlaceSparkle", parent);
        AnimationClip clip = new AnimationClip();
        clip.name = "Sparkle";
        clip.length = 1f;
        sparkle.AddComponent<Animation>().clip = clip;
        sparkle.AddComponent<ActivePlaceSparkle>();
    }

    static Camera MakeCamera(string name, Transform parent)
    {
        Camera cam = Node(name, parent, Width / 2, Height / 2, -500).AddComponent<Camera>();
        cam.orthographicSize = Height / 2;
        return cam;
    }

    /// <summary>AdventureHUD (AdventureHUD.cs fields) with the HUD bar: hint gauge, menu/guide/puzzle-reset/
    /// item-scene-close buttons, HUD lock toggle, clue and book buttons and the inventory bar.</summary>
    static AdventureHUD BuildAdventureHUD(Transform parent, out InventoryHUD inventory)
    {
        AdventureHUD a = AddObject<AdventureHUD>("AdventureHUD", parent);
        Transform t = a.transform;
        a.HUDHolder = Node("HUDHolder", t);
        Transform bar = a.HUDHolder.transform;
        a.HudDetector = AddSprite("HudDetector", bar, 0, 130, Width, 130, false, 5);
        a.DetectiveCase = AddSprite("DetectiveCase", bar, 1500, 130, 100, 100, false, -1);
        a.MenuButton = AddButton("MenuButton", bar, 1580, 125, 110, 35, -2);
        a.GuideButton = AddButton("GuideButton", bar, 1580, 85, 110, 35, -2);
        a.PuzzleReset = AddButton("PuzzleReset", bar, 1580, 45, 110, 35, -2);
        a.ItemSceneClose = AddButton("ItemSceneClose", t, 1600, 940, 90, 40, -5);
        a.HudLocker = AddToggle("HudLocker", bar, 1660, 175, 30, 30, -2);

        a.Hint = AddHintButton("Hint", bar, -2);

        ClueButton clue = AddObject<ClueButton>("ClueButton", bar, 140, 120, -2);
        AddSprite("clickable_area", clue.transform, 140, 120, 90, 90, true, -2);
        AddAnimated("cluesprite", clue.transform, 140, 120, 90, 90);
        AddAnimated("clueactive", clue.transform, 140, 120, 90, 90);
        AddSpriteObject<ScreenObject>("Effect", clue.transform, 140, 120, 90, 90, false, -2.5f);
        for (int i = 0; i < 10; i++)
        {
            AddSprite(i.ToString(), clue.transform, 200, 120, 25, 25, false, -3);
        }

        BookButton book = AddObject<BookButton>("BookButton", bar, 240, 120, -2);
        AddSprite("clickable_area", book.transform, 240, 120, 90, 90, true, -2);
        AddAnimated("booksprite", book.transform, 240, 120, 90, 90);

        inventory = BuildInventory(bar);

        a.PostSceneBlack = AddSprite("PostSceneBlack", t, 0, Height, Width, Height, false, -90).gameObject.AddComponent<AlphaFader>();

        ChapterText chapter = AddSpriteObject<ChapterText>("ChapterText", t, 453, 600, 800, 120, true, -20);
        chapter.TextObject = AddText("text", chapter.transform, 853, 540, -21);
        a.ChapterText = chapter;
        return a;
    }

    /// <summary>An AnimatedSprite sub-object (ClueButton/BookButton look theirs up by name) with three frame sprites
    /// (its hover and attention animations play them); the button's own clickable_area takes the clicks.</summary>
    static AnimatedSprite AddAnimated(string name, Transform parent, float x, float y, float w, float h)
    {
        AnimatedSprite a = AddSpriteObject<AnimatedSprite>(name, parent, x, y, w, h, false, -1.9f);
        for (int i = 1; i < 3; i++) AddSprite(name + "_frame" + i, a.transform, x, y, w, h, false, -1.9f);
        return a;
    }

    /// <summary>InventoryHUD: seven InventorySlots (MoveInventoryRight counts seven), arrows, header, help text and return area.</summary>
    static InventoryHUD BuildInventory(Transform parent)
    {
        InventoryHUD inv = AddObject<InventoryHUD>("InventoryHUD", parent);
        Transform t = inv.transform;
        inv.Slots = new InventorySlot[7];
        for (int i = 0; i < 7; i++)
        {
            float x = 420 + i * 140;
            InventorySlot slot = AddObject<InventorySlot>("Slot" + (i + 1), t, x, 120, -2);
            AddSprite("ItemSprite", slot.transform, x, 120, 110, 110, false, -2);
            AddSprite("SlotIcon", slot.transform, x, 120, 110, 110, false, -2.2f);
            AddText("SlotText", slot.transform, x + 55, 140, -3);
            inv.Slots[i] = slot;
        }
        inv.LeftMove = AddButton("LeftMove", t, 350, 100, 50, 70, -2);
        inv.RightMove = AddButton("RightMove", t, 1400, 100, 50, 70, -2);
        inv.Header = AddText("Header", t, 420, 160, -2);
        inv.HelpText = AddText("HelpText", t, 420, 80, -2);
        // InventoryReturnArea: a sprite of its own behind the slots, clickable while an item is held.
        AddSprite("InventoryReturnArea", t, 350, 130, 1100, 130, false, -1).gameObject.AddComponent<InventoryReturnArea>();
        return inv;
    }

    /// <summary>ZoomFrame with its ZoomArea and ZoomBackground sprites.</summary>
    static ZoomFrame BuildZoomFrame(Transform parent)
    {
        ZoomFrame z = AddObject<ZoomFrame>("ZoomFrame", parent, 0, 0, -30);
        z.ZoomBackground = AddSprite("FrameBackground", z.transform, 0, Height, Width, Height, false, -29);
        z.ZoomArea = AddSprite("ZoomArea", z.transform, 353, 800, 1000, 640, false, -30);
        return z;
    }

    /// <summary>HudMessage: buttonok/buttoncancel and the direct children header_area/message_area.</summary>
    static void BuildHudMessage(Transform parent)
    {
        HudMessage m = AddSpriteObject<HudMessage>("HudMessage", parent, 553, 680, 600, 400, false, -60);
        AddText("header_area", m.transform, 853, 650, -61);
        AddText("message_area", m.transform, 853, 560, -61);
        AddButton("buttonok", m.transform, 633, 360, 160, 50, -62).LocalizedTextID = "GUI_OK";
        AddButton("buttoncancel", m.transform, 913, 360, 160, 50, -62).LocalizedTextID = "GUI_CANCEL";
    }

    /// <summary>Blackbar (subtitles) with its TextSprite and BackgroundSprite.</summary>
    static void BuildBlackbar(Transform parent)
    {
        Blackbar b = AddObject<Blackbar>("Blackbar", parent, 0, 260, -40);
        b.BackgroundSprite = AddSprite("BlackbarBackground", b.transform, 0, 260, Width, 100, false, -40);
        b.TextSprite = AddText("BlackbarText", b.transform, 853, 220, -41);
    }

    /// <summary>DialogueManager (NPC dialogues): a clickable area above the HUD bar (skips text, or goes to the NPC),
    /// its DialogueQuestions with buttons Question0..5, the DialogueQuitButton and DialogueSkipperInfo with its Skipper sprite.</summary>
    static void BuildDialogue(Transform parent)
    {
        DialogueManager d = AddSpriteObject<DialogueManager>("DialogueManager", parent, 0, Height, Width, Height - 130, true, -10);
        DialogueQuestions q = AddObject<DialogueQuestions>("DialogueQuestions", d.transform, 0, 0, -12);
        for (int i = 0; i < 6; i++) AddButton("Question" + i, q.transform, 60, 640 - i * 60, 500, 50, -12);
        AddSpriteObject<DialogueQuitButton>("DialogueQuitButton", d.transform, 1560, 900, 100, 50, true, -12);
        DialogueSkipperInfo skip = AddObject<DialogueSkipperInfo>("DialogueSkipperInfo", d.transform, 0, 0, -12);
        AddSprite("Skipper", skip.transform, 1500, 300, 150, 40, false, -42);
    }

    /// <summary>TasksHUD: its ScreenText sits on the same object.</summary>
    static void BuildTasksHUD(Transform parent)
    {
        TasksHUD tasks = AddObject<TasksHUD>("TasksHUD", parent, 1300, 900, -35);
        AddText(tasks.gameObject.AddComponent<ScreenText>());
    }

    /// <summary>TutorialWindow: child message_area, buttons close_button and buttonskip. Its root sits where
    /// TutorialWindow.Show puts it back, (0, 0, -20), before moving it beside the target.</summary>
    static void BuildTutorialWindow(Transform parent)
    {
        TutorialWindow w = AddObject<TutorialWindow>("TutorialWindow", parent, 0, 0, -20);
        AddSprite("TutorialWindow_sprite", w.transform, 600, 700, 500, 300, true, -45);
        AddText("message_area", w.transform, 850, 650, -46);
        AddButton("close_button", w.transform, 1040, 700, 60, 40, -47);
        AddButton("buttonskip", w.transform, 620, 450, 160, 40, -47).LocalizedTextID = "GUI_SKIP";
    }

    /// <summary>OptionsDialogue: close_button, buttonok, sliders slider/slider2, buttondifficulty, toggle1..3.
    /// The main menu shows this one too.</summary>
    public static OptionsDialogue BuildOptionsDialogue(Transform parent)
    {
        OptionsDialogue o = AddSpriteObject<OptionsDialogue>("OptionsDialogue", parent, 453, 800, 800, 640, false, -50);
        Transform t = o.transform;
        AddButton("close_button", t, 1190, 795, 50, 50, -51);
        AddButton("buttonok", t, 773, 250, 160, 50, -51).LocalizedTextID = "GUI_OK";
        AddSlider("slider", t, 653, 700, -51);
        AddSlider("slider2", t, 653, 620, -51);
        AddButton("buttondifficulty", t, 673, 540, 360, 50, -51);
        AddToggle("toggle1", t, 653, 450, 40, 40, -51);
        AddToggle("toggle2", t, 653, 390, 40, 40, -51);
        AddToggle("toggle3", t, 653, 330, 40, 40, -51);
        return o;
    }

    /// <summary>PauseDialogue: button1..4 and close_button.</summary>
    static void BuildPauseDialogue(Transform parent)
    {
        PauseDialogue p = AddSpriteObject<PauseDialogue>("PauseDialogue", parent, 603, 800, 500, 600, false, -50);
        string[] ids = { "INGAME_Resume", "INGAME_Options", "INGAME_Extras", "INGAME_QUIT" };
        for (int i = 0; i < 4; i++)
        {
            AddButton("button" + (i + 1), p.transform, 713, 700 - i * 100, 280, 60, -51).LocalizedTextID = ids[i];
        }
        AddButton("close_button", p.transform, 1040, 795, 50, 50, -51);
    }

    /// <summary>HelpPage: close_button.</summary>
    static void BuildHelpPage(Transform parent)
    {
        HelpPage h = AddSpriteObject<HelpPage>("HelpPage", parent, 303, 850, 1100, 740, false, -50);
        AddButton("close_button", h.transform, 1340, 845, 50, 50, -51);
    }

    /// <summary>DiaryPage: two pages of text, two image anchors, button_pageclose/left/right, an (empty) image atlas.</summary>
    static void BuildDiaryPage(Transform parent)
    {
        DiaryPage d = AddSpriteObject<DiaryPage>("DiaryPage", parent, 253, 880, 1200, 780, false, -50);
        Transform t = d.transform;
        d.page1 = AddText("page1", t, 320, 820, -51);
        d.page2 = AddText("page2", t, 900, 820, -51);
        d.Image1Pos = Node("Image1Pos", t, 550, 450, -51).transform;
        d.Image2Pos = Node("Image2Pos", t, 1150, 450, -51).transform;
        d.ImageAtlas = ScriptableObject.CreateInstance<TextureAtlas>();
        d.ImageAtlas.name = "Diary";
        AddButton("button_pageclose", t, 1390, 875, 50, 50, -51);
        AddButton("button_pageleft", t, 280, 160, 60, 50, -51);
        AddButton("button_pageright", t, 1370, 160, 60, 50, -51);
    }

    /// <summary>A HintButton (the HUD's and the HO HUD's): its hint, skip and light sprites and the Arrow.</summary>
    static HintButton AddHintButton(string name, Transform parent, float z)
    {
        HintButton hint = AddObject<HintButton>(name, parent, 20, 120, z);
        foreach (string s in new string[] { "hint", "skip", "light_red", "light_green" })
        {
            AddSprite(s, hint.transform, 20, 120, 110, 110, s == "hint" || s == "skip", z);
        }
        hint.Arrow = Node("Arrow", hint.transform, 75, 65, z - 1);
        return hint;
    }

    /// <summary>The PickedItemAnimation pool (each one joins it in Awake; Play takes a free one): one for each kind of
    /// pick that flies, an item, a clue and a diary entry, which one event may start together. Each has its ItemIcon
    /// sprite and the four particle prefabs it instantiates.</summary>
    static void BuildPickedItemAnimation(Transform parent)
    {
        GameObject grab1 = ParticlePrefab("GrabParticle1"), grab2 = ParticlePrefab("GrabParticle2");
        GameObject move1 = ParticlePrefab("MoveParticle"), move2 = ParticlePrefab("MoveParticle2");
        for (int i = 0; i < 3; i++)
        {
            PickedItemAnimation p = AddObject<PickedItemAnimation>("PickedItemAnimation" + (i + 1), parent, 853, 480, -70);
            AddSprite("ItemIcon", p.transform, 798, 535, 110, 110, false, -70);
            p.GrabParticle1 = grab1;
            p.GrabParticle2 = grab2;
            p.MoveParticle = move1;
            p.MoveParticle2 = move2;
        }
    }

    /// <summary>HintEffect: the hint particle prefab and the StartingPosition the particles fly from.</summary>
    static void BuildHintEffect(Transform parent)
    {
        HintEffect h = AddObject<HintEffect>("HintEffect", parent, 0, 0, -70);
        h.HintParticlePrefab = ParticlePrefab("HintParticle");
        h.StartingPosition = Node("StartingPosition", h.transform, 75, 65, -70).transform;
    }

    /// <summary>A particle-system prefab (an asset of its own, referenced by the HUD and instantiated by it).</summary>
    static GameObject ParticlePrefab(string name)
    {
        GameObject go = Node(name, null);
        go.AddComponent<ParticleSystem>();
        return go;
    }
}
