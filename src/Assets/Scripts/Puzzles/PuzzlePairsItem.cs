/*
 * Represents one clickable item of a pairs puzzle. A click is passed to PairMaster, which decides
 * matches, while the Found and Select setters show or hide the overlay sprites and recolor the
 * child SpriteColorizer.
 */
using UnityEngine;

public class PuzzlePairsItem : ScreenObject {
    public Sprite FoundSprite;
    public Sprite SelectedSprite;
    public Sprite StandardSprite;
    public PuzzlePairsItem OppositeItem;
    public string FoundTextID;
    public string PairAccessTextID;

    public Color FoundColorText = new Color(1, 1,
                                            1);

    protected bool _found;

    public bool Found {
        get { return _found; }
        set {
            _found = value;
            if (FoundSprite != null) FoundSprite.Hidden = !Found;
            if (StandardSprite != null) {
                // A found item's standard sprite is tinted black, and clearing Found restores
                // white.
                StandardSprite.SpriteColor = value ? Color.black : Color.white;
            }
            if (colorizer != null) {
                colorizer.SpriteColor = Found
                    ? FoundColorText
                    : NotFoundText;
            }

        }
    }

    protected bool _select;

    protected Color NotFoundText = new Color(1, 1, 1);

    protected Color SelectedText = new Color(1,
                                             1,
                                             1);

    private SpriteColorizer colorizer;

    public bool Select {
        get { return _select; }
        set {
            _select = value;
            if (SelectedSprite != null) {
                SelectedSprite.Hidden = !value;
            }
            if (colorizer != null) {
                colorizer.SpriteColor = value ? SelectedText : NotFoundText;
            }
        }
    }

    protected override void Awake() {
        base.Awake();
        // The colorizer's authored color is kept as NotFoundText so the setters can restore it
        // later; without a colorizer the color changes in the setters do nothing.
        colorizer = GetComponentInChildren<SpriteColorizer>();
        if (colorizer != null) {
            NotFoundText = colorizer.SpriteColor;
        }
        // Both overlays start hidden until Found or Select shows them.
        if (FoundSprite != null) {
            FoundSprite.Hidden = true;
        }
        if (SelectedSprite != null) {
            SelectedSprite.Hidden = true;
        }
    }

    public PuzzlePairs PairMaster;

    /// <summary>
    /// The sprite and click position are ignored; PairMaster must be assigned or this throws.
    /// </summary>
    public override void OnMouseClick(Sprite sprite, float x, float y) {
        PairMaster.ReportClick(this);
    }
}
