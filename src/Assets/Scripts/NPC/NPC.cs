/*
 *  Base class for non playable game characters
 * */
using UnityEngine;
using System.Collections.Generic;
using GameCommands;


/// <summary>
/// Base class for an NPC. For a interactable character, extend this class.
/// NOTE, the player also uses this class, even though the PC class derives from it. This is to simplify some
/// scripts when dealing with dialogs and targeting.
/// </summary>
public class NPC : ScreenObject
{
	#region members
	
    //Various models of same character so that they can be flipped correctly around the scene and also for their idle animation
    public GameObject CharacterModel;
    public GameObject SceneModel;

	//Model for the idle animation (looking around/ other idle actions at starting position)
    public GameObject IdleModel;
	//Models that are displayed when most recent idle is off
    public GameObject ActiveModel;

	//3D dialogs are animated texts
	/// <summary>
	/// The charactedr Animation, this is currently only activated in a dialog. Provides head turn and movement 
	/// while talking and speaking.
	/// </summary>
	public AnimatedCharacter CharactedAnimation;



	/// <summary>
	/// Currently showing zoomer model.
	/// </summary>
	protected GameObject _model;

	/// <summary>
	/// Check internale State on whether the idle checking for responses is being done.
	/// In other words, if true, we're trying to find out whether we need to show the idle animation or not.
	/// </summary>
	protected bool idleCheck = false;

	/// <summary>
	/// The idle result is the internal state the scripter can set when he has found a responsek that can be used
	/// 
	/// </summary>
	protected bool idleResult = true;


	/// <summary>
	/// DialogActive is true when the characters dialog is showing and active. In that case the player cannot start a new dialog
	/// </summary>
	protected bool DialogActive = false;


	// Make sure we don't enter a recursive call when quitting dialogue
	protected bool stoppingDialogue = false;

	/// <summary>
	/// Dialogue Response delegate passed to the dialogue manager when adding responses.
	/// </summary>
	private DialogueManager.DialogueResponse DLGResponse;


	private string shownResponse;


	/// <summary>
	/// Contains all the already used response IDs
	/// </summary>
	[HideInInspector()]
	public List<string> UsedResponses = new List<string>();


	/// <summary>
	/// checkModel is set when the characterDataNode is loaded through custom loading.
	/// If true, we need to do idle checking for the character.
	/// </summary>
	private bool checkModel = false;

	/// <summary>
	/// The dialogue callback makes sure with scripts that are not supported, to throw an error.
	/// It also makes sure that a response can be used even though the script didn't specify it, so
	/// that a dialog line can only be used once.
	/// </summary>
	private CodeClass.QueryResponse DialogueCallback;


	#endregion

	#region Methods

    /// <summary>
    /// When showing the zoomer dialog, instantiate the character model, add the zoom camera layer to this model and all its child objects.
    /// Also tell the SceneCamera that we have an extra camera where it will render it's object.
    /// Finally, if we do have a model for the scene used (sitting/lying down, etc) hide it completely.
    /// </summary>
	protected void ShowModel()
	{

		//Only when the Model is null we can instantiate a new copy
		if(_model == null && CharacterModel != null)
		{

			// Create character model if it does not exist
			_model = (GameObject)Instantiate(CharacterModel);

			//Switch scale back to normal 
			Vector3 s = _model.transform.localScale;
			// Only z is changed; x and y keep the scale of the prefab.
			s.z = 0.01f;
			_model.transform.localScale = s;

			// NameToLayer returns -1 when no layer of that name is defined.
			int layer = LayerMask.NameToLayer("ZoomLayer");

			//Assign this model to ZoomLayer so it will be rendered by the zoom camera
			Utils.SetLayerRecursively(_model, layer);

			//Tell the scene camera that the zoom camera is currently in act.
			SceneCamera.ZoomCameraEnabled = true;


			// Replaced by the component on the new copy, which is null when the copy has none.
			CharactedAnimation = _model.GetComponent<AnimatedCharacter>();

		}

        //Hide the current scene object so that is isn't overlapping the zoom model
        if (SceneModel != null)
        {
            // Runs even when the copy already exists, so repeated calls keep the scene model
            // hidden.
            SceneModel.SetActive(false);
        }

	}	

	/// <summary>
	/// Hides the model. Destroys the instantiated model and sets back the scene model visible
	/// </summary>
	protected void HideModel()
	{
		if (_model != null)
		{
			// Clearing the field lets the next ShowModel make a fresh copy.
			Destroy(_model);
			_model = null;
		}

		//Set the scenemodel back visible if the character is supposed to be in the scene by script
		if (SceneModel != null)
		{
            SceneModel.SetActive(true);
            //Update the correct model.
            UpdateSceneModel();
		}

		//Tell the scene camera that the zoom camera is not in action
		SceneCamera.ZoomCameraEnabled = false;
	}

	/// <summary>
	/// checks for the active model and whether we can see the character in the scene or not.
	/// Since we check with each update, we need to make sure the SceneModel isn't active when currently zooming.
	/// </summary>
	public void UpdateSceneModel()
	{

		//If we have both models, check if the idle animation is available in the scene
		if (IdleModel != null && ActiveModel != null)
		{
			// IsIdle fires script events, so every call here runs the OnIdleCheck and
			// OnRefreshResponses handlers.
			bool ok = IsIdle();

			//Set the model that is currently shown
			if (IdleModel.activeInHierarchy != !ok)
				IdleModel.SetActive(!ok);

			//Activate speaking/active model if one exists
			if (ActiveModel.activeInHierarchy != ok)
				ActiveModel.SetActive(ok);
		}
		
	}

	/// <summary>
	/// If called we need to check the idle status on next update.
	/// </summary>
	public override void OnCustomScreenReset()
	{
		base.OnCustomScreenReset();
		
		// Deferred to the next Update so the idle check runs after the reset is complete.
		checkModel = true;

	}



	/// <summary>
	/// Loads custom datafor NPC
	/// </summary>
	/// <param name="objectNode">Object node.</param>
	public override void OnCustomLoad(XMLNode objectNode)
	{
		base.OnCustomLoad(objectNode);

		//Remove all used responses
		UsedResponses.Clear();

		//Create node
		objectNode = objectNode.FindOrCreateNode("CharacterData");

		//Load all used responses
		XMLNode usedResponses = objectNode.FindNode("UsedResponses", false);
		if (usedResponses != null) 
		{
			foreach (XMLNode n in usedResponses.Nodes)
			{
				// Every child of UsedResponses counts, whatever its name, by its content.
				UsedResponses.Add(n.Content);
			}
		}

		//Also update idle state
		checkModel = true;
	}

	/// <summary>
	/// Save all data
	/// </summary>
	/// <param name="objectNode">Object node.</param>
	public override void OnCustomSave(XMLNode objectNode)
	{
		base.OnCustomSave(objectNode);

		//Create node
		objectNode.DeleteNode("CharacterData");
		// Deleting first keeps a single CharacterData node per save.
		objectNode = objectNode.AddNode("CharacterData");

		//Save the responses
		XMLNode usedResponses = objectNode.AddNode("UsedResponses");
		foreach (string s in UsedResponses)
		{
			// One entry per used response, in list order.
			usedResponses.AddString("UsedResponse", s);
		}

	}



	/// <summary>
	/// When this is fired we're starting a dialogue.
	/// </summary>
	/// <param name="dontHide">If set to <c>true</c> this means we don't want to hide the current dialog.
	/// This is applied when the dialog is sending extra dialog lines, so we don't actually need to hide the
	/// current chewatbox.</param>
	public void Dialogue(bool dontHide=false)
	{
		StartDialogue();

		CustomScript.FireEvent("OnDialogueStart");
		
		
		// Only closes when the start left no responses and no text. With dontHide, Say can open
		// the dialogue before its line is shown without it closing at once.
		if (DialogActive && !dontHide && DialogueManager.ResponseCount == 0 && string.IsNullOrEmpty(Blackbar.Text))
		{
			//Stop when we don't have any responses from the script and there's nothing to say and we're not sending a new dialog line
		    CustomScript.FireEvent("OnNoResponse");
		    StopDialogue();
		}
	}

    /// <summary>
    /// Discards all responses. Refreshes the dialogue choices. Optionally a last selected one can be given. This can be used
    /// for example to show a different idle animation by which response has been selected.
    /// </summary>
    /// <param name="lastUsed">Last used.</param>
    public void RefreshResponses(string lastUsed = null)
    {
        DialogueManager.ClearResponses();
        CustomScript.FireEvent("OnRefreshResponses", lastUsed);
    }

	/// <summary>
	/// Checks and returns whether the NPC is idle or not
	/// </summary>
	/// <returns><c>true</c> if this instance is idle; otherwise, <c>false</c>.</returns>
	protected bool IsIdle()
	{
        // While idleCheck is set, AddResponse only records that an unused response exists. The
        // result is true if OnIdleCheck answers "true" or the refresh offers any unused response.
        idleCheck = true;
        idleResult = false;

		if (CustomScript.HasEvent("OnIdleCheck", false))
		{
            CustomScript.FireQuery("OnIdleCheck", (object[])null, (CodeClass obj, object val) => 
			                       {
				string s = val as string;
				if(s == "true")
					idleResult = true;
			});
		}

        CustomScript.FireEvent("OnRefreshResponses", "idlecheck");
        // Must be cleared before returning, or later AddResponse calls would never reach the
        // dialogue manager.
        idleCheck = false;
		return idleResult;
	}

	/// <summary>
	/// Adds a response only if it's not in used responses. You should use this
	/// always when updating responses to prevent duplicated Ids to be placed
	/// while refreshing responses.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="text">Text.</param>
	public void AddResponse(string id, string text)
	{
		// Used ids are skipped during the idle check too, so only unused responses make the NPC
		// count as idle.
		if (UsedResponses.Contains(id))
		{
			return;
		}

        if (idleCheck)
        {
            idleResult = true;
            return;
        }

		// DLGResponse is assigned in Start; before Start, responses go in with a null delegate.
		DialogueManager.AddResponse(text, id, DLGResponse);
	}





	/// <summary>
	/// Checks if all the given responses have been given by player.
	/// </summary>
	/// <returns><c>true</c>, if used was responsesed, <c>false</c> otherwise.</returns>
	/// <param name="responses">Responses.</param>
	public bool ResponsesUsed(string[] responses)
	{
		// An empty array returns true.
		foreach (string s in responses)
		{
			if(!ResponseUsed(s))
				return false;
		}

		return true;
	}

	/// <summary>
	/// Determines whether the specified response is used or not. Can be used with scripting..
	/// </summary>
	/// <returns><c>true</c> if this instance is response used the specified response; otherwise, <c>false</c>.</returns>
	/// <param name="response">Response.</param>
	public bool ResponseUsed(string response)
	{
		return UsedResponses.Contains(response);
	}

	#region Dialogue

	protected void StartDialogue()
	{
        DialogActive = true;
        DialogueManager.StartDialogue(this);
        ShowModel();
	}

    public void StopIfNoResponse()
    {
        if (DialogueManager.ResponseCount == 0) {
            CustomScript.FireEvent("OnNoResponse");
            StopDialogue(false);
        }
    }


	public void StopDialogue(bool force = false)
	{

		//For right-menu showing they're sometimes quickly stopped to re-read responses.
		//In that case we want to skip the fire since it will interfere with dialogs.
        if (CustomScript != null && CustomScript.HasEvent("OnDialogueQuit", false) && !stoppingDialogue) {
            stoppingDialogue = true;
            CustomScript.FireEvent("OnDialogueQuit");
        }

		//Only when talking quit (to give the OnDialogueQuit-event a chance to do something attached to the character that's getting off.
		//also prevents recursive calls while waiting for the "DialogueQuit" fire.
		if (!DialogueManager.IsTalking || force) {
			DialogActive = false;

			DialogueManager.EndDialogue();
			HideModel();

		}
		stoppingDialogue = false;
	}

	public void OnDialogueStopped()
	{
		//If the dialog was stopped, update the model to the idle/not idle state.
		UpdateSceneModel();
	}

	#endregion
	#region events

	/// <summary>
	/// Dialogue Responses are sent here. Mostly we need to fire an event in the attached code script
	/// </summary>
	/// <param name="messageID">Message identifier.</param>
	private void DialogueResponse(string messageID)
	{

		// "quit" is a reserved id and never reaches the script.
		if (messageID == "quit") {

			StopDialogue(false);

		} else {


            if (CustomScript != null && CustomScript.HasEvent("OnResponse", false))
            {
                // Kept for DialogueCallback, which reads it when the script answers.
                shownResponse = messageID;
                CustomScript.FireQuery("OnResponse", messageID, DialogueCallback);
                AddUsedResponse(shownResponse);
                // AddUsedResponse already refreshed with null; this refresh passes the chosen id
                // as lastUsed.
                RefreshResponses(shownResponse);
            }
            else
            {
                Debug.LogError("Character script " + name + " doesn't have defined the custom script or the onResponse is missing!");
            }

            
			
		}

	}

	/// <summary>
	/// Called when player clicks this character. We need to fire a click event for tis character.
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
		// Outside a dialogue a held item still fires plain OnClick; only inside one is it passed
		// to OnItemUse.
		if (GameMaster.HeldItemID != null) {

			//Since items are used with the character in the scene, when dialogue is not active..
			if(!DialogActive) {
				Debug.Log ("Starting dialogue");
				CustomScript.FireEvent("OnClick");
			}
			else
				OnItemUse(GameMaster.HeldItemID);
		}
		else {
            if (DialogActive)
            {
                CustomScript.FireEvent("OnClickDialogue");
            }
            else
            {
                CustomScript.FireEvent("OnClick");
            }
			
				

    }
	}

	/// <summary>
	/// Up to ScreenObject to do default initialization here
	/// </summary>
	protected override void Start ()
	{
		base.Start ();
        // Both delegates exist only after Start.
        DLGResponse = DialogueResponse;

        DialogueCallback = (CodeClass script,  object val) => 
        {
            //Fire query goes here..
            string s = val as string;
            // "0" from the script means it has no handler for the response; the response is then
            // not marked used.
            if (s == "0")
            {
                Debug.LogError("NPC Script doesn't contain handler for a response " + shownResponse);
            }
            else {
                AddUsedResponse(shownResponse);
                
            }
            RefreshResponses(shownResponse);

                    };
		}

	/// <summary>
	/// Update the model in the scene if it has changed
	/// (ie. not idle any more but we presented something that triggered state change)
	/// </summary>
	protected override void Update ()
	{
		base.Update ();

		if (checkModel) {
            UpdateSceneModel();
            checkModel = false;
        }

	}


	#endregion

    #endregion

	#region Public methods


    public void AddUsedResponse(string response)
    {
        // No duplicates are kept, but the refresh runs even when the id was already used.
        if (!UsedResponses.Contains(response))
        {
            UsedResponses.Add(response);
        }

        RefreshResponses(null);
    }


    /// <summary>
    /// Wrapper method for dialog manager say. Converts both message and voiceID
    /// through text base, so calling with either hardcoded string or TextBase ID works.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="voiceID">Voice I.</param>
    public void Say(string message, string voiceID)
    {
        if (DialogueManager.CurrentNPC != this)
        {
            Debug.Log("not current!");
            // dontHide keeps Dialogue from closing at once while the response list is still empty.
            Dialogue(true);
        }
        DialogueManager.Say(message, voiceID);

        //Also play a speaking animation if this character has animated character class attached
        if ((CharactedAnimation != null) && (SoundManager.VoiceOverSource != null) && (SoundManager.VoiceOverSource.clip != null))
        {
            CharactedAnimation.PlaySpeech(SoundManager.VoiceOverSource, voiceID);
        }
    }

    /// <summary>
    /// Says text like the main character.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="voiceID">Voice I.</param>
    public void PCSay(string message, string voiceID)
    {
        if (DialogueManager.CurrentNPC != this)
        {
            Debug.Log("not current!");
            Dialogue(true);
        }
        DialogueManager.PCSay(message, voiceID);
    }

    #endregion

}
