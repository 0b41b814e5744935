/*
 * Pushes one color to every Sprite and ScreenText under this object, except IgnoredSprites. The
 * lists are gathered once in Awake. LateUpdate applies the color only when it changes, or every
 * frame in play mode with ForceUpdateEachFrame. Since oldColor starts white, an unchanged white is
 * never pushed.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SpriteColorizer : MonoBehaviour
{
	public bool ForceUpdateEachFrame;
	List<Sprite> AllSprites;
	List<ScreenText> AllTexts;
	public Sprite[] IgnoredSprites;

	public Color SpriteColor = Color.white;

	protected Color oldColor = Color.white;

	void Awake()
	{
		AllSprites = Utils.SearchAllObjects<Sprite>(transform);
		if (IgnoredSprites != null)
		{
			foreach (var ignoredSprite in IgnoredSprites)
			{
				AllSprites.Remove(ignoredSprite);
			}
		}

		AllTexts = Utils.SearchAllObjects<ScreenText>(transform);
	}

	void LateUpdate()
	{
		DoUpdate();
	}

	void DoUpdate()
	{
		if (oldColor != SpriteColor || (ForceUpdateEachFrame && Application.isPlaying))
		{
			oldColor = SpriteColor;
			foreach (var sprite in AllSprites)
			{
				sprite.SpriteColor = SpriteColor;
			}

			foreach (var scrText in AllTexts)
			{
				scrText.TextColor = SpriteColor;
			}
		}
	}
}
