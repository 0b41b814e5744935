/*
 * Shows or hides a line between two clue board items: a rough connection is visible until both
 * ends are Final, a normal one only once they are.
 */
using UnityEngine;

public class ClueBoardConnection : ScreenObject
{
	public ClueBoardItem SourceClue;
	public ClueBoardItem TargetClue;
	
	public bool RoughConnection;
	
	/// <summary>
	/// Start first applies the visibility for ends that are not yet Final.
	/// </summary>
	protected override void Start()
	{
		if (RoughConnection)
		{
			this.gameObject.SetActive(true);
		}
		else
		{
			this.gameObject.SetActive(false);
		}
		CheckState(); // the board may have checked it before this Start ran (Start waits while inactive)
	}
	
	public void CheckState()
	{
		// A missing end counts as Final, so a connection with neither clue set is treated as
		// complete.
		bool finalState = true;
		if (SourceClue != null && SourceClue.Status != ClueBoardItem.ClueItemStatus.Final)
		{
			finalState = false;
		}
		if (TargetClue != null && TargetClue.Status != ClueBoardItem.ClueItemStatus.Final)
		{
			finalState = false;
		}

        if (finalState)
        {
            if (RoughConnection)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
				this.gameObject.SetActive(true);
            }
        }
        else
        {
            if (RoughConnection)
            {
				this.gameObject.SetActive(true);
            }
            else
            {
				this.gameObject.SetActive(false);
            }
        }
	}
}
