/*
 * Hints at interactive spots by moving a sparkle animation onto a randomly chosen clickable
 * sprite, then parking it off-screen and waiting before it picks again. Update runs a small state
 * machine. While waiting, a timer counts down; when it expires, the animation restarts and the
 * target is cleared, so the next frame calls NewTarget. NewTarget filters SpriteManager's active
 * sprites, and ShowOnSprite places the sparkle and records the target. Hide sets a wait whose
 * length depends on difficulty, and lastSprite lets a random pick skip the previous target.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivePlaceSparkle : ScreenObject 
{
	private Animation myAni;
	private int layerMask;
	private int zoomLayerMask;
	protected Sprite activeSprite;
	protected float waittimer;
	protected bool waiting;
	private Sprite lastSprite;
	private List<Sprite> Actives = new List<Sprite>();
	
	public void ShowObject(ScreenObject ob)
	{
		// Only the object's first sprite is used as the target.
		ShowOnSprite(ob.AllSprites[0]);
	}
	
	protected override void Start()
	{
		base.Start();
		myAni = animation;
		layerMask = LayerMask.NameToLayer("HUD");
		zoomLayerMask = LayerMask.NameToLayer("ZoomLayer");
		// Starts hidden, so the first target is chosen only after the difficulty-based wait
		// expires.
		Hide();
	}
	
	protected override void Update()
	{
		base.Update();
		
		if (GameMaster.LoadingScene)
		{
			Hide();
			return;
		}
		
		// While waiting, nothing else runs; on expiry activeSprite becomes null, so the next
		// Update calls NewTarget.
		if (waiting)
		{
			waittimer -= Time.deltaTime;
			if (waittimer < 0f)
			{
				waiting = false;
				myAni.Stop();
				myAni.Play();
				// Remembered so NewTarget can step past it when it is picked again.
				lastSprite = activeSprite;
				activeSprite = null;
			}
			return;
		}
		
		if (activeSprite == null || !activeSprite.gameObject.activeInHierarchy)
		{
			NewTarget();
		}
		else
		{
			// A zoom view is open but the target lies outside the zoom layer, so the sparkle
			// hides.
			if (GameMaster.CurrentZoom != null && activeSprite.gameObject.layer != zoomLayerMask)
			{
				Hide();
			}
			
			// The animation has finished, so hide and start the wait again.
			if (!myAni.isPlaying)
			{
				Hide();
			}
		}
	}
	
	private void Hide()
	{
		// Default of 0.5 seconds for any difficulty not listed below.
		waittimer = 0.5f;
		
		switch (GameSettings.Difficulty)
		{
			case GameSettings.DifficultyType.Casual:
				waittimer = 0.5f;
				break;
			case GameSettings.DifficultyType.Normal:
				// Normal and Expert wait 100000 seconds, so after its first hide the sparkle stays
				// parked for that long.
				waittimer = 100000f;
				break;
			case GameSettings.DifficultyType.Expert:
				waittimer = 100000f;
				break;
		}
		
		waiting = true;
		
		// Parked far below the view rather than disabled, so Update keeps running and the timer
		// advances.
		myTrans.position = new Vector3(0, -1000, 0);
	}
	
	private void NewTarget()
	{
		Actives.Clear();
		
		foreach (Sprite sp in SpriteManager.Instance.ActiveSprites)
		{
			if (!sp.IsClickable)
				continue;
			
			if (sp.name == "ZoomBack")
				continue;
			
			// Sprites on the HUD layer are skipped; only non-HUD sprites can become candidates.
			if (sp.gameObject.layer != layerMask)
			{
				// when zoomed, unzoomed buttons do not count!
				if (GameMaster.CurrentZoom != null && sp.gameObject.layer != zoomLayerMask)
					continue;
			
				// The sprite must belong to a ScreenObject that is not a Transition and has not
				// set DontShowSparkle.
				ScreenObject screen = sp.transform.GetScreenObject();
				
				if (screen == null)
					continue;
				if (screen is Transition)
					continue;
				
				if (screen.DontShowSparkle)
					continue;
				
				Actives.Add(sp);	
			}
		}
	
		if (Actives.Count == 0)
		{
			// With no candidates, activeSprite stays null, so NewTarget runs again on the next
			// frame.
			myTrans.position = new Vector3(0, -1000, 0);
		}
		else 
		{
			if (Actives.Count == 1)
			{
				ShowOnSprite(Actives[0]);
			}
			else
			{
				// picvk one at random
				int num = UnityEngine.Random.Range(0, Actives.Count);
				Sprite tempSprite = Actives[num];
				// A repeat of the last target steps to the next index and wraps: with 3 candidates
				// and index 2 last, it moves to 0.
				if (tempSprite == lastSprite)
				{
					num++;
					if (num >= Actives.Count)
					{
						num = 0;
					}
					tempSprite = Actives[num];
				}
				
				ShowOnSprite(tempSprite);
			}
		}
	}
	
	private void ShowOnSprite(Sprite sp)
	{
		Vector3 pos = sp.Center;
		// Keeps the sprite's x and y but forces depth to 2.
		pos.z = 2;
		
		myTrans.position = pos;
		
		// Stop then Play restarts the animation from its start.
		myAni.Stop();
		myAni.Play();
		
		activeSprite = sp;
	}
}
