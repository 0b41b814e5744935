/*
 * Fades the alpha of the Sprite on the same object toward a target over a set time. SetFade stores
 * a per-second increment, a countdown timer and the target. Update then adds increment times the
 * frame delta to CurrentAlpha until the timer drops below zero, when FinishFading sets the target
 * exactly. FadeIn and FadeOut replace a running fade only when it heads elsewhere or the new time
 * is shorter. Init, run from Awake, must find the Sprite before CurrentAlpha is read.
 */
using UnityEngine;

[RequireComponent(typeof(Sprite))]
public class AlphaFader : MonoBehaviour {
	protected Sprite target;
	
	public float timer;
	public float increment; // per second
	public float targetAlpha;
	public bool HideOnZero;
	private bool isFading;
	private bool blockDisabling;
	
	public float CurrentAlpha
    {
        get
        {
            return target.SpriteColor.a;
        }
        set
        {
			if (target == null)
				return;
			
            Color c = target.SpriteColor;
            c.a = value;
            target.SpriteColor = c;
			target.UpdateColor();

            // Hidden follows the alpha exactly: true only at 0, false for any other value; skipped
            // while OnDisable finishes a fade.
            if (HideOnZero && ! blockDisabling)
            {
                bool hideIt = value == 0;
                target.Hidden = hideIt;
            }
        }
    }
	
	public bool IsFading
	{
		get { return isFading; }
	}
	
	public void Stop ()
	{
		isFading = false;
	}

    //also sets the object active, just in case (useful for refreshing)
    public void SetFade(float from, float to, float time)
    {        
        CurrentAlpha = from;

        float dist = to - from;
        if (dist == 0 || time == 0)
        {
            gameObject.SetActive(true); // before the alpha: HideOnZero may hide it again
            CurrentAlpha = to;
            isFading = false;
            return;
        }

        // Example: from 0.2 to 1 over 0.5 seconds gives an increment of 1.6 per second.
        increment = dist / time; 

		targetAlpha = to;
    	timer = time;
    	isFading = true;

		gameObject.SetActive(true);
	}

	public void FadeIn (float time)
	{
		float alpha = CurrentAlpha;

		// don't bother if already opaque
		if (alpha == 1.0f)
        {
            // but set active in case we need refreshing
            isFading = false;
            gameObject.SetActive(true);
            return;
        }
			
		if (isFading) 
		{
			if (targetAlpha == 1.0f)
			{
                // A running fade-in is replaced only when the new time is shorter than what is
                // left, and it restarts from the present alpha.
                if (timer > time)
					SetFade(alpha, 1.0f, time); // sooner: a new increment too
			}
			else
                SetFade(alpha, 1.0f, time);
		}
		else
			SetFade(alpha, 1.0f, time);
	}

	public void FadeOut (float time)
	{
		float alpha = CurrentAlpha;

		// don't bother if already transparent
		if (alpha == 0.0f || target.Hidden)
		{
			isFading = false;
			return;
		}
		
		if (isFading) 
		{
			if (targetAlpha == 0)
			{
                if (timer > time)
					SetFade(alpha, 0, time); // sooner: a new increment too
			}
			else
				SetFade(alpha, 0, time);
		}
		else
			SetFade(alpha, 0, time);
	}

	public void Init()
	{
		target = gameObject.GetComponent<Sprite>();
		if (target == null)
			Debug.LogError("Fader on not a sprite! " + name, this);
    }

	//just init the components
	void Awake ()
	{
		Init();
	}

	void Update ()
	{
		if (! isFading) return;

		timer -= Time.deltaTime;
		// The last partial step is not added; the alpha is set to targetAlpha directly.
		if (timer < 0)
		{
			FinishFading();
		}
		else 
		{
			CurrentAlpha = CurrentAlpha + increment * Time.deltaTime;
		}
	}

	private void FinishFading()
	{
		if (isFading)
		{
			timer = 0;
			CurrentAlpha = targetAlpha;
			isFading = false;
		}
	}

	void OnDisable()
    {
        // Completes any fade at once so the disabled object keeps its final alpha, without the
        // setter toggling Hidden.
        blockDisabling = true;
        FinishFading();
        blockDisabling = false;
    }
}
