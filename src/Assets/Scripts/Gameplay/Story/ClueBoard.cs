/*
 * Drives a clue board scene: at Awake it gathers every ClueBoardItem and ClueBoardConnection in
 * the scene, and ClueUpdated re-evaluates all of them and completes the board once every other
 * clue is Final. It also places and toggles a single hover label.
 */
using UnityEngine;

public class ClueBoard : MonoBehaviour
{
    [HideInInspector] public string ChapterID;
    
	public ScreenObject LabelObject;
	public ScreenText LabelObjectText;
	ClueBoardItem[] AllClueItems;
	ClueBoardConnection[] AllConnections;
	
	
	void Awake()
	{
		AllClueItems = FindObjectsOfType(typeof(ClueBoardItem)) as ClueBoardItem[];
		foreach (var clue in AllClueItems)
		{
			clue.ClueMaster = this;
		}
		
		AllConnections = FindObjectsOfType(typeof(ClueBoardConnection)) as ClueBoardConnection[];
		LabelObject.IsEnabled = false;
		// Current points at the most recently awakened board.
		Current = this;
	}
    
	public static ClueBoard Current;
	
	/// <summary>
	/// Hints the first item that is not yet Final and whose clue the player holds; returns false
	/// when no item qualifies.
	/// </summary>
	public bool ShowHint()
	{
		foreach (var item in AllClueItems)
		{
			if (item.Status == ClueBoardItem.ClueItemStatus.Final)
			{
				continue;
			}
			
			if (GameMaster.HasClue(item.ClueID))
			{
				GameMaster.ShowHintOnObject(item, item.ClueID);
				return true;
			}
		}
		
		return false;
	}
	
	public void ClueUpdated(ClueBoardItem updatedClue)
	{
		ClueBoardItem finalClue = null;
		int numFound = 0;
		
		foreach (var clue in AllClueItems)
		{
			if (clue.IsFinalClue)
			{
				finalClue = clue;
			}
			if (clue.Status == ClueBoardItem.ClueItemStatus.Final)
			{
				numFound++;
			}
			
			clue.UpdateSourceStatus();
		}
		
		// The board completes when all items but one are Final, e.g. 6 items with 5 Final; the
		// status check below stops OnClueboardFinish from firing twice.
		if (numFound == AllClueItems.Length - 1)
		{
			if (finalClue != null)
			{
				if (finalClue.Status != ClueBoardItem.ClueItemStatus.Final)
				{
					finalClue.Status = ClueBoardItem.ClueItemStatus.Final;
					if (finalClue.CustomScript != null)
					{
						finalClue.CustomScript.FireEvent("OnClueboardFinish");
					}
					else
					{
						GameMaster.ShowBlackBar("ERROR, NO FINAL CLUE SCRIPT!", null);
					}
				}
			}
			else
			{
				Debug.LogError("Can't find final!");
			}
		}
		
		foreach (var con in AllConnections)
		{
			con.CheckState();
		}
	}
	
	void Start()
	{
		ClueUpdated(null);
	}
	
	void Update()
	{
		// Each frame a null header hides the label and clears its stored text.
		SetClueLabel(null, null, 0, 0);
	}
	
	public void SetClueLabel(string header, string text, float x, float y)
	{	
		// Labels past x 1100 open to the left of the point: x 1200 becomes 800, x 500 becomes 570,
		// and y below 350 is raised to 350.
		if (x > 1100)
		{
			x -= 400;
		}
		else
		{
			x += 70;
		}
		
		if (y < 350)
		{
			y = 350;
		}

        if (string.IsNullOrEmpty(header))
		{
			LabelObject.IsEnabled = false;
			labelText = null;
			labeledClue = null;
		}
		else
		{
			LabelObject.IsEnabled = true;
            LabelObject.transform.position = new Vector3(x, y, 0);
			
			// Text is pushed to LabelObjectText only when the header changes.
			if (labeledClue != header)
			{
				labeledClue = header;
                labelText = header;
                LabelObjectText.Text = labelText;
			}
		}
	}
	
	private string labeledClue;
	private string labelText;
}
