/*
 * A knob whose 0 to 1 value maps linearly onto the horizontal span of SlideArea's screen
 * rectangle. Setting Value clamps it, raises OnValueChange when it changes and moves the knob,
 * while dragging turns the mouse x back into a value. Hovering swaps the normal and hover
 * subobjects.
 */
using UnityEngine;

public class SliderKnob : ScreenObject 
{
    public delegate void SliderChange(SliderKnob knob, float newValue);

    public Sprite SlideArea;
    public event SliderChange OnValueChange;

    protected ScreenObject Normal;
    protected ScreenObject Hover;

    protected Sprite Trigger;

    protected float MinPosition;
    protected float Length;

    protected float _value = 0;
    public float Value
    {
        get
        {
            return _value;
        }
        set
        {
            float oldVal = _value;
            _value = Mathf.Clamp01(value);
            // The event fires only when the clamped value actually changes, so setting 1.5 while
            // already at 1 fires nothing, but the position is still refreshed.
            if(oldVal != _value && OnValueChange != null)
            {
                OnValueChange(this, _value);
            }
            UpdatePosition();
        }
    }

    protected void UpdatePosition()
    {
        Vector3 pos = myTrans.position;
        // Example: with MinPosition 100 and Length 200, a value of 0.25 gives x = 150.
        pos.x = MinPosition + _value * Length;
        myTrans.position =  pos;
    }

    public override void OnMouseDrag(Sprite sprite, float x, float y)
    {
        // This is the inverse of UpdatePosition: with the same span, x = 250 gives (250 - 100) /
        // 200 = 0.75.
        float val = x - MinPosition;
        val /= Length;
        val = Mathf.Clamp01(val);
        if(val != _value)
        {
            Value = val;
        }
    }

    public override void OnMouseEnter(Sprite sprite, float x, float y)
    {
        Normal.Hidden = true;
        Hover.Hidden = false;

        base.OnMouseEnter(sprite, x, y);
    }

    public override void OnMouseExit(float x, float y) 
    {
        Normal.Hidden = false;
        Hover.Hidden = true;

        base.OnMouseExit(x, y);
    }

    /// <summary>
    /// Clicks on the knob itself are ignored, so it moves only by drags, the slider track or Value.
    /// </summary>
    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
    }

    protected override void Start()
    {
        base.Start();

        Normal = GetSubobject("normal", false);
        Hover = GetSubobject("hover", false);        

        Hover.Hidden = true;

        if (SlideArea != null)
        {
            // The span is read only once, here, so MinPosition and Length stay at zero if
            // SlideArea is unset, and later moves of the area are not picked up.
            Rect area = SlideArea.ScreenRectangle;
            MinPosition = area.xMin;
            float maxX = area.xMax;
            Length = maxX - MinPosition;
        }
        else
        {
            Debug.LogError("Slide knob has no area set!", this);
        }

        UpdatePosition();
    }
}
