// NPC dialogue and character faces: the NPC Guard in a location with its script, talked to by
// mouse and keys through the GameMaster prefab's DialogueManager, its questions, quit button and the Blackbar.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CharacterTests
{
    // The location as its scene holds it: the NPC Guard with its idle and active models and, if asked, its face
    // (AnimatedCharacter with eyes and mouth, a prefab asset); the object Lever. 4 spaces in the script are a tab.
    static NPC Room(string script, bool face = false)
    {
        // Registered before the location loads, because the scene builder below calls
        // Resources.Load for it.
        if (face) Engine.RegisterPrefab("Characters/GuardFace", () => Face(true));
        // Every run of four spaces becomes a tab, including any inside quoted texts.
        Game.Location("Room", script.Replace("    ", "\t"), s =>
        {
            NPC npc = Builders.AddSpriteObject<NPC>("Guard", s.transform, 1100, 800, 200, 400, true);
            npc.IdleModel = Builders.Node("GuardIdle", npc.transform);
            npc.ActiveModel = Builders.Node("GuardActive", npc.transform);
            if (face) npc.CharacterModel = (GameObject)Resources.Load("Characters/GuardFace");
            Builders.AddSpriteObject<ScreenObject>("Lever", s.transform, 100, 800, 200, 300, true);
        });
        Game.Seconds(1); // input is held for 0.5 s after a scene loads
        // The location holds only one NPC, so the first one found is the Guard.
        return UnityEngine.Object.FindObjectOfType<NPC>();
    }

    // One object per state, in enum order, as EyeAnimator and MouthAnimator want them; closed eyes apart.
    static GameObject Face(bool withEyes)
    {
        GameObject face = new GameObject("GuardFace");
        if (withEyes)
        {
            EyeAnimator eyes = Builders.Node("Eyes", face.transform).AddComponent<EyeAnimator>();
            eyes.StateObjects = Parts(eyes.transform, typeof(EyeAnimator.EyeState));
            eyes.ClosedEyes = Builders.Node("Closed", eyes.transform);
        }
        MouthAnimator mouth = Builders.Node("Mouth", face.transform).AddComponent<MouthAnimator>();
        mouth.StateObjects = Parts(mouth.transform, typeof(MouthAnimator.MouthState));
        face.AddComponent<AnimatedCharacter>();
        return face;
    }

    static GameObject[] Parts(Transform parent, Type states)
    {
        // Enum.GetNames sorts the names by value, so a child's index matches its state only while
        // the values run 0, 1, 2 without gaps.
        return Enum.GetNames(states).Select(n => Builders.Node(n, parent)).ToArray();
    }

    // The shown part of the eyes or mouth.
    static string Shown(Component part)
    {
        // Only direct children with activeSelf are counted. Several shown parts join with commas,
        // so an assert on one name also proves that no other part is shown.
        return string.Join(",", part.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
    }

    // Texts of the question buttons shown.
    static string[] Questions()
    {
        DialogueQuestions q = UnityEngine.Object.FindObjectOfType<DialogueQuestions>();
        // Returns empty while no question panel exists or after it has been destroyed.
        return q == null ? new string[0] : q.GetComponentsInChildren<ScreenButton>().Select(b => b.Text).ToArray();
    }

    static string[] Errors()
    {
        // Only lines starting with "Error" or "Exception" count, so warnings never fail a test.
        return Game.Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")).ToArray();
    }

    // Clicks the question button showing the text.
    static void Ask(string text)
    {
        // Throws instead of failing an assert when no question panel or no button with that text
        // exists.
        Game.Click(UnityEngine.Object.FindObjectOfType<DialogueQuestions>().GetComponentsInChildren<ScreenButton>().First(b => b.Text == text).name);
    }

    // A click on the dialogue area, away from the questions and the tutorial window.
    static void ClickDialogue()
    {
        Game.ClickAt(new Vector3(300, 850));
    }

    /// <summary>
    /// From the asserts: a key shows its translation, while a quoted text shows with a "TMP: "
    /// prefix. A handler that returns 1 marks the question as used.
    /// </summary>
    const string Talk = @"
NPC Guard
    OnClick
        StartDialogue
    OnDialogueStart
        Say GUARD_Hello
        RefreshResponses
    OnRefreshResponses $last
        AddResponse q_name GUARD_Q_Name
        AddResponse q_gate ""Open the gate""
    OnResponse $id
        StringSwitch $id
            q_name
                PCSay ""Who are you?""
                Say GUARD_Name
                return 1
    OnDialogueQuit
        Log ""bye""
";

    [Fact]
    public void TalkAskAndRememberUsedQuestions()
    {
        Game.Reset(Game.Data("Characters"));
        NPC guard = Room(Talk);
        Game.Click("Guard");
        Assert.Same(guard, DialogueManager.CurrentNPC);
        Assert.Equal("Halt, stranger.", Blackbar.VisibleText);
        Game.Seconds(3); // the speech waits for its text: no questions meanwhile
        Assert.Empty(Questions());
        ClickDialogue(); // skips the text
        Game.Seconds(0.5f);
        Assert.Equal(new[] { "Who are you?", "TMP: Open the gate" }, Questions());

        // Question0 is the first button shown.
        Game.Click("Question0");
        Assert.Equal("TMP:Who are you? ", Blackbar.VisibleText);
        Assert.Empty(Questions());
        // Space moves the dialogue on, just as a click on it does.
        Game.Key(KeyCode.Space);
        Assert.Equal("I am Hans.", Blackbar.VisibleText);
        Game.Key(KeyCode.Space);
        Game.Seconds(0.5f);
        // Only q_name is used, because only its handler returned 1.
        Assert.Equal(new[] { "q_name" }, guard.UsedResponses);
        Assert.Equal(new[] { "TMP: Open the gate" }, Questions());

        Game.Click("DialogueQuitButton");
        Assert.True(Game.Logged("bye"));
        Assert.Null(DialogueManager.CurrentNPC);
        Assert.False(DialogueManager.IsActive);

        // the used question goes with the save and stays used when the location is loaded again
        GameMaster.LoadScene("Room");
        Game.Seconds(3);
        Assert.Contains("<UsedResponse>q_name</UsedResponse>", File.ReadAllText(GameMaster.SaveFileName));
        guard = UnityEngine.Object.FindObjectOfType<NPC>();
        Assert.Equal(new[] { "q_name" }, guard.UsedResponses);
        Game.Click("Guard");
        ClickDialogue();
        Game.Seconds(0.5f);
        Assert.Equal(new[] { "TMP: Open the gate" }, Questions());
    }

    const string Moods = @"
NPC Guard
    OnClick
        StartDialogue
    OnDialogueStart
        SetEmotion Angry
        Say GUARD_Hello
        SetDelayedEmotion Happy 1
    OnClickDialogue
        SetEmotion Nervous
";

    [Fact]
    public void FaceShowsEmotionsBlinksAndMovesWithSpeech()
    {
        Game.Reset(Game.Data("Characters"));
        NPC guard = Room(Moods, true);
        Game.Click("Guard");
        // The face is a clone of the prefab, made when the dialogue starts.
        AnimatedCharacter face = guard.CharactedAnimation;
        Assert.Equal("GuardFace(Clone)", face.name);
        Assert.Equal(0.01f, face.transform.localScale.z); // the model is flattened in depth
        Assert.Equal("Angry", Shown(face.Eyes));

        // the 2 s voice-over moves the mouth between O and closed, then it rests closed; the text stays
        var mouth = new HashSet<string>();
        // Collects every mouth shape seen over 60 single frames, so the assert checks the set of
        // shapes and not their order.
        for (int i = 0; i < 60; i++) { Game.Frames(1); mouth.Add(Shown(face.Mouth)); }
        Assert.Equal(new[] { "Close", "O" }, mouth.OrderBy(m => m));
        Game.Seconds(1.5f);
        mouth.Clear();
        for (int i = 0; i < 30; i++) { Game.Frames(1); mouth.Add(Shown(face.Mouth)); }
        Assert.Equal(new[] { "Close" }, mouth);
        Assert.Equal("Halt, stranger.", Blackbar.VisibleText);

        // after the speech, Happy comes a second later: eyes of emotion, smiling mouth
        Game.Key(KeyCode.Space);
        // The delay of 1 s counts from the end of the speech. Eyes are still Angry at 0.5 s and
        // show Happy at 0.5 + 0.6 = 1.1 s.
        Game.Seconds(0.5f);
        Assert.Equal("Angry", Shown(face.Eyes));
        Game.Seconds(0.6f);
        Assert.Equal("Emotion", Shown(face.Eyes));
        Assert.Equal("Smile", Shown(face.Mouth));

        // a blink (the model's animation calls it; nothing in the scripts does) closes the eyes for a moment
        face.Blink();
        Assert.Equal("Closed", Shown(face.Eyes));
        // The blink lasts less than 0.2 s.
        Game.Seconds(0.2f);
        Assert.Equal("Emotion", Shown(face.Eyes));

        // nervous eyes look left and right in turn
        ClickDialogue();
        var eyes = new HashSet<string>();
        // 300 frames, so both directions show up at least once.
        for (int i = 0; i < 300; i++) { Game.Frames(1); eyes.Add(Shown(face.Eyes)); }
        Assert.Equal(new[] { "Left", "Right" }, eyes.OrderBy(e => e));
        Assert.Equal("Close", Shown(face.Mouth));
    }

    [Fact]
    public void DialogueStopsWithoutQuestionsUnlessForced()
    {
        Game.Reset(Game.Data("Characters"));
        NPC guard = Room(@"
NPC Guard
    OnClick
        StartDialogue
    Force
        ForcedStartDialogue
    Check
        StopOnNoResponse
    Line
        PCSay ""Hello?""
        Log ""said""
        StopDialogue
    OnNoResponse
        Log ""none""
    OnDialogueQuit
        Log ""quit""
");
        Game.Click("Guard"); // nothing to ask, nothing said: the dialogue ends at once
        Assert.Equal(new[] { "none", "quit" }, Game.Said());
        Assert.Null(DialogueManager.CurrentNPC);
        Assert.False(DialogueManager.IsActive);

        // FireEvent runs the handler directly. Two frames let the dialogue open.
        guard.CustomScript.FireEvent("Force");
        Game.Frames(2);
        Assert.Same(guard, DialogueManager.CurrentNPC);
        Assert.True(DialogueManager.IsActive);
        // The count is unchanged: a forced dialogue stays open without questions.
        Assert.Equal(2, Game.Said().Length);
        // There are still no questions, so StopOnNoResponse ends the dialogue and both handlers
        // run again.
        guard.CustomScript.FireEvent("Check");
        Assert.Equal(new[] { "none", "quit", "none", "quit" }, Game.Said());
        Assert.False(DialogueManager.IsActive);

        // a line said out of a dialogue opens it for the line; StopDialogue then ends it
        guard.CustomScript.FireEvent("Line");
        Game.Frames(2);
        Assert.Same(guard, DialogueManager.CurrentNPC);
        Assert.Equal("TMP:Hello? ", Blackbar.VisibleText);
        // Nothing is logged yet. The lines after PCSay wait until the line is clicked away.
        Assert.Equal(4, Game.Said().Length);
        ClickDialogue();
        Assert.Equal(new[] { "none", "quit", "none", "quit", "said", "quit" }, Game.Said());
        Assert.False(DialogueManager.IsActive);
        Assert.Empty(Errors());
    }

    [Fact]
    public void ResponsesAnsweredFromAStateAndQuit()
    {
        Game.Reset(Game.Data("Characters"));
        Room(@"
NPC Guard
    OnClick
        StartDialogue
    OnDialogueStart
        RefreshResponses
    OnRefreshResponses $last
        AddResponse q_odd ""Odd""
        AddResponse q_ok ""Fine""
        AddResponse quit ""Bye""
    State Awake
        OnResponse $id
            StringSwitch $id
                q_ok
                    return 1
                default
                    return 0
    OnDialogueQuit
        Log ""quit""
");
        Game.Click("Guard");
        Game.Seconds(0.5f);
        Assert.Equal(new[] { "TMP: Odd", "TMP: Fine", "TMP: Bye" }, Questions());
        Assert.True(TutorialWindow.IsActive); // the first questions come with the topics tutorial, once
        // The tutorial leaves this trigger set, so the tutorial shows only once.
        Assert.True(GameMaster.EvalTrigger("DLGTutorial"));
        Ask("TMP: Fine");
        Assert.False(TutorialWindow.IsActive);
        Assert.Empty(Errors());
        Game.Seconds(0.5f);
        // Fine is gone because the handler under State Awake returned 1 for it.
        Assert.Equal(new[] { "TMP: Odd", "TMP: Bye" }, Questions());
        Ask("TMP: Odd"); // answered with 0: no handler
        Assert.Equal(new[] { "Error: NPC Script doesn't contain handler for a response q_odd" }, Errors());
        Game.Seconds(0.5f);
        Ask("TMP: Bye");
        // Bye is a response with the id quit. It ends the dialogue and runs only OnDialogueQuit,
        // with no error.
        Assert.Equal(new[] { "quit" }, Game.Said());
        Assert.Null(DialogueManager.CurrentNPC);
    }

    [Fact]
    public void ClicksOnTheDialogueSkipPokeAndUseItems()
    {
        Game.Reset(Game.Data("Characters"));
        Room(@"
NPC Guard
    OnClick
        StartDialogue
    OnDialogueStart
        Say GUARD_Hello
        PCSay GUARD_Name
    OnClickDialogue
        Log ""poke""
    OnItemUse
        Coin
            Log ""coin""
Object Lever
    OnClick
        PickItemQuiet Coin
");
        // The Coin is picked up before talking, so it can be used on the Guard during the
        // dialogue.
        Game.Click("Lever");
        Game.Click("Guard");
        Sprite skipper = UnityEngine.Object.FindObjectOfType<DialogueSkipperInfo>().GetSprite("Skipper");
        ScreenText text = UnityEngine.Object.FindObjectOfType<Blackbar>().TextSprite;
        Assert.False(skipper.Hidden);
        Assert.Equal(Color.cyan, text.TextColor); // the NPC speaks in cyan, the player in white
        Game.Click("DialogueQuitButton"); // while a text shows, quit skips it
        Assert.Equal("I am Hans.", Blackbar.VisibleText);
        Assert.Equal(Color.white, text.TextColor);
        ClickDialogue();
        Assert.Null(Blackbar.VisibleText);
        Assert.True(skipper.Hidden);
        // With no text showing, the click goes to OnClickDialogue and logs "poke".
        ClickDialogue();
        Game.Click("Slot1");
        // Slot1 holds the Coin, and this click uses it on the Guard.
        ClickDialogue();
        Assert.Equal(new[] { "poke", "coin" }, Game.Said());
        // Neither pokes nor item use end the dialogue.
        Assert.True(DialogueManager.IsActive);
    }

    [Fact]
    public void IdleAndActiveModels()
    {
        Game.Reset(Game.Data("Characters"));
        NPC guard = Room(@"
NPC Guard
    OnClick
        StartDialogue
    OnDialogueStart
        RefreshResponses
    OnRefreshResponses $last
        AddResponse q_a ""A""
        if Trigger GateOpen
            AddResponse q_b ""B""
    OnResponse $id
        return 1
Object Lever
    OnClick
        SetTrigger GateOpen
        UpdateModel Guard
");
        // a question left to ask: the active model; none: the idle one
        Assert.True(guard.ActiveModel.activeSelf);
        Assert.False(guard.IdleModel.activeSelf);
        Game.Click("Guard");
        Game.Seconds(0.5f);
        Ask("TMP: A");
        // A is used and B is hidden behind GateOpen, so no question is left and the idle model
        // shows.
        Game.Click("DialogueQuitButton");
        Assert.False(guard.ActiveModel.activeSelf);
        Assert.True(guard.IdleModel.activeSelf);
        // The trigger makes B available, and UpdateModel applies that at once.
        Game.Click("Lever");
        Assert.True(guard.ActiveModel.activeSelf);
        Assert.False(guard.IdleModel.activeSelf);
    }

    [Fact]
    public void EmotionRules()
    {
        Game.Reset(Game.Data("Characters"));
        NPC guard = Room(@"
NPC Guard
    OnClick
        StartDialogue
    OnDialogueStart
        SetEmotion Sleepy
        SetDelayedEmotion Angry 0.5
        SetEmotion Shocked
        Say GUARD_Hello
    OnClickDialogue
        SetEmotion Nervous
", true);
        // The invalid emotion is already reported when the script is read, before anything runs.
        Assert.Equal(new[] { "Error: Invalid emotion Sleepy" }, Errors());
        Game.Click("Guard");
        AnimatedCharacter face = guard.CharactedAnimation;
        // It is reported again when the line runs. The eyes keep their default.
        Assert.Equal("Error: Unsupported emotion Sleepy", Errors().Last());
        Assert.Equal("Emotion", Shown(face.Eyes));

        // shocked: open mouth, which rests closed between the shapes of the speech; the delayed Angry was dropped
        var mouth = new HashSet<string>();
        for (int i = 0; i < 60; i++) { Game.Frames(1); mouth.Add(Shown(face.Mouth)); }
        Assert.Equal(new[] { "Close", "O" }, mouth.OrderBy(m => m));
        Game.Seconds(1.5f);
        // Shocked keeps the mouth open after the speech, whereas the first face test shows it
        // resting closed.
        Assert.Equal("O", Shown(face.Mouth));
        Assert.Equal("Emotion", Shown(face.Eyes));

        // the face leaves with the dialogue; a face without eyes can be nervous too
        Game.Key(KeyCode.Space);
        Game.Click("DialogueQuitButton");
        // A destroyed face compares equal to null.
        Assert.True(face == null);
        Engine.RegisterPrefab("Characters/Eyeless", () => Face(false));
        // The new model is used from the next dialogue on.
        guard.CharacterModel = (GameObject)Resources.Load("Characters/Eyeless");
        Game.Click("Guard");
        Game.Key(KeyCode.Space);
        ClickDialogue();
        Game.Seconds(1);
        Assert.Null(guard.CharactedAnimation.Eyes);
        Assert.Equal(AnimatedCharacter.EmotionState.Nervous, guard.CharactedAnimation.Emotion);
        // Every error is about Sleepy, so nothing in the eyeless face threw.
        Assert.All(Errors(), e => Assert.EndsWith("emotion Sleepy", e)); // no exceptions
    }
}
