/*
 * Draws an IMGUI developer menu that the backquote key toggles, but only in debug builds, in the
 * editor, or when "-dev" is the first command-line argument. OnGUI shows an FPS label and a DBG
 * button; pressing the button sets dbgMenuActive, and from then on DrawDebugMenu draws the page
 * chosen by dbgState on each GUI pass. Most actions are forwarded to GameMaster, and destructive
 * ones ask for confirmation through a HudMessage callback. DBG_Init fills the item, trigger and
 * clue arrays in Awake, and the pages read those arrays.
 */
using UnityEngine;
using System;

public class IngameDebug : MonoBehaviour {

	public GUISkin GUISKIN;
	/// <summary>
	/// Toggled by Update; while false, OnGUI draws nothing from this component.
	/// </summary>
	private bool debugGUIEnabled = false;
	private bool allowDebug = false;

	private bool dbgMenuActive;
	/// <summary>
	/// Selects which page DrawDebugMenu draws. CloseDebug leaves it unchanged, so reopening the
	/// menu returns to the last page unless the caller reset it to Main.
	/// </summary>
	private debugMenuState dbgState;

	protected enum debugMenuState {
		Main,
		ItemAdd,
		ItemRemove,
		Clues,
		Triggers,
		Chapter,
		Locations,
		ChapterSelect
	}

	/// <summary>
	/// Set to true on every pass that draws the menu and cleared only by CloseDebug.
	/// </summary>
	public bool blockInput = false;

	public string[] AllValidItems;
	public string[] AllTriggers;
	/// <summary>
	/// Has the same length as AllTriggers and is rebuilt as "name(ON)" or "name(OFF)" each time the
	/// Triggers page draws.
	/// </summary>
	public string[] TriggersTexts;

	protected string [] LocationNames = new string[] {
		"001_Platform",
		"002_MailCart1",
		"003_MailCart2",
		"004_Out_of_Train",
		"005_Compartments1",
		"006_Compartments2",
		"007_Compartments3",
		"008_Compartments4",
		"009_RestCar1",
		"010_RestCar2",
		"011_Paris1",
		"012_Paris2",
		"013_Boulevard",
		"014_Reception",
		"015_Hallway",
		"016_HotelRoom",
		"017_Garden",
		"018_SHack",
		"019_GalleryFront",
		"020_GalleryGatehouse",
		"021_GalleryRepository",
		"022_EntertainmentCar",
		"023_CloakRoom",
		"024_SleepingCar",
		"025_SleepingCar2",
		"026_OnTheRoof",
		"027_SleepingCarRoof",
		"028_MaintenanceShaft",
		"029_ObservationRoof",
		"030_ObservationPlatform",
		"031_ObservationCar",
		"032_Tunnel",
		"033_Hill",
		"034_DeerStand",
		"035_ReadingCar",
		"036_ApartmentCar",
		"037_ServiceRoom",
		"038_Apartment",
		"039_Bathroom",
		"040_SleepingCarCompartment",
		"041_Budapest",
		"042_BudapestStation",
		"043_SideStreet",
		"044_Hotel",
		"045_HotelCorridor",
		"046_Room101",
		"047_Room102",
		"048_IrishBar",
		"049_Kitchen",
		"050_Hole",
		"051_Tunnel",
		"052_Bank",
		"016_HotelRoomEpilogue",
		"053_DiningCar1",
		"054_DiningCar2",
		"055_ServiceCar",
		"055_ServiceCarZoom",
		"056_CoalWagon",
		"057_Locomotive"
	};
	
	private Vector2 itemScroll = new Vector2();
	private Vector2 triggerScroll = new Vector2();
	private Vector2 locScroll = new Vector2();

    /// <summary>
    /// The button index is passed straight to GameMaster.Instance.DBG_ChapterLoad, so the order of
    /// these labels must match the save points that method expects.
    /// </summary>
    private string[] ChapterSavePoints = new string[]
    {
        "Chap1 start",
        "Chap1 finish",
        "Chap2 start"
    };
	
	private void Awake() {
		//Enable debug if in debug build or in the editor
		allowDebug = UnityEngine.Debug.isDebugBuild || Application.isEditor;
        //Override if we have the -dev argument
        try
        {
            string[] args = System.Environment.GetCommandLineArgs();
            if (args.Length > 1 && args[1] == "-dev")
            {
                UnityEngine.Debug.Log("DEVELOPER MODE ACTIVATED!");
                allowDebug = true;
            }
        }
        catch(Exception e)
        {
            UnityEngine.Debug.LogError("Command line arguments failed!" + e.Message);
        }
		
		DBG_Init();
	}
	
	private void Update() {
		// Only the visibility flag is flipped here; whether the full menu or just the DBG button
		// shows still depends on dbgMenuActive.
		if (allowDebug == true && Input.GetKeyDown(KeyCode.BackQuote)==true) {
            debugGUIEnabled = !debugGUIEnabled;
		}
		
		
	}
	
	/// <summary>
	/// Returns to the small DBG button but keeps dbgState and the scroll positions.
	/// </summary>
	private void CloseDebug() {
		blockInput = false;
		dbgMenuActive = false;
	}
	
	private void DBG_Init() {
		AllValidItems = TortadexProjectSettings.GetAllValidItems();
		AllTriggers = TortadexProjectSettings.GetAllTriggers();
		TriggersTexts = new string[AllTriggers.Length];
		
		
		// Sorted so the Add item grid is alphabetical.
		System.Collections.Generic.List<string> sortable = new System.Collections.Generic.List<string>(AllValidItems);
		sortable.Sort();
		AllValidItems = sortable.ToArray();
		
		
		string[] chaptersCoded = TortadexProjectSettings.GetChapterIDs();
		// Slot 0 holds "All" and the real chapter IDs are shifted up by one. With 3 chapter IDs
		// the array has length 4, and index 2 holds chaptersCoded[1].
		DBGclueChapters = new string[chaptersCoded.Length+1];
		DBGclueChapters[0] = "All";
		for(int i=0;i< chaptersCoded.Length;i++) {
			DBGclueChapters[i+1] = chaptersCoded[i];
		}
		DBGallClues = TortadexProjectSettings.GetAllValidClues();
	}

    private int chapterJumpIndex = 0;
    private void ChapterJump(int idx)
    {
        // The confirm callback reads this field, not idx, when the player answers, after the menu
        // has already closed.
        chapterJumpIndex = idx;
        HudMessage.ShowMessage("Debug", "Chapter jump to " + ChapterSavePoints[idx] + "?",
            (mes, rval) =>
            {
                // Only OK loads the save point; any other answer leaves the game as it was.
                if (rval == HudMessage.MessageType.OK)
                {
                    UnityEngine.Debug.Log("Chapter jump to " + ChapterSavePoints[chapterJumpIndex]);
                    GameMaster.Instance.DBG_ChapterLoad(chapterJumpIndex);
                }
            },
            messageType: HudMessage.MessageType.OKCANCEL);
        dbgState = debugMenuState.Main;
        CloseDebug();
    }
	
	protected string[] DBGclueChapters;
	protected string[] DBGallClues;
	
	protected int DBGselectedClueChapter=0;
	protected int DBGselectedChapter=0;

    /// <summary>
    /// Fixed 100x30 box in the top-left corner for the FPS label.
    /// </summary>
    private Rect FPSRect = new Rect(0, 0, 100, 30);

	/// <summary>
	/// Runs inside OnGUI, so it executes on every GUI event. Button results are acted on only in
	/// the pass where the click is reported. The area is half the screen wide, centred
	/// horizontally, and starts a quarter of the way down.
	/// </summary>
	private void DrawDebugMenu() {
		blockInput = true;
		GUILayout.BeginArea(new Rect(Screen.width*.25f,Screen.height*.25f,Screen.width*.5f,Screen.height*.7f),GUI.skin.box);
		GUILayout.Label("DEBUG MENU");
		
		if(dbgState == debugMenuState.ChapterSelect)
		{
            for (int i = 0; i < ChapterSavePoints.Length; i++)
            {
                if (GUILayout.Button(ChapterSavePoints[i]))
                {
                    ChapterJump(i);
                }
            }
            if (GUILayout.Button("Back"))
            {
                dbgState = debugMenuState.Main;
            }
		}
		else if(dbgState == debugMenuState.Locations)
		{
			
			locScroll = GUILayout.BeginScrollView(locScroll);
			
			// A selected index of -1 highlights nothing, so the grid behaves as a list of buttons
			// that returns a real index only on the pass it is clicked.
			int selection= GUILayout.SelectionGrid(-1,LocationNames, 2);
			if(selection != -1)
			{
				UnityEngine.Debug.Log("Teleporting to location " + LocationNames[selection]);
				dbgState = debugMenuState.Main;
				// The menu closes before the scene load starts.
				CloseDebug();
                GameMaster.LoadScene(LocationNames[selection],true);
			}
			
			GUILayout.EndScrollView();
			
			if(GUILayout.Button("Back"))
			{
				dbgState = debugMenuState.Main;
			}
		} 
		
		else if(dbgState == debugMenuState.Main) {
            if (GUILayout.Button("Force Save"))
            {
                GameMaster.UpdateSaveGame(true);
            }

            // Writes the toggle state straight back to GameMaster.HintCheat on every pass.
            GameMaster.HintCheat = GUILayout.Toggle(GameMaster.HintCheat, "Hint cheat");
			
			if(GUILayout.Button("Reset location")) {
				HudMessage.ShowMessage("Debug", "Do you want to reset the location?",
					(mes, rval) => {
						if (rval == HudMessage.MessageType.OK) {
							UnityEngine.Debug.Log("Reset location!");
							GameMaster.Instance.DBG_ResetLocation();
						}
					}, messageType: HudMessage.MessageType.OKCANCEL);
				// The menu closes as soon as the dialog opens; the reset itself runs only if the
				// player later answers OK.
				CloseDebug();
			}
			if(GUILayout.Button("Reset game")) {
				HudMessage.ShowMessage("Debug", "Do you want to reset the game?",
					(mes, rval) => {
						if (rval == HudMessage.MessageType.OK) {
							UnityEngine.Debug.Log("Reset game!");
							GameMaster.Instance.DBG_ResetGame();
						}
					}, messageType: HudMessage.MessageType.OKCANCEL);
				CloseDebug();
			}
            if (GUILayout.Button("Chapter jump"))
            {
                dbgState = debugMenuState.ChapterSelect;
            }
			if(GUILayout.Button("Clear Inventory")) {
				HudMessage.ShowMessage("Debug", "Do you want to clear the inventory?",
					(mes, rval) => {
						if (rval == HudMessage.MessageType.OK) {
							UnityEngine.Debug.Log("Inventory clear!");
							// The inventory is cleared first, then the inventory display is
							// refreshed, and then any held item is dropped.
							GameMaster.Instance.Inventory.Clear();
							GameMaster.Instance.UpdateInventory(false);
							GameMaster.Instance.ClearHeldItem(false);
						}
					}, messageType: HudMessage.MessageType.OKCANCEL);
                CloseDebug();
			}
			if(GUILayout.Button("Add item")) {
				dbgState = debugMenuState.ItemAdd;
				
			}
			if(GUILayout.Button("Remove Item")) {
				dbgState = debugMenuState.ItemRemove;
				itemScroll = new Vector2();
			}
			
			if(GUILayout.Button("Trigger")) {
				dbgState = debugMenuState.Triggers;
				itemScroll = new Vector2();
			}
			
			if(GUILayout.Button("Clues")) {
				dbgState = debugMenuState.Clues;
				itemScroll = new Vector2();
			}
			
			if(GUILayout.Button("Teleport")) {
				dbgState = debugMenuState.Locations;
				
			}
			
			if(GUILayout.Button("Chapters")) {
				dbgState = debugMenuState.Chapter;
				
				
				// Preselects the button that matches the current chapter. If nothing matches, the
				// previous DBGselectedChapter is kept.
				for(int i=0;i<DBGclueChapters.Length;i++) {
					if(GameMaster.CurrentChapter == DBGclueChapters[i]) {
						DBGselectedChapter = i;
						break;
					}
				}
				
			}
		} else if(dbgState == debugMenuState.Chapter) {
			GUILayout.Label("CHAPTERS");
			GUILayout.Label("Note: Only chapter setting changes here!");
			
			int selection = GUILayout.SelectionGrid(DBGselectedChapter,DBGclueChapters, 4);
			
			// SetChapter is called only when the selection changes, not on every pass.
			if(selection != DBGselectedChapter) {
				DBGselectedChapter = selection;
				GameMaster.SetChapter(DBGclueChapters[selection],null);
			}
			
			if(GUILayout.Button("Back")) {
				dbgState = debugMenuState.Main;
			}
			
		} else if(dbgState == debugMenuState.Clues) {
			GUILayout.Label("CLUES");
			GUILayout.Label("CHAPTER:");
			
			DBGselectedClueChapter = GUILayout.SelectionGrid(DBGselectedClueChapter,DBGclueChapters, 4);
			
			itemScroll = GUILayout.BeginScrollView(itemScroll);
			foreach(string str in DBGallClues) {
				// Index 0 ("All") shows every clue; any other index shows only clues whose chapter
				// equals that entry.
				if(DBGselectedClueChapter > 0 && TortadexProjectSettings.GetClueChapter(str) != DBGclueChapters[DBGselectedClueChapter])
					continue;
				
				bool before = GameMaster.HasClue(str);
				bool after = GUILayout.Toggle(before,str);
				
				// Comparing the state before and after the toggle means AddClue or RemoveClue runs
				// only on an actual click.
				if(after && !before) {
					GameMaster.AddClue(str,false);
				} else if(!after && before) {
					GameMaster.RemoveClue(str);
				}
				
			}
			GUILayout.EndScrollView();
			
			
			if(GUILayout.Button("Back")) {
				dbgState = debugMenuState.Main;
			}
		} else if(dbgState == debugMenuState.Triggers) {
			triggerScroll = GUILayout.BeginScrollView(triggerScroll);
			
			for(int i=0;i<TriggersTexts.Length;i++) {
				// The labels are recomputed on every pass, so ON and OFF always reflect the
				// current trigger state.
				TriggersTexts[i] = AllTriggers[i] + (GameMaster.EvalTrigger(AllTriggers[i]) ? "(ON)":"(OFF)");
			}
			int selection = GUILayout.SelectionGrid(-1,TriggersTexts, 2);
			
			if(selection != -1) {
				// The clicked trigger is set to the opposite of its current value.
				GameMaster.SetTrigger(AllTriggers[selection],!GameMaster.EvalTrigger(AllTriggers[selection]));
			}
			
			GUILayout.EndScrollView();
			
			
			if(GUILayout.Button("Back")) {
				dbgState = debugMenuState.Main;
			}
		} else if(dbgState == debugMenuState.ItemAdd) {
			GUILayout.Label("Choose item to add");
			itemScroll = GUILayout.BeginScrollView(itemScroll);
			
			int selection = GUILayout.SelectionGrid(-1,AllValidItems, 2);
			
			if(selection != -1) {
				dbgState = debugMenuState.Main;
				GameMaster.PickItem(AllValidItems[selection]);
				CloseDebug();
			}
			
			GUILayout.EndScrollView();
			
			if(GUILayout.Button("Back")) {
				dbgState = debugMenuState.Main;
			}
			
		} else if(dbgState == debugMenuState.ItemRemove) {
			GUILayout.Label("Choose item to remove");
			itemScroll = GUILayout.BeginScrollView(itemScroll);
			
			for(int i=0;i< GameMaster.Instance.Inventory.Items.Count;i++)
			{
				var item = GameMaster.Instance.Inventory.Items[i];
				string name = item.ItemText;
				if(GUILayout.Button(name)) {
					// Removes the item by its data ID, passing int.MaxValue, the largest int, as
					// the amount.
					GameMaster.RemoveItem(GameMaster.Instance.Inventory.Items[i].Data.ID, int.MaxValue);
					dbgState = debugMenuState.Main;
					CloseDebug();
				}
			}
			
			GUILayout.EndScrollView();
			
			if(GUILayout.Button("Back")) {
				dbgState = debugMenuState.Main;
			}
			
		}
		
		// Shown beneath every page.
		if(GUILayout.Button("Close debug")) {
			CloseDebug();
		}
		
		GUILayout.EndArea();
	}
		
	
	private void OnGUI() {
		
		GUI.skin = GUISKIN;
		
		if(debugGUIEnabled) {
            // The cast truncates the value, so 59.8 FPS is shown as 59.
            GUI.Label(FPSRect, "FPS: " + ((int)GameMaster.Instance.FPS).ToString());

            if (dbgMenuActive)
                DrawDebugMenu();
            else
            {
                // A 70x70 button anchored to the top-right corner opens the full menu.
                if (GUI.Button(new Rect(Screen.width - 70, 0, 70, 70), "DBG"))
                {
                    dbgMenuActive = true;
                }
            }
		}
	}
}
