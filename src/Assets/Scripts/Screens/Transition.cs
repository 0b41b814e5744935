/*
 * Handles a click that moves the player to another scene. If an item is held, the click only drops
 * it. Otherwise it plays a sound, may start a half-second camera zoom that Update animates, and
 * loads TransitionScene. The display name comes from text looked up by the scene name and is
 * cached.
 */
using System;
using UnityEngine;

public class Transition : ScreenObject
{
	public override void OnMouseClick (Sprite sprite, float x, float y)
	{
        // A held item turns the click into a drop, so no sound, zoom or scene load happens.
        if (GameMaster.HeldItemID != null)
        {
            GameMaster.Instance.ClearHeldItem(false);
            return;
        }

        if (!NoSound)
        {
            // UseSound overrides the shared footsteps sound from GameMaster.
            if (UseSound != null)
                SoundManager.PlaySound(UseSound);
            else
                SoundManager.PlaySound(GameMaster.Instance.StepsSound);
        }

        if (DoZoom)
        {
            timer = 0.0f;
            zooming = true;
            zoomTimer = 0.5f;
            SceneCamera.Instance.DetachFromAni();
        }

		GameMaster.LoadScene(TransitionScene, true);
	}

	public AudioClip UseSound;
	public bool NoSound;
	public string TransitionScene;
	public bool DoZoom;

	protected bool zooming;
	protected float timer;
	protected float zoomTimer = 0.5f;

	protected override void Update ()
	{
		base.Update ();

		if (zooming)
		{
			timer += Time.deltaTime;
			// Only the upper bound matters here: timer stops at zoomTimer, so the zoom ratio
			// settles at its final value.
			timer = Mathf.Clamp(timer, timer, zoomTimer);
			// The ratio falls from 1.0 at timer 0 to 0.9 at zoomTimer. For example, 0.25 of 0.5
			// seconds gives 0.9 + 0.1 × 0.5 = 0.95.
			SceneCamera.SceneZoomRatio = 0.9f + 0.1f * ((zoomTimer - timer)/ zoomTimer);
		}
	}

	protected override void Reset ()
	{
		CursorType = MouseCursor.MouseCursorType.Up;
		base.Reset ();
	}

	protected string cachedName;
	public override string ObjectName 
	{
		get 
		{
			// A script-set name takes priority over the cached default lookup.
			if ( ! String.IsNullOrEmpty(ScriptSetNameID))
				return base.ObjectName;

			if (cachedName == null)
			{
				string nameID = DefaultNameID;
				cachedName = TextBase.GetRawText(nameID);
				if (String.IsNullOrEmpty(cachedName))
				{
					Debug.LogWarning("Missing text for transition " + FullName, this);
					// Missing text falls back to a visible placeholder, so the object still shows
					// a name.
					cachedName = "TMP: " + TransitionScene;
				}
			}

			return cachedName;
		}
	}

	public override string DefaultNameID
	{
		get
		{
			// For example, TransitionScene "Hall" gives "SCENEWALK_Hall".
			return "SCENEWALK_" + TransitionScene;
		}
	}
}
