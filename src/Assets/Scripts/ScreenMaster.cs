/*
 * Collects the ScreenObject components under this screen's transform into lookup tables, split by
 * whether they sit under a ZoomView, and drives their reset, load and save. Awake builds the
 * tables and Start compiles the screen script. OnEnable raises a registration flag that Update
 * polls until GameMaster.ReportSceneLoaded accepts the screen; the next Update then plays music
 * and runs OnScreenReset and then OnScreenLoad on the collected objects. Static helpers search all
 * loaded screens for the main screen or a music clip, and the remaining methods are lookups and
 * checks over sprites, cursors and names.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenMaster : MonoBehaviour
{
    public TextureAtlas SourceAtlas;                         // Used in source folder to check for unused sprites
    public TextAsset ScreenScript;                          // Script with functions and logic, executed after screen is loaded - "onscreenreset" + script done
    public AudioClip Music;
    public AudioClip[] MusicList;
    public bool NoAutoPlayMusic;                            // If true - music will not play during PlayMusic comamnd call of the screen, but call will be performed
    public Background3D Background;
    public bool HelperScene;
    public bool DontGenerateHints;

    /// <summary>
    /// Set on each OnEnable and cleared only when GameMaster accepts the report, so a non-helper
    /// screen retries registration every frame until it succeeds.
    /// </summary>
    private bool RegisterMe;                                // Internal state - tell us we need to register screen
    /// <summary>
    /// Holds the ZoomView whose subtree the recursion is currently inside, so every descendant is
    /// filed under that zoom's name; it is reset to null when the recursion leaves the zoom node.
    /// </summary>
    protected ZoomView updateObjectsZoom;                       // This value changes recursivly a temporary zoomview for determining if object is belong to zoom
    /// <summary>
    /// Raised by a successful RegisterCheck and consumed by LoadedReset, which makes the reset run
    /// once per registration.
    /// </summary>
    private bool doLoadedReset;                            // Tells when to perform loaded reset

    // List of all subobects and sorted by zoom attribute
    protected List<ScreenObject> SubObjects = new List<ScreenObject>();
    /// <summary>
    /// Objects outside any zoom go here; objects inside a zoom go into ZoomSubObjects under the
    /// zoom's name. Zooms and SubObjectsByFullName are filled with Dictionary.Add, so a repeated
    /// zoom name or FullName throws and stops the rebuild.
    /// </summary>
    protected List<ScreenObject> ScreenSubObjects = new List<ScreenObject>();
    protected Dictionary<string, List<ScreenObject>> ZoomSubObjects = new Dictionary<string, List<ScreenObject>>();
    protected Dictionary<string, ZoomView> Zooms = new Dictionary<string, ZoomView>();
    protected Dictionary<string, ScreenObject> SubObjectsByFullName = new Dictionary<string, ScreenObject>();

    public string SceneName
    {
        // Also used as the per-screen node name in the save tree, so renaming the GameObject moves
        // its saved data.
        get { return "SCENE_" + name; }
    }

    public static ScreenMaster GetCurrentMainScreen()
    {
        // Returns the first non-helper screen in the array FindObjectsOfType gives back; null when
        // every found screen is a helper or none are found.
        var allScreens = FindObjectsOfType(typeof(ScreenMaster)) as ScreenMaster[];
        foreach (var screen in allScreens)
        {
            if (!screen.HelperScene)
            {
                return screen;
            }
        }

        return null;
    }

    public static AudioClip GetMusic(string musicName)
    {
        // For each screen, Music is tried before MusicList, and the first exact, case-sensitive
        // name match across all screens wins.
        var allScreens = FindObjectsOfType(typeof(ScreenMaster)) as ScreenMaster[];
        foreach (var screen in allScreens)
        {
            if (screen.Music != null && screen.Music.name == musicName)
            {
                return screen.Music;
            }
            foreach (var music in screen.MusicList)
            {
                if (music.name == musicName)
                {
                    return music;
                }
            }
        }

        return null;
    }

    void Awake()
    {
        // The tables are filled in Awake, before Start passes this screen to the script compiler.
        UpdateObjects(transform);
    }

    void Start()
    {
        // Compile scripts
        CompileScripts();
    }

    public void CompileScripts()
    {
        if (ScreenScript != null)
        {
            var compiler = new GameCommands.Compiler();
            compiler.Compile(ScreenScript.text, this);
        }
    }

    public void ReimportStates()
    {
        // Rebuilding first means objects added since Awake also reimport their states.
        UpdateObjects(transform);

        foreach (ScreenObject obj in SubObjects)
        {
            obj.ImportStatesFromScript();
        }
    }

    public void RefreshSprites()
    {
        RefreshSprites(transform);
    }

    /// <summary>
    /// Depth-first walk that refreshes every Sprite component on every node, including several on
    /// one GameObject.
    /// </summary>
    public static void RefreshSprites(Transform tr)
    {
        var sprites = tr.GetComponents<Sprite>();
        foreach (var s in sprites)
        {
            s.UpdateTexture(false);
        }
        
        foreach (Transform child in tr)
        {
            RefreshSprites(child);
        }
    }

    void UpdateObjects(Transform tr)
    {
        // All five tables and the zoom tracker are cleared so a rebuild starts from empty; leaving
        // old keys in place would make the Add calls throw on the second pass.
        SubObjects.Clear();
        ScreenSubObjects.Clear();
        ZoomSubObjects.Clear();
        Zooms.Clear();
        SubObjectsByFullName.Clear();
        updateObjectsZoom = null;

        UpdateObjectsRecursion(tr);
    }

    public void UpdateScreenObjects()
    {
        UpdateObjects(transform);
    }

    void UpdateObjectsRecursion(Transform tr)
    {
        var obj = tr.GetComponent<ScreenObject>();

        // Check for zoomview component
        ZoomView zoom = obj as ZoomView;
        // Marks that this node opened the zoom scope, so only this node closes it after its
        // children are visited.
        bool wereEnable = false;
        if (zoom != null)
        {
            // Nesting is only logged: the inner zoom replaces the outer one, and when the inner
            // subtree ends the tracker becomes null, so later siblings of the outer zoom are filed
            // under ScreenSubObjects.
            if (updateObjectsZoom != null)
            {
                Debug.LogError("Nested zoom views, object " + zoom.name, zoom);
            }
            updateObjectsZoom = zoom;
            wereEnable = true;

            // The tracker is set before the object is filed below, so a ZoomView is listed inside
            // its own zoom's list.
            Zooms.Add(zoom.name, zoom);
        }

        // Do real work
        if (obj != null)
        {
            obj.RecheckSprites();
            SubObjects.Add(obj);

            SubObjectsByFullName.Add(obj.FullName, obj);

            if (updateObjectsZoom != null)
            {
                List<ScreenObject> l;
                // The per-zoom list is created the first time an object is filed under that zoom.
                if (!ZoomSubObjects.TryGetValue(updateObjectsZoom.name, out l))
                {
                    l = new List<ScreenObject>();
                    ZoomSubObjects.Add(updateObjectsZoom.name, l);
                }

                l.Add(obj);
            }
            else
            {
                ScreenSubObjects.Add(obj);
            }
        }

        // Search sub-objects
        foreach (Transform child in tr)
        {
            UpdateObjectsRecursion(child);
        }

        // Clean-up
        if (wereEnable)
        {
            updateObjectsZoom = null;
        }
    }

    void ResetObjects()
    {
        // Call reset
        GameCommands.EnableObject.DisableFade = true;
        // Both static DisableFade flags stay true for the whole reset and load pass, and every
        // object is reset before any object gets OnScreenLoad.
        GameCommands.SpriteControll.DisableFade = true;
        foreach (ScreenObject obj in SubObjects)
        {
            obj.OnScreenReset();
        }
        // Call initial
        foreach (ScreenObject obj in SubObjects)
        {
            obj.OnScreenLoad();
        }
        GameCommands.EnableObject.DisableFade = false;
        GameCommands.SpriteControll.DisableFade = false;
    }

    /// <summary>
    /// Does nothing unless a registration has raised the flag; lowering it at the end keeps the
    /// reset from repeating on later frames.
    /// </summary>
    public void LoadedReset()
    {
        // Check doLoadedReset flag
        if (doLoadedReset)
        {
            // Play music
            if (Music != null && !NoAutoPlayMusic)
            {
                MusicManager.PlayMusic(Music);
            }

            // Reset
            ResetObjects();
            doLoadedReset = false;
        }
    }

    public void RegisterCheck()
    {
        // A false result leaves RegisterMe set, so Update calls this again on the next frame.
        if (GameMaster.ReportSceneLoaded(this))
        {
            RegisterMe = false;
            doLoadedReset = true;
        }
    }

    public void Update()
    {
        // The reset check comes before the registration check, so the reset runs on the frame
        // after registration succeeds, not the same frame.
        if (doLoadedReset)
        {
            LoadedReset();
        }

        // Helper screens never register, so Update never resets them and OnDisable skips reporting
        // them.
        if (RegisterMe && !HelperScene)
        {
            RegisterCheck();
        }
    }

    void OnEnable()
    {
        RegisterMe = true;
    }

    void OnDisable()
    {
        // Don't bother with helper scenes
        if (!HelperScene)
        {
            GameMaster.ReportSceneDestroyed(this);
        }
    }

    public void UpdateSave(XMLNode rootSave)
    {
        // Save layout is SCENES, then the SCENE_ node for this screen holding a SceneID with the
        // loaded level name, and each object writes its own data into that same node.
        XMLNode rnode = rootSave.FindOrCreateNode("SCENES");
        // Rewrite node
        XMLNode node = rnode.FindOrCreateNode(SceneName);
        XMLNode sceneNode = node.FindOrCreateNode("SceneID");
        sceneNode.Content = Application.loadedLevelName;
        // Update all subobjects
        foreach (ScreenObject obj in SubObjects)
        {
            obj.OnScreenSave(node);
        }
    }

    // Use only in editor! This thing is bloody slow!
    public bool CheckUnusedSprites()
    {
        // Check for atlas
        if (SourceAtlas == null)
        {
            Debug.LogError("Source atlas is null!");
            return false;
        }
        // Gather all sprite references from the atlas
        List<PackedTexture> allSprites = new List<PackedTexture>();
        foreach (var sheet in SourceAtlas.AllSheets)
        {
            allSprites.AddRange(sheet.ContainedTextures);
        }
        // Go through the screen
        CheckSpritesAgainstAtlas(allSprites, transform);

        // If no unused sprites found return true
        if (allSprites.Count <= 0)
        {
            return true;
        }

        // Otherwise report unused sprites and fail
        foreach (var sprite in allSprites)
        {
            Debug.LogWarning("Unused sprite in atlas: " + sprite.name);
        }

        return false;
    }

    protected void CheckSpritesAgainstAtlas(List<PackedTexture> sprites, Transform trans)
    {
        var spriteObj = trans.GetComponent<Sprite>();
        if (spriteObj != null && spriteObj.spriteTexture != null)
        {
            // Remove drops one matching entry per Sprite found, and a texture not in the list is
            // ignored.
            sprites.Remove(spriteObj.spriteTexture);
        }

        foreach (Transform child in trans)
        {
            CheckSpritesAgainstAtlas(sprites, child);
        }
    }

    public bool CheckCursorsAndNames()
    {
        // Tables are rebuilt first so the check sees the current hierarchy; only objects with
        // clickables are examined, and the method returns true in every case.
        UpdateObjects(transform);

        foreach (ScreenObject obj in SubObjects)
        {
            if (!obj.HasClickable)
                continue;

            // First check cursors
            if (obj.CursorType == MouseCursor.MouseCursorType.Generic)
            {
                Debug.LogWarning("Object " + obj.FullName + " uses generic mouse cursor!", obj);
            }

            // Check for empty NameID, allow pickable items and special case transitions
            if (!string.IsNullOrEmpty(obj.NameID))
            {
                continue;
            }
            PickableItem item = obj as PickableItem;
            if (item != null)
            {
                continue;
            }
            Transition tr = obj as Transition;
            if (tr != null)
            {
                continue;
            }
            // Special case for triggers
            HOTrigger htrigger = obj as HOTrigger;
            if (htrigger != null)
            {
                continue;
            }

            Debug.LogWarning("Object " + obj.FullName + " contains clickable sprites, but doesn't have name set!", obj);
        }       

        return true;
    }

    public ScreenObject FindObjectByFullName(string fullname)
    {
        ScreenObject rez;
        if (SubObjectsByFullName.TryGetValue(fullname, out rez))
        {
            return rez;
        }

        return null;
    }

    /// <summary>
    /// Scans objects in depth-first order and returns the first match: a Transition whose
    /// TransitionScene equals location, or a clickable object whose OnClick ChangeLocation command
    /// targets it. With validOnly, objects inactive in the hierarchy are skipped.
    /// </summary>
    public ScreenObject FindTransitionTrigger(string location, bool validOnly)
    {
        // First search all clickables
        foreach (ScreenObject obj in SubObjects)
        {
            if (validOnly && !obj.gameObject.activeInHierarchy)
            {
                continue;
            }

            // If we upcast to transition with proper location then we are done
            Transition tr = obj as Transition;
            if (tr != null && tr.TransitionScene == location)
            {
                return tr;
            }

            // Otherwise we need to chech commands
            if (obj.HasClickable && obj.CustomScript != null)
            {
                var comm = obj.CustomScript.GetCommand("OnClick", typeof(GameCommands.ChangeLocation));
                if (comm != null)
                {
                    var changeLoc = comm as GameCommands.ChangeLocation;
                    if (changeLoc.SceneName == location)
                    {
                        return obj;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// An unknown zoom name logs an error and returns null instead of searching.
    /// </summary>
    public ScreenObject FindZoomTrigger(string name, bool validOnly)
    {
        ZoomView view;
        if (Zooms.TryGetValue(name, out view))
        {
            return FindZoomTrigger(view, validOnly);
        }

        Debug.LogError(name + " is not a valid name for the zoomview");
        return null;
    }

    protected ScreenObject FindZoomTrigger(ZoomView zoomView, bool validOnly)
    {
        // First search all clickables
        foreach (ScreenObject obj in SubObjects)
        {
            if (validOnly && !obj.gameObject.activeInHierarchy)
            {
                continue;
            }

            // If we upcast to transition with proper location then we are done
            ZoomTrigger tr = obj as ZoomTrigger;
            if (tr != null && tr.Zoom == zoomView)
            {
                return tr;
            }

            // Otherwise we need to chech commands
            if (obj.HasClickable && obj.CustomScript != null)
            {
                // Every OpenZoom command in the script is checked, and the first one targeting
                // this zoom makes the object the trigger.
                var comOpenZoom = obj.CustomScript.GetAllCommands<GameCommands.OpenZoom>();
                foreach (var c in comOpenZoom)
                {
                    if (c.Zoom == zoomView)
                    {
                        return obj;
                    }
                }
            }
        }

        return null;
    }

    public List<ZoomView> GetAllZoomViews()
    {
        // Order follows the dictionary's enumeration, not the hierarchy.
        List<ZoomView> all = new List<ZoomView>();

        foreach (var pair in Zooms)
        {
            all.Add(pair.Value);
        }

        return all;
    }

    // This can't really detect if same vertices are shared, but these cases would be caught visually
    // Fixing them is trivial anyway
    public void SpriteVerticesCheck()
    {
        // Compares every pair once, so ten sprites give 45 pairs and each pair runs up to six
        // checks.
        var sprites = Utils.SearchAllObjects<Sprite>(transform);

        int bugs = 0;

        for (int i = 0; i < sprites.Count; ++i)
        {
            var first = sprites[i];
            var ff = first.GetComponent<MeshFilter>();

            for (int j = i + 1; j < sprites.Count; ++j)
            {
                var second = sprites[j];
                if (first.Vertices == second.Vertices)
                {
                    Debug.LogError(first.name + " is sharing vertices with " + second.name, first);
                    bugs++;
                }

                if (first.UVs == second.UVs)
                {
                    Debug.LogError(first.name + " is sharing uvs with " + second.name, first);
                    bugs++;
                }

                if (first.VertexColors == second.VertexColors)
                {
                    Debug.LogError(first.name + " is sharing colors with " + second.name, first);
                    bugs++;
                }

                // The null test keeps two sprites that both lack a renderer from being counted.
                if (first.meshRenderer == second.meshRenderer && first.meshRenderer != null)
                {
                    Debug.LogError(first.name + " is sharing renderer with " + second.name, first);
                    bugs++;
                }

                // The filter and mesh checks run only when the first sprite has a MeshFilter, and
                // the shared-mesh check also needs one on the second.
                if (ff != null)
                {
                    var sf = second.GetComponent<MeshFilter>();
                    if (ff == sf)
                    {
                        Debug.LogError(first.name + " is sharing meshfilter with " + second.name, first);
                        bugs++;
                    }
                    if (sf != null && ff.sharedMesh == sf.sharedMesh)
                    {
                        Debug.LogError(first.name + " is sharing mesh with " + second.name, first);
                        bugs++;
                    }
                }
            }
        }

        // Each failed check adds one, so a single pair can contribute up to six to the count.
        Debug.Log(string.Format("Test finished bugs {0} in {1} total sprites", bugs, sprites.Count));
    }
}
