using UnityEngine;

/// <summary>
/// Mouth of an animated character. Each shape has its own object, only the object of the
/// shown shape is active. While a speech plays, the mouth moves between the open shape and
/// the speech rest position, and returns to the current state when the speech ends.
/// </summary>
public class MouthAnimator : MonoBehaviour
{
	public enum MouthState {
		Smile,
		Close,
		O,
	}

	/// <summary>
	/// Objects of the mouth shapes, in the order of MouthState
	/// </summary>
	public GameObject[] StateObjects;

	/// <summary>
	/// How long a mouth shape is held during the speech (random between the two)
	/// </summary>
	public float MinShapeTime = 0.08f;
	public float MaxShapeTime = 0.2f;

	/// <summary>
	/// Shape the mouth returns to between the open shapes while speaking
	/// </summary>
	public MouthState SpeechRestPosition = MouthState.Close;

	protected MouthState _state = MouthState.Close;
	protected AudioSource _speechSource;
	protected AudioClip _speechClip;
	protected float _shapeTimer;
	protected bool _open;

	/// <summary>
	/// Shape of the mouth when not speaking
	/// </summary>
	public MouthState CurrentState
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
			if (_speechSource == null)
			{
				Show(_state);
			}
		}
	}

	/// <summary>
	/// Moves the mouth as long as the source plays the speech clip loaded from the resource path.
	/// </summary>
	/// <param name="source">Source playing the speech.</param>
	/// <param name="resPath">Resources path of the speech clip.</param>
	public void PlayLipSync(AudioSource source, string resPath)
	{
		AudioClip clip = Resources.Load(resPath, typeof(AudioClip)) as AudioClip;
		if (source == null || clip == null)
		{
			Debug.LogWarning("No speech " + resPath + " to lip sync for " + name, this);
			return;
		}
		_speechSource = source;
		_speechClip = clip;
		_shapeTimer = 0f;
		_open = false;
	}

	void Awake()
	{
		Show(_state);
	}

	void Update()
	{
		if (_speechSource == null)
		{
			return;
		}

		if (!_speechSource.isPlaying || _speechSource.clip == null || _speechSource.clip.name != _speechClip.name)
		{
			// speech over or replaced by another one
			_speechSource = null;
			_speechClip = null;
			Show(_state);
			return;
		}

		_shapeTimer -= Time.deltaTime;
		if (_shapeTimer <= 0f)
		{
			_open = !_open;
			Show(_open ? MouthState.O : SpeechRestPosition);
			_shapeTimer = Random.Range(MinShapeTime, MaxShapeTime);
		}
	}

	protected void Show(MouthState state)
	{
		GameObject shown = GetStateObject(state);
		if (StateObjects != null)
		{
			foreach (GameObject go in StateObjects)
			{
				if (go != null && go != shown)
				{
					go.SetActive(false);
				}
			}
		}
		if (shown != null)
		{
			shown.SetActive(true);
		}
	}

	/// <summary>
	/// Object of the shape; a mouth without an own object for the shape shows the closed one.
	/// </summary>
	protected GameObject GetStateObject(MouthState state)
	{
		int i = (int)state;
		if (StateObjects != null && i < StateObjects.Length && StateObjects[i] != null)
		{
			return StateObjects[i];
		}
		i = (int)MouthState.Close;
		if (StateObjects != null && i < StateObjects.Length)
		{
			return StateObjects[i];
		}
		return null;
	}
}
