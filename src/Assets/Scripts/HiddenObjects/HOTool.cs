/*
 * A toolbar tool button: clicking a selectable tool hands it to the HUD. Selecting it hides its
 * toolbar sprite and enables its cursor, and returning it reverses both. Start disables the cursor
 * and links the cursor back to this tool.
 */
using System.Linq;
using UnityEngine;

public class HOTool : ScreenObject
{
    public enum HOToolType { Magnifier = 0, Blood = 1, Fingerprint = 2, Flashlight = 3 }
    public HOToolType ToolType;
    public HOToolCursor CursorTool;
    protected bool _selected;
    public Sprite ToolSprite;
    public HOHud HUD;
    protected Vector3 ToolCenter;
    public bool Selectable = true;
    protected float ScaleMod = 0.5f;

    /// <summary>
    /// Select and Return each do nothing when the state already matches, so repeating an assignment
    /// changes nothing.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return _selected;
        }
        set
        {
            if (value)
            {
                Select();
            }
            else
            {
                Return();
            }
        }
    }

    public bool ToolSpriteHidden
    {
        get
        {
            return ToolSprite.Hidden;
        }
        set
        {
            ToolSprite.Hidden = value;
        }
    }

    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        if (Selectable)
        {
            HUD.PickTool(this);
        }
    }

    protected override void Awake()
    {

        base.Awake();
        ToolSprite = GetSprite("Tool");
        Rect r = ToolSprite.ScreenRectangle;
        // Half the Tool sprite's size, scaled by ScaleMod and negated in x; for example, a 100 by
        // 80 sprite gives (-25, 20).
        ToolCenter = new Vector3(-r.width * 0.5f * ScaleMod, r.height * 0.5f * ScaleMod);
    }

    protected void Return()
    {
        if (!_selected)
        {
            return;
        }
        _selected = false;
        ToolSpriteHidden = false;
        if (CursorTool != null)
        {
            CursorTool.Deselect();
        }
    }

    protected void Select()
    {
        if (_selected)
        {
            return;
        }
        _selected = true;
        ToolSpriteHidden = true;
        if (CursorTool != null)
        {
            CursorTool.Select();
        }
    }

    protected override void Start()
    {
        base.Start();
        if (CursorTool != null)
        {
            CursorTool.IsEnabled = false;
            CursorTool.MyTool = this;
        }
    }

    protected override void Update()
    {
        base.Update();
    }
}
