/*
 * A line-tracing puzzle in which a handle moves between points along lines, and each line can be
 * activated only once. Initialize collects the points and lines into dictionaries keyed by ID.
 * Clicks go through PointClicked and drags through Drag; both move the handle and activate lines,
 * and each activation ends in AddLine, which counts it and decides between Win and Fail. Saving
 * stores the current point ID and the activated line IDs, and loading restores them. With
 * UseFreeStartPosition, currentPoint stays null and Update makes the handle follow the mouse until
 * the first clicked point becomes the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PuzzleSlider : PuzzleBase
{
    public bool UseFreeStartPosition;
    public Transform FreeStartPosition;

    public AudioClip[] LineActivatedSound;
    public AudioClip[] InvalidMoveSound;
    /// <summary>
    /// Filled in Initialize; when two points share an ID, an error is logged and the later point
    /// replaces the earlier one.
    /// </summary>
    protected Dictionary<string, PuzzleSliderPoint> Points;
    /// <summary>
    /// Lines.Count is the win target in AddLine; Initialize uses Lines.Add, which throws on a
    /// duplicate line ID.
    /// </summary>
    protected Dictionary<string, PuzzleSliderLine> Lines;

    public PuzzleSliderHandle Handle;

    public PuzzleSliderLine currentLine;
    public PuzzleSliderPoint currentPoint;

    public PuzzleSliderPoint StartingPoint;

    public PuzzleSlider NextLevel;

    /// <summary>
    /// Compared against Lines.Count in AddLine, so every path that activates lines must keep it in
    /// step with the Activated flags.
    /// </summary>
    public int activatedLines;

    /// <summary>
    /// activeSound and invalidSound keep the last clip played of each kind, so a new clip of that
    /// kind is not started while it is still playing.
    /// </summary>
    AudioSource activeSound;
    AudioSource invalidSound;

    protected override void OnSavePuzzle(XMLNode node)
    {
        // The old Slider node is removed first so repeated saves don't stack several Slider
        // children.
        node.DeleteNode("Slider");
        node = node.AddNode("Slider");
        if (currentPoint != null)
        {
            node.AddString("CurrentPoint", currentPoint.ID);
        }

        string lines = string.Empty;
        foreach (var kvp in Lines)
        {
            if (kvp.Value.Activated)
            {
                lines += kvp.Value.ID + ";";
            }
        }
        if (!string.IsNullOrEmpty(lines))
        {
            node.AddString("Lines", lines);
        }
    }

    protected override void OnLoadPuzzle(XMLNode node)
    {
        ResetState(false);

        node = node.FindNode("Slider");
        if (node == null)
        {
            StartPuzzle();
            return;
        }

        PuzzleSliderPoint point;
        string pointname = node.FindValue("CurrentPoint");
        // With a free start the point can be missing legitimately, since currentPoint stays null
        // until the first click, so the error is logged only for a fixed start.
        if (!string.IsNullOrEmpty(pointname) && Points.TryGetValue(pointname, out point))
        {
            currentPoint = point;
            // Only x and y come from the point; the handle keeps its own z.
            Handle.myTrans.position = new Vector3(point.Position.x, point.Position.y, Handle.myTrans.position.z);
        }
        else
        {
            if (!UseFreeStartPosition)
            {
                Debug.LogError("Can't find current point " + pointname);
            }
            StartPuzzle();
            return;
        }

        foreach (var kvp in Lines)
        {
            kvp.Value.Activated = false;
        }

        string lines = node.FindValue("Lines");
        if (!string.IsNullOrEmpty(lines))
        {
            string[] split = lines.Split(';');
            foreach (var s in split)
            {
                if (string.IsNullOrEmpty(s))
                {
                    continue;
                }
                PuzzleSliderLine line;
                if (Lines.TryGetValue(s, out line))
                {
                    line.Activated = true;
                    // The counter is rebuilt only from lines that are found, so unknown saved IDs
                    // don't inflate it.
                    activatedLines++;
                }
                else
                {
                    Debug.LogError("Can't find saved line " + s);
                }
            }
        }
        // This calls the base StartPuzzle rather than the override, because the override would
        // clear the restored lines and move the handle back to the start.
        base.StartPuzzle();
    }

    public override void StartPuzzle()
    {
        base.StartPuzzle();

        foreach (var kvp in Lines)
        {
            kvp.Value.Activated = false;
        }

        if (UseFreeStartPosition)
        {
            currentPoint = null;

            if (FreeStartPosition != null)
            {
                Handle.Position = FreeStartPosition.position;
                Debug.Log("setting start!");
            }
            else
            {
                Debug.LogError("Free start set without prepared position!");
            }
        }
        else
        {
            if (StartingPoint != null)
            {
                currentPoint = StartingPoint;
            }
            else
            {
                // Without a StartingPoint, a point with ID "01" must exist, or the dictionary
                // lookup throws.
                currentPoint = Points["01"];
            }
            Handle.Position = currentPoint.Position;
        }
        currentLine = null;
        activatedLines = 0;
    }

    /// <summary>
    /// Puts the same state in place as StartPuzzle, but here the base reset runs last.
    /// </summary>
    public override void ResetPuzzle()
    {
        foreach (var kvp in Lines)
        {
            kvp.Value.Activated = false;
        }

        if (UseFreeStartPosition)
        {
            currentPoint = null;

            if (FreeStartPosition != null)
            {
                Handle.Position = FreeStartPosition.position;
            }
            else
            {
                Debug.LogError("Free start set without prepared position!");
            }
        }
        else
        {
            if (StartingPoint != null)
            {
                currentPoint = StartingPoint;
            }
            else
            {
                currentPoint = Points["01"];
            }
            Handle.Position = currentPoint.Position;
        }

        currentLine = null;
        activatedLines = 0;

        base.ResetPuzzle();
    }

    /// <summary>
    /// Only the Activated flags are set; activatedLines is left unchanged and Win is not called.
    /// </summary>
    public override void SetWinState()
    {
        foreach (var kvp in Lines)
        {
            kvp.Value.Activated = true;
        }
    }

    protected override void Initialize()
    {
        PuzzleSliderPoint[] allPoints = Utils.SearchAllObjects<PuzzleSliderPoint>(transform).ToArray();
        Points = new Dictionary<string, PuzzleSliderPoint>();
        foreach (PuzzleSliderPoint p in allPoints)
        {
            if (Points.ContainsKey(p.ID))
            {
                Debug.LogError("duplicate id for point " + p.ID, p);
            }
            Points[p.ID] = p;
            p.PuzzleMaster = this;
        }

        PuzzleSliderLine[] allLines = Utils.SearchAllObjects<PuzzleSliderLine>(transform).ToArray();
        Lines = new Dictionary<string, PuzzleSliderLine>();
        foreach (PuzzleSliderLine l in allLines)
        {
            Lines.Add(l.ID, l);
        }
        // The handle must have a PuzzleMaster before it is positioned here or moved by the puzzle.
        Handle.PuzzleMaster = this;

        if (UseFreeStartPosition)
        {
            if (FreeStartPosition != null)
            {
                Handle.Position = FreeStartPosition.position;
            }
            else
            {
                Debug.LogError("Free start set without prepared position!");
            }
        }
    }

    /// <summary>
    /// Tries, in order: take the point as the start, follow one unactivated line straight to it,
    /// follow a longer path, or play the invalid-move sound.
    /// </summary>
    public void PointClicked(PuzzleSliderPoint point)
    {
        //check for starting point
        if (currentPoint == null)
        {
            currentPoint = point;
            Handle.myTrans.position = new Vector3(point.Position.x, point.Position.y, Handle.myTrans.position.z);
            return;
        }

        //same point?
        if (point == currentPoint)
        {
            return;
        }

        //check neighbours
        foreach (var kvp in Lines)
        {
            PuzzleSliderLine l = kvp.Value;
            if (l.Activated)
            {
                continue;
            }
            // Only a line that touches the current point and ends at the clicked point counts as a
            // direct move.
            if (l.Point1 == currentPoint || l.Point2 == currentPoint)
            {
                if (l.OtherPoint(currentPoint) == point)
                {
                    Handle.myTrans.position = new Vector3(point.Position.x, point.Position.y, Handle.myTrans.position.z);
                    l.Activated = true;
                    currentPoint = point;
                    AddLine();
                    return;
                }
            }
        }

        List<PuzzleSliderLine> path = GetPath(currentPoint, point);
        if (path.Count > 0)
        {
            currentPoint = point;
            Handle.myTrans.position = new Vector3(point.Position.x, point.Position.y, Handle.myTrans.position.z);

            foreach (PuzzleSliderLine l in path)
            {
                l.Activated = true;
            }
            // AddLine adds one more, so a path of 3 lines adds 2 here and 1 there, giving 3 in
            // total.
            activatedLines += path.Count - 1;
            AddLine();
            return;
        }

        if (invalidSound == null || !invalidSound.isPlaying)
        {
            // Random.Range with ints excludes the upper bound, so any clip can be picked; the
            // array needs at least one clip.
            invalidSound = SoundManager.PlaySound(InvalidMoveSound[UnityEngine.Random.Range(0, InvalidMoveSound.Length)]);
        }
    }

    /// <summary>
    /// Returns list of buildable lines from current point to target point
    /// </summary>
    protected List<PuzzleSliderLine> GetPath(PuzzleSliderPoint source, PuzzleSliderPoint target)
    {
        // The first path found wins, not necessarily the shortest. Lines are appended from the
        // target back toward the source, and an empty list means there is no path.
        List<PuzzleSliderLine> lines = new List<PuzzleSliderLine>();

        // Each connection pairs two lines at the source point, and both are tried as the first
        // step.
        foreach (PuzzleSliderPoint.PuzzleSliderLineConnection c in source.Connections)
        {
            if (CheckConnections(c.Line1, source, target, lines))
            {
                return lines;
            }
            if (CheckConnections(c.Line2, source, target, lines))
            {
                return lines;
            }
        }

        return lines;
    }

    /// <summary>
    /// Searches depth first. From the far end of sourceLine, it moves only into the line paired
    /// with sourceLine in one of that point's connections, so a path can change direction only
    /// where a connection allows. Lines are added only while a successful search unwinds, so a
    /// failed branch leaves the list unchanged.
    /// </summary>
    protected bool CheckConnections(PuzzleSliderLine sourceLine, PuzzleSliderPoint linesource, PuzzleSliderPoint target, List<PuzzleSliderLine> lines)
    {
        if (sourceLine == null)
        {
            return false;
        }
        if (sourceLine.Activated)
        {
            return false;
        }

        // Reaching the target at either end of the line ends the search.
        if (sourceLine.Point1 == target || sourceLine.Point2 == target)
        {
            lines.Add(sourceLine);
            return true;
        }

        //look for further connections
        PuzzleSliderPoint p = sourceLine.OtherPoint(linesource);

        foreach (PuzzleSliderPoint.PuzzleSliderLineConnection c in p.Connections)
        {
            PuzzleSliderLine nextLine = null;
            if (c.Line1 == sourceLine)
            {
                nextLine = c.Line2;
            }
            if (c.Line2 == sourceLine)
            {
                nextLine = c.Line1;
            }

            if (nextLine == null)
            {
                continue;
            }
            if (nextLine.Activated)
            {
                continue;
            }

            if (CheckConnections(nextLine, p, target, lines))
            {
                lines.Add(sourceLine);
                return true;
            }
        }

        return false;
    }

    protected void ClampToLine(ref float x, ref float y, PuzzleSliderLine line)
    {
        line.ClampToLine(ref x, ref y);
    }

    /// <summary>
    /// Every activation passes through here, so the win and fail checks run after each new line.
    /// </summary>
    protected void AddLine()
    {
        if (activeSound == null || !activeSound.isPlaying)
        {
            activeSound = SoundManager.PlaySound(LineActivatedSound[UnityEngine.Random.Range(0, LineActivatedSound.Length)]);
        }

        currentLine = null;
        activatedLines++;
        // All lines activated means a win. Otherwise, if the point just reached has
        // UnfinishedCount zero, the puzzle fails.
        if (activatedLines == Lines.Count)
        {
            Win();
        }
        else if (currentPoint.UnfinishedCount == 0)
        {
            Fail();
        }
    }

    public override void Win()
    {
        base.Win();

        if (NextLevel != null)
        {
            // SkipTimer is read before NextLevel.StartPuzzle and written back afterwards, so
            // whatever the start does to it doesn't last.
            float time = GameMaster.Instance.SkipTimer;
            NextLevel.IsEnabled = true;
            NextLevel.StartPuzzle();
            GameMaster.Instance.SkipTimer = time;
            IsEnabled = false;
        }
    }

    public void Drag(float x, float y)
    {
        if (Finished || Failed)
        {
            return;
        }

        //we are already dragging
        if (currentLine != null && currentPoint.Distance(x, y) > 20)
        {
            currentLine.ClampToLine(ref x, ref y);

            float dist = currentLine.DistanceToOtherEnd(x, y, currentPoint);
            // Coming within 20 units of the far end completes the line, and the handle continues
            // from that point.
            if (dist < 20)
            {
                currentLine.Activated = true;
                currentPoint = currentLine.OtherPoint(currentPoint);
                AddLine();
            }
        }
        else
        {
            PuzzleSliderLine line = currentPoint.ClosestLine(x, y);
            if (line == null)
            {
                Debug.LogError("No best line!");
                // With no usable line, the handle is snapped back to the current point.
                x = currentPoint.Position.x;
                y = currentPoint.Position.y;
            }
            else
            {
                currentLine = line;
                currentLine.ClampToLine(ref x, ref y);
            }
        }

        Handle.myTrans.position = new Vector3(x, y, Handle.myTrans.position.z);
    }

    protected override void Update()
    {
        base.Update();

        if (!Finished)
        {
            // A null current point only happens before the first click of a free start; the mouse
            // is converted from screen space to scene coordinates.
            if (currentPoint == null)
            {
                float x = InputManager.Instance.MouseX;
                float y = InputManager.Instance.MouseY;
                SceneCamera.Instance.FromScreenSpace(ref x, ref y);
                Handle.myTrans.position = new Vector3(x, y, Handle.myTrans.position.z);
            }
        }
    }
}
