/*
 * A clickable, draggable screen object whose click and drag handlers do nothing here. Its Position
 * property reads the transform's x and y and writes new ones while keeping the current z.
 */
using UnityEngine;

public class PuzzleSliderHandle : ScreenObject
{
    public PuzzleSlider PuzzleMaster;

    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
    }

    public override void OnMouseDrag(Sprite sprite, float x, float y)
    {
    }

    public Vector2 Position
    {
        get
        {
            return myTrans.position;
        }
        set
        {
            // The setter caches the transform on first use, so assigning Position works before
            // anything else has set myTrans.
            if (myTrans == null)
            {
                myTrans = transform;
            }
            myTrans.position = new Vector3(value.x, value.y, myTrans.position.z);
        }
    }
}
