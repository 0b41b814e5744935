/*
 * Opens the map on click and plays a short hover animation over three sprites found in Start. On
 * mouse enter the map1 sprite shows, and Update steps it to map2, then map3, one frame every 0.1
 * seconds, then stops on map3; leaving resets it to map1.
 */
using UnityEngine;

// Button that opens the map
public class MapButton : ScreenObject
{
    private const float aniSpeed = 0.1f;

    // graphics
    protected Sprite Normal;

    protected Sprite Ani1;

    protected Sprite Ani2;

    private bool playAni;

    private float aniTimer;

    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        GameMaster.ShowMap();
    }

    public override void OnMouseEnter(Sprite sprite, float x, float y)
    {
        playAni = true;
        Normal.Hidden = false;
        Ani1.Hidden = true;
        Ani2.Hidden = true;
        base.OnMouseEnter(sprite, x, y);
    }

    public override void OnMouseExit(float x, float y)
    {
        Normal.Hidden = false;
        Ani1.Hidden = true;
        Ani2.Hidden = true;
        playAni = false;
        base.OnMouseExit(x, y);
    }

    protected override void Start()
    {
        base.Start();
        Normal = GetSprite("map1", false);
        Ani1 = GetSprite("map2", false);
        Ani2 = GetSprite("map3", false);
        Ani1.Hidden = true;
        Ani2.Hidden = true;
    }

    protected override void Update()
    {
        base.Update();
        if (playAni)
        {
            // The timer is not reset on enter, so on later hovers the first step waits for
            // whatever time was left.
            aniTimer -= Time.deltaTime;
            if (aniTimer < 0)
            {
                aniTimer = aniSpeed;
                // Only two steps exist: map1 to map2, then map2 to map3, which ends the animation
                // until the next enter.
                if (!Normal.Hidden)
                {
                    Normal.Hidden = true;
                    Ani1.Hidden = false;
                }
                else if (!Ani1.Hidden)
                {
                    Ani1.Hidden = true;
                    Ani2.Hidden = false;
                    playAni = false;
                }
            }
        }
    }
}
