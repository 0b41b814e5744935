/*
 * One clickable spot on the map, standing for a target scene plus optional secondary scenes. Awake
 * sets its look from game state: visited scenes are enabled, the current-location marker shows
 * when GameMaster.LastLocation is one of its scenes, an action marker shows when the hint manager
 * has hints for any of them, and a locked icon is added when the scene is locked. A click loads
 * the scene unless it is locked or unset.
 */
using UnityEngine;

public class MapLocation : ScreenObject
{
    private Sprite ActionAvailable;

    private Sprite CurrentLocation;

    private Sprite HoverSprite;

    public string TransitionScene;

    public string[] SecondaryLocations;

    public bool Ready;

    public bool Locked;

    protected string cachedName;

    /// <summary>
    /// True when the scene is the main transition scene or any secondary one.
    /// </summary>
    public bool ContainsScene(string scene)
    {
        if (TransitionScene == scene)
        {
            return true;
        }
        foreach (string s in SecondaryLocations)
        {
            if (s == scene)
            {
                return true;
            }
        }
        return false;
    }

    public override void OnMouseEnter(Sprite sprite, float x, float y)
    {
        base.OnMouseEnter(sprite, x, y);
        HoverSprite.Hidden = false;
    }

    public override void OnMouseExit(float x, float y)
    {
        base.OnMouseExit(x, y);
        HoverSprite.Hidden = true;
    }

    public override void OnMouseClick(Sprite sprite, float x, float y)
    {
        // Locked spots show a black-bar notice instead of loading.
        if (Locked)
        {
            GameMaster.ShowBlackBar(TextBase.GetText("INGAME_MAP_LOCATION_AVAILABLE"), null);
            return;
        }

        if (string.IsNullOrEmpty(TransitionScene))
        {
            return;
        }
        GameMaster.LoadScene(TransitionScene, true);
    }

    protected override void Awake()
    {
        base.Awake();
        ActionAvailable = GetSprite("_AA$", true);
        CurrentLocation = GetSprite("_CL$", true);
        CurrentLocation.Hidden = !ContainsScene(GameMaster.LastLocation);
        HoverSprite = GetSprite("_SEL$", true);
        HoverSprite.Hidden = true;
        CreateCollider();

        RecheckSprites();

        if (string.IsNullOrEmpty(TransitionScene))
        {
            Debug.LogWarning("No scene set for " + name, this);
        }
        else
        {
            // Only visited scenes are enabled; with no scene set, Ready and IsEnabled stay as they
            // were.
            Ready = GameMaster.LocationVisited(TransitionScene);
            IsEnabled = Ready;
        }

        bool showAction = false;
        // Hints are checked only for enabled spots, so an unvisited one never shows the action
        // marker.
        if (IsEnabled)
        {
            Hints.HintManager hm = Hints.HintManager.Instance;
            showAction = hm.HasHints(TransitionScene);

            foreach (string s in SecondaryLocations)
            {
                showAction = showAction || hm.HasHints(s);
            }
            Hints.HintLocation.ReportFoundAction = false;
        }
        ActionAvailable.Hidden = !showAction;

        Locked = GameMaster.LocationLocked(TransitionScene);

        if (Locked)
        {
            // The locked icon is built from the map's LockedIcon texture, centred on the hover
            // sprite, 5 units lower on z, and parented to this spot.
            MapGui mapParent = FindObjectOfType<MapGui>();
            var btex = mapParent.LockedIcon.spriteTexture;
            Vector3 center = HoverSprite.Center + new Vector3(0, 0, -5f);
            Sprite lockedIcon = Sprite.CreateFromPackedTexture(btex, center, btex.Width, btex.Height);
            lockedIcon.RecenterPivot();
            lockedIcon.transform.position = center;
            lockedIcon.transform.parent = transform;
        }
    }

    public override string ObjectName
    {
        get
        {
            if (!string.IsNullOrEmpty(ScriptSetNameID))
            {
                return base.ObjectName;
            }
            // Looked up once from "SCENEWALK_" plus the scene, so a scene named Forest uses
            // SCENEWALK_Forest; a missing text falls back to "TMP: Forest", which is cached too.
            if (cachedName == null)
            {
                cachedName = TextBase.GetRawText(DefaultNameID);
                if (string.IsNullOrEmpty(cachedName))
                {
                    Debug.LogWarning("Missing text for transition " + FullName, this);
                    cachedName = "TMP: " + TransitionScene;
                }
            }
            return cachedName;
        }
    }

    public override string DefaultNameID
    {
        get { return "SCENEWALK_" + TransitionScene; }
    }

    protected override void Reset()
    {
        base.Reset();
        CursorType = MouseCursor.MouseCursorType.Look;
    }
}
