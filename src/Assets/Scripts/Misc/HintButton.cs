/*
 * Drives the hint meter: HintValue fills from 0 to 1, a needle rotates with it, and a green or red
 * light shows whether it is full. A click spends nothing here but asks GameMaster for a hint or,
 * in puzzle mode, a puzzle skip, or plays a failure sound when the meter is not full. PuzzleMode
 * swaps which face sprite is visible and which recharge sound plays.
 */
using UnityEngine;

public class HintButton : ScreenObject 
{
	public float HintValue = 1f;
	public AudioClip HintUseSound;
	public AudioClip HintRechargedSound;
	public AudioClip FailureSound;
	
	public AudioClip SkipUseSound;
	public AudioClip SkipRechargedSound;
	
	/// <summary>
	/// Last value drawn; starting at -1 forces the first Update to draw the meter.
	/// </summary>
	protected float hintValue = -1f;
	
	protected Sprite RedLight;
	protected Sprite GreenLight;
	
	protected Sprite HintSprite;
	protected Sprite SkipSprite;
	
	public GameObject Arrow;
	
	protected Transform arrowTrans;
	
	protected bool _puzzleMode;
	/// <summary>
	/// Relies on HintSprite, which is looked up in Start.
	/// </summary>
	public bool PuzzleMode
	{
		get
		{
			return _puzzleMode;
		}
		
		set
		{
			_puzzleMode = value;
			HintSprite.Hidden = _puzzleMode;
			if (SkipSprite != null)
			{
				SkipSprite.Hidden = !_puzzleMode;
			}
		}
	}
	
	public float MinRotation = 58f;
	public float MaxRotation = -34f;
	
	public override void OnMouseClick(Sprite sprite, float x, float y)
	{
		// Only a full meter (1) allows use.
		if (HintValue < 1f)
		{
			GameMaster.PlaySound(FailureSound);
		}
		else
		{
			if (_puzzleMode)
			{
				GameMaster.PuzzleSkip();
				GameMaster.PlaySound(SkipUseSound);
			}
			else
			{
				GameMaster.ShowHint();
				GameMaster.PlaySound(HintUseSound);
			}
		}
	}
	
	protected override void Start ()
	{
		base.Start ();
		RedLight = GetSprite("light_red", false);
		GreenLight = GetSprite("light_green", false);
		HintSprite = GetSprite("hint", false);
		SkipSprite = GetSprite("skip", false);
		if (SkipSprite != null)
		{
			SkipSprite.Hidden = true;
		}
		arrowTrans = Arrow.transform;
	}
	
	public void PlayRechargeSound()
	{
		if (PuzzleMode)
		{
			GameMaster.PlaySound(SkipRechargedSound);
		}
		else
		{
			GameMaster.PlaySound(HintRechargedSound);
		}
	}
	
	protected override void Update ()
	{
		base.Update ();
		if (hintValue != HintValue)
		{
			// Clamps the public value into 0..1 and writes it back, so the comparison stays equal
			// until someone changes it.
			hintValue = HintValue = Mathf.Clamp01(HintValue);
			
			if (hintValue >= 1f)
			{
				GreenLight.Hidden = false;
				RedLight.Hidden = true;
			}
			else
			{
				GreenLight.Hidden = true;
				RedLight.Hidden = false;
			}
			
			// Linear from MinRotation at 0 to MaxRotation at 1; with defaults, 0.5 gives 58 + (-92
			// × 0.5) = 12 degrees.
			float rotation = MinRotation + (MaxRotation-MinRotation) * hintValue;
			
			arrowTrans.eulerAngles = new Vector3(0f, 0f, rotation);
		}
	}
}
