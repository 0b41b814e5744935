/*
 * Builds a graph of hint locations from a text resource and walks it to choose the next hint to
 * show. HintParser turns an indented tree of lines into HintLocation objects keyed by ID, each
 * holding hintable actions, zoom transitions and direct transitions, any of which may be gated by
 * a tree of HintCondition objects. HintManager is a lazily created singleton that loads and
 * validates this data on first access, finds the current location from the open item scene, zoom
 * or loaded scene, and delegates to it. HintLocation.GetHint tries a fixed sequence of sources and
 * ends with a depth search guarded by wasTraversed flags, which HintManager.GetHint clears before
 * every search. Used action flags persist as semicolon-joined ID lists, one per location.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Hints
{
/// <summary>
/// Base of the condition tree; Enabled is evaluated against game state each time it is read, and
/// the shown CheckValidity overrides only log problems.
/// </summary>
public abstract class HintCondition
{
	public abstract bool Enabled { get; }
	public abstract void CheckValidity();
}

public class JoinedCondition : HintCondition
{
	/// <summary>
	/// False means AND; the parser never sets this field, so every JoinedCondition it builds is an
	/// AND.
	/// </summary>
	public bool OR;
	public List<HintCondition> Conditions = new List<HintCondition>();
	
	public JoinedCondition()
	{
		
	}
	
	public override void CheckValidity()
	{
		foreach (HintCondition cond in Conditions)
		{
			cond.CheckValidity();
		}
	}
	/// <summary>
	/// Short-circuits: OR stops at the first enabled child, AND at the first disabled one. With no
	/// children OR yields false and AND yields true, so an empty AND counts as satisfied.
	/// </summary>
	public override bool Enabled
	{
		get 
		{ 
			foreach (HintCondition cond in Conditions)
			{
				if (OR)
				{
					if (cond.Enabled)
						return true;					
				}
				else
				{
					if (!cond.Enabled)
						return false;
				}
			}
			
			if (OR)
				return false;
			
			return true;
		}
	}
	
	public void Add(HintCondition cond)
	{
		Conditions.Add(cond);
	}
}

public class NegatedHintCondition : HintCondition
{
	public HintCondition Condition;
	
	public NegatedHintCondition()
	{
		
	}
	
	public NegatedHintCondition(HintCondition cond)
	{
		Condition = cond;
	}
	
	public override bool Enabled
	{
		get 
		{
			// Requires Condition to be assigned; the parameterless constructor leaves it null.
			return !Condition.Enabled;
		}
	}
	
	public override void CheckValidity()
	{
		Condition.CheckValidity();
	}
}

public class ClueCondition : HintCondition
{
	public string ClueID;
	
	public ClueCondition(string clue)
	{
		ClueID = clue;
	}
	
	public override bool Enabled
	{
		get { return GameMaster.HasClue(ClueID); }
	}
	
	public override void CheckValidity()
	{
		if (!TortadexProjectSettings.IsValidClue(ClueID))
			Debug.LogError(ClueID + " is not valid clue!");
	}
}

public class DiaryCondition : HintCondition
{
	public string ClueID ;
	
	public DiaryCondition(string clue)
	{
		ClueID = clue;
	}
	
	public override bool Enabled
	{
		get { return GameMaster.HasDiaryEntry(ClueID); }
	}
	
	public override void CheckValidity()
	{
		if (!TortadexProjectSettings.IsValidDiaryEntry(ClueID))
			Debug.LogError(ClueID + " is not valid diary entry!");
	}
}

public class ItemCondition : HintCondition
{
	public string ItemID;
	/// <summary>
	/// Minimum quantity passed to GameMaster.HasItem; the parser always relies on the default of 1.
	/// </summary>
	public int Count;

	public ItemCondition(string id, int count = 1)
	{
		ItemID = id;
		Count = count;
	}
	
	public override bool Enabled
	{
		get { return GameMaster.HasItem(ItemID, Count); }
	}
	
	public override void CheckValidity()
	{
		if (!TortadexProjectSettings.IsValidInventoryItem(ItemID))
			Debug.LogError(ItemID + " is not valid item!");
	}
}

public class TriggerCondition : HintCondition
{
	public string TriggerID;
	
	public TriggerCondition()
	{
	}
	
	public TriggerCondition(string trigger)
	{
		TriggerID = trigger;
	}
	
	public override bool Enabled
	{
		get { return GameMaster.EvalTrigger(TriggerID); }
	}
	
	public override void CheckValidity()
	{
		if (!TortadexProjectSettings.IsTrigger(TriggerID))
			Debug.LogError(TriggerID + " is not valid item!");
	}
}

public class DependentAction : HintCondition
{
	public string ActionID;
	
	public DependentAction(string id)
	{
		ActionID = id;
	}
	
	protected HintableAction _action;
	
	/// <summary>
	/// Resolved by ID across all locations and cached; only a non-null result is kept, so a failed
	/// lookup is retried on the next read.
	/// </summary>
	public HintableAction Action
	{
		get 
		{ 
			if (_action == null)
				_action = HintManager.Instance.FindActionByID(ActionID);
			return _action; 
		}
	}
	
	public override bool Enabled
	{
		get { 
			// A missing action is logged and treated as satisfied, so it never blocks the
			// condition it belongs to.
			if (Action == null)
			{
				Debug.LogError(ActionID + " action not found!");
				return true;
			}
			return Action.WasUsed; 
		}
	}
	
	public override void CheckValidity()
	{
		// Sums matches over every location; keys are unique within one location, so a count above
		// 1 means the ID exists in several locations and FindActionByID returns only the first one
		// found.
		int identified = HintManager.Instance.HintActionIDCount(ActionID);
		switch (identified)
		{
		case 0:
			Debug.LogError(ActionID + " is not valid action ID");
			break;
		case 1:
			break;
		default:
			Debug.LogError(ActionID + " is dependent and is duplicated! Total count " + identified);
			break;
		}
		if (Action == null)
			Debug.LogError(ActionID + " is not valid action ID");
	}
}

public class HintLocation 
{
	public string ID;
	
	public string LocationName;
	public string ZoomName;
	/// <summary>
	/// Visited mark for GetStepsForHint; HintManager.GetHint clears it on every location before a
	/// search, and GetHint sets it on the starting location so the search cannot walk back into it.
	/// </summary>
	public bool wasTraversed;
	
	public List<HintTransition> Transitions = new List<HintTransition>();
	public List<HintTransition> Zooms = new List<HintTransition>();
	
	public Dictionary<string, HintableAction> Actions = new Dictionary<string, HintableAction>();
	
	public HintLocation(string id)
	{
		ID = id;

		// Splits IDs built by HintManager.LocationID; e.g. "Hall/Desk" gives LocationName "Hall"
		// and ZoomName "Desk". Segments after the second are dropped with a warning.
		if (id.Contains("/"))
		{
			string[] split = id.Split('/');
			LocationName = split[0];
			ZoomName = split[1];
			if (split.Length > 2)
			{
				Debug.LogWarning("Possibly wrong name " + id);
			}
		}
		else
		{
			LocationName = id;
		}
	}
	
	public bool IsZoom
	{
		get { return !string.IsNullOrEmpty(ZoomName); }
	}

	public bool IsItemLocation
	{
		get { return ID.StartsWith("Item_"); }
	}
	
	/// <summary>
	/// Returns true when something was shown. Branches that point elsewhere set ResetHintTimerOnUse
	/// to false first; the item-scene and zoom branches instead close the view and rerun
	/// HintManager.GetHint, which resolves the current location again.
	/// </summary>
	public bool GetHint()
	{
		HintableAction action = GetHintAction();
		
		if (action != null)
		{
			action.ShowHint();
			return true;
		}
		
		if (IsItemLocation)
		{
			GameMaster.ShowHintItemSceneClose();
			return HintManager.Instance.GetHint();
		}
		
		foreach (HintTransition zoom in Zooms)
		{
			if (!zoom.IsEnabled)
				continue;
			
			// HasHint(true) lets a zoom count when it, or a location one direct transition away
			// from it, has a hint.
			if (zoom.Location.HasHint(true))
			{
				GameMaster.ResetHintTimerOnUse = false;
				GameMaster.ShowHintZoomOpen(zoom.Location.ZoomName);
				return true;
			}
		}

		// Unassigned clues outrank inventory and walking hints, but not local actions or zooms.
		if (GameMaster.Instance.UnassignedClues > 0)
		{
			GameMaster.ResetHintTimerOnUse = false;
			GameMaster.ShowHintOnObject(GameMaster.Instance.ClueButton, null);
			return true;
		}
		
		// An inventory item with its own object scene is pointed at when the location named after
		// that scene has a hint.
		foreach (InventoryItemInstance inst in GameMaster.Instance.Inventory.Items)
		{
			if (inst.Data.ObjectScene != null)
			{
				HintLocation loc = HintManager.Instance.GetLocation(inst.Data.ObjectScene.name);
				if (loc == null)
				{
					Debug.LogError("item " + inst.ItemID + " is item scene but no location found!");
					continue;
				}
				if (loc.HasHint())
				{
					GameMaster.ResetHintTimerOnUse = false;
					GameMaster.ShowHintOnInventory(inst.ItemID);
					return true;
				}
			}
		}
		
		foreach (HintTransition direct in Transitions)
		{
			if (!direct.IsEnabled)
				continue;
			if (direct.Location.HasHint())
			{
				GameMaster.ResetHintTimerOnUse = false;
				GameMaster.ShowHintWalk(direct.Location.LocationName);
				return true;
			}
		}
		
		// No neighbour has a hint itself, so each enabled neighbour reports its step count to the
		// nearest hint and the smallest wins; e.g. A reports 3 and B reports 2, so the hint walks
		// to B. Equal counts keep the first found, because the test is strict.
		string leadToClosest = null;
		int closestSteps = int.MaxValue;
		wasTraversed = true;
		
		foreach (HintTransition trans in Transitions)
		{
			if (!trans.IsEnabled)
				continue;
			
			int steps = trans.Location.GetStepsForHint();
			if (steps != -1 && steps < closestSteps)
			{
				closestSteps = steps;
				leadToClosest = trans.Location.LocationName;
			}
		}
		
		if (leadToClosest != null)
		{
			GameMaster.ResetHintTimerOnUse = false;
			GameMaster.ShowHintWalk(leadToClosest);
			return true;
		}
		
		// Nothing reachable from inside a zoom: close it and search again from the enclosing view.
		if (IsZoom)
		{
			GameMaster.ShowHintZoomClose();
			return HintManager.Instance.GetHint();
		}

		return false;
	}

	/// <summary>
	/// Depth-first count of steps to a location with a hint, or -1 if none is reachable through
	/// enabled transitions into unvisited locations. A location with a hint returns 1, a neighbour
	/// of it 2, and so on; marks stay set for the whole search.
	/// </summary>
	protected int GetStepsForHint()
	{
		if (wasTraversed)
			return -1;
		wasTraversed = true;
		
		if (HasHint())
			return 1;

		int closestSteps = int.MaxValue;

		foreach (HintTransition trans in Transitions)
		{
			if (!trans.IsEnabled)
				continue;
			
			int steps = trans.Location.GetStepsForHint();
			if (steps != -1 && steps < closestSteps)
			{
				closestSteps = steps;
			}
		}

		// Every neighbour returned -1, or none was enabled.
		if (closestSteps == int.MaxValue)
			return -1;
		
		return closestSteps + 1;
	}

	/// <summary>
	/// Debug switch shared by all locations: when true, GetHintAction logs each action it returns.
	/// </summary>
	public static bool ReportFoundAction = false;
	
	/// <summary>
	/// Shows nothing and ignores voluntary actions. Zooms are searched recursively; direct
	/// neighbours are checked one level deep, including their zooms, only when the flag is set,
	/// since the nested calls pass no flag.
	/// </summary>
	public bool HasHint(bool checkDirectTransitionsToo = false)
	{
		HintableAction action = GetHintAction(false);
		
		if (action != null)
			return true;
		
		foreach (HintTransition zoom in Zooms)
		{
			if (!zoom.IsEnabled)
				continue;
			if (zoom.Location.HasHint())
			{
				return true;
			}
		}
		
		if (checkDirectTransitionsToo)
		{
			foreach (HintTransition direct in Transitions)
			{
				if (!direct.IsEnabled)
					continue;
				if (direct.Location.HasHint())
				{
					return true;
				}
			}
		}
		
		return false;
	}

	#region Actions
	
	/// <summary>
	/// Returns the first available action in dictionary enumeration order; passing false skips
	/// voluntary ones, so HasHint counts only non-voluntary actions while GetHint may show either
	/// kind.
	/// </summary>
	protected HintableAction GetHintAction(bool includingVoluntary = true)
	{
		foreach (KeyValuePair<string, HintableAction> act in Actions)
		{
			if (act.Value.IsAvailable)
			{
				if (!includingVoluntary && act.Value.Voluntary)
					continue;
				if (ReportFoundAction)
					Debug.Log("Hint action found: " + act.Value.ID);
				return act.Value;
			}
		}
		
		return null;
	}
	
	public void ReportAction(string action, bool doReset = false)
	{
		HintableAction act = GetByID(action);
		if (act == null)
		{
			Debug.LogError(action + "was not found in the location " + ID);
		}
		else
		{
			// Warns when the call would not change the flag, i.e. marking an already used action
			// or resetting an unused one; the flag is written either way.
			if ((act.WasUsed && !doReset) ||
			    (!act.WasUsed && doReset))
			{
				Debug.LogWarning(action + " was used repeatedly!"); 
			}
			
			act.WasUsed = !doReset;
		}
	}

	/// <summary>
	/// Dictionary keys are unique, so this is 0 or 1; HintManager sums it over all locations.
	/// </summary>
	public int HintActionIDCount(string id)
	{
		int count = 0;
		foreach (KeyValuePair<string, HintableAction> kvp in Actions)
		{
			if (kvp.Key == id)
				count++; 
		}
		return count;
	}
	
	public HintableAction GetByID(string id)
	{
		HintableAction hint = null;
		Actions.TryGetValue(id, out hint);
		return hint;
	}

	/// <summary>
	/// Reads the list SaveData writes; its trailing semicolon yields an empty entry that is
	/// skipped. Only sets flags to true, which is why HintManager.Load resets everything first.
	/// </summary>
	public void LoadSavedData(XMLNode node)
	{
		string hints = node.Content;

		string[] usedHints = hints.Split(';');
		
		foreach (string usedHint in usedHints)
		{
			if (string.IsNullOrEmpty(usedHint))
				continue;

			HintableAction hint = GetByID(usedHint);
			if (hint != null)
			{
				hint.WasUsed = true;
			}
			else
			{
				Debug.LogError("Unknown action " + usedHint);
			}
		}
	}

	/// <summary>
	/// Writes nothing for a location with no used actions; e.g. used actions A and B give "A;B;"
	/// under this location's ID, in dictionary enumeration order.
	/// </summary>
	public void SaveData(XMLNode node)
	{
		bool used = false;
		
		string hints = string.Empty;
		foreach (KeyValuePair<string, HintableAction> kvp in Actions)
		{
			if (kvp.Value.WasUsed)
			{
				hints += kvp.Key + ";";
				used = true;
			}
		}
		
		if (!used)
		{
			return;
		}

		XMLNode locNode = node.AddNode("HintLocation");
		locNode.AddString("ID", ID);
		locNode.AddString("Used", hints);
	}

	#endregion Actions
	
	/// <summary>
	/// Logs each transition target unknown to the manager and validates every condition and
	/// required item. It runs during HintManager initialisation, after the instance is stored.
	/// </summary>
	public void CheckValidity()
	{
		foreach (HintTransition zoom in Zooms)
		{
			if (HintManager.Instance.GetLocation(zoom.TargetID) == null)
				Debug.LogError("Missing zoom " + zoom.TargetID);
			if (zoom.Condition != null)
				zoom.Condition.CheckValidity();
		}
		foreach (HintTransition loc in Transitions)
		{
			if (HintManager.Instance.GetLocation(loc.TargetID) == null)
				Debug.LogError("Missing location " + loc.TargetID);
			if (loc.Condition != null)
				loc.Condition.CheckValidity();
		}
		foreach (KeyValuePair<string, HintableAction> act in Actions)
		{
			if (!string.IsNullOrEmpty(act.Value.RequiredItem))
			{
				if (!TortadexProjectSettings.IsValidInventoryItem(act.Value.RequiredItem))
					Debug.LogError(act.Value.RequiredItem + " is not valid item!");
			}
			if (act.Value.Condition != null)
				act.Value.Condition.CheckValidity();
		}
	}
	
	/// <summary>
	/// Clears used flags here and, recursively, in every location reached through zooms; locations
	/// reached by direct transitions are left alone.
	/// </summary>
	public void Reset()
	{
		foreach (var item in Actions)
		{
			item.Value.WasUsed = false;
		}
		foreach (HintTransition zoom in Zooms)
		{
			HintLocation loc = zoom.Location;
			if (loc != null)
				loc.Reset();
		}
	}
}

public class HintManager
{
	protected static HintManager _instance;

	/// <summary>
	/// Every parsed location, keyed by its full ID ("Scene" or "Scene/Zoom", or an item scene
	/// name).
	/// </summary>
	private Dictionary<string, HintLocation> AllLocations = new Dictionary<string, HintLocation>();
			
	protected HintManager()
	{
		
	}
	
	public static HintManager Instance
	{
		get 
		{
			if (_instance == null)
			{
				// The instance is stored before InitializeHints runs because validation calls
				// HintManager.Instance again; the other order would construct managers
				// recursively.
				_instance = new HintManager();
				_instance.InitializeHints();
			}
			return _instance;
		}
	}
	
	protected void InitializeHints()
	{
		// If this resource is missing, the manager stays empty and every location lookup returns
		// null.
		TextAsset assetText = Resources.Load("Settings/HintData", typeof (TextAsset)) as TextAsset;
		
		if (assetText == null)
		{
			Debug.LogError("Can't load HINTDATA!!!");
			return;
		}
		
		HintParser parser = new HintParser();
		
		AllLocations = parser.Compile(assetText.text);
		
		foreach (KeyValuePair<string, HintLocation> loc in AllLocations)
		{
			loc.Value.CheckValidity();
		}
	}
	
	/// <summary>
	/// Order: an open item scene by its object name, then an open zoom as "Scene/Zoom", then the
	/// loaded scene. An item scene without an entry is logged and falls through to the scene
	/// checks; a zoom without an entry returns null instead of falling back to its scene.
	/// </summary>
	private HintLocation CurrentLocation
	{
		get
		{
			HintLocation loc;
			
			ItemScene its = GameMaster.Instance.currentItemScene;
			
			if (its != null)
			{
				string itemScene = its.name;
				if (AllLocations.TryGetValue(itemScene, out loc))
				{
					return loc;
				}
				Debug.LogError("Current item scene " + itemScene + " doesn't have defined location!");
			}
			

			string scene = Application.loadedLevelName;
			ZoomView zoom = GameMaster.CurrentZoom;

			if (scene == null)
			{
				return null;
			}
			
			if (zoom != null)
			{
				string zoomID = LocationID(scene, zoom.name);
				
				if (AllLocations.TryGetValue(zoomID, out loc))
				{
					return loc;
				}
				else
				{
					Debug.LogError("Currently loaded scene " + scene + " has opened zoom " + zoom.name + " that has no assigned hint location!", zoom);
					return null;
				}
			}
			
			if (AllLocations.TryGetValue(scene, out loc))
			{
				return loc;
			}
			
			Debug.LogError("Current scene " + scene + " has no defined hint location!");
			return null;
		}
	}

	/// <summary>
	/// E.g. ("Hall", "Desk") gives "Hall/Desk"; a null or empty zoom gives "Hall". HintLocation's
	/// constructor splits this back apart.
	/// </summary>
	public static string LocationID(string scene, string zoom)
	{
		if (string.IsNullOrEmpty(zoom))
		{
			return scene;
		}
		return scene + "/" + zoom;
	}

	public HintLocation GetLocation(string id)
	{
		HintLocation loc;
		AllLocations.TryGetValue(id, out loc);
		return loc;
	}

	public bool HasHints(string location)
	{
		HintLocation loc;
		if (AllLocations.TryGetValue(location, out loc))
		{
			return loc.HasHint();
		}
		
		Debug.LogError(location + " is not valid hint location!");
		return false;
	}
	
	public bool GetHint()
	{
		// Clears every visited mark so the step search starts fresh each time.
		foreach (var item in AllLocations)
		{
			item.Value.wasTraversed = false;
		}
		HintLocation loc = CurrentLocation;
		if (loc == null)
		{
			Debug.LogError("No current location!!!");
			return false;
		}
		
		return loc.GetHint();		
	}
	
	public void Reset()
	{
		foreach (var item in AllLocations)
		{
			item.Value.Reset();
		}
	}

	public void ResetLocation(string loc)
	{
		HintLocation location;
		if (AllLocations.TryGetValue(loc, out location))
		{
			location.Reset();
		}
	}

	/// <summary>
	/// Looks the action up only in the current location, so an action reported from another view is
	/// logged as not found.
	/// </summary>
	public void ReportAction(string hintID, bool doReset = false)
	{
		if (string.IsNullOrEmpty(hintID))
		{
			Debug.LogWarning("Null action reported");
			return;
		}
			
		
		HintLocation location = CurrentLocation;
		if (location == null)
		{
			Debug.LogError("Hint in null current location!");
			return;
		}
		
		location.ReportAction(hintID, doReset);
	}

	public int HintActionIDCount(string id)
	{
		int count = 0;
		foreach (KeyValuePair<string, HintLocation> kvp in AllLocations)
		{
			count += kvp.Value.HintActionIDCount(id);
		}
		return count;
	}
	
	/// <summary>
	/// Returns the first match in dictionary order; IDs duplicated across locations are flagged by
	/// DependentAction.CheckValidity.
	/// </summary>
	public HintableAction FindActionByID(string id)
	{
		foreach (KeyValuePair<string, HintLocation> kvp in AllLocations)
		{
			HintableAction act = kvp.Value.GetByID(id);
			if (act != null)
				return act;
		}
		return null;
	}

	public void Save(XMLNode node)
	{
		node.DeleteNode("Hints");
		XMLNode hints = node.AddNode("Hints");
		foreach (KeyValuePair<string, HintLocation> loca in AllLocations)
		{
			loca.Value.SaveData(hints);
		}
	}
	
	public void Load(XMLNode node)
	{
		// LoadSavedData only sets flags, so everything is cleared first; locations absent from the
		// save end up with nothing used.
		Reset();
		foreach (XMLNode loc in node.Nodes)
		{
			if (loc.Name != "HintLocation")
			{
				Debug.LogError("Unknown node type in Hints XML " + loc.Name);
				continue;
			}
			
			string locID = loc.FindValue("ID", false);
			if (!string.IsNullOrEmpty(locID))
			{
				HintLocation location;
				if (AllLocations.TryGetValue(locID, out location))
				{
					XMLNode entry = loc.FindNode("Used");
					if (entry != null)
						location.LoadSavedData(entry);
					else
						Debug.LogError("Can't find used data for the location " + locID);
				}
				else
				{
					Debug.LogError("Unknown location " + locID);
				}
			}
			else
			{
				Debug.LogError("Can't find ID value in the saved hint!");
			}
		}
	}
}

class HintParser
{
	private Dictionary<string, HintLocation> AllLocations = new Dictionary<string, HintLocation>();
	
	public HintParser()
	{
	}
	
	/// <summary>
	/// Each top-level line is a location ID and its children are its entries. A duplicate ID is
	/// logged and the later definition replaces the earlier. The returned dictionary is the
	/// parser's own field, which the next Compile clears.
	/// </summary>
	public Dictionary<string, HintLocation> Compile(string source)
	{
		AllLocations.Clear();
		
		StringTree root = StringTree.ParseString(source, "//");

		foreach (StringTree line in root.Children)
		{
			HintLocation loc = CompileLocation(line);
			if (AllLocations.ContainsKey(loc.ID))
			{
				Debug.LogError(loc.ID + " location id is duplicatd!");
			}
			AllLocations[loc.ID] = loc;
		}
		
		return AllLocations;
	}
	
	/// <summary>
	/// Entries are "Zoom &lt;id&gt;", "Transition &lt;id&gt;" or "Hint"/"VoluntaryHint"
	/// "&lt;action&gt; [requiredItem]"; their child lines hold the gating condition. Zoom targets
	/// get this location's ID as prefix, while Transition targets are used as written.
	/// </summary>
	protected HintLocation CompileLocation(StringTree line)
	{
		string locID = line.Value;
		
		HintLocation location = new HintLocation(locID);

		HintCondition condOfLine = null;
		
		foreach (StringTree sub in line.Children)
		{
			string[] words = sub.Value.Split(' ');
			
			if (words.Length < 2)
			{
				Debug.LogError("Ignoring: Not enough parameters on line " + sub.Value);
				continue;
			}
			
			switch (words[0])
			{
			case "Zoom":
				string locZoomID = words[1];
				
				condOfLine = CompileHintCondition(sub);
				
				string fullZoomId = HintManager.LocationID(locID, locZoomID);
				HintTransition zoom = new HintTransition(fullZoomId, condOfLine);
				location.Zooms.Add(zoom);
				
				if (words.Length > 2)
				{
					Debug.LogWarning("Too many parameters on line " + sub.Value);
				}
				break;
			case "Transition":
				string locName = words[1];
				
				condOfLine = CompileHintCondition(sub);
				
				HintTransition trans = new HintTransition(locName, condOfLine);
				location.Transitions.Add(trans);
				
				if (words.Length > 2)
				{
					Debug.LogWarning("Too many parameters on line " + sub.Value);
				}
				
				break;
			case "VoluntaryHint":
			case "Hint":
				string actID = words[1];
				string reqItem = null;
				if (words.Length > 2)
				{
					reqItem = words[2];
				}
				
				if (words.Length > 3)
				{
					Debug.LogWarning("Too many parameters on line " + sub.Value);	
				}
				
				condOfLine = CompileHintCondition(sub);
				
				HintableAction hint = new HintableAction(actID, reqItem, condOfLine);
				hint.Voluntary = words[0] == "VoluntaryHint";

				// Dictionary.Add throws ArgumentException if the same action ID appears twice in
				// one location.
				location.Actions.Add(actID, hint);
				break;
			default:
				Debug.LogError("Unknown type " + sub.Value);
				continue;
			}
		}
		
		return location;
	}
	
	/// <summary>
	/// Parses one line of space-separated terms into an AND: "Item x", "Trigger x", "Clue x",
	/// "Diary x", or any other word as an action ID that must already be used, each optionally
	/// preceded by "not". E.g. "Item key not OpenDoor" gives ItemCondition(key) AND NOT
	/// DependentAction(OpenDoor). A single term is returned unwrapped.
	/// </summary>
	protected HintCondition CompileHintCondition(string line)
	{
		string[] words = line.Split(' ');
		
		JoinedCondition cond = new JoinedCondition();
		
		int i = 0;
		while (i < words.Length)
		{
			string top = words[i];
			i++;
			
			bool not = false;
			if (top == "not")
			{
				not = true;
				top = words[i];
				i++;
			}

			HintCondition current = null;
			
			switch (top)
			{
			case "Item":
				top = words[i];
				i++;
				current = new ItemCondition(top);
				break;
			case "Trigger":
				top = words[i];
				i++;
				current = new TriggerCondition(top);
				break;
			case "Clue":
				top = words[i];
				i++;
				current = new ClueCondition(top);
				break;
			case "Diary":
				top = words[i];
				i++;
				current = new DiaryCondition(top);
				break;
			default:
				current = new DependentAction(top);
				break;
			}
			
			if (current == null)
			{
				Debug.LogError("no condition on line " + line); 
				continue;
			}
			
			if (not)
			{
				cond.Add(new NegatedHintCondition(current));
			}
			else 
			{
				cond.Add(current);
			}
			not = false;
		}
		
		if (cond.Conditions.Count == 0)
		{
			return null;
		}
		
		if (cond.Conditions.Count == 1)
		{
			return cond.Conditions[0];
		}
		
		return cond;
	}

	/// <summary>
	/// Several child lines are ANDed together as well, so every line under an entry must hold; one
	/// child returns its condition directly, and no children means unconditioned (null).
	/// </summary>
	protected HintCondition CompileHintCondition(StringTree forLine)
	{				
		if (forLine.Children.Count == 0)
		{
			return null;
		}
		if (forLine.Children.Count > 1)
		{
			JoinedCondition cond = new JoinedCondition();
			
			foreach (StringTree child in forLine.Children)
			{
				HintCondition childCond = CompileHintCondition(child.Value);
				if (childCond != null)
				{
					cond.Add(childCond);
				}
			}

			if (cond.Conditions.Count == 0)
			{
				return null;
			}
			
			if (cond.Conditions.Count == 1)
			{
				return cond.Conditions[0];
			}
			
			return cond;
		}
		
		return CompileHintCondition(forLine.Children[0].Value);
	}
}

/// <summary>
/// Edge to another location by ID; the target is resolved through HintManager on first use and
/// cached once found.
/// </summary>
public class HintTransition 
{
	public string TargetID;
	
	protected HintLocation _location;
	
	public HintCondition Condition;

	public HintTransition(string id)
	{
		TargetID = id;
	}

	public HintTransition(string id, HintCondition condition)
	{
		TargetID = id;
		Condition = condition;
	}
	
	public HintLocation Location
	{
		get 
		{ 
			if (_location == null)
			{
				_location = HintManager.Instance.GetLocation(TargetID);
				if (_location == null)
				{
					Debug.LogError("Hint location " + TargetID + " is not in the system!");
				}
			}
			return _location; 
		}
	}
	
	/// <summary>
	/// A transition with no condition is always open.
	/// </summary>
	public bool IsEnabled
	{
		get 
		{
			if (Condition == null)
				return true;
			
			return Condition.Enabled;
		}
	}
}
}//hints
