/*
 * Shows, hides and animates sprites and plays sounds while the mouse is over any detector sprite.
 * Start classifies the object's layer once. Each Update then uses that class to decide whether
 * this object may respond while a GUI window, zoom or item scene is open. If it may, it tests the
 * detectors and applies visibility, animation direction and sounds. prevMouseOver carries the
 * hover state into the next frame so the sounds fire only when the mouse enters or leaves.
 */
using UnityEngine;

public class MouseHoverObject : ScreenObject {
	/// <summary>
	/// Scene is the default value, kept when the layer is neither ZoomLayer nor HUD.
	/// </summary>
	private enum layerType { Scene, Zoom, Hud };

	public Sprite[] Detectors;
	public Sprite[] VisibleOnMouse;
	public Sprite[] InvisibleOnMouse;
	public AnimatedSprite VisibleAnimation;
	public AudioClip SoundOn;
	public AudioClip SoundOff;

	/// <summary>
	/// Filled by the first sound played and reused for later enter and leave sounds.
	/// </summary>
	private AudioSource soundSource = null;

	private bool prevMouseOver = false;

	private layerType ltype;


	public MouseHoverObject() : base() {
	}

	/// <summary>
	/// Returns true as soon as any detector contains the screen mouse point, and false when
	/// Detectors is empty.
	/// </summary>
	protected bool CheckMouseOver() {
		foreach (Sprite detector in Detectors) {
			if (detector.PointAreaTest(GameMaster.Instance.ScreenMouseX, GameMaster.Instance.ScreenMouseY) == true) {
				return true;
			}
		}

		return false;
	}

	protected override void OnEnable() {
		base.OnEnable();
	}

	protected override void Start() {
		if(gameObject.layer == LayerMask.NameToLayer("ZoomLayer"))
			ltype = layerType.Zoom;
		if(gameObject.layer == LayerMask.NameToLayer("HUD"))
			ltype = layerType.Hud;
	}
	
	protected override void Update() {
		base.Update();

		if (RegisterMe == true) {
			return;
		}
		// While a GUI window is open, only HUD-layer objects respond.
		if (GameMaster.Instance.GUIWinActive && ltype != layerType.Hud)
			return;
		// While a zoom or item scene is open, only Zoom-layer objects respond; when neither is
		// open, every layer passes.
		if(GameMaster.CurrentZoom != null || GameMaster.Instance.currentItemScene != null)
			if(ltype != layerType.Zoom)
				return;

		bool mouseOver = CheckMouseOver();

		foreach (Sprite sprite in VisibleOnMouse) {
			sprite.Hidden = !mouseOver;
		}

		foreach (Sprite sprite in InvisibleOnMouse) {
 			sprite.Hidden = mouseOver;
		}

		// Leaving reverses a forward one-shot, and entering turns a reversed one back to forward.
		// A forward one-shot that has stopped, such as on first hover, is simply replayed.
		if (VisibleAnimation != null) {
			if (mouseOver == false) {
				if (VisibleAnimation.SpriteAnimation == AnimatedSprite.AnimationType.OneShot) {
					VisibleAnimation.SpriteAnimation = AnimatedSprite.AnimationType.OneShotBackwards;
					VisibleAnimation.Play();
				}
			} else {
				if (VisibleAnimation.SpriteAnimation == AnimatedSprite.AnimationType.OneShotBackwards) {
					VisibleAnimation.SpriteAnimation = AnimatedSprite.AnimationType.OneShot;
					VisibleAnimation.Play();
				} else if (VisibleAnimation.SpriteAnimation == AnimatedSprite.AnimationType.OneShot) {
					if (VisibleAnimation.Playing == false) {
						VisibleAnimation.Play();
					}
				}
			}
		}


		// Sounds fire only on transitions, for example prev false and now true plays SoundOn. If
		// the source already holds that clip, nothing is restarted.
		if (mouseOver == true && prevMouseOver == false && SoundOn != null) {
			if (soundSource == null) {
				soundSource = SoundManager.PlaySound(SoundOn);
			} else if (soundSource.clip != SoundOn) {
	 			soundSource.Stop();
				soundSource.clip = SoundOn;
				soundSource.Play();
			}
		} else if (mouseOver == false && prevMouseOver == true && SoundOff != null) {
			if (soundSource == null) {
				soundSource = SoundManager.PlaySound(SoundOff);
			} else if (soundSource.clip != SoundOff) {
	 			soundSource.Stop();
				soundSource.clip = SoundOff;
				soundSource.Play();
			}
		}

		prevMouseOver = mouseOver;
	}


	/// <summary>
	/// By default every sprite both detects the mouse and appears on hover.
	/// </summary>
	protected override void Reset() {
		base.Reset();

		Detectors = AllSprites.ToArray();
		VisibleOnMouse = AllSprites.ToArray();
		InvisibleOnMouse = new Sprite[0];
	}
}
