using System.Collections.Generic;

using UnityEngine;
/// <summary>
/// Puzzle gate lock.
/// </summary>
public class PuzzleGateLock : PuzzleBase
{

    #region members

    public AudioClip PieceTurnedSound;
    public AudioClip PieceConnectedSound;

    /// <summary>
    /// List of all the pieces in this puzzle.
    /// </summary>
    private PuzzleGateLockPart[] Pieces;

    /// <summary>
    /// List of all the lights in this puzzle.
    /// </summary>
    private PuzzleGateLockLight[] Lights;


	/// <summary>
	/// The locked sprite is shown for the locks when activated. 
	/// This is also the trigger for clicking.
	/// </summary>
	public Sprite LockedSprite;


    /// <summary>
    /// Activates when the puzzle finished.
    /// </summary>
    public Sprite UnlockedSprite;

	private bool tutorialUsed = false;

    #endregion



    /// <summary>
    /// Checks if all the parts are connected properly and updates the status
    /// </summary>
    public void PuzzleUpdated()
    {
        //Check state
        bool finished = true;
        // Set only when a light that was off before this update is on after it. It only decides
        // whether the connection sound plays.
        bool wasWrong = false;

        foreach (PuzzleGateLockLight l in Lights) 
        {
            // The old state is read before UpdateStatus, so a newly lit light can be told from one
            // that was already on.
            bool wasOn = l.Activated;

            l.UpdateStatus();
            if (!l.Activated)
                finished = false;
            else if (!wasOn) {
				//Light is turned on after the turn!
				wasWrong = true;
			}
        }

        //Update sprites lock and unlock
        this.LockedSprite.Hidden = finished;
        this.UnlockedSprite.Hidden = !finished;

        // Win runs once, guarded by Finished. A winning update plays no connection sound.
        if (finished && !this.Finished)
        {
            this.Win();
        }
        else if (wasWrong) {
			SoundManager.PlaySound(PieceConnectedSound);
		}
    }



    #region Save/Load

    /// <summary>
    /// Save state.. every peace..
    /// </summary>
    /// <param name="node">Node.</param>
    protected override void OnSavePuzzle(XMLNode node)
    {
        // Delete before add. AddNode appends, and FindNode on load returns the first match, so
        // without this an older GateLock node would be read.
        node.DeleteNode("GateLock");
        node = node.AddNode("GateLock");

        foreach (PuzzleGateLockPart p in this.Pieces)
        {
            p.SaveState(node);
        }
    }


    /// <summary>
    /// Load the saved rotations of all pieces.
    /// </summary>
    /// <param name="node">Node.</param>
    protected override void OnLoadPuzzle(XMLNode node)
    {
		// Pieces are reset before the lookup, so a save without GateLock data also starts from
		// rotation 0.
		foreach (PuzzleGateLockPart p in this.Pieces) {
			p.ResetPiece();
		}
        node = node.FindNode("GateLock");
        if (node == null)
        {
            // The override also refreshes the lights.
            StartPuzzle();
            return;
        }
        

        foreach (PuzzleGateLockPart p in this.Pieces)
        {
            p.LoadState(node);
        }


        // This is the same as StartPuzzle(): a base start, then a light refresh, done after the
        // rotations are restored.
        base.StartPuzzle();

        PuzzleUpdated();
    }
    #endregion

    #region public methods

    public override void StartPuzzle()
    {
        base.StartPuzzle();
        PuzzleUpdated();
        

    }

    /// <summary>
    /// Sets the win state instantly
    /// </summary>
    public override void SetWinState()
    {
        this.LockedSprite.Hidden = true;
        this.UnlockedSprite.Hidden = false;
    }

    /// <summary>
    ///  Reset puzzle to the start state.
    /// </summary>
    public override void ResetPuzzle()
    {

        foreach (PuzzleGateLockPart p in this.Pieces)
        {
            p.ResetPiece();
        }

        PuzzleUpdated();

        base.ResetPuzzle();
    }

    #endregion

    #region Overriden base methods
    /// <summary>
    /// Searches all parts and lights. Also assigns parts this instance as their  master for reporting movement
    /// </summary>
    protected override void Initialize()
    {
	
        // Parts and lights are searched under this transform. Each part reports back to this
        // instance when it finishes a turn.
        this.Pieces = Utils.SearchAllObjects<PuzzleGateLockPart>(this.transform).ToArray();
        foreach (PuzzleGateLockPart p in this.Pieces)
        {
            p.PuzzleMaster = this;
        }

        this.Lights = Utils.SearchAllObjects<PuzzleGateLockLight>(this.transform).ToArray();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Update()
    {
        base.Update();

        if (!Running)
            return;

        // Shown once per instance, once the hint value passes 0.1. tutorialUsed is not saved, so a
        // new instance can show it again.
        if (!tutorialUsed && GameMaster.Instance.AdventureHUD.Hint.HintValue > 0.1f)
        {
			tutorialUsed = true;
			TutorialWindow.Show(TextBase.GetText("TUTORIAL_Puzzle_A"));
        }
    }

    #endregion

}
