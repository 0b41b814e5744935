/*
 * Plays audio through a lazily created singleton that survives scene loads and owns eight one-shot
 * channels, one looping ambient source and one voice-over source. Static methods route through
 * Instance. Play calls return null or do nothing while disabledTime is positive, and Update counts
 * that time down each frame. A batch plays its first clip on a free channel and keeps the rest
 * queued, and Update starts the next clip whenever that source stops. Update also clears the clips
 * of finished channels and voice-over.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
	protected static SoundManager _instance;
	
	/// <summary>
	/// Static and clamped to 0..1 by SetVolume; applied to every source, including ambient and
	/// voice-over.
	/// </summary>
	protected static float _volume = 1.0f;
	
	/// <summary>
	/// The first access creates the object. Unity runs Awake during AddComponent, so the sources
	/// exist before the instance is returned.
	/// </summary>
	public static SoundManager Instance {
		get {
			if(_instance == null) {
				GameObject go = new GameObject("SoundManager");
				_instance = go.AddComponent<SoundManager>();
				DontDestroyOnLoad(go);
			}
			
			return _instance;
		}
	}
	public static AudioSource VoiceOverSource {
		get {
			return Instance.voiceOver;
		}
	}
	
	
	public static float Volume {
		get {
			return _volume;
		}
		set {
			Instance.SetVolume(value);
		}
	}
	
	protected void SetVolume(float value) {
		_volume = Mathf.Clamp01(value);
		
		foreach(AudioSource src in mySources) {
			src.volume = _volume;
		}
		
		ambient.volume = _volume;
		voiceOver.volume = _volume;
	}
	
	
	/// <summary>
	/// The array must not be empty, because its first element is read directly.
	/// </summary>
	public static AudioSource PlaySoundBatch(AudioClip[] clips) {
		if(Instance.disabledTime > 0) return null;
		return Instance.PlaySoundBatchInternal(clips);
	}
	
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so 3 clips give an index of 0 to 2; an
	/// empty array throws.
	/// </summary>
	public static AudioSource PlayRandomSound(AudioClip[] clips) {
		if(Instance.disabledTime > 0) return null;
		return Instance.PlaySoundInternal( clips[Random.Range(0, clips.Length)] );
	}
	
	public static AudioSource PlaySound(AudioClip clip) {
		if(Instance.disabledTime > 0) return null;
		return Instance.PlaySoundInternal(clip);
	}
	
	/// <summary>
	/// The channel stays busy until StopLoopedSounds, StopSound or StopAllSounds stops it.
	/// </summary>
	public static AudioSource PlaySoundLooped(AudioClip clip) {
		if(Instance.disabledTime > 0) return null;
		AudioSource src = Instance.PlaySoundInternal(clip);
		if(src != null) src.loop = true;
		return src;
	}
	
	/// <summary>
	/// For example, 2 blocks new sounds for about 2 seconds as Update subtracts deltaTime; sounds
	/// already playing continue, and PlayVoiceOver ignores this.
	/// </summary>
	public static void DisableSoundPlaying(float forTime) {
		Instance.disabledTime = forTime;
	}
	
	public static void PlayAmbient(AudioClip clip) {
		if(Instance.disabledTime > 0) return;
		// Asking for the clip already set does not restart the ambient track.
		if(Instance.ambient.clip == clip) return;
		Instance.ambient.clip = clip;
		Instance.ambient.Play();
	}
	
	public static void StopAllSounds() {
		StopAmbient();
		StopVoiceOver();
		StopAllBatches();
		Instance.StopAllChannels();
	}
	
	public static void StopAmbient() {
		Instance.ambient.Stop();
		Instance.ambient.clip = null;
	}
	
	
	public static void StopSound(AudioClip clip) {
		if(clip == null) return;
		Instance.StopSoundInternal(clip);
	}
	
	public static void PlaySound(string sound) {
		
		if(Instance.disabledTime > 0) return;
		
		// Loads from a Resources/Sounds folder; a missing file is logged and nothing plays.
		AudioClip clip = Resources.Load("Sounds/" + sound, typeof(AudioClip)) as AudioClip;
		if(clip == null) {
			 Debug.LogError("Audiofile "+sound+" was not found!");
			return;
		}
		
		Instance.PlaySoundInternal(clip);
	}
	
	public static void StopLoopedSounds() {
		Instance.StopLoopedSoundsInternal();
	}
	
	private class AudioBatch {
		public AudioSource source;
		public List<AudioClip> clips;
	}
	
	/// <summary>
	/// Starts negative so sound is enabled, and keeps falling each frame after that.
	/// </summary>
	private float disabledTime = -1;
	
	private List<AudioBatch> batchesToDelete = new List<AudioBatch>();
	private List<AudioBatch> currentBatches = new List<AudioBatch>();
	
	private const int SoundChannelCount = 8;
	protected AudioSource[] mySources;
	protected AudioSource ambient;
	protected AudioSource voiceOver;
	#region Unity Methods
	void Awake() {
		mySources = new AudioSource[SoundChannelCount];
		
		for(int i = 0; i < SoundChannelCount; i++) {
			AudioSource src = gameObject.AddComponent<AudioSource>();
			src.loop = false;
			mySources[i] = src;
		}
		
		ambient = gameObject.AddComponent<AudioSource>();
		ambient.loop = true;
		
		voiceOver = gameObject.AddComponent<AudioSource>();
		voiceOver.loop = false;
		
		SetVolume(1);
	}
	
	public static float PlayVoiceOver(string id) {
		AudioClip clip = null;
		clip = Resources.Load("Sounds/Voiceover/" + id, typeof(AudioClip)) as AudioClip;
		
		AudioSource src = Instance.voiceOver;
		src.Stop();
		src.clip = clip;
		
		if(clip != null) {
			src.Play();
			// Returns the clip length in seconds, or 0 when no voice-over with that id loads; any
			// previous voice-over is stopped either way.
			return clip.length;
		}
		return 0.0f;
	}
	
	public static void StopVoiceOver() {
		AudioSource src = Instance.voiceOver;
		src.Stop();
		src.clip = null;
		
	}
	
	void Update() {
		disabledTime -= Time.deltaTime;
		
		if(!voiceOver.isPlaying) {
			if(voiceOver.clip != null) {
				voiceOver.clip = null;
			}
		}
		
		// For example, with a batch of a, b, c, a starts at once and [b, c] waits. When a ends, b
		// starts and [c] remains; when b ends, c starts and the batch is scheduled for deletion.
		foreach(var batch in currentBatches) {
			if(!batch.source.isPlaying) {
				var clip = batch.clips[0];
				batch.source.clip = clip;
				batch.source.Play();
				batch.source.loop = false;
				batch.clips.RemoveAt(0);
				
				if(batch.clips.Count == 0) {
					batchesToDelete.Add(batch);
				}
			}
		}
		
		// Removal happens after the loop because changing a List during foreach throws.
		if(batchesToDelete.Count > 0) {
			foreach(var batch in batchesToDelete) {
				currentBatches.Remove(batch);
			}
			
			batchesToDelete.Clear();
		}
		
		// A non-null clip on a channel therefore means the channel is still in use.
		foreach(AudioSource src in mySources) {
			if(src.clip != null && !src.isPlaying) {
				src.clip = null;
			}
		}
	}
	
	#endregion
	
	#region Private methods
	protected void StopAllChannels() {
		foreach(AudioSource src in mySources) {
			if(src.isPlaying) {
				src.Stop();
			}
		}
	}
	
	/// <summary>
	/// Stops the current clip of each batch and drops the queued clips.
	/// </summary>
	public static void StopAllBatches() {
		foreach(var batch in Instance.currentBatches) {
			batch.source.Stop();
		}
		
		Instance.currentBatches.Clear();
	}
	
	/// <summary>
	/// Only channels that are playing and looping are stopped; one-shot sounds keep playing.
	/// </summary>
	protected void StopLoopedSoundsInternal() {
		for(int i = 0; i < mySources.Length; i++) {
			AudioSource src = mySources[i];
			
			if(src.isPlaying && src.loop) {
				src.Stop();
				src.loop = false;
			}
		}
	}
	
	/// <summary>
	/// Stops every channel playing this clip, not just the first one.
	/// </summary>
	protected void StopSoundInternal(AudioClip clip) {
		for(int i = 0; i < mySources.Length; i++) {
			AudioSource src = mySources[i];
			if(src.isPlaying && src.clip == clip) {
				src.Stop();
				src.loop = false;
				src.clip = null;
			}
		}
	}
	
	protected AudioSource PlaySoundBatchInternal(AudioClip[] batch) {
		AudioSource src = PlaySoundInternal(batch[0]);
		
		List<AudioClip> list = new List<AudioClip>(batch);
		list.RemoveAt(0);
		
		AudioBatch ab = new AudioBatch();
		ab.source = src;
		ab.clips = list;
		
		// A batch is tracked only when its first clip got a channel and more clips remain; a
		// one-clip batch is just a normal sound.
		if(src != null && list.Count > 0) {
			currentBatches.Add(ab);
		}
		
		return src;
	}
	
	public static bool ReportPlayedSounds = false;
	/// <summary>
	/// Returns null for a null clip or when all eight channels are busy.
	/// </summary>
	protected AudioSource PlaySoundInternal(AudioClip clip) {
		if(clip == null)
			return null;
		int free = FindEmptyChannel();
		if(free == -1) {
			Debug.LogWarning("Warning, no empty sound channel!");
			return null;
		}
		
		if(ReportPlayedSounds) {
			Debug.Log("Playing sound " + clip.name);
		}
		
		AudioSource src = mySources[free];
		
		src.clip = clip;
		src.Play();
		src.loop = false;
		
		return src;
	}
	
	protected int FindEmptyChannel() {
		for(int i = 0; i < mySources.Length; i++) {
			AudioSource src = mySources[i];
			// A batch's source is idle briefly between the end of one clip and the next Update.
			// Excluding it stops another sound from taking the channel before the batch's next
			// clip starts.
			if(!src.isPlaying && !currentBatches.Exists(b => b.source == src)) {
				return i;
			}
		}
		
		return -1;
	}
	#endregion
}
