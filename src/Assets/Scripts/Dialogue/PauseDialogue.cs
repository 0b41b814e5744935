/*
 * Runs the in-game pause menu as a single instance reached through static members. Start registers
 * it, wires its buttons and hides it without a sound. Each button first closes the pause menu,
 * then either resumes play, opens options, shows a demo notice, or asks to confirm quitting.
 */
using UnityEngine;

/// <summary>
/// Pause dialogue
/// </summary>
public class PauseDialogue : ScreenObject
{
    protected static PauseDialogue _instance;

    public static bool IsActive
    {
        get { return _instance != null ? _instance.IsEnabled : false; }
    }

    /// <summary>
    /// Plays the open sound only when the menu was hidden; without a registered instance the call
    /// does nothing.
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
    /// The close sound plays only if the menu was visible.
    /// </summary>
    public static void Close()
    {
        if (_instance != null)
        {
            if (_instance.IsEnabled)
            {
                SoundManager.PlaySound(GameMaster.Instance.WindowCloseSound);
            }
            _instance.IsEnabled = false;
        }
    }

    protected override void Start()
    {
        base.Start();
        _instance = this;

        ScreenButton b = GetSubobject("button1", false) as ScreenButton;
        b.UserClick = (x) =>
            {
                Close();
            };
        b = GetSubobject("button2", false) as ScreenButton;
        b.UserClick = (x) =>
            {
                Close();
                OptionsDialogue.Show();
            };
        b = GetSubobject("button3", false) as ScreenButton;
        b.UserClick = (x) =>
            {
                Close();
                HudMessage.ShowMessage("Demo", "Not available in the demo.", null, 0, HudMessage.MessageType.OK);
            };
        b = GetSubobject("button4", false) as ScreenButton;
        // After closing, a confirmation box asks about quitting: OK returns to the main menu, any
        // other answer reopens this pause menu through Show.
        b.UserClick = (x) =>
            {
                Close();
                HudMessage.ShowMessage(TextBase.GetText("INGAME_QUIT"),
                    TextBase.GetText("INGAME_QuitQuestion"),
                    (int id, HudMessage.MessageType res) =>
                    {
                        if (res == HudMessage.MessageType.OK)
                        {
                            GameMaster.ToMainMenu();
                        }
                        else
                        {
                            Show();
                        }
                    },
                    1, HudMessage.MessageType.OKCANCEL // ok, cancel
                );
            };

        b = GetSubobject("close_button", false) as ScreenButton;
        b.UserClick = (x) =>
            {
                Close();
            };

        // Set directly instead of through Close so the start-up hide plays no sound.
        IsEnabled = false;
    }
}
