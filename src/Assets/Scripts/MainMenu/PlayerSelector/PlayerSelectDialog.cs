/*
 * Lists saved profiles on a fixed set of buttons and lets the player select, delete or add one.
 * Show refreshes the buttons from ProfileManager. Clicking a profile button stores its index in
 * selected, Select writes that index as the current profile, and both Select and Close hand back
 * to MainMenu.ProfileChanged. While a message box is up, the dialogue hides itself and reappears
 * in the message callback.
 */
using UnityEngine;

public class PlayerSelector : ScreenObject
{
    public ScreenButton CloseButton;

    public ScreenButton NewButton;

    public ScreenButton DeleteButton;

    public ScreenButton SelectButton;

    public MainMenu MenuMaster;

    public ProfileSelectButton[] ProfileButtons;

    /// <summary>
    /// Index into ProfileButtons of the highlighted profile; reset to the current profile index on
    /// each UpdateProfileButtons.
    /// </summary>
    protected int selected;

    protected override void Awake()
    {
        base.Awake();
        CloseButton.UserClick = (x) =>
            {
                Close();
            };
        NewButton.UserClick = (x) =>
            {
                // The number of buttons caps the number of profiles: with 4 buttons a fifth
                // profile is refused.
                if (ProfileManager.ProfileCount >= ProfileButtons.Length)
                {
                    HudMessage.ShowMessage(TextBase.GetText("INGAME_NEWPLAYER"),
                        TextBase.GetText("INGAME_PROFILESFULL"), null, 0, HudMessage.MessageType.OK);
                }
                else
                {
                    // Hidden before MainMenu opens the name editor; passing true makes a cancel
                    // there return to this selector.
                    IsEnabled = false;
                    MenuMaster.CreateNewPlayer(true);
                }
            };
        DeleteButton.UserClick = (x) =>
            {
                if (selected < 0)
                {
                    return;
                }
                // The last remaining profile is never deleted; the player only sees a notice.
                if (ProfileManager.ProfileCount == 1)
                {
                    IsEnabled = false;
                    HudMessage.ShowMessage(TextBase.GetText("INGAME_DELETE"),
                        TextBase.GetText("INGAME_LASTPROFILE"), (int id, HudMessage.MessageType res) =>
                        {
                            IsEnabled = true;
                        }, 0, HudMessage.MessageType.OK);
                    return;
                }

                IsEnabled = false;
                HudMessage.ShowMessage(TextBase.GetText("INGAME_DELETE"),
                    TextBase.GetText("INGAME_DELETEPLAYER"), (int id, HudMessage.MessageType res) =>
                    {
                        IsEnabled = true;
                        if (res == HudMessage.MessageType.OK)
                        {
                            ProfileManager.DeleteProfile(selected);
                            UpdateProfileButtons();
                        }
                    }, 1, HudMessage.MessageType.OKCANCEL); // ok, cancel
            };
        SelectButton.UserClick = (x) =>
            {
                ProfileManager.CurrentProfileIndex = selected;
                Close();
            };

        for (int i = 0; i < ProfileButtons.Length; i++)
        {
            // x is the clicked button; every other button is deselected and the clicked one's
            // index is stored, so at most one stays marked.
            ProfileButtons[i].SelectionClicked = (x) =>
                {
                    for (int j = 0; j < ProfileButtons.Length; j++)
                    {
                        var but = ProfileButtons[j];
                        if (but != x)
                        {
                            but.Selected = false;
                        }
                        else
                        {
                            selected = j;
                        }
                    }
                };
        }
    }

    protected override void Start()
    {
        base.Start();
        IsEnabled = false;
    }

    private void UpdateProfileButtons()
    {
        var profileNames = ProfileManager.GetProfileNames();
        // Resets the selection to the current profile, also after a delete.
        selected = ProfileManager.CurrentProfileIndex;

        for (int i = 0; i < ProfileButtons.Length; i++)
        {
            // Buttons beyond the profile count are hidden: 3 profiles on 5 buttons shows buttons 0
            // to 2 and hides 3 and 4.
            if (i >= profileNames.Length)
            {
                ProfileButtons[i].IsEnabled = false;
            }
            else
            {
                ProfileButtons[i].IsEnabled = true;
                ProfileButtons[i].Text = profileNames[i];
                ProfileButtons[i].Selected = i == selected;
            }
        }
        if (profileNames.Length > ProfileButtons.Length)
        {
            Debug.LogWarning("More profiles that can be shown!");
        }
    }

    public void Show()
    {
        IsEnabled = true;
        UpdateProfileButtons();
    }

    /// <summary>
    /// Also reached from the close button, so MainMenu.ProfileChanged runs even when no profile was
    /// picked.
    /// </summary>
    private void Close()
    {
        IsEnabled = false;
        MenuMaster.ProfileChanged();
    }
}
