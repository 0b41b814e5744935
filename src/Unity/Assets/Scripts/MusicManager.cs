/*
 * Plays one looping music track through an AudioSource on a scene-persistent object that is
 * created lazily, with static controls for play, pause, stop, volume and a delayed fade-in. Each
 * static call goes through Instance, which creates the object on first use; Awake then adds and
 * configures the source. FadeIn sets two timers that Update counts down every frame: first a hold
 * period, at whose end playback resumes, then a linear volume ramp. The stored volume is scaled by
 * MagicVolumeConstant wherever it is written to the source.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour 
{

	//singleton
	protected static MusicManager _instance;
	/// <summary>
	/// A negative value means no hold period is running; Update resumes playback once it drops
	/// below zero.
	/// </summary>
	private float zeroTimer = -1.0f;
	private float fadeInLength;
	/// <summary>
	/// A negative value means no fade is running; it counts down from fadeInLength and drives the
	/// ramp.
	/// </summary>
	private float fadeInTimer = -1.0f; 
	
	public static MusicManager Instance {
		get {
			if (_instance == null) 
			{
				//make a new one
				GameObject selfObject = new GameObject("MusicManager");
				DontDestroyOnLoad(selfObject);
				
				// Unity runs Awake inside AddComponent on an active object, so mySource exists
				// before the instance is returned.
				_instance = selfObject.AddComponent(typeof(MusicManager)) as MusicManager;
			}
			
			return _instance;
		}
	}
	
    protected AudioSource mySource;
    protected static float MagicVolumeConstant = 0.7f;
    protected static float _volume = 1.0f;

    protected void Awake()
    {
        mySource = gameObject.AddComponent<AudioSource>();
        mySource.loop = true;
        mySource.volume = _volume * MagicVolumeConstant;
    }

    protected void Update()
    {
        if (zeroTimer >= 0.0f)
        {
			zeroTimer -= Time.deltaTime;
			if (zeroTimer < 0.0f)
				Paused = false;	
        }

        if (!Paused && fadeInTimer >= 0.0f)
        {
			fadeInTimer -= Time.deltaTime;
			if (fadeInTimer < 0.0f)
			{
				// When the timer runs out, volume snaps to the full scaled level, and the
				// now-negative timer stops further ramping.
				mySource.volume = _volume * MagicVolumeConstant;
				return;
			}
			// Example: fadeInLength 2 with 0.5 left gives ratio 0.75, so volume is 0.75 × _volume
			// × 0.7.
			float ratio = (fadeInLength - fadeInTimer) / fadeInLength;
			ratio = Mathf.Clamp01(ratio);
			mySource.volume = _volume * ratio * MagicVolumeConstant;
        }
    }

    protected void PlayMusicInternal(AudioClip clip)
    {
        // Requesting the clip that is already playing leaves it running instead of restarting it
        // from the beginning.
        if (mySource.clip == clip && mySource.isPlaying)
            return;

        mySource.Stop();
        mySource.clip = clip;
        mySource.Play();
    }

    public static void PlayMusic(AudioClip clip)
    {
        Instance.PlayMusicInternal(clip);
    }

    public static bool Paused {
        // This reports true whenever the source isn't playing, so a stopped source or a missing
        // clip also counts as paused.
        get { return !Instance.mySource.isPlaying; }
        set
        {
            if (value)
                Instance.mySource.Pause();
            else
                Instance.mySource.Play();
        }
    }

    public static void StopMusic()
    {
        Instance.mySource.Stop();
        Instance.mySource.clip = null;
    }

    public static float MusicVolume
    {
        get { return _volume; }
        set
        {
            _volume = value;
            // If a fade is running, Update overwrites this on the next frame with the ramped value
            // based on the new _volume.
            Instance.mySource.volume = value * MagicVolumeConstant;
        }
    }

    public static void FadeIn(float zeroVolumeLength, float fadeInLength)
    {
        Instance.zeroTimer = zeroVolumeLength;
        Instance.fadeInTimer = fadeInLength;
        Instance.fadeInLength = fadeInLength;
    }
}
