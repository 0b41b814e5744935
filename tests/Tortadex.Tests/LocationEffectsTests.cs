// Location effects: messages, tutorials, object effects, camera and cursor, HUD control.
using System;
using UnityEngine;
using Xunit;
using static Builders;

public class LocationEffectsTests
{
    // A location holding a clickable "Door" and what content adds, with the script; the game waits out its 0.5 s input block.
    static ScreenMaster Play(string script, Action<ScreenMaster> content = null)
    {
        // The "LocationEffects" data supplies the message and tutorial texts asserted below, such
        // as MSG_Voice as "Hello there.".
        Game.Reset(Game.Data("LocationEffects"));
        ScreenMaster s = Game.Location("Loc", script, m =>
        {
            // The Door spans x 100–300 and y 400–700, since positions are top-left corners with y
            // upward. Its centre is (200, 550).
            AddSpriteObject<ScreenObject>("Door", m.transform, 100, 700, 200, 300, true);
            if (content != null) content(m);
        });
        // The 0.6 s wait gives a margin over the 0.5 s input block.
        Game.Seconds(0.6f);
        return s;
    }

    [Fact]
    public void BlackbarShowsTextForItsVoiceOverThenTheDelayedOne()
    {
        // DelayedBlackbar queues MSG_Next behind the current text instead of replacing it. The Log
        // line still runs at once.
        Play("Object Door\n\tOnClick\n\t\tBlackbar MSG_Voice\n\t\tDelayedBlackbar MSG_Next\n\t\tLog \"door clicked\"\n");
        Game.Click("Door");
        Assert.Equal("Hello there.", Blackbar.VisibleText);
        Assert.True(Game.Logged("TMP:door clicked"));
        Game.Seconds(4.5f); // past the 3 s a short text gets: the 6 s voice-over sets the time
        Assert.Equal("Hello there.", Blackbar.VisibleText);
        // Six seconds after the click the voiced text ends and the queued line takes its place.
        Game.Seconds(1.5f);
        Assert.Equal("Next line.", Blackbar.VisibleText);
        // The queued line gets the 3 s of a short text, and 3.1 s gives a margin.
        Game.Seconds(3.1f);
        Assert.False(Blackbar.IsActive);
    }

    [Fact]
    public void BlackbarRules_NoVoiceSkipClearRandom()
    {
        // Door shows MSG_Voice without voice and queues A and B. Lamp clears and shows its own
        // message. Bell gives two ids for one Blackbar.
        Play("Object Door\n\tOnClick\n\t\tBlackbarNoDLG MSG_Voice\n\t\tDelayedBlackbar MSG_A\n\t\tDelayedBlackbar MSG_B\n"
            + "Object Lamp\n\tOnClick\n\t\tClearBlackbar\n\t\tMessage MSG_Next\n"
            + "Object Bell\n\tOnClick\n\t\tBlackbar MSG_A MSG_B\n", m =>
        {
            AddSpriteObject<ScreenObject>("Lamp", m.transform, 400, 700, 200, 300, true);
            AddSpriteObject<ScreenObject>("Bell", m.transform, 700, 700, 200, 300, true);
        });
        Game.Click("Door");
        Assert.Equal("Hello there.", Blackbar.VisibleText);
        Assert.False(SoundManager.VoiceOverSource.isPlaying); // no voice-over: the text gets 3 s
        Game.Seconds(3.1f);
        // After 3 s the bar moves to the first queued text.
        Assert.Equal("Line A.", Blackbar.VisibleText);
        Game.Key(KeyCode.Space); // skips to the next text
        Assert.Equal("Line B.", Blackbar.VisibleText);
        // Door is clicked again only to refill the queue that Lamp is about to clear.
        Game.Click("Door");
        Game.Click("Lamp"); // clears the text and the queue, then a message of its own
        Assert.Equal("Next line.", Blackbar.VisibleText);
        Game.Seconds(3.1f);
        Assert.False(Blackbar.IsActive);
        Game.Click("Bell");
        // Given two ids, Blackbar picks one of them, so either text passes.
        Assert.Contains(Blackbar.VisibleText, new[] { "Line A.", "Line B." });
    }

    [Fact]
    public void MessageBoxAnswersByMouseAndKeys()
    {
        // The Door's Blackbar shows whether a click got past the message box.
        Play("Object Door\n\tOnClick\n\t\tBlackbar MSG_A\n");
        string answers = "";
        // Each answer appends "id:text ", so the final string records the order of answers.
        HudMessage.MessageCallback cb = (id, t) => answers += id + ":" + t + " ";
        HudMessage.ShowMessage("Title", "Text", cb, 7, HudMessage.MessageType.OKCANCEL);
        Game.Frames(2);
        Game.Click("Door"); // the box takes the clicks while it is open
        // A null VisibleText means the Blackbar never showed.
        Assert.Null(Blackbar.VisibleText);
        Game.Click("buttoncancel");
        Assert.False(HudMessage.IsActive);
        HudMessage.ShowMessage("Title", "Text", cb, 8, HudMessage.MessageType.OK);
        // Return answers OK. On the OKCANCEL box the Escape that follows answers CANCEL.
        Game.Key(KeyCode.Return);
        HudMessage.ShowMessage("Title", "Text", cb, 9, HudMessage.MessageType.OKCANCEL);
        Game.Key(KeyCode.Escape);
        // Box 11 uses the default type. Its callback opens box 10 instead of recording, which is
        // why "11" never appears in the answers.
        HudMessage.ShowMessage("Title", "Text", (id, t) => HudMessage.ShowMessage("Sure?", "Text", cb, 10), 11); // its answer asks again
        Game.Key(KeyCode.Return);
        // The box opened from inside the callback is still showing after the Return that answered
        // box 11.
        Assert.True(HudMessage.IsActive);
        Game.Key(KeyCode.Return);
        Assert.Equal("7:CANCEL 8:OK 9:CANCEL 10:OK ", answers);
        Assert.False(PauseDialogue.IsActive); // Escape went to the box only
    }

    [Fact]
    public void TextRestylesAndRewrapsToItsResizedSprite()
    {
        ScreenText text = null;
        // The note is a 100×100 sprite at (300, 600) carrying the ScreenText.
        Play(null, m => text = AddText(AddSprite("Note", m.transform, 300, 600, 100, 100).gameObject.AddComponent<ScreenText>()));
        text.Text = "one two three four";
        text.Wrapped = true;
        // At 8 px a letter, "one two three" needs 13 letters and exceeds the 12 the sprite holds,
        // so the break falls after "two".
        Assert.Equal("one two\nthree four", text.MainTextMesh.text); // 8 px a letter: the 100 px sprite holds 12
        text.Bold = true;
        Assert.Equal("<b>one two\nthree four</b>", text.MainTextMesh.text);
        text.SpriteArea.ScreenRectangle = new Rect(300, 400, 200, 200); // wider, same top-left corner
        // At 200 px the sprite holds 25 letters. The 18-letter line fits whole, and the bold tags
        // survive the rewrap.
        Assert.Equal("<b>one two three four</b>", text.MainTextMesh.text);
    }

    static string TutorialText
    {
        // The tutorial window's text lives in its "message_area" child.
        get { return GameObject.Find("TutorialWindow").transform.Find("message_area").GetComponent<ScreenText>().Text; }
    }

    [Fact]
    public void StartTutorialAsksThenTutorialShowsAndClosesOnClick()
    {
        // StartTutorial asks first. Tutorial TUT_A is tied to Door, which places the window beside
        // it.
        Play("Object Door\n\tOnClick\n\t\tStartTutorial TUT_Start\n\t\tTutorial TUT_A Door\n");
        Game.Click("Door");
        Assert.True(HudMessage.IsActive);
        Assert.False(TutorialWindow.IsActive); // the script waits for the answer
        // Answering OK turns tutorials on and lets the waiting script show TUT_A.
        Game.Click("buttonok");
        Assert.True(TutorialWindow.TutorialEnabled);
        Assert.True(TutorialWindow.IsActive);
        Assert.Equal("Click the door.", TutorialText);
        Assert.Equal(270f, GameObject.Find("TutorialWindow").transform.position.x); // beside the door, on its right
        Game.Click("close_button");
        Assert.False(TutorialWindow.IsActive);
        Game.Click("Door"); // the event again: asks again
        Assert.True(HudMessage.IsActive);
        Assert.False(TutorialWindow.IsActive);
    }

    [Fact]
    public void TutorialRules_CancelForcedQueueSkip()
    {
        // Plain Tutorial TUT_A is dropped once tutorials are declined. TutorialForced TUT_B shows
        // anyway, and DelayedTutorialForced queues TUT_A behind it.
        Play("Object Door\n\tOnClick\n\t\tStartTutorial TUT_Start\n\t\tTutorial TUT_A\n\t\tTutorialForced TUT_B\n\t\tDelayedTutorialForced TUT_A\n"
            + "Object Lamp\n\tOnClick\n\t\tDelayedTutorial TUT_B\n", m => AddSpriteObject<ScreenObject>("Lamp", m.transform, 400, 700, 200, 300, true));
        Game.Click("Door");
        Game.Key(KeyCode.Escape); // no tutorials: only the forced ones show
        Assert.False(TutorialWindow.TutorialEnabled);
        // TUT_B's text is "Look at the lamp.".
        Assert.Equal("Look at the lamp.", TutorialText);
        Game.ClickAt(new Vector3(800, 200, 0)); // any click closes it; the queued one follows
        Assert.True(TutorialWindow.IsActive);
        Assert.Equal("Click the door.", TutorialText);
        Game.ClickAt(new Vector3(800, 200, 0));
        Assert.False(TutorialWindow.IsActive);
        // Lamp's DelayedTutorial is not forced, so it shows nothing while tutorials are off.
        Game.Click("Lamp");
        Assert.False(TutorialWindow.IsActive);
        GameSettings.TutorialEnabled = true; // as a loaded save sets it
        Game.Click("Lamp");
        Assert.Equal("Look at the lamp.", TutorialText);
        // Skip closes the window and turns tutorials off.
        Game.Click("buttonskip");
        Assert.False(TutorialWindow.IsActive);
        Assert.False(TutorialWindow.TutorialEnabled);
    }

    // An AnimatedSprite with its frame sprites, as a scene holds it (the frames exist before its Awake).
    static AnimatedSprite AddAnimated(string name, Transform parent, float x, float y, int frames)
    {
        GameObject go = Node(name, parent, x, y);
        // Frames are named name + index, so "Spinner" has children Spinner0 to Spinner2.
        for (int i = 0; i < frames; i++) AddSprite(name + i, go.transform, x, y, 100, 100);
        return go.AddComponent<AnimatedSprite>();
    }

    static int ShownFrame(AnimatedSprite a)
    {
        // The index of the single active child is returned. The result is -1 if none is active and
        // -2 if more than one is: with only child 2 active it gives 2, and with 0 and 2 active it
        // gives -2.
        int shown = -1, i = 0;
        foreach (Transform f in a.transform) { if (f.gameObject.activeSelf) shown = shown == -1 ? i : -2; i++; }
        return shown;
    }

    static Sprite SpriteNamed(string name) { return GameObject.Find(name).GetComponent<Sprite>(); }

    [Fact]
    public void ScriptHidesFadesAnimatesAndShowsObjects()
    {
        ScreenObject lamp = null; AnimatedSprite spin = null;
        // Door disables Lamp and hides Glow, fades Shade to 0.5 over 0.5 s and waits, plays
        // Spinner and waits, then enables Lamp and shows Glow.
        Play("Object Door\n\tOnClick\n\t\tDisable Lamp\n\t\tHideSprite Glow\n\t\tWaitFadeAlpha Shade 0.5 0.5\n\t\tWaitAnimation Spinner\n\t\tEnable Lamp\n\t\tShowSprite Glow\n", m =>
        {
            lamp = AddSpriteObject<ScreenObject>("Lamp", m.transform, 400, 700, 150, 150, false);
            AddSpriteObject<ScreenObject>("LensRim", lamp.transform, 420, 680, 50, 50, false); // faded out and in with the lamp
            AddSprite("Glow", m.transform, 600, 700, 100, 100);
            AddSprite("Shade", m.transform, 800, 700, 100, 100);
            spin = AddAnimated("Spinner", m.transform, 1000, 700, 3);
        });
        Sprite glow = SpriteNamed("Glow"), shade = SpriteNamed("Shade");
        // The animated sprite begins on its first frame.
        Assert.Equal(0, ShownFrame(spin));
        Game.Click("Door");
        Assert.False(lamp.IsEnabled);
        Assert.False(GameMaster.Instance.InputActive); // the script waits for the fade
        Game.Seconds(0.25f);
        // A quarter second into the disable, the lamp object is already inactive.
        Assert.False(lamp.gameObject.activeSelf);
        Assert.True(glow.Hidden);
        // Midway through the fade from 1 to 0.5, alpha is about 0.75. The range allows for frame
        // timing.
        Assert.InRange(shade.SpriteColor.a, 0.55f, 0.95f);
        Game.Seconds(0.35f);
        // At 0.6 s the fade has ended and the script has moved on to Spinner.
        Assert.Equal(0.5f, shade.SpriteColor.a);
        Assert.True(spin.Playing);
        Game.Seconds(0.5f);
        Assert.False(spin.Playing);
        Assert.Equal(2, ShownFrame(spin)); // a one-shot stays on its last frame
        Assert.True(lamp.IsEnabled && lamp.gameObject.activeSelf);
        Assert.False(glow.Hidden);
        Assert.True(GameMaster.Instance.InputActive);
        Game.Seconds(0.3f);
        // The child ScreenObject's sprite is named "LensRim_sprite". It is back at full alpha with
        // the lamp.
        Assert.Equal(1f, SpriteNamed("LensRim_sprite").SpriteColor.a);
    }

    [Fact]
    public void EffectRules_RepeatsNoFadeAndWaits()
    {
        ScreenObject lamp = null; Animation chest = null;
        // Door hides Glow and fades Shade to 0. Bell shows Glow and sets alpha to 1. Knob hides at
        // once, disables then re-enables Lamp without a fade, and waits for Chest's "open" clip.
        Play("Object Door\n\tOnClick\n\t\tHideSprite Glow\n\t\tWaitFadeAlpha Shade 0 0.3\n"
            + "Object Bell\n\tOnClick\n\t\tShowSprite Glow\n\t\tSetAlpha Shade 1\n"
            + "Object Knob\n\tOnClick\n\t\tHideSpriteNF Glow\n\t\tDisable Lamp\n\t\tEnableNoFade Lamp\n\t\tWaitAnimation Chest open\n", m =>
        {
            AddSpriteObject<ScreenObject>("Bell", m.transform, 400, 300, 100, 100, true);
            AddSpriteObject<ScreenObject>("Knob", m.transform, 600, 300, 100, 100, true);
            lamp = AddSpriteObject<ScreenObject>("Lamp", m.transform, 400, 700, 150, 150, false);
            AddSprite("Glow", m.transform, 600, 700, 100, 100);
            AddSprite("Shade", m.transform, 800, 700, 100, 100);
            // The Chest has a single 1 s clip named "open" for WaitAnimation to wait on.
            chest = Node("Chest", m.transform).AddComponent<Animation>();
            AnimationClip open = new AnimationClip();
            open.length = 1f;
            chest.AddClip(open, "open");
        });
        Sprite glow = SpriteNamed("Glow"), shade = SpriteNamed("Shade");
        for (int run = 0; run < 2; run++) // the same commands act again on their second run
        {
            Game.Click("Door");
            Game.Seconds(0.4f);
            Assert.True(glow.Hidden);
            Assert.Equal(0f, shade.SpriteColor.a);
            Game.Click("Bell");
            Game.Seconds(0.3f);
            Assert.False(glow.Hidden);
            Assert.Equal(1f, shade.SpriteColor.a);
        }
        shade.Hidden = true;
        shade.GetFader().SetFade(0, 1, 0); // a fade of no time also sets the object active
        Assert.False(shade.Hidden);
        Game.Click("Knob");
        Assert.True(glow.Hidden); // hidden at once, after the faded show before
        Assert.True(chest.IsPlaying("open"));
        Assert.False(GameMaster.Instance.InputActive); // the script waits for the animation
        Game.Seconds(0.4f);
        Assert.True(lamp.IsEnabled);
        Assert.Equal(1f, lamp.AllSprites[0].SpriteColor.a); // turned back on during its fade-out: shown
        // 0.4 + 0.7 = 1.1 s passes the 1 s clip, so the script ends and input returns.
        Game.Seconds(0.7f);
        Assert.True(GameMaster.Instance.InputActive);
    }

    static void MouseAt(float x, float y) { Engine.SetMousePosition(new Vector3(x, y, 0)); }

    [Fact]
    public void HoverColorizerSparkleAndStreamedFrames()
    {
        // Fire plays forward and Smoke backwards through the same three frames. With NoAutoPlay
        // set, both wait for the Animation command.
        MouseHoverObject hover = null; AnimatedSprite hoverAni = null; SpriteColorizer tint = null; StreamedSprite fire = null, smoke = null;
        Play("Object Door\n\tOnClick\n\t\tAnimation Fire\n\t\tAnimation Smoke\n", m =>
        {
            AddSpriteObject<Transition>("Exit", m.transform, 1300, 900, 100, 100, true);
            AddSpriteObject<ScreenObject>("Poster", m.transform, 1300, 700, 100, 100, true).DontShowSparkle = true;
            hover = AddObject<MouseHoverObject>("Hover", m.transform, 500, 400);
            hover.Detectors = new[] { AddSprite("HoverArea", hover.transform, 500, 400, 100, 100) };
            hover.VisibleOnMouse = new[] { AddSprite("Glint", hover.transform, 500, 400, 100, 100) };
            hover.InvisibleOnMouse = new Sprite[0];
            hover.VisibleAnimation = hoverAni = AddAnimated("HoverAni", m.transform, 500, 400, 3);
            hoverAni.SpriteAnimation = AnimatedSprite.AnimationType.OneShotBackwards;
            GameObject t = Node("Tint", m.transform);
            AddSprite("TintA", t.transform, 700, 400, 50, 50);
            AddText("TintText", t.transform, 700, 400);
            tint = t.AddComponent<SpriteColorizer>();
            fire = AddSpriteObject<StreamedSprite>("Fire", m.transform, 900, 400, 100, 100, false);
            fire.StreamedPath = "Frames/Fire";
            fire.FrameCount = 3;
            fire.NoAutoPlay = true;
            fire.TargetRenderer = fire.GetComponentInChildren<MeshRenderer>();
            smoke = AddSpriteObject<StreamedSprite>("Smoke", m.transform, 1100, 400, 100, 100, false);
            smoke.StreamedPath = "Frames/Fire";
            smoke.FrameCount = 3;
            smoke.NoAutoPlay = true;
            smoke.SpriteAnimation = StreamedSprite.AnimationType.OneShotBackwards;
            smoke.TargetRenderer = smoke.GetComponentInChildren<MeshRenderer>();
        });
        Func<string> fireFrame = () => fire.TargetRenderer.material.mainTexture.name;
        Func<string> smokeFrame = () => smoke.TargetRenderer.material.mainTexture.name;
        Assert.Equal("Fire00000", fireFrame()); // its first frame from the start
        Assert.Equal("Fire00002", smokeFrame()); // a backwards one starts from its last
        Game.Click("Door");
        // Straight after the command neither stream has stepped yet.
        Assert.Equal("Fire00000", fireFrame());
        Assert.Equal("Fire00002", smokeFrame());
        Game.Seconds(0.12f);
        // One step later Fire has moved 0 to 1 and Smoke 2 to 1.
        Assert.Equal("Fire00001", fireFrame());
        Assert.Equal("Fire00001", smokeFrame());
        Assert.True(smoke.IsEnabled && smoke.Playing);
        Game.Seconds(0.22f);
        Assert.Equal("Fire00000", fireFrame()); // looped

        // (550, 350) is inside HoverArea, which spans x 500–600 and y 300–400.
        MouseAt(550, 350);
        Game.Seconds(0.15f);
        Assert.False(hover.VisibleOnMouse[0].Hidden);
        Assert.Equal(1, ShownFrame(hoverAni)); // playing forward
        // Leaving hides the glint, and the one-shot-backwards animation runs back to frame 0.
        MouseAt(50, 500);
        Game.Frames(2);
        Assert.True(hover.VisibleOnMouse[0].Hidden);
        Assert.True(hoverAni.Playing);
        Game.Seconds(0.5f);
        Assert.Equal(0, ShownFrame(hoverAni)); // and back
        Assert.False(hoverAni.Playing);

        // The colorizer passes its colour to the sprite and text under it on the next frame.
        tint.SpriteColor = Color.red;
        Game.Frames(1);
        Assert.Equal(Color.red, SpriteNamed("TintA").SpriteColor);
        Assert.Equal(Color.red, GameObject.Find("TintText").GetComponent<ScreenText>().TextColor);

        // Exit is a Transition and Poster opts out of the sparkle, which leaves only Door for it
        // to mark.
        Transform sparkle = GameObject.Find("ActivePlaceSparkle").transform; // Casual: it shows the door, the only place to click
        bool seen = false;
        // The loop waits up to 150 frames for the sparkle to rise above y 0, then expects it at
        // Door's centre (200, 550).
        for (int i = 0; i < 150 && !seen; i++) { Game.Frames(1); seen = sparkle.position.y > 0; }
        Near(new Vector3(200, 550, 2), sparkle.position);
    }

    /// <summary>
    /// The message shows both vectors when the distance reaches 0.01.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual); }

    // The item asset's icon, packed in an atlas as the editor leaves it.
    static PackedTexture KeyIcon()
    {
        PackedTexture icon = PackedTexture.Create(32, 32, new Color[32 * 32]);
        TextureAtlas.PackTextures("Items", new System.Collections.Generic.List<PackedTexture> { icon }, 64, 1, 0);
        // The packed texture becomes Key's inventory icon, so a picked Key has art in its slot and
        // on the cursor.
        return TortadexProjectSettings.GetInventoryData("Key").InventoryIcon = icon;
    }

    static Camera LocationCamera { get { return SceneCamera.Instance.LocationCamera; } }

    /// <summary>
    /// Each cursor type is a child of the cursor named after it. Being shown means that child is
    /// active.
    /// </summary>
    static bool CursorShown(string type) { return MouseCursor.Instance.transform.Find(type).gameObject.activeSelf; }

    [Fact]
    public void CameraFollowsItsPathAndEachObjectShowsItsCursor()
    {
        CameraAni path = null;
        Play("Object Door\n\tOnClick\n\t\tSceneCamera CamPath\n\t\tSetMouseCursor Bell Look\n\t\tSetCursorText Bell NAME_Door\n\t\tPickItem Key\n"
            + "Object Bell\n\tOnClick\n\t\tResetSceneCamera\n", m =>
        {
            // (450, 250) lies inside Bell (x 400–500, y 200–300), where its Hand cursor applies.
            AddSpriteObject<ScreenObject>("Bell", m.transform, 400, 300, 100, 100, true).CursorType = MouseCursor.MouseCursorType.Hand;
            path = AddObject<CameraAni>("CamPath", m.transform, 600, 400);
        });
        PackedTexture icon = KeyIcon();

        MouseAt(450, 250);
        Game.Frames(2);
        Assert.Equal(MouseCursor.MouseCursorType.Hand, MouseCursor.Instance.CurrentType);
        Assert.True(CursorShown("Hand") && !CursorShown("Normal"));
        // The cursor follows the mouse at a z of -100.
        Near(new Vector3(450, 250, -100), MouseCursor.Instance.transform.position);
        MouseAt(50, 500);
        Game.Frames(2);
        Assert.True(CursorShown("Normal") && !CursorShown("Hand"));

        Game.Click("Door");
        path.transform.position = new Vector3(700, 450, 0); // as its animation moves it
        path.transform.localScale = new Vector3(1, 0.5f, 1);
        Game.Frames(1);
        // The camera takes the path's x and y, at a z of -500.
        Near(new Vector3(700, 450, -500), LocationCamera.transform.position);
        // The path's y scale of 0.5 halves the 480 size that the reset camera reports, giving 240.
        Assert.Equal(240f, LocationCamera.orthographicSize);

        Game.Seconds(4f); // the picked key flies to its slot
        MouseAt(450, 250);
        Game.Frames(2);
        // The script's Look cursor replaces Bell's Hand. NAME_Door resolves to "Old door" as the
        // cursor text.
        Assert.Equal(MouseCursor.MouseCursorType.Look, MouseCursor.Instance.CurrentType);
        Assert.True(CursorShown("Look"));
        Assert.Equal("Old door", MouseCursor.Instance.MouseCursorMessage);
        Game.Click("Bell");
        Near(new Vector3(853, 480, -500), LocationCamera.transform.position);
        Assert.Equal(480f, LocationCamera.orthographicSize);

        // Slot1 holds the picked Key. Clicking it puts that icon in hand.
        Game.Click("Slot1");
        Assert.Same(icon, MouseCursor.Instance.HeldItem);
        Transform held = MouseCursor.Instance.transform.Find("HeldItem");
        Assert.True(held.gameObject.activeSelf);
        Game.ClickAt(new Vector3(800, 500, 0), 1); // right click puts it back
        Assert.Null(MouseCursor.Instance.HeldItem);
        Assert.False(held.gameObject.activeSelf);
    }

    [Fact]
    public void CursorRules_FallbackPressBadNamesBlockedAndSystemCursor()
    {
        ScreenObject door = null;
        // Door sets Bell's cursor to Up, gives it the text id NOPE and waits 1 s. Bell gives Door
        // the cursor name Bogus.
        Play("Object Door\n\tOnClick\n\t\tSetCursorStyle Bell Up\n\t\tSetCursorText Bell NOPE\n\t\tWaitSeconds 1\n"
            + "Object Bell\n\tOnClick\n\t\tSetCursorStyle Door Bogus\n", m =>
            AddSpriteObject<ScreenObject>("Bell", m.transform, 400, 300, 100, 100, true).CursorType = MouseCursor.MouseCursorType.Hand);
        door = GameObject.Find("Door").GetComponent<ScreenObject>();
        MouseAt(200, 550);
        Game.Frames(2);
        Assert.Equal(MouseCursor.MouseCursorType.Generic, MouseCursor.Instance.CurrentType);
        Assert.True(CursorShown("Normal")); // a type with no cursor of its own shows the normal one
        // The hand cursor's press animation is its "HandAnimation" child.
        AnimatedSprite press = MouseCursor.Instance.transform.Find("Hand").Find("HandAnimation").GetComponent<AnimatedSprite>();
        MouseAt(450, 250);
        Game.Frames(2);
        Engine.SetMouseButton(0, true);
        Game.Frames(2);
        Assert.True(CursorShown("Hand") && press.Playing); // the hand cursor animates while pressed
        Engine.SetMouseButton(0, false); // the click on Bell sets a cursor that doesn't exist on Door
        Game.Frames(2);
        Assert.True(Game.Logged("Bogus is not valid mouse cursor type"));
        // The bad name leaves Door with the Normal cursor type.
        Assert.Equal(MouseCursor.MouseCursorType.Normal, door.CursorType);

        Game.Click("Door");
        // An unknown text id is logged and does not become the cursor message.
        Assert.True(Game.Logged("NOPE is not valid text"));
        MouseAt(450, 250);
        Game.Frames(2);
        Assert.Equal(MouseCursor.MouseCursorType.Normal, MouseCursor.Instance.CurrentType); // input waits for the script
        Game.Seconds(1f);
        // Once the 1 s wait ends, Bell shows the Up cursor with an empty message.
        Assert.Equal(MouseCursor.MouseCursorType.Up, MouseCursor.Instance.CurrentType);
        Assert.Equal("", MouseCursor.Instance.MouseCursorMessage);

        GameSettings.CustomCursor = false; // as the options toggle sets it
        // Turning the custom cursor off shows the system cursor and hides the custom cursor's
        // types.
        Assert.True(Screen.showCursor);
        Assert.False(CursorShown("Up") || CursorShown("Normal"));
    }

    [Fact]
    public void ScriptHidesAndShowsTheHudAndItsParts()
    {
        // Door picks the Key quietly, shows the detective case, plays the journal and hides the
        // zoom frame. Bell undoes these on mouse entry and brings the HUD back on click.
        Play("Object Door\n\tOnClick\n\t\tPickItemQuiet Key\n\t\tShowDetectiveCase\n\t\tPlayJournal\n\t\tHideZoomFrame\n"
            + "Object Bell\n\tOnMouseEnter\n\t\tEmptyHand\n\t\tShowZoomFrame\n\t\tHideHud\n\tOnClick\n\t\tShowHud\n", m =>
            AddSpriteObject<ScreenObject>("Bell", m.transform, 400, 300, 100, 100, true));
        KeyIcon();
        AdventureHUD hud = GameMaster.Instance.AdventureHUD;
        AnimatedSprite book = GameMaster.Instance.BookButton.GetSubobject("booksprite", false) as AnimatedSprite;
        Assert.True(hud.DetectiveCaseHidden);
        Game.Click("Door");
        Assert.False(hud.DetectiveCaseHidden);
        // PlayJournal plays the book button once as a ping-pong.
        Assert.True(book.Playing && book.SpriteAnimation == AnimatedSprite.AnimationType.PingPongOnce);
        Assert.False(GameMaster.Instance.ZoomFrameHUD.gameObject.activeSelf);
        Game.Click("Slot1");
        Assert.NotNull(GameMaster.HeldItem);

        MouseAt(450, 250); // entering Bell empties the hand and hides the HUD
        Game.Frames(2);
        Assert.Null(GameMaster.HeldItem);
        // Emptying the hand puts the key back in its slot, which is enabled again.
        Assert.True(GameMaster.Instance.InventoryHUD.Slots[0].IsEnabled);
        Assert.True(GameMaster.Instance.ZoomFrameHUD.gameObject.activeSelf);
        Assert.False(hud.HudVisible);
        // A hidden HUD takes its MenuButton out of the scene.
        Assert.Null(GameObject.Find("MenuButton"));
        Game.Key(KeyCode.Escape); // no pause menu without the HUD
        Assert.False(PauseDialogue.IsActive);
        Game.Click("Bell");
        Assert.True(hud.HudVisible);
        Assert.NotNull(GameObject.Find("MenuButton"));
    }

    [Fact]
    public void HudSlidesAwayUnlessLockedAndItsButtonsAct()
    {
        Play(null);
        Transform bar = GameMaster.Instance.AdventureHUD.HUDHolder.transform;
        Assert.Null(GameObject.Find("GuideButton")); // the collector's edition only
        Assert.Null(GameObject.Find("PuzzleReset"));
        MouseAt(800, 500);
        Game.Seconds(0.9f);
        // At 0.9 s off the bar it still sits at y 0.
        Assert.Equal(0f, bar.position.y);
        Game.Seconds(0.7f); // a second off the bar, then half a second to slide down
        Assert.Equal(-100f, bar.position.y);
        // Bringing the mouse near the bottom edge slides the bar back within 0.6 s.
        MouseAt(800, 20);
        Game.Seconds(0.6f);
        Assert.Equal(0f, bar.position.y);

        Game.Click("HudLocker");
        // The locker button sets the inventory lock. The bar then stays up even after 2 s away.
        Assert.True(GameSettings.InventoryLocked);
        MouseAt(800, 500);
        Game.Seconds(2f);
        Assert.Equal(0f, bar.position.y);
        Game.Click("MenuButton");
        Assert.True(PauseDialogue.IsActive);
    }
}
