/*
 * A selectable profile entry: clicking it marks it selected, reveals its "select" sprite and
 * reports itself through SelectionClicked. Its label is read from and written to a child
 * ScreenText.
 */
using UnityEngine;

public class ProfileSelectButton : ScreenObject 
{
    protected ScreenText TextObject;
    protected Sprite SelectedSprite;

    public delegate void Callback(ProfileSelectButton button);
    public bool _selected = false;
    public Callback SelectionClicked = null;

    public bool Selected
    {
        get
        {    
            return _selected;
        }
        set
        {
            _selected = value;
            // Keeps the highlight sprite in step with the flag, so the sprite is visible only
            // while the button is selected.
            SelectedSprite.Hidden = !value;
        }
    }

    public string Text
    {
        get
        {    
            return TextObject.Text;
        }
        set
        {
            TextObject.Text = value;
        }
    }

    public override void OnMouseClick(Sprite sprite, float x, float y) 
    {    
        // A click on a button that is already selected does nothing and fires no callback, so
        // clicking never deselects; only assigning Selected false clears it.
        if(Selected)
        {    
            return;
        }

        Selected = true;
        if(SelectionClicked != null)
        {
            SelectionClicked(this);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        CreateCollider();

        TextObject = Utils.FindObject<ScreenText>(transform, true);
        if(TextObject == null)
        {
            Debug.LogError("No text object for " + name, this);
        }

        SelectedSprite = GetSprite("select", true);
        if(SelectedSprite == null)
        {
            Debug.LogError("No selected sprite for " + name, this);
        }

        // Goes through the setter so the highlight starts hidden.
        Selected = false;        
    }
}
