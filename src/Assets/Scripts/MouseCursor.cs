using UnityEngine;

/// <summary>
/// The game's mouse cursor. It follows the mouse and shows the child object named
/// after the current cursor type (the "Normal" child when the type has none), the
/// icon of the held inventory item and the caption of the object under the mouse.
/// With CustomCursor off, the system cursor is shown instead of the cursor objects.
/// </summary>
public class MouseCursor : MonoBehaviour
{
    /// <summary>
    /// Cursor types; script commands name them (SetMouseCursor, CursorStyle).
    /// Generic is the default of every screen object, ScreenMaster warns about it.
    /// </summary>
    public enum MouseCursorType
    {
        Generic,
        Normal,
        Hand,
        HandPicked,
        HO,
        Look,
        Up,
        USEABLE_ITEM_TEXTURE,
        INTERACTIVE_ITEM_TEXTURE
    }

    /// <summary>
    /// Half-width of the wander box around the mouse, in the units of the cursor position, and the
    /// time between new wander targets.
    /// </summary>
    protected const float RandomMovementRange = 60f;
    protected const float RandomMovementStepTime = 0.15f;
    protected const float HeldItemDepth = 0.1f;
    protected const float MessageOffset = 24f;

    protected static MouseCursor _instance;
    protected static bool _customCursor = true;

    protected MouseCursorType _currentType = MouseCursorType.Normal;
    protected GameObject[] cursorObjects;
    protected bool shownCustomCursor;
    protected PackedTexture _heldItem;
    protected Sprite heldItemSprite;

    protected float randomTimer;
    protected float randomStepTimer;
    protected Vector3 randomOffset;
    protected Vector3 randomTarget;

    /// <summary>
    /// The cursor; created when there is none
    /// </summary>
    public static MouseCursor Instance
    {
        get
        {
            if (_instance == null)
            {
                // Reuses a cursor already in the scene before creating one; a created one survives
                // scene loads.
                _instance = FindObjectOfType(typeof(MouseCursor)) as MouseCursor;

                if (_instance == null)
                {
                    var go = new GameObject("Mouse Cursor");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<MouseCursor>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// True: the game draws its own cursor, false: the system cursor is used
    /// </summary>
    public static bool CustomCursor
    {
        get { return _customCursor; }
        set
        {
            _customCursor = value;
            // Before any cursor exists only the flag is stored; Awake applies it.
            if (_instance != null)
            {
                _instance.ShowCursor();
            }
        }
    }

    /// <summary>
    /// Converts a cursor type name from a script
    /// </summary>
    public static MouseCursorType ParseCursor(string name)
    {
        // Unknown or empty names fall back to Normal with an error instead of throwing. The name
        // check is case-sensitive, so "hand" is rejected.
        if (string.IsNullOrEmpty(name) || !System.Enum.IsDefined(typeof(MouseCursorType), name))
        {
            Debug.LogError(name + " is not valid mouse cursor type!");
            return MouseCursorType.Normal;
        }
        return (MouseCursorType)System.Enum.Parse(typeof(MouseCursorType), name);
    }

    public MouseCursorType CurrentType
    {
        get { return _currentType; }
        set
        {
            // Setting the same type again does not redraw.
            if (_currentType == value)
                return;

            _currentType = value;
            ShowCursor();
        }
    }

    /// <summary>
    /// Caption shown beside the cursor, empty for none
    /// </summary>
    public string MouseCursorMessage { get; set; }

    /// <summary>
    /// Icon of the held inventory item shown with the cursor, null for none
    /// </summary>
    public PackedTexture HeldItem
    {
        get { return _heldItem; }
        set
        {
            _heldItem = value;
            ShowHeldItem();
        }
    }

    /// <summary>
    /// Scales the cursor; 0 hides it
    /// </summary>
    public void SetScale(float scale)
    {
        transform.localScale = new Vector3(scale, scale, 1f);
    }

    /// <summary>
    /// Makes the cursor wander around the mouse position for a while
    /// </summary>
    /// <param name="time">Time in seconds</param>
    public void StartRandomMovement(float time)
    {
        randomTimer = time;
        randomStepTimer = 0f;
    }

    private void Awake()
    {
        // Only the first cursor to wake becomes the instance; later ones still collect their own
        // children.
        if (_instance == null)
        {
            _instance = this;
        }

        System.Array types = System.Enum.GetValues(typeof(MouseCursorType));
        // Indexed by the enum value, so the enum members must keep their implicit values 0..n-1; a
        // type without a child leaves a null slot.
        cursorObjects = new GameObject[types.Length];
        foreach (MouseCursorType type in types)
        {
            Transform child = transform.Find(type.ToString());
            if (child != null)
            {
                cursorObjects[(int)type] = child.gameObject;
            }
        }

        MouseCursorMessage = string.Empty;
        ShowCursor();
    }

    protected void ShowCursor()
    {
        // Recorded so LateUpdate can reapply when CustomCursor changed without this cursor being
        // refreshed.
        shownCustomCursor = _customCursor;
        Screen.showCursor = !_customCursor;

        // Before Awake this only switches the system cursor.
        if (cursorObjects == null)
            return;

        GameObject shown = cursorObjects[(int)_currentType];
        if (shown == null)
        {
            // Types without their own child show the Normal child; if that is missing too, every
            // child is hidden.
            shown = cursorObjects[(int)MouseCursorType.Normal];
        }

        for (int i = 0; i < cursorObjects.Length; i++)
        {
            if (cursorObjects[i] != null)
            {
                cursorObjects[i].SetActive(_customCursor && cursorObjects[i] == shown);
            }
        }
    }

    protected void ShowHeldItem()
    {
        if (_heldItem == null)
        {
            if (heldItemSprite != null)
            {
                // The sprite is hidden rather than destroyed, so the next held item reuses it.
                heldItemSprite.Hidden = true;
            }
            return;
        }

        if (heldItemSprite == null)
        {
            heldItemSprite = Sprite.CreateFromPackedTexture(_heldItem, transform.position, _heldItem.Width, _heldItem.Height);
            heldItemSprite.name = "HeldItem";
            heldItemSprite.gameObject.layer = gameObject.layer;
            heldItemSprite.transform.parent = transform;
        }
        else
        {
            heldItemSprite.Hidden = false;
            heldItemSprite.spriteTexture = _heldItem;
            heldItemSprite.Width = _heldItem.Width;
            heldItemSprite.Height = _heldItem.Height;
            heldItemSprite.ResetVertices();
            heldItemSprite.UpdateTexture();
        }

        // centred on the cursor tip, just behind the cursor
        heldItemSprite.transform.localPosition = new Vector3(-0.5f * _heldItem.Width, 0.5f * _heldItem.Height, HeldItemDepth);
    }

    private void LateUpdate()
    {
        if (shownCustomCursor != _customCursor)
        {
            ShowCursor();
        }

        if (randomTimer > 0f)
        {
            randomTimer -= Time.deltaTime;
            randomStepTimer -= Time.deltaTime;
            if (randomStepTimer <= 0f)
            {
                randomStepTimer = RandomMovementStepTime;
                randomTarget = new Vector3(UnityEngine.Random.Range(-RandomMovementRange, RandomMovementRange),
                    UnityEngine.Random.Range(-RandomMovementRange, RandomMovementRange), 0f);
            }
            // Eases toward the target by the share of a step that passed this frame. A frame of
            // 0.05 s moves a third of the way, and the clamp keeps a long frame from overshooting.
            randomOffset += (randomTarget - randomOffset) * Mathf.Clamp01(Time.deltaTime / RandomMovementStepTime);

            if (randomTimer <= 0f)
            {
                // When the time runs out the cursor snaps back onto the mouse.
                randomOffset = Vector3.zero;
            }
        }

        // follow the mouse
        float x = Input.mousePosition.x;
        float y = Input.mousePosition.y;
        if (SceneCamera.Instance != null)
        {
            SceneCamera.Instance.FromScreenSpace(ref x, ref y);
        }
        transform.position = new Vector3(x + randomOffset.x, y + randomOffset.y, transform.position.z);
    }

    private void OnGUI()
    {
        // Scale 0 hides the caption as well as the cursor.
        if (string.IsNullOrEmpty(MouseCursorMessage) || transform.localScale.x == 0f)
            return;

        Vector3 mouse = Input.mousePosition;
        // GUI rows count from the top, mouse rows from the bottom. Mouse y 100 on a 768 high
        // screen puts the label at 668 + 24.
        GUI.Label(new Rect(mouse.x + MessageOffset, Screen.height - mouse.y + MessageOffset, 400f, 40f), MouseCursorMessage);
    }
}
