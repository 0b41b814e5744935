using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puzzles from the first game.
/// </summary>
public class PuzzleAssemblerPiece : ScreenObject
{


    #region members

    /// <summary>
    /// Showed when the piece is in the correct position and is rotated correctly
    /// </summary>
    public GameObject Correct;

    /// <summary>
    /// Showed when the piece is in the correct position but not rotated correctly
    /// </summary>
    public GameObject Incorrect;

    /// <summary>
    /// How many 90 rotation steps has been done from the original.
    /// </summary>
    public int CurrentRotation = 0;



    //The original position of the piece in the screen
    public Vector3 StartPosition;
    /// <summary>
    /// Degrees, taken exactly from the transform; EndRotation and CurrentRotation are quarter
    /// turns.
    /// </summary>
    public float StartRotation = 0;

    //The target position for this piece
    public Vector3 EndPosition;
	/// <summary>
	/// Quarter turns 0..3, compared with CurrentRotation in DropDown.
	/// </summary>
	public int EndRotation = 0;

    public List<Sprite> Colliders;

    public float OriginalDepth;

    /// <summary>
    /// Gets or sets a value indicating whether the piece is controller by the player (and thus should rotate with right-button/double-click).
    /// </summary>
    /// <value><c>true</c> if this instance is picked; otherwise, <c>false</c>.</value>
    public bool IsPicked = false;

    /// <summary>
    /// The current state of placemend of the piece.
    /// </summary>
    protected bool _isPlaced = false;

    /// <summary>
    /// The puzzle master for this piece. It's used for reporting winning state and playing sounds.
    /// </summary>
    protected PuzzleAssembler _puzzleMaster;

    /// <summary>
    /// Used for internal error reporting if no puzzle master is attached to this object.
    /// </summary>
    protected bool noMasterReported = false;

    //How close to the target position the piece needs to be
    public float DistanceToleration = 30.0f;

    #endregion

    #region public custom accessors

    /// <summary>
    /// Sets the IsClickable for all the colliders
    /// </summary>
    /// <value><c>true</c> if this instance is clickable; otherwise, <c>false</c>.</value>
    public bool IsClickable
    {
        set {

            // A placed piece stays unclickable whatever is requested.
            if (IsPlaced)
                value = false;
            
            // Colliders is filled in Start, so setting this earlier meets a null list.
            foreach(Sprite c in Colliders){
                c.IsClickable = value;
            }
        }
    }


    #endregion

    #region public methods

    /// <summary>
    /// Sets the start state. Puts the piece back to its original position.
    /// </summary>
    public void SetStartState()
    {
        myTrans.position = this.StartPosition;
        myTrans.eulerAngles = new Vector3(0, 0, StartRotation);

        IsPlaced = false;
        IsPicked = false;
    }

    /// <summary>
    /// Sets the end state. Piece becomes non controllable
    /// </summary>
    public void SetEndState()
    {
        Vector3 pos = EndPosition;
        // Placed pieces go to depth 50 instead of OriginalDepth.
        pos.z = 50;

        myTrans.position = pos;
        // Quarter turns to degrees, so 3 gives 270.
        myTrans.eulerAngles = new Vector3(0, 0, this.EndRotation * 90);

        IsPlaced = true;
        IsPicked = false;
    }

    /// <summary>
    /// Acquires the start state. Used as a tool in inspection to place a piece into its original position.
    /// THis needs to be set first, before using the inspection mode.
    /// </summary>
    public void AcquireStartState()
    {
        this.StartPosition = myTrans.position;
        // Stored unsnapped; SetStartState restores this exact angle.
        this.StartRotation = myTrans.eulerAngles.z;
    }

    /// <summary>
    /// Acquires the end state. This needs to be used while in inspection mode to get the target position and rotation
    /// The height of the piece is also set here
    /// </summary>
    public void AcquireEndState()
    {
		this.EndPosition = myTrans.position;
        // Snapped to a quarter turn by Utils.ConvertQuadrantRotation, and the piece is turned to
        // the snapped angle so the scene shows the stored target.
        this.EndRotation = Utils.ConvertQuadrantRotation(myTrans.eulerAngles.z);
		myTrans.eulerAngles = new Vector3(0, 0, this.EndRotation * 90);
    }

    /// <summary>
    /// Rotates this instance by 90 degrees and decrements the CurrentRotation
    /// </summary>
    public void Rotate()
    {
        // Each call turns -90 degrees, so the steps run 0, 3, 2, 1, 0.
        CurrentRotation--;
        if (CurrentRotation < 0)
            CurrentRotation = 3;

        myTrans.eulerAngles = new Vector3(0, 0, CurrentRotation * 90);
    }

    #endregion 
    
    #region public custom accessors

    /// <summary>
    /// Gets or sets a value indicating whether this instance is placed.
    /// Used for setting the Correct and Incorrect object active
    /// </summary>
    /// <value><c>true</c> if this instance is placed; otherwise, <c>false</c>.</value>
    public bool IsPlaced
    {
        get
        {
            return _isPlaced;
        }
        set
        {
            // Set before IsClickable, whose setter reads IsPlaced; a placed piece ends up
            // unclickable. Incorrect shows whenever the piece is not placed.
            _isPlaced = value;

            if (Correct != null)
                Correct.SetActive(value);

            if (Incorrect != null)
                Incorrect.SetActive(!value);

            IsClickable = !value;
        }
    }

    /// <summary>
    /// Gets the puzzle master. Only works if the PuzzleAssembler class is attached to its own object in the scene.
    /// </summary>
    /// <value>The puzzle master.</value>
    private PuzzleAssembler PuzzleMaster
    {
        get
        {
            if (this._puzzleMaster == null)
            {
                this._puzzleMaster = GameObject.FindObjectOfType(typeof(PuzzleAssembler)) as PuzzleAssembler;

                // Logged once, but the search repeats on every access while no master is found.
                if (this._puzzleMaster == null && !noMasterReported)
                {
                    Debug.LogError("No puzzle master in the scene!");
                    noMasterReported = true;
                }
            }

            return this._puzzleMaster;
        }
    }

    #endregion 

    #region Base class overridable methods

    /// <summary>
    /// Default initialization is used from the base
    /// All we need to do here is to get hand of all colliders
    /// for this piece.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        this.Colliders = this.GetAllSprites("Collider");

        // Captured at Start; DropDown returns the piece to this depth.
        OriginalDepth = myTrans.position.z;
    }

    /// <summary>
    /// Allow update from base class because mostly the piece follows mouse movement if
    /// a IsPicked is true
    /// </summary>
    protected override void Update()
    {
        base.Update();

        //Allow piece rotation when double clicked or right button is pressed
        //while the piece is in place
        if (IsPicked)
        {
            // Rotation input is handled in the same frame as following the mouse.
            if (InputManager.Instance.RightButtonPressed || InputManager.Instance.DoubleClick)
            {
                SoundManager.PlaySound(PuzzleMaster.RotateSound);
                this.Rotate();
            }

            //Pick the piece from the move point
            this.myTrans.position = new Vector3(GameMaster.Instance.ScreenMouseX, GameMaster.Instance.ScreenMouseY, 0);
        }
    }

    /// <summary>
    /// Handles the mouse click for the pieces when IsClickable is true
    /// </summary>
    /// <param name="s">sprite the event is fired from</param>
    /// <param name="x">mouse x</param>
    /// <param name="y">mouse y</param>
    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        PuzzleMaster.PickPiece(this);

        IsClickable = false;
        IsPicked = true;

        //Rotate to the closes rotation
        float r = myTrans.eulerAngles.z;
        // Snaps the angle to the nearest quarter turn. 100 gives 1, 300 gives 3 and 330 gives 0;
        // the boundary values 45 and 135 both give 1.
        if (r >= 45 && r <= 135)
            CurrentRotation = 1;
        else if (r > 135 && r <= 225)
            CurrentRotation = 2;
        else if (r > 225 && r <= 315)
            CurrentRotation = 3;
        else
            CurrentRotation = 0;

        myTrans.eulerAngles = new Vector3(0, 0, CurrentRotation * 90);


        //Play pick sound..
        SoundManager.PlaySound(PuzzleMaster.PickedSound);
        
    }

    /// <summary>
    /// Used to make piece clickable again, and place it if in the correct position and rotation.
    /// Call from event handler to to drop down the held puzzle piece.
    /// </summary>
    public void DropDown()
    {
        // Made clickable first; SetEndState below makes a correctly placed piece unclickable
        // again.
        IsClickable = true;
        IsPicked = false;

        //Return to original depth
        Vector3 pos = myTrans.position;
        pos.z = OriginalDepth;
        myTrans.position = pos;



        SoundManager.PlaySound(PuzzleMaster.PickedSound);

        //Bail out of rotation
        if (CurrentRotation != EndRotation)
            return;

        //Check if it on the position
        if (Vector2.Distance(pos, EndPosition) < DistanceToleration)
        {
            //Right position. Set it to exact position and make it non clickable
            this.SetEndState();

            //Also report to puzzle master that we got one piece placed correctly!
            PuzzleMaster.ReportPieceOnPlace(this);
        }
    }
    #endregion
}
