/*
 * Plays a frame animation by loading one texture at a time from Resources onto TargetRenderer's
 * material and unloading the previous one. Start builds each frame name as StreamedPath plus a
 * five-digit index; for example, "anim/" and frame 7 give "anim/00007". It then rewinds and plays
 * unless NoAutoPlay is set. Update moves at most one frame per FrameTime according to
 * SpriteAnimation. The one-shot modes stop at their end and set IsEnabled to false unless
 * DontDisableOnEnd is set.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

public class StreamedSprite : ScreenObject
{
    public enum AnimationType
    {
        OneShot, OneShotBackwards, Loop, PingPong, Random
    }

    public bool NoAutoPlay;
	public bool DontDisableOnEnd;
	public AnimationType SpriteAnimation = AnimationType.Loop;
    public float FrameTime = 0.1f;

	public string StreamedPath;
	public int FrameCount;
	
	protected float timer;
	protected bool forward = true;

	protected int _current = -1; // no frame loaded yet: Start's Rewind loads the first one
	protected string[] FrameNames;
	public Renderer TargetRenderer;

    public int CFrame;

	protected int CurrentFrame {
		get {
			return _current;
		}
		set {
			//clamp the frame
			value = Mathf.Clamp(value, 0, FrameCount - 1);

			if (_current == value)
				return;

            CFrame = value;
			_current = value;
			string name = FrameNames[_current];

			Texture2D tex = Resources.Load(name, typeof(Texture2D)) as Texture2D;
			if (tex == null)
				Debug.LogError(name + " streaming failed");

			//now unload the old texture, if we need to
			if (TargetRenderer.material.mainTexture != null)
				Resources.UnloadAsset(TargetRenderer.material.mainTexture);

			//and set the new one
			TargetRenderer.material.mainTexture = tex;
		}
	}

    public bool _playing;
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
			CurrentFrame = FrameCount;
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
		
		// On the end frame of its run, playback goes back to the start; for backwards play,
		// FrameCount clamps to the last frame.
		if (SpriteAnimation == AnimationType.OneShotBackwards && CurrentFrame == 0)
			CurrentFrame = FrameCount;
		else
		if (SpriteAnimation != AnimationType.OneShotBackwards && CurrentFrame == FrameCount - 1)
			CurrentFrame = 0;

		timer = 0.0f;
		_playing = true;
	}

	public void Stop()
	{
		_playing = false;
	}

	// Use this for initialization
	protected override void Start ()
	{
		base.Start();

		//initing frame paths
		FrameNames = new string[FrameCount];
		for (int i = 0; i < FrameCount; ++i)
			FrameNames[i] =  String.Format("{0}{1:00000}", StreamedPath, i);

		Rewind();
		
		_playing = !NoAutoPlay;
	}

	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();
		if (!_playing) return;

		timer += Time.deltaTime;
		// The timer resets to 0 instead of carrying the excess, so a long frame still advances
		// only one frame.
		if (timer > FrameTime)
		{
			timer = 0f;

			int newFrame = CurrentFrame;

			switch (SpriteAnimation)
			{
			case AnimationType.OneShot:
				newFrame++;
				if (newFrame >= FrameCount)
				{
					if (! DontDisableOnEnd)
						IsEnabled = false;
					_playing = false;				
				}
				else
					CurrentFrame = newFrame;
				break;

			case AnimationType.OneShotBackwards:
				newFrame--;
				if (newFrame < 0)
				{
					if (! DontDisableOnEnd)
						IsEnabled = false;
					_playing = false;
				}
				else
					CurrentFrame = newFrame;
				break;

			case AnimationType.Loop:
				newFrame++;
				if (newFrame >= FrameCount)
					newFrame = 0;

				CurrentFrame = newFrame;
				break;

			// Example with 3 frames: 0,1,2,2,1,0,0,1; each end frame shows for two ticks while the
			// direction turns.
			case AnimationType.PingPong:
				if (forward)
				{
					newFrame++;
					if (newFrame >= FrameCount)
					{
						forward = false;
						newFrame = FrameCount - 1;
					}
				}
				else
				{
					newFrame--;
					if (newFrame < 0)
					{
						newFrame = 0;
						forward = true;
					}
				}

				CurrentFrame = newFrame;
				break;

			case AnimationType.Random:
				// With int bounds, Range excludes the maximum, so any frame 0 to FrameCount-1 can
				// come up, including the current one.
				CurrentFrame = UnityEngine.Random.Range(0, FrameCount);
				break;
			}
		}
	}
}
