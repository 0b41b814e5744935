// Compiling a location script and running its events: scripts compiled by ScreenMaster.Start onto a
// level's objects, events fired by clicks through the GameMaster, run by the VM frame by frame.
using System;
using System.Linq;
using System.Xml.Linq;
using GameCommands;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the location script compiler and its VM. Each fact builds the same room, compiles a
/// script onto it, then checks either the compiled command tree or the lines the events log through
/// Game.Said when they are fired by clicks, direct event calls or queries. Room turns each run of
/// four spaces into a tab, so the indented verbatim scripts nest the way the compiler reads tabs.
/// Errors collects log lines starting with Error or Exception, so a fact can require a clean
/// compile.
/// </summary>
public class ScriptEngineTests
{
    // A room as its scene holds it: Door, Lamp, a zoom view and an NPC.
    // The script is written with 4 spaces for a tab.
    static ScreenMaster Room(string script)
    {
        // A null script builds the room with no script, so the caller can assign and compile its
        // own.
        ScreenMaster room = Game.Location("Room", script == null ? null : script.Replace("    ", "\t"), s =>
        {
            // Door and Lamp each own a sprite named Glass, Lamp's under a Shade child; the compile
            // fact uses them to check that a name resolves inside its own object.
            Builders.AddSprite("Glass", Builders.AddSpriteObject<ScreenObject>("Door", s.transform, 100, 800, 200, 300, true).transform, 150, 700, 50, 50);
            ScreenObject lamp = Builders.AddSpriteObject<ScreenObject>("Lamp", s.transform, 600, 800, 200, 300, true);
            Builders.AddSprite("Glass", Builders.Node("Shade", lamp.transform).transform, 650, 700, 50, 50);
            Builders.AddSpriteObject<ZoomView>("Closeup", s.transform, 300, 700, 800, 500, false, -2);
            Builders.AddSpriteObject<NPC>("Guard", s.transform, 1100, 800, 200, 400, true);
        });
        Game.Seconds(1); // input is held for 0.5 s after a scene loads
        return room;
    }

    static readonly string Data = Game.Data("ScriptEngine"); // items key, rope, wire; trigger DLGTutorial

    static T Obj<T>(string name) where T : Component
    {
        // Transform.Find with a plain name searches only direct children of the current main
        // screen, so after a reload it returns the newly loaded objects.
        return ScreenMaster.GetCurrentMainScreen().transform.Find(name).GetComponent<T>();
    }

    static string[] Errors()
    {
        return Game.Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")).ToArray();
    }

    [Fact]
    public void LocationScriptCompilesOntoItsObjects()
    {
        Game.Reset(Data);
        Room(@"
// the door
Object Door
    State Closed
        OnClick
            if not Trigger DLGTutorial
                Blackbar ""It is locked""
            else
                SetState Open
    State Open
        OnState
            StateSwitch Lamp
                On
                    ShowSprite Lamp_sprite
                default
                    HideSpriteNF Lamp_sprite
    Knock $times $how
        StringSwitch $times
            1, 2
                WaitSeconds 0.5
            default
                Knock 1 loud
Object Lamp
    State Off
    State On
        OnState
            SetAlpha Lamp_sprite 0.5
            HideSpriteNF Glass
Zoom Closeup
    OnZoomOpen
        Call Door Knock
NPC Guard
    OnClick
        Say ""Halt""
");
        Assert.Empty(Errors());
        CodeClass door = Obj<ScreenObject>("Door").CustomScript;
        // States keep their definition order, and the first one defined becomes the current state.
        Assert.Equal(new[] { "Closed", "Open" }, door.States.Keys);
        Assert.Equal("Closed", door.CurrentStateName);

        // if not ... else compiles to one Conditional: the condition is wrapped in NotCondition,
        // the if body becomes Main, and the else body becomes Alternative.
        Conditional cond = (Conditional)door.States["Closed"].Events["OnClick"].Commands.Single();
        Assert.IsType<NotCondition>(cond.Condition);
        Assert.IsType<GuiMessages>(cond.Main.Commands.Single());
        Assert.IsType<StateControl>(cond.Alternative.Commands.Single());

        SwitchList states = (SwitchList)door.States["Open"].Events["OnState"].Commands.Single();
        // StateSwitch resolves the name Lamp to the scene's object at compile time; its default is
        // kept as a key like any other value.
        Assert.Same(Obj<ScreenObject>("Lamp"), ((StateSwitch)states.Switch).Target);
        Assert.Equal(new[] { "On", "default" }, states.Switch.Values.Keys);

        CommandEvent knock = door.Events["Knock"];
        // Custom event parameters are indexed by position: $times is 0 and $how is 1.
        Assert.Equal(0, knock.ParamNames["$times"]);
        Assert.Equal(1, knock.ParamNames["$how"]);
        SwitchList times = (SwitchList)knock.Commands.Single();
        Assert.Equal("$times", times.Argument);
        // The comma list "1, 2" maps both values to the same branch.
        Assert.Same(times.Branches[times.Switch.Values["1"]], times.Branches[times.Switch.Values["2"]]);
        // A line naming a custom event, such as Knock inside Knock or Call Door Knock, compiles to
        // a CallEvent.
        Assert.Equal("CallEvent", times.Branches[times.Switch.Default].Commands.Single().ToString());

        Assert.Equal(new[] { "Off", "On" }, Obj<ScreenObject>("Lamp").CustomScript.States.Keys);
        // Index 1 is HideSpriteNF Glass, the second command of Lamp's On state.
        var glass = (SpriteControll)Obj<ScreenObject>("Lamp").CustomScript.States["On"].Events["OnState"].Commands[1];
        Assert.Same(Obj<Transform>("Lamp").Find("Shade").Find("Glass").GetComponent<Sprite>(), glass.Targets.Single()); // its own, not the Door's
        Assert.Equal("CallEvent", Obj<ZoomView>("Closeup").CustomScript.Events["OnZoomOpen"].Commands.Single().ToString());
        Assert.IsType<CharacterControl>(Obj<NPC>("Guard").CustomScript.Events["OnClick"].Commands.Single());
    }

    [Fact]
    public void BadScriptsAreRefusedWithTheirLine()
    {
        Game.Reset(Data);
        ScreenMaster room = Room(null);
        // Each bad script is compiled onto the same room and must throw with exactly the given
        // message.
        Action<string, string> refused = (script, message) =>
        {
            room.ScreenScript = new TextAsset(script.Replace("    ", "\t"));
            Exception e = Assert.ThrowsAny<Exception>(() => room.CompileScripts());
            Assert.Equal(message, e.Message);
        };
        refused("Object Door\nObject Ghost", "Couldn't find screen object Ghost in the scene, definition line 1");
        refused("Object Door Lamp", "Object definition requires object type and object id - line 0");
        refused("Object Door\n    OnClick\n        WaitSeconds 1 2", "Compiler error: wrong param count on line 2 WaitSeconds requires 1");
        refused("Object Door\n    OnClick\n        if Trigger\n            Log x", "No parameters for trigger test");
        // Log sits at three tabs directly under an event at one tab.
        refused("Object Door\n    OnClick\n            Log x", "Too many tabs on line 2 - Log x");
        refused("Object Door\n    OnClick\n        Log x\n        else\n            Log y", "Else without if on line 3");
        refused("Object Door\n    OnClick\n        else\n            Log y", "Else without if on line 2");
        refused("Object Door\n    OnClick\n        Object Lamp", "Can't define object inside event, line 2");
        refused("Object Door\n    OnClick\n        Knock\n            Log x", "Can't define event inside event, line 2");
        // An unknown command name is looked up as a custom event of its object, so the error names
        // the object's path Room\Door.
        refused("Object Door\n    OnClick\n        Undefined 1", "Can't locate custom event Undefined in object script Room\\Door");

        // Checked after the last line, but reported with the command's own line.
        room.ScreenScript = new TextAsset("Object Door\n\tOnClick\n\t\tSetState Lamp Ajar\n\t\tSetMouseCursor Ghost Look\n\t\tSetClueHeader Ghost X\n\t\tLog x\nObject Lamp");
        // These problems are logged rather than thrown, so CompileScripts returns normally.
        room.CompileScripts();
        Assert.True(Game.Logged("object Lamp doesn't contain state Ajar - line 2"));
        Assert.True(Game.Logged("can't find object Ghost on line 3") && Game.Logged("can't find object Ghost on line 4"));
    }

    [Fact]
    public void ClickedEventRunsInOrderWaitsAndLocksInput()
    {
        Game.Reset(Data);
        Room(@"
Object Door
    State Closed
        OnState
            Log ""closed""
        OnClick
            Log ""knock""
            WaitSeconds 1
            Log ""creak""
            SetState Open
    State Open
        OnState
            Log ""open""
Object Lamp
    OnClick
        Log ""lamp""
    State Lit
        OnClick
            Log ""lit""
");
        Game.Click("Door");
        // "closed" came from the first state's OnState when the scene started; the click ran
        // OnClick up to WaitSeconds.
        Assert.Equal(new[] { "closed", "knock" }, Game.Said());
        Assert.True(VM.PendingBlockingAction);
        Game.Click("Lamp"); // ignored: the door's event holds the input
        Assert.Equal(new[] { "closed", "knock" }, Game.Said());
        Game.Seconds(1);
        // After the second passes the event resumes, and SetState Open runs the Open state's
        // OnState right away.
        Assert.Equal(new[] { "closed", "knock", "creak", "open" }, Game.Said());
        Assert.Equal("Open", Obj<ScreenObject>("Door").CurrentState);
        Assert.False(VM.PendingBlockingAction);
        Game.Click("Lamp");
        Assert.Equal(new[] { "closed", "knock", "creak", "open", "lamp" }, Game.Said()); // the state's OnClick is only the fallback
    }

    [Fact]
    public void WaitsResumeOnLaterTicks()
    {
        Game.Reset(Data);
        Room(@"
Object Door
    OnClick
        Log ""a""
        WaitFrame
        Log ""b""
        PickItem key
        WaitPicking
        Log ""c""
");
        // FireEvent runs the event at once, without a click, up to WaitFrame.
        Obj<ScreenObject>("Door").CustomScript.FireEvent("OnClick");
        Assert.Equal(new[] { "a" }, Game.Said());
        Game.Frames(1);
        Assert.Equal(new[] { "a", "b" }, Game.Said());
        // PickItem starts the pick animation and WaitPicking blocks until it ends; the 3 seconds
        // cover it.
        Assert.True(PickedItemAnimation.IsPlaying);
        Assert.True(VM.PendingBlockingAction);
        Game.Seconds(3);
        Assert.Equal(new[] { "a", "b", "c" }, Game.Said());
        Assert.True(GameMaster.HasItem("key"));
    }

    [Fact]
    public void ItemUseAndCustomEventsGetTheirParameters()
    {
        Game.Reset(Data);
        Room(@"
Object Door
    OnItemUse
        key
            Log ""unlocked""
        rope, wire
            Log ""tied""
        default
            Log ""no""
    OnClick
        Greet Anna loud
        Greet Bob
    Greet $who $how
        StringSwitch $who
            Anna
                Log ""hi Anna""
                StringSwitch $how
                    loud
                        Log ""HI""
                    default
                        Log ""hi""
            default
                Log ""who?""
");
        ScreenObject door = Obj<ScreenObject>("Door");
        // OnItemUse picks the branch whose item list holds the item; hammer is in none, so default
        // runs.
        door.OnItemUse("key");
        door.OnItemUse("wire");
        door.OnItemUse("hammer");
        // Greet Bob passes no $how; the outer switch goes to default, which never reads $how.
        Game.Click("Door");
        Assert.Equal(new[] { "unlocked", "tied", "no", "hi Anna", "HI", "who?" }, Game.Said());
    }

    [Fact]
    public void ReturnAnswersQueriesAndEndsTheEvent()
    {
        Game.Reset(Data);
        Room(@"
NPC Guard
    Ask $what
        StringSwitch $what
            name
                return Hans
                Log ""after return""
            default
                return 0
        Log ""after switch""
    State Asleep
        OnIdleCheck
            if Trigger DLGTutorial
                return true
            return false
");
        NPC guard = Obj<NPC>("Guard");
        string answer = null;
        // FireQuery hands the returned value to the callback. return ends the whole event, so
        // neither "after return" nor "after switch" is logged.
        guard.CustomScript.FireQuery("Ask", "name", (sender, v) => answer = (string)v);
        Assert.Equal("Hans", answer);
        guard.CustomScript.FireQuery("Ask", "weather", (sender, v) => answer = (string)v);
        // return 0 arrives as the string "0", as the cast shows.
        Assert.Equal("0", answer);
        Assert.Empty(Game.Said());

        // NPC.IsIdle asks OnIdleCheck, here answered from inside a state: the active model shows for "true".
        guard.IdleModel = Builders.Node("Idle", guard.transform);
        guard.ActiveModel = Builders.Node("Active", guard.transform);
        guard.UpdateSceneModel();
        // Without the trigger OnIdleCheck returns false, so the active model stays hidden.
        Assert.False(guard.ActiveModel.activeSelf);
        GameMaster.SetTrigger("DLGTutorial", true);
        guard.UpdateSceneModel();
        Assert.True(guard.ActiveModel.activeSelf);
        Assert.False(guard.IdleModel.activeSelf);
    }

    [Fact]
    public void SetStateResetStateAndTriggersDriveTheScript()
    {
        Game.Reset(Data);
        Room(@"
Object Lamp
    State Off
        OnState
            Log ""off""
    State On
        OnState
            Log ""on""
Object Door
    OnClick
        StateSwitch Lamp
            Off
                SetState Lamp On
                SetState Lamp On
                SetTrigger DLGTutorial
            default
                ResetState Lamp
                if not Trigger DLGTutorial
                    SetState Lamp Off
                else
                    ResetTrigger DLGTutorial
");
        Game.Click("Door");
        // Setting Lamp to On twice logs "on" only once, so setting the state the object already
        // has does not run OnState again.
        Assert.Equal(new[] { "off", "on" }, Game.Said());
        Assert.True(GameMaster.EvalTrigger("DLGTutorial"));
        Game.Click("Door");
        // Lamp is On, so the default branch runs: ResetState runs On's OnState again, logging
        // "on", and since the trigger is set the else branch clears it.
        Assert.Equal(new[] { "off", "on", "on" }, Game.Said());
        Assert.False(GameMaster.EvalTrigger("DLGTutorial"));
        Game.Click("Door");
        // With the trigger cleared, ResetState logs "on" again and the if branch sets Lamp back to
        // Off.
        Assert.Equal(new[] { "off", "on", "on", "on", "off" }, Game.Said());
        Assert.Equal("Off", Obj<ScreenObject>("Lamp").CurrentState);
    }

    [Fact]
    public void ScriptStateIsSavedAndLoadedWithItsObject()
    {
        Game.Reset(Data);
        Room(@"
Object Door
    State Closed
        OnState
            Log ""closed""
        OnClick
            SetState Open
    State Open
        OnState
            Log ""open""
");
        Game.Click("Door");
        GameMaster.LoadScene("Room"); // saves, then loads the level again
        Game.Seconds(3);
        // The save stores each object under SCENE_<level>_<object>, with its script's current
        // state inside.
        XElement saved = XDocument.Load(GameMaster.SaveFileName).Descendants("SCENE_Room_Door").Single();
        Assert.Equal("Open", saved.Element("Script").Element("Door").Element("CurrentState").Value);
        // After the load the saved Open state is entered again, logging "open" a second time,
        // while "closed" is not logged again.
        Assert.Equal(new[] { "closed", "open", "open" }, Game.Said());
        Assert.Equal("Open", Obj<ScreenObject>("Door").CurrentState);
    }
}
