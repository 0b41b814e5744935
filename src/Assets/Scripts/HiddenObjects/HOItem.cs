/*
 * Runs one hidden-object item on an HO screen. A click enters OnMouseClick, which rejects taken
 * items, items whose Blocker is not yet taken, and items HOMaster refuses. IsCorrectState then
 * picks between Take, PickItem and BadUse. Take either fills one assembly place or marks the item
 * taken and reports it; for an inventory item, TakeToInventory starts a scale pulse, which Update
 * turns into a flight to the matching HUD slot and then a second pulse that ends in FadeOut. Blood
 * and fingerprint items are taken in Update instead, and Taken persists through OnCustomSave and
 * OnCustomLoad.
 */
using UnityEngine;
using System.Collections.Generic;
public class HOItem : ScreenObject
{
	public enum HOItemType
	{
		Standard,
		Blocker,
		Usable,
		Blood,
		Fingerprint,
		Darkness,
		UsableInScreen,
		Enabler,
		VisualOnly
	}

	public AudioClip	CustomSound;
	public HOItemType	ItemType;
    public bool         IsLastObject;
    public HOItem       RequiredTakenItem;
	public HOIcon		Icon;
	public HOItem		Blocker;

	public HOItem		RequiredItem;
	public HOItem[]		AssemblyItems;			// Icons to be assembled with
	public ScreenObject[] AssemblyScreenItems;	// The actual screen items
	private const float flySpeed = 1000.0f;

	public HOItem EnablesItem;
	protected Sprite FoundSprite;		        // Used only for blood and fingerprints
	public bool	Taken;
	protected	bool		Picked;			// Selected by the player
	protected	GameObject	PickEffect;
	private		bool		flying;
	private		Vector3		flyVector;
	private		float		flyTimer;
	protected	Sprite		MouseDetector;			// Used only for blood and fingerprints
	public GameObject NonPickableArt;

	protected List<Sprite> CurrentColliders = new List<Sprite>();
	public bool NoRecenterOnStartup;
	protected int resetCount;
	public HOScreen HOMaster
	{
		get { return HOScreen.HOMaster; }
	}
	/// <summary>
	/// Returns the first place whose icon matches the held icon and whose screen item is still
	/// disabled, so two places sharing one icon are filled in turn; -1 means no free match.
	/// AssemblyScreenItems must be at least as long as AssemblyItems.
	/// </summary>
	private int AssemblyItemIndex( HOIcon it )
	{
		for ( int i = 0; i < AssemblyItems.Length; i++ )
		{
			if ( it != AssemblyItems[i].Icon )
				continue;
			if ( AssemblyScreenItems[i].IsEnabled )		// Don't count the same one again
				continue;
			return i;
		}
		return -1;
	}
	// Returns the number of assembly items remaining to be used. Takes into account that some may be enabled but inactive
	private int RemainingItems
	{
		get
		{
			int n = 0;
			for ( int i = 0; i < AssemblyItems.Length; i++ )
				if ( !AssemblyScreenItems[i].IsEnabled )
					n++;
			return n;
		}
	}
	public void Take(bool playSound = true)
	{
		if ( playSound && CustomSound != null )
			SoundManager.PlaySound(CustomSound);

		if ( AssemblyItems.Length > 0 )
		{
			int itemIndex = AssemblyItemIndex(HOMaster.HeldItem);
			if ( itemIndex == -1 )
			{
				// Without a free match, nothing is enabled or reported and the item stays untaken.
				return;
			}

			AssemblyScreenItems[itemIndex].IsEnabled = true;	// before the report: UsesLeft counts the empty places only
			HOMaster.ReportItemTaken( this, AssemblyItems[itemIndex] );
			// Any remaining to assemble
			int n = RemainingItems;
			// Example: with three assembly items, two already enabled and the third just enabled,
			// n is 0 and the code falls through to the full take; any n above 0 leaves Taken
			// false.
			if ( n > 0 )
				// assemble more
				return;
		}
		// From here, later clicks stop at the Taken check at the top of OnMouseClick.
		Taken = true;
		if ( EnablesItem != null )
			EnablesItem.FadeIn( 0.0f, 0.0f );
		if ( NonPickableArt != null )
			NonPickableArt.SetActive( false );
		// The return value picks the route: true sends the item toward the inventory, with the
		// default sound only when no custom sound played; false only fades it out. In both
		// branches an OnCustomHOTake handler replaces the movement and returns before OnHOTake.
		if ( HOMaster.ReportItemTaken( this, null ) )
		{
			if ( playSound && CustomSound == null )
				SoundManager.PlaySound( GameMaster.Instance.HOItemSound );
			if ( CustomScript!= null && CustomScript.HasEvent( "OnCustomHOTake" ) )
			{
				CustomScript.FireEvent( "OnCustomHOTake");
				return;
			}
			TakeToInventory();
		}
		else
		{
			if ( CustomScript != null && CustomScript.HasEvent( "OnCustomHOTake" ) )
			{
				CustomScript.FireEvent( "OnCustomHOTake");
				return;
			}
			FadeOut();
		}
		// Reached only when no OnCustomHOTake handler ran.
		if ( CustomScript != null )
			CustomScript.FireEvent( "OnHOTake" );

	}
	/// <summary>
	/// Called from Update when the first scale pulse ends. It stores the start position, which
	/// OnFadeOutEnd restores, and attaches a pick-effect clone on the HUD layer. Setting flying
	/// switches Update to its flight branch.
	/// </summary>
	protected void StartFly()
	{
		SavedPosition = myTrans.position;
		GameObject clone = (Instantiate( HOScreen.PickEffectPrefab, myTrans.position, Quaternion.identity ) as GameObject);
		clone.transform.parent = transform;
		clone.transform.localPosition = new Vector3( 0, 0, 0 );
		PickEffect = clone;
		Utils.SetLayerRecursively(clone, LayerMask.NameToLayer("HUD"));
		flying = true;
	}
	// This is final, so Custom scripts will just invoke it
	public void TakeToInventory()
	{
		// Turn off The sprites' colliders
		foreach( Sprite sp in AllSprites )
		{
			// Stops the item from being clicked again while it animates toward the slot.
			if ( sp.IsClickable )
				sp.IsClickable = false;
		}
		HOItemSlot slot = HOMaster.HUD.GetByIcon( Icon );
		if ( slot == null)
		{
			// With no slot holding this icon, the item only fades out and never flies.
			Debug.LogError("No slot for me in the inventory!!!");
			FadeOut();
			return;
		}
		Vector3 targetPos = slot.Center;
		Vector3 myPos = Center;
		// flyVector becomes a unit direction and flyTimer the travel time at flySpeed; for
		// example, a slot 500 units away gives 0.5 seconds.
		flyVector = targetPos - myPos;
		float size = flyVector.magnitude;
		flyVector = flyVector / size;
		flyTimer = size / flySpeed;
		// The flight does not start here: Update first runs a one-second pulse and then calls
		// StartFly.
		scaleTimer = 0.0f;
		scaleEffect = true;
		Utils.SetLayerRecursively(gameObject, LayerMask.NameToLayer("HUD"));
		// Moves the item up to the zoom view's parent and has the zoom recheck its sprites, so the
		// flying item is no longer under the zoom view.
		ZoomView z = AssignedZoom;
		if ( z != null )
		{
			transform.parent = z.transform.parent;
			z.RecheckSprites();
		}
	}
	protected void FailClick()
	{
		if ( CustomScript != null )
			CustomScript.FireEvent("OnFailClick");
	}
	protected void WrongItem()
	{
		GameMaster.ShowBlackBar(TextBase.GetText( "WRONGITEM" ), null );
		
	}
	// Unless overridden in custom script, bad use leaves the player empty-handed
	protected void BadUse()
	{
		// The tool states Finger, Blood, Flashlight and Magnifier drop back to Empty, and only
		// Flashlight shows a message. The Item state keeps the held item and shows the wrong-item
		// bar, while the Empty state fires OnFailClick. Any other state does nothing.
		switch( HOMaster.State )
		{
			case HOScreen.HOState.Finger:
			case HOScreen.HOState.Blood:
				HOMaster.State = HOScreen.HOState.Empty;
				break;
		 
			case HOScreen.HOState.Flashlight:
				GameMaster.ShowBlackBar( TextBase.GetText("HOSCREEN_02_G"), null );	// "flashlight not needed
				HOMaster.State = HOScreen.HOState.Empty;
				break;

			case HOScreen.HOState.Magnifier:
				HOMaster.State = HOScreen.HOState.Empty;
				break;

			case HOScreen.HOState.Item:
				WrongItem();
				break;
			case HOScreen.HOState.Empty:
                FailClick();
                break;
        }
    }
	protected bool IsCorrectState()
	{
		// Darkness needs the flashlight. Blood, Fingerprint and UsableInScreen need empty hands.
		// The standard kinds check assembly items before RequiredItem: each needs the Item state
		// holding a matching icon, and with neither set they need empty hands. VisualOnly falls to
		// default and is never in the correct state.
		switch( ItemType )
		{
			case HOItemType.Darkness:		// Darkness needs light
				return HOMaster.State == HOScreen.HOState.Flashlight;
			case HOItemType.Blood:			// Blood/Fingerprint
			case HOItemType.Fingerprint:		// need clicks
			case HOItemType.UsableInScreen:	// HFP Used on item
				return HOMaster.State == HOScreen.HOState.Empty;
			case HOItemType.Standard:
			case HOItemType.Blocker:
			case HOItemType.Usable:
			case HOItemType.Enabler:
			if ( AssemblyItems.Length > 0 )
			{
				if ( HOMaster.State != HOScreen.HOState.Item )
					return false;
				int itemIndex = AssemblyItemIndex(HOMaster.HeldItem);
				if ( itemIndex == -1 )
				{
					Debug.Log("Wrong index");
					return false;	// Has just one required HFP item 
				}
			    return true;
			}
			if ( RequiredItem != null )
			{
				if ( HOMaster.State != HOScreen.HOState.Item )
					return false;// Has one or more HFP requirements
				return HOMaster.HeldItem == RequiredItem.Icon;
			}
			return HOMaster.State == HOScreen.HOState.Empty;
			default: return false;
		}
	}
	
	public override void OnMouseClick( Sprite sprite, float x, float y)
	{
		if ( Taken )
		{
			Debug.Log ( "Already taken!!!!" );
			// Can't use, this is now empty
			return;
		}

		// Clicks on a blocked item only fire OnBlockerClick until its Blocker has been taken.
		if ( Blocker != null && !Blocker.Taken )
		{
			if ( CustomScript!= null )
				CustomScript.FireEvent( "OnBlockerClick");
			Debug.Log ( "blocker" );
			return;
		}

		// HOMaster's CanBeTaken check is skipped for items without an Icon and for UsableInScreen
		// items.
		if ( Icon != null && ItemType != HOItemType.UsableInScreen && !HOMaster.CanBeTaken( this ) )
		{
			return;
		}
		switch( ItemType )	// Not just usable in screen, but needs other item(s) to be activated (switch on,...)
		{
			case HOItemType.Standard:   
			case HOItemType.Blocker:
			case HOItemType.Usable:
			case HOItemType.Blood:
			case HOItemType.Fingerprint:
			case HOItemType.Darkness:
			case HOItemType.Enabler:	// Does nothing, it just gives an item to take.
			if ( IsCorrectState() )
				Take();
			else
				BadUse();
			break;

			case HOItemType.UsableInScreen: // Nothing will change, just play effect. No need for Taken check
				if ( IsCorrectState() )
					PickItem();
				else
					BadUse();
				break;

			default:
				BadUse();
				break;
		}
	}
	protected override void Awake()
	{
		// Blood, Fingerprint and VisualOnly items get no auto collider; the flag is set before
		// base.Awake runs.
		if ( ItemType != HOItemType.Blood && ItemType != HOItemType.Fingerprint && ItemType != HOItemType.VisualOnly)
			AutoCreateCollider = true;
		base.Awake();
		switch( ItemType )
		{
		case HOItemType.Blocker:				// Show sparkle
		case HOItemType.UsableInScreen:
			DontShowSparkle = false;
			break;
		default:
			DontShowSparkle = true;
			break;
		}
		
		if ( ItemType == HOItemType.Blood || ItemType == HOItemType.Fingerprint )
		{
			// Looks first for a sprite matching "_detect$", then for "finger"; the found sprite
			// stays hidden until Update detects the item.
			FoundSprite = GetSprite("_detect$", true );
			if ( FoundSprite == null )
				FoundSprite = GetSprite("finger", true );
			if ( FoundSprite == null )
				Debug.Log ( "Can't find found sprite for " + name, this );
			else 
				FoundSprite.Hidden = true; 
			MouseDetector = GetSprite( "MouseDetect", false );
			if ( MouseDetector == null )
				Debug.Log ( "Can't find detector sprite for " + name, this );
		}
		
		// UsableInScreen items keep their authored position; SavedPosition is recorded after any
		// recentering.
		if ( ItemType != HOItemType.UsableInScreen )
		{
			if ( NoRecenterOnStartup == false )
				Recenter();
		}
		SavedPosition = myTrans.position;
	}

	public override void OnCustomLoad( XMLNode objectNode )
	{
		// The mere presence of a Taken node marks the item taken; while it is untaken, the item it
		// enables stays hidden.
		Taken = objectNode.FindNode("Taken") != null;
		// Hide enabled items if object was still not taken
		if ( EnablesItem != null && !Taken )
			EnablesItem.IsEnabled = false;
	}

	public override void OnCustomSave( XMLNode objectNode )
	{
		// The old node is deleted first, so saving an untaken item cannot leave a Taken node from
		// an earlier save.
		objectNode.DeleteNode( "Taken" );
		if ( Taken )
			objectNode.AddNode( "Taken" );
		if (AssemblyItems.Length > 0)
		{
			objectNode.FindOrCreateNode("AssemblyNode");
		}
	}

	/// <summary>
	/// Disables the enabled item and every assembly screen item, so RemainingItems again counts all
	/// places as empty.
	/// </summary>
	public override void OnCustomScreenReset()
	{
		if ( EnablesItem != null)
		{
			EnablesItem.IsEnabled = false;
		}
		foreach( ScreenObject sc in AssemblyScreenItems )
			sc.IsEnabled = false;
	}

	private bool scaleEffect;
	private bool scaleEffect2;
	private float scaleTimer;				// Also used in fade in
	protected Vector3 SavedPosition;

	/// <summary>
	/// Stays true for the whole pulse, flight and second pulse sequence.
	/// </summary>
	public bool IsBeingPicked()
	{
		return scaleEffect || scaleEffect2 || flying;
	}

	/// <summary>
	/// Runs after the Update calls, so while picked the hand-picked cursor wins each frame.
	/// </summary>
	void LateUpdate() 
	{
		if ( Picked )
			MouseCursor.Instance.CurrentType = MouseCursor.MouseCursorType.HandPicked;

	}
	protected override void OnFadeOutEnd()
	{
		base.OnFadeOutEnd();
		myTrans.position = SavedPosition;

	}
	
	/// <summary>
	/// Only one branch runs each frame, in priority order: follow the mouse when picked, then the
	/// pulse, then the flight, then blood or fingerprint detection.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if ( Picked )
		{
			float x = InputManager.Instance.MouseX;
			float y = InputManager.Instance.MouseY;
			SceneCamera.Instance.FromScreenSpace( ref x, ref y );
			myTrans.position = new Vector3( x, y, -5.0f );
		}
		else if ( scaleEffect || scaleEffect2) 
		{
			scaleTimer += Time.deltaTime;
			// Both pulses end once scaleTimer passes 1: the first starts the flight, and the
			// second reports the end of picking, removes the effect and fades out.
			if ( scaleTimer > 1.0f ) 
			{
				myTrans.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				if ( scaleEffect )
				{	
					StartFly();	
				}
				else
				{	// Return to old size, send events and fade out
					HOMaster.ReportPickingFinished( this );
					if ( PickEffect != null )
						Destroy( PickEffect );	// Must destroy prefab!
					FadeOut();
				}
				scaleEffect = false;
				scaleEffect2 = false;
			}
			else
			{
				// One sine period per second: v is 1.2 at t = 0, 1.7 at 0.25 and 0.7 at 0.75. The
				// second pulse starts at 0.5, so it runs half a period, dipping to 0.7 and
				// returning to 1.2.
				float v = 1.2f + 0.5f * Mathf.Sin(scaleTimer * 3.141592f * 2);
				myTrans.localScale = new Vector3( v, v, 1 );
			}
		}
		else if ( flying )
		{
			
			Vector3 pos = myTrans.position; 
			pos += flyVector *  Time.deltaTime*flySpeed;
			// z is forced to 0 during flight, whatever depth the item started at.
			pos.z = 0.0f;
			myTrans.position = pos;
			flyTimer-= Time.deltaTime;
			if ( flyTimer < 0.0f )
			{
				flying = false;
				scaleEffect2 = true;
				scaleTimer = 0.5f;	// Already off anyway, Do the second phase
			}
		}
		else
		{
			// Any held button counts, so dragging a pressed button over the detector sprite takes
			// the item.
			if ( !Taken && InputManager.Instance.AnyButton )
			{
				if ( ( ItemType == HOItemType.Blood && HOMaster.State == HOScreen.HOState.Blood) ||
						( ItemType == HOItemType.Fingerprint && HOMaster.State == HOScreen.HOState.Finger) )
				{
					float x = InputManager.Instance.MouseX;
					float y = InputManager.Instance.MouseY;
					SceneCamera.Instance.FromScreenSpace( ref x, ref y );
					
					if ( MouseDetector != null && MouseDetector.PointAreaTest( x, y ) )
					{
						if ( FoundSprite != null )
							FoundSprite.Hidden = false;
						Take();
					}

				}
			}
		}
	}
	/// <summary>
	/// A UsableInScreen item attaches to the cursor. Its clickable sprites are recorded and
	/// disabled, and ReturnPickedItem later restores exactly those sprites and the saved position.
	/// </summary>
	protected void PickItem()
	{
		MouseCursor.Instance.SetScale(0.5f);
        HOMaster.ReportScreenUsablePicked(this);

		
		SavedPosition = myTrans.position;
		Picked = true;
		CurrentColliders.Clear();
		foreach( Sprite sp in AllSprites )
		{
			if ( sp.IsClickable )
			{
				CurrentColliders.Add (sp);
				sp.IsClickable = false;
			}
		}
	}
	protected void ReturnPickedItem()
	{
		MouseCursor.Instance.SetScale(1.0f);
		myTrans.position = SavedPosition;
		Picked = false;
		foreach( Sprite sp in CurrentColliders )
		{
			sp.IsClickable = true;
		}
	}
	/// <summary>
	/// Puts a picked item back at its saved position; an item that is not picked is left unchanged.
	/// </summary>
	public void SetToEmptyState()
	{
		if ( Picked )
			ReturnPickedItem ();
	}
	protected override void Reset()
	{
		base.Reset();
		// Uses the smallest sprite z as the pivot depth; with no sprites, z stays at MaxValue and
		// the pivot is left unchanged.
		float z = float.MaxValue;
		foreach( Sprite sprite in AllSprites )
		{
			float z2 = sprite.transform.position.z;
			if ( z2 < z )
				z = z2;
		}
		if ( z != float.MaxValue )
		{
			Vector3 newPiv = transform.position;
			newPiv.z = z;
			Utils.SetPivot( transform, newPiv );
		}
	}
}
