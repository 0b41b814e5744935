/*
 * Flies up to two particle effects from StartingPosition to target rectangles and loops them
 * around each one. Awake creates both particle systems from one prefab on the HUD layer and
 * registers the instance. ShowOnArea or ShowOnAreas stores targets and builds X and Y animation
 * curves per effect. Update moves each playing effect along its curves for three seconds, then
 * stops it. The static entry points expect Awake to have run.
 */
using UnityEngine;

public class HintEffect : ScreenObject 
{
	public GameObject HintParticlePrefab;
	
	public Transform StartingPosition;
	
	/// <summary>
	/// Index 0 and 1 are parallel across every per-effect array below.
	/// </summary>
	protected ParticleSystem[] Effects = new ParticleSystem[2];
	protected Transform[] EffectTrans = new Transform[2];
	
	protected Rect[] Targets = new Rect[2];
	protected float[] animationTimer = new float[2];
	protected float[] totalTime = new float[2];
	
	protected AnimationCurve[] XAnimation = new AnimationCurve[2];
	protected AnimationCurve[] YAnimation = new AnimationCurve[2];
	
	protected static HintEffect _instance;
	public static HintEffect Instance
	{
		get
		{
			return _instance;
		}
	}
	
	/// <summary>
	/// The single-target form deactivates the second effect's object; ShowOnAreas reactivates it
	/// through StartEffect.
	/// </summary>
	public static void ShowOnArea(Rect rect)
	{
		_instance.Targets[0] = rect;
		_instance.StartEffect(0);
		_instance.Effects[1].gameObject.SetActive(false);
	}
	
	public static void ShowOnAreas(Rect rect, Rect rect2)
	{
		_instance.Targets[0] = rect;
		_instance.Targets[1] = rect2;
		_instance.StartEffect(0);
		_instance.StartEffect(1);
	}
	
	protected void StartEffect(int idx)
	{
		Effects[idx].gameObject.SetActive(true);
		
		animationTimer[idx] = 0f;
		
		Transform effectTrans = EffectTrans[idx];
		ParticleSystem particleSystem = Effects[idx];
		
		effectTrans.position = StartingPosition.position;
		// Stop and Clear before Play so no particles from a previous run remain.
		particleSystem.Stop();
		particleSystem.Clear();
		particleSystem.Play();
		
		// Half-size of the target times sin or cos of π/4 (about 0.707) gives the 45-degree points
		// of an ellipse; a 100-wide rect yields a 35.4 x-offset.
		float border = Targets[idx].width * 0.5f;
		float border2 = Targets[idx].height * 0.5f;
		
		border *= Mathf.Sin(Mathf.PI*0.5f - Mathf.PI*0.5f*0.5f);
		border2 *= Mathf.Cos(Mathf.PI*0.5f - Mathf.PI*0.5f*0.5f);
		
		// Time 0 to 1 flies to the rectangle's right edge; 1 to 3 traces one loop: top at 1.5,
		// left at 2, bottom at 2.5, back to right at 3.
		XAnimation[idx] = new AnimationCurve
			(
				new Keyframe(0f, effectTrans.position.x),
				new Keyframe(1f, Targets[idx].xMax),
				new Keyframe(1.25f, Targets[idx].center.x + border),
				new Keyframe(1.5f, Targets[idx].center.x),
				new Keyframe(1.75f, Targets[idx].center.x - border),
				new Keyframe(2f, Targets[idx].xMin),
				new Keyframe(2.25f, Targets[idx].center.x - border),
				new Keyframe(2.5f, Targets[idx].center.x),
				new Keyframe(2.75f, Targets[idx].center.x + border),
				new Keyframe(3f, Targets[idx].xMax)
			);
		
		YAnimation[idx] = new AnimationCurve
		(
			new Keyframe(0f, effectTrans.position.y),
			new Keyframe(1f, Targets[idx].center.y),
			new Keyframe(1.25f, Targets[idx].center.y + border2),
			new Keyframe(1.5f, Targets[idx].yMax),
			new Keyframe(1.75f, Targets[idx].center.y + border2),
			new Keyframe(2f, Targets[idx].center.y),
			new Keyframe(2.25f, Targets[idx].center.y - border2),
			new Keyframe(2.5f, Targets[idx].yMin),
			new Keyframe(2.75f, Targets[idx].center.y - border2),
			new Keyframe(3f, Targets[idx].center.y)
		);
		
		// Matches the last keyframe time, after which Update stops the system.
		totalTime[idx] = 3f;
		
		// Copies of the latest curves kept in public fields.
		testX = XAnimation[idx];
		testY = YAnimation[idx];
	}
	
	/// <summary>
	/// Stopping the systems also ends the movement in Update, which only animates while isPlaying.
	/// </summary>
	static public void Hide()
	{
		_instance.Effects[0].Stop();
		_instance.Effects[1].Stop();
	}
	
	public AnimationCurve testX;
	public AnimationCurve testY;
	
	protected override void Awake ()
	{
		base.Awake ();
		int HUDLayer = LayerMask.NameToLayer("HUD");
		
		GameObject effectObject = Instantiate(HintParticlePrefab) as GameObject;
		effectObject.layer = HUDLayer;
		
		// Both particle objects are marked to survive scene loads.
		DontDestroyOnLoad(effectObject);
		
		ParticleSystem effect = effectObject.GetComponent<ParticleSystem>();
		// Prevents the effect from firing when instantiated; it only plays from StartEffect.
		effect.playOnAwake = false;
		effect.Stop();
		effect.Clear();
		Effects[0] = effect;
		
		effectObject = Instantiate(HintParticlePrefab) as GameObject;
		effectObject.layer = HUDLayer;
		
		DontDestroyOnLoad(effectObject);
		
		effect = effectObject.GetComponent<ParticleSystem>();
		effect.playOnAwake = false;
		effect.Stop();
		effect.Clear();
		Effects[1] = effect;
		
		EffectTrans[0] = Effects[0].transform;
		EffectTrans[1] = Effects[1].transform;
		
		EffectTrans[0].parent = transform;
		EffectTrans[1].parent = transform;
		
		_instance = this;
	}
	
	protected override void Start ()
	{
		base.Start ();
	}
	
	protected override void Update ()
	{
		base.Update ();
		
		for (int i = 0; i < Effects.Length; i++)
		{
			ParticleSystem system = Effects[i];
			Transform systemTrans = EffectTrans[i];
			
			if (system.isPlaying)
			{
				animationTimer[i] += Time.deltaTime;
				
				// Uses frame delta time, so the path speed follows the game's time scale.
				if (animationTimer[i] > totalTime[i])
				{
					system.Stop();
				}
				else
				{
					
					// Keeps the effect at this object's own depth.
					systemTrans.position = new Vector3(XAnimation[i].Evaluate(animationTimer[i]),
						YAnimation[i].Evaluate(animationTimer[i]),
						myTrans.position.z);
				}
			}
		}
	}
}
