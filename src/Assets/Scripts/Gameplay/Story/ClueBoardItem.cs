using UnityEngine;

/// <summary>
/// The place of one clue on the clue board. It turns Final once its clue is placed
/// (script command PlaceClue) and reports that to the board. While the mouse is over
/// it, it shows its header in the board's label.
/// </summary>
public class ClueBoardItem : ScreenObject
{
	public enum ClueItemStatus
	{
		Empty,
		Final
	}

	public string ClueID = string.Empty;
	public bool IsFinalClue;

	[HideInInspector]
	public ClueItemStatus Status;

	[HideInInspector]
	public ClueBoard ClueMaster;

	// Localized texts, set by the scripts (SetClueHeader, SetClueText, SetClueText2)
	[HideInInspector]
	public string ClueHeader;
	[HideInInspector]
	public string ClueText;
	[HideInInspector]
	public string ClueText2;

	/// <summary>
	/// Takes the status from the player's clues: Final when the clue is placed.
	/// The final clue is never set back, as the board sets it Final when it is complete.
	/// </summary>
	public void UpdateSourceStatus()
	{
		if (string.IsNullOrEmpty(ClueID))
		{
			return;
		}

		if (GameMaster.CluePlaced(ClueID))
		{
			Status = ClueItemStatus.Final;
		}
		else if (!IsFinalClue)
		{
			Status = ClueItemStatus.Empty;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		UpdateSourceStatus();
	}

	protected override void Update()
	{
		base.Update();

		if (Status != ClueItemStatus.Final && !string.IsNullOrEmpty(ClueID) && GameMaster.CluePlaced(ClueID))
		{
			Status = ClueItemStatus.Final;
			if (ClueMaster != null)
			{
				ClueMaster.ClueUpdated(this);
			}
		}
	}

	// A held clue used on the item goes to the script's "OnClue $par1" event (the compiler checks its keys as clues)
	public override void OnItemUse(string item)
	{
		if (CustomScript != null && CustomScript.HasEvent("OnClue", false, true))
		{
			CustomScript.FireEvent("OnClue", item);
			return;
		}
		base.OnItemUse(item);
	}

	// After ClueBoard.Update, which clears the label every frame
	private void LateUpdate()
	{
		if (!MouseHovering || ClueMaster == null)
		{
			return;
		}

		string text = ClueText;
		if (!string.IsNullOrEmpty(ClueText2))
		{
			text = string.IsNullOrEmpty(text) ? ClueText2 : text + "\n" + ClueText2;
		}
		ClueMaster.SetClueLabel(ClueHeader, text, GameMaster.Instance.ScreenMouseX, GameMaster.Instance.ScreenMouseY);
	}
}
