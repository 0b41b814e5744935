/*
 * Turns a sibling ScreenText into a single-line text field that takes keyboard input while
 * focused. A click gives focus; each Update reads Input.inputString, applies backspace and
 * appended characters, and writes through the Text setter, which filters and truncates. Enter or
 * Return raises OnTextFinished and drops focus. A caret underscore blinks on and off every 0.7
 * seconds of real time.
 */
using UnityEngine;

[RequireComponent(typeof(ScreenText))]
public class EditableText : ScreenObject 
{
	public delegate void TextEditFinish(EditableText text);
	
	public event TextEditFinish OnTextFinished;
	
	/// <summary>
	/// Hard limit on characters kept; extra input past it is cut off by ValidateText.
	/// </summary>
	public int MaxLength = 16;
	
	public bool AlphaNumericOnly = true;
	
	public bool NumericOnly;
	
	protected bool _focus;
	public bool HasFocus
	{
		get
		{
			return _focus;
		}
		set
		{
			_focus = value;
			if (!value) showCarret = false; // Update no longer blinks it away
		}
	}
	
	public override void OnMouseClick (Sprite sprite, float x, float y)
	{
		if (!HasFocus)
		{
			HasFocus = true;
		}
	}
	
	protected ScreenText TextObject;
	protected string _text;
	
	public string Text 
	{
		get
		{
			return _text;
		}
		set
		{
			_text = ValidateText(value);
			UpdateText();
		}
	}
	
	/// <summary>
	/// Filters first, then truncates; with MaxLength 16, a 17th typed character is dropped.
	/// </summary>
	private string ValidateText(string text)
	{
		if (AlphaNumericOnly || NumericOnly)
		{
			text = Utils.StringToAlphaNumeric(text, NumericOnly);
		}
		
		if (text.Length > MaxLength)
		{
			text = text.Substring(0, MaxLength);
		}
		
		return text;
	}
	
	private void UpdateText()
	{
		if (TextObject != null)
		{
			TextObject.Text = showCarret ? _text + "_" : _text;
		}
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		TextObject = GetComponent<ScreenText>();
		// Starts from whatever text the ScreenText already shows.
		_text = TextObject.Text;
	}
	
	protected float carretTimer;
	protected bool showCarret;
	
	protected override void Update ()
	{
		base.Update ();
		
		if (!HasFocus)
		{
			return;
		}
		
		string input = Input.inputString;
		
		if (input.Length > 0)
		{
			string editText = Text;
			
			// Characters after an Enter in the same frame are still applied, since the loop
			// continues after FinishedEntering.
			foreach (char c in input)
			{
				if (c == "\n"[0] || c == "\r"[0])
				{
					FinishedEntering();
				}
				else if (c == "\b"[0])
				{
					if (editText.Length > 0)
					{
						editText = editText.Substring(0, editText.Length - 1);
					}
				}
				else
				{
					editText += c;
				}
			}
			
			// One write per frame, so validation and display update run once however many keys
			// came in.
			Text = editText;
		}
		
		// The first focused frame only records a start time; the caret toggles once more than 0.7
		// seconds of unscaled time have passed.
		if (carretTimer == 0f)
		{
			carretTimer = Time.realtimeSinceStartup;
		}
		else if (Time.realtimeSinceStartup - carretTimer > 0.7f)
		{
			showCarret = !showCarret;
			carretTimer = Time.realtimeSinceStartup;
			UpdateText();
		}
	}
	
	private void FinishedEntering()
	{
		if (OnTextFinished != null)
		{
			OnTextFinished(this);
		}
		
		HasFocus = false;
	}
	
	/// <summary>
	/// Losing focus on disable also hides the caret.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable ();
		HasFocus = false;
	}
}
