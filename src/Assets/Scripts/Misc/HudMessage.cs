/*
 * Shows one modal HUD message at a time with a title, body and an OK and/or Cancel button.
 * ShowMessage fills the text, picks buttons by MessageType and stores a callback with a
 * caller-chosen ID. Either button, or static CloseMessage, hides the panel and calls that callback
 * with the ID and the closing type. The instance registers in Start and stays hidden until the
 * first ShowMessage.
 */
using UnityEngine;

public class HudMessage : ScreenObject
{
	public enum MessageType
	{
		OK,
		OKCANCEL,
		CANCEL
	}
	
	/// <summary>
	/// callbackID lets one handler tell apart which message was answered.
	/// </summary>
	public delegate void MessageCallback(int callbackID, MessageType rval);
	
	protected ScreenButton OKButton;
	protected ScreenButton CancelButton;
	
	protected ScreenText TitleText;
	protected ScreenText MessageText;
	
	protected static HudMessage _instance;
	
	protected MessageCallback CurrentCallback;
	/// <summary>
	/// Paired with CurrentCallback and passed back unchanged.
	/// </summary>
	protected int CallbackID;
	
	static public bool IsActive
	{
		get
		{
			return _instance != null ? _instance.IsEnabled : false;
		}
	}
	
	static public void ShowMessage(string title, string message, 
		MessageCallback callback = null, int callbackID = 0, MessageType messageType = MessageType.OK )
	{
		// Calls before Start has registered the instance are logged and ignored.
		if (_instance == null)
		{
			Debug.LogError("HudMessage not yet initialized!");
			return;
		}
		
		// A new message replaces any pending callback and ID without invoking them.
		_instance.IsEnabled = true;
		_instance.TitleText.Text = title;
		_instance.MessageText.Text = message;
		
		switch (messageType)
		{
			case MessageType.CANCEL:
				_instance.CancelButton.IsEnabled = true;
				_instance.OKButton.IsEnabled = false;
				break;
			case MessageType.OK:
				_instance.CancelButton.IsEnabled = false;
				_instance.OKButton.IsEnabled = true;
				break;
			case MessageType.OKCANCEL:
				_instance.CancelButton.IsEnabled = true;
				_instance.OKButton.IsEnabled = true;
				break;
		}
		
		_instance.CurrentCallback = callback;
		_instance.CallbackID = callbackID;
	}
	
	/// <summary>
	/// Uses the instance without a null check, so it needs Start to have run.
	/// </summary>
	static public void CloseMessage(MessageType type = MessageType.OK)
	{
		_instance.CloseMessageInternal(type);
	}
	
	protected void CloseMessageInternal(MessageType type = MessageType.OK)
	{
		IsEnabled = false;
		MessageCallback callback = CurrentCallback;
		CurrentCallback = null; // before the call: the callback may show a message with a callback of its own
		if (callback != null)
		{
			callback(CallbackID, type);
		}
		
		switch (type)
		{
			case MessageType.OK:
				break;
			case MessageType.CANCEL:
				break;
		}
	}
	
	
	protected override void Awake()
	{
		// Moves the object up one level in the hierarchy before base setup.
		transform.parent = transform.parent.parent;
		base.Awake ();
	}
	
	protected override void Start()
	{
		base.Start ();
		OKButton = GetSubObjectByName("buttonok") as ScreenButton;
		CancelButton = GetSubObjectByName("buttoncancel") as ScreenButton;
		
		OKButton.UserClick = (x) => CloseMessageInternal(MessageType.OK);
		CancelButton.UserClick = (x) => CloseMessageInternal(MessageType.CANCEL);
		
		// Expects children named header_area and message_area holding ScreenText components.
		TitleText = transform.FindChild("header_area").GetComponent<ScreenText>();
		MessageText = transform.FindChild("message_area").GetComponent<ScreenText>();
		
		_instance = this;
		
		IsEnabled = false;
	}
}
