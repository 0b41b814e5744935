/*
 * Drives the main menu scene with a small state machine in Update. It waits for the animated intro
 * to end, shows the menu buttons, and forces profile creation when no valid profile exists.
 * Starting a new game goes through the difficulty dialogue, a black-bar intro text, an intro video
 * and then GameMaster.StartNewGame, one Update state per step. SubmenuActive is the shared switch
 * for dialogues: while a player selector, name editor, difficulty or options dialogue is up, it
 * shows the black screen, disables the main buttons and enables camera zoom.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public GameObject ArtData;

    public GameObject GUIData;

    public GameObject ParticleEffect;

    public GameObject Characters;

    public GameObject BlackScreen;

    [HideInInspector]
    public Animation AnimatedIntro;

    public AudioClip MenuMusic;

    // UI
    public ScreenButton BonusButton;

    public ScreenButton CreditsButton;

    public ScreenButton ExitButton;

    public ScreenButton OptionsButton;

    public ScreenButton PlayButton;

    public ScreenObject MainButtons;

    public DifficultyDialogue Difficulty;

    public PlayerWelcomeButton WelcomeButton;

    public PlayerSelector PlayerSelector;

    public ProfileNameEdit PlayerNameEdit;

    private bool optionsActive;

    /// <summary>
    /// Starts at Init, the enum's first value, so Update first waits for the intro animation.
    /// </summary>
    private MainMenuState state;

    private enum MainMenuState
    {
        Init,
        Menu,
        PreIntro,
        Intro,
        Loading,
    }

    /// <summary>
    /// Remembers whether the name editor was opened from the player selector, so a cancel returns
    /// there instead of to the menu.
    /// </summary>
    private bool createCallbackSelector;

    /// <summary>
    /// An empty scene from the save file means no game is in progress, so a new game starts through
    /// the difficulty choice; a finished profile only gets a notice.
    /// </summary>
    private void ContinueGame()
    {
        string scene = GameMaster.CurrentSceneFromSaveFile();
        if (string.IsNullOrEmpty(scene))
        {
            ShowDifficulty();
        }
        else
        {
            if (GameMaster.FinishedGame)
            {
                HudMessage.ShowMessage("Finished", "You already finished the demo with this profile.",
                    null, 0, HudMessage.MessageType.OK);
            }
            else
            {
                GameMaster.ContinueGame();
            }
        }
    }

    private void Awake()
    {
        SoundManager.StopAllSounds();
        // The black screen stays up while the notice is shown and is cleared in the message
        // callback, when the notice closes.
        BonusButton.UserClick = (x) =>
            {
                EnableBlackScreen = true;
                HudMessage.ShowMessage("Demo", "Not available in the demo.", (call, type) =>
                    {
                        EnableBlackScreen = false;
                    }, 0, HudMessage.MessageType.OK);
            };
        CreditsButton.UserClick = (x) =>
            {
                EnableBlackScreen = true;
                HudMessage.ShowMessage("Demo", "Not available in the demo.", (call, type) =>
                    {
                        EnableBlackScreen = false;
                    }, 0, HudMessage.MessageType.OK);
            };
        ExitButton.UserClick = (x) =>
            {
                EnableBlackScreen = true;
                HudMessage.ShowMessage(TextBase.GetText("INGAME_QUIT"),
                    TextBase.GetText("INGAME_QuitQuestion"),
                    (int id, HudMessage.MessageType res) =>
                    {
                        EnableBlackScreen = false;
                        if (res == HudMessage.MessageType.OK)
                        {
                            Application.Quit();
                        }
                    },
                    1, HudMessage.MessageType.OKCANCEL // ok, cancel
                );
            };

        // The options dialogue has no close callback here, so optionsActive lets Update notice
        // when it closes and restore the menu.
        OptionsButton.UserClick = (x) =>
            {
                SubmenuActive = true;
                optionsActive = true;
                OptionsDialogue.Show();
            };

        PlayButton.UserClick = (x) =>
            {
                ContinueGame();
            };

        // true means a difficulty was confirmed and the intro starts; any other result just leaves
        // the submenu.
        Difficulty.OnCloseDialogue = (x) =>
            {
                if (x)
                {
                    // proceed to start game
                    StartIntro();
                }
                else
                {
                    SubmenuActive = false;
                }
            };

        WelcomeButton.MenuMaster = this;
        PlayerSelector.MenuMaster = this;

        PlayerNameEdit.OnFinished += (x) =>
            {
                // An empty name is ignored and the editor stays open.
                if (string.IsNullOrEmpty(PlayerNameEdit.Text))
                {
                    return;
                }
                PlayerNameEdit.IsEnabled = false;
                // An existing name is not created again; the selector opens instead so the player
                // can pick that profile.
                if (ProfileManager.ProfileExists(PlayerNameEdit.Text))
                {
                    ShowPlayerSelector();
                }
                else
                {
                    ProfileManager.CreateProfile(PlayerNameEdit.Text);
                    ProfileChanged();
                }
            };
        PlayerNameEdit.OnCanceled += (x) =>
            {
                // Without a valid profile the cancel is ignored, so the player cannot leave the
                // editor without creating one.
                if (!ProfileManager.HasValidProfile)
                {
                    return;
                }
                if (createCallbackSelector)
                {
                    ShowPlayerSelector();
                }
                else
                {
                    SubmenuActive = false;
                }
                PlayerNameEdit.IsEnabled = false;
            };
        PlayerNameEdit.IsEnabled = false;

        MainButtons.IsEnabled = false;

        EnableBlackScreen = false;
    }

    private bool EnableBlackScreen
    {
        get { return BlackScreen.activeSelf; }
        set { BlackScreen.SetActive(value); }
    }

    private void Start()
    {
        if (MenuMusic != null)
        {
            MusicManager.PlayMusic(MenuMusic);
        }
    }

    private void ToggleObject(GameObject go)
    {
        go.SetActive(!go.activeSelf);
    }

    private void Update()
    {
        switch (state)
        {
            case MainMenuState.Init:
            {
                // The cursor is scaled to zero while the intro animation plays and restored once
                // it ends.
                if (AnimatedIntro.isPlaying)
                {
                    MouseCursor.Instance.SetScale(0);
                    return;
                }
                else
                {
                    MouseCursor.Instance.SetScale(1);
                    state = MainMenuState.Menu;
                    MainButtons.IsEnabled = true;
                    if (!ProfileManager.HasValidProfile)
                    {
                        CreateNewPlayer(false);
                    }
                }
                break;
            }
            case MainMenuState.PreIntro:
            {
                // Waits until the black-bar intro text shown by StartIntro has closed.
                if (!Blackbar.IsActive)
                {
                    PlayIntroVideo();
                }
                break;
            }
            case MainMenuState.Intro:
            {
                // Once the video ends, the movie audio volume lowered in PlayIntroVideo goes back
                // to 1 before the new game loads.
                if (!FSMoviePlayer.IsPlaying)
                {
                    FSMoviePlayer.AudioTrackVolume = 1;
                    GameMaster.StartNewGame();
                    state = MainMenuState.Loading;
                    SoundManager.StopAllSounds();
                    Blackbar.ClearTexts();
                }
                break;
            }
            case MainMenuState.Menu:
            case MainMenuState.Loading:
            default:
                if (optionsActive)
                {
                    if (!OptionsDialogue.IsActive)
                    {
                        optionsActive = false;
                        SubmenuActive = false;
                    }
                }
                break;
        }
    }

    private void ShowDifficulty()
    {
        SubmenuActive = true;
        Difficulty.Show();
    }

    public void CreateNewPlayer(bool fromSelector)
    {
        createCallbackSelector = fromSelector;
        SubmenuActive = true;
        PlayerNameEdit.Text = string.Empty;
        PlayerNameEdit.Show();
    }

    public void ShowPlayerSelector()
    {
        SubmenuActive = true;
        PlayerSelector.Show();
    }

    public void ProfileChanged()
    {
        SubmenuActive = false;
        WelcomeButton.UpdateName();
    }

    private bool _submenu;

    /// <summary>
    /// Setting true shows the black screen, disables the main buttons and enables camera zoom;
    /// false reverses all three.
    /// </summary>
    private bool SubmenuActive
    {
        get { return _submenu; }
        set
        {
            EnableBlackScreen = value;
            _submenu = value;
            MainButtons.IsEnabled = !value;
            SceneCamera.ZoomCameraEnabled = value;
        }
    }

    private void StartIntro()
    {
        MusicManager.StopMusic();
        // Must come before the lines below. Clearing the submenu turns the black screen off and
        // the main buttons on, and those lines then override this with the buttons off and an
        // opaque black screen on the HUD layer.
        SubmenuActive = false;
        MainButtons.IsEnabled = false;

        BlackScreen.SetActive(true);
        BlackScreen.GetComponent<Sprite>().SpriteColor = new Color(0f, 0f, 0f, 1f);
        BlackScreen.layer = LayerMask.NameToLayer("HUD");

        ArtData.SetActive(false);

        GameMaster.ShowBlackBar(TextBase.GetText("DLG_Intro_01"), "DLG_Intro_01");

        state = MainMenuState.PreIntro;
    }

    private void PlayIntroVideo()
    {
        // Lowered to 0.6 during the intro video; the Intro state sets it back to 1.
        FSMoviePlayer.AudioTrackVolume = 0.6f;
        FSMoviePlayer.PlayVideo("REM_V01", "REM_V01_audio", true);
        FSMoviePlayer.ShowSkipText = true;
        FSMoviePlayer.BlackBackground = true;
        state = MainMenuState.Intro;
    }

    public AnimatedCharacter CharacterAnimation;
}
