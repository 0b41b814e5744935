/*
 * Opens the clue inventory on click and shows the clue count as one digit sprite. It swaps between
 * an idle and an active animated sprite depending on whether the count is positive. Awake gathers
 * the child sprites and then sets ready. A count given before that is stored in setNumber and
 * applied on the next Update. currentSprite always points at the visible variant and receives the
 * hover and PlayOnce animations.
 */
using UnityEngine;

public class ClueButton : ScreenObject
{
    protected AnimatedSprite AniSprite;
	protected AnimatedSprite AniSpriteActive;
	protected ScreenObject Effect;
	
	protected bool ready = false;
	
	protected AnimatedSprite currentSprite;
	
	protected int _count = 0;
	/// <summary>
	/// Child sprites named "0" to "9", one per digit; only one is unhidden at a time.
	/// </summary>
	protected Sprite[] Numbers = new Sprite[10];
	
	/// <summary>
	/// -666 marks that no count is pending.
	/// </summary>
	protected int setNumber = -666;
	
	public void PlayOnce()
	{
		if (AniSprite == null)
		{
			Debug.LogWarning("Clue button not yet initialized!");
			return;
		}
		
		currentSprite.SpriteAnimation = AnimatedSprite.AnimationType.PingPongOnce;
		currentSprite.Play();
	}
	
	public override void OnMouseClick (Sprite sprite, float x, float y)
	{
		GameMaster.ShowClueInventory();
	}
    
    public override void OnMouseEnter (Sprite sprite, float x, float y)
    {
        base.OnMouseEnter (sprite, x, y);
        
        currentSprite.SpriteAnimation = AnimatedSprite.AnimationType.Loop;
        currentSprite.Play();
    }
    
    public override void OnMouseExit (float x, float y)
    {
        base.OnMouseExit (x, y);
        
        currentSprite.SpriteAnimation = AnimatedSprite.AnimationType.OneShot;
        currentSprite.Play();
    }
	
	protected override void Awake ()
	{
		base.Awake ();
		
        AniSprite = GetSubobject("cluesprite", false) as AnimatedSprite;
		AniSpriteActive = GetSubobject("clueactive", false) as AnimatedSprite;
		Effect = GetSubobject("Effect", false);
		
		// Starts with the effect and active variant hidden and the idle variant current.
		Effect.IsEnabled = false;
		
		AniSpriteActive.IsEnabled = false;
		currentSprite = AniSprite;
		
		for (int i = 0; i < 10; i++)
		{
			Numbers[i] = GetSprite(i.ToString(), false);
			Numbers[i].Hidden = true;
		}
		
		ready = true;
	}
	
	public void RecheckNumber()
	{
		UpdateNumber(_count);
	}
	
	public void UpdateNumber(int count)
	{
		if (!ready)
		{
			// Before Awake finishes, the count is only stored, and Update applies it later.
			setNumber = count;
			return;
		}
		
		_count = count;
		
		// A positive count switches to the active variant and effect; zero or below switches back
		// to idle.
		if (count > 0)
		{
			AniSpriteActive.IsEnabled = true;
			AniSprite.IsEnabled = false;
			currentSprite = AniSpriteActive;
			Effect.IsEnabled = true; 
		}
		else
		{
			AniSpriteActive.IsEnabled = false;
			AniSprite.IsEnabled = true;
			currentSprite = AniSprite;
			Effect.IsEnabled = false; 
		}
		
		// Only the upper bound applies, because the lower bound is count itself: 12 becomes 9, and
		// 4 stays 4.
		count = Mathf.Clamp(count, count, 9);
		for (int i = 0; i < 10; i++)
		{
			Numbers[i].Hidden = true;
		}
		Numbers[count].Hidden = false;
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		// Applies a count stored before Awake, then clears the marker.
		if (setNumber != -666)
		{
			UpdateNumber(setNumber);
			setNumber = -666;
		}
	}
}
