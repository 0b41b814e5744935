/*
 * Keeps a single help panel reachable through static Show, Close and IsActive, registering itself
 * in Start, wiring its close_button sub-object and starting hidden. Before Start runs, the static
 * calls do nothing and IsActive reports false.
 */
using UnityEngine;

public class HelpPage : ScreenObject 
{
	static protected HelpPage _instance;
	
	static public bool IsActive
	{
		get
		{
			return _instance != null ? _instance.IsEnabled : false;
		}
	}
	
	static public void Show()
	{
		if (_instance != null)
		{
			_instance.IsEnabled = true;
		}
	}
	
	static public void Close()
	{
		if (_instance != null)
		{
			_instance.IsEnabled = false;
		}
	}
	
	protected override void Start ()
	{
		base.Start ();
		_instance = this;
		ScreenButton closeButton = GetSubobject("close_button", false) as ScreenButton;
		closeButton.UserClick = (x) => Close();
		Close();
	}
}
