// The host's object builders: the stand-ins of the editor work that made the game's prefabs and scenes.
// Coordinates are world pixels (origin bottom left, 1706 x 960, as SceneCamera sets its cameras up);
// a sprite is placed by its top-left corner and reaches right and down, as Sprite.ResetVertices lays it out.
using System.Reflection;
using UnityEngine;

public static class Builders
{
    /// <summary>The blank placeholder texture (Resources/Textures/Black.png) every built sprite shows.</summary>
    public static Texture2D BlackTexture
    {
        get { return Resources.Load("Textures/Black", typeof(Texture2D)) as Texture2D; }
    }

    /// <summary>A plain GameObject under parent (null: a root), at world position (x, y, z).</summary>
    public static GameObject Node(string name, Transform parent, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    /// <summary>A sprite made with the game's own factory, top-left corner at (x, y).</summary>
    public static Sprite AddSprite(string name, Transform parent, float x, float y, float w, float h, bool clickable = false, float z = 0)
    {
        Sprite spr = Sprite.CreateFromTexture(BlackTexture, new Vector3(x, y, z), w, h);
        spr.name = name;
        spr.IsClickable = clickable;
        if (parent != null) spr.transform.parent = parent;
        return spr;
    }

    /// <summary>A GameObject carrying the ScreenObject class T, under parent.</summary>
    public static T AddObject<T>(string name, Transform parent, float x = 0, float y = 0, float z = 0) where T : Component
    {
        return Node(name, parent, x, y, z).AddComponent<T>();
    }

    /// <summary>A ScreenObject T with one sprite of its own (clickable or not) covering (x, y, w, h).</summary>
    public static T AddSpriteObject<T>(string name, Transform parent, float x, float y, float w, float h, bool clickable, float z = 0) where T : ScreenObject
    {
        T so = AddObject<T>(name, parent, x, y, z);
        AddSprite(name + "_sprite", so.transform, x, y, w, h, clickable, z);
        return so;
    }

    /// <summary>A ScreenText set up as the editor sets one up (ScreenText.Reset makes its "text" TextMesh child).</summary>
    public static ScreenText AddText(ScreenText text)
    {
        typeof(ScreenText).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(text, null);
        return text;
    }

    public static ScreenText AddText(string name, Transform parent, float x, float y, float z = 0)
    {
        return AddText(AddObject<ScreenText>(name, parent, x, y, z));
    }

    /// <summary>A ScreenButton (or subclass) as ScreenButton.Awake looks it up: sub-objects normal/hover/press
    /// and the clickable sprite "clickable_area", with a label ScreenText.</summary>
    public static T AddButton<T>(string name, Transform parent, float x, float y, float w = 120, float h = 40, float z = 0) where T : ScreenButton
    {
        T b = AddObject<T>(name, parent, x, y, z);
        foreach (string look in new string[] { "normal", "hover", "press" })
        {
            AddSpriteObject<ScreenObject>(look, b.transform, x, y, w, h, false, z + 0.1f);
        }
        AddSprite("clickable_area", b.transform, x, y, w, h, true, z);
        AddText("label", b.transform, x, y, z - 0.1f);
        return b;
    }

    public static ScreenButton AddButton(string name, Transform parent, float x, float y, float w = 120, float h = 40, float z = 0)
    {
        return AddButton<ScreenButton>(name, parent, x, y, w, h, z);
    }

    /// <summary>A ToggleButton as ToggleButton.Awake looks it up: sprites On, Off and hover, which it swaps
    /// on hover, and a clickable_area sprite that stays under the mouse meanwhile.</summary>
    public static ToggleButton AddToggle(string name, Transform parent, float x, float y, float w = 40, float h = 40, float z = 0)
    {
        ToggleButton t = AddObject<ToggleButton>(name, parent, x, y, z);
        AddSprite("On", t.transform, x, y, w, h, false, z + 0.1f);
        AddSprite("Off", t.transform, x, y, w, h, false, z + 0.1f);
        AddSprite("hover", t.transform, x, y, w, h, false, z + 0.1f);
        AddSprite("clickable_area", t.transform, x, y, w, h, true, z);
        return t;
    }

    /// <summary>A Slider with its SliderKnob (normal/hover), slide area and Left/Right buttons.</summary>
    public static Slider AddSlider(string name, Transform parent, float x, float y, float z = 0)
    {
        Slider s = AddObject<Slider>(name, parent, x, y, z);
        s.SlideArea = AddSprite("slidearea", s.transform, x + 50, y, 200, 30, true, z + 0.1f);
        s.Knob = AddSpriteObject<SliderKnob>("knob", s.transform, x + 50, y, 20, 30, true, z);
        s.Knob.SlideArea = s.SlideArea;
        AddSpriteObject<ScreenObject>("normal", s.Knob.transform, x + 50, y, 20, 30, false, z + 0.05f);
        AddSpriteObject<ScreenObject>("hover", s.Knob.transform, x + 50, y, 20, 30, false, z + 0.05f);
        s.Left = AddButton("left", s.transform, x, y, 40, 30, z);
        s.Right = AddButton("right", s.transform, x + 260, y, 40, 30, z);
        return s;
    }

    /// <summary>What the editor stored for a prefab's ScreenObjects: their sprite and sub-object lists
    /// (ScreenObject.Reset), and the interaction priority given to a dialogue's sprites.</summary>
    public static void Serialize(Transform root)
    {
        foreach (ScreenObject so in root.GetComponentsInChildren<ScreenObject>(true))
        {
            so.RecheckSprites();
        }
    }

    /// <summary>Gives a dialogue and all it holds the priority SpriteManager asks of sprites while a GUI window is open.</summary>
    public static void SetPriority(ScreenObject so, int priority)
    {
        so.RecheckSprites();
        so.InteractionPriority = priority;
    }
}
