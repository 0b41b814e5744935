/*
 * Drives a two-state button that flips Toggle on each click, shows the On or Off sprite to match,
 * calls UserClick and then plays the on or off sound. An optional hover sprite replaces both state
 * sprites while the mouse is over the button and restores the matching one on exit.
 * LocalizedTextID is forwarded to the first ScreenText under the button.
 */
using UnityEngine;

public class ToggleButton : ScreenObject 
{
    public delegate void ToggleChanged(ToggleButton button);

    public AudioClip ToggleSound;
    public AudioClip ToggleSoundOff;

	protected Sprite ToggleOn;
	protected Sprite ToggleOff;
	protected Sprite Hover;

    protected ScreenText TextArea;
    public ToggleChanged UserClick;

	/// <summary>
	/// Holds the toggle state. Start reapplies it through the setter so the inspector value is
	/// shown.
	/// </summary>
	protected bool _buttonActive = true;
    public bool Toggle
    {
        get
        {
            return _buttonActive;
        }
        set
        {
			_buttonActive = value;
			if(ToggleOn != null)
			{
				ToggleOn.Hidden = !value;
			}
			if(ToggleOff != null)
			{
				ToggleOff.Hidden = value;
			}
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
			// The setter can run before Awake has found the text, so the ScreenText is looked up
			// lazily here.
			if(TextArea == null)
			{
				TextArea = Utils.FindObject<ScreenText>(transform, false);
			}
			if(TextArea != null)
			{
            	TextArea.LocalizedTextID = value;
			}
        }
    }

    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        // UserClick runs after the flip, so the handler reads the new value. The sound plays after
        // the handler.
        Toggle = !Toggle;
        if(UserClick != null)
        {
            UserClick(this);
        }

        if (Toggle)
        {
            GameMaster.PlaySound(ToggleSound);
        }
        else
        {
            // With no separate off sound, ToggleSound is used for both directions.
            if (ToggleSoundOff != null)
            {
                GameMaster.PlaySound(ToggleSoundOff);
            }
            else
            {
                GameMaster.PlaySound(ToggleSound);
            }
        }
    }

    public override void OnMouseEnter(Sprite sprite, float x, float y)
    {
        // Without a hover sprite the state sprites are left as they are.
        if(Hover != null)
        {
		    Hover.Hidden = false;

		    if(ToggleOn != null)
		    {
			    ToggleOn.Hidden = true;
		    }

		    if(ToggleOff != null)
		    {
			    ToggleOff.Hidden = true;
		    }
        }

        base.OnMouseEnter(sprite, x, y);
    }

    public override void OnMouseExit(float x, float y) 
    {
        if(Hover != null)
        {
		    Hover.Hidden = true;

		    if(ToggleOn != null)
		    {
			    // Uses the field so the restored sprite matches the current state.
			    ToggleOn.Hidden = !_buttonActive;
		    }
		    if(ToggleOff != null)
		    {
			    ToggleOff.Hidden = _buttonActive;
		    }
        }

        base.OnMouseExit(x, y);
    }

    protected override void Awake()
    {
        base.Awake();

		// Tries the capitalized name first, then the lowercase one.
		ToggleOff = GetSprite("Off", false);
		if(ToggleOff == null)
		{
			ToggleOff = GetSprite("off", false);
		}
		ToggleOn = GetSprite("On", false);
		if(ToggleOn == null)
		{
			ToggleOn = GetSprite("on", false);
		}
        Hover = GetSprite("hover", false);
        if(Hover != null)
        {
            Hover.Hidden = true;
        }

        TextArea = Utils.FindObject<ScreenText>(transform, false);
		if(TextArea != null)
		{
    		TextArea.LocalizedTextID = _LocalizedTextID;
		}
	}

    /// <summary>
    /// Runs after Awake has found the sprites, so the initial state can be shown.
    /// </summary>
    protected override void Start()
    {
		Toggle = _buttonActive;
    }
}
