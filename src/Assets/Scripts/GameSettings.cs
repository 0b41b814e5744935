/*
 * Keeps the game's options behind one static class: difficulty is stored here, WideScreen is a
 * plain stored property, and the other options forward to the static state of the movie player,
 * mouse cursor, tutorial window, music and sound managers, the Unity Screen and the adventure HUD.
 * LoadSettings reads on/off options from whether a named child node exists. SaveSettings writes a
 * child node only for options that are on, so an option with no node comes back as off. Volumes
 * and difficulty are stored as values. InventoryLocked goes through
 * GameMaster.Instance.AdventureHUD, so defaults, load and save need that HUD to exist.
 */
using UnityEngine;

public class GameSettings 
{
	public enum DifficultyType : int
	{
		Casual = 0, 
		Normal, 
		Expert
	}
		
	protected static DifficultyType _difficulty = DifficultyType.Casual;
	public static DifficultyType Difficulty
	{
		get { return _difficulty; }
		set { _difficulty = value; }
	}
	
	/// <summary>
	/// Gives the text key for the current difficulty. Normal maps to the "Advanced" key. A value
	/// outside the enum falls into default and gets the Casual key.
	/// </summary>
	public static string DifficultyLocalizedID
	{
		get 
		{
			switch (_difficulty)
			{
			default:
			case DifficultyType.Casual:
				return "INGAME_Difficulty_Casual";				
			case DifficultyType.Expert:
				return "INGAME_Difficulty_Expert";
			case DifficultyType.Normal:
				return "INGAME_Difficulty_Advanced";
			}
		}
	}

	/// <summary>
	/// Cycles Casual → Normal → Expert → Casual. A value outside the enum falls into default and
	/// becomes Normal.
	/// </summary>
	public static void SwitchDifficulty()
	{
		switch (_difficulty)
		{
		default:
		case DifficultyType.Casual:
			Difficulty = DifficultyType.Normal;
			break;
		case DifficultyType.Normal:
			Difficulty = DifficultyType.Expert;
			break;
		case DifficultyType.Expert:
			Difficulty = DifficultyType.Casual;		
			break;
		}
	}

	
	public static bool Subtitles
	{
		get { return FSMoviePlayer.ShowSubtitles; }
		set { FSMoviePlayer.ShowSubtitles = value; }
	}
	
	public static bool CustomCursor
	{
		get { return MouseCursor.CustomCursor; }
		set { MouseCursor.CustomCursor = value; }
	}
	
	public static bool FullScreen
	{
		get { return Screen.fullScreen; }
		set 
		{ 
			// Going from windowed to full screen resizes to Screen.currentResolution. Leaving full
			// screen, or setting the value it already has, only sets the flag.
			if (!Screen.fullScreen && value)
			{
				Resolution res = Screen.currentResolution;
				Screen.SetResolution(res.width, res.height, true);
			}
			else
				Screen.fullScreen = value;
		}
	}
	

	public static bool WideScreen { get; set; }
	
	public static bool TutorialEnabled
	{
		get { return TutorialWindow.TutorialEnabled; }
		set { TutorialWindow.TutorialEnabled = value; }
	}

	public static bool InventoryLocked
	{
		get { return GameMaster.Instance.AdventureHUD.HudLocked; }
		set { GameMaster.Instance.AdventureHUD.HudLocked = value; }
	}
	
	public static float MusicVolume 
	{
		get { return MusicManager.MusicVolume; }
		set { MusicManager.MusicVolume = value; }
	}

	public static float SoundsVolume
	{
		get { return SoundManager.Volume; }
		set { SoundManager.Volume = value; }
	}

	/// <summary>
	/// Difficulty, FullScreen and WideScreen are left as they are. The volumes match the fallbacks
	/// that LoadSettings uses.
	/// </summary>
	public static void SetToDefault()
	{ 
		InventoryLocked = false;
		Subtitles = true;
		CustomCursor = true;
		
		SoundsVolume = 1f;
		MusicVolume = 0.6f;
		
		TutorialEnabled = true;
	}
	
	/// <summary>
	/// An on/off option is true only if its node exists, so settings saved while an option was off
	/// bring it back as off. Volumes that are not present fall back to 0.6 for music and 1 for
	/// sounds.
	/// </summary>
	public static void LoadSettings(XMLNode settings)
	{  
		FullScreen = settings.FindNode("Fullscreen") != null;
		InventoryLocked = settings.FindNode("HudLocked") != null;
		TutorialEnabled = settings.FindNode("TutorialEnabled") != null;
		WideScreen = settings.FindNode("Widescreen") != null;
		
		Subtitles = settings.FindNode("Subtitles") != null;
		CustomCursor = settings.FindNode("CustomCursor") != null;
		
		MusicVolume = settings.FindFloatValue("MusicVolume", 0.6f);
		SoundsVolume = settings.FindFloatValue("SoundsVolume", 1f);
		
		// Only "Normal" and "Expert" are recognised; a missing or unknown string gives Casual.
		string difkey = settings.FindValue("Difficulty");

		switch (difkey)
		{
		case "Normal":
			Difficulty = DifficultyType.Normal;
			break;
		case "Expert":
			Difficulty = DifficultyType.Expert;
			break;
		default:
		case "Casual":
			Difficulty = DifficultyType.Casual;
			break;
		}

	}

	/// <summary>
	/// True when the current difficulty is lower than dif. For example, dif Expert with Normal
	/// current gives true, and dif Normal with Normal current gives false. Casual always gives
	/// false, and a value outside the enum gives true.
	/// </summary>
	public static bool DifficultyCheck(DifficultyType dif)
	{
		switch (dif)
		{
		case DifficultyType.Casual:
			return false;
		case DifficultyType.Normal:
			return Difficulty == DifficultyType.Casual;
		case DifficultyType.Expert:
			return Difficulty != DifficultyType.Expert;
		}
		return true;
	}	
	
	public static void SaveSettings(XMLNode holder)
	{
		// Deleting first stops flag nodes from an earlier save from surviving. A leftover node
		// would switch that option back on at the next load.
		holder.DeleteNode("Settings");
		XMLNode settings = holder.FindOrCreateNode("Settings");
		
		 
		if (InventoryLocked)
			settings.AddNode("HudLocked");
	
		if (WideScreen)
			settings.AddNode("Widescreen");

		if (FullScreen)
			settings.AddNode("Fullscreen");
		

		if (Subtitles)
			settings.AddNode("Subtitles");
			
		if (CustomCursor)
			settings.AddNode("CustomCursor");
		 
		
		if (TutorialEnabled)
			settings.AddNode("TutorialEnabled");		

		settings.AddFloat("MusicVolume", MusicVolume);
		settings.AddFloat("SoundsVolume", SoundsVolume);	
		
		string dif;
		// These strings must match the cases that LoadSettings parses.
		switch (Difficulty)
		{
		default:
		case DifficultyType.Casual:
			dif = "Casual";
			break;
		case DifficultyType.Expert:
			dif = "Expert";
			break;
		case DifficultyType.Normal:
			dif = "Normal";
			break;
		}
		settings.AddString("Difficulty", dif);
	}	
}
