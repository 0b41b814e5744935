using UnityEngine;

/// <summary>
/// A texture packed into a sheet of a TextureAtlas: its size in pixels and where it lies in the sheet.
/// </summary>
public class PackedTexture : ScriptableObject
{
    [SerializeField]
    protected int _width;
    [SerializeField]
    protected int _height;
    [SerializeField]
    protected AtlasSheet _sheet;

    //UVs in the sheet: pixels while the sheet packs the texture, then normalized to 0..1
    public float u0;
    public float u1;
    public float v0;
    public float v1;

    public int Width
    {
        get { return _width; }
        private set { _width = value; }
    }

    public int Height
    {
        get { return _height; }
        private set { _height = value; }
    }

    public AtlasSheet Sheet
    {
        get { return _sheet; }
        set { _sheet = value; }
    }

    /// <summary>
    /// Pixels (rows bottom-up) waiting to be copied into a sheet; null once packed
    /// </summary>
    public Color[] sourcePixels { get; set; }

    /// <summary>
    /// Half a pixel of the sheet, in UV units
    /// </summary>
    public float PixelUCorrection
    {
        get { return _sheet != null ? _sheet.PixelUCorrection : 0f; }
    }

    public float PixelVCorrection
    {
        get { return _sheet != null ? _sheet.PixelVCorrection : 0f; }
    }

    public static PackedTexture Create(int width, int height, Color[] pixels)
    {
        PackedTexture tex = PackedTexture.CreateInstance<PackedTexture>();
        tex.Width = width;
        tex.Height = height;
        tex.sourcePixels = pixels;
        return tex;
    }

    /// <summary>
    /// Takes over the place of the source texture in its sheet: size, sheet and UVs
    /// </summary>
    public void CloneDataFrom(PackedTexture src)
    {
        Width = src.Width;
        Height = src.Height;
        Sheet = src.Sheet;
        u0 = src.u0;
        u1 = src.u1;
        v0 = src.v0;
        v1 = src.v1;
    }
}
