/*
 * Runs a hidden-object hotspot in up to two passes. The first click hands over ObjectID as a clue
 * or item. With HasSecondPass set, the spot then hides and waits, while Update polls CheckWaiting;
 * it asks GameMaster.EvalTrigger whether the current pass's trigger holds and, once it does,
 * re-arms ActiveArea and Effect. A second click hands over SecondObjectID and disables the object.
 * Pass and the waiting flag round-trip through XML.
 */
using UnityEngine;

public class HOTrigger : ScreenObject {
	public GameObject Effect;
	public Sprite ActiveArea;

	[HideInInspector]
	public string ObjectID;
	[HideInInspector]
	public string SecondObjectID;

	[HideInInspector]
	public string FirstPassTrigger;
	[HideInInspector]
	public string SecondPassTrigger;
	public bool HasSecondPass = true;

	public bool FirstIsClue;
	public bool SecondIsClue;

	public bool FirstPassTriggered;

	protected int Pass;
	protected bool Waiting;


	public HOTrigger() : base() {
	}


	/// <summary>
	/// When FirstPassTriggered is set, the object starts out waiting. If the current pass's trigger
	/// already holds, CheckWaiting activates it; otherwise it is hidden and made unclickable.
	/// </summary>
	public override void OnCustomScreenReset() {
		if (FirstPassTriggered == true) {
			// if we must wait for the second pass, activate ourselves and wait
			Waiting = true;
		}

		CheckWaiting();

		if (Waiting == true) {
			Activate(false);
		}
	}

	protected void CheckWaiting() {
		if (Waiting == false) {
			return;
		}

		// In pass 0 the wait ends only when FirstPassTriggered is set and FirstPassTrigger
		// evaluates true. Later passes need HasSecondPass and a SecondPassTrigger that evaluates
		// true. With no usable trigger, Waiting is left as it was.
		if (Pass == 0) {
			// Check if the first pass can be seen (clue found, item picked, etc.)
			if (string.IsNullOrEmpty(FirstPassTrigger) == false && FirstPassTriggered == true) {
				Waiting = !GameMaster.EvalTrigger(FirstPassTrigger);
			}
		} else {
			// Check if the second pass should do something (e.g. clue found, item picked, etc.)
			if (HasSecondPass == true && string.IsNullOrEmpty(SecondPassTrigger) == false) {
				Waiting = !GameMaster.EvalTrigger(SecondPassTrigger);
			}
		}

		if (Waiting == false) {
			Activate(true);
		}
	}

	private void Activate(bool val) {
		if (val == true) {
			Waiting = false;
			ActiveArea.IsClickable = true;
			Effect.SetActive(true);
		} else {
			Waiting = true;
			ActiveArea.IsClickable = false;
			Effect.SetActive(false);
		}
	}

	protected override void Update() {
		if (IsEnabled == true) {
			CheckWaiting();
		}

		base.Update();
	}


	public override void OnCustomLoad(XMLNode objectNode) {
		base.OnCustomLoad(objectNode);

		Pass = objectNode.FindIntValue("Pass", 0);

		// The node's presence alone marks the waiting state, matching OnCustomSave, which adds the
		// node only while waiting.
		if (objectNode.FindNode("Waiting", false) != null) {
			Waiting = true;
		}

		if (IsEnabled == true) {
			OnCustomScreenReset();
		}
	}

	public override void OnCustomSave(XMLNode objectNode) {
		base.OnCustomSave(objectNode);

		objectNode.AddInt("Pass", Pass);

		if (Waiting == true) {
			objectNode.AddNode("Waiting");
		}
	}


	public override void OnMouseClick(Sprite sprite, float x, float y) {
		GameMaster.ShowBlackBar("HO is here");

		if (Pass == 0) {
			if (string.IsNullOrEmpty(ObjectID) == false) {
				if (FirstIsClue == true) {
					GameMaster.AddClue(ObjectID, true, null);
				} else {
					GameMaster.PickItem(ObjectID, null, 1, null);
				}

				if (CustomScript != null) {
					CustomScript.FireEvent("OnClick");
				}
			}

			if (HasSecondPass == true) {
				// hold off a while until we see the results of the first pass
				ActiveArea.IsClickable = false;
				Effect.SetActive(false);

				// Moving to pass 1 sends the next click down the second branch below, once
				// CheckWaiting re-arms the spot.
				Pass += 1;
				Waiting = true;
			} else {
				IsEnabled = false;
			}
		} else {
			if (string.IsNullOrEmpty(SecondObjectID) == false) {
				if (SecondIsClue == true) {
					GameMaster.AddClue(SecondObjectID, true, null);
				} else {
					GameMaster.PickItem(SecondObjectID, null, 1, null);
				}

				if (CustomScript != null) {
					CustomScript.FireEvent("OnClick");
				}
			}

			Waiting = false;

			IsEnabled = false;
		}
	}


	protected override void Reset() {
		CursorType = MouseCursor.MouseCursorType.HO;

		base.Reset();
	}
}
