/*
 * Toggles the diary page on click and animates the book sprite on hover. Awake looks up the
 * "booksprite" child that the animation calls use.
 */
using UnityEngine;

public class BookButton : ScreenObject 
{
	public AudioClip BookSound;
	
	protected AnimatedSprite AniSprite;
	
	public void PlayOnce()
	{
		// Plays forward and back once, with the sound routed through SoundManager instead of
		// GameMaster.
		AniSprite.SpriteAnimation = AnimatedSprite.AnimationType.PingPongOnce;
		AniSprite.Play();
		SoundManager.PlaySound(BookSound);
	}
	
	public override void OnMouseClick (Sprite sprite, float x, float y)
	{
		// Acts as a toggle: closing goes through DiaryPage.Close, which plays its own close sound;
		// opening plays the book sound.
		if (DiaryPage.IsActive)
		{
			DiaryPage.Close();
		}
		else
		{
			GameMaster.PlaySound(BookSound);
			DiaryPage.Show();
		}
	}
	
	public override void OnMouseEnter (Sprite sprite, float x, float y)
	{
		base.OnMouseEnter (sprite, x, y);
		
		// Hovering plays the animation forward once; OnMouseExit plays it backwards to return to
		// the first frame.
		AniSprite.SpriteAnimation = AnimatedSprite.AnimationType.OneShot;
		AniSprite.Play();
	}
	
	public override void OnMouseExit (float x, float y)
	{
		base.OnMouseExit (x, y);
		
		AniSprite.SpriteAnimation = AnimatedSprite.AnimationType.OneShotBackwards;
		AniSprite.Play();
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		
        AniSprite = GetSubobject("booksprite", false) as AnimatedSprite;
		if (AniSprite == null)
		{
			Debug.LogError("no sprite for book button");
		}
	}
}
