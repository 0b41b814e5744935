/*
 * Forwards a click to DialogueManager, which either skips the current line or ends the dialogue.
 */
using UnityEngine;

public class DialogueQuitButton : ScreenObject 
{
	public override void OnMouseClick (Sprite sprite, float x, float y)
	{
		DialogueManager.QuitDialogueButton();
	}
}
