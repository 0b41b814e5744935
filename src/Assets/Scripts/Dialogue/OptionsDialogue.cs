/*
 * Runs an options panel as a single instance reached through static members. Start registers the
 * instance, wires the close and OK buttons, the volume sliders, the difficulty button and the
 * toggles, then hides the panel silently. Each later OnEnable copies the current music, sound,
 * difficulty, subtitle, cursor and full-screen settings into the controls, and control events
 * write back into those settings at once. Closing after setup also asks GameMaster to update the
 * save game.
 */
using UnityEngine;

/// <summary>
/// Options dialogue.
/// </summary>
public class OptionsDialogue : ScreenObject
{
    protected static OptionsDialogue _instance;

    /// <summary>
    /// False when no instance has registered yet, so callers can ask before the panel's Start has
    /// run.
    /// </summary>
    public static bool IsActive
    {
        get { return _instance != null ? _instance.IsEnabled : false; }
    }

    /// <summary>
    /// Does nothing until Start has registered the instance; the open sound plays only on a
    /// hidden-to-shown change, so repeated calls stay silent.
    /// </summary>
    public static void Show()
    {
        if (_instance != null)
        {
            if (!_instance.IsEnabled)
            {
                SoundManager.PlaySound(GameMaster.Instance.WindowOpenSound);
            }
            _instance.IsEnabled = true;
        }
    }

    /// <summary>
    /// withSound is false only for the hidden start-up close; the save-game update is skipped until
    /// setup has finished, so the initial hide writes nothing.
    /// </summary>
    public static void Close(bool withSound = true)
    {
        if (_instance != null)
        {
            if (_instance.IsEnabled && withSound)
            {
                SoundManager.PlaySound(GameMaster.Instance.WindowCloseSound);
            }
            _instance.IsEnabled = false;
            if (_instance.initialized)
            {
                GameMaster.UpdateSaveGame(true);
            }
        }
    }

    protected Slider MusicSlider;

    protected Slider SoundsSlider;

    protected ScreenButton DifficultyButton;

    protected ToggleButton SubToggle;

    protected ToggleButton CurToggle;

    protected ToggleButton FullToggle;

    protected ToggleButton WideToggle;

    protected bool initialized;

    /// <summary>
    /// The controls are only looked up in Start, so the refresh is skipped on the first enable,
    /// before they exist.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (initialized)
        {
            MusicSlider.Value = MusicManager.MusicVolume;
            SoundsSlider.Value = SoundManager.Volume;
            UpdateDiffButton();
            SubToggle.Toggle = GameSettings.Subtitles;
            CurToggle.Toggle = GameSettings.CustomCursor;
            FullToggle.Toggle = GameSettings.FullScreen;
        }
    }

    protected void UpdateDiffButton()
    {
        DifficultyButton.LocalizedTextID = GameSettings.DifficultyLocalizedID;
    }

    /// <summary>
    /// Moves the panel one level up the hierarchy, to its grandparent, before the base setup runs;
    /// a panel without a grandparent throws here.
    /// </summary>
    protected override void Awake()
    {
        transform.parent = transform.parent.parent;
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        // Registered first so the static Show and Close calls below already reach this panel.
        _instance = this;

        ScreenButton close = GetSubobject("close_button", false) as ScreenButton;
        close.UserClick = (x) =>
            {
                Close();
            };
        close = GetSubobject("buttonok", false) as ScreenButton;
        close.UserClick = (x) =>
            {
                Close();
            };

        MusicSlider = GetSubobject("slider", false) as Slider;
        SoundsSlider = GetSubobject("slider2", false) as Slider;

        // Ignored until Start completes, so nothing is written back to the managers during setup.
        MusicSlider.OnChange += (val) =>
            {
                if (initialized)
                {
                    MusicManager.MusicVolume = val;
                }
            };

        SoundsSlider.OnChange += (val) =>
            {
                if (initialized)
                {
                    SoundManager.Volume = val;
                }
            };

        DifficultyButton = GetSubobject("buttondifficulty", false) as ScreenButton;
        // Each click advances the difficulty setting and then relabels the button from the new
        // setting's text ID.
        DifficultyButton.UserClick += (x) =>
        {
            GameSettings.SwitchDifficulty();
            UpdateDiffButton();
        };

        SubToggle = GetSubobject("toggle1", false) as ToggleButton;
        // x.Toggle is read inside the click handler, so the setting takes the button's state as
        // the click leaves it.
        SubToggle.UserClick += (x) =>
        {
            GameSettings.Subtitles = x.Toggle;
        };

        CurToggle = GetSubobject("toggle2", false) as ToggleButton;
        CurToggle.UserClick += (x) =>
        {
            GameSettings.CustomCursor = x.Toggle;
        };

        FullToggle = GetSubobject("toggle3", false) as ToggleButton;
        FullToggle.UserClick += (x) =>
        {
            GameSettings.FullScreen = x.Toggle;
        };

        // Must run before initialized is set: that keeps the start-up hide silent and skips the
        // save-game update.
        Close(false);
        initialized = true;
    }
}
