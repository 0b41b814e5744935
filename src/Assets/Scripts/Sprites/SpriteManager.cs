using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the live sprites and the mouse test over them.
/// A sprite registers itself from its Update once enabled, and unregisters when disabled.
/// </summary>
public class SpriteManager : MonoBehaviour
{
	protected static SpriteManager _instance;

	protected List<Sprite> sprites = new List<Sprite>();

	public static SpriteManager Instance
	{
		get
		{
			if (_instance == null)
			{
				var go = new GameObject("Sprite Manager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<SpriteManager>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// All registered sprites
	/// </summary>
	public IEnumerable<Sprite> ActiveSprites
	{
		get
		{
			sprites.RemoveAll(s => s == null);
			return sprites;
		}
	}

	/// <summary>
	/// Adds a sprite to the registry
	/// </summary>
	/// <returns>True when the sprite is registered</returns>
	public static bool RegisterSprite(Sprite sprite)
	{
		if (sprite == null)
		{
			return false;
		}
		List<Sprite> list = Instance.sprites;
		if (!list.Contains(sprite))
		{
			list.Add(sprite);
		}
		return true;
	}

	public static void UnRegisterSprite(Sprite sprite)
	{
		if (_instance != null)
		{
			_instance.sprites.Remove(sprite);
		}
	}

	/// <summary>
	/// Finds the top sprite at a scene point: the clickable or click-blocking sprite
	/// with the highest InteractionPriority, and of those the nearest one (lowest z).
	/// </summary>
	/// <param name="x">Scene X coord</param>
	/// <param name="y">Scene Y coord</param>
	/// <param name="offset">Lowest InteractionPriority that takes part (raised while a GUI window is open)</param>
	/// <returns>The sprite, or null</returns>
	public Sprite MouseCheck(float x, float y, int offset)
	{
		Sprite found = null;
		float foundDepth = float.MaxValue;

		for (int i = sprites.Count - 1; i >= 0; i--)
		{
			Sprite sprite = sprites[i];
			if (sprite == null)
			{
				sprites.RemoveAt(i);
				continue;
			}
			if (sprite.InteractionPriority < offset || sprite.myTransform == null)
			{
				continue;
			}

			float depth;
			if (!sprite.MouseCheck(x, y, out depth))
			{
				continue;
			}

			if (found == null
				|| sprite.InteractionPriority > found.InteractionPriority
				|| (sprite.InteractionPriority == found.InteractionPriority && depth < foundDepth))
			{
				found = sprite;
				foundDepth = depth;
			}
		}

		return found;
	}
}
