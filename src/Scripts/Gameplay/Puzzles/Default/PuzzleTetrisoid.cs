/*
 * A packing puzzle where pieces are picked up, moved and dropped onto a rectangular grid of tiles.
 * Initialize builds one tile object per cell under AreaStart and collects every
 * PuzzleTetrisoidPiece under this object. Taken records which piece occupies each cell, and
 * GridPieces shows those cells. PickPiece frees the piece's cells and stops all pieces from being
 * clicked until a click on the puzzle places it or it is sent back to its start. While a piece is
 * held, Update previews the cells it would cover. Placing the last piece calls Win, and saving
 * writes each piece's state under a "Tetrisoid" node.
 */
using System.Linq;
using UnityEngine;

public class PuzzleTetrisoid : PuzzleBase
{
    public AudioClip[] BaggageDroppedSound;
    public AudioClip[] BaggageRotatedSound;
    public AudioClip BaggageReturnedSound;
    public AudioClip BaggagePickedSound;
    public AudioClip BaggageBlockedSound;

    /// <summary>
    /// number of tiles in each direction
    /// </summary>
    public int AreaWidth;
    public int AreaHeight;

    /// <summary>
    /// width of an individual tile
    /// </summary>
    public float PieceWidth;
    public float PieceHeight;

    public Transform AreaStart;

    public Sprite PiecePrototype;
    /// <summary>
    /// One tile object per cell, active when the cell is occupied or covered by the held piece's
    /// preview.
    /// </summary>
    protected GameObject[,] GridPieces;
    /// <summary>
    /// The piece occupying each cell, or null when it is free; indexed [x, y], with y counting rows
    /// downward from AreaStart.
    /// </summary>
    protected PuzzleTetrisoidPiece[,] Taken;
    protected int PlacedCount;

    protected PuzzleTetrisoidPiece[] Pieces;
    protected PuzzleTetrisoidPiece ActivePiece;

    public bool Blocked;
    public int Xp;
    public int Yp;

    /// <summary>
    /// Cleared just before Win is called from a drop, so SetWinState leaves the pieces where they
    /// landed instead of calling SetEndState. It is then set back to true so any later win state
    /// does apply end positions.
    /// </summary>
    bool setEndPieces = true;

    void CreateGrid()
    {
        GridPieces = new GameObject[AreaWidth, AreaHeight];

        Taken = new PuzzleTetrisoidPiece[AreaWidth, AreaHeight];

        for (int x = 0; x < AreaWidth; x++)
        {
            for (int y = 0; y < AreaHeight; y++)
            {
                GameObject p = Instantiate(PiecePrototype.gameObject) as GameObject;
                Transform t = p.transform;
                t.parent = AreaStart;
                // Columns go right and rows go down: cell (2,1) sits at (2*PieceWidth,
                // -PieceHeight) from AreaStart.
                t.localPosition = new Vector3(x * PieceWidth, -y * PieceHeight, t.localPosition.z);
                GridPieces[x, y] = t.gameObject;
            }
        }
    }

    protected override void Initialize()
    {
        base.Initialize();

        CreateGrid();

        // Collected once, and every loop over pieces uses this array.
        Pieces = Utils.SearchAllObjects<PuzzleTetrisoidPiece>(transform).ToArray();
    }

    public override void StartPuzzle()
    {
        base.StartPuzzle();

        SetStartState();
    }

    public override void ResetPuzzle()
    {
        SetStartState();
        base.ResetPuzzle();
    }

    protected override void OnSavePuzzle(XMLNode node)
    {
        node.DeleteNode("Tetrisoid");
        node = node.AddNode("Tetrisoid");

        foreach (PuzzleTetrisoidPiece p in Pieces)
        {
            p.SaveState(node);
        }
    }

    protected override void OnLoadPuzzle(XMLNode node)
    {
        // Without saved data this becomes a fresh start. Otherwise the board is cleared, the
        // pieces restore themselves, and base.StartPuzzle is called directly so this class's
        // StartPuzzle does not run SetStartState again and wipe what was loaded.
        node = node.FindNode("Tetrisoid");
        if (node == null)
        {
            StartPuzzle();
            return;
        }

        SetStartState();
        foreach (PuzzleTetrisoidPiece p in Pieces)
        {
            p.LoadState(node);
        }
        base.StartPuzzle();
    }

    public override void SetWinState()
    {
        base.SetWinState();

        if (setEndPieces)
        {
            foreach (PuzzleTetrisoidPiece p in Pieces)
            {
                p.SetEndState();
            }
        }
        setEndPieces = true;
    }

    protected void SetStartState()
    {
        foreach (PuzzleTetrisoidPiece p in Pieces)
        {
            p.SetStartState();
        }

        for (int x = 0; x < AreaWidth; x++)
        {
            for (int y = 0; y < AreaHeight; y++)
            {
                GridPieces[x, y].SetActive(false);
                Taken[x, y] = null;
            }
        }

        PlacedCount = 0;
    }

    public void PickPiece(PuzzleTetrisoidPiece piece)
    {
        // Picking a new piece while another is held first sends the held one back to its start.
        if (ActivePiece != null)
        {
            ReturnActivePiece(ActivePiece);
        }
        ActivePiece = piece;
        RemovePiece(piece);

        piece.IsPlaced = false;
        //block other pieces from being picked up if one is already picked up
        foreach (PuzzleTetrisoidPiece p in Pieces)
        {
            p.Collider.IsClickable = false;
        }

        SoundManager.PlaySound(BaggagePickedSound);
    }

    protected void ReturnActivePiece(PuzzleTetrisoidPiece piece)
    {
        // Re-enables clicking on all pieces and redraws the grid from Taken alone, which drops any
        // preview tiles of the held piece.
        piece.MoveToStart();
        ActivePiece = null;

        foreach (PuzzleTetrisoidPiece p in Pieces)
        {
            p.Collider.IsClickable = true;
        }
        UpdateGrid();
    }

    protected void RemovePiece(PuzzleTetrisoidPiece piece)
    {
        for (int x = 0; x < AreaWidth; x++)
        {
            for (int y = 0; y < AreaHeight; y++)
            {
                if (Taken[x, y] == piece)
                {
                    Taken[x, y] = null;
                    GridPieces[x, y].SetActive(false);
                }
            }
        }
        UpdateGrid();
    }

    protected void UpdateGrid()
    {
        for (int x = 0; x < AreaWidth; x++)
        {
            for (int y = 0; y < AreaHeight; y++)
            {
                GridPieces[x, y].SetActive(Taken[x, y] != null);
            }
        }
    }

    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        if (ActivePiece != null)
        {
            PlaceActivePiece();
        }
    }

    protected void PlaceActivePiece(bool playSound = true)
    {
        if (ActivePiece != null)
        {
            // Anchors the held piece to a grid cell and checks every cell it would cover against
            // Taken.
            Vector2 pos = ActivePiece.AnchorPos;

            //get position in area plane
            pos = AreaStart.InverseTransformPoint(pos);

            int Xp;
            int Yp;
            bool status = false;
            status = TranslatePoint(pos.x, pos.y, out Xp, out Yp);

            // Rotations 1 and 3 swap the footprint: a 3-wide, 1-high piece at rotation 1 spans 1
            // column and 3 rows.
            int width = (ActivePiece.CurrentRotation == 0 || ActivePiece.CurrentRotation == 2) ? ActivePiece.PieceWidth : ActivePiece.PieceHeight;
            int height = (ActivePiece.CurrentRotation == 0 || ActivePiece.CurrentRotation == 2) ? ActivePiece.PieceHeight : ActivePiece.PieceWidth;

            bool abort = false;

            Blocked = false;
            // A footprint that starts outside the grid or runs past its right or bottom edge sends
            // the piece back to start. A footprint that fits but overlaps another piece is handled
            // as Blocked below.
            if (status && (Xp + width - 1 < AreaWidth) && ((Yp + height - 1) < AreaHeight))
            {
                for (int x = Xp; x < Xp + width; x++)
                {
                    for (int y = Yp; y < Yp + height; y++)
                    {
                        bool val = ActivePiece.IsColliding(x, y, Xp, Yp);
                        if (!val)
                        {
                            continue;
                        }
                        if (Taken[x, y] != null)
                        {
                            abort = true;
                            Blocked = true;
                            // The break leaves only the inner loop, but abort stays true, so the
                            // result is the same.
                            break;
                        }
                    }
                }
            }
            else
            {
                abort = true;
                if (playSound)
                {
                    SoundManager.PlaySound(BaggageReturnedSound);
                }
                ReturnActivePiece(ActivePiece);
                return;
            }

            // When blocked, the piece stays held and the other pieces stay unclickable, so the
            // player can move it and click again.
            if (abort)
            {
                if (Blocked)
                {
                    if (playSound)
                    {
                        SoundManager.PlaySound(BaggageBlockedSound);
                    }
                }
                return;
            }
            else
            {
                for (int x = Xp; x < Xp + width; x++)
                {
                    for (int y = Yp; y < Yp + height; y++)
                    {
                        bool val = ActivePiece.IsColliding(x, y, Xp, Yp);
                        if (!val)
                        {
                            continue;
                        }
                        if (Taken[x, y] != null)
                        {
                            Debug.LogError("ERROR!");
                        }
                        GridPieces[x, y].SetActive(true);
                        Taken[x, y] = ActivePiece;
                    }
                }

                //get piece position
                ActivePiece.SavedPosition = ActivePiece.transform.position;

                //correct position
                ActivePiece.transform.position = new Vector3(ActivePiece.transform.position.x - (pos.x - Xp * PieceWidth),
                                                                ActivePiece.transform.position.y - (pos.y + Yp * PieceHeight),
                                                                55);//To fit the background

                //activate other pieces
                foreach (PuzzleTetrisoidPiece p in Pieces)
                {
                    p.Collider.IsClickable = true;
                }

                ActivePiece.IsPicked = false;
                ActivePiece.IsPlaced = true;
                ActivePiece = null;

                if (AllPlaced)
                {
                    // The drop that completes the board skips the dropped sound and leaves the
                    // pieces where they landed.
                    setEndPieces = false;
                    Win();
                }
                else if (playSound)
                {
                    // The upper bound of Random.Range for ints is exclusive, so every clip in the
                    // array can be chosen.
                    SoundManager.PlaySound(BaggageDroppedSound[UnityEngine.Random.Range(0, BaggageDroppedSound.Length)]);
                }
            }
        }
    }

    /// <summary>
    /// Forces the place, without playing sounds
    /// </summary>
    /// <param name="piece"></param>
    public void ForcePlace(PuzzleTetrisoidPiece piece)
    {
        // Unlike PickPiece, this neither frees the piece's earlier cells nor disables clicking. A
        // blocked placement leaves the piece held as ActivePiece, and an out-of-range one sends it
        // back to start.
        ActivePiece = piece;
        PlaceActivePiece(false);
    }

    protected bool AllPlaced
    {
        get
        {
            // True when Pieces is empty.
            foreach (PuzzleTetrisoidPiece p in Pieces)
            {
                if (!p.IsPlaced)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Tranlates point in coordinate system of the area to coordinates in the tileset
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="Xpos"></param>
    /// <param name="Ypos"></param>
    /// <returns></returns>
    protected bool TranslatePoint(float x, float y, out int Xpos, out int Ypos)
    {
        // Example: with tiles of size 1, area point (2.7, -1.2) maps to cell (2,1). The x >= 0 and
        // y <= 0 checks are needed because the int cast truncates toward zero, so x = -0.5 would
        // otherwise map to column 0 and be accepted.
        float xPos = x / PieceWidth;
        float yPos = -(y / PieceHeight);

        Xpos = (int)xPos;
        Ypos = (int)yPos;

        bool status = Xpos >= 0 && Xpos < AreaWidth && Ypos >= 0 && Ypos < AreaHeight && x >= 0 && y <= 0;
        return status;
    }

    protected override void Update()
    {
        base.Update();

        // Redraws the preview every frame while a piece is held. When the anchor is off the grid,
        // only occupied cells are shown.
        if (!Finished)
        {
            if (ActivePiece != null)
            {
                Vector2 pos = ActivePiece.AnchorPos;

                //get position in area plane
                pos = AreaStart.InverseTransformPoint(pos);

                int Xp;
                int Yp;
                bool status = false;
                status = TranslatePoint(pos.x, pos.y, out Xp, out Yp);

                for (int x = 0; x < AreaWidth; x++)
                {
                    for (int y = 0; y < AreaHeight; y++)
                    {
                        bool val = false;
                        if (status)
                        {
                            // The same IsColliding test that decides which cells a drop marks in
                            // Taken.
                            val = ActivePiece.IsColliding(x, y, Xp, Yp);
                        }
                        GridPieces[x, y].SetActive(val || (Taken[x, y] != null));
                    }
                }
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Vector3 start = AreaStart.position;
        // Draws AreaWidth+1 vertical and AreaHeight+1 horizontal lines, outlining every cell, as
        // long as AreaStart is assigned.
        for (int x = 0; x < (AreaWidth + 1); x++)
        {
            Gizmos.DrawLine(start + new Vector3(x * PieceWidth, 0, 0), start + new Vector3(x * PieceWidth, -PieceHeight * AreaHeight, 0));
        }
        for (int y = 0; y < (AreaHeight + 1); y++)
        {
            Gizmos.DrawLine(start + new Vector3(0, -y * PieceHeight, 0), start + new Vector3(PieceWidth * AreaWidth, -y * PieceHeight, 0));
        }
    }
}
