/*
 * Runs a modal dialog for choosing the game difficulty with three mutually exclusive buttons and a
 * description text. A difficulty button calls SelectDiff, which writes the choice straight into
 * GameSettings.Difficulty, highlights the matching button and caption, and builds the description
 * from four localized lines. Show enables the dialog and re-syncs it to the current setting.
 * Close, Cancel and OK hide it and report through OnCloseDialogue, with true only for OK.
 */
using UnityEngine;

public class DifficultyDialogue : ScreenObject
{
	public ScreenButton Casual;
	public ScreenButton Advanced;
	public ScreenButton Expert;
	public ScreenButton CloseButton;
	
	public ScreenButton OkButton;
	public ScreenButton CancelButton;
	
	public ScreenText CasDesc;
	public ScreenText AdvDesc;
	public ScreenText ExpDesc;
	
	public ScreenText Description;
	
	/// <summary>
	/// Receives true when the dialog was closed with OK, false for Close or Cancel.
	/// </summary>
	public delegate void DiffCalback(bool result);
	public DiffCalback OnCloseDialogue;
	
	
	protected Color WhiteCol;
	protected Color GrayCol;
	
	protected override void Awake()
	{
		WhiteCol = Color.white;
		GrayCol = Color.gray;
		
		base.Awake ();
		
		// Close and Cancel both report false; only OK reports true.
		CloseButton.UserClick = (x) => Close();
		CancelButton.UserClick = (x) => Close();
		OkButton.UserClick = (x) => Close(true);
		
		// The Advanced button maps to DifficultyType.Normal.
		Advanced.UserClick = (x) => SelectDiff(GameSettings.DifficultyType.Normal);
		Casual.UserClick = (x) => SelectDiff(GameSettings.DifficultyType.Casual);
		Expert.UserClick = (x) => SelectDiff(GameSettings.DifficultyType.Expert);
	}
	
	/// <summary>
	/// The setting is written at once, so a later Cancel or Close does not restore the earlier
	/// difficulty.
	/// </summary>
	private void SelectDiff(GameSettings.DifficultyType dif)
	{
		GameSettings.Difficulty = dif;
		
		string id = "INGAME_Difficulty_";
		
		switch (dif)
		{
			case GameSettings.DifficultyType.Casual:
				CasDesc.TextColor = WhiteCol;
				AdvDesc.TextColor = GrayCol;
				ExpDesc.TextColor = GrayCol;
				Casual.IsPressed = true;
				Advanced.IsPressed = false;
				Expert.IsPressed = false;
				id += "Casual";
				break;
			case GameSettings.DifficultyType.Expert:
				CasDesc.TextColor = GrayCol;
				AdvDesc.TextColor = GrayCol;
				ExpDesc.TextColor = WhiteCol;
				Casual.IsPressed = false;
				Advanced.IsPressed = false;
				Expert.IsPressed = true;
				id += "Expert";
				break;
			case GameSettings.DifficultyType.Normal:
				CasDesc.TextColor = GrayCol;
				AdvDesc.TextColor = WhiteCol;
				ExpDesc.TextColor = GrayCol;
				Casual.IsPressed = false;
				Advanced.IsPressed = true;
				Expert.IsPressed = false;
				id += "Advanced";
				break;
		}
		
		// Builds keys such as INGAME_Difficulty_Expert_Description1 through ..._Description4.
		id += "_Description";
		
		string desc = string.Empty;
		// Exactly four lines (i = 1 to 4), each followed by a newline.
		for (int i = 1; i<5; i++)
		{
			string cid = id + i.ToString();
			desc += TextBase.GetText(cid) + "\n";
		}
		
		Description.Text = desc;
	}
	
	public void Show()
	{
		IsEnabled = true;
		SelectDiff(GameSettings.Difficulty);
	}
	
	private void Close(bool result = false)
	{
		IsEnabled = false;
		if (OnCloseDialogue != null)
		{
			OnCloseDialogue(result);
		}
	}
	
	/// <summary>
	/// The dialog starts hidden after base setup and only appears through Show.
	/// </summary>
	protected override void Start()
	{
		base.Start ();
		IsEnabled = false;
	}
}
