/*
 * Exposes a scene name made by prefixing the object's name with ITEMSCENE_.
 */
using UnityEngine;

public class ItemScene : ScreenObject {
	public ItemScene() : base() {}

	public string SceneName {
		get {
			return "ITEMSCENE_" + name;
		}
	}
}
