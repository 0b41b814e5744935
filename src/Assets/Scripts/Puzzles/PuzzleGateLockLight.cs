using UnityEngine;
/// <summary>
/// Indicator light for a part. Two lights need to glow simultaneously for each cable to win the puzzle.
/// </summary>
public class PuzzleGateLockLight : ScreenObject
{
	#region members

	/// <summary>
	/// Each light has two parts linked together for activation
	/// </summary>
	public PuzzleGateLockPart Part1;
	public PuzzleGateLockPart Part2;
	
	/// <summary>
	/// With each connection we also need to know which cable to look for in the open side of the parts
	/// </summary>
	public int Connection1;
	public int Connection2;

	/// <summary>
	/// The cable type for both parts 
	/// </summary>
	public PuzzleGateLockPart.CableType Part1Cable;
	public PuzzleGateLockPart.CableType Part2Cable;
	
	/// <summary>
	/// Cached light sprite.
	/// </summary>
	protected Sprite sprite;
	
	/// <summary>
	/// Activation state.
	/// </summary>
	protected bool activated = false;

	#endregion
	#region public accessors
	
	/// <summary>
	/// Gets a value indicating whether this instance is on and active.
	/// </summary>
	/// <value><c>true</c> if activated; otherwise, <c>false</c>.</value>
	public bool Activated {
		get {
			return activated;
		}
		protected set {
			activated = value;
			// Visibility follows the flag, so the sprite from Start must already exist before this
			// is set.
			sprite.Hidden = !activated;
		}
	}
	#endregion
	
	#region Methods

	/// <summary>
	/// Updates the status.
	/// Looks at the state of both parts (this light is attached to) and lights up 
	/// if there's a valid connection with the same cable id set.
	/// </summary>
	public void UpdateStatus()
	{
        // The two cable fields are overwritten on every update, so values set in the inspector are
        // replaced.
        Part1Cable = Part1.GetResult(this.Connection1);
        Part2Cable = Part2.GetResult(this.Connection2);

		// If either side is None, the light stays off. Two None values would otherwise compare
		// equal and light it.
		if (Part2Cable == PuzzleGateLockPart.CableType.None || Part1Cable == PuzzleGateLockPart.CableType.None)
			Activated = false;
		else
			Activated = (this.Part1Cable == Part2Cable);
	}

	#endregion

	#region base class overrides
	
	/// <summary>
	/// Get the sprite and hide it when the game begins, so it can be activated when puzzle is handled.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		sprite = GetSprite("Light", false);
		sprite.Hidden = true;
	}
	#endregion

}
