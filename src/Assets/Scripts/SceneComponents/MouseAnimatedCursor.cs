/*
 * Plays the cursor's child sprite animation when any input button is pressed; each enable rewinds
 * and stops it on the next Update.
 */
using UnityEngine;

public class MouseAnimatedCursor : MonoBehaviour
{
    private AnimatedSprite myAni;

    private bool doRewind;

    public bool IsPlaying
    {
        get
        {
            if (myAni == null)
            {
                return false;
            }
            return myAni.Playing;
        }
    }

    private void Awake()
    {
        myAni = GetComponentInChildren<AnimatedSprite>();
    }

    private void OnEnable()
    {
        doRewind = true;
    }

    private void Update()
    {
        // Runs before the button check, so a press on that same frame plays the animation from the
        // start.
        if (doRewind)
        {
            doRewind = false;
            myAni.Rewind();
            myAni.Stop();
        }
        if (InputManager.Instance.AnyButton)
        {
            if (!myAni.Playing)
            {
                myAni.Play();
            }
        }
    }
}
