using UnityEngine;
/// <summary>
/// Class to wrap up each puzzle piece in the lock
/// </summary>
public class PuzzleGateLockPart : ScreenObject
{
    #region enums

    //Liquid/powercable types

    public enum CableType
    {
        None = 0,
        Yellow,
        Blue,
        Red,
    };

    #endregion

    #region members

    /// <summary>
    /// The main puzzle master. Used for updating the light indicators
    /// </summary>
    public PuzzleGateLock PuzzleMaster;

    /// <summary>
    /// The current rotation from the starting point.
    /// </summary>
    protected int Rotation = 0;

    /// <summary>
    /// When rotating this part, we don't want to show the wrong tubes being open
    /// </summary>
    protected bool rotating = false;

    /// <summary>
    /// Current rotation (float for animating the rotation)
    /// </summary>
    protected float currentRotation;

    /// <summary>
    /// The target rotation (in integers);
    /// </summary>
    protected float targetRotation;

    /// <summary>
    /// Each part contains 6 cable connections, to the left and right
    /// </summary>
    public CableType[] Cables = new CableType[6];

    /// <summary>
    /// Calculates the result for the open sides. The left sides doesn't alter anything on the output, only the connection lights count.
    /// </summary>
    public CableType[] CableResults = new CableType[6];


    #endregion
    #region accessors

    /// <summary>
    /// Gets the result for the given cable connection.
    /// </summary>
    /// <returns>The result.</returns>
    /// <param name="side">Side (right hand side only, 0-5)</param>
    public CableType GetResult(int side)
    {
        // Mid-turn every side reports None, so no light sees a half-turned piece.
        if (rotating)
            return CableType.None;

        // Rotation counts 60° steps and is expected in 0..6; side is 0..5. Example: Rotation 2,
        // side 5 gives r = 4 and s = 9 - 6 = 3, so Cables[3] is used. Rotation 0 or 6 gives s =
        // side.
        int r = 6 - Rotation;
        if (r == 6)
            r = 0;

        int s = r + side;
        if (s > 5)
            s -= 6;

        return Cables[s];
    }

    #endregion

    #region overridden methods
    /// <summary>
    /// Rotate to the next step.
    /// </summary>
    /// <param name="sprite">Sprite.</param>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        // Clicks are ignored mid-turn and after the win, so Rotation never runs ahead of the
        // animation.
        if (this.rotating || this.PuzzleMaster.Finished)
            return;

        // Each click turns two steps (120°). The sequence is 0, 2, 4, 6, then 8 becomes 2. At that
        // wrap, currentRotation goes from 360 to 0, which is the same angle, so the animation
        // stays seamless.
        Rotation += 2;

        if (Rotation >= 7)
        {
            Rotation -= 6;

            currentRotation = 0;
        }

        // Degrees, e.g. Rotation 4 gives 240.
        targetRotation = Rotation * 60;

        rotating = true;
        SoundManager.PlaySound(this.PuzzleMaster.PieceTurnedSound);

    }

    #endregion


    #region public methods

    /// <summary>
    /// Saves the state.
    /// </summary>
    /// <param name="holder">Holder.</param>
    public void SaveState(XMLNode holder)
    {
        // The node is keyed by the game object name, so pieces need distinct names. Otherwise each
        // load finds the first piece's node.
        XMLNode n = holder.AddNode(name);

        n.AddInt("Rotation", Rotation);
    }

    /// <summary>
    /// Load from the given xmlnode.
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
       
		// A missing value loads 0. The angle is set directly, with no animation.
		Rotation = n.FindIntValue("Rotation", 0);
		currentRotation = Rotation * 60;
		myTrans.localEulerAngles = new Vector3(0, 0, -currentRotation);
    }

    /// <summary>
    /// Resets the piece to the start position
    /// </summary>
    public void ResetPiece()
    {
        Rotation = 0;
        rotating = false;
        currentRotation = 0;
        myTrans.localEulerAngles = new Vector3 (0, 0, 0);
    }

    #endregion
    #region base class overrides
    /// <summary>
    /// we need to animate the rotation. and when reaching target rotation, update results.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (rotating)
        {
            // 240° per second, so one 120° click takes 0.5 s.
            currentRotation += Time.deltaTime * 240;

            if (currentRotation > targetRotation)
            {
                // Overshoot is clamped to the target. rotating is cleared before the results loop,
                // because GetResult returns None while rotating.
                currentRotation = targetRotation;
                rotating = false;

                //Calc new result
                for (int i = 0; i < 6; i++)
                    CableResults[i] = GetResult(i);

                // Called after CableResults is filled, so the lights see the new results.
                PuzzleMaster.PuzzleUpdated();

            }

            myTrans.localEulerAngles = new Vector3(0, 0, -currentRotation);
        }

    }
    #endregion

}
