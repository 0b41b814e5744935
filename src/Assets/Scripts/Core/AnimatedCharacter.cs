/*
 * Drives a character's face from a named emotion. A string is matched case-insensitively to
 * EmotionState, and setting Emotion updates both the eye and mouth animators, with closed eyes
 * taking precedence over the emotion's eye pose. Emotions can also be queued with a delay that
 * Update counts down each frame, and a Nervous character's eyes flip between left and right at
 * random intervals.
 */
using UnityEngine;

public class AnimatedCharacter : MonoBehaviour
{	
	public static bool IsValidEmotion(string emotion)
    {
		// The name "Unknown" also counts as invalid, because parsing it returns that same sentinel
		// value.
		return ParseEmotion(emotion) != EmotionState.Unknown;
	}
	
	public static EmotionState ParseEmotion(string emotion)
	{
		// The name check runs before Enum.Parse because Enum.Parse throws on unmatched names and
		// would accept numeric text such as "3". Here "3" and null match no name and yield
		// Unknown.
		if (System.Array.Find(System.Enum.GetNames(typeof(EmotionState)), n => string.Equals(n, emotion, System.StringComparison.OrdinalIgnoreCase)) == null)
		{
			return EmotionState.Unknown;
		}
		
		return (EmotionState)System.Enum.Parse(typeof(EmotionState), emotion, true);
	}
	
	public enum EmotionState {
		Normal,
		Smiling,
		Angry,
		Happy,
		Shocked,
		Suspicious,
		Nervous,
        Unknown,
    }
	
	protected EmotionState _emotion;
	public EmotionState Emotion {
        get {
            return _emotion;
		}
		set {
			_emotion = value;
			
			SetEyes();
			
			if (Mouth != null)
			{
				// Unknown matches no case, so the mouth keeps its previous state. Shocked shows an
				// O mouth now but rests closed after speech.
				switch (value) {
				case EmotionState.Smiling:
				case EmotionState.Happy:
					Mouth.SpeechRestPosition = MouthAnimator.MouthState.Smile;
					Mouth.CurrentState = MouthAnimator.MouthState.Smile;
					break;
				case EmotionState.Shocked:
					Mouth.SpeechRestPosition = MouthAnimator.MouthState.Close;
					Mouth.CurrentState = MouthAnimator.MouthState.O;
					break;
				case EmotionState.Normal:
				case EmotionState.Angry:
				case EmotionState.Suspicious:
				case EmotionState.Nervous:
					Mouth.SpeechRestPosition = MouthAnimator.MouthState.Close;
					Mouth.CurrentState = MouthAnimator.MouthState.Close;
					break;
				}
			}
		}
    }
	
	private EmotionState delayedEmotion;
	private float delayedEmotionTimer;
	private bool doDelayedEmotion;
    /// <summary>
    /// A second call replaces the pending emotion and restarts the countdown. An unsupported name
    /// returns early and leaves any earlier pending emotion in place.
    /// </summary>
    public void SetDelayedEmotion(string emotion, float delay)
    {
		EmotionState state = ParseEmotion(emotion);
		if (state == EmotionState.Unknown)
		{
			Debug.LogError("Unsupported emotion " + emotion);
			return;
		}
		delayedEmotion = state;
		doDelayedEmotion = true;
		delayedEmotionTimer = delay;
	}
	
	public void SetEmotion(string emotion)
	{
		// Cancelling first stops a pending delayed emotion from overwriting this one later, even
		// when the name is rejected.
		doDelayedEmotion = false;
		EmotionState state = ParseEmotion(emotion);
		if (state == EmotionState.Unknown)
		{
			Debug.LogError("Unsupported emotion " + emotion);
			return;
		}
		this.Emotion = state;
	}
	
	/// <summary>
	/// Called by the script, not by the game master, due to AudioSources can't be attached to the prefabs
	/// </summary>
	/// <param name="speechSource">Speech source.</param>
	/// <param name="id">Identifier.</param>
	public void PlaySpeech(AudioSource speechSource, string id) {
		if (Mouth != null)
        {
			Mouth.PlayLipSync(speechSource, "Sounds/Voiceover/" + id);
		}
	}
	
	public void Blink()
    {
		if (Eyes != null)
		{
			Eyes.Blink();
		}
	}

    public bool NoEyes;
    public bool NoMouth;
	
	public EyeAnimator Eyes;
	public MouthAnimator Mouth;

    protected bool _closedEyes;
    public bool EyesClosed
    {
        get
        {
			return _closedEyes;
		}
		set
		{
			_closedEyes = value;
			SetEyes();
		}
    }

    protected void SetEyes() {
      
        if (Eyes != null)
        {
			// The emotion is still stored while the eyes are forced closed, so setting EyesClosed
			// back to false restores the matching eye pose.
			if (_closedEyes)
			{
				Eyes.ForceClose();
			}
			else
			{
				switch(Emotion)
				{
				case EmotionState.Normal:
				case EmotionState.Smiling:
					Eyes.CurrentState = EyeAnimator.EyeState.Normal;
					break;
				case EmotionState.Angry:
					Eyes.CurrentState = EyeAnimator.EyeState.Angry;
					break;
				case EmotionState.Suspicious:
					Eyes.CurrentState = EyeAnimator.EyeState.Middle;
					break;
				case EmotionState.Nervous:
					Eyes.CurrentState = EyeAnimator.EyeState.Left;
					break;
				case EmotionState.Happy:
				case EmotionState.Shocked:
					Eyes.CurrentState = EyeAnimator.EyeState.Emotion;
					break;
				}
			}
		}
    }

    private void Awake()
    {
        if (!NoEyes)
        {
            // A reference assigned in the inspector is kept, and the child search runs only when
            // the field is empty.
            if (Eyes == null)
            {
                Eyes = GetComponentInChildren<EyeAnimator>();
            }

            if (Eyes == null)
            {
                Debug.LogWarning("Warning, no eyes for the character " + name, this);
            }
        }
        if (!NoMouth)
        {
            if (Mouth == null)
            {
                Mouth = GetComponentInChildren<MouthAnimator>();
            }
            if (Mouth == null)
            {
                Debug.LogWarning("Warning, no mouth for the character " + name, this);
            }
        }
    }

    void Start()
    {
    }
	
	float timer;
	void Update() {
		if (doDelayedEmotion)
		{
			delayedEmotionTimer -= Time.deltaTime;		
			// The test is strictly below zero, so a delay of 0 takes effect on the next Update.
			if (delayedEmotionTimer < 0f)
			{
				Emotion = delayedEmotion;
				doDelayedEmotion = false;
			}
		}
		
		// The timer keeps falling while the character is not Nervous, so the eyes flip on the
		// first frame after Nervous is set. After that they wait the random 0.5 to 2 second
		// interval.
		timer -= Time.deltaTime;
		if (Emotion == EmotionState.Nervous && timer < 0 && Eyes != null)
		{			
			if (Eyes.CurrentState == EyeAnimator.EyeState.Left)
			{
				Eyes.CurrentState = EyeAnimator.EyeState.Right;
			}
			else
			{
				Eyes.CurrentState = EyeAnimator.EyeState.Left;
			}
			timer = Random.Range(0.5f, 2f);
		}
	}
}
