/*
 * Handles a click on a scene item by reporting it to GameMaster as a clue, a collectible or an
 * inventory item. A normal item is disabled at once. A big item instead flies toward the Vector3
 * GameMaster returned and shrinks on the way. OnMouseClick builds the position and scale curves,
 * and Update advances pickingTimer through them. On arrival the item fades out and GameMaster is
 * told the animation finished. DisabledForSave stays true while the flight runs.
 */
using UnityEngine;

public class PickableItem : ScreenObject {
	/// <summary>
	/// Passed to GameMaster.PickItem as the number of items picked.
	/// </summary>
	public int Count = 1;
	public AudioClip CustomSoundPicking;
	public bool IsClue;
	public bool IsCollectible;
	public string ObjectID;


	// Picking animation related
	public bool BigItemPicking = false;

	/// <summary>
	/// True from a big-item click until Update reaches the end of the curves.
	/// </summary>
	protected bool pickingAni = false;
	protected float pickingTimer = 0.0f;
	protected float pickingTimeTotal = 0.0f;
	private AnimationCurve PosX;
	private AnimationCurve PosY;
	private AnimationCurve ScaleX;
	private AnimationCurve ScaleY;
	/// <summary>
	/// Flight duration is distance divided by this speed, for example 300 px takes 0.5 s.
	/// </summary>
	protected float pickingSpeedInPixels = 600.0f;

	protected string cachedName;


	public override void OnMouseClick(Sprite sprite, float x, float y) {
		// For collectibles no target is returned, so it stays Vector3.zero.
		Vector3 target = Vector3.zero;

		if (IsClue == true) {
			target = GameMaster.AddClue(ObjectID, true, sprite, CustomSoundPicking, BigItemPicking);
		} else if (IsCollectible == true) {
			GameMaster.AddCollectible();
		} else {
			target = GameMaster.PickItem(ObjectID, sprite, Count, CustomSoundPicking, BigItemPicking);
		}

		Hints.HintManager.Instance.ReportAction(HintIdentifier, false);

		if (BigItemPicking == false) {
			IsEnabled = false;
		} else {
			Recenter();

			// z is zeroed on both ends so that only the screen-plane distance sets the duration.
			Vector3 source = myTrans.position;
			source.z = 0.0f;
			myTrans.position = source;

			target.z = 0.0f;
			Vector3 delta = target - source;
			float distance = delta.magnitude;
			delta /= distance;


			// Example: a target 900 px away gives 900 / 600 = 1.5 s for all four curves.
			pickingTimeTotal = distance / pickingSpeedInPixels;
			PosX = new AnimationCurve(new Keyframe(0.0f, source.x),
									  new Keyframe(pickingTimeTotal, target.x));
			PosY = new AnimationCurve(new Keyframe(0.0f, source.y),
									  new Keyframe(pickingTimeTotal, target.y));

			//scale so that the larger dimension ends up at 80 px
			Rect searchArea = GetArea(true, false, true);
			float scaleFactor;
			if(searchArea.width > searchArea.height)
				scaleFactor = 80.0f / searchArea.width;
			else
				scaleFactor = 80.0f / searchArea.height;
			
			ScaleX = new AnimationCurve(new Keyframe(0.0f, myTrans.localScale.x),
										new Keyframe(pickingTimeTotal, scaleFactor*myTrans.localScale.x));

			ScaleY = new AnimationCurve(new Keyframe(0.0f, myTrans.localScale.y),
										new Keyframe(pickingTimeTotal, scaleFactor*myTrans.localScale.y));

			pickingAni = true;
			pickingTimer = 0.0f;

			// The item is moved under ScreenMaster onto the HUD layer and made unclickable, so it
			// draws above the scene and cannot be picked again mid-flight.
			transform.parent = ScreenMaster.transform;

			Utils.SetLayerRecursively(gameObject, LayerMask.NameToLayer("HUD"), 0);

			foreach(Sprite itemSprite in AllSprites)
				itemSprite.IsClickable = false;
		}
		
		

		// The script's OnClick event fires after the pick for both big and normal items.
		if (CustomScript != null && CustomScript.HasEvent("OnClick") == true) {
			CustomScript.FireEvent("OnClick");
		}
	}

	protected void MovePickAni() {
		// z is set to -1 on every frame of the flight.
		myTrans.position =  new Vector3(PosX.Evaluate(pickingTimer), PosY.Evaluate(pickingTimer), -1.0f);
		myTrans.localScale =  new Vector3(ScaleX.Evaluate(pickingTimer), ScaleY.Evaluate(pickingTimer), 1.0f);
	}
	protected override void Update() {
		base.Update();

		if (pickingAni == true) {
			pickingTimer += Time.deltaTime;

			// An overshoot is clamped to the end time so that the last frame lands exactly on the
			// target position and scale.
			if (pickingTimer > pickingTimeTotal) {
				pickingTimer = Mathf.Clamp(pickingTimer, 0.0f, pickingTimeTotal);
				MovePickAni();

				pickingAni = false;

				FadeOut(true);
				
				if(IsClue == true)
					GameMaster.Instance.ClueButton.PlayOnce();
				// Collectibles are not reported, since they have no ObjectID-based pick.
				if(IsCollectible == false)
					GameMaster.Instance.ReportItemPickingAniFinished(ObjectID);
			} else {
				MovePickAni();
			}
		}
	}


	protected override void Reset() {
		CursorType = MouseCursor.MouseCursorType.HandPicked;

		base.Reset();
	}

	public override bool DisabledForSave {
		get {
			// Saving is blocked while the flight is in progress.
			return base.DisabledForSave || pickingAni == true;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		if(GetComponent<Sprite>() != null)
			Debug.LogWarning("Pickable item "+name+" has sprite!!!", this);
		// Falls back to a hint id built from ObjectID, for example "Key" becomes "Pick_Key".
		if (string.IsNullOrEmpty(HintIdentifier) == true) {
			HintIdentifier = "Pick_" + ObjectID;
		}
	}
}
