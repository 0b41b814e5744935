/*
 * Drives a clickable 2D button that shows one of up to four child visuals (normal, hover, press,
 * inactive), found by name in Awake, plus a trigger sprite whose clickability follows
 * ButtonActive. The mouse handlers choose which visual is hidden: enter shows hover, down shows
 * press and sets IsPressed, up goes back to hover or normal depending on MouseHovering, and click
 * plays ClickSound and then invokes UserClick. With KeepPressed set, a pressed button leaves its
 * visuals untouched on enter, exit and up until IsPressed is cleared from outside. Setting Text or
 * LocalizedTextID pushes the resolved text into every ScreenText under the button.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenButton : ScreenObject 
{
    public delegate void ButtonClicked(ScreenButton button);

    public AudioClip ClickSound;
    
	protected ScreenObject Normal;
	protected ScreenObject Hover;
	protected ScreenObject Press;
	protected ScreenObject Inactive;

    protected Sprite Trigger;

    public ButtonClicked UserClick;
    public bool KeepPressed = false;
    public bool DontReportMissing = false;

	/// <summary>
	/// Backing field for ButtonActive. The setter links the trigger's clickability to this state
	/// and swaps Normal for Inactive. Hover and Press are disabled in both branches.
	/// </summary>
	protected bool _buttonActive = true;
    public bool ButtonActive
    {
        get
        {
            return _buttonActive;
        }
        set
        {
            _buttonActive = value;
            if(Trigger != null)
            {
                Trigger.IsClickable = value;
            }
            if(Inactive != null)
            {
                Inactive.IsEnabled = !value;
            }
            if(Normal != null)
            {
                Normal.IsEnabled = value;
            }
            if(Hover != null)
            {
                Hover.IsEnabled = false;
            }
            if(Press != null)
            {
                Press.IsEnabled = false;
            }
        }
    }
    

	/// <summary>
	/// Records the press that KeepPressed checks. Its setter shows Press or Normal and always hides
	/// Hover.
	/// </summary>
	protected bool _isPressed = false;
    public bool IsPressed
    {
        get
        {
            return _isPressed;
        }
        set
        {
            _isPressed = value;

            if(Normal != null)
            {
                Normal.Hidden = value;
            }
            if(Hover != null)
            {
                Hover.Hidden = true;
            }
            if(Press != null)
            {
                Press.Hidden = !value;
            }
        }
    }

    protected string _text = null;
    public string Text
    {
        get
        {
            // A non-empty LocalizedTextID takes precedence. _text is returned only when no ID is
            // set.
            if (string.IsNullOrEmpty(LocalizedTextID))
            {
                return _text;
            }
            return TextBase.GetText(LocalizedTextID);
        }
        set
        {
            _text = value;
            ResetText();
        }
    }

    [HideInInspector]
    public string _LocalizedTextID = null;
    public string LocalizedTextID
    {
        get
        {
            return _LocalizedTextID;
        }
        set
        {
            _LocalizedTextID = value;
            ResetText();
        }
    }

    /// <summary>
    /// Writes the resolved Text into every ScreenText found under this transform. Both text setters
    /// and Awake call it, so the children always match the current ID or raw text.
    /// </summary>
    protected void ResetText()
    {
        List<ScreenText> texts = Utils.SearchAllObjects<ScreenText>(transform);
        foreach(ScreenText text in texts)
        {
            text.Text = Text;
        }
    }

    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        if(ClickSound != null)
        {
            GameMaster.PlaySound(ClickSound);
        }

        if(UserClick != null)
        {
            UserClick(this);
        }
    }

    public override void OnMouseEnter(Sprite sprite, float x, float y)
    {
        // Skipped only when KeepPressed is set and the button is already pressed, so a latched
        // button keeps its press visual while hovered.
        if (!KeepPressed || !IsPressed)
        {
            if (Normal != null)
            {
                Normal.Hidden = true;
            }
            if (Hover != null)
            {
                Hover.Hidden = false;
            }
            if (Press != null)
            {
                Press.Hidden = true;
            }
        }

        base.OnMouseEnter(sprite, x, y);
    }

    public override void OnMouseExit(float x, float y) 
    {
        if (!KeepPressed || !IsPressed)
        {
            if (Normal != null)
            {
                Normal.Hidden = false;
            }
            if (Hover != null)
            {
                Hover.Hidden = true;
            }
            if (Press != null)
            {
                Press.Hidden = true;
            }
        }
    }

    public override void OnMouseDown(Sprite sprite, float x, float y)
    {
        if(Press != null)
        {
            Press.Hidden = false;
        }
        if(Normal != null)
        {
		    Normal.Hidden = true;
        }
        if(Hover != null)
        {
		    Hover.Hidden = true;
        }
        // Goes through the setter, which applies the same visibility again and records the state
        // that KeepPressed and OnMouseUp check.
        IsPressed = true;

        base.OnMouseDown(sprite, x, y);
    }

    public override void OnMouseUp(Sprite sprite, float x, float y)
    {
        // A latched KeepPressed button skips this block, so it stays pressed after release.
        if (!KeepPressed || !IsPressed)
        {
            if (Press != null)
            {
                Press.Hidden = true;
            }
            if (Normal != null)
            {
                // MouseHovering decides the result: releasing inside the button returns to hover,
                // and releasing outside returns to normal.
                Normal.Hidden = MouseHovering;
            }
            if (Hover != null)
            {
                Hover.Hidden = !MouseHovering;
            }
            _isPressed = false; // the field: the setter would show normal over the hover just set
        }

		base.OnMouseUp(sprite, x, y);
    }	

    protected override void Awake()
    {
        base.Awake();

        // Missing visuals are only logged. Every accessor null-checks them, so a partial button
        // still runs.
        Normal = GetSubobject("normal$", true);
        if (Normal == null && !DontReportMissing)
        {
            Debug.Log("Normal missing");
        }

        Hover = GetSubobject("hover$", true);
        if (Hover == null && !DontReportMissing)
        {
            Debug.Log("Hover missing");
        }

        Press = GetSubobject("press$", true);
        if (Press == null && !DontReportMissing)
        {
            Debug.Log("Press missing");
        }

        // Inactive starts hidden. Normal is left as authored.
        Inactive = GetSubobject("inactive$", true);
        if(Inactive != null)
        {
            Inactive.Hidden = true;
        }

		// Tries three names in order, clickable_area$, then trigger, then Collider, and keeps the
		// first sprite found.
		Trigger = GetSprite("clickable_area$", true);
		if(Trigger == null)
		{
			Trigger = GetSprite("trigger", false);
		}
        if(Trigger == null)
        {
            Trigger = GetSprite("Collider", false);
        }

        if(Trigger == null)
        {
			Debug.LogWarning("Can't find trigger for button " + name, this);
        }

        // Test to see if the button is fully copletely
        if (Normal == null || Press == null || Hover == null)
        {
            if (!DontReportMissing)
            {
                Debug.LogWarning("Button " + name + " missing subobjects!", this);
            }
        }

        // Press and hover start hidden, so only normal (or whatever is authored) shows before the
        // first mouse event.
        if(Press != null)
        {
            Press.Hidden = true;
        }
        if(Hover != null)
        {
            Hover.Hidden = true;
        }

        // Runs once at the end of Awake, so a LocalizedTextID set in the inspector reaches the
        // child texts.
        ResetText();
    }
}
