/*
 * Shows a chapter text for 10 seconds, or until it is clicked, by toggling IsEnabled.
 */
using UnityEngine;

public class ChapterText : ScreenObject 
{
    public ScreenText TextObject;
    public float timer;
    
    public void Show(string text)
    {
        IsEnabled = true;
        TextObject.Text = text;
        timer = 10f;
    }
    
    protected override void Start ()
    {
        // Hidden until Show is called.
        IsEnabled = false;
    }
    
    protected override void Update ()
    {
        base.Update ();
        
        // Show resets the timer to 10; once it drops below zero the text is hidden.
        timer -= Time.deltaTime;
        
        if (timer < 0)
            IsEnabled = false;
    }
    
    public override void OnMouseClick (Sprite sprite, float x, float y)
    {
        IsEnabled = false;
    }
}
