/*
 * Packs textures into square sheets of side MaxSize, largest area first, trying each existing
 * sheet in order and opening a new one only when none accepts a texture and the sheet limit allows
 * it. Once all textures are handled, Apply is called on each sheet and each gets its own material
 * with the "Unlit/ColorSprite" shader showing its texture. FindByName then searches the sheets in
 * creation order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Texture sheets (MaxSize x MaxSize) holding packed textures, looked up by name.
/// </summary>
public class TextureAtlas : ScriptableObject
{
    public int MaxSize;
    public int Padding;

    [SerializeField]
    protected List<AtlasSheet> sheets = new List<AtlasSheet>();

    public IEnumerable<AtlasSheet> AllSheets
    {
        get { return sheets; }
    }

    /// <summary>
    /// Packs the textures into as many sheets as needed (maxSheets 0: no limit).
    /// Textures that don't fit are reported and left out.
    /// </summary>
    public static TextureAtlas PackTextures(string name, List<PackedTexture> texs, int maxSize, int maxSheets, int padding)
    {
        TextureAtlas atlas = TextureAtlas.CreateInstance<TextureAtlas>();
        atlas.name = name;
        atlas.MaxSize = maxSize;
        atlas.Padding = padding;

        //biggest first, small ones fill the gaps
        foreach (PackedTexture tex in texs.OrderByDescending(t => t.Width * t.Height))
        {
            // Pack's result is ignored here, so a refused texture is only logged and stays out of
            // the atlas.
            atlas.Pack(tex, maxSheets);
        }

        foreach (AtlasSheet sheet in atlas.sheets)
        {
            sheet.Apply();
            sheet.SheetMaterial = new Material(Shader.Find("Unlit/ColorSprite"));
            sheet.SheetMaterial.mainTexture = sheet.SheetTexture;
        }
        return atlas;
    }

    protected bool Pack(PackedTexture tex, int maxSheets)
    {
        // Padding counts once per axis: with MaxSize 1024 and Padding 2, a 1023 pixel wide texture
        // is refused (1025 > 1024), while 1022 passes.
        if (tex.Width + Padding > MaxSize || tex.Height + Padding > MaxSize)
        {
            Debug.LogError("Texture " + tex.name + " (" + tex.Width + "x" + tex.Height + ") is bigger than the sheets of " + name);
            return false;
        }

        foreach (AtlasSheet sheet in sheets)
        {
            if (sheet.Pack(tex))
            {
                return true;
            }
        }

        // With maxSheets 3 and three sheets that all refused the texture, it is dropped; maxSheets
        // 0 skips this limit.
        if (maxSheets > 0 && sheets.Count >= maxSheets)
        {
            Debug.LogError("Texture " + tex.name + " doesn't fit into the " + maxSheets + " sheets of " + name);
            return false;
        }

        // The new sheet's index is its position in sheets.
        AtlasSheet newsheet = AtlasSheet.Create(this, sheets.Count);
        sheets.Add(newsheet);
        return newsheet.Pack(tex);
    }

    public PackedTexture FindByName(string name)
    {
        // If several sheets hold the same name, the earliest sheet wins.
        foreach (AtlasSheet sheet in sheets)
        {
            PackedTexture pt = sheet.FindByName(name);
            if (pt != null)
            {
                return pt;
            }
        }
        return null;
    }
}
