/*
 * Opens the tasks HUD with a sound when clicked. While hovered, it plays a one-shot animation that
 * steps from the task1 sprite through task2 to task3.
 */
using UnityEngine;

public class TaskButton : ScreenObject 
{
    public AudioClip OpenSound;

    protected Sprite Normal;
    protected Sprite Ani1;
    protected Sprite Ani2;

    /// <summary>
    /// Seconds that each animation frame stays on screen.
    /// </summary>
    private const float aniSpeed = 0.1f;
    private bool playAni = false;
    private float aniTimer = 0;

    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        GameMaster.PlaySound(OpenSound);
        TasksHUD.Show();
    }

    public override void OnMouseEnter(Sprite sprite, float x, float y) 
	{
        playAni = true;
        base.OnMouseEnter(sprite, x, y);
	}

    public override void OnMouseExit(float x, float y)
    {
        playAni = false;
        Normal.Hidden = false;
        // Leaving restores the first frame, so the next hover starts again from task1.
        Ani1.Hidden = Ani2.Hidden = true;
        base.OnMouseExit(x, y);
    }

    protected override void Start()
    {
        base.Start();

		Normal = GetSprite("task1", false);
		Ani1 = GetSprite("task2", false);
		Ani2 = GetSprite("task3", false);

        Ani1.Hidden = true;
        Ani2.Hidden = true;
    }

    protected override void Update()
    {
        base.Update();

        if (playAni)
        {
            // aniTimer is at or below zero when the mouse enters, so the first swap happens on the
            // next update and the second follows 0.1 seconds later.
            aniTimer -= Time.deltaTime;
            if (aniTimer < 0)
            {
                aniTimer = aniSpeed;
                if (!Normal.Hidden)
                {
                    Normal.Hidden = true;
                    Ani1.Hidden = false;
                }
                else if (!Ani1.Hidden)
                {
                    Ani1.Hidden = true;
                    Ani2.Hidden = false;
                    // The animation stops on task3 and holds it until the mouse leaves.
                    playAni = false;
                }
            }
        }
    }
}
