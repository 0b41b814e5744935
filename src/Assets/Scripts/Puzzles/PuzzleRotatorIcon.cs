/*
 * Draws a circle's icon: the lit sprite starts hidden and IconActive toggles it, while the icon is
 * reset upright every frame as its circle turns.
 */
using UnityEngine;

public class PuzzleRotatorIcon : ScreenObject {

    public Sprite ActivatedSprite;
    public Sprite InActivatedSprite;

	protected override void Start() {
        base.Start();
        ActivatedSprite.Hidden = true;
    }

    public bool IconActive {
        get { return !ActivatedSprite.Hidden; }
        set { ActivatedSprite.Hidden = !value; }
    }

    protected override void Update() {
        base.Update();
        myTrans.eulerAngles = new Vector3(0,0,0);
    }
}
