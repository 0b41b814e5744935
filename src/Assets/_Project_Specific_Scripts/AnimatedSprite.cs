/*
 * Plays a frame animation made from the sprites of the object's children. Awake collects them as
 * frames, and the CurrentFrame setter keeps exactly one of them visible. Play starts the
 * animation, and Update advances one frame per FrameTime according to SpriteAnimation. One-shots
 * stop on their last frame, Loop wraps around, and PingPongOnce runs to the end and back to frame
 * 0 before stopping.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen object animated frame by frame. The sprites of its child objects (in
/// hierarchy order, area sprites left out) are the frames, and one of them is shown
/// at a time.
/// Unlike StreamedSprite it stays on its last frame when a one-shot ends.
/// </summary>
public class AnimatedSprite : ScreenObject
{
	public enum AnimationType
	{
		OneShot, OneShotBackwards, Loop, PingPongOnce
	}

	public AnimationType SpriteAnimation = AnimationType.OneShot;
	public float FrameTime = 0.1f;

	protected List<Sprite> Frames = new List<Sprite>();

	protected float timer;
	protected bool forward = true;

	protected int _current;

	protected int FrameCount {
		get {
			return Frames.Count;
		}
	}

	protected int CurrentFrame {
		get {
			return _current;
		}
		// Out-of-range values are clamped, so with 4 frames a value of 7 shows frame 3; with no
		// frames the index stays 0.
		set {
			if (FrameCount == 0)
			{
				_current = 0;
				return;
			}

			//clamp the frame
			_current = Mathf.Clamp(value, 0, FrameCount - 1);

			//show the current frame only
			for (int i = 0; i < FrameCount; i++)
			{
				bool hide = i != _current;
				if (Frames[i].Hidden != hide)
					Frames[i].Hidden = hide;
			}
		}
	}

	protected bool _playing;
	public bool Playing
	{
		get
		{
			return _playing;
		}
	}

	public void Rewind()
	{
		if (SpriteAnimation == AnimationType.OneShotBackwards)
			CurrentFrame = FrameCount - 1;
		else
			CurrentFrame = 0;
	}

	public void SetEnd()
	{
		if (SpriteAnimation == AnimationType.OneShotBackwards)
			CurrentFrame = 0;
		else
			CurrentFrame = FrameCount - 1;
	}

	public void Play()
	{
		if (_playing)
			return;

		// Restarts from the start only when already at the end; otherwise it resumes from the
		// current frame.
		if (SpriteAnimation == AnimationType.OneShotBackwards)
		{
			if (CurrentFrame == 0)
				CurrentFrame = FrameCount - 1;
		}
		else
		if (CurrentFrame == FrameCount - 1)
			CurrentFrame = 0;

		forward = true;
		timer = 0.0f;
		// A single frame has nothing to animate, so it never plays.
		_playing = FrameCount > 1;
	}

	public void Stop()
	{
		_playing = false;
	}

	protected override void Awake()
	{
		base.Awake();

		Frames = new List<Sprite>();
		foreach (Sprite spr in AllSprites)
		{
			// The object's own sprite, if any, is left out so it is never hidden as a frame.
			if (!spr.IsArea && spr.gameObject != gameObject)
				Frames.Add(spr);
		}

		// Hides every frame except the current one from the first frame on.
		CurrentFrame = _current;
	}

	protected override void Update()
	{
		base.Update();
		if (!_playing) return;

		timer += Time.deltaTime;
		// The timer restarts from zero, so each step waits slightly more than FrameTime.
		if (timer > FrameTime)
		{
			timer = 0f;

			switch (SpriteAnimation)
			{
			case AnimationType.OneShot:
				if (CurrentFrame + 1 >= FrameCount)
					_playing = false;
				else
					CurrentFrame = CurrentFrame + 1;
				break;

			case AnimationType.OneShotBackwards:
				if (CurrentFrame - 1 < 0)
					_playing = false;
				else
					CurrentFrame = CurrentFrame - 1;
				break;

			case AnimationType.Loop:
				CurrentFrame = (CurrentFrame + 1) % FrameCount;
				break;

			case AnimationType.PingPongOnce:
				if (forward)
				{
					if (CurrentFrame + 1 >= FrameCount)
					{
						forward = false;
						// With 3 frames the sequence is 0, 1, 2, 1, 0, and then it stops.
						CurrentFrame = CurrentFrame - 1;
					}
					else
						CurrentFrame = CurrentFrame + 1;
				}
				else
				{
					if (CurrentFrame - 1 < 0)
					{
						forward = true;
						_playing = false;
					}
					else
						CurrentFrame = CurrentFrame - 1;
				}
				break;
			}
		}
	}
}
