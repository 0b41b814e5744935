using UnityEngine;
/// <summary>
/// Puzzles from the first game.
/// </summary>
public class PuzzleCypher : PuzzleBase
{

	#region public members

	//The sprite that is being rotated for the puzzle
	public Sprite Cipher;

	/// <summary>
	/// All the sprites that should make the the puzzle piece.
	/// </summary>
	public Sprite Collider;

	//How many rotations has been done from the original position
	public int CurrentRotation = 0;
	
	//The original position of the piece in the screen
	public Vector3 StartPosition;
	/// <summary>
	/// This value is in degrees, while EndRotation is in quarter turns.
	/// </summary>
	public float StartRotation = 0;
	
	//The target position for this piece
	public Vector3 EndPosition;
	/// <summary>
	/// Quarter turns. It is multiplied by 90 to get degrees, so 3 gives 270.
	/// </summary>
	public int EndRotation = 0;

	//The original depth of the piece in the start scene.
	//used with dragging to make sure scene item does not hover over those below.
	public float OriginalDepth;

	//If the it is held by the player (in rotating or dragging phase)
	public bool IsPicked=false;
	
	//the placed status of the piece
	public bool IsPlaced = false;
	
	//How close to the target position the piece needs to be
	public float DistanceToleration = 30.0f;

	#endregion

	#region the puzzle instance

	#region Public methods

	/// <summary>
	/// Rotates this instance by 90 degrees and decrements the CurrentRotation
	/// </summary>
	public void Rotate()
	{
		// This steps through 3, 2, 1, 0 and wraps. From 0 it goes to 3, which is 270 degrees.
		CurrentRotation--;
		if (CurrentRotation < 0)
			CurrentRotation = 3;
		
		Cipher.transform.eulerAngles = new Vector3(0, 0, CurrentRotation * 90);
	}

	/// <summary>
	/// Initialize the puzzle
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize ();
		OriginalDepth = Cipher.transform.position.z;
	}

	/// <summary>
	/// Sets the start state. Puts the piece back to its original position.
	/// </summary>
	public void SetStartState()
	{
		Cipher.transform.position = this.StartPosition;
		Cipher.transform.eulerAngles = new Vector3(0, 0, StartRotation);
		
		IsPlaced = false;
		// CurrentRotation is left as it is. OnMouseClick works it out again from the transform
		// angle.
		IsPicked = false;
	}
	
	/// <summary>
	/// Sets the end state. Piece becomes non controllable
	/// </summary>
	public void SetEndState()
	{

		Vector3 pos = EndPosition;
		Cipher.transform.position = pos;
		Cipher.transform.eulerAngles = new Vector3(0, 0, this.EndRotation * 90);
		
		IsPlaced = true;
		IsPicked = false;
	}
	
	/// <summary>
	/// Acquires the start state. Used as a tool in inspection to place a piece into its original position.
	/// THis needs to be set first, before using the inspection mode.
	/// </summary>
	public void AcquireStartState()
	{
		this.StartPosition = Cipher.transform.position;
		// This is the raw angle in degrees, so it matches how SetStartState applies it.
		this.StartRotation = Cipher.transform.eulerAngles.z;
	}
	
	/// <summary>
	/// Acquires the end state. This needs to be used while in inspection mode to get the target position and rotation
	/// The height of the piece is also set here
	/// </summary>
	public void AcquireEndState()
	{
		this.EndPosition = Cipher.transform.position;
		// The target is stored as a quadrant, and the transform is snapped to it so the visible
		// angle matches the stored EndRotation.
		this.EndRotation = Utils.ConvertQuadrantRotation(Cipher.transform.eulerAngles.z);
		Cipher.transform.eulerAngles = new Vector3(0, 0, this.EndRotation * 90);
	}
	#endregion
	
	#region Base class overridable methods

	/// <summary>
	/// Allow update from base class because mostly the piece follows mouse movement if
	/// a IsPicked is true
	/// </summary>
	protected override void Update()
	{
		base.Update();

	}
	
	/// <summary>
	/// Handles the mouse click until the piece is placed.
	/// </summary>
	/// <param name="s">sprite the event is fired from</param>
	/// <param name="x">mouse x</param>
	/// <param name="y">mouse y</param>
	public override void OnMouseClick(Sprite sprite, float x, float y)
	{
		// A placed piece no longer rotates. Clicks go to the script's "OnClick" event instead.
		if (IsPlaced) {
            CustomScript.FireEvent("OnClick");
			return;
		}
		
		IsPicked = true;
		
		//Rotate to the closes rotation
		float r = Cipher.transform.eulerAngles.z;
		// Snap to the nearest quarter turn. For example, 100 gives 1, 350 gives 0, and 45 and 135
		// both give 1.
		if (r >= 45 && r <= 135)
			CurrentRotation = 1;
		else if (r > 135 && r <= 225)
			CurrentRotation = 2;
		else if (r > 225 && r <= 315)
			CurrentRotation = 3;
		else
			CurrentRotation = 0;

		//Go left..
		CurrentRotation--;
		if (CurrentRotation < 0)
			CurrentRotation = 3;

		Cipher.transform.eulerAngles = new Vector3(0, 0, CurrentRotation * 90);
		
		// Win is called every time the rotation lands on EndRotation. Nothing here sets IsPlaced.
		if (CurrentRotation == EndRotation) {
			Win();
		}
		
	}

	public override void StartPuzzle()
	{
		base.StartPuzzle();
		SetStartState();
	}

	public override void ResetPuzzle()
	{
		base.ResetPuzzle();
		SetStartState();
	}

	public override void SetWinState()
	{
		// The base method is not called here.
		SetEndState();
	}
	#endregion

	#endregion


}
