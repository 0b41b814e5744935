using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime.InteropServices;
using System.IO;

/// <summary>
/// Main game controller - controls almost everything :)
/// </summary>
public class GameMaster : MonoBehaviour
{
    #region DEFINES
    /// <summary>
    /// Delay for loading a scene - allows transition to fade to black
    /// before scene is loaded (otherwise it would be abrupt)
    /// </summary>
    public const float SceneLoadTimer = 0.5f;
    #endregion

    #region PROPERTIES
    /// <summary>
    /// Stays NotInitialized until the first ReportSceneLoaded call classifies a screen. In this
    /// state InventoryCount returns 0, GetInventoryItem returns null and CurrentScreenName returns
    /// null.
    /// </summary>
    protected GameScreenType _currentScreenType = GameScreenType.NotInitialized;
    /// <summary>
    /// Type of current screen
    /// </summary>
    protected GameScreenType CurrentScreenType
    {
        get { return _currentScreenType; }
        set
        {
            _currentScreenType = value;

            switch (value)
            {
                case GameScreenType.NormalLocation:
                    break;

                case GameScreenType.Clueboard:
                    break;

                case GameScreenType.MainMenu:
                    break;

                case GameScreenType.Map:
                    break;

                case GameScreenType.HOScreen:
                    break;
            }
        }
    }

    protected string _currentChapter = "Chapter1";
    /// <summary>
    /// Current chapter ID
    /// </summary>
    public static string CurrentChapter { get { return Instance._currentChapter; } }

    /// <summary>
    /// Get the texts component from this game
    /// </summary>
    public static TextBase Texts { get { return TextBase.Instance; } }
    #endregion

    #region SOUNDS
    /// <summary>
    /// General sfx for picking up a normal inventory item
    /// </summary>
    public AudioClip ItemSound;
    /// <summary>
    /// General sfx for picking up a clue
    /// </summary>
    public AudioClip ClueSound;
    /// <summary>
    /// General sfx for opening clueboard
    /// </summary>
    public AudioClip ClueBoardSound;
    /// <summary>
    /// General sfx for selecting inventory item
    /// </summary>
    public AudioClip ItemInventorySound;
    /// <summary>
    /// General sfx for deselecting inventory item
    /// </summary>
    public AudioClip ItemReleaseSound;
    /// <summary>
    /// General sfx for closing zoom view
    /// </summary>
    public AudioClip WindowCloseSound;
    /// <summary>
    /// General sfx for opening zoom view
    /// </summary>
    public AudioClip WindowOpenSound;
    /// <summary>
    /// General walking sfx
    /// </summary>
    public AudioClip StepsSound;
    /// <summary>
    /// SFX that plays on HO glimmer
    /// </summary>
    public AudioClip HOGlimmerSound;
    /// <summary>
    /// SFX that plays when picking an HO for clue board
    /// </summary>
    public AudioClip HOItemSound;
    #endregion SOUNDS

    #region ICONS
    /// <summary>
    /// Icon which travels to the book button
    /// </summary>
    public PackedTexture DiaryPickIcon;
    /// <summary>
    /// Icon which travels to the clue button
    /// </summary>
    public PackedTexture CluePickIcon;
    #endregion

    /// <summary>
    /// Global font used in this game
    /// </summary>
    public Font DefaultFont;

    /// <summary>
    /// Inventory HUD
    /// </summary>
    public InventoryHUD InventoryHUD;

    /// <summary>
    /// Adventure HUD
    /// </summary>
    public AdventureHUD AdventureHUD;

    /// <summary>
    /// HUD showing the zoom frame
    /// </summary>
    public ZoomFrame ZoomFrameHUD;

    /// <summary>
    /// Graphics for the 1st person hint
    /// </summary>
    protected ActivePlaceSparkle HintSparkle;

    /// <summary>
    /// Button focused on clues
    /// </summary>
    public ClueButton ClueButton;
    /// <summary>
    /// Button focused on the journal
    /// </summary>
    public BookButton BookButton;

    /// <summary>
    /// Cache for the clue button position
    /// </summary>
    protected Vector3 ClueButtonPosition;
    /// <summary>
    /// Cache for the diary button position
    /// </summary>
    protected Vector3 DiaryButtonPosition;

    /// <summary>
    /// Singleton, please use Instance property
    /// </summary>
    protected static GameMaster _instance;

    /// <summary>
    /// True if game currently loads a new screen
    /// </summary>
    protected static bool isLoading = false;

    /// <summary>
    /// True if gamemaster has been destroyed
    /// </summary>
    protected static bool isDisabled = false;

    /// <summary>
    /// True if the game has been completed
    /// </summary>
    public static bool FinishedGame = false;

    /// <summary>
    /// The inventory manager for the game
    /// </summary>
    public InventoryManager Inventory = new InventoryManager();

    /// <summary>
    /// The clue manager for the game
    /// </summary>
    public ClueManager Clues = new ClueManager();

    /// <summary>
    /// The diary manager for the game
    /// </summary>
    public DiaryManager Diary = new DiaryManager();

    /// <summary>
    /// The task manager for the game
    /// </summary>
    public GameTaskManager Tasks = new GameTaskManager();

    /// <summary>
    /// Last touched object during mouse moves
    /// </summary>
    public ScreenObject LastTouchedObject = null;

    /// <summary>
    /// Last touched sprite during mouse moves (means first sprite for last touched object)
    /// </summary>
    public Sprite LastTouchedSprite = null;

    /// <summary>
    /// Last clicked sprite (down)
    /// </summary>
    public Sprite LastClickedSprite = null;

    /// <summary>
    /// Active objects in the current scene controlled by their triggering system
    /// </summary>
    public List<ScreenObject> ActiveObjects = new List<ScreenObject>();

    /// <summary>
    /// Collection mapping sprite to a specific screen object
    /// </summary>
    public Dictionary<Sprite, ScreenObject> SpriteDictionary = new Dictionary<Sprite, ScreenObject>();

    /// <summary>
    /// Collection of all trigger bools in the game and their values
    /// </summary>
    public Dictionary<string, bool> BoolTriggers = null;

    /// <summary>
    /// Number of frames since last FPS calc
    /// </summary>
    protected int frameCount = 0;
    /// <summary>
    /// Total time since last FPS calc
    /// </summary>
    protected float totalTime = 0f;
    /// <summary>
    /// Current frames per second
    /// </summary>
    public float FPS { get; private set; }
    /// <summary>
    /// Autosave timer
    /// </summary>
    protected float autoSaveTimer = 0f;
    /// <summary>
    /// Timeout for autosaving
    /// </summary>
    protected static float autoSaveTimerValue = 60f;

    /// <summary>
    /// Is this the demo version?
    /// </summary>
    protected static bool IsDemoVersion = true;

    /// <summary>
    /// Debug component
    /// </summary>
    private IngameDebug debugger;

    /// <summary>
    /// Mouse X coord with offsets applied
    /// </summary>
    public float ScreenMouseX;
    /// <summary>
    /// Mouse Y coord with offsets applied
    /// </summary>
    public float ScreenMouseY;

    /// <summary>
    /// Index of zoom layer
    /// </summary>
    protected int ZoomLayer;
    /// <summary>
    /// Index of HUD layer
    /// </summary>
    protected int HUDLayer;

    /// <summary>
    /// Timer for inv hints
    /// </summary>
    public float HintTimer = 0f;
    /// <summary>
    /// Timer for puzzle skip
    /// </summary>
    public float SkipTimer = 0f;

    /// <summary>
    /// Is item scene opening action delayed to allow gui redraws?
    /// </summary>
    private bool doDelayedItemSceneActivation = false;
    /// <summary>
    /// Timer for delayed item scene spawn.
    /// </summary>
    private float delayedItemSceneTimer;
    /// <summary>
    /// Item scene location before delayed activation
    /// </summary>
    private Vector3 itemScenePos;
    /// <summary>
    /// Has input handler been initialized?
    /// </summary>
    private bool handlerInit = false;
    /// <summary>
    /// Default screen width
    /// </summary>
    private int defaultScreenWidth = -1;
    /// <summary>
    /// Default screen height
    /// </summary>
    private int defaultScreenHeight = -1;
    /// <summary>
    /// Old fullscreen state
    /// </summary>
    private bool oldFS;
    /// <summary>
    /// Old window width
    /// </summary>
    private int winWidth;
    /// <summary>
    /// Old window height
    /// </summary>
    private int winHeight;

    /// <summary>
    /// This will return false after the location is loaded until the first fade effect is complete.
    /// </summary>
    public bool inAct = false;

    /// <summary>
    /// Current full screen scene
    /// </summary>
    private ScreenMaster currentScreen = null;

    /// <summary>
    /// Name of the next scene to be loaded.
    /// </summary>
    protected string SceneToLoad = null;

    /// <summary>
    /// True if game is delaying scene switch - e.g. fade to black or other transition effect
    /// </summary>
    protected bool delayedLoading = false;
    /// <summary>
    /// When using delayedLoading, it specifies time until next scene is loaded.
    /// </summary>
    protected float delayedTimer = 0f;
    /// <summary>
    /// Name of delayed scene to load.
    /// </summary>
    protected string delayedScene = null;

    /// <summary>
    /// The last item scene picked from the inventory
    /// </summary>
    public ItemScene currentItemScene = null;

    /// <summary>
    /// Returns named boolean variable value
    /// </summary>
    /// <param name="trigger">Name of the boolean</param>
    /// <returns></returns>
    public static bool EvalTrigger(string trigger)
    {
        // BoolTriggers is null until LoadData runs. Unknown names are logged and read as false.
        bool res;
        if (Instance.BoolTriggers.TryGetValue(trigger, out res))
            return res;

        Debug.LogError(trigger + " is not a trigger!");
        return false;
    }

    /// <summary>
    /// Sets a named boolean to specified value
    /// </summary>
    /// <param name="trigger">Name of the boolean</param>
    /// <param name="value">Value to set</param>
    /// <returns></returns>
    public static void SetTrigger(string trigger, bool value)
    {
        // Unknown names are never added, so the key set stays equal to the project's trigger list.
        if (!Instance.BoolTriggers.ContainsKey(trigger))
        {
            Debug.LogError(trigger + " is not valid global trigger!");
        }
        else
        {
            Instance.BoolTriggers[trigger] = value;
        }
    }

    /// <summary>
    /// Allow cheat hints?
    /// </summary>
    public static bool HintCheat = false;

    /// <summary>
    /// Number of collectible objects currently collected
    /// </summary>
    public int CollectibleCount = 0;

    /// <summary>
    /// The interaction overlay currently opened by player
    /// </summary>
    protected ZoomView _currentZoom = null;
    /// <summary>
    /// Next zoom view that will be delayed
    /// </summary>
    private ZoomView delayedZoomToClose = null;
    /// <summary>
    /// Timer for delayed closing
    /// </summary>
    private float delayedZoomTimer;

    /// <summary>
    /// Block all input for mouse and keyboard if true
    /// </summary>
    public bool CustomInputBlocker = false;

    /// <summary>
    /// Returns current inventory HUD mode
    /// </summary>
    public int InventoryCount
    {
        get
        {
            switch (CurrentScreenType)
            {
                case GameScreenType.NormalLocation:
                    return Inventory.Count;

                case GameScreenType.Clueboard:
                    return UnassignedClues;

                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Number of clues not assigned to any hypos
    /// </summary>
    public int UnassignedClues
    {
        get { return Clues.GetUnassignedClueCount(_currentChapter); }
    }

    /// <summary>
    /// Last save file data (result of recent forced load before scene init)
    /// </summary>
    private XMLNode CurrentSaveData = null;

    /// <summary>
    /// Current instance of the puzzle. Used for skip and apply operations.
    /// </summary>
    private PuzzleBase currentPuzzle = null;

    /// <summary>
    /// If true, fast travel to locations by map is blocked
    /// </summary>
    public static bool FastTravelLocked = false;

    #region SINGLETON
    /// <summary>
    /// Returns singleton instance of the GameMaster
    /// </summary>
    public static GameMaster Instance
    {
        get
        {
            // lazy load template
            if (_instance == null)
            {
                // The scene is searched first, and the prefab from Resources is used only when
                // none exists. After OnDisable sets isDisabled, no new instance is created and
                // null is returned. The Report* methods check for that.
                _instance = FindObjectOfType(typeof(GameMaster)) as GameMaster;
                // load from asset
                if (_instance == null && !isDisabled)
                {
                    UnityEngine.Object res = Resources.Load("GameMaster");
                    GameObject prefab = Instantiate(res) as GameObject;
                    // The prefab must carry a GameMaster component, or the instance stays null
                    // after this.
                    if (prefab == null) throw new Exception("Can't load game master!");
                    _instance = prefab.GetComponent<GameMaster>();
                }
            }
            return _instance;
        }
    }
    #endregion

    #region PROFILE
    public static bool CollectorsEdition { get { return false; } }
    #endregion PROFILE

    #region DEBUG
    #region MOUSE
    /// <summary>
    /// Mouse up event handler from InputManager
    /// </summary>
    /// <param name="x">X coord</param>
    /// <param name="y">Y coord</param>
    /// <param name="button">Button state</param>
    private void MouseUpHandler(float x, float y, int button)
    {
        // A right click only drops the held item and never reaches the tutorial window. A left
        // click on empty space also drops the item.
        if (!InputActive)
            return;

        if (button == (int)InputManager.MouseButtons.RIGHT)
        {
            ClearHeldItem(true);
            return;
        }
        else
        {
            ScreenObject obj = MouseTranslate(ref x, ref y);
            if (obj != null)
            {
                LastClickedSprite = LastTouchedSprite;
                obj.OnMouseUp(LastTouchedSprite, x, y);
            }
            else
                ClearHeldItem(true);
        }

        if (TutorialWindow.IsActive)
        {
            TutorialWindow.UserClicked();
        }
    }

    /// <summary>
    /// Mouse down event handler from InputManager
    /// </summary>
    /// <param name="x">X coord</param>
    /// <param name="y">Y coord</param>
    /// <param name="button">Button state</param>
    private void MouseDownHandler(float x, float y, int button)
    {
        if (!InputActive)
            return;

        if (button == (int)InputManager.MouseButtons.RIGHT)
        {
            ClearHeldItem(true);
        }
        else
        {
            ScreenObject obj = MouseTranslate(ref x, ref y);
            if (obj != null)
            {
                LastClickedSprite = LastTouchedSprite;
                obj.OnMouseDown(LastTouchedSprite, x, y);
            }
            else
                ClearHeldItem(true);
        }
    }

    /// <summary>
    /// Mouse move event handler from InputManager
    /// </summary>
    /// <param name="x">X coord</param>
    /// <param name="y">Y coord</param>
    /// <param name="button">Button state</param>
    private void MouseMoveHandler(float x, float y, int button)
    {
        // Enter and exit run even while input is blocked so hover state stays current. The cursor
        // shape changes only when input is active.
        ScreenObject o = LastTouchedObject;
        LastTouchedObject = MouseTranslate(ref x, ref y);

        if (o != LastTouchedObject)
        {
            if (o != null)
                o.OnMouseExit(x, y);
            if (LastTouchedObject != null)
                LastTouchedObject.OnMouseEnter(LastTouchedSprite, x, y);
        }
        else if (LastTouchedObject != null)
        {
            // Drag is sent only when a button is held and the pointer stays over the same object.
            if (button != (int)InputManager.MouseButtons.NONE)
            {
                LastTouchedObject.OnMouseDrag(LastTouchedSprite, x, y);
            }
        }

        if (LastTouchedObject != null && InputActive)
        {
            MouseCursor.Instance.CurrentType = LastTouchedObject.CursorType;
        }
        else
        {
            MouseCursor.Instance.CurrentType = MouseCursor.MouseCursorType.Normal;
        }
    }
    #endregion MOUSE

    #region ZOOM
    /// <summary>
    /// Currently opened interaction window
    /// </summary>
    public static ZoomView CurrentZoom
    {
        get { return Instance._currentZoom; }
    }

    /// <summary>
    /// Called by ZoomView when it opens
    /// </summary>
    /// <param name="zoom">Reference to the object calling this function</param>
    public static void ZoomOpened(ZoomView zoom)
    {
        // The frame is skipped for zooms that ask for none, but the zoom camera is always enabled.
        if (!zoom.DontShowFrame)
            Instance.ZoomFrameHUD.Show(zoom);

        Instance._currentZoom = zoom;
        SceneCamera.ZoomCameraEnabled = true;
    }

    /// <summary>
    /// Closes currently opened zoom view as a delayed action, allows transitions to complete.
    /// </summary>
    public static void DelayedCloseZoom()
    {
        if (CurrentZoom != null)
        {
            Instance.delayedZoomToClose = CurrentZoom;
            // A 1.7 s delay before the zoom closes. Calling again restarts the timer.
            Instance.delayedZoomTimer = 1.7f;
        }
    }

    /// <summary>
    /// Closes currently opened zoom view
    /// </summary>
    public static void CloseZoom()
    {
        // Frame and zoom camera are turned off even when no zoom is open.
        if (CurrentZoom != null)
            CurrentZoom.Close();

        Instance._currentZoom = null;
        Instance.ZoomFrameHUD.Hide();
        SceneCamera.ZoomCameraEnabled = false;
    }
    #endregion ZOOM

    /// <summary>
    /// Time to wait until input is unblocked after loading a scene.
    /// </summary>
    private float inputDisabledTimer = -1;

    /// <summary>
    /// Returns true if input can be processed right now
    /// </summary>
    public bool InputActive
    {
        get
        {
            if (CustomInputBlocker)
                return false;

            if (inputDisabledTimer > 0f)
                return false;

            // Input is blocked while the zoom is animating, during a delayed scene load, while the
            // debugger or a blocking virtual machine action holds it, and during the item scene's
            // 0.2 s hidden phase. An IngameDebug component on this object is required.
            return !(CurrentZoom != null && CurrentZoom.IsZooming) && (!Instance.delayedLoading && !debugger.blockInput && !GameCommands.VM.PendingBlockingAction && !doDelayedItemSceneActivation);
        }
    }


    #region TEXT MESSAGES
    /// <summary>
    /// Shows new message in the HUD
    /// </summary>
    /// <param name="messagestring">Message text to show</param>
    public static void ShowBlackBar(string messagestring, string speechID = null)
    {
        Blackbar.SetText(messagestring, Color.white, 0, speechID);
    }

    /// <summary>
    /// Shows delayed message in the HUD
    /// </summary>
    /// <param name="messagestring">Message text to show</param>
    public static void ShowDelayedBlackBar(string messagestring, string speechID = null)
    {
        Blackbar.AddDelayedText(messagestring, Color.white, 0, speechID);
    }
    #endregion

    /// <summary>
    /// Returns name of the current save file
    /// </summary>
    public static string SaveFileName
    {
        get { return ProfileManager.CurrentProfileSaveFile; }
    }

    /// <summary>
    /// Returns current screen name, can be null
    /// </summary>
    public static string CurrentScreenName
    {
        get
        {
            // An open item scene takes priority. Location and HO screens without a registered
            // screen report "UnknownScene"; other types report null.
            if (Instance.currentItemScene != null)
            {
                return Instance.currentItemScene.SceneName;
            }
            switch (Instance.CurrentScreenType)
            {
                case GameScreenType.NormalLocation:
                case GameScreenType.HOScreen:
                    if (Instance.currentScreen == null)
                        return "UnknownScene";

                    return Instance.currentScreen.SceneName;

                default:
                    return null;
            }
        }
    }
    #endregion

    #region unity-functions
    /// <summary>
    /// Unity function that get called on object creation.
    /// </summary>
    private void Awake()
    {
        // The resolution is captured before anything else as the size ScreenHandler restores on
        // entering fullscreen.
        Resolution r = Screen.currentResolution;
        defaultScreenHeight = r.height;
        defaultScreenWidth = r.width;

        // The object survives scene loads, so the input handlers below are subscribed once for the
        // whole run.
        DontDestroyOnLoad(gameObject);

        InputManager.Instance.MouseMove += MouseMoveHandler;
        InputManager.Instance.MouseButtonDown += MouseDownHandler;
        InputManager.Instance.MouseButtonUp += MouseUpHandler;

        debugger = GetComponent<IngameDebug>();

        HintSparkle = FindObjectOfType(typeof(ActivePlaceSparkle)) as ActivePlaceSparkle;

        ClueButton = FindObjectOfType(typeof(ClueButton)) as ClueButton;
        BookButton = FindObjectOfType(typeof(BookButton)) as BookButton;
        // Both buttons must exist in the first scene, or this throws. Their centres are cached
        // once as targets for the pick animations.
        ClueButtonPosition = ClueButton.Center;
        DiaryButtonPosition = BookButton.Center;

        ZoomFrameHUD.Hide();

        HUDLayer = LayerMask.NameToLayer("HUD");
        ZoomLayer = LayerMask.NameToLayer("ZoomLayer");

        ProfileManager.Initialize();

        // Goes through Instance. While _instance is unset, the getter's scene search resolves it.
        Instance.AdventureHUD.DetectiveCaseHidden = true;
    }

    /// <summary>
    /// Unity function that is called when this object is being destroyed
    /// </summary>
    private void OnDisable()
    {
        // Stops Instance from spawning a new GameMaster while objects are torn down. It is also
        // set when the component is only disabled, and nothing shown clears it.
        isDisabled = true;
    }

    /// <summary>
    /// Returns true, if any GUI window is visible and blocks transition clicks
    /// </summary>
    public bool GUIWinActive
    {
        get
        {
            return HudMessage.IsActive || PauseDialogue.IsActive || HelpPage.IsActive || OptionsDialogue.IsActive;
        }
    }

    /// <summary>
    /// Perform the screen space to scene space conversion on the provided coordinate pair.
    /// </summary>
    /// <param name="x">Screen X coord</param>
    /// <param name="y">Screen Y coord</param>
    /// <returns>Object reference if mouse is over an object</returns>
    private ScreenObject MouseTranslate(ref float x, ref float y)
    {
        // Translate the mouse into sprite coordinates and set our canonical variables
        // since we are currently avoiding u3D's meshcolliders etc. we have to do this manually
        SceneCamera.Instance.FromScreenSpace(ref x, ref y);

        // x and y are converted to scene space in place, so callers pass the converted values on
        // to the object.
        ScreenMouseX = x;
        ScreenMouseY = y;

        int offset = GUIWinActive ? 10 : 0;
        LastTouchedSprite = SpriteManager.Instance.MouseCheck(x, y, offset);

        // A sprite that blocks clicks hides everything beneath it. LastTouchedSprite still refers
        // to the blocking sprite.
        if (LastTouchedSprite == null || LastTouchedSprite.BlocksClicks)
            return null;

        return GetScreenObjectBySprite(LastTouchedSprite);
    }

    /// <summary>
    /// Returns the object that is bound to a specified sprite
    /// </summary>
    /// <param name="sprite">The sprite reference</param>
    /// <returns>Screen object or null</returns>
    private ScreenObject GetScreenObjectBySprite(Sprite sprite)
    {
        if (sprite == null) return null;

        ScreenObject obj = null;

        if (SpriteDictionary.TryGetValue(sprite, out obj))
            return obj;

        return null;
    }

    /// <summary>
    /// MonoBehaviour function called before start
    /// is triggered.
    /// </summary>
    private void Start()
    {
    }

    /// <summary>
    /// Handles screen mode change
    /// </summary>
    private void ScreenHandler()
    {
        // The first call only records the current state, so nothing is resized on startup.
        if (!handlerInit)
        {
            handlerInit = true;
            oldFS = Screen.fullScreen;
            winWidth = Screen.width;
            winHeight = Screen.height;
            return;
        }

        if (oldFS != Screen.fullScreen)
        {
            if (Screen.fullScreen)
            {
                // On entering fullscreen, the resolution is forced back to the stored default if
                // the reported one differs.
                Resolution res = Screen.currentResolution;   // get the best available resolution from the graphic card and reset when fullscreen
                if (res.width != defaultScreenWidth || res.height != defaultScreenHeight)
                    Screen.SetResolution(defaultScreenWidth, defaultScreenHeight, true);

                oldFS = true;
                winWidth = defaultScreenWidth;
                winHeight = defaultScreenHeight;
            }
            else
            {
                // save resolutions before issuing reset
                Resolution res = Screen.currentResolution;
                // On leaving fullscreen, the current resolution becomes the new default for the
                // next fullscreen switch.
                defaultScreenWidth = res.width;
                defaultScreenHeight = res.height;

                // reset to somewhere near fullscreen size for window mode - doesn't seem to like full size on non-ipad
                if (Screen.width >= res.width || Screen.height >= res.height)
                {
                    // A window as large as the desktop is shrunk by 150 px in height and 150 times
                    // the aspect ratio in width. Example: 1920x1080 gives a ratio of 1.777, so 266
                    // px less width, resulting in 1654x930.
                    float ratio = (float)defaultScreenWidth / (float)defaultScreenHeight;
                    int res_sub = 150;
                    Screen.SetResolution(defaultScreenWidth - (int)(res_sub * ratio), defaultScreenHeight - res_sub, false);
                }
            }
            oldFS = Screen.fullScreen;
            winWidth = Screen.width;
            winHeight = Screen.height;
        }

        // SetResolution applies later, so a changed size shows up on a later frame. Only the cache
        // is refreshed then.
        if (winWidth != Screen.width || winHeight != Screen.height)
        {
            oldFS = Screen.fullScreen;
            winWidth = Screen.width;
            winHeight = Screen.height;
        }
    }

    /// <summary>
    /// MonoBehaviour function called once per frame
    /// </summary>
	private void Update()
	{
        ScreenHandler();

        // Counts down with no floor. Any value at or below 0 leaves input unblocked.
        inputDisabledTimer -= Time.deltaTime;

        if(delayedZoomToClose != null)
        {
            // The delayed close is dropped if another zoom became current, so a newer zoom is
            // never closed by an older request.
            if (CurrentZoom != delayedZoomToClose)
            {
                delayedZoomToClose = null;
            }
            else
            {
                delayedZoomTimer -= Time.deltaTime;
                if (delayedZoomTimer < 0f)
                {
                    delayedZoomToClose = null;
                    CloseZoom();
                }
            }
        }

        if (doDelayedItemSceneActivation)
        {
            delayedItemSceneTimer -= Time.deltaTime;
            if (delayedItemSceneTimer < 0f)
            {
                doDelayedItemSceneActivation = false;
                Utils.SetLayerRecursively(currentItemScene.gameObject, LayerMask.NameToLayer("ZoomLayer"));

            }
        }

        // Only one of the two timers advances each frame. While a puzzle is registered the skip
        // timer runs and the hint timer is frozen; otherwise the reverse.
        if (currentPuzzle != null)
        {
            float prevTimerVal = SkipTimer;
            SkipTimer += Time.deltaTime;

            // Thresholds in seconds: Casual 60, Normal 90, Expert 120. Any other difficulty value
            // keeps 1. Example: Normal with SkipTimer at 45 gives a HintValue of 0.5.
            float timerThreshold = 1;
            switch (GameSettings.Difficulty)
            {
                case GameSettings.DifficultyType.Casual:
                    timerThreshold = 60;
                    break;
                case GameSettings.DifficultyType.Normal:
                    timerThreshold = 90;
                    break;
                case GameSettings.DifficultyType.Expert:
                    timerThreshold = 120;
                    break;
            }

            float val = SkipTimer / timerThreshold;
            val = Mathf.Clamp01(val);

            // Both values are clamped, so the sound fires only on the single frame where the ratio
            // crosses from below 1 to 1. A SkipTimer that starts at or above the threshold, such
            // as the 1000 from StartPuzzle, never plays it.
            prevTimerVal = Mathf.Clamp01(prevTimerVal / timerThreshold);

            if (val == 1.0f && prevTimerVal < 1.0f)
            {
                // we just hit the ready time
                AdventureHUD.Hint.PlayRechargeSound();
            }

            AdventureHUD.Hint.HintValue = val;
        }
        else
        {
            // The timer keeps growing past the threshold, and the clamp holds the displayed value
            // at 1. It drops only where it is set back to 0: a hint use, LoadData or a save load.
            float prevTimerVal = HintTimer;
            HintTimer += Time.deltaTime;

            // Thresholds in seconds: Casual 20, Normal 40, Expert 60. Example: Expert with
            // HintTimer at 15 gives a value of 0.25.
            float timerThreshold = 1;
            switch (GameSettings.Difficulty)
            {
                case GameSettings.DifficultyType.Casual:
                    timerThreshold = 20;
                    break;
                case GameSettings.DifficultyType.Normal:
                    timerThreshold = 40;
                    break;
                case GameSettings.DifficultyType.Expert:
                    timerThreshold = 60;
                    break;
            }

            float val = HintTimer / timerThreshold;
            val = Mathf.Clamp01(val);

            prevTimerVal = Mathf.Clamp01(prevTimerVal / timerThreshold);

            // The crossing happens on one frame only. If the main menu or a full-screen movie is
            // showing on that frame, the recharge sound is skipped for this cycle.
            if (val == 1.0f && prevTimerVal < 1.0f && CurrentScreenType != GameScreenType.MainMenu && !FSMoviePlayer.IsPlaying)
            {
                // we just hit the ready time
                AdventureHUD.Hint.PlayRechargeSound();
            }

            // In HO scenes, we need to manipulate the animation on the hint in the HO's HUD
            // because it's not the same hint animation kit in the regular scene HUD.
            if (CurrentScreenType == GameScreenType.HOScreen && HOScreen.HOMaster != null && HOScreen.HOMaster.HUD != null)
            {
                HOScreen.HOMaster.HUD.Hint.HintValue = val;
            }
            else
            {
                AdventureHUD.Hint.HintValue = val;
            }
        }        

        // FPS
        frameCount++;
        // FPS is averaged over windows longer than 0.5 s. Example: 31 frames in 0.52 s gives about
        // 59.6.
        totalTime += Time.deltaTime;
        if (totalTime > .5f)
        {
            FPS = frameCount / totalTime;
            frameCount = 0;
            totalTime = 0;
        }
        // FPS end

        // tick virtual machine. Used for loops and speech
        GameCommands.VM.Instance.TimeTick();

        // Counts scene time on every screen type. On the menu and the map, UpdateSaveGame itself
        // skips progress.
        autoSaveTimer += Time.deltaTime;
        if (autoSaveTimer > autoSaveTimerValue)
        {
            autoSaveTimer = 0f;
            UpdateSaveGame();
        }

        // keyboard commands
        if (HudMessage.IsActive)
        {
            // While a message box is open, keys go only to it: Return or Space confirm and Escape
            // cancels. Other key handling is skipped.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
            {
                HudMessage.CloseMessage(HudMessage.MessageType.OK);
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                HudMessage.CloseMessage(HudMessage.MessageType.CANCEL);
            }
        }
        else
        {
            switch (CurrentScreenType)
            {
                case GameScreenType.NormalLocation:
                case GameScreenType.Clueboard:
                    // Escape closes the topmost window in this order and opens the pause dialogue
                    // only when none is open.
                    if (InputActive && AdventureHUD.HudVisible && Input.GetKeyDown(KeyCode.Escape))
                    {
                        if (PauseDialogue.IsActive)
                            PauseDialogue.Close();
                        else if (HelpPage.IsActive)
                            HelpPage.Close();
                        else if (DiaryPage.IsActive)
                            DiaryPage.Close(true);
                        else if (OptionsDialogue.IsActive)
                            OptionsDialogue.Close(true);
                        else
                            PauseDialogue.Show();
                    }
                    break;

                case GameScreenType.MainMenu:
                case GameScreenType.Map:
                    break;

                case GameScreenType.HOScreen:
                    // On HO screens Escape closes the zoom without checking InputActive.
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        CloseZoom();
                    }
                    break;
            }
        }

        string mouseCursorMessageText = string.Empty;
        if (InputActive && LastTouchedSprite != null && LastTouchedObject != null)
        {
            if (!string.IsNullOrEmpty(mouseCursorMessageText))
                mouseCursorMessageText += " on ";
            mouseCursorMessageText += LastTouchedObject.ObjectName;
        }
        // The cursor message is rebuilt each frame and is empty whenever input is blocked or
        // nothing is under the pointer.
        MouseCursor.Instance.MouseCursorMessage = mouseCursorMessageText;

        // Apply delayed scene loading
        if (delayedLoading)
        {
            // The scene name moves to SceneToLoad here, but LateUpdate performs the load. The rest
            // of this frame's Update therefore still runs against the old scene. PostSceneAlpha 1
            // keeps the screen black across the switch.
            delayedTimer -= Time.deltaTime;
            if (delayedTimer < 0f)
            {
                delayedLoading = false;
                SoundManager.StopLoopedSounds();
                GameMaster.Instance.SceneToLoad = delayedScene;
                delayedScene = null;
                GameMaster.Instance.AdventureHUD.PostSceneAlpha = 1f;
            }
        }

        // Recomputed every frame. It is false for any frame in which the virtual machine still has
        // a blocking action pending, including the frames after a scene load.
        inAct = !GameCommands.VM.PendingBlockingAction;
	}

    /// <summary>
    /// MonoBehaviour function called once per frame after all Update calls.
    /// </summary>
    private void LateUpdate()
    {
        // The virtual machine is reset before the load so commands queued by the old scene do not
        // run in the new one. SceneToLoad is cleared afterwards so the load is issued once.
        if (SceneToLoad != null)
        {
            GameCommands.VM.Instance.Reset();       // reset virtual machine if a new scene is loading
            MouseCursor.Instance.SetScale(1f);

            Application.LoadLevel(SceneToLoad);  // Load the new scene
            SceneToLoad = null;
        }
    }

    /// <summary>
    /// Called when Screen Master instance was destroyed
    /// </summary>
    /// <param name="scene">The destroyed instance</param>
    public static void ReportSceneDestroyed(ScreenMaster scene)
    {
        // Instance is null after shutdown has begun. Only the tracked screen is cleared, so an old
        // scene destroyed after the new one registers does not wipe it.
        if (Instance == null)
            return;

        if(Instance.currentScreen == scene)
            Instance.currentScreen = null;
    }

    /// <summary>
    /// Ask game master to report a scene has loaded
    /// </summary>
    /// <returns>True if the game master was able to process the request</returns>
    public static bool ReportSceneLoaded(ScreenMaster scene)
    {
        // If GameMaster is not enabled then cancel the load event
        if (Instance == null)
        {
            // False tells the scene that no GameMaster exists to handle its load event.
            return false;
        }

        // Ignore scenes that are loaded additively (should be helper scenes which are loaded on top of the main scene)
        if (scene.HelperScene)
            return true;

        // Ignore the Hud, animator and item scene
        if (scene.gameObject.GetComponent<AdventureHUD>() != null)
            return true;

        if (scene.gameObject.GetComponent<AnimatedCharacter>() != null)
            return true;

        if (scene.gameObject.GetComponent<ItemScene>() != null)
            return true;

        // Only a primary scene reaches this point. Helper, HUD, animator and item scenes return
        // true above without replacing currentScreen or the screen type.
        Instance.currentScreen = scene;

        ClueBoard cb = scene.gameObject.GetComponent<ClueBoard>();
        if(cb != null)
        {
            // Classification order matters: ClueBoard, then MainMenu, then MapGui, then an
            // HOScreen anywhere in the children. Anything else is a NormalLocation. Ambient sound
            // keeps playing only for NormalLocation.
            Instance.CurrentScreenType = GameScreenType.Clueboard;
            Instance.InventoryHUD.Type = InventoryHUD.HudType.Clue;
            SoundManager.StopAmbient();         // when clueboard loads we stop the ambient sound
        }
        else
        {
            MainMenu menu = scene.gameObject.GetComponent<MainMenu>();
            if(menu != null)
            {
                SoundManager.StopAmbient();         // stop ambient sound when we go to the main menu
                Instance.CurrentScreenType = GameScreenType.MainMenu;
            }
            else
            {
                MapGui map = scene.gameObject.GetComponent<MapGui>();
                if (map != null)
                {
                    SoundManager.StopAmbient();         // stop ambient sound when we go to the map
                    Instance.CurrentScreenType = GameScreenType.Map;
                }
                else
                {
                    HOScreen hoscreen = scene.gameObject.GetComponentInChildren(typeof(HOScreen)) as HOScreen;
                    if (hoscreen != null)
                    {
                        SoundManager.StopAmbient();         // stop ambient sound when we go to a hidden object screen
                        Instance.CurrentScreenType = GameScreenType.HOScreen;
                    }
                    else
                    {
                        Instance.CurrentScreenType = GameScreenType.NormalLocation;
                    }
                }
            }
            Instance.InventoryHUD.Type = InventoryHUD.HudType.Adventure;
        }

        Instance.InventoryHUD.ClearHidden();

        // Must follow the screen-type assignment, because InventoryCount and GetInventoryItem
        // switch on CurrentScreenType.
        Instance.UpdateInventory(false);

        SceneCamera.Instance.SceneLoaded();

        switch (Instance.CurrentScreenType)
        {
            case GameScreenType.MainMenu:
            case GameScreenType.Map:
            case GameScreenType.HOScreen:
                Instance.AdventureHUD.HudVisible = false;
                break;

            default:
                Instance.AdventureHUD.HudVisible = true;
                break;
        }

        // The fade from black to clear and the input block both last 0.5 s, so clicks are ignored
        // until the scene is fully visible.
        Instance.AdventureHUD.SetPostSceneFade(1f, 0f, 0.5f);
        Instance.inputDisabledTimer = 0.5f; // block full input handling in the first 0.5 seconds
        return true;
    }
    #endregion

    /// <summary>
    /// Screen object reports that it has been loaded
    /// </summary>
    /// <param name="obj">The object that reported loading</param>
    public static bool ReportScreenObjectActive(ScreenObject obj)
    {
        if (Instance == null)
            return false;

        // A repeated registration is logged and reported as success without adding its sprites a
        // second time.
        if(Instance.ActiveObjects.Contains(obj))
        {
            Debug.Log("Screen object " + obj.name + " is already in the list!");
            return true;
        }

        Instance.ActiveObjects.Add(obj);

        foreach (Sprite spr in obj.AllSprites)
        {
            // Each sprite may be mapped to only one active object. Dictionary.Add throws if
            // another registered object already owns the sprite.
            Instance.SpriteDictionary.Add(spr, obj);
        }

        return true;
    }

    /// <summary>
    /// Screen object reports that it has been destroyed
    /// </summary>
    /// <param name="obj">The object that reported destruction</param>
    public static void ReportScreenObjectInactive(ScreenObject obj)
    {
        if (Instance == null)
            return;

        // Sprites are removed only for an object that was registered. The object's AllSprites must
        // be the same set it had at registration, or old entries stay in SpriteDictionary.
        if(Instance.ActiveObjects.Remove(obj))
        {
            foreach (Sprite spr in obj.AllSprites)
            {
                Instance.SpriteDictionary.Remove(spr);
            }
        }
    }


    /// <summary>
    /// Plays one shot sound effect
    /// </summary>
    /// <param name="clip">The clip to play</param>
    public static void PlaySound(AudioClip clip)
    {
        SoundManager.PlaySound(clip);
    }

    /// <summary>
    /// True if game is in process of loading a scene
    /// </summary>
    public static bool LoadingScene
    {
        // True from the LoadScene call until LateUpdate issues the load.
        get { return !string.IsNullOrEmpty(Instance.delayedScene) || !string.IsNullOrEmpty(Instance.SceneToLoad); }
    }

    /// <summary>
    /// Initiate change to a new scene - game will be transitioned from current to the new one
    /// </summary>
    /// <param name="sceneName">The name of the location</param>
    /// <param name="doSave">If true, the current progress will be saved</param>
    public static void LoadScene(string sceneName, bool doSave = true)
    {
        if (Instance == null)
            return;

        // Saving comes first, while currentItemScene and CurrentScreenType still describe the
        // scene being left. Clearing them before the save would record the wrong state.
        if (doSave)
            UpdateSaveGame();
        Instance.currentItemScene = null;

        CloseZoom();
        ClosePuzzle();
        Instance.AdventureHUD.ItemSceneClose.IsEnabled = false;

        // Drops the held item without the release sound. The slot is re-enabled before the
        // inventory HUD is rebuilt by the next scene.
        Instance.ClearHeldItem(false);

        // SceneLoadTimer (0.5 s) matches the 0.5 s fade started below, so the load happens when
        // the screen has just turned black. Calling again before it expires replaces delayedScene
        // and restarts the timer.
        Instance.delayedTimer = GameMaster.SceneLoadTimer;
        Instance.delayedLoading = true;
        Instance.delayedScene = sceneName;

        Instance.AdventureHUD.SetPostSceneFade(0.01f, 1f, 0.5f);
    }

    /// <summary>
    /// Checks if player has enough of a specific inventory item
    /// </summary>
    /// <param name="itemID">Item type ID (from tortadex file)</param>
    /// <param name="count">Number of items to check for (default=1)</param>
    /// <returns>True if number of specified items is in player's inventory</returns>
    public static bool HasItem(string itemID, int count = 1)
    {
        int cnt = Instance.Inventory.GetItemCount(itemID);
        return (cnt >= count);
    }

    /// <summary>
    /// Removes a specific item from the inventory
    /// </summary>
    /// <param name="itemID">Item ID</param>
    /// <param name="count">Number of item stacks to remove</param>
    public static void RemoveItem(string itemID, int count = 1)
    {
        // The hand is emptied first, so the cursor never shows an item that has left the
        // inventory. It is emptied even if stacks of that item remain.
        if (HeldItem != null)
        {
            if (itemID == HeldItem.ItemID)
                Instance.ClearHeldItem(false);
        }

        Instance.Inventory.RemoveItem(itemID, count);
        Instance.UpdateInventory();
    }

    /// <summary>
    /// Adds a collectible to counter
    /// </summary>
    public static void AddCollectible()
    {
        GameMaster.ShowBlackBar(TextBase.GetText("ITEM_COLLECTIBLE_PICKUP"));
        Instance.CollectibleCount++;
    }

    /// <summary>
    /// Adds a new diary entry and initializes the start animation
    /// </summary>
    /// <param name="id">ID of the diary entry</param>
    public static void AddDiaryEntry(string id, Sprite spr = null)
    {
        // A null document means the entry was not added, and no animation plays.
        var doc = Instance.Diary.AddEntry(id);
        if (doc == null)
            return;

        DiaryPage.ToLastPage();

        PickedItemAnimation.Play(
            (int)PickedItemAnimation.OverlayType.Book, 
            Instance.DiaryPickIcon, 
            spr != null ? spr.Center : new Vector3(TortadexProjectSettings.Instance.ScreenWidth / 2, TortadexProjectSettings.Instance.ScreenHeight / 2, 0),
            Instance.DiaryButtonPosition,
            true,
            (PickedItemAnimation x) =>
            {
                Instance.BookButton.PlayOnce();
            }
            );
    }

    /// <summary>
    /// Test if player has a specific diary entry
    /// </summary>
    /// <param name="id">ID of the diary entry</param>
    public static bool HasDiaryEntry(string id)
    {
        return Instance.Diary.HasEntry(id);
    }

    /// <summary>
    /// Picks a inventory item and initializes the start animation
    /// </summary>
    /// <param name="itemID">ID of the item to add</param>
    /// <param name="spr">Sprite of the screen object in the current scene from where animation will start</param>
    /// <param name="count">Number of items to add. If user can stack it more than 1, new stacks will be created if number is above stack limit</param>
    public static Vector3 PickItem(string itemID, Sprite spr = null, int count = 1, AudioClip clip = null, bool customAnimation = false)
    {
        return Instance.PickItemInternal(itemID, spr, count, clip, customAnimation);
    }

    /// <summary>
    /// Adds without sound or animation, and the HUD update is deferred.
    /// </summary>
    public static void PickItemQuiet(string itemID, int count = 1)
    {
        InventoryItem inv = TortadexProjectSettings.GetInventoryData(itemID);
        if (inv == null)
        {
            Debug.LogError(itemID + " is not valid inventory item type!");
            return;
        }

        Instance.Inventory.AddItem(inv, count);
        Instance.UpdateInventory();
    }

    /// <summary>
    /// Counterpart for picks made with customAnimation; shows the hidden icon again.
    /// </summary>
    public void ReportItemPickingAniFinished(string itemID)
    {
        InventoryHUD.UnHideItem(itemID);
    }

    /// <summary>
    /// Maps a running pick animation to the ID of the item whose icon it hid.
    /// </summary>
    protected Dictionary<PickedItemAnimation, string> hiddenSlots = new Dictionary<PickedItemAnimation, string>();

    protected Vector3 PickItemInternal(string itemID, Sprite spr = null, int count = 1, AudioClip clip = null, bool customAnimation = false)
    {
        InventoryItem inv = TortadexProjectSettings.GetInventoryData(itemID);
        if (inv == null)
        {
            Debug.LogError(itemID + " is not valid inventory item type!");
            return Vector3.zero;
        }

        // Checked before AddItem, so it tells whether this pick creates the item's first slot.
        // Only a first-time item is hidden during the fly-in animation.
        bool hadItem = HasItem(inv.ID);

        int res = Inventory.AddItem(inv, count);
        if (res == -1)
        {
            Debug.LogError("Item picking failed");
            return Vector3.zero;
        }

        // An instant update is needed so the slot for index res exists before GetSlotForItem
        // below.
        UpdateInventory(true);

        if (clip != null)
            PlaySound(clip);
        else
            PlaySound(ItemSound);

        InventorySlot slot = InventoryHUD.GetSlotForItem(res, true);

        if (slot == null)
        {
            Debug.LogError("Can't take slot for the item!!!");
            return Vector3.zero;
        }

        PickedItemAnimation ani = null;
        Vector3 pos = slot.Position;

        if (!customAnimation)
        {
            // make callback to unhide and uncover the icon
            ani = PickedItemAnimation.Play(
                (int)PickedItemAnimation.OverlayType.Book,
                inv.InventoryIcon,
                spr != null ? spr.Center : new Vector3(TortadexProjectSettings.Instance.ScreenWidth / 2, TortadexProjectSettings.Instance.ScreenHeight / 2, 0),
                pos, false,
                (PickedItemAnimation x) =>
                {
                    // hiddenSlots maps each running animation to the item it hid. The entry is
                    // removed when the animation finishes, so every icon is unhidden once.
                    if (x != null && hiddenSlots.ContainsKey(x))
                    {
                        InventoryHUD.UnHideItem(hiddenSlots[x]);
                        hiddenSlots.Remove(x);
                    }
                }
            );
        }

        if (!hadItem)
        {
            // hide the icon and wait for the animation to complete
            if (ani != null || customAnimation)
            {
                // With customAnimation nothing is registered in hiddenSlots. The caller must call
                // ReportItemPickingAniFinished to show the icon again.
                InventoryHUD.HideItem(itemID);

                if (!customAnimation)
                    hiddenSlots.Add(ani, itemID);
            }
        }

        // Returns the target slot position, or Vector3.zero for an unknown item, a failed add or a
        // missing slot. The pick sound has already played when the slot lookup fails.
        return pos;
    }

    /// <summary>
    /// Unity function - called when application exists
    /// </summary>
    protected void OnApplicationQuit()
    {
        // Only standalone demo builds read the file next to the game data. A missing file is
        // logged, and quitting continues.
        if (IsDemoVersion && !Application.isEditor)
        {
            try
            {
                string data = File.ReadAllText(Application.dataPath + "/surveyURL.txt");
                Application.OpenURL(data);
            }
            catch (Exception e)
            {
                Debug.LogError("Survey URL not found! " + e.Message);
            }
        }
    }

    /// <summary>
    /// This is a callback for when the demo is ended, either via the starting scene's endgame brick motif, or via the latter portion of the puzzle in the tutorial.
    /// </summary>
    public static void FinishDemo()
    {
        // Does nothing outside the demo. Confirming marks the game finished, saves and quits.
        if (!IsDemoVersion)
            return;

        HudMessage.ShowMessage(
            "THE END",
            "Thank you for playing Runaway Express Mystery, please take a moment to fill out the survey!",
            (callback, res) =>
            {
                FinishedGame = true;
                UpdateSaveGame();
                Application.Quit();
            },
            0,
            HudMessage.MessageType.OK
        );
    }

    /// <summary>
    /// Initiate a game end
    /// </summary>
    public static void FinishGame()
    {
        if (IsDemoVersion)
        {
            FinishDemo();
        }
        else
        {
            HudMessage.ShowMessage(
                "THE END",
                "The game has ended!",
                (callback, res) =>
                {
                    FinishedGame = true;
                    ToMainMenu();
                },
                0,
                HudMessage.MessageType.OK
                );
        }
    }

    /// <summary>
    /// Switches current chapter and performs necessary transitions
    /// </summary>
    /// <param name="chapterID">ID of the specified chapter</param>
    /// <param name="messageID">ID of the chapter message to display</param>
    public static void SetChapter(string chapterID, string messageID)
    {
        // Unknown chapters are logged, and the current one is kept. The Prologue has no clue
        // button.
        if (TortadexProjectSettings.IsValidChapter(chapterID))
        {
            Instance._currentChapter = chapterID;
            if (chapterID == "Prologue")
            {
                Instance.ClueButton.IsEnabled = false;
            }
            else
            {
                Instance.ClueButton.IsEnabled = true;
                Instance.ClueButton.RecheckNumber();
            }

            // A null or empty message ID skips the banner and fanfare.
            if (!string.IsNullOrEmpty(messageID))
            {
                Instance.AdventureHUD.ChapterText.Show(TextBase.GetText(messageID));
                SoundManager.PlaySound("GUI/Fanfare");
            }
        }
        else
            Debug.LogError("Attempt to set unknown chapter " + chapterID);
    }

    /// <summary>
    /// Calls an inventory update and sync with slot data
    /// </summary>
    /// <param name="instant">If true, update will be instant</param>
    public void UpdateInventory(bool instant = false)
    {
        if (instant)
            InventoryHUD.PerformUpdateInventory();
        else
            InventoryHUD.UpdateInventory();
    }

    /// <summary>
    /// Returns object shown in an inventory slot
    /// </summary>
    /// <param name="idx">Slot index</param>
    /// <returns>Inventory item or null</returns>
    public InventorySlot.ISlotItem GetInventoryItem(int idx)
    {
        // The index is not range-checked here. The item list in locations and the chapter's clues
        // on the clueboard are both indexed by it.
        switch (CurrentScreenType)
        {
            case GameScreenType.NormalLocation:
                return Inventory.Items[idx];

            case GameScreenType.Clueboard:
                return Clues.GetClueByIndex(idx, _currentChapter);

            default:
                return null;
        }
    }

    /// <summary>
    /// Empties the hand of the player
    /// </summary>
    /// <param name="playSound">If true, plays sound effect as well</param>
    public void ClearHeldItem(bool playSound = false)
    {
        // play sound
        if (HeldItem != null)
        {
            // Does nothing, and plays no sound, when the hand is already empty.
            if (playSound)
                SoundManager.PlaySound(ItemReleaseSound);
            SelectInventoryItem(null, null);
        }
    }

    /// <summary>
    /// Loads a new item scene into the game
    /// </summary>
    /// <param name="scene">Scene to load</param>
    protected void LoadInventoryItemScene(ItemScene scene)
    {
        // Any previous item scene is saved and destroyed before the new one is instantiated, so
        // only one exists at a time.
        CloseZoom();

        if (currentItemScene != null)
        {
            SceneCamera.ZoomCameraEnabled = false;
            UpdateSaveGame();
            Destroy(Instance.currentItemScene.gameObject);
            currentItemScene = null;
        }

        currentItemScene = Instantiate(scene) as ItemScene;
        // The clone is given the prefab's name because Instantiate appends a suffix.
        // DBG_ResetLocation builds its save key from this name.
        currentItemScene.name = scene.name;

        Utils.SetLayerRecursively(currentItemScene.gameObject, LayerMask.NameToLayer("ZoomLayer"));
        SceneCamera.ZoomCameraEnabled = true;
        Instance.AdventureHUD.ItemSceneClose.IsEnabled = true;

        // hide the object for a short while before showing it to allow all gui redraws
        Utils.SetLayerRecursively(currentItemScene.gameObject, LayerMask.NameToLayer("InvisibleLayer"));

        // The scene stays on InvisibleLayer for 0.2 s while the GUI redraws. Update then moves it
        // to ZoomLayer. InputActive is false for that time.
        doDelayedItemSceneActivation = true;
        delayedItemSceneTimer = .2f;
    }

    /// <summary>
    /// Selects a item from the inventory into the player hand
    /// </summary>
    /// <param name="item">Item to hold, use null to clear hand</param>
    /// <param name="slot">The inventory slot where the item is found, can be null</param>
    /// <remarks>This function is also used to change inventory tabs, due to internal
    /// workings of the data system.
    /// </remarks>
    public void SelectInventoryItem(InventorySlot.ISlotItem item, InventorySlot slot)
    {
        if (item != null)
        {
            InventoryItemInstance inv = item as InventoryItemInstance;
            // Items with an ObjectScene open that scene instead of being held, and the hand is
            // left unchanged.
            if (inv != null && inv.Data.ObjectScene != null)
            {
                LoadInventoryItemScene(inv.Data.ObjectScene);
            }
            else
            {
                PlaySound(ItemInventorySound);
                // The recursive clear returns the previously held item to its slot before the new
                // slot is disabled. Without it the old slot would stay disabled.
                SelectInventoryItem(null, null); // the item held before goes back to its slot
                HeldItem = item;
                MouseCursor.Instance.HeldItem = item.ItemTexture;
                // This path dereferences slot, so a held item that has no ObjectScene needs its
                // slot passed in.
                slot.IsEnabled = false;
                SlotForHeldItem = slot;
            }
        }
        else
        {
            if (SlotForHeldItem != null && HeldItem != null)
            {
                // The slot is re-enabled only if it still shows the held item. A slot that now
                // shows something else is left alone.
                if (SlotForHeldItem.CurrentItem == HeldItem)
                {
                    SlotForHeldItem.IsEnabled = true;
                }
            }
            SlotForHeldItem = null;
            HeldItem = null;
            MouseCursor.Instance.HeldItem = null;
        }
    }

    /// <summary>
    /// The currently selected inventory item
    /// </summary>
    public static InventorySlot.ISlotItem HeldItem { get; private set; }
    /// <summary>
    /// The currently selected inventory slot containing the selected item
    /// </summary>
    public static InventorySlot SlotForHeldItem { get; private set; }
    /// <summary>
    /// ID of the currently selected inventory item, or null
    /// </summary>
    public static string HeldItemID
    {
        get { return HeldItem != null ? HeldItem.ItemID : null; }
    }
    /// <summary>
    /// Shows a hint for the player
    /// </summary>
    public static void ShowHint()
    {
        Instance.ShowHintInternal();
    }
    /// <summary>
    /// No hint is given while a puzzle is registered. The timer resets only when a hint was
    /// actually shown, and never under HintCheat.
    /// </summary>
    protected void ShowHintInternal()
    {
        // no hint in the middle of a puzzle!!!
        if (currentPuzzle != null)
            return;

        switch (CurrentScreenType)
        {
            case GameScreenType.Clueboard:
                if (ClueBoard.Current.ShowHint())
                {
                    if (!HintCheat) HintTimer = 0f;
                }
                else
                {
                    // When the board has no hint, the clue button is highlighted and the timer is
                    // not reset.
                    ShowHintOnObject(ClueButton);
                }
                break;

            case GameScreenType.NormalLocation:
                ShowNormalScreenHint();
                if (!HintCheat && ResetHintTimerOnUse)
                    HintTimer = 0f;
                break;

            case GameScreenType.HOScreen:
                if (HOScreen.HOMaster.ShowHint())
                {
                    if (!HintCheat) HintTimer = 0f;
                }
                break;

            case GameScreenType.MainMenu:
            case GameScreenType.Map:
                // no hints
                break;

            default:
                HudMessage.ShowMessage("Error", "Unknown screen type for hint!");
                break;
        }
    }

    /// <summary>
    /// Resets the hint timer when shown
    /// </summary>
    public static bool ResetHintTimerOnUse = true;

    protected void ShowNormalScreenHint()
    {
        // Set before asking the hint manager, so a handler can clear it during GetHint to keep the
        // timer from resetting.
        ResetHintTimerOnUse = true;

        // call hint manager
        if (!Hints.HintManager.Instance.GetHint())
        {
            HudMessage.ShowMessage("Error", "ERROR, NO HINTS FOUND!");
        }
    }

    /// <summary>
    /// Highlight the item scene close button for hints
    /// </summary>
    public static void ShowHintItemSceneClose()
    {
        // Closes the item scene directly rather than highlighting its button.
        ReturnFromItemScene();
    }

    /// <summary>
    /// Highlight the hint zoom close button
    /// </summary>
    public static void ShowHintZoomClose()
    {
        // Closes the zoom directly rather than highlighting its button.
        CloseZoom();
    }

    /// <summary>
    /// Open zoom with a specific ID
    /// </summary>
    /// <param name="zoomID">The show_area element id</param>
    public static void ShowHintZoomOpen(string zoomID)
    {
        // Requires a registered current screen.
        ScreenObject obj = Instance.currentScreen.FindZoomTrigger(zoomID, true);
        if (obj == null)
        {
            HudMessage.ShowMessage("Error", "Error, zoom object " + zoomID + " not found!");
            return;
        }

        ShowHintOnObject(obj);
    }

    /// <summary>
    /// Walk to given location
    /// </summary>
    /// <param name="location">The show_transition element id</param>
    public static void ShowHintWalk(string location)
    {
        ScreenObject obj = Instance.currentScreen.FindTransitionTrigger(location, true);
        if (obj == null)
        {
            HudMessage.ShowMessage("Error", "Error, transition object " + location + " not found!");
            return;
        }

        ShowHintOnObject(obj);
    }

    /// <summary>
    /// Use one object on antoher
    /// </summary>
    /// <param name="objectName">The source object name</param>
    /// <param name="inventoryItem">Name of target inventory item</param>
    public static void ShowHintAction(string objectName, string inventoryItem)
    {
        ScreenObject obj = Instance.currentScreen.FindObjectByFullName(objectName);
        if (obj == null)
        {
            HudMessage.ShowMessage("Error", "Error, object " + objectName + " not found!");
            return;
        }

        ShowHintOnObject(obj, inventoryItem);
    }

    /// <summary>
    /// Shows a road map path from one object to another
    /// </summary>
    /// <param name="obj1">First object - don't highlight if null</param>
    /// <param name="obj2">Second object - don't highlight if null</param>
    public static void ShowHintOnObjects(ScreenObject obj1, ScreenObject obj2)
    {
        // A null first object shows nothing. A null second object highlights only the first.
        if (obj1 == null)
            return;

        if (obj2 == null)
        {
            Debug.Log("Showing on " + obj1.name, obj1);
            Rect rect = obj1.GetArea(true, false, false);
            HintEffect.ShowOnArea(rect);
        }
        else
        {
            Rect r1 = obj1.GetArea(true, false, false);
            Rect r2 = obj2.GetArea(true, false, false);
            HintEffect.ShowOnAreas(r1, r2);
        }
    }

    public static void ShowHintOnInventory(string inventoryItem)
    {
        Debug.Log("Showing on inventory!");
        int idx = -1;
        // The clue index is used on the clueboard and the inventory index everywhere else. This
        // matches what the slots show there.
        if (Instance.CurrentScreenType == GameScreenType.Clueboard)
        {
            idx = _instance.Clues.GetClueIndex(inventoryItem, Instance._currentChapter);
        }
        else
        {
            idx = _instance.Inventory.GetItemIndex(inventoryItem);
        }

        if (idx == -1)
        {
            Debug.LogError("item " + inventoryItem + " is not in the inventory!");
            return;
        }

        InventorySlot slot = _instance.InventoryHUD.GetSlotForItem(idx, true);
        if (slot == null)
        {
            Debug.LogError("Inventory slot lookup failed!");
            return;
        }

        ShowHintOnObject(slot);
    }

    /// <summary>
    /// Shows an area around a given object. If another object's name is passed,
    /// a hotspot will be used between the two objects.
    /// </summary>
    /// <param name="obj">The object hotspot to place the hint - don't highlight if null</param>
    /// <param name="inventoryItem">The destination inventory item index</param>
    public static void ShowHintOnObject(ScreenObject obj, string inventoryItem = null)
    {
        if (obj == null)
        {
            Debug.LogError("Can't show hint on a null object!");
            return;
        }

        if (inventoryItem == null)
        {
            Rect rect = obj.GetArea(true, false, false);
            HintEffect.ShowOnArea(rect);
        }
        else
        {
            // first get item index
            int idx = -1;
            // Index lookup follows the same screen-type split as ShowHintOnInventory.
            if (Instance.CurrentScreenType == GameScreenType.Clueboard)
            {
                idx = _instance.Clues.GetClueIndex(inventoryItem, Instance._currentChapter);
            }
            else
            {
                idx = _instance.Inventory.GetItemIndex(inventoryItem);
            }
            if (idx == -1)
            {
                Debug.LogError("item " + inventoryItem + " is not in the inventory!");
                return;
            }

            // now get an inventory slot using an item index
            InventorySlot slot = _instance.InventoryHUD.GetSlotForItem(idx, true);
            if (slot == null)
            {
                Debug.LogError("Inventory slot lookup failed!");
                return;
            }

            // that's it, now call completion time for all objects connected
            ShowHintOnObjects(obj, slot);
        }
    }

    /// <summary>
    /// Displays the map to user to allow fast travel
    /// </summary>
    public static void ShowMap()
    {
        // A locked map shows a notice. Otherwise the map scene is loaded with a save.
        if (FastTravelLocked)
        {
            HudMessage.ShowMessage(TextBase.GetText("GUI_MapLocked"), TextBase.GetText("GUI_MapLockedInfo"), null, 0, HudMessage.MessageType.OK );
        }
        else
        {
            LoadScene("GameMap");
        }
    }

    /// <summary>
    /// Shows the clue inventory, handles click on the clue button
    /// </summary>
    public static void ShowClueInventory()
    {
        // Acts as a toggle: from the clueboard it goes back, and from a location it opens the
        // chapter's board. Other screens ignore it.
        switch (Instance.CurrentScreenType)
        {
            case GameScreenType.Clueboard:
                ReturnToPreviousLocation();
                break;

            case GameScreenType.MainMenu:
                break;

            case GameScreenType.NormalLocation:
                PlaySound(Instance.ClueBoardSound);
                string cbScene = TortadexProjectSettings.GetChapterClueboardScene(Instance._currentChapter);
                // An empty value and "none" are told apart: the first means no board has been set,
                // the second means the chapter has none.
                if (string.IsNullOrEmpty(cbScene))
                {
                    HudMessage.ShowMessage("Error", "Debug: This chapter has no clueboard yet!");
                }
                else if (cbScene == "none")
                {
                    HudMessage.ShowMessage("Error", "Debug: This chapter doesn't have clueboard - clueboard should be disabled!");
                }
                else
                {
                    LoadScene(cbScene);
                }
                break;
        }
    }

    /// <summary>
    /// Closes an inventory item scene and returns control to the player
    /// </summary>
    public static void ReturnFromItemScene()
    {
        Instance.AdventureHUD.ItemSceneClose.IsEnabled = false;
        if (Instance.currentItemScene != null)
        {
            SceneCamera.ZoomCameraEnabled = false;
            UpdateSaveGame();

            Destroy(Instance.currentItemScene.gameObject);
            Instance.currentItemScene = null;
        }
    }

    /// <summary>
    /// Closes the current item scene, or returns to the last location stored in the save game
    /// </summary>
    public static void ReturnToPreviousLocation()
    {
        ClosePuzzle();
        CloseZoom();
        Instance.AdventureHUD.ItemSceneClose.IsEnabled = false;
        // An open item scene takes priority. It is closed, and no location is loaded.
        if (Instance.currentItemScene != null)
        {
            SceneCamera.ZoomCameraEnabled = false;
            UpdateSaveGame();
            Destroy(Instance.currentItemScene.gameObject);
            Instance.currentItemScene = null;
        }
        else
        {
            // Read before LoadScene, whose save on a clueboard does not overwrite CurrentScene.
            string lastLocation = LastLocation;
            if (lastLocation != null) 
                LoadScene(lastLocation);
        }
    }

    /// <summary>
    /// Return the last location that the player visited from the save game.
    /// </summary>
    public static string LastLocation
    {
        get
        {
            XMLNode node = Instance.CurrentSaveData;
            if(node == null)
            {
                Debug.LogError("Unknown last location");
                return null;
            }

            string val = node.FindValue("CurrentScene", false);
            if (val == null)
            {
                HudMessage.ShowMessage("Error", "Save file is corrupted!");
            }
            else
            {
                // strip out "SCENE" prefix
                val = val.Substring(5);
                // CurrentScene holds "SCENE" plus the level name. For example "SCENE001_Platform"
                // becomes "001_Platform".
                return val;
            }

            return null;
        }
    }

    /// <summary>
    /// Returns true if the scene is locked
    /// </summary>
    /// <param name="scene">The scene name</param>
    public static bool LocationLocked(string scene)
    {
        // With no save data, every location counts as unlocked.
        XMLNode node = Instance.CurrentSaveData;
        if (node == null)
        {
            return false;
        }


        XMLNode n = node.FindNode("LockedScenes");
        if (n != null && n.FindNode("SCENE" + scene) != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true if player has visited this location
    /// </summary>
    /// <param name="scene">Scene name</param>
    public static bool LocationVisited(string scene)
    {
        XMLNode node = Instance.CurrentSaveData;
        if (node == null)
        {
            return false;
        }

        XMLNode list = node.FindNode("SCENES", false);
        if (list == null)
            return false;

        // A location counts as visited when any SCENES entry has a matching SceneID.
        for (int i = 0; i < list.NodeCount; i++)
        {
            if (list.Nodes[i].FindValue("SceneID") == scene)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Finds a scene name associated with a scene ID. Scene ID is a file name, scene name is the scene name
    /// </summary>
    /// <param name="sceneID">Scene's ID</param>
    public static string LocationNameByLevelID(string sceneID)
    {
        XMLNode node = Instance.CurrentSaveData;
        if (node == null)
        {
            return null;
        }

        XMLNode list = node.FindNode("SCENES", false);
        if (list == null)
            return null;

        for (int i = 0; i < list.NodeCount; i++)
        {
            if (list.Nodes[i].FindValue("SceneID") == sceneID)
            {
                // Returns the node name of the matching entry, not its SceneID.
                return list.Nodes[i].Name;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns true if player has this clue
    /// </summary>
    /// <param name="clueID">Clue type ID (from tortadex file)</param>
    /// <returns>True if the specified clue is in player's inventory</returns>
    public static bool HasClue(string clueID)
    {
        return Instance.Clues.HasClue(clueID);
    }

    /// <summary>
    /// Returns true if player has placed this clue
    /// </summary>
    /// <param name="clueID">Clue type ID (from tortadex file)</param>
    /// <returns>True if the specified clue has been placed</returns>
    public static bool CluePlaced(string clueID)
    {
        return Instance.Clues.CluePlaced(clueID);
    }

    /// <summary>
    /// Marks a specified clue as placed
    /// </summary>
    /// <param name="clueID">The ID of the clue</param>
    public static void PlaceClue(string clueID)
    {
        Instance.Clues.PlaceClue(clueID);

        // The held clue is dropped and the HUD refreshed before the counter is updated, so the
        // placed clue is no longer counted.
        Instance.ClearHeldItem(false);
        Instance.UpdateInventory();
        Instance.ClueButton.UpdateNumber(Instance.Clues.GetUnassignedClueCount(Instance._currentChapter));
    }

    /// <summary>
    /// Picks an clue for the player and initiates the pick animation
    /// </summary>
    /// <param name="clueID">Clue id as specified in the clue file</param>
    /// <param name="report">If true, a pick animation will play on clue</param>
    public static Vector3 AddClue(string clueID, bool report = false, Sprite spr = null, AudioClip clip = null, bool customAnimation = false)
    {
        if (!TortadexProjectSettings.IsValidClue(clueID))
        {
            Debug.LogError(clueID + " is not valid clue!");
            return Vector3.zero;
        }

        // Report false adds silently. The counter and dialogue responses update on any successful
        // add.
        if (Instance.Clues.AddClue(clueID, false))
        {
            if (report)
            {
                if (clip != null)
                    PlaySound(clip);
                else
                    PlaySound(Instance.ClueSound);

                if (!customAnimation)
                {
                    PickedItemAnimation.Play(
                        (int)PickedItemAnimation.OverlayType.Clue,
                        Instance.CluePickIcon,
                        spr != null ? spr.Center : new Vector3(TortadexProjectSettings.Instance.ScreenWidth / 2, TortadexProjectSettings.Instance.ScreenHeight / 2, 0),
                        Instance.ClueButtonPosition,
                        false,
                        (PickedItemAnimation x) =>
                        {
                            Instance.ClueButton.PlayOnce();
                        }
                    );
                }
            }

            DialogueManager.RefreshResponses();
            Instance.ClueButton.UpdateNumber(Instance.Clues.GetUnassignedClueCount(Instance._currentChapter));
        }
        else
        {
            Debug.Log("Clue adding failed");
        }

        // Returns the clue button position for any valid clue, whether or not the add succeeded.
        // An invalid clue returns zero.
        return Instance.ClueButtonPosition;
    }

    /// <summary>
    /// Removes a clue from the player's possessions
    /// </summary>
    /// <param name="clueID">The clue ID as specified in the clue file</param>
    public static void RemoveClue(string clueID)
    {
        Instance.Clues.RemoveClue(clueID);
    }

    /// <summary>
    /// Gets a list of player's clues
    /// </summary>
    /// <param name="chapterID">Chapter ID if needed (use null if you just want the full list)</param>
    /// <returns>A list of clues or null</returns>
    public static List<ClueInstance> GetClues(string chapterID)
    {
        return Instance.Clues.GetAllByChapter(chapterID);
    }

    /// <summary>
    /// Ends a game task by ID
    /// </summary>
    /// <param name="id">ID of the task to end</param>
    public static void FinishTask(string id)
    {
        // Unknown task IDs are ignored.
        GameTask tk = Instance.Tasks.GetTask(id);
        if (tk == null)
            return;

        Instance.Tasks.RemoveTask(id);
        TasksHUD.FinishTask(tk);
    }

    /// <summary>
    /// Adds a new task and displaies a tasks change message
    /// </summary>
    /// <param name="id">ID of the task to add</param>
    public static void AddTask(string id)
    {
        GameTask tk = Instance.Tasks.AddTask(id);
        if(tk != null)
            TasksHUD.ShowNewTask(tk);
    }

    /// <summary>
    /// Returns a list of unsolved tasks from the task manager
    /// </summary>
    /// <returns>Task list or null</returns>
    public static string GetCurrentTasks()
    {
        return Instance.Tasks.GetAllDescriptions();
    }

    /// <summary>
    /// Returns true if player has a task with specified ID
    /// </summary>
    /// <param name="id">Task ID</param>
    public static bool HasTask(string id)
    {
        return Instance.Tasks.HasTask(id);
    }

    /// <summary>
    /// Initiates a loading of a saved game
    /// </summary>
    public static void ContinueGame()
    {
        // A missing file, a missing root or a missing CurrentScene all start a new game.
        string lastLevel = CurrentSceneFromSaveFile();
        if (string.IsNullOrEmpty(lastLevel))
        {
            StartNewGame();
        }
        else
        {
            // Saving from the main menu writes settings and flags only, because UpdateSaveGame
            // turns off the progress save there. The stored progress is not overwritten.
            LoadScene(lastLevel, true);
        }
    }

    /// <summary>
    /// Get the scene from the current save file.
    /// </summary>
    /// <returns></returns>
    public static string CurrentSceneFromSaveFile()
    {
        // Reads the file again instead of using CurrentSaveData, so the result reflects what is on
        // disk.
        if (string.IsNullOrEmpty(SaveFileName))
            return null;

        if (!File.Exists(SaveFileName))
            return null;

        XMLNode savedGame = TinyXmlReader.ReadDocumentFromFile(SaveFileName);
        
        if (savedGame != null)
        {
            savedGame = savedGame.FindNode("ICARUSSAVEDGAME");
            if (savedGame == null)
            {
                HudMessage.ShowMessage(TextBase.GetText("INGAME_ERROR"), TextBase.GetText("INGAME_FILECORRUPTED"));
                return null;
            }

            string res = savedGame.FindValue("CurrentScene", false);
            if (res != null)
            {
                // strip off the scene name 
                res = res.Substring(5);
                // Removes the 5-character "SCENE" prefix.
                return res;
            }
        }

        return null;
    }

    /// <summary>
    /// Trigger a new game
    /// </summary>
    public static void StartNewGame()
    {
        UpdateSaveGame();
        LoadScene("001_Platform", false);
    }

    /// <summary>
    /// Load chapter data, either save file or forced data (not safe!)
    /// </summary>
    /// <param name="forcedData">Currently set only for DBG mode and css</param>
    protected void LoadData(XMLNode forcedData = null)
    {
        // Everything is reset to new-game defaults before anything is read, so values absent from
        // the save keep those defaults.
        FinishedGame = false;
        // Reset some game modes
        Instance.Inventory.Clear();
        Instance.Clues.Clear();
        Instance.Diary.Clear();

        AdventureHUD.DetectiveCaseHidden = true;

        SkipTimer = 0;
        HintTimer = 0;

        // The chapter is set quietly, with a null message ID, so no banner or fanfare plays during
        // a reset. The saved chapter is applied further down.
        SetChapter("Prologue", null);
        Tasks.Clear();

        Hints.HintManager.Instance.Reset();

        // set initial trigger states for a new game
        BoolTriggers = new Dictionary<string, bool>(TortadexProjectSettings.Instance.Triggers.Count);
        // Every project trigger starts false. EvalTrigger and SetTrigger rely on BoolTriggers
        // holding exactly these keys.
        foreach (var item in TortadexProjectSettings.Instance.Triggers)
        {
            BoolTriggers.Add(item, false);
        }

        if (forcedData == null)
        {
            // With no forced data and no save file, settings go to defaults and CurrentSaveData is
            // left as it was. ProfileChangedCallback nulls it first, so a later save then starts a
            // fresh document.
            if (string.IsNullOrEmpty(SaveFileName) || !File.Exists(SaveFileName))
            {
                Debug.Log("Loading data, no save file");
                GameSettings.SetToDefault();
                return;
            }
        }

        if (forcedData != null)
        {
            Debug.Log("loading forced data!");
            CurrentSaveData = forcedData;
        }
        else
        {
            CurrentSaveData = TinyXmlReader.ReadDocumentFromFile(SaveFileName);
        }

        if (CurrentSaveData == null)
            return;

        // CurrentSaveData holds the root save node from here on. A file without it leaves
        // CurrentSaveData null, and the next UpdateSaveGame creates a new one.
        CurrentSaveData = CurrentSaveData.FindNode("ICARUSSAVEDGAME");
        if (CurrentSaveData == null)
            return;

        SkipTimer = CurrentSaveData.FindFloatValue("SkipTimer");
        HintTimer = CurrentSaveData.FindFloatValue("HintTimer");

        // load triggers and settings
        XMLNode list = CurrentSaveData.FindNode("Triggers");
        if (list != null)
        {
            foreach (var item in list.Nodes)
            {
                // we might have a dropped value, skip it!
                if (BoolTriggers.ContainsKey(item.Name))
                {
                    // Saves list only triggers that were true, so presence means true. Names no
                    // longer in the project are logged and dropped.
                    BoolTriggers[item.Name] = true;
                }
                else
                {
                    Debug.LogWarning("Unknown trigger + " + item.Name + " in the save file!");
                }
            }
        }

        XMLNode s = CurrentSaveData.FindNode("Settings");
        if (s != null)
        {
            GameSettings.LoadSettings(s);
        }

        // load inventory items
        XMLNode j = CurrentSaveData.FindNode("Inventory");
        if (j != null)
        {
            Inventory.LoadFromXML(j);
            UpdateInventory();
        }

        // restore clues
        XMLNode c = CurrentSaveData.FindNode("Clues");
        if (c != null)
        {
            Clues.LoadFromXML(c);
        }

        XMLNode d = CurrentSaveData.FindNode("Diary");
        if (d != null)
        {
            Diary.LoadFromXML(d);
        }

        XMLNode t = CurrentSaveData.FindNode("Tasks");
        if (t != null)
        {
            Tasks.LoadFromXML(t);
        }

        // restore last chapter
        XMLNode lc = CurrentSaveData.FindNode("CurrentChapter");
        // Restored after clues are loaded so the clue button count reflects them.
        if (lc != null)
            SetChapter(lc.Content, null);

        XMLNode h = CurrentSaveData.FindNode("Hints");
        if(h != null)
        {
            Hints.HintManager.Instance.Load(h);
        }
        else
        {
            // A save without hint data still resets the hint manager, so no state carries over
            // from the previous profile.
            Hints.HintManager.Instance.Reset();
        }

        ClueButton.UpdateNumber(Instance.Clues.GetUnassignedClueCount(Instance._currentChapter));

        XMLNode cg = CurrentSaveData.FindNode("CaseGained");
        AdventureHUD.DetectiveCaseHidden = (cg == null);

        // Presence of the node, not its content, marks a finished game.
        FinishedGame = CurrentSaveData.FindNode("FINISHED") != null;
    }


    /// <summary>
    /// Used to create a new save game.
    /// </summary>
    protected void CreateNewSave()
    {
        // Replaces any in-memory save with a root node holding only settings.
        CurrentSaveData = new XMLNode();
        CurrentSaveData.Name = "ICARUSSAVEDGAME";

        // save settings
        GameSettings.SaveSettings(CurrentSaveData);
    }

    /// <summary>
    /// Shows a notice that the strategy guide is not available in the demo
    /// </summary>
    public static void StrategyGuide()
    {
        HudMessage.ShowMessage("Demo", "Not available in the demo.");
    }

    /// <summary>
    /// Redirects game to a main menu
    /// </summary>
    public static void ToMainMenu()
    {
        SoundManager.StopAmbient();
        SoundManager.StopAllSounds();
        Blackbar.ClearTexts();
        LoadScene("MainMenu");
    }

    /// <summary>
    /// Updates the game save
    /// </summary>
    /// <param name="saveCurrent">If true, the current scene and game progress are saved as well</param>
    public static void UpdateSaveGame(bool saveCurrent = true)
    {
        if (string.IsNullOrEmpty(SaveFileName))
        {
            Debug.LogError("Null save file name, not saving!");
            return;
        }

        if (Instance.CurrentSaveData == null)
            Instance.CreateNewSave();

        XMLNode save = Instance.CurrentSaveData;

        ProfileManager.UpdateSaveFile(save);

        // Only locations and HO screens write CurrentScene. The menu and the map also turn off the
        // progress save. A clueboard keeps the previous CurrentScene but still saves progress, so
        // LastLocation still names the location the player came from.
        switch (Instance.CurrentScreenType)
        {
            case GameScreenType.NormalLocation:
            case GameScreenType.HOScreen:
                // Stored as "SCENE" plus the level name. Readers strip the first 5 characters, so
                // the prefix length must stay 5.
                save.FindOrCreateNode("CurrentScene").Content = "SCENE" + Application.loadedLevelName;
                break;

            case GameScreenType.MainMenu:
            case GameScreenType.Map:
                saveCurrent = false;
                break;

            default:
                break;
        }

        save.FindOrCreateNode("CurrentChapter").Content = Instance._currentChapter;

        // Progress is written only once a primary scene has registered. Before that, only chapter,
        // settings, the hint timer and flags are saved.
        if (saveCurrent && Instance.currentScreen != null)
        {
            if (Instance.currentItemScene != null)
            {
                ScreenMaster sms = Instance.currentItemScene.GetComponent<ScreenMaster>();
                sms.UpdateSave(save);
            }

            // The item scene is written before the location so both sets of object data land in
            // the same document.
            Instance.currentScreen.UpdateSave(save);

            // save inventory
            Instance.Inventory.SaveToXML(save);

            // save clues
            Instance.Clues.SaveToXML(save);

            // save diary
            Instance.Diary.SaveToXML(save);

            // save tasks
            Instance.Tasks.SaveToXML(save);

            // save save triggers
            save.DeleteNode("Triggers");
            // The node is rebuilt from scratch each save and lists only triggers that are true.
            // LoadData treats the presence of a name as true.
            XMLNode trigs = save.FindOrCreateNode("Triggers");
            foreach (var item in Instance.BoolTriggers)
            {
                if (item.Value)
                    trigs.AddNode(item.Key);
            }

            Hints.HintManager.Instance.Save(save);
        }

        GameSettings.SaveSettings(save);

        save.DeleteNode("HintTimer");
        save.AddFloat("HintTimer", Instance.HintTimer);

        // CaseGained and FINISHED are presence-only flags and carry no content.
        if (Instance.AdventureHUD.DetectiveCaseHidden)
            save.DeleteNode("CaseGained");
        else
            save.FindOrCreateNode("CaseGained");

        if (FinishedGame)
            save.FindOrCreateNode("FINISHED");
        else
            save.DeleteNode("FINISHED");

        // The whole document is written on every call, including the autosave every 60 s.
        save.SaveToFile(SaveFileName);
    }

    /// <summary>
    /// Saves general game settings without saving game progress
    /// </summary>
    public static void SaveSettings()
    {
        if (Instance.CurrentSaveData == null)
            Instance.CreateNewSave();

        GameSettings.SaveSettings(Instance.CurrentSaveData);
        // The in-memory save is updated even without a file name, but only written when a name is
        // set.
        if (!string.IsNullOrEmpty(SaveFileName))
            Instance.CurrentSaveData.SaveToFile(SaveFileName);
    }


    /// <summary>
    /// Finds a save node for a specific object
    /// </summary>
    /// <param name="so">Screen object to look for</param>
    /// <returns>Save node or null</returns>
    public static XMLNode GetSaveNodeForObject(ScreenObject so)
    {
        // The path is SCENES, then the owning scene's name, then the object's save name. Any
        // missing step returns null.
        XMLNode node = Instance.CurrentSaveData;
        if (node == null) return null;

        XMLNode list = node.FindNode("SCENES", false);
        if (list == null) return null;

        ScreenMaster scr = so.ScreenMaster;
        if (scr == null) return null;

        string masterName = scr.SceneName;
        XMLNode no = list.FindNode(masterName, false);
        if (no == null) return null;

        return no.FindNode(so.SaveFileName, false);
    }

    /// <summary>
    /// Resets the save data, erasing all progress.
    /// </summary>
    public static void ResetSave()
    {
        // The file is deleted first, then a fresh document holding only settings is written. The
        // in-memory managers are cleared afterwards.
        if (!string.IsNullOrEmpty(SaveFileName))
        {
            File.Delete(SaveFileName);
        }

        Instance.CreateNewSave();
        UpdateSaveGame(false);

        Instance.Inventory.Clear();
        Instance.Clues.Clear();
        Instance.Diary.Clear();
        Instance.BoolTriggers.Clear();
        Instance.Tasks.Clear();

        // set initial trigger states for a new game
        foreach (var item in TortadexProjectSettings.Instance.Triggers)
        {
            // BoolTriggers must already exist, which requires LoadData to have run.
            Instance.BoolTriggers.Add(item, false);
        }

        Hints.HintManager.Instance.Reset();
    }

    /// <summary>
    /// Invoked by the reset button on the HUD, tells the current puzzle to reset
    /// </summary>
    public static void PuzzleReset()
    {
        if (Instance.currentPuzzle != null)
        {
            Instance.currentPuzzle.ResetPuzzle();
        }
    }

    /// <summary>
    /// Invoked by a clicking a puzzle skip button, tells the current puzzle to skip
    /// </summary>
    public static void PuzzleSkip()
    {
        if (Instance.currentPuzzle != null)
        {
            // The timer is zeroed before the puzzle is told to skip, so the skip cannot be used
            // again right away.
            Instance.SkipTimer = 0;
            Instance.currentPuzzle.SkipPuzzle();
        }
    }

    /// <summary>
    /// Puzzle screens should call into this function when they get created and override
    /// any functionality on Puzzle Reset or such.
    /// </summary>
    /// <param name="puzzle">A PuzzleScreen which is implementing a game puzzle.</param>
    public static void StartPuzzle(PuzzleBase puzzle)
    {
        Instance.currentPuzzle = puzzle;

        // With HintCheat the skip timer starts at 1000 s, above every threshold, so skip is ready
        // at once, with no recharge sound.
        Instance.SkipTimer = 0;
        if (GameMaster.HintCheat)
        {
            Instance.SkipTimer = 1000.0f;
        }

        Instance.AdventureHUD.PuzzleReset.IsEnabled = true;
        Instance.AdventureHUD.Hint.PuzzleMode = true;
        Instance.InventoryHUD.Type = InventoryHUD.HudType.Puzzle;
    }

    /// <summary>
    /// Puzzle screens should call into this function when they get destroyed and unregistering from 
    /// the GameMaster.
    /// </summary>
    public static void ClosePuzzle()
    {
        // Also called on every LoadScene and ReturnToPreviousLocation when no puzzle is active. It
        // always puts the HUD back in adventure mode.
        Instance.currentPuzzle = null;

        Instance.AdventureHUD.PuzzleReset.IsEnabled = false;
        Instance.AdventureHUD.Hint.PuzzleMode = false;
        Instance.InventoryHUD.Type = InventoryHUD.HudType.Adventure;
    }

    /// <summary>
    /// Returns true if the specified block is locked on the map
    /// </summary>
    /// <param name="block">Block name</param>
    public static bool MapBlockLocked(string block)
    {
        // Adds an empty LockedMaps node to the in-memory save if none exists. Requires
        // CurrentSaveData to be set.
        XMLNode n = Instance.CurrentSaveData.FindOrCreateNode("LockedMaps");
        if (n != null)
        {
            XMLNode b = n.FindNode(block);
            return !(b == null);
        }
        return false;
    }

    /// <summary>
    /// Locks an entire block on the map from being able to be clicked on by the player
    /// </summary>
    /// <param name="block">Block name</param>
    public static void LockMapBlock(string block)
    {
        if (string.IsNullOrEmpty(block))
        {
            Debug.LogError("Can't lock null scene!");
            return;
        }

        // Lock and unlock change only the in-memory save. They reach disk with the next
        // UpdateSaveGame or SaveSettings.
        XMLNode n = Instance.CurrentSaveData.FindOrCreateNode("LockedMaps");
        n.FindOrCreateNode(block);
    }

    /// <summary>
    /// Unlocks an entire block on the map from being able to be clicked on by the player
    /// </summary>
    /// <param name="block">Block name</param>
    public static void UnLockMapBlock(string block)
    {
        if (string.IsNullOrEmpty(block))
        {
            Debug.LogError("Can't lock null scene!");
            return;
        }

        XMLNode n = Instance.CurrentSaveData.FindOrCreateNode("LockedMaps");
        n.DeleteNode(block);
    }

    /// <summary>
    /// Locks a location from being (a) accessed, (b) shown on the map
    /// </summary>
    /// <param name="loc">Scene to be locked</param>
    public static void LockMapLocation(string loc)
    {
        if (string.IsNullOrEmpty(loc))
        {
            Debug.LogError("Can't lock null scene!");
            return;
        }

        // Keys are "SCENE" plus the location name, the same form LocationLocked looks up.
        XMLNode n = Instance.CurrentSaveData.FindOrCreateNode("LockedScenes");
        n.FindOrCreateNode("SCENE" + loc);
    }

    /// <summary>
    /// Unlocks a location
    /// </summary>
    /// <param name="loc">Scene to be unlocked</param>
    public static void UnLockMapLocation(string loc)
    {
        if (string.IsNullOrEmpty(loc))
        {
            Debug.LogError("Can't lock null scene!");
            return;
        }

        XMLNode n = Instance.CurrentSaveData.FindOrCreateNode("LockedScenes");
        n.DeleteNode("SCENE" + loc);
    }

    /// <summary>
    /// Reset data when profile is changed
    /// </summary>
    public static void ProfileChangedCallback()
    {
        // Nulling first makes LoadData read the new profile's file instead of keeping the old
        // profile's data.
        Instance.CurrentSaveData = null;
        Instance.LoadData();
    }

    #region DEBUG_FUNCTIONS
    /// <summary>
    /// Debug function that resets hint savedata for current location
    /// </summary>
    public void DBG_ResetLocation()
    {
        // delete data for current location save
        XMLNode save = Instance.CurrentSaveData;
        if (save == null)
        {
            CreateNewSave();
            save = Instance.CurrentSaveData;
        }

        XMLNode list = save.FindNode("SCENES", false);
        if (list != null)
        {
            // Item scenes are keyed "SCENE_" plus the instance name; otherwise the current screen
            // name is used.
            XMLNode no = list.FindNode(currentItemScene != null ? "SCENE_" + currentItemScene.name : CurrentScreenName, false);
            if (no != null)
            {
                list.DeleteNode(no);
            }
        }

        Hints.HintManager.Instance.ResetLocation(currentItemScene != null ? currentItemScene.name : Application.loadedLevelName);
        
        // The save skips progress, and the reload does not save. Otherwise the live objects would
        // write the deleted location node back.
        UpdateSaveGame(false);

        // reload scene
        LoadScene(Application.loadedLevelName, false);
    }

    /// <summary>
    /// Debug function that completely resets entire savedata
    /// </summary>
    public void DBG_ResetGame()
    {
        ResetSave();

        // reload scene
        LoadScene(Application.loadedLevelName, false);
    }

    public void DBG_ChapterLoad(int idx)
    {
        // Wipes the profile before the debug data is applied.
        ResetSave();

        // load save game data with new setup
        XMLNode savedGame = TinyXmlReader.ReadDocumentFromResource("DBGData/DBGSave" + idx.ToString());
        // The resource is "DBGData/DBGSave" followed by the index, for example "DBGData/DBGSave2"
        // for 2.
        if (savedGame == null)
        {
            Debug.LogError("DBG data " + idx + " loading failed!");
            return;
        }

        // explicitly find current scene for later loading
        string current = null;

        // find the node in the chain
        XMLNode n = savedGame.FindNode("ICARUSSAVEDGAME");
        if (n == null)
        {
            Debug.LogError("DBG save data " + idx + " is corrupted!");
            return;
        }

        // Missing CurrentScene is treated as corrupt because the scene to load comes from it.
        current = n.FindValue("CurrentScene", false);
        if (current != null)
        {
            // strip off the scene name 
            current = current.Substring(5);
        }
        else
        {
            Debug.LogError("DBG save data " + idx + " is corrupted - no CurrentScene!");
            return;
        }

        // load all the new data to memory
        LoadData(savedGame);

        // Loaded without saving. The forced data lives only in memory until the next save writes
        // it.
        LoadScene(current, false);
    }
    #endregion

    /// <summary>
    /// Kinds of screens the game can show
    /// </summary>
    protected enum GameScreenType
    {
        NormalLocation = 0,
        Clueboard = 1,
        MainMenu = 2,
        Map = 3,
        HOScreen = 4,
        NotInitialized = 5,
    }
}
