/*
 * Base behaviour for a screen puzzle: it tracks running, finished and failed flags, plays a sound
 * for each transition and fires start, reset, win and fail events on an attached custom script.
 * Subclasses hook in through Initialize, SetWinState, OnLoadPuzzle and OnSavePuzzle. Saving writes
 * a Puzzle node with a Finished or Running marker, plus GameMaster's skip timer.
 */
using UnityEngine;

public class PuzzleBase : ScreenObject {
    public AudioClip PuzzleResetSound;
    public AudioClip PuzzleFinishedSound;
    public AudioClip PuzzleFinishedSound2;
    public AudioClip PuzzleStartSound;
    public AudioClip PuzzleFailSound;

    public bool Finished = false;
    public bool Failed = false;
    public bool Running = false;
    public bool AutoStart = true;

    /// <summary>
    /// The ID goes to the shared inventory HUD, replacing whatever help text was shown.
    /// </summary>
    public void SetHelpText(string ID) {
        GameMaster.Instance.InventoryHUD.HelpTextID = ID;
    }

    public virtual void StartPuzzle() {
        GameMaster.StartPuzzle(this);
        Running = true;
        SoundManager.PlaySound(PuzzleStartSound);
        if (CustomScript != null) {
            CustomScript.FireEvent("OnPuzzleStart");
        }
    }

    /// <summary>
    /// Reset clears both outcome flags and marks the puzzle running again without calling
    /// GameMaster.StartPuzzle.
    /// </summary>
    public virtual void ResetPuzzle() {
        Running = true;
        Finished = false;
        Failed = false;
        if (CustomScript != null) {
            CustomScript.FireEvent("OnPuzzleReset");
        }
        SoundManager.PlaySound(PuzzleResetSound);
    }


    public virtual void SkipPuzzle() {
        Win();
    }

    public virtual void Win() {
        if (PuzzleFinishedSound2 != null) {
            SoundManager.PlaySoundBatch(new AudioClip[] { PuzzleFinishedSound,
                                        PuzzleFinishedSound2 });
        }
        else {
            SoundManager.PlaySound(PuzzleFinishedSound);
        }

        // Finished is set before SetWinState and the OnWin event so both see the solved state; the
        // puzzle is closed last.
        Finished = true;
        SetWinState();
        if (CustomScript != null) {
            CustomScript.FireEvent("OnWin");
        }
        GameMaster.ClosePuzzle();
    }

    public virtual void SetWinState() {

    }

    public virtual void Fail() {
        SoundManager.PlaySound(PuzzleFailSound);
        Failed = true;
        if (CustomScript != null) {
            CustomScript.FireEvent("OnFail");
        }
    }

    protected virtual void Initialize() {

    }

    protected override void Awake() {
        base.Awake();
        Initialize();
    }

    public override void OnCustomScreenReset() {
        base.OnCustomScreenReset();
        if (AutoStart) {
            StartPuzzle();
        }
    }

    #region Saveload
    public override void OnCustomLoad(XMLNode objectNode) {
        base.OnCustomLoad(objectNode);
        XMLNode puzzleNode = objectNode.FindOrCreateNode("Puzzle");
        // Finished takes precedence over Running; a finished puzzle is restored to its win state
        // without starting, with no sound or OnWin event.
        if (puzzleNode.FindNode("Finished") != null) {
            Finished = true;
            SetWinState();
        }
        else if (puzzleNode.FindNode("Running") != null) {
            OnLoadPuzzle(puzzleNode);
        }

        GameMaster.Instance.SkipTimer = objectNode.FindFloatValue("SkipTimer", 0);
    }

    protected virtual void OnLoadPuzzle(XMLNode node) {
        StartPuzzle();
    }

    protected virtual void OnSavePuzzle(XMLNode node) {

    }

    public override void OnCustomSave(XMLNode objectNode) {
        base.OnCustomSave(objectNode);

        // Deleting the old node first keeps stale Finished or Running markers from an earlier save
        // out of this one.
        objectNode.DeleteNode("Puzzle");
        XMLNode puzzleNode = objectNode.FindOrCreateNode("Puzzle");

        if (Finished) {
            puzzleNode.AddNode("Finished");
        }
        else if (Running) {
            puzzleNode.AddNode("Running");
            OnSavePuzzle(puzzleNode);
        }

        objectNode.AddFloat("SkipTimer", GameMaster.Instance.SkipTimer);
    }
    #endregion
}
