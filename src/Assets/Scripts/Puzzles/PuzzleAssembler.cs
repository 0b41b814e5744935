using System;
using UnityEngine;

/// <summary>
/// Pieces can be placed one at a time, and the puzzle is won when every piece under this transform
/// is placed.
/// </summary>
public class PuzzleAssembler : PuzzleBase {

    #region members

    /// <summary>
    /// All the pieces that can be manipulated.
    /// </summary>
    protected PuzzleAssemblerPiece[] Pieces;

    /// <summary>
    /// The final collider. After placing all pieces correctly, this sprite is removed and user clicks through.
    /// </summary>
    public Sprite Collider;

    /// <summary>
    /// How many pieces have been placed correctly.
    /// </summary>
    public int PlacedCount = 0;

    /// <summary>
    /// The sound played when user picks a piece.
    /// </summary>
    public AudioClip PickedSound;

    /// <summary>
    /// Rotate sound is played when player rotates a piece.
    /// </summary>
    public AudioClip RotateSound;

    protected PuzzleAssemblerPiece ActivePiece;

    #endregion

    #region Methods

    protected override void Initialize()
    {

        base.Initialize();
        // Collected once, from the children of this transform. The array length is the number of
        // placed pieces needed to win.
        this.Pieces = Utils.SearchAllObjects<PuzzleAssemblerPiece>(this.transform).ToArray();

    }


    #region Save data

    protected override void OnSavePuzzle(XMLNode node)
    {
        // The old node is deleted first so that repeated saves leave a single "Assembler" node.
        node.DeleteNode("Assembler");
        node = node.AddNode("Assembler");

        string placed = string.Empty;
        
        foreach (PuzzleAssemblerPiece p in Pieces)
        {
            if (p.IsPlaced)
            {
                // Each name is followed by ';', for example "A;B;". Names must be unique and must
                // not contain ';', because loading splits on ';' and matches by name.
                placed += p.name + ";";
            }
        }

        // If no piece is placed, no "placed" entry is written. Loading then finds no "placed" node
        // and keeps the start state.
        if (!string.IsNullOrEmpty(placed))
        {
            node.AddString("placed", placed);
        }
    }


    protected PuzzleAssemblerPiece FindByName(string name)
    {
        foreach (PuzzleAssemblerPiece p in Pieces)
        {
            // The first match wins, so a duplicate name always resolves to the same piece.
            if (p.name == name)
                return p;
        }

        return null;
    }


    protected override void OnLoadPuzzle(XMLNode node)
    {
        //Set the pieces in the start position and reset puzzle counting and whatnot.
        this.SetStartState();

        node = node.FindNode("Assembler");
        if (node != null)
        {
            node = node.FindNode("placed");
            if (node != null)
            {
                string ids = node.Content;
                string[] pieceIds = ids.Split(';');

                
                foreach (string s in pieceIds)
                {
                    // The trailing ';' leaves an empty last entry.
                    if (string.IsNullOrEmpty(s))
                        continue;

                    PuzzleAssemblerPiece p = FindByName(s);
                    if (p == null)
                    {
                        Debug.LogError("Can't find saved piece " + s);
                    }
                    else
                    {
                        p.SetEndState();
                        // Each restored piece is counted, so a save listing every piece calls Win
                        // during load.
                        ReportPieceOnPlace(p);
                    }

                }

            }
        }

        // This calls the base method, not this class's StartPuzzle, whose SetStartState would undo
        // the restored pieces.
        base.StartPuzzle();
    }

    #endregion

    #region public methods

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

    public override void SetWinState()
    {
        // Pieces are moved to their end state, but PlacedCount is not changed here.
        base.SetWinState();

        foreach (PuzzleAssemblerPiece p in Pieces)
        {
            p.SetEndState();
        }


        //There's nothing to click in the solved puzzle!
        Collider.IsClickable = false;
    }

    protected void SetStartState()
    {
        Debug.Log("set start state");
        foreach (PuzzleAssemblerPiece p in Pieces){
            p.SetStartState();
        }

        PlacedCount = 0;
    }


    /// <summary>
    /// When player clicks a piece that is not yet placed.
    /// </summary>
    /// <param name="piece">Piece.</param>
    public void PickPiece(PuzzleAssemblerPiece piece)
    {
        //If another was already picked, return it to the original position
        if (ActivePiece != null)
            ReturnActivePiece();

        // Set after any previous piece is returned, so ReturnActivePiece drops the old piece, not
        // this one.
        ActivePiece = piece;

        //Make sure no other can be picked until this one is put down again
        foreach (PuzzleAssemblerPiece p in Pieces)
        {
            // This includes the picked piece. Only ReturnActivePiece makes pieces clickable again.
            p.IsClickable = false;
        }




    }


    /// <summary>
    /// Returns the active piece back if put down accidentially or not in the correct position/rotation
    /// </summary>
    protected void ReturnActivePiece()
    {
        // The caller must make sure ActivePiece is not null.
        ActivePiece.DropDown();
        ActivePiece = null;

        // Every piece becomes clickable again, including placed ones.
        foreach (PuzzleAssemblerPiece p in Pieces)
        {
            p.IsClickable = true;
        }

        

    }


    /// <summary>
    /// Place or return piece
    /// </summary>
    /// <param name="sprite">one of the placement sprites</param>
    /// <param name="x">at X</param>
    /// <param name="y">at Y</param>
    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        //We don't have any piece to drop, since in inspection we only have placement colliders the player is not supposed to use.
        if (ActivePiece == null)
            return;
        
        // Any click here, on any of this puzzle's sprites, drops the held piece back.
        ReturnActivePiece();
        
    }

    /// <summary>
    /// Incrase the placed piece count. if that reaches the current number of pieces, win the puzzler.
    /// </summary>
    /// <param name="piece">Piece.</param>
    public void ReportPieceOnPlace(PuzzleAssemblerPiece piece)
    {
        PlacedCount++;

        // An exact match, so Win is called once, when the count first reaches the number of
        // pieces.
        if (PlacedCount == Pieces.Length)
            this.Win();
    }

    #endregion

    #endregion
}
