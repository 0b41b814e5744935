/*
 * Controls the location camera: it holds it at a default framing centred on the screen, makes it
 * follow a CameraAni's position and scale, and runs a timed zoom toward a sprite. It also converts
 * points between screen and world space through the GUI camera, and turns a zoom camera on with a
 * background fade. The enabled component registers itself as the static Instance. Start derives
 * the default framing from the project screen size and calls SceneLoaded to reset the camera.
 * Update gives a running zoom priority over following an animation.
 */
using UnityEngine;

public class SceneCamera : MonoBehaviour
{
    public UnityEngine.Camera GUICamera;
    public UnityEngine.Camera LocationCamera;
    public UnityEngine.Camera ZoomCamera;
    public Sprite ZoomBackground;
    protected AlphaFader ZoomBackgroundFader;
    protected CameraAni targetAni;
    
    /// <summary>
    /// Convert screen coordinates to world space
    /// </summary>
    public void FromScreenSpace(ref float x, ref float y)
    {
        Vector3 worldpoint = GUICamera.ScreenToWorldPoint(new Vector3(x, y, 0.0f));
        x = worldpoint.x;
        y = worldpoint.y;
    }
    public void ToScreenSpace(ref float x, ref float y)
    {
        Vector3 screenpoint = GUICamera.WorldToScreenPoint(new Vector3(x, y, 0.0f));
        x = screenpoint.x;
        y = screenpoint.y;
    }

    public Vector3 ToScreenSpace(Vector3 vec)
    {
        Vector3 screenpoint = GUICamera.WorldToScreenPoint(vec);
        return screenpoint;
    }

    public static SceneCamera Instance { get; private set; }
    public static bool ZoomCameraEnabled
    {
        get { return _zoomCam; }
        set
        {
            // Setting the same value again is ignored, so the background fade isn't restarted.
            if (_zoomCam == value)
                return;

            _zoomCam = value;

            // Without an instance only the flag is stored; SceneLoaded applies it to the zoom
            // camera later.
            if (Instance != null)
            {
                Instance.ZoomCamera.enabled = value;

				// The fade runs only when enabling; disabling just switches the camera off.
				if (value)
				{
	                Instance.ZoomBackgroundFader.SetFade(0.001f, 0.7f, 0.3f);
				}
            }
        }
    }
    protected static bool _zoomCam = false;

    public float originalSize;
    public float originalX;
    public float originalY;

    private void Start()
    {
        // Orthographic size is half the visible height, so this shows the full screen height, and
        // the position below centres the view on the screen.
        originalSize = TortadexProjectSettings.Instance.ScreenHeight / 2;
        originalY = TortadexProjectSettings.Instance.ScreenHeight / 2;
        originalX = TortadexProjectSettings.Instance.ScreenWidth / 2;
        SceneLoaded();

        this.ZoomBackground.gameObject.layer = LayerMask.NameToLayer("ZoomLayer");
        ZoomBackgroundFader = this.ZoomBackground.gameObject.GetComponent<AlphaFader>();
    }

    protected bool doZoom;
    protected float zoomX;
    protected float zoomY;
    protected float zoomZoom;

    protected float zoomTimer;
    protected float zoomTotalTime;
    [System.Obsolete]
    public void SceneZoomOn(Sprite target, float inTime = 0.2f)
    {
        if (target == null)
        {
            Debug.LogError("can't zoom on null target!");
            return;
        }

        Rect rect = target.ScreenRectangle;
        Vector2 center = rect.center;

        float hw = 0.5f * TortadexProjectSettings.Instance.ScreenWidth;
        float hh = 0.5f * TortadexProjectSettings.Instance.ScreenHeight;

        // Zoom starts as the target's half-height relative to the default half-height. Example: a
        // target 200 units tall on a 768-unit screen gives 100 / 384 ≈ 0.26.
        float zoom = rect.height / 2f;
        zoom /= originalSize;

        float xr = center.x / hw;
        float xrr = (TortadexProjectSettings.Instance.ScreenWidth - center.x) / hw;

        float yr = center.y / hh;
        float yrr = (TortadexProjectSettings.Instance.ScreenHeight - center.y) / hh;

        // Each cap is the distance from the centre to a screen edge, measured in half-screen
        // units. The clamp that follows then keeps the result between 0.9 and 1.
        if (zoom > xr) zoom = xr;
        if (zoom > xrr) zoom = xrr;
        if (zoom > yr) zoom = yr;
        if (zoom > yrr) zoom = yrr;

        zoom = Mathf.Clamp(zoom, 0.9f, 1.0f);
        
        // The centre is clamped so that the zoomed view stays within the screen. Example: with hw
        // 512 and zoom 0.9, x is limited to 460.8–563.2.
        zoomX = Mathf.Clamp(center.x, hw - hw * (1f - zoom), hw + hw * (1f - zoom));
        zoomY = Mathf.Clamp(center.y, hh - hh * (1f - zoom), hh + hh * (1f - zoom));
        zoomZoom = zoom;

        doZoom = true;
        zoomTimer = 0.0f;
        zoomTotalTime = inTime;
    }

    public void AttachToAnimation(CameraAni anim)
    {
        targetAni = anim;
    }
    public void DetachFromAni()
    {
        // Detaching restores the default framing instead of leaving the camera at the last
        // animated pose.
        targetAni = null;
        ReturnSceneCamera();
    }
    
    [System.Obsolete]
    public bool IsZooming { get { return doZoom; } }
    public static float SceneZoomRatio
    {
        get
        {
            // A ratio of 1 means the default framing; smaller values show less of the scene.
            return Instance.LocationCamera.orthographicSize / (TortadexProjectSettings.Instance.ScreenHeight / 2);
        }

        set
        {
            Instance.LocationCamera.orthographicSize = value * (TortadexProjectSettings.Instance.ScreenHeight / 2);
        }
    }

    private void ZoomOn(float x, float y, float zoom, float ratio)
    {
        // A ratio of 0 gives the default framing (zoom 1, screen centre) and 1 gives the target,
        // with linear steps in between.
        zoom = Mathf.Lerp(1f, zoom, ratio);
        float hw = 0.5f * TortadexProjectSettings.Instance.ScreenWidth;
        float hh = 0.5f * TortadexProjectSettings.Instance.ScreenHeight;
        x = Mathf.Lerp(hw, x, ratio);
        y = Mathf.Lerp(hh, y, ratio);
        LocationCamera.orthographicSize = zoom * TortadexProjectSettings.Instance.ScreenHeight / 2f;
        LocationCamera.transform.position = new Vector3(x, y, LocationCamera.transform.position.z);
    }

    public void SceneLoaded()
    {
        Background3D bkg = FindObjectOfType(typeof(Background3D)) as Background3D;
        if (bkg != null)
        {
            // When a 3D background exists, only depth is cleared so what is already drawn stays
            // visible; otherwise the camera clears to a solid colour.
            LocationCamera.clearFlags = CameraClearFlags.Depth;
        }
        else
        {
            LocationCamera.clearFlags = CameraClearFlags.Color;
        }

        // Any running zoom is cancelled before the camera returns to the default framing.
        doZoom = false;
        ReturnSceneCamera();
        ZoomCamera.enabled = _zoomCam;
    }

    private void ReturnSceneCamera()
    {
        LocationCamera.orthographicSize = originalSize;
        LocationCamera.transform.position = new Vector3(originalX, originalY, LocationCamera.transform.position.z);
    }

    private void Update()
    {
        if (doZoom)
        {

            // Example: with inTime 0.2 and 0.1 elapsed, the ratio is 0.5.
            zoomTimer += Time.deltaTime;
            if (zoomTimer > zoomTotalTime)
            {
                zoomTimer = zoomTotalTime;
                doZoom = false;
            }
            ZoomOn(zoomX, zoomY, zoomZoom, doZoom ? zoomTimer / zoomTotalTime : 1f); // done: 1, also for a zero time
        }
        else if (targetAni != null)
        {
            Vector3 tpos = targetAni.Position;
            LocationCamera.transform.position = new Vector3(tpos.x, tpos.y, LocationCamera.transform.position.z);
            // Example: a Scale of 0.5 halves the visible height, which zooms in twofold.
            LocationCamera.orthographicSize = originalSize * targetAni.Scale;
        }
    }

    private void OnEnable()
    {
        Instance = this;
    }

    private void OnDisable()
    {
        // The field is cleared only if it still points to this component, so a SceneCamera enabled
        // later keeps its registration.
        if (Instance == this)
            Instance = null;
    }
}
