/*
 * Keeps a pool of HUD animators that fly a picked item's icon from a source to a target, with
 * particle effects. The icon can stop at screen center and pulse there. Awake registers each
 * instance in the static list and spawns its four particle systems. Play picks a free instance and
 * calls PlayPicking, which builds the position curves. Update then walks the states Waiting,
 * ToCenter, InCenter, ToTarget, InTheEnd and Inactive, and calls the callback on arrival.
 * IsPlaying reports whether any instance is mid-flight.
 */
using UnityEngine;
using System.Collections.Generic;

/*
	PARTICLE LAYOUT:
	0: pickup item 
	1: attached pickup particle
	2: move particle 1
	3: move particle 2
*/
public class PickedItemAnimation : ScreenObject {
	/// <summary>
	/// Receives the finishing instance, or null when Play found no free one.
	/// </summary>
	public delegate void Callback(PickedItemAnimation ani);
	public enum OverlayType { Book = 2, Clue = 3 }

	protected enum AniState { Inactive, Waiting, ToCenter, InCenter, ToTarget, InTheEnd }

	protected static List<PickedItemAnimation> instances = new List<PickedItemAnimation>();

	public GameObject GrabParticle1;
	public GameObject GrabParticle2;
	public GameObject MoveParticle;
	public GameObject MoveParticle2;
	/// <summary>
	/// Filled in Awake in the order of the layout above.
	/// </summary>
	protected ParticleSystem[] Particles = new ParticleSystem[4];
	/// <summary>
	/// Set from particleIndex in each PlayPicking call. It indexes Particles, so it must be 0 to 3;
	/// per the layout, 2 and 3 are the move particles.
	/// </summary>
	private int moveParticleIndex = 2;

	protected float timer = 0.0f;
	
	public float SpeedInPixels = 600.0f;
	public float TimeInCenter = 1.0f;
	
	/// <summary>
	/// toCenterTime and toFinishTime are recomputed on every call, while waitTime and endTime stay
	/// fixed.
	/// </summary>
	protected float toCenterTime = 1.0f;
	protected float toFinishTime = 2.0f;
	protected float waitTime = 0.5f;
	protected float endTime = 1.0f;
	
	public AnimationCurve PickingCurveX;
	public AnimationCurve PickingCurveY;
	private Sprite Icon;
	
	protected Transform myTransform;
	protected Vector3 Target;
	protected AniState state;

	protected Callback OnFinish;
	
	/// <summary>
	/// Set when the move particle restarts, so that the first ToCenter frame clears it once more.
	/// </summary>
	private bool partReset = false;
	private bool skipCenter = false;
	/// <summary>
	/// Time multiplier, set to 4 only in the editor while the left mouse button is held.
	/// </summary>
	protected float SpeedMod = 1.0f;
	
	
	/// <summary>
	/// Counts an instance as busy only in Waiting, ToCenter, InCenter or ToTarget.
	/// </summary>
	public static bool IsPlaying {
		get {
			foreach (PickedItemAnimation instance in instances) {
				if (instance.state != AniState.Inactive && instance.state != AniState.InTheEnd) {
					return true;
				}
			}

			return false;
		}
	}

	public static PickedItemAnimation Play(int particleIndex, PackedTexture tex, Vector3 source, Vector3 target,
										   bool noCenter = false, Callback call = null) {
		PickedItemAnimation instance = null;

		// The loop does not break, so the last free instance in the list wins.
		foreach (PickedItemAnimation tmp in instances) {
			if (tmp.state == AniState.Inactive || tmp.state == AniState.InTheEnd) {
				instance = tmp;
			}
		}

		if (instance == null) {
			Debug.LogWarning("No free animator instance!");

			// The callback is invoked at once with null, so the caller still gets a completion.
			if (call != null) {
				call(null);
			}

			return null;
		}

		instance.PlayPicking(particleIndex, tex, source, target, noCenter, call);
		return instance;
	}
	
	public void PlayPicking(int particleIndex, PackedTexture tex, Vector3 source, Vector3 target, 
							bool noCenter = false, Callback call = null) {
		// A busy instance ignores the request and does not invoke the callback.
		if (state != AniState.Inactive && state != AniState.InTheEnd) {
			Debug.Log("Already playing!");
			return;
		}

		IsEnabled = true;

		Icon.Hidden = false;
		Icon.spriteTexture = tex;
		Icon.UpdateTexture(false);

		source.z = 0.0f;

		Vector3 center = new Vector3(TortadexProjectSettings.Instance.ScreenWidth / 2,
									 TortadexProjectSettings.Instance.ScreenHeight / 2,
									 0.0f);

		// Example at 600 px/s: a straight 600 px flight takes 1 s. With the center stop, a source
		// 200 px from center and a target 400 px beyond it give toCenterTime 0.01 + 0.333 = 0.343
		// and toFinishTime 0.343 + 0.667 = 1.01.
		if (noCenter == true) {
			toFinishTime = (target - source).magnitude / SpeedInPixels;
			PickingCurveX = new AnimationCurve(new Keyframe(0.0f, source.x),
											   new Keyframe(toFinishTime, target.x));
			PickingCurveY = new AnimationCurve(new Keyframe(0.0f, source.y),
											   new Keyframe(toFinishTime, target.y));
		} else {
			// The 0.01 keeps the center keyframe later than the time-0 key, even when the source
			// already sits at the center.
			toCenterTime = 0.01f + (center - source).magnitude / SpeedInPixels;
			toFinishTime = toCenterTime + (target - center).magnitude / SpeedInPixels;
			PickingCurveX = new AnimationCurve(new Keyframe(0.0f, source.x),
											   new Keyframe(toCenterTime, center.x),
											   new Keyframe(toFinishTime, target.x));
			PickingCurveY = new AnimationCurve(new Keyframe(0.0f, source.y),
											   new Keyframe(toCenterTime, center.y),
											   new Keyframe(toFinishTime, target.y));
		}

		myTransform.position = source;
		Target = target;
		Target.z = 0.0f;
		state = AniState.Waiting;
		timer = 0.0f;
		OnFinish = call;

		// Particles left over from a previous run are stopped and cleared.
		for (int i = 0; i < Particles.Length; ++i) {
			Particles[i].Stop();
			Particles[i].Clear(true);
		}

		// The grab burst is not parented, so it stays at the source while the icon moves away.
		Particles[0].transform.position = new Vector3(source.x, source.y, -10.0f);
		Particles[0].Play();
		moveParticleIndex = particleIndex;

		skipCenter = noCenter;
	}
	
	
	/// <summary>
	/// The four particle objects are marked DontDestroyOnLoad and put on the HUD layer. Particle 0
	/// stays where it is placed. Particles 1 to 3 are parented to this transform so they follow the
	/// icon.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		Icon = GetSprite("ItemIcon");
		IsEnabled = false;
		
		instances.Add(this);

		myTransform = transform;

		int hudLayer = LayerMask.NameToLayer("HUD");

		GameObject tmpObj = Instantiate(GrabParticle1) as GameObject;
		tmpObj.layer = hudLayer;
		DontDestroyOnLoad(tmpObj);
		tmpObj.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
		Particles[0] = tmpObj.GetComponent<ParticleSystem>();
		Particles[0].loop = false;
		Particles[0].playOnAwake = false;
		
		tmpObj = Instantiate(GrabParticle2) as GameObject;
		DontDestroyOnLoad(tmpObj);
		tmpObj.layer = hudLayer;
		tmpObj.transform.parent = myTransform;
		tmpObj.transform.localPosition = new Vector3(0.0f, 0.0f, 2.0f);
		Particles[1] = tmpObj.GetComponent<ParticleSystem>();
		Particles[1].playOnAwake = false;

		tmpObj = Instantiate(MoveParticle) as GameObject;
		DontDestroyOnLoad(tmpObj);
		tmpObj.layer = hudLayer;
		tmpObj.transform.parent = myTransform;
		tmpObj.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
		Particles[2] = tmpObj.GetComponent<ParticleSystem>();
		Particles[2].playOnAwake = false;

		tmpObj = Instantiate(MoveParticle2) as GameObject;
		DontDestroyOnLoad(tmpObj);
		tmpObj.layer = hudLayer;
		tmpObj.transform.parent = myTransform;
		tmpObj.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
		Particles[3] = tmpObj.GetComponent<ParticleSystem>();
		Particles[3].playOnAwake = false;

		// All particles start silent until PlayPicking runs.
		for (int i = 0; i < Particles.Length; ++i) {
			Particles[i].Stop();
			Particles[i].Clear();
		}
	}
	
	protected override void Update() {
		base.Update();

		if(Application.isEditor)
			SpeedMod=Input.GetMouseButton(0) ? 4 : 1;


		switch (state) {
		case AniState.Waiting:
			timer += Time.deltaTime * SpeedMod;
			
			// After waitTime the animation either goes straight to ToTarget from time 0 or starts
			// the chosen move particle and heads to the center.
			if (timer > waitTime) {
				if (skipCenter == true) {
					state = AniState.ToTarget;
					timer = 0.0f;
				} else {
					state = AniState.ToCenter;

					Particles[moveParticleIndex].Clear(true);
					Particles[moveParticleIndex].Play();
					partReset = true;
					
					timer = 0.0f;
				}
			}
			
			break;
		case AniState.ToCenter:
			if (partReset == true) {
				Particles[moveParticleIndex].Clear();
				partReset = false;
			}
			
			timer += Time.deltaTime * SpeedMod;
			// An overshoot snaps the icon exactly onto the center keyframe.
			if (timer > toCenterTime) {
				state = AniState.InCenter;
				timer = 0.0f;
				myTransform.position = new Vector3(PickingCurveX.Evaluate(toCenterTime),
												   PickingCurveY.Evaluate(toCenterTime),
												   0.0f);
			} else {
				myTransform.position = new Vector3(PickingCurveX.Evaluate(timer),
												   PickingCurveY.Evaluate(timer),
												   0.0f);
			}
			
			break;
		case AniState.InCenter:
			timer += Time.deltaTime * SpeedMod;
			
			// Pulses between 0.7 and 1.3 scale, with a period of 2π / 8 ≈ 0.79 s.
			float sc = 1.0f + 0.3f * Mathf.Sin(timer * 8.0f);
			myTransform.localScale = new Vector3(sc, sc, 1.0f);

			if (timer > TimeInCenter) {
				myTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				state = AniState.ToTarget;
				// The timer resumes at toCenterTime, so ToTarget evaluates the curve's second leg
				// from the center onward.
				timer = toCenterTime;
			}
			
			break;
		case AniState.ToTarget:
			timer += Time.deltaTime * SpeedMod;
			// On arrival the particle stops, the icon hides, and the callback runs once; clearing
			// it prevents a repeat call.
			if (timer > toFinishTime) {
				state = AniState.InTheEnd;
				timer = 0.0f;
				Particles[moveParticleIndex].Stop();
				Icon.Hidden = true;
				
				if (OnFinish != null) {
					OnFinish(this);
					OnFinish = null;
				}
			} else {
				myTransform.position = new Vector3(PickingCurveX.Evaluate(timer),
												   PickingCurveY.Evaluate(timer),
												   0.0f);
			}
			break;
		case AniState.InTheEnd:
			// The instance stays enabled for endTime more seconds, but it already counts as free
			// for Play and IsPlaying.
			timer += Time.deltaTime * SpeedMod;
			
			if (timer > endTime) {
				state = AniState.Inactive;
				IsEnabled = false;
			}
			
			break;
		}
	}
}
