/*
 * Shows the "Skipper" sprite only while Blackbar reports active text, checking this every frame.
 */
using UnityEngine;

public class DialogueSkipperInfo : ScreenObject 
{
	protected Sprite skipper;
	
	protected override void Start()
	{
		base.Start ();
		
		skipper = GetSprite("Skipper", false);
	}
	
	protected override void Update()
	{
		base.Update ();
		
        skipper.Hidden = !Blackbar.IsActive;
	}
}
