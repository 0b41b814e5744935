/*
 * Slides a HUD bar out of view when the mouse leaves it and back when the mouse returns or the
 * lock toggle is on. Start stores the holder's resting height and connects the button clicks to
 * GameMaster and PauseDialogue. Update runs a five-state machine every frame, reusing one timer
 * for the hide delay and for both slides.
 */
using UnityEngine;

public class AdventureHUD : MonoBehaviour 
{
    public ToggleButton HudLocker;
    public GameObject HUDHolder;
    public Sprite HudDetector;
    public Sprite DetectiveCase;
    public ScreenButton MenuButton;
    public ScreenButton GuideButton;
    public ScreenButton PuzzleReset;
    public ScreenButton ItemSceneClose;
    public AlphaFader PostSceneBlack;
    public HintButton Hint;
    public ChapterText ChapterText;
    
    /// <summary>
    /// Seconds the mouse must stay off the HUD before it starts hiding; hideSpeed is the length of
    /// each slide in seconds, and hideHeight is the y offset when fully hidden.
    /// </summary>
    private float hideTimer = 1;
    private float hideSpeed = 0.5f;
    private float hideHeight = -100;
    
    private enum HudState
    {
        Shown,
        WaitingToHide,
        Hiding,
        Hidden,
        Showing,
    }
    
    public void SetPostSceneFade(float from, float to, float time)
    {
        PostSceneBlack.SetFade(from, to, time);
    }
    
    public float PostSceneAlpha
    {
        get { return PostSceneBlack.CurrentAlpha; }
        set
        {
            PostSceneBlack.Stop();
            PostSceneBlack.CurrentAlpha = value;
        }
    }
    
    public bool HudLocked 
    {
        get { return HudLocker.Toggle; }
        set { HudLocker.Toggle = value; }
    }
    
    protected bool _isVisible = true;
	public bool HudVisible 
	{ 
		get { return _isVisible; } 
		set 
		{ 
			_isVisible = value;
			// Deactivating the GameObject also stops Update, so any slide freezes in its current
			// state until the HUD is shown again.
			gameObject.SetActive(value);
		} 
	}
    
    public bool DetectiveCaseHidden
    {
        get { return DetectiveCase.Hidden; }
        set {  DetectiveCase.Hidden = value; }
    }
    
    private HudState state;
    private float timer;
    private Transform holderTrans;
    private float defaultHeight;
    
    void Awake()
    {
        // Both buttons start disabled.
        PuzzleReset.IsEnabled = false;
        ItemSceneClose.IsEnabled = false;
    }
    
	// Use this for initialization
	void Start () 
    {
        holderTrans = HUDHolder.transform;
        // Every slide position is computed from this value, so HUDHolder must sit at its shown
        // height when Start runs.
        defaultHeight = holderTrans.position.y;
        
        MenuButton.UserClick = delegate(ScreenButton x) { PauseDialogue.Show (); };
        GuideButton.UserClick = delegate(ScreenButton x) { GameMaster.StrategyGuide (); };
        GuideButton.IsEnabled = GameMaster.CollectorsEdition;
        
        PostSceneBlack.SetFade(0, 0, 0);
        
        // Every click on the lock toggle calls GameMaster.SaveSettings.
        HudLocker.UserClick = delegate(ToggleButton x) { GameMaster.SaveSettings(); };
        
        PuzzleReset.UserClick = delegate(ScreenButton x) { GameMaster.PuzzleReset(); };
        ItemSceneClose.UserClick = delegate(ScreenButton x) { GameMaster.ReturnToPreviousLocation(); };
    }
    
    private bool MouseOnHud
    {
        get { return HudDetector.PointAreaTest(InputManager.Instance.MouseX, InputManager.Instance.MouseY); }
    }
    
    private bool Locked { get { return HudLocker.Toggle;  } }
	// Update is called once per frame
	void Update () 
    {
        switch (state)
        {
            case HudState.Shown:
                // While locked, the HUD stays in Shown no matter where the mouse is.
                if (Locked)
                    break;
                
                if (!MouseOnHud)
                {
                    state = HudState.WaitingToHide;
                    timer = hideTimer;
                }
                
                break;
                
            case HudState.WaitingToHide:
                timer -= Time.deltaTime;
                if (timer < 0)
                {
                    timer = hideSpeed;
                    state = HudState.Hiding;
                }
                
                // This check runs after the timeout, so a mouse that returns on the same frame
                // cancels the hide before any movement.
                if (MouseOnHud || Locked)
                    state = HudState.Shown;
                
                break;
                
            case HudState.Hiding:
                timer -= Time.deltaTime;
                if (timer < 0)
                {
                    timer = 0;
                    state = HudState.Hidden;
                }
                
                Vector3 pos = holderTrans.position;
                // The offset grows linearly as the timer falls from hideSpeed to 0. For example,
                // with hideSpeed 0.5 and timer 0.25 the factor is 0.5, giving y = default - 50. At
                // timer 0 it gives the full -100.
                pos.y = defaultHeight + hideHeight * (hideSpeed - timer) / hideSpeed;
                
                holderTrans.position = pos;
                
                if (MouseOnHud || Locked)
                {
                    state = HudState.Showing;
                    // Reversing mid-slide keeps the bar where it is. For example, Hiding at timer
                    // 0.2 sits at -60, and Showing starting at timer 0.3 computes 1 - 0.2/0.5 =
                    // 0.6, which is also -60.
                    timer = hideSpeed - timer; // Showing counts its timer the other way
                }
                
                break;
                
            case HudState.Hidden:
                if (MouseOnHud || Locked)
                {
                    state = HudState.Showing;
                    timer = hideSpeed;
                }
                
                break;
                
            case HudState.Showing:
                timer -= Time.deltaTime;
                if (timer < 0)
                {
                    timer = 0;
                    state = HudState.Shown;
                }
                
                pos = holderTrans.position;
                // As the timer falls from hideSpeed to 0, the offset shrinks from hideHeight back
                // to 0, ending at the stored default height.
                pos.y = defaultHeight + hideHeight * (1 - (hideSpeed - timer) / hideSpeed);
                
                holderTrans.position = pos;
                break;
        }
	}
}
