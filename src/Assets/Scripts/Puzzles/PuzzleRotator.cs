/*
 * Drives a rotating-circles puzzle by gathering every PuzzleRotatorCircle and PuzzleRotatorIcon
 * below it and allowing a turn only while no circle is animating. After each turn it asks every
 * circle to light its correct icons, and it calls Win once all of them are correct. Start and
 * reset apply the StartPosition turns to the home layout. Saving writes each circle's state under
 * a Rotator node, and loading rebuilds from that node, falling back to a fresh start on any
 * failure.
 */
using UnityEngine;

public class PuzzleRotator : PuzzleBase {

    protected PuzzleRotatorCircle[] Circles;
    protected PuzzleRotatorIcon[] Icons;

    public string[] StartPosition;

    protected override void Awake() {
        base.Awake();
        // Circles get this as PuzzleMaster here, in Awake, because their turns and side updates
        // call back into it.
        Circles = Utils.SearchAllObjects<PuzzleRotatorCircle>(transform).ToArray();
        foreach (PuzzleRotatorCircle circle in Circles) {
            circle.PuzzleMaster = this;
        }
        Icons = Utils.SearchAllObjects<PuzzleRotatorIcon>(transform).ToArray();
    }

    public PuzzleRotatorIcon GetIconByName(string name) {
        foreach (PuzzleRotatorIcon icon in Icons) {
            if (icon.name == name) {
                return icon;
            }
        }
        return null;
    }

    public PuzzleRotatorCircle GetCircleByIcon(PuzzleRotatorIcon icon, out int side) {
        side = -1;
        foreach (PuzzleRotatorCircle circle in Circles) {
            // HasIcon fills side with the icon's current side index; side stays -1 when no circle
            // holds the icon.
            if (circle.HasIcon(icon,out side)) {
                return circle;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns false once the puzzle is finished or while any circle is still animating, so turns
    /// never overlap.
    /// </summary>
    public bool CanClick {
        get {
            if (Finished) return false;
            foreach (PuzzleRotatorCircle circle in Circles) {
                if (circle.Rotating) return false;
            }
            return true;
        }
    }



    public void RotationUpdated() {
        bool wincondition = true;
        foreach (PuzzleRotatorCircle circle in Circles) {
            // The &= operator evaluates every CheckIcons call without short-circuiting, so every
            // circle refreshes its lights even after one fails. The shared checks run second
            // because they AND into the lights that CheckIcons set.
            wincondition &= circle.CheckIcons();
        }
        foreach (PuzzleRotatorCircle circle in Circles) {
            wincondition &= circle.CheckSharedIcons();
        }
        if (wincondition && !Finished) Win();
    }


    #region saveload
    protected override void OnSavePuzzle(XMLNode node) {
        // Any earlier Rotator node is removed so repeated saves do not stack duplicates.
        node.DeleteNode("Rotator");
        node = node.AddNode("Rotator");
        foreach (PuzzleRotatorCircle circle in Circles) {
            circle.SaveState(node);
        }
    }

    protected override void OnLoadPuzzle(XMLNode node) {
        node = node.FindNode("Rotator");
        if (node == null) {
            StartPuzzle();
            return;
        }        
        // Circles return to their home layout first because LoadState swaps sides starting from
        // that layout.
        foreach (PuzzleRotatorCircle circle in Circles) circle.ResetPuzzle();
        foreach (PuzzleRotatorCircle circle in Circles) {
            if (!circle.LoadState(node)) {
                Debug.Log("loading failed!");
                StartPuzzle();
                return;
            }
        }
        Debug.Log("LOADING FINISHED!");
        RotationUpdated();
        // The base StartPuzzle is called instead of the override so that SetStartVals does not
        // overwrite the loaded layout.
        base.StartPuzzle();
    }
    #endregion

    /// <summary>
    /// Returns the index of the sprite in the first circle whose Backgrounds array contains it,
    /// which is the side it was authored on.
    /// </summary>
    protected int GetBackgroundIndex(Sprite back) {
        foreach (PuzzleRotatorCircle circle in Circles) {
            for (int i = 0; i < circle.Backgrounds.Length; i++) {
                if (circle.Backgrounds[i] == back) {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Counts the quarter turns from side source to side target, treating 4 as 0. For example,
    /// source 3 and target 1 give -2, which wraps to 2.
    /// </summary>
    protected int TranslateRotation(int source,int target) {
        if (source == 4) source = 0;
        if (target == 4) target = 0;
        int res = target - source;
        if (res < 0) {
            return 4 + res;
        }
        return res;
    }

    public float GetBackgroundRotation(Sprite back, int targetRotation) {
        int background = GetBackgroundIndex(back);
        if (background == -1) {
            Debug.LogError("Can't find background!");
            return 0;
        }
        // A background authored on side 1 that now sits on side 3 needs 2 quarter turns, giving
        // -180 degrees.
        int rotations = TranslateRotation(background, targetRotation);
        return -rotations * 90;
    }

    public override void StartPuzzle() {
        base.StartPuzzle();
        SetStartVals();
        RotationUpdated();
    }

    public override void ResetPuzzle() {
        SetStartVals();
        base.ResetPuzzle();
        RotationUpdated();
    }

    protected void SetStartVals() {
        foreach (PuzzleRotatorCircle circle in Circles) {
            circle.ResetPuzzle();
        }
        // Each entry gives one instant quarter turn, so a name listed twice turns its circle
        // twice; unknown names are logged and skipped.
        for (int i = 0; i < StartPosition.Length;i++ ) {
            string name = StartPosition[i];
            PuzzleRotatorCircle circle = GetCircle(name);
            if (circle == null) {
                Debug.LogError("Wrong circle name " + name + " on position " + i);
                continue;
            }
            circle.QuickRotate();
        }
        RotationUpdated();
    }

    protected PuzzleRotatorCircle GetCircle(string name) {
        foreach (PuzzleRotatorCircle circle in Circles) {
            if (circle.name == name) {
                return circle;
            }
        }
        return null;
    }

    public override void SetWinState() {
        base.SetWinState();
        // The circles' sides return to their authored positions without the StartPosition turns,
        // and the lights are refreshed for that layout.
        foreach (PuzzleRotatorCircle circle in Circles) circle.ResetPuzzle();
        RotationUpdated();
    }

}
