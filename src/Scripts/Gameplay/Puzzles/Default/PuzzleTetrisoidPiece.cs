using UnityEngine;

/// <summary>
/// A piece (baggage) of the tetrisoid puzzle. A click picks it up, then it follows the mouse and
/// turns by 90 degrees with the right button or a double click, until the puzzle places it on the
/// grid or returns it to its start.
/// </summary>
public class PuzzleTetrisoidPiece : ScreenObject
{
    /// <summary>
    /// Size of the piece in tiles, unrotated
    /// </summary>
    public int PieceWidth = 1;
    public int PieceHeight = 1;

    /// <summary>
    /// Tiles the unrotated piece covers, row by row from the top left (PieceWidth * PieceHeight values).
    /// Empty: the piece covers its whole rectangle.
    /// </summary>
    public bool[] Shape;

    /// <summary>
    /// Clickable sprite of the piece. Its rectangle is the footprint of the piece on the grid
    /// (PieceWidth x PieceHeight tiles). Found by the name "Collider" when not set.
    /// </summary>
    public Sprite Collider;

    /// <summary>
    /// Position and rotation (in 90 degree steps) of the piece in the solved puzzle
    /// </summary>
    public Vector3 EndPosition;
    public int EndRotation = 0;

    /// <summary>
    /// How many 90 degree steps the piece is rotated (0..3)
    /// </summary>
    public int CurrentRotation = 0;

    /// <summary>
    /// The piece is held by the player and follows the mouse
    /// </summary>
    public bool IsPicked = false;

    /// <summary>
    /// The piece lies on the grid
    /// </summary>
    public bool IsPlaced = false;

    /// <summary>
    /// Position of the piece when it was placed, before it snapped to the grid. Saved to place it again on load.
    /// </summary>
    [HideInInspector]
    public Vector3 SavedPosition;

    //The position and rotation of the piece in the scene
    protected Vector3 StartPosition;
    protected int StartRotation;

    protected PuzzleTetrisoid _puzzleMaster;

    /// <summary>
    /// The puzzle the piece belongs to: the first PuzzleTetrisoid above it.
    /// </summary>
    protected PuzzleTetrisoid PuzzleMaster
    {
        get
        {
            if (_puzzleMaster == null)
            {
                Transform t = transform.parent;
                while (t != null && _puzzleMaster == null)
                {
                    _puzzleMaster = t.GetComponent<PuzzleTetrisoid>();
                    t = t.parent;
                }
                if (_puzzleMaster == null)
                {
                    Debug.LogError("No tetrisoid puzzle above the piece " + name, this);
                }
            }
            return _puzzleMaster;
        }
    }

    /// <summary>
    /// World position of the top left corner of the rotated footprint
    /// </summary>
    public Vector2 AnchorPos
    {
        get
        {
            Rect r = Collider.ScreenRectangle;
            return new Vector2(r.xMin, r.yMax);
        }
    }

    /// <summary>
    /// Whether the grid tile (x, y) is covered by the piece in its current rotation, with the
    /// top left corner of the footprint on the tile (anchorX, anchorY).
    /// </summary>
    public bool IsColliding(int x, int y, int anchorX, int anchorY)
    {
        int rx = x - anchorX;
        int ry = y - anchorY;
        bool swapped = CurrentRotation == 1 || CurrentRotation == 3;
        int width = swapped ? PieceHeight : PieceWidth;
        int height = swapped ? PieceWidth : PieceHeight;
        if (rx < 0 || ry < 0 || rx >= width || ry >= height)
        {
            return false;
        }
        if (Shape == null || Shape.Length == 0)
        {
            return true;
        }

        //tile of the unrotated piece (rotation is counterclockwise, y of the grid goes down)
        int cx, cy;
        switch (CurrentRotation)
        {
            case 1:
                cx = PieceWidth - 1 - ry;
                cy = rx;
                break;
            case 2:
                cx = PieceWidth - 1 - rx;
                cy = PieceHeight - 1 - ry;
                break;
            case 3:
                cx = ry;
                cy = PieceHeight - 1 - rx;
                break;
            default:
                cx = rx;
                cy = ry;
                break;
        }
        int i = cy * PieceWidth + cx;
        return i < Shape.Length && Shape[i];
    }

    /// <summary>
    /// Puts the piece back to its position and rotation in the scene.
    /// </summary>
    public void MoveToStart()
    {
        myTrans.position = StartPosition;
        SetRotation(StartRotation);
        IsPicked = false;
        IsPlaced = false;
    }

    /// <summary>
    /// Start of the puzzle: the piece lies at its start and can be picked.
    /// </summary>
    public void SetStartState()
    {
        MoveToStart();
        Collider.IsClickable = true;
    }

    /// <summary>
    /// Solved puzzle: the piece lies at its end position and can't be picked.
    /// </summary>
    public void SetEndState()
    {
        Vector3 pos = EndPosition;
        pos.z = 55;//as the pieces the puzzle places

        myTrans.position = pos;
        SetRotation(EndRotation);
        IsPicked = false;
        IsPlaced = true;
        Collider.IsClickable = false;
    }

    /// <summary>
    /// Saves the state.
    /// </summary>
    /// <param name="holder">Holder.</param>
    public void SaveState(XMLNode holder)
    {
        XMLNode n = holder.AddNode(name);

        n.AddInt("Placed", IsPlaced ? 1 : 0);
        if (IsPlaced)
        {
            n.AddInt("Rotation", CurrentRotation);
            n.AddFloat("X", SavedPosition.x);
            n.AddFloat("Y", SavedPosition.y);
        }
    }

    /// <summary>
    /// Load from the given xmlnode. A placed piece is placed again by the puzzle.
    /// </summary>
    /// <param name="holder">Holder.</param>
    public void LoadState(XMLNode holder)
    {
        XMLNode n = holder.FindNode(name);
        if (n == null)
        {
            Debug.LogError("can't find save data for piece " + name);
            return;
        }

        if (n.FindIntValue("Placed", 0) == 0)
        {
            return;
        }
        SetRotation(n.FindIntValue("Rotation", 0));
        myTrans.position = new Vector3(n.FindFloatValue("X", 0), n.FindFloatValue("Y", 0), StartPosition.z);
        PuzzleMaster.ForcePlace(this);
    }

    /// <summary>
    /// Rotates the piece by 90 degrees clockwise
    /// </summary>
    public void Rotate()
    {
        SetRotation(CurrentRotation - 1);
    }

    protected void SetRotation(int rotation)
    {
        CurrentRotation = ((rotation % 4) + 4) % 4;
        myTrans.eulerAngles = new Vector3(0, 0, CurrentRotation * 90);
    }

    protected override void Awake()
    {
        base.Awake();

        StartPosition = myTrans.position;
        StartRotation = Utils.ConvertQuadrantRotation(myTrans.eulerAngles.z);
        CurrentRotation = StartRotation;

        if (Collider == null)
        {
            Collider = GetSprite("Collider");
        }
        if (Collider == null)
        {
            Collider = GetClickable;
        }
        if (Collider == null)
        {
            Debug.LogError("Tetrisoid piece " + name + " has no collider!", this);
        }
    }

    /// <summary>
    /// The held piece follows the mouse and rotates with right button or double click
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (IsPicked)
        {
            if (InputManager.Instance.RightButtonPressed || InputManager.Instance.DoubleClick)
            {
                Rotate();
                if (PuzzleMaster.BaggageRotatedSound != null && PuzzleMaster.BaggageRotatedSound.Length > 0)
                {
                    SoundManager.PlayRandomSound(PuzzleMaster.BaggageRotatedSound);
                }
            }

            myTrans.position = new Vector3(GameMaster.Instance.ScreenMouseX, GameMaster.Instance.ScreenMouseY, StartPosition.z);
        }
    }

    /// <summary>
    /// Picks the piece up, unless the puzzle is solved
    /// </summary>
    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        if (IsPicked || PuzzleMaster == null || PuzzleMaster.Finished)
        {
            return;
        }

        PuzzleMaster.PickPiece(this);
        IsPicked = true;
    }
}
