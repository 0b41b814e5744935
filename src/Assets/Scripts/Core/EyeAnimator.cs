using UnityEngine;

/// <summary>
/// Eyes of an animated character. Each state has its own object (eyes drawn that way),
/// only the object of the current state is shown. Closed eyes are shown while blinking
/// or when forced closed.
/// </summary>
public class EyeAnimator : MonoBehaviour
{
	public enum EyeState {
		Normal,
		Angry,
		Middle,
		Left,
		Right,
		Emotion,
	}

	/// <summary>
	/// Objects of the eye states, in the order of EyeState
	/// </summary>
	public GameObject[] StateObjects;

	/// <summary>
	/// Object with closed eyes
	/// </summary>
	public GameObject ClosedEyes;

	/// <summary>
	/// How long the eyes stay closed in a blink
	/// </summary>
	public float BlinkTime = 0.15f;

	protected EyeState _state = EyeState.Normal;
	protected bool _forcedClose;
	protected float _blinkTimer;

	/// <summary>
	/// State of the eyes. Setting it opens eyes closed by ForceClose.
	/// </summary>
	public EyeState CurrentState
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
			_forcedClose = false;
			UpdateEyes();
		}
	}

	/// <summary>
	/// Closes the eyes for BlinkTime, then they show the current state again.
	/// </summary>
	public void Blink()
	{
		if (_forcedClose)
		{
			return;
		}
		_blinkTimer = BlinkTime;
		UpdateEyes();
	}

	/// <summary>
	/// Closes the eyes until CurrentState is set.
	/// </summary>
	public void ForceClose()
	{
		_forcedClose = true;
		_blinkTimer = 0f;
		UpdateEyes();
	}

	void Awake()
	{
		UpdateEyes();
	}

	void Update()
	{
		if (_blinkTimer > 0f)
		{
			_blinkTimer -= Time.deltaTime;
			if (_blinkTimer <= 0f)
			{
				UpdateEyes();
			}
		}
	}

	protected void UpdateEyes()
	{
		GameObject shown = (_forcedClose || _blinkTimer > 0f) ? ClosedEyes : GetStateObject(_state);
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
		if (ClosedEyes != null && ClosedEyes != shown)
		{
			ClosedEyes.SetActive(false);
		}
		if (shown != null)
		{
			shown.SetActive(true);
		}
	}

	/// <summary>
	/// Object of the state; eyes without an own object for the state show the Normal ones.
	/// </summary>
	protected GameObject GetStateObject(EyeState state)
	{
		if (StateObjects == null || StateObjects.Length == 0)
		{
			return null;
		}
		int i = (int)state;
		if (i < StateObjects.Length && StateObjects[i] != null)
		{
			return StateObjects[i];
		}
		return StateObjects[0];
	}
}
