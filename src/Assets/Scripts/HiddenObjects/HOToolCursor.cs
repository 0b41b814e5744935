/*
 * A cursor object that follows the mouse while its tool is selected, in place of the normal
 * cursor. Select shrinks the mouse cursor to scale zero and shows the static cursor. While any
 * button is held, the active cursor, particle and sound run, and on release the static cursor
 * returns. Deselect restores the mouse cursor, stops the effects and moves the object far away.
 */
using System;
using UnityEngine;

public class HOToolCursor : ScreenObject
{
    public GameObject StaticCursor, ActiveCursor;
    public ParticleSystem ActiveParticle;
    public HOTool MyTool;
    protected Boolean Active = false;
    public AudioSource ActiveSound;
    public Boolean CopyMousePosition = true;

    public virtual void Select()
    {
        MouseCursor.Instance.SetScale(0);

        Active = false;
        IsEnabled = true;
        if (StaticCursor != null)
        {
            StaticCursor.SetActive(true);
        }
        if (ActiveCursor != null)
        {
            ActiveCursor.SetActive(false);
        }
    }

    public virtual void Deselect()
    {
        MouseCursor.Instance.SetScale(1);
        IsEnabled = false;
        MoveAway();
        if (ActiveParticle != null)
        {
            ActiveParticle.Stop();
        }
        if (ActiveSound != null)
        {
            ActiveSound.Stop();
        }
    }

    protected void MoveAway()
    {
        myTrans.position = new Vector3(-1000, -1000, 1000);
    }

    /// <summary>
    /// Acts only when the button state changes between press and release, so effects start once per
    /// press rather than every frame.
    /// </summary>
    protected virtual void UpdateCursors()
    {
        Boolean buttonPressed = InputManager.Instance.AnyButton;
        if (Active && !buttonPressed)
        {
            Active = false;
            if (ActiveParticle != null)
            {
                ActiveParticle.Stop();
            }
            if (ActiveSound != null)
            {
                ActiveSound.Stop();
            }
            if (StaticCursor != null)
            {
                StaticCursor.SetActive(true);
            }
            if (ActiveCursor != null)
            {
                ActiveCursor.SetActive(false);
            }
        }
        else if (!Active && buttonPressed)
        {
            Active = true;
            if (ActiveParticle != null)
            {
                ActiveParticle.Play();
            }
            if (ActiveSound != null)
            {
                ActiveSound.Play();
            }
            if (StaticCursor != null)
            {
                StaticCursor.SetActive(false);
            }
            if (ActiveCursor != null)
            {
                ActiveCursor.SetActive(true);
                Animation anim = ActiveCursor.GetComponent<Animation>();
                if (anim != null)
                {
                    anim.Play();
                }
            }
        }
    }

    protected override void Awake()
    {
        if (ActiveParticle != null)
        {
            // Once detached from its parent, the particle system stays where it is when this
            // object moves, for example when MoveAway relocates it.
            ActiveParticle.transform.parent = null;
            ActiveParticle.Stop();
        }
        base.Awake();
        MoveAway();
    }

    protected override void Update()
    {
        base.Update();

        if (CopyMousePosition)
        {
            float x = InputManager.Instance.MouseX;
            float y = InputManager.Instance.MouseY;
            // Mouse coordinates are converted to scene space; the particle follows them only while
            // a button is held.
            SceneCamera.Instance.FromScreenSpace(ref x, ref y);
            Vector3 newPos = new Vector3(x, y, 0);
            if (ActiveParticle != null && Active)
            {
                ActiveParticle.transform.position = newPos;
            }
            myTrans.position = newPos;
        }
        UpdateCursors();
    }
}
