/*
 * A slider made of a knob, a clickable track and left and right step buttons. The knob holds the 0
 * to 1 value, and the slider passes its changes on to OnChange.
 */
using UnityEngine;

public class Slider : ScreenObject 
{
    public delegate void SliderChange(float newValue);

    public SliderKnob Knob;
    public Sprite SlideArea;
    public ScreenButton Left;
    public ScreenButton Right;
    public SliderChange OnChange;

    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        if(sprite == SlideArea)
        {
            // A click on the track moves the knob as if it had been dragged to that x.
            Knob.OnMouseDrag(sprite, x, y);
        }
    }

    public float Value
    {
        get
        {
            return Knob.Value;
        }
        set
        {
            Knob.Value = value;
        }
    }

    protected override void Start()
    {
        base.Start();
        Left.UserClick += (button) =>
        {
            // Each button steps by 0.1, and the knob clamps the result to 0..1.
            Knob.Value -= 0.1f;
        };
        Right.UserClick += (button) =>
        {
            Knob.Value += 0.1f;
        };
        Knob.OnValueChange += (knob, val) =>
        {
            if(OnChange != null)
            {
                OnChange(val);
            }
        };
    }
}
