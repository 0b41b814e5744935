// Puzzles. Each puzzle is built as its location scene holds it (the PuzzleBase with its pieces under a
// ScreenMaster whose script logs the puzzle events), played by mouse through the stand-in's input, and checked on
// the state the game computed, the events its script logged and the sounds SoundManager reported.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;
using static Builders;

/// <summary>
/// Plays each puzzle type end to end: every fact resets the game, builds a location whose script
/// logs the puzzle's events, plays it with clicks and timed waits, and asserts on the puzzle's
/// fields, the logged event counts and the HUD. The builder helpers place each part at screen
/// coordinates that later clicks aim at, so moving a part means moving the matching click. Most
/// facts call Reload midway to check that progress survives leaving and loading the location. After
/// a reload the facts read the variables the builder lambda assigns, so the lambda must set them
/// again each time it runs.
/// </summary>
public class PuzzleTests
{
    // A location script whose object logs each event as "TMP:<obj>.<event>".
    static string Logs(string obj, params string[] events)
    {
        // Logs("Cypher", "OnWin") gives "Object Cypher\n\tOnWin\n\t\tLog \"Cypher.OnWin\"\n";
        // results can be concatenated into one script, as the last fact does for two sliders.
        return "Object " + obj + "\n" + string.Concat(events.Select(e => "\t" + e + "\n\t\tLog \"" + obj + "." + e + "\"\n"));
    }

    static int Count(string text)
    {
        // Substring match over the whole log, so asserting a count of 1 after a later action
        // proves the event did not fire again.
        return Game.Log.Count(l => l.Contains(text));
    }

    // A sound clip as the inspector assigns one; SoundManager logs "Playing sound <name>".
    static AudioClip Clip(string name) { return Game.Clip(name); }

    /// <summary>
    /// Clicks a spot rather than a named object, such as grid tiles or drop positions; button 1 is
    /// the right button that the rotation facts use to turn a held piece.
    /// </summary>
    static void At(float x, float y, int button = 0)
    {
        Game.Seconds(0.3f); // no double click with the click before
        Game.ClickAt(new Vector3(x, y, 0), button);
    }

    /// <summary>
    /// Long enough for a turn or move animation to end before the next click or assertion; the
    /// rotator and gate-lock facts depend on it between clicks.
    /// </summary>
    static void Wait() { Game.Seconds(0.8f); }

    // Leaves the location the game's way (saving it) and loads it again; the builder hands out the new objects.
    static void Reload(string level)
    {
        // The old ScreenMaster is kept only to prove afterwards that the scene was really
        // replaced; Unity's overloaded == reports a destroyed object as null.
        UnityEngine.Object old = UnityEngine.Object.FindObjectOfType(typeof(ScreenMaster));
        GameMaster.LoadScene(level);
        // Covers the load itself plus the input hold that follows a scene load.
        Game.Seconds(1.5f);
        Assert.True(old == null);
    }

    /// <summary>
    /// The disc is both the drawn cipher and its click collider, and start and end positions
    /// coincide, so only rotation matters. StartRotation is in degrees while EndRotation counts
    /// quarter turns: the facts show EndRotation 2 ending at 180 and 3 at 270.
    /// </summary>
    static PuzzleCypher BuildCypher(Transform parent, float startRotation, int endRotation)
    {
        PuzzleCypher c = AddObject<PuzzleCypher>("Cypher", parent, 0, 0, 10);
        c.Cipher = AddSprite("Disc", c.transform, 650, 700, 400, 400, true, 10);
        c.Collider = c.Cipher;
        c.StartPosition = c.EndPosition = c.Cipher.transform.position;
        c.StartRotation = startRotation;
        c.EndRotation = endRotation;
        return c;
    }

    [Fact]
    public void LifecycleStartHelpResetSkipByDifficultyAndSave()
    {
        Game.Reset();
        GameSettings.Difficulty = GameSettings.DifficultyType.Normal;
        PuzzleCypher c = null;
        // The lever's click starts the cypher and sets its help text. OnNever points StartPuzzle
        // at Lever, which is no puzzle, so the lookup error is logged while the script is set up,
        // before any click.
        string script = "Object Lever\n\tOnClick\n\t\tStartPuzzle Cypher\n\t\tPuzzleHelp Cypher HELP_CYPHER\n\tOnNever\n\t\tStartPuzzle Lever\n"
            + Logs("Cypher", "OnPuzzleStart", "OnPuzzleReset", "OnWin");
        Game.Location("Vault", script, s =>
        {
            c = BuildCypher(s.transform, 0, 2);
            // Keeps the cypher idle until the lever's StartPuzzle; the check that it is not
            // running after the first wait depends on this.
            c.AutoStart = false;
            AddSpriteObject<ScreenObject>("Lever", s.transform, 100, 700, 100, 200, true);
        });
        Wait();
        Assert.True(Game.Logged("Couldn't find target for puzzle control Lever")); // not a puzzle
        Assert.False(c.Running);
        Game.Click("Lever");
        GameMaster gm = GameMaster.Instance;
        Assert.True(c.Running);
        Assert.Equal(1, Count("TMP:Cypher.OnPuzzleStart"));
        // Starting a puzzle sets the help text, enables the reset button, puts the hint into
        // puzzle mode and switches the inventory to its puzzle layout; the win later undoes all
        // four.
        Assert.Equal("HELP_CYPHER", gm.InventoryHUD.HelpText.LocalizedTextID);
        Assert.True(gm.AdventureHUD.PuzzleReset.IsEnabled && gm.AdventureHUD.Hint.PuzzleMode);
        Assert.Equal(InventoryHUD.HudType.Puzzle, gm.InventoryHUD.Type);

        Game.Click("Cypher");
        // One click turns the disc a quarter turn left, from 0 to -90, which Unity reports as 270.
        Assert.Equal(270f, c.Cipher.transform.eulerAngles.z, 2);
        Game.Click("PuzzleReset");
        Assert.True(Game.Logged("TMP:Cypher.OnPuzzleReset"));
        // The HUD reset fires OnPuzzleReset and puts the disc back at its StartRotation of 0.
        Assert.Equal(0f, c.Cipher.transform.eulerAngles.z, 2);

        // Normal: the skip is ready after 90 s, not after Casual's 60.
        Game.Seconds(61);
        // With the earlier waits about 62 of Normal's 90 seconds have passed, so the meter reads
        // near 0.69, and a hint click before it fills does not solve the puzzle.
        Assert.InRange(gm.AdventureHUD.Hint.HintValue, 0.68f, 0.71f);
        Game.Click("Hint");
        Assert.False(c.Finished);
        // a running puzzle is saved with its skip timer and started again on load
        Reload("Vault");
        Assert.True(c.Running && !c.Finished);
        Assert.Equal(2, Count("TMP:Cypher.OnPuzzleStart"));
        // The skip timer comes back near the value it had when the location was left instead of
        // starting again at zero.
        Assert.InRange(gm.SkipTimer, 61, 64);
        // 28 more seconds take the timer past 90, so this hint click skips and wins the puzzle.
        Game.Seconds(28);
        Game.Click("Hint");
        Assert.True(c.Finished);
        Assert.Equal(1, Count("TMP:Cypher.OnWin"));
        Assert.False(gm.AdventureHUD.PuzzleReset.IsEnabled || gm.AdventureHUD.Hint.PuzzleMode);
        Assert.Equal(InventoryHUD.HudType.Adventure, gm.InventoryHUD.Type);
        Assert.Null(gm.InventoryHUD.HelpText.LocalizedTextID);

        // a finished puzzle loads in its solved state and does not start again
        Reload("Vault");
        Assert.True(c.Finished && !c.Running);
        // EndRotation 2 means two quarter turns, so the solved disc loads at 180 degrees and
        // OnPuzzleStart is not logged a third time.
        Assert.Equal(180f, c.Cipher.transform.eulerAngles.z, 2);
        Assert.Equal(2, Count("TMP:Cypher.OnPuzzleStart"));
        // Single() requires exactly one Puzzle element in the save, and its Finished child marks
        // the solved state.
        XElement saved = XElement.Load(GameMaster.SaveFileName);
        Assert.NotNull(saved.Descendants("Puzzle").Single().Element("Finished"));
    }

    [Fact]
    public void CypherTurnsByQuadrantsAndWinsOnItsEndRotation()
    {
        Game.Reset();
        PuzzleCypher c = null;
        // Starts at 100 degrees with a goal of three quarter turns, 270; the script's OnClick
        // shows where clicks go once the puzzle is solved.
        Game.Location("Study", Logs("Cypher", "OnWin", "OnClick"), s => c = BuildCypher(s.transform, 100, 3));
        Wait();
        Game.Click("Cypher"); // 100 degrees snaps to the 90 quadrant, then turns left to 0
        Assert.Equal(0f, c.Cipher.transform.eulerAngles.z, 2);
        Assert.False(c.Finished);
        Game.Click("Cypher");
        Assert.Equal(270f, c.Cipher.transform.eulerAngles.z, 2);
        // The second left turn reaches 270, which is EndRotation 3 times 90, so the puzzle
        // finishes and OnWin fires once.
        Assert.True(c.Finished);
        Assert.Equal(1, Count("TMP:Cypher.OnWin"));
        Game.Click("Cypher"); // solved: a click is the script's
        Assert.Equal(270f, c.Cipher.transform.eulerAngles.z, 2);
        Assert.True(Game.Logged("TMP:Cypher.OnClick"));
    }

    /// <summary>
    /// Builds a circle with a clickable centre, a hidden light and one slot per side. Slot i sits
    /// 150 units from the centre at i times 90 degrees, so a three-sided circle uses only slots 0
    /// to 2. Each slot has a hidden background and an icon with a hidden activated sprite.
    /// Connectors start empty, so a circle turns only its own icons until a fact adds one.
    /// </summary>
    static PuzzleRotatorCircle Circle(Transform parent, string name, float cx, int sides)
    {
        PuzzleRotatorCircle c = AddObject<PuzzleRotatorCircle>(name, parent, cx, 500, 10);
        AddSprite(name + "Center", c.transform, cx - 100, 600, 200, 200, true, 5);
        AddSprite(name + "Light", c.transform, cx - 100, 600, 200, 200, false, 4);
        c.Backgrounds = new Sprite[sides];
        c.Icons = new PuzzleRotatorIcon[sides];
        for (int i = 0; i < sides; i++)
        {
            float x = cx - 20 + 150 * Mathf.Cos(i * Mathf.PI / 2), y = 520 + 150 * Mathf.Sin(i * Mathf.PI / 2);
            c.Backgrounds[i] = AddSprite(name + "Back" + i, c.transform, x, y, 40, 40, false, 8);
            c.Icons[i] = AddObject<PuzzleRotatorIcon>(name + "Icon" + i, c.transform, x, y, 7);
            c.Icons[i].ActivatedSprite = AddSprite(name + "On" + i, c.Icons[i].transform, x, y, 40, 40, false, 7);
        }
        c.Connectors = new PuzzleRotatorCircle.RotatorConnector[0];
        return c;
    }

    [Fact]
    public void RotatorWinsWhenEveryCircleHoldsItsIconsAndIgnoresClicksWhileTurning()
    {
        Game.Reset();
        PuzzleRotatorCircle a = null, b = null;
        PuzzleRotator r = null;
        Game.Location("Clock", Logs("Rotator", "OnWin"), s =>
        {
            r = AddObject<PuzzleRotator>("Rotator", s.transform);
            a = Circle(r.transform, "A", 500, 3);
            b = Circle(r.transform, "B", 1100, 4);
            // A turns B's slot 3 with its own three; the editor layout is the solution, scrambled by two turns of B
            a.Connectors = new[] { new PuzzleRotatorCircle.RotatorConnector { SourceSide = 3, TargetSide = 3, Target = b } };
            // A counts as solved only with its own three icons plus B's slot-3 icon; B needs only
            // its first three.
            a.RequiredIcons = a.Icons.Concat(new[] { b.Icons[3] }).ToArray();
            b.RequiredIcons = b.Icons.Take(3).ToArray();
            // StartPosition names the circles turned when the puzzle starts: B twice.
            r.StartPosition = new[] { "B", "B" };
        });
        Wait();
        Assert.False(r.Finished);
        Assert.False(a.IconActive || b.IconActive);
        Game.Click("B");
        Game.Click("A"); // B is still turning
        Wait();
        // A ignored the click made while B was turning, so its index is still 0.
        Assert.Equal(0, a.RotationIndex);
        // B's four sides cycle modulo 4: the two scramble turns give 2, this click gives 3, and
        // one more click brings it back to 0, the editor layout that solves the puzzle.
        Assert.Equal(3, b.RotationIndex);
        Assert.False(r.Finished);
        Reload("Clock"); // the turned sides are saved and put back on load
        Assert.Equal(3, b.RotationIndex);
        Assert.False(r.Finished);
        Game.Click("B");
        Wait();
        Assert.True(r.Finished);
        Assert.Equal(0, b.RotationIndex);
        // In the solved layout each circle reports its icons active, including B's slot-0 icon.
        Assert.True(a.IconActive && b.IconActive && b.Icons[0].IconActive);
        Assert.Equal(1, Count("TMP:Rotator.OnWin"));
        Game.Click("B"); // solved: no more turns
        Assert.False(b.Rotating);
    }

    /// <summary>
    /// Each pair item is its own clickable sprite with hidden found and selected overlays on top.
    /// StandardSprite is the item's own sprite, which the found state colours black.
    /// </summary>
    static PuzzlePairsItem Item(Transform parent, string name, float x)
    {
        PuzzlePairsItem it = AddSpriteObject<PuzzlePairsItem>(name, parent, x, 600, 150, 150, true, 10);
        it.FoundSprite = AddSprite(name + "Found", it.transform, x, 600, 150, 150, false, 9);
        it.SelectedSprite = AddSprite(name + "Selected", it.transform, x, 600, 150, 150, false, 9);
        it.StandardSprite = it.GetComponentInChildren<Sprite>(); // its own sprite
        return it;
    }

    [Fact]
    public void PairsFindsOppositeItemsTellsWrongPairsAndShowsTheFinalItem()
    {
        Game.Reset();
        PuzzlePairs p = null;
        PuzzlePairsItem sun = null, moon = null, fire = null, water = null;
        Game.Location("Altar", Logs("Pairs", "OnWin"), s =>
        {
            p = AddObject<PuzzlePairs>("Pairs", s.transform);
            p.WrongAccessID = "PAIRS_WRONG";
            // The final item starts hidden and is enabled only once every pair has been found.
            p.FinalItem = AddSpriteObject<ScreenObject>("Amulet", s.transform, 800, 300, 100, 100, false);
            sun = Item(p.transform, "Sun", 100);
            moon = Item(p.transform, "Moon", 300);
            fire = Item(p.transform, "Fire", 500);
            water = Item(p.transform, "Water", 700);
            Item(p.transform, "Stone", 900); // no pair
            // Opposites are set in both directions. Each text ID is given to just one item, so the
            // fact can tell whose text a found or wrong pair shows.
            sun.OppositeItem = moon; moon.OppositeItem = sun;
            fire.OppositeItem = water; water.OppositeItem = fire;
            sun.FoundTextID = "PAIRS_DAY";
            water.FoundTextID = "PAIRS_STEAM";
            fire.PairAccessTextID = "PAIRS_HOT";
        });
        Wait();
        Assert.False(p.FinalItem.IsEnabled);
        Game.Click("Sun");
        // The first click of a pair only selects, showing the selected overlay.
        Assert.False(sun.SelectedSprite.Hidden);
        Game.Click("Fire");
        Assert.Equal("PAIRS_HOT", Blackbar.Text); // the second item's text when the first has none
        // The second click ends the selection whether or not the pair matched.
        Assert.True(sun.SelectedSprite.Hidden);
        Assert.False(sun.Found || fire.Found);
        Game.Click("Stone");
        Game.Click("Water");
        // Stone then Water is a wrong pair where neither item has a pair text, so the puzzle's own
        // WrongAccessID is shown.
        Assert.Equal("PAIRS_WRONG", Blackbar.Text);
        Game.Click("Moon");
        Game.Click("Sun");
        // Moon then Sun match; the text is Sun's FoundTextID even though Sun was clicked second,
        // because Moon has none.
        Assert.Equal("PAIRS_DAY", Blackbar.Text);
        Assert.True(sun.Found && moon.Found && !sun.FoundSprite.Hidden);
        // A found item's own sprite turns black; the reset turns it back to white.
        Assert.Equal(Color.black, sun.StandardSprite.SpriteColor);
        Game.Click("PuzzleReset"); // the HUD reset: found items look as at the start again
        Assert.True(!sun.Found && sun.FoundSprite.Hidden);
        Assert.Equal(Color.white, sun.StandardSprite.SpriteColor);
        Game.Click("Moon");
        Game.Click("Sun");
        Reload("Altar"); // found items are saved
        Assert.True(sun.Found && moon.Found && !fire.Found);
        Assert.False(p.Finished || p.FinalItem.IsEnabled);
        Game.Click("Fire");
        Game.Click("Water");
        Assert.True(p.Finished && fire.Found && water.Found);
        // The last pair shows Water's FoundTextID.
        Assert.Equal("PAIRS_STEAM", Blackbar.Text);
        Assert.True(p.FinalItem.IsEnabled);
        // OnWin fires once, even though the first Sun-Moon match was undone by the reset.
        Assert.Equal(1, Count("TMP:Pairs.OnWin"));
    }

    // A slider level: its points (sprites named prefix + ID) and the lines between the points named by pairs of IDs.
    static PuzzleSlider Slider(Transform parent, string name, string prefix, Dictionary<string, PuzzleSliderPoint> pts, List<PuzzleSliderLine> lines,
        string[] pairs, params (string id, int x, int y)[] points)
    {
        // Each pair string holds two two-character IDs, so "0102" joins the points prefix+"01" and
        // prefix+"02". Every line is added to both of its points' Lines and to the shared list in
        // creation order, which the facts index into. The caller owns pts and lines so they stay
        // reachable across reloads.
        PuzzleSlider sl = AddObject<PuzzleSlider>(name, parent);
        sl.LineActivatedSound = new[] { Clip("Line") };
        sl.InvalidMoveSound = new[] { Clip("Invalid") };
        // The handle is hidden at first and is later moved onto points or the mouse.
        sl.Handle = AddSpriteObject<PuzzleSliderHandle>(name + "Handle", sl.transform, 0, 0, 20, 20, false, 1);
        foreach (var (id, x, y) in points)
        {
            Sprite spr = AddSprite(prefix + id, sl.transform, x - 20, y + 20, 40, 40, true, 5);
            pts[prefix + id] = spr.gameObject.AddComponent<PuzzleSliderPoint>();
            pts[prefix + id].ID = id;
        }
        foreach (string ab in pairs)
        {
            PuzzleSliderLine l = Node(prefix + "L" + ab, sl.transform).AddComponent<PuzzleSliderLine>();
            l.ID = ab;
            l.Point1 = pts[prefix + ab.Substring(0, 2)];
            l.Point2 = pts[prefix + ab.Substring(2)];
            l.Point1.Lines.Add(l);
            l.Point2.Lines.Add(l);
            lines.Add(l);
        }
        return sl;
    }

    [Fact]
    public void SliderDrawsEveryLineOnceFailsWhenStuckAndJumpsStraightRuns()
    {
        Game.Reset();
        SoundManager.ReportPlayedSounds = true;
        PuzzleSlider sl = null;
        var pts = new Dictionary<string, PuzzleSliderPoint>();
        var lines = new List<PuzzleSliderLine>();
        Game.Location("Star", Logs("Slider", "OnFail", "OnPuzzleReset", "OnWin"), s =>
        {
            // The builder runs again on every reload; clearing the list keeps lines[i] pointing at
            // the new objects, while pts entries are simply overwritten by key.
            lines.Clear();
            // 05 above 01; 01-02-03-04 a straight run; a triangle 02-06-07 below 02
            sl = Slider(s.transform, "Slider", "P", pts, lines, new[] { "0501", "0102", "0203", "0304", "0206", "0607", "0702" },
                ("05", 100, 700), ("01", 100, 500), ("02", 300, 500), ("03", 500, 500), ("04", 700, 500), ("06", 250, 300), ("07", 350, 300));
            // Connections let a click pass over a point along a straight run and draw both lines
            // at once: at 02 they join 01-02 with 02-03, and at 03 they join 02-03 with 03-04.
            pts["P02"].Connections.Add(new PuzzleSliderPoint.PuzzleSliderLineConnection { Line1 = lines[1], Line2 = lines[2] });
            pts["P03"].Connections.Add(new PuzzleSliderPoint.PuzzleSliderLineConnection { Line1 = lines[2], Line2 = lines[3] });
            // The handle starts on 05, the only point with just one line.
            sl.StartingPoint = pts["P05"];
        });
        Wait();
        Assert.Equal(pts["P05"].Position, sl.Handle.Position);
        Game.Click("P03"); // no line from 05 leads there
        Assert.Equal(1, Count("Playing sound Invalid"));
        // An invalid move plays the invalid sound and leaves the current point unchanged.
        Assert.Same(pts["P05"], sl.currentPoint);

        Game.Click("P01");
        Game.Click("P02");
        Game.Click("P04"); // over 03 to 04, where no line is left while the triangle is
        Assert.Equal(pts["P04"].Position, sl.Handle.Position);
        Assert.True(lines.Take(4).All(l => l.Activated) && !lines[4].Activated);
        Assert.True(sl.Failed);
        Assert.Equal(1, Count("TMP:Slider.OnFail"));

        Game.Click("PuzzleReset");
        Assert.True(Game.Logged("TMP:Slider.OnPuzzleReset"));
        Assert.False(sl.Failed || lines.Any(l => l.Activated));
        // The reset clears every line and the failure and puts the handle back on the starting
        // point.
        Assert.Equal(pts["P05"].Position, sl.Handle.Position);

        Game.Click("P01");
        Game.Click("P02");
        Reload("Star"); // the drawn lines and the point are saved
        Assert.Same(pts["P02"], sl.currentPoint);
        Assert.True(lines[0].Activated && lines[1].Activated && !lines[2].Activated);
        // 06, 07, 02 draw the triangle's three lines, 02-06, 06-07 and 07-02, leaving only 02-03
        // and 03-04.
        foreach (string id in new[] { "06", "07", "02" }) Game.Click("P" + id);
        Assert.False(sl.Finished);
        Game.Click("P04"); // the last two lines in one straight run
        Assert.True(sl.Finished);
        Assert.False(sl.Failed);
        // OnFail stays at one: the failure before the reset is not repeated.
        Assert.Equal(1, Count("TMP:Slider.OnFail"));
        Assert.Equal(1, Count("TMP:Slider.OnWin"));
    }

    /// <summary>
    /// The piece is two tiles wide with a 200 by 100 collider at its start spot, which matches two
    /// 100-unit tiles side by side.
    /// </summary>
    static PuzzleTetrisoidPiece Bag(Transform parent, string name, float x, float y)
    {
        PuzzleTetrisoidPiece p = AddObject<PuzzleTetrisoidPiece>(name, parent, x, y, 10);
        p.PieceWidth = 2;
        AddSprite("Collider", p.transform, x, y, 200, 100, true, 10);
        return p;
    }

    [Fact]
    public void TetrisoidPlacesWholeFootprintsOnFreeTilesKeepsBlockedPiecesReturnsOthersAndSavesPlacedOnes()
    {
        Game.Reset();
        SoundManager.ReportPlayedSounds = true;
        PuzzleTetrisoid t = null;
        PuzzleTetrisoidPiece a = null, b = null;
        Game.Location("Trunk", Logs("Baggage", "OnWin"), s =>
        {
            t = AddSpriteObject<PuzzleTetrisoid>("Baggage", s.transform, 0, 960, 1706, 830, true, 80);
            // The grid is 3 by 2 tiles of 100 units whose top left corner is at (200, 700); as the
            // clicks show, column i starts at x 200 + 100i and row j runs downward from y 700 -
            // 100j.
            t.AreaWidth = 3;
            t.AreaHeight = 2;
            t.PieceWidth = t.PieceHeight = 100;
            t.AreaStart = Node("AreaStart", t.transform, 200, 700, 70).transform;
            t.PiecePrototype = AddSprite("Tile", s.transform, 0, 960, 100, 100, false, 70);
            t.BaggageDroppedSound = new[] { Clip("Dropped") };
            t.BaggageBlockedSound = Clip("Blocked");
            t.BaggageReturnedSound = Clip("Returned");
            a = Bag(t.transform, "A", 1000, 800);
            b = Bag(t.transform, "B", 1000, 600);
        });
        Wait();
        Game.Click("A");
        Assert.True(a.IsPicked);
        At(210, 690); // tiles (0,0) and (1,0)
        Assert.True(a.IsPlaced && !a.IsPicked);
        // Placing snaps the piece to the corner of its first tile at z 55.
        Assert.Equal(new Vector3(200, 700, 55), a.transform.position);
        Assert.Equal(1, Count("Playing sound Dropped"));

        Game.Click("B");
        At(310, 690); // on A: blocked, still held
        Assert.True(b.IsPicked && !b.IsPlaced);
        Assert.Equal(1, Count("Playing sound Blocked"));
        // A footprint that is partly outside the grid sends the piece back to its start position
        // at z 10.
        At(410, 690); // (2,0) and (3,0): out of the grid, back to its start
        Assert.False(b.IsPicked);
        Assert.Equal(new Vector3(1000, 600, 10), b.transform.position);
        At(800, 300); // nothing is held now
        // The one Returned sound comes from the drop outside the grid; the empty click after it
        // adds none.
        Assert.Equal(1, Count("Playing sound Returned"));

        // the placed piece is saved and placed again on load
        Reload("Trunk");
        Assert.True(a.IsPlaced && !b.IsPlaced && t.Running);
        Assert.Equal(new Vector3(200, 700, 55), a.transform.position);

        Game.Click("B");
        At(510, 690, 1); // the right button turns it upright, its top left corner 100 left of the mouse
        // The right button steps the rotation down by one modulo 4, so 0 becomes 3, the upright
        // pose that spans one column and two rows.
        Assert.Equal(3, b.CurrentRotation);
        At(510, 690); // (2,0) and (2,1)
        // The puzzle finishes with two of the six tiles still empty, so winning depends on every
        // piece being placed, not on a full grid.
        Assert.True(b.IsPlaced && t.Finished);
        Assert.Equal(new Vector3(500, 700, 55), b.transform.position);
        Assert.Equal(1, Count("TMP:Baggage.OnWin"));
    }

    /// <summary>
    /// The piece starts at (x, 300) turned startRotation degrees; its target is (endX, 700), with
    /// EndRotation counted in quarter turns. The collider list starts empty.
    /// </summary>
    static PuzzleAssemblerPiece Shard(Transform parent, string name, float x, float startRotation, float endX, int endRotation)
    {
        PuzzleAssemblerPiece p = AddObject<PuzzleAssemblerPiece>(name, parent, x, 300, 10);
        AddSprite("Collider", p.transform, x, 300, 100, 100, true, 10);
        p.StartPosition = new Vector3(x, 300, 10);
        p.StartRotation = startRotation;
        p.EndPosition = new Vector3(endX, 700, 0);
        p.EndRotation = endRotation;
        p.Colliders = new List<Sprite>();
        return p;
    }

    [Fact]
    public void AssemblerPlacesPiecesAtTheirEndPositionAndRotationOnly()
    {
        Game.Reset();
        PuzzleAssembler asm = null;
        PuzzleAssemblerPiece plate = null, gear = null;
        Game.Location("Clockwork", Logs("Assembler", "OnWin"), s =>
        {
            asm = AddObject<PuzzleAssembler>("Assembler", s.transform);
            asm.Collider = AddSprite("Board", asm.transform, 0, 960, 1706, 830, true, 80);
            plate = Shard(asm.transform, "Plate", 1000, 0, 300, 0);
            gear = Shard(asm.transform, "Gear", 1300, 180, 500, 1);
        });
        Wait();
        Game.Click("Plate");
        Assert.True(plate.IsPicked);
        // A drop a few units from EndPosition at the right rotation snaps the piece onto
        // EndPosition at z 50.
        At(305, 695);
        Assert.True(plate.IsPlaced);
        Assert.Equal(new Vector3(300, 700, 50), plate.transform.position);
        Reload("Clockwork"); // placed pieces are saved
        Assert.True(plate.IsPlaced && !gear.IsPlaced);
        Assert.Equal(1, asm.PlacedCount);

        Game.Click("Gear");
        At(505, 695); // right place, wrong rotation: it lies where dropped
        Assert.False(gear.IsPlaced || gear.IsPicked);
        // An unplaced piece keeps its own z of 10 rather than taking the placed z.
        Assert.Equal(new Vector3(505, 695, 10), gear.transform.position);
        Assert.Equal(1, asm.PlacedCount);
        Game.Seconds(0.3f);
        Game.Click("Gear");
        // CurrentRotation counts quarter turns, so a StartRotation of 180 degrees reads as 2.
        Assert.Equal(2, gear.CurrentRotation);
        At(505, 695, 1); // the right button turns it
        Assert.Equal(1, gear.CurrentRotation);
        At(505, 695);
        Assert.True(gear.IsPlaced && asm.Finished);
        // EndRotation 1 is one quarter turn, 90 degrees.
        Assert.Equal(90f, gear.transform.eulerAngles.z, 2);
        // Once the puzzle is finished the board no longer takes clicks.
        Assert.False(asm.Collider.IsClickable);
        Assert.Equal(1, Count("TMP:Assembler.OnWin"));
    }

    /// <summary>
    /// Cables give a cable type for each side of the wheel. The facts use six sides, and one click
    /// turns a wheel 120 degrees, two sides.
    /// </summary>
    static PuzzleGateLockPart Wheel(Transform parent, string name, float x, params PuzzleGateLockPart.CableType[] cables)
    {
        PuzzleGateLockPart p = AddSpriteObject<PuzzleGateLockPart>(name, parent, x, 600, 200, 200, true, 10);
        p.Cables = cables;
        return p;
    }

    /// <summary>
    /// The lamp compares what both wheels show at the given connection index; here both ends use
    /// the same index.
    /// </summary>
    static PuzzleGateLockLight Lamp(Transform parent, string name, float x, PuzzleGateLockPart p1, PuzzleGateLockPart p2, int connection)
    {
        PuzzleGateLockLight l = AddObject<PuzzleGateLockLight>(name, parent, x, 800, 10);
        AddSprite("Light", l.transform, x, 800, 50, 50, false, 10);
        l.Part1 = p1;
        l.Part2 = p2;
        l.Connection1 = l.Connection2 = connection;
        return l;
    }

    [Fact]
    public void GateLockOpensWhenEveryLightConnectsTheSameCable()
    {
        Game.Reset();
        SoundManager.ReportPlayedSounds = true;
        PuzzleGateLock g = null;
        PuzzleGateLockLight red = null, blue = null;
        PuzzleGateLockPart left = null;
        var N = PuzzleGateLockPart.CableType.None;
        var R = PuzzleGateLockPart.CableType.Red;
        var B = PuzzleGateLockPart.CableType.Blue;
        Game.Location("Gate", Logs("Gate", "OnPuzzleReset", "OnWin"), s =>
        {
            g = AddObject<PuzzleGateLock>("Gate", s.transform);
            g.LockedSprite = AddSprite("Locked", g.transform, 800, 900, 100, 100, false, 10);
            g.UnlockedSprite = AddSprite("Unlocked", g.transform, 800, 900, 100, 100, false, 10);
            g.PieceConnectedSound = Clip("Connected");
            left = Wheel(g.transform, "Left", 200, R, N, N, B, N, N);
            PuzzleGateLockPart right = Wheel(g.transform, "Right", 1200, N, B, R, N, N, B); // not under the tutorial window
            red = Lamp(g.transform, "RedLamp", 500, left, right, 0);
            blue = Lamp(g.transform, "BlueLamp", 600, left, right, 3);
        });
        Wait();
        Assert.False(red.Activated || blue.Activated);
        Game.Click("Left");
        Wait();
        // One click turns Left by -120 degrees, which reads back as 240.
        Assert.Equal(-120f + 360f, left.transform.localEulerAngles.z, 1);
        Game.Click("PuzzleReset");
        Assert.True(Game.Logged("TMP:Gate.OnPuzzleReset"));
        Assert.Equal(0f, left.transform.localEulerAngles.z, 1);

        // After one turn of Right, its Blue from side 1 is at slot 3 across from Left's Blue,
        // while slot 0 holds None; a second turn brings Right's Red from side 2 to slot 0 across
        // from Left's Red.
        Game.Click("Right");
        Wait();
        Assert.True(blue.Activated && !red.Activated);
        // The connected sound plays once, for the one new connection.
        Assert.Equal(1, Count("Playing sound Connected"));
        Assert.False(g.Finished || g.LockedSprite.Hidden);
        Reload("Gate"); // the turns are saved
        Assert.True(blue.Activated && !red.Activated);
        Game.Click("Right");
        Wait();
        // With both lamps lit the lock finishes and swaps the locked sprite for the unlocked one.
        Assert.True(red.Activated && blue.Activated && g.Finished);
        Assert.True(g.LockedSprite.Hidden && !g.UnlockedSprite.Hidden);
        Game.Click("Left"); // a solved lock turns no more
        Wait();
        Assert.True(red.Activated && blue.Activated && g.LockedSprite.Hidden);
        Assert.Equal(1, Count("TMP:Gate.OnWin"));
    }

    [Fact]
    public void SliderFreeStartFollowsTheMouseUntilAPointAndAWinStartsTheNextLevel()
    {
        Game.Reset();
        PuzzleSlider one = null, two = null;
        var pts = new Dictionary<string, PuzzleSliderPoint>();
        var lines = new List<PuzzleSliderLine>();
        Game.Location("Stars", Logs("One", "OnPuzzleStart", "OnWin") + Logs("Two", "OnPuzzleStart", "OnWin"), s =>
        {
            one = Slider(s.transform, "One", "A", pts, lines, new[] { "0102" }, ("01", 100, 500), ("02", 300, 500));
            // With a free start the handle has no point at first and sits at FreeStart.
            one.UseFreeStartPosition = true;
            one.FreeStartPosition = Node("FreeStart", one.transform, 900, 200).transform;
            two = Slider(s.transform, "Two", "B", pts, lines, new[] { "0102" }, ("01", 100, 800), ("02", 300, 800));
            // Two begins disabled and not started; One's NextLevel makes One's win hand the play
            // over to Two.
            two.AutoStart = false;
            two.IsEnabled = false;
            one.NextLevel = two;
        });
        Wait();
        Game.ClickAt(new Vector3(600, 300, 0)); // nothing there: the handle follows the mouse
        Assert.Equal(new Vector2(600, 300), one.Handle.Position);
        Assert.Null(one.currentPoint);
        Game.Click("A02"); // the first point is where the stroke starts
        Assert.Same(pts["A02"], one.currentPoint);
        // Choosing the first point draws no line.
        Assert.False(lines[0].Activated);
        // Time passes here so that the skip timer check after the level change has a value to
        // keep.
        Game.Seconds(3);
        Game.Click("A01");
        Assert.True(one.Finished);
        Assert.True(two.IsEnabled && two.Running && !one.IsEnabled);
        Assert.InRange(GameMaster.Instance.SkipTimer, 3, 5); // the skip timer goes on
        // The next level's handle begins on B01.
        Assert.Equal(pts["B01"].Position, two.Handle.Position);
        Game.Click("B02");
        // Two has a single line, so one move from B01 to B02 finishes it.
        Assert.True(two.Finished);
        Assert.Equal(1, Count("TMP:Two.OnWin"));
    }
}
