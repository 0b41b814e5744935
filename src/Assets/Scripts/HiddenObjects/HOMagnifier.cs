using UnityEngine;

public class HOMagnifier : HOToolCursor
{
	public GameObject Detector;
	// Uses the whole screen for detection, not much to do
	public override void Select()
	{
		Detector.SetActive( true );
	}
	protected override void Awake()
	{
		base.Awake();
		CopyMousePosition = false;	// Won't need most tools to follow the mouse tip, except maybe the bellow.
		// Give the detector its back-reference first, then keep it inactive until Select.
		Detector.GetComponent<HOMagnifyDetect>().Magnifier = this;
		Detector.SetActive( false );
	}
	public override void Deselect()
	{
		Detector.SetActive( false );
	}
	protected override void UpdateCursors()
	{
		// Here you could update cursor colors according to what it underneath the magnifier
		// The detector is centered on tip, too
		// If Copymouseposition is false, you may want to set each detector's position to the current mouse
		// position in this method
		base.UpdateCursors();
	}
	public override void OnMouseClick( Sprite sprite, float x, float y )
    {
        
        // Zero zoom locations means nothing to find here, so the player gets a message. The click
        // still goes on to the tool afterwards.
        switch (HOScreen.HOMaster.ShowZoomLocations())
        {
            case 0:
                GameMaster.ShowBlackBar(TextBase.GetText("HOSCREEN_02_F"), null);     // "I don't see anything" - no hotspots at this level
                break;
        }

        // With other mouse click forwardings, ignore the sprite (fireEvents will carry the right target there)
        MyTool.OnMouseClick( sprite, x, y);
	}
}
