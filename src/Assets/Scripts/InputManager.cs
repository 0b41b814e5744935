/*
 * Provides one shared input source that turns touches or the mouse into position, button and
 * double-click state each frame, and raises MouseMove, MouseButtonDown and MouseButtonUp with
 * screen coordinates and a button number. When any touch is present, the mouse is ignored for that
 * frame.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// The event button argument uses these values: -1 for no button, 0 for left, 1 for right.
    /// </summary>
    public enum MouseButtons { NONE = -1, LEFT = 0, RIGHT = 1 }

    public delegate void MouseEventHandler(float x, float y, int button);

    public event MouseEventHandler MouseMove;
    public event MouseEventHandler MouseButtonDown;
    public event MouseEventHandler MouseButtonUp;

    protected static InputManager _instance;
    protected float _oldMouseX;
    protected float _oldMouseY;

    public float MouseX { get; private set; }

    public float MouseY { get; private set; }

    public bool LeftButton { get; private set; }

    public bool RightButton { get; private set; }

    public bool Touch { get; private set; }

    public bool LeftButtonPressed { get; private set; }

    public bool RightButtonPressed { get; private set; }

    public bool DoubleClick { get; private set; }

    public bool AnyButton
    {
        get
        {
            return LeftButton || RightButton || Touch;
        }
    }

    /// <summary>
    /// Reuses the first InputManager found in the scene, or creates a GameObject named "Input
    /// Manager" with a new InputManager if none exists, and then caches it.
    /// </summary>
    public static InputManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(InputManager)) as InputManager;

                if (_instance == null)
                {
                    var go = new GameObject("Input Manager");
                    _instance = go.AddComponent<InputManager>();
                }
            }

            return _instance;
        }
    }

    private void Awake()
    {
        _oldMouseX = Input.mousePosition.x;
        _oldMouseY = Input.mousePosition.y;

        MouseX = _oldMouseX;
        MouseY = _oldMouseY;
    }

    private void Start()
    {
    }

    /// <summary>
    /// Seconds since a button or touch was last active. Starting at 100 keeps the first press from
    /// counting as a double click.
    /// </summary>
    public float timeFromTouch = 100;
    
    private void Update()
    {
        // Reset each frame and set again only by a touch that is active this frame.
        Touch = false;
        
        // Touch control
        if (Input.touchCount > 0)
        { 
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.touches[i];
                // Every touch reports button 0, and each touch in turn overwrites MouseX and
                // MouseY, so the last moving or newly begun touch wins. LeftButton, RightButton
                // and the Pressed flags are not updated on this path.
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        if (MouseButtonDown != null)
                            MouseButtonDown(touch.position.x, touch.position.y, 0);
                        Touch = true;
                        MouseX = touch.position.x;
                        MouseY = touch.position.y;
                        break;
                    case TouchPhase.Moved:
                        if (MouseMove != null)
                            MouseMove(touch.position.x, touch.position.y, 0);
                        Touch = true;
                        MouseX = touch.position.x;
                        MouseY = touch.position.y;
                        break;
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        if (MouseButtonUp != null)
                            MouseButtonUp(touch.position.x, touch.position.y, 0);
                        break;
                    case TouchPhase.Stationary:
                        Touch = true;
                        break;
                    default:
                        break;
                }
            }
        }
        else
        {
            // Mouse control
            var mousePos = Input.mousePosition;
            MouseX = mousePos.x;
            MouseY = mousePos.y;

            LeftButton = Input.GetMouseButton(0);
            RightButton = Input.GetMouseButton(1);

            LeftButtonPressed = Input.GetMouseButtonDown(0);
            RightButtonPressed = Input.GetMouseButtonDown(1);

            // Fires every mouse frame, even without movement, passing 0 while either button is
            // held and -1 otherwise.
            if (MouseMove != null)
                MouseMove(MouseX, MouseY, LeftButton || RightButton ? 0 : -1);

            _oldMouseX = MouseX;
            _oldMouseY = MouseY;

            

            if (Input.GetMouseButtonDown(0) && MouseButtonDown != null)
                MouseButtonDown(MouseX, MouseY, 0);

            if (Input.GetMouseButtonDown(1) && MouseButtonDown != null)
                MouseButtonDown(MouseX, MouseY, 1);

            if (Input.GetMouseButtonUp(0) && MouseButtonUp != null)
                MouseButtonUp(MouseX, MouseY, 0);

            if (Input.GetMouseButtonUp(1) && MouseButtonUp != null)
                MouseButtonUp(MouseX, MouseY, 1);
        }
        
        DoubleClick = false;
        
        // While a button is held, timeFromTouch stays at 0, so only the first frame of a new press
        // can see a gap above 0. For example, a release of 0.15 seconds followed by a press gives
        // DoubleClick true, while a 0.3-second gap does not.
        if (AnyButton)
        {
            if (timeFromTouch < 0.2f && timeFromTouch > 0) DoubleClick = true;
			
            timeFromTouch = 0;
        }
        else
        {
            timeFromTouch += Time.deltaTime;
        }

    }
}
