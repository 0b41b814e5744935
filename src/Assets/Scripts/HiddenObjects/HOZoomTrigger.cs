using UnityEngine;

/// <summary>
/// Zoom trigger of a hidden object scene. The magnifier tool finds the active ones
/// (HOScreen.ShowZoomLocations) and marks each with the hint effect.
/// </summary>
public class HOZoomTrigger : ZoomTrigger
{
    protected static HOZoomTrigger lastMarked;
    protected static int lastMarkFrame = -1;

    /// <summary>
    /// Shows where this trigger is. The hint effect has two trails, so a second trigger
    /// marked in the same frame gets the second trail.
    /// </summary>
    public void MarkPosition()
    {
        // Pairs only with a different trigger marked earlier in this same frame; a mark in any
        // later frame starts over with a single trail.
        if (lastMarked != null && lastMarked != this && lastMarkFrame == Time.frameCount)
        {
            GameMaster.ShowHintOnObjects(lastMarked, this);
        }
        else
        {
            GameMaster.ShowHintOnObject(this);
        }
        lastMarked = this;
        lastMarkFrame = Time.frameCount;
    }
}
