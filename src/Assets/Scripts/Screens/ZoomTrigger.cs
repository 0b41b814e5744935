/*
 * Opens its assigned ZoomView on click after GameMaster closes the current zoom. It then fires the
 * custom script's OnClick event if one exists. Clicks are ignored while the hidden-object screen
 * is in Blood or Finger state.
 */
using UnityEngine;

public class ZoomTrigger : ScreenObject
{

    public ZoomView Zoom;
    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        HOScreen hoMaster = HOScreen.HOMaster;
        // Without an HO master, the state check is skipped.
        if (hoMaster != null)
        {
            switch (hoMaster.State)
            {
                // These states block the click before any zoom is closed or opened.
                case HOScreen.HOState.Blood:
                case HOScreen.HOState.Finger:
                    return;
                default:
                    break;
            }
        }

        // Close zooms
        GameMaster.CloseZoom();

        // Then open me
        Zoom.Open();

        // Execute custom code for this zoom?
        if (CustomScript != null && CustomScript.HasEvent("OnClick", false, false))
            CustomScript.FireEvent("OnClick");
    }

    protected override void Reset()
    {
        // Zoom triggers default to the Look cursor.
        CursorType = MouseCursor.MouseCursorType.Look;
        base.Reset();
    }
}
