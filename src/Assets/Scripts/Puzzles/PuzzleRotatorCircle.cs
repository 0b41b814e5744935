/*
 * Models one turnable circle whose sides each pair a background sprite with an icon, and animates
 * its quarter turns. Connectors link a side of this circle to a side of another circle. When a
 * turn starts, those sides are pulled back into this circle and every side is renumbered with the
 * turn. When the turn ends, the sides at each connector's SourceSide are handed to the target
 * circle again and PuzzleMaster re-checks the puzzle. An icon counts as correct when it is in
 * RequiredIcons, and the center light shows only when every checked icon is correct. Save and load
 * record, by name, which icon sits on each side.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class PuzzleRotatorCircle : ScreenObject {
    public AudioClip PuzzleRotatedSound;

    /// <summary>
    /// Backgrounds and Icons are parallel by index: Start pairs Backgrounds[i] with Icons[i] as
    /// side i, so Icons needs at least as many entries as Backgrounds.
    /// </summary>
    public Sprite[] Backgrounds;
    public PuzzleRotatorIcon[] Icons;

    public PuzzleRotatorIcon[] RequiredIcons;

    public RotatorConnector[] Connectors;

    protected Sprite ActivatedSprite;
    protected Sprite InActivatedSprite;
    protected Transform centerTrans1;
    protected Transform centerTrans2;

    public bool IconActive {
        get { return !ActivatedSprite.Hidden; }
        set { ActivatedSprite.Hidden = !value; }
    }

    public PuzzleRotator PuzzleMaster;

    public bool Rotating = false;
    public int RotationIndex = 0;
    public float currentRotation = 0;
    public float targetRotation;

    public bool ReverseRotation;

    /// <summary>
    /// These hold the home world position and angle of each side slot, recorded in Start; the
    /// arrays stay empty before that and for a circle without backgrounds.
    /// </summary>
    protected Vector3[] BackPositions = new Vector3[0];
    protected float[] BackRotations = new float[0];
    protected Vector3[] IconPositions = new Vector3[0];

    /// <summary>
    /// Holds the current side contents, which move between circles through connectors. A side index
    /// appears at most once, because AddSide throws on a duplicate.
    /// </summary>
    protected List<RotatorSide> Sides = new List<RotatorSide>();

    /// <summary>
    /// SharedSide[k] is set by other circles' connectors. CheckIcons skips those sides because the
    /// connected circle checks them in CheckSharedIcons.
    /// </summary>
    public bool[] SharedSide = new bool[4];

    #region checks
    public bool IsRequiredIcon(PuzzleRotatorIcon icon) {
        foreach (PuzzleRotatorIcon i in RequiredIcons) {
            if (i == icon) return true;
        }
        return false;
    }

    /// <summary>
    /// Lights each unshared side's icon if this circle requires it, and returns true only when all
    /// of those icons are required (true when there are none). The center light is set to the same
    /// result.
    /// </summary>
    public bool CheckIcons() {
        bool res = true;
        foreach (RotatorSide side in Sides) {
            if (SharedSide[side.Side]) continue;
            bool required = IsRequiredIcon(side.Icon);
            side.Icon.IconActive = required;
            res = res && required;
        }
        IconActive = res;
        return res;
    }

    public PuzzleRotatorIcon GetIcon(int side) {
        foreach (RotatorSide rSide in Sides) {
            if (rSide.Side == side) return rSide.Icon;
        }
        return null;
    }

    /// <summary>
    /// Checks the icons that other circles hold at this circle's connector targets against this
    /// circle's RequiredIcons. The result is ANDed into the light that CheckIcons set, so this must
    /// run after CheckIcons.
    /// </summary>
    public bool CheckSharedIcons() {
        bool res = true;
        foreach (RotatorConnector conn in Connectors) {
            PuzzleRotatorIcon icon = conn.Target.GetIcon(conn.TargetSide);
            if (icon == null) Debug.LogError("Null returned from the side!");
            bool required = IsRequiredIcon(icon);
            icon.IconActive = required;
            res = res && required;
        }
        IconActive = IconActive && res;
        return res;
    }
    #endregion

    [Serializable]
    public class RotatorConnector {
        public int SourceSide;
        public int TargetSide;
        public PuzzleRotatorCircle Target;
 
    }

    public class RotatorSide {
        public int Side;
        public Sprite Background;
        public PuzzleRotatorIcon Icon;



    }

    protected override void Start() {
        base.Start();
        // The light and center sprites are fetched by the names passed to GetSprite, and Update
        // keeps both upright every frame.
        ActivatedSprite = GetSprite("LIGHT$", true);
        ActivatedSprite.Hidden = true;

        InActivatedSprite = GetSprite("Center$", true);

        ActivatedSprite.RecenterPivot();
        InActivatedSprite.RecenterPivot();

        centerTrans1 = ActivatedSprite.transform;
        centerTrans2 = InActivatedSprite.transform;

        // Records each side's home slot so that ResetPuzzle and UpdateSide can put moved sprites
        // back.
        if (Backgrounds.Length > 0) {
            BackPositions = new Vector3[Backgrounds.Length];
            BackRotations = new float[Backgrounds.Length];
            IconPositions = new Vector3[Backgrounds.Length];
            for (int i = 0; i < Backgrounds.Length; i++) {
                Sprite back = Backgrounds[i];
                back.RecenterPivot();
                BackPositions[i] = back.transform.position;
                BackRotations[i] = back.transform.eulerAngles.z;
                if (BackRotations[i] != 0) Debug.LogError("non zero");
                RotatorSide rs = new RotatorSide();
                rs.Background = back;
                rs.Side = i;
                rs.Icon = Icons[i];
                IconPositions[i] = Icons[i].myTrans.position;
                Sides.Add(rs);
            }

        }
        // This marks the target circle's shared side, so the checks rely on this Start having run
        // before they read SharedSide.
        foreach (RotatorConnector connector in Connectors) {
            connector.Target.SharedSide[connector.TargetSide] = true;
        }
    }

    /// <summary>
    /// Rebuilds side i from Backgrounds[i] and Icons[i] at the recorded world positions and angles,
    /// undoing all swaps. RotationIndex and this transform's angle are left unchanged.
    /// </summary>
    public void ResetPuzzle() {
        Sides.Clear();
        if (Backgrounds.Length > 0) {
            for (int i = 0; i < Backgrounds.Length; i++) {
                Sprite back = Backgrounds[i];
                back.transform.parent = myTrans;
                back.transform.position = BackPositions[i];
                back.transform.eulerAngles = new Vector3(0,0,BackRotations[i]);
                RotatorSide rs = new RotatorSide();
                rs.Background = back;
                rs.Side = i;
                rs.Icon = Icons[i];
                Icons[i].myTrans.position = IconPositions[i];
                Icons[i].myTrans.parent = myTrans;
                Sides.Add(rs);
            }

        }
    }

    /// <summary>
    /// Moves the side at sourceside to target under index targetside. A missing source side throws
    /// here, and an occupied target side throws in AddSide.
    /// </summary>
    public void ReassignItems(int sourceside, int targetside, PuzzleRotatorCircle target) {
        RotatorSide side = RemoveSide(sourceside);
        if (side == null) {
            Debug.Log("No side on " + sourceside, this);
            throw new System.Exception("No side on "+sourceside);
        }
        target.AddSide(targetside, side);
    }


    protected RotatorSide GetSide(int sideID) {
        foreach (RotatorSide rs in Sides) {
            if (sideID == rs.Side) return rs;
        }
        return null;
    }

    protected void AddSide(int side, RotatorSide rs) {
        if (HasSide(side)) {
            Debug.LogError("Already has a side "+side,this);
            throw new System.Exception("Already has a side!");
        }
        rs.Side = side;
        Sides.Add(rs);
        UpdateSide(rs,true);
    }

    /// <summary>
    /// Reparents the sprites to this circle and places them in this circle's slot for rs.Side,
    /// turning the background so its authored orientation matches the new slot. A side index beyond
    /// the recorded slots is only reparented.
    /// </summary>
    protected void UpdateSide(RotatorSide rs, bool fixRotation = true) {
        rs.Icon.myTrans.parent = myTrans;
        rs.Background.transform.parent = myTrans;
        if (rs.Side < BackPositions.Length) {
            rs.Background.transform.position = BackPositions[rs.Side];
            rs.Icon.myTrans.position = IconPositions[rs.Side];
            if (fixRotation) {
                float rot = PuzzleMaster.GetBackgroundRotation(rs.Background, rs.Side);
                rs.Background.transform.eulerAngles = new Vector3(0, 0, rot);
            }
        }
    }

    protected bool HasSide(int side) {
        foreach (RotatorSide rs in Sides) {
            if (rs.Side == side) return true;
        }
        return false;
    }

    protected RotatorSide RemoveSide(int side) {
        RotatorSide target = null;
        foreach (RotatorSide rs in Sides) {
            if (rs.Side == side) {
                target = rs;
                break;
            }
        }
        if (target != null) Sides.Remove(target);
        return target;
    }



    /// <summary>
    /// Hands the side at each SourceSide to its connected circle. noReport skips the win check,
    /// which QuickRotate needs.
    /// </summary>
    public void UpdateConnections(bool noReport = false) {
        foreach (RotatorConnector conn in Connectors) {
            ReassignItems(conn.SourceSide, conn.TargetSide, conn.Target);
        }

        if (!noReport) PuzzleMaster.RotationUpdated();
    }

    /// <summary>
    /// Turns at 360 degrees per second. The stored angle is positive clockwise and is applied as a
    /// negative z rotation.
    /// </summary>
    protected override void Update() {
        base.Update();
        if (Rotating) {
            // Starting from index 0, the target is 270: the first step drops below 0 and, since
            // RotationIndex is then 3, wraps to about 359, then counts down until it falls below
            // 270. Starting from index 1, the target is 0 and RotationIndex is 0, so dropping
            // below 0 stops the turn.
            if (ReverseRotation) {
                currentRotation -= Time.deltaTime * 360;

                if (currentRotation < 0 &&
                    RotationIndex != 0) {
                    currentRotation += 360;
                }

                if (currentRotation < targetRotation || currentRotation < 0) {
                    StopTurn();
                } else {
                    myTrans.eulerAngles = new Vector3(0, 0, -currentRotation);
                }
            } else {
                currentRotation += Time.deltaTime * 360;

                // Turning forward to index 4 gives a target of 360. Passing 360 wraps the angle to
                // a small value and sets the target to 0, so the test below stops the turn.
                if (currentRotation > 360) {
                    currentRotation -= 360;
                    targetRotation = 0;
                }
                if (currentRotation > targetRotation) {
                    StopTurn();
                } else {
                    myTrans.eulerAngles = new Vector3(0,0,-currentRotation);
                }
            }
        }
        // Keeps the center sprites upright after this circle's rotation.
        centerTrans1.eulerAngles = new Vector3(0, 0, 0);
        centerTrans2.eulerAngles = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Makes one instant quarter turn with no sound, no animation and no win check; SetStartVals
    /// uses it for start positions.
    /// </summary>
    public void QuickRotate() {
        StartTurn();
        StopTurn(true);
    }

    protected void StopTurn(bool noReport = false) {
        // Snapping to the target removes the last frame's overshoot, and storing 360 as 0 keeps
        // the angle between 0 and 270.
        currentRotation = targetRotation;

        if (currentRotation == 360) {
            currentRotation = 0;
        }
        myTrans.eulerAngles = new Vector3(0,0,-currentRotation);
        Rotating = false;

        // Connected sides move out only after the turn ends, so they leave from their renumbered
        // indices.
        UpdateConnections(noReport);

    }

    /// <summary>
    /// Maps RotationIndex to an angle and wraps the index. Index 4 becomes 0 with angle 360 so the
    /// forward animation completes the full turn, and -1 becomes 3 with angle 270.
    /// </summary>
    protected float TranslateRotationIndex() {
        float res = 0;
        if (RotationIndex == 4) {
            RotationIndex = 0;
            res = 360;
        } else if (RotationIndex == -1) {
            RotationIndex = 3;
            res = 270;
        } else {
            res = RotationIndex * 90;
        }
        return res;
    }

    protected void StartTurn() {
        if (ReverseRotation) {
            RotationIndex--;
        } else {
            RotationIndex++;
        }
        targetRotation = TranslateRotationIndex();
        
        // Sides lent to connected circles are taken back first, under their SourceSide, so they
        // are renumbered with the rest.
        foreach (RotatorConnector conn in Connectors) {
            conn.Target.ReassignItems(conn.TargetSide, conn.SourceSide, this);
        }

        // Each side moves one slot with the turn: going forward, 3 becomes 0, and in reverse, 0
        // becomes 3.
        foreach (RotatorSide rs in Sides) {
            if (ReverseRotation) {
                rs.Side--;
                if (rs.Side == -1) rs.Side = 3;
            } else {
                rs.Side++;
                if (rs.Side == 4) rs.Side = 0;
            }
        }
        
    }

    /// <summary>
    /// Does nothing while this or any other circle is turning or the puzzle is finished. Sides are
    /// renumbered immediately, and Update carries on the animation.
    /// </summary>
    public override void OnMouseClick(Sprite sprite, float x, float y) {
        if (!PuzzleMaster.CanClick) return;
        if (Rotating) return;
        Rotating = true;
        SoundManager.PlaySound(PuzzleRotatedSound);

        StartTurn();
    }


    #region saveload
    /// <summary>
    /// The save key is the name up to its first space, so "Outer 2" gives "Outer".
    /// </summary>
    protected string SimpleName {
        get {
            string[] parts = name.Split(new char[]{ ' ' });
            return parts[0];
        }
    }

    /// <summary>
    /// Writes RotationIndex and one Side&lt;n&gt; child, naming its icon, for each side this circle
    /// holds now; sides lent out at that moment are written by the circles holding them.
    /// </summary>
    public void SaveState(XMLNode holder) {
        XMLNode circle = holder.AddNode(SimpleName);
        circle.AddInt("RotationIndex", RotationIndex);
        foreach (RotatorSide rs in Sides) {
            XMLNode node = circle.AddNode("Side" + rs.Side);
            node.Content = rs.Icon.name;
        }
    }

    /// <summary>
    /// Returns true with the side index holding icon, or false with -1.
    /// </summary>
    public bool HasIcon(PuzzleRotatorIcon icon, out int side) {
        side = -1;
        foreach (RotatorSide rs in Sides) {
            if (rs.Icon == icon) {
                side = rs.Side;
                return this;
            }
        }
        return false;
    }

    /// <summary>
    /// Expects the circles to be in their home layout. For each side it finds the saved icon,
    /// wherever that icon sits now, and swaps icon and background with it, so the saved icon brings
    /// along the background it currently has.
    /// </summary>
    public bool LoadState(XMLNode holder) {
        XMLNode circle = holder.FindNode(SimpleName);
        if (circle == null) {
            Debug.Log("Can't find node for "+SimpleName);
            return false;
        }
        // A missing RotationIndex reads as 0, and TranslateRotationIndex wraps 4 or -1.
        RotationIndex = circle.FindIntValue("RotationIndex", 0);
        targetRotation = TranslateRotationIndex();
        currentRotation = targetRotation;
        myTrans.eulerAngles = new Vector3(0, 0, -targetRotation);
        foreach (RotatorSide rs in Sides) {
            XMLNode node = circle.FindNode("Side"+rs.Side);
            if (node == null) {
                Debug.Log("can't find node");
                continue;
            }
            string name = node.Content;
            PuzzleRotatorIcon icon = PuzzleMaster.GetIconByName(name);
            if (icon == null) {
                Debug.LogError("Can't find icon with a name " + name);
                continue;
            }
            int oldSide;
            PuzzleRotatorCircle oldCirle = PuzzleMaster.GetCircleByIcon(icon,out oldSide);
            if (oldCirle == null) {
                Debug.LogError("Can't find target!");
                continue;
            }
            RotatorSide oldSideObject = oldCirle.GetSide(oldSide);
            if (oldSideObject == null) {
                Debug.LogError("can't get side!");
                continue;
            }

            // Swapping rather than assigning means no icon or background ends up on two sides.
            oldSideObject.Icon = rs.Icon;
            rs.Icon = icon;

            Sprite swapBackup = oldSideObject.Background;
            oldSideObject.Background = rs.Background;
            rs.Background = swapBackup;

            UpdateSide(rs);
            oldCirle.UpdateSide(oldSideObject);


        }
        // Only this circle's lights are refreshed here; PuzzleRotator runs the full check after
        // every circle has loaded.
        CheckIcons();
        return true;
    }
    #endregion
}
