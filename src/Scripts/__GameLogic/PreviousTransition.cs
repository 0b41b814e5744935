/*
 * A transition whose click returns to the previous location, labelled with the localized
 * return-to-game text.
 */
using UnityEngine;

public class PreviousTransition : Transition {
	public PreviousTransition() : base() {}

	public override void OnMouseClick(Sprite sprite, float x, float y) {
		GameMaster.ReturnToPreviousLocation();
	}

	public override string ObjectName {
		get {
			return TextBase.GetText("INGAME_RETURNTOGAME");
		}
	}
}
