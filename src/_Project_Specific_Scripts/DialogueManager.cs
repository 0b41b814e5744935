/*
 * Runs a conversation with one NPC. It shows a question panel of player responses and routes
 * clicks either to skipping the current Blackbar line or to the current NPC. Ending a dialogue
 * notifies each NPC found in the scene. NPC code adds choices through AddResponse, and the panel's
 * index is mapped back to the matching DialogueItem, whose callback receives its message ID.
 * Update hides the questions while Blackbar shows text and reveals them after a delay, with a
 * one-time tutorial the first time. A single instance, registered in Start, backs the static API.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogueManager : ScreenObject
{
	/// <summary>
	/// Called with the chosen item's MessageID.
	/// </summary>
	public delegate void DialogueResponse(string messageID);
    
    protected static DialogueManager _instance;
    
    protected class DialogueItem
    {
        public string Message;
        public string MessageID;
        public DialogueResponse Response;
        public GUIContent GUIContent;
        
        public DialogueItem(string mes, string id, DialogueResponse resp)
        {
            Message = mes;
            MessageID = id;
            Response = resp;
            GUIContent = new GUIContent(Message);
        }
        
        public void FireResponse()
        {
            Response(MessageID);
        }
    }
    
    /// <summary>
    /// Rebuilt from Responses on every change, in the same order, for SetQuestions.
    /// </summary>
    protected List<string> responseTexts = new List<string>();
    protected List<DialogueItem> Responses = new List<DialogueItem>();
    protected DialogueQuestions Questions;
    
    public static bool IsActive
    {
        get 
        { 
            return _instance != null ? _instance.IsEnabled : false;
        }
    }
    
    protected override void Start ()
    {
        base.Start ();
        Questions = GetSubobject("DialogueQuestions", false) as DialogueQuestions;
        // The panel index selects Responses by position, which works because UpdateGuiResponses
        // passes the texts in list order.
        Questions.OnQuestionSelected = delegate(int x) { Responses[x].FireResponse(); };
        _instance = this;
    }
    
    private float updateTimer = 0;
    protected bool initializing = true;
    protected override void Update ()
    {
        base.Update ();
        
        // On the first frame the manager disables itself; later frames manage the questions panel.
        if (initializing)
        {
            IsEnabled = false;
            initializing = false;
        }
		else if (!string.IsNullOrEmpty(Blackbar.VisibleText))
        {
            Questions.IsEnabled = false;
            updateTimer = 0;
        }
        else if (Responses.Count > 0 && !Questions.IsEnabled)
        {
			updateTimer += Time.deltaTime;
			// The questions appear only after no text has been visible for longer than TimeToFade.
			if (updateTimer > TimeToFade)
			{
	        	Questions.IsEnabled = true;
	            
	            // tutorial
				if (!GameMaster.EvalTrigger("DLGTutorial"))
				{
					TutorialWindow.Show(TextBase.GetText("TUTORIAL_Topics_A"), null, false, false);
					GameMaster.SetTrigger("DLGTutorial", true);
				}
			}
        }
    }
    
    public override void OnMouseClick (Sprite sprite, float x, float y)
    {
		if (!string.IsNullOrEmpty(Blackbar.VisibleText))
        {
            Blackbar.SkipText();
        }
        else
        {
            // With no held item, a click counts as clicking the NPC; otherwise the held item is
            // used on it.
            if (GameMaster.HeldItemID == null)
            {
                CurrentNPC.OnMouseClick(null, 0, 0);
            }
            else
            {
                OnItemUse(GameMaster.HeldItemID);
            }
        }
    }
    
    public override void OnItemUse (string item)
    {
        if (CurrentNPC != null)
        {
            CurrentNPC.OnItemUse(item);
        }
    }
    
    public static NPC CurrentNPC
    {
        get; private set;
    }
    
    public static void StartDialogue(NPC character)
    {
        // Switching to another NPC ends the previous dialogue first, which notifies all NPCs.
        if (CurrentNPC != character)
        {
            EndDialogue();
        }
        
        CurrentNPC = character;
        
        // Opening clears the responses, the reveal timer, and the bar's text and queue.
        _instance.IsEnabled = true;
        
        ClearResponses();
        _instance.updateTimer = 0;
		
		Blackbar.ClearTexts();
    }
    
    public static void EndDialogue()
    {
        CurrentNPC = null;
        
        _instance.IsEnabled = false;
        // Leaving dialogue shows the adventure HUD again.
        GameMaster.Instance.AdventureHUD.HudVisible = true;
        
        NPC[] npcs = Object.FindObjectsOfType(typeof(NPC)) as NPC[];
        
        foreach (NPC npc in npcs)
        {
            npc.OnDialogueStopped();
        }
    }
    
    public static bool IsTalking
    {
		get
		{
			// True only while the bar shows text that came from Say or PCSay.
			bool result = Blackbar.IsActive && Blackbar.IsSpeech;
    	   	return result;
		}
    }
    
    public static void Say(string message, string voiceID) 
    { 
        // The time of 666 overrides both the length and the voice duration, so the line stays
        // until skipped or 666 seconds pass. IsSpeech is set afterwards because SetText resets it.
        Blackbar.SetText(message, Color.cyan, 666, voiceID);
		Blackbar.IsSpeech = true;
    }
    
    public static void PCSay(string message, string voiceID) 
    {
        Blackbar.SetText(message, Color.white, 666, voiceID);
        Blackbar.IsSpeech = true;
    }
    
    public static void QuitDialogueButton()
    {
        // With no visible text, the NPC stops the dialogue; otherwise only the current line is
        // skipped.
        if (string.IsNullOrEmpty(Blackbar.VisibleText))
        {
            CurrentNPC.StopDialogue(false);
        }
        else
        {
            Blackbar.SkipText();
        }
    }
    
    // dialogue choices
    public static void ClearResponses()
    {
        if (_instance != null)
        {
            _instance.Responses.Clear();
            // Every change rebuilds the panel and restarts the reveal delay.
            _instance.UpdateGuiResponses();
        }
    }
	
	public static int ResponseCount
	{
		get
		{
			// Reads zero when no instance exists.
			return _instance != null ? _instance.Responses.Count : 0;
		}
	}
    
    public static void AddResponse(string message, string messageID, DialogueResponse resp)
    {
        if (_instance != null)
        {
            _instance.Responses.Add(new DialogueItem(message, messageID, resp));
            _instance.UpdateGuiResponses();
        }
    }
    
    public static void RefreshResponses()
    {
        if (_instance != null)
        {
			_instance.RefreshResponsesInternal();
        }
    }   
    
    protected void RefreshResponsesInternal()
    {
        if (CurrentNPC != null)
        {
            NPC npc = CurrentNPC;
            if (npc != null)
            {
                // Asks the current NPC to rebuild its choices, which it does through
                // ClearResponses and AddResponse.
                npc.RefreshResponses(null);
            }
        }
    }
    
    protected void UpdateGuiResponses()
    {
        responseTexts.Clear();
        
        foreach (DialogueItem item in Responses)
        {
            responseTexts.Add(item.Message);
        }
        
        Questions.SetQuestions(responseTexts);
        updateTimer = 0;
    }
    
    protected override void Awake()
    {
        // Moves this object up one level in the hierarchy before base setup, as Blackbar does.
        transform.parent = transform.parent.parent;
        
        base.Awake();
    }
}
