/*
 * Represents one square sheet of a TextureAtlas and packs textures into it with free-rectangle bin
 * packing. Create calls Init, which sizes the sheet from the atlas MaxSize, clears a transparent
 * texture and records one empty bin covering the whole sheet. Pack picks the best-fitting bin,
 * places the texture there, splits the bin into leftover bins, then copies the pixels and
 * normalizes the UVs. Pixel writes reach the GPU only when Apply is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class AtlasSheet : ScriptableObject
{
    [SerializeField]
    protected int _width;
    [SerializeField]
    protected int _height;

    public Material SheetMaterial;
    public Texture2D SheetTexture;
    [SerializeField]
    protected TextureAtlas  _atlas;
    [SerializeField]
    public List<PackedTexture> ContainedTextures = new List<PackedTexture>();
    [SerializeField]
    protected List<EmptyBin> emptyBins = new List<EmptyBin>();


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

    /// <summary>
    /// This is half a texel in UV units, for example 0.5 / 1024 ≈ 0.00049 on a 1024-wide sheet.
    /// </summary>
    public float PixelUCorrection
    {
        get { return 0.5f / _width; }
    }

    public float PixelVCorrection
    {
        get { return 0.5f / _height; }
    }

    public TextureAtlas Atlas
    {
        get { return _atlas; }
        private set { _atlas = value; }
    }

    public static AtlasSheet Create(TextureAtlas boss, int index)
    {
        AtlasSheet newsheet = AtlasSheet.CreateInstance<AtlasSheet>();
        newsheet.Init(boss, index);
        return newsheet;
    }

    public void SetToNewAtlas(TextureAtlas atlas)
    {
        Atlas = atlas;
    }

    protected void Init(TextureAtlas boss, int index)
    {
        Debug.Log("Creating sprite sheet " + index);

        Atlas = boss;
        int size = boss.MaxSize;
        Width = size;
        Height = size;

        // Every later bin is split from this one rectangle covering the whole sheet.
        emptyBins.Add(new EmptyBin(0, 0, size, size));
        SheetTexture = new Texture2D(Width, Height, TextureFormat.ARGB32, false);
        // Every pixel is set to transparent black so that unpacked areas stay transparent.
        for (int x = 0; x < size; x++)
        {
            for (int y = 0; y < size; y++)
            {
                SheetTexture.SetPixel(x, y, new Color(0f, 0f, 0f, 0f));
            }
        }

        SheetTexture.wrapMode = TextureWrapMode.Clamp;
        SheetTexture.name = boss.name + index;

        name = SheetTexture.name;
    }


    public bool Pack(PackedTexture tex, bool aplyChanges = false)
    {
        //find bin
        EmptyBin selectbin = null;
        // Any bin FillTest rejects returns -1, and the strict > comparison keeps such a bin from
        // being chosen.
        float selectedbinvalue = -1f;

        foreach (EmptyBin bin in emptyBins)
        {
            // Padding is added for the fit test and the split only, so the UV rectangle below
            // excludes it.
            float checkbin = bin.FillTest(tex.Width + Atlas.Padding, tex.Height + Atlas.Padding);
            if (checkbin > selectedbinvalue)
            {
                selectbin = bin;
                selectedbinvalue = checkbin;
            }
        }

        if (selectbin != null)
        {
            // These are pixel coordinates at this point, and CopyTexture later turns them into
            // 0..1 UVs.
            tex.u0 = selectbin.X;
            tex.u1 = selectbin.X + tex.Width;
            tex.v0 = selectbin.Y;
            tex.v1 = selectbin.Y + tex.Height;

            tex.Sheet = this;

            emptyBins.Remove(selectbin);
            emptyBins.AddRange(selectbin.Fill(tex.Width + Atlas.Padding, tex.Height + Atlas.Padding));
            CopyTexture(tex, false);
            return true;
        }
        return false;
    }

    protected void CopyTexture(PackedTexture tex, bool applyChanges = false)
    {
        // This must run before normalization because it uses u0 and v0 as integer pixel offsets.
        SheetTexture.SetPixels((int)tex.u0, (int)tex.v0, tex.Width, tex.Height, tex.sourcePixels);
        
        //normalize uv
        tex.u0 /= Width;
        tex.u1 /= Width;

        tex.v0 /= Height;
        tex.v1 /= Height;
        
        tex.sourcePixels = null;

        ContainedTextures.Add(tex);
    }

    /// <summary>
    /// The new texture takes over the original's data and list slot, and it is added even when the
    /// removal fails. DestroyImmediate is used in edit mode, where Destroy is not allowed.
    /// </summary>
    public void ReplacePackedTexture(PackedTexture original, PackedTexture newtex)
    {
        if (!ContainedTextures.Remove(original))
        {
            Debug.LogWarning("can't remove texture " + original.name + " from the sheet!");
        }
        newtex.CloneDataFrom(original);
        ContainedTextures.Add(newtex);
        if ((Application.isEditor) && (!Application.isPlaying))
        {
            DestroyImmediate(original);
        }
        else
        {
            Destroy(original);
        }
    }

    public void Apply()
    {
        SheetTexture.Apply();
    }

    /// <summary>
    /// Searches linearly, returns the first match, and returns null when nothing matches.
    /// </summary>
    public PackedTexture FindByName(string name)
    {
        foreach (PackedTexture pt in ContainedTextures)
        {
            if (pt.name == name)
            {
                return pt;
            }
        }

        return null;
    }

    //inner class for bin packing algorithm
    [System.Serializable]
    public class EmptyBin
    {
        public const int minSize = 5;
        public int X;
        public int Y;
        public int Width;
        public int Height;

        /// <summary>
        /// The inverse area is cached so FillTest can multiply, for example a 32x32 texture in a
        /// 64x64 bin gives 1024 / 4096 = 0.25.
        /// </summary>
        public float reversedArea;

        public EmptyBin(int x, int y, int w, int h)
        {
            X = x;
            Y = y;
            Width = w;
            Height = h;
            reversedArea = 1f / (w * h);
        }

        /// <summary>
        /// Returns -1 if the size doesn't fit and float.MaxValue on an exact fit. Otherwise it
        /// returns the fraction of the bin filled, and a higher value is a tighter fit.
        /// </summary>
        public float FillTest(int w, int h)
        {
            if (w > Width || h > Height)
            {
                return -1f;
            }
            if (w == Width && h == Height)
            {
                return float.MaxValue;
            }
            return (w * h) * reversedArea;
        }

        /// <summary>
        /// Splits the bin into a strip beside the placed rectangle and a full-width strip above it.
        /// Leftover strips of minSize or less are dropped, so a 100x100 bin filled with 40x30 gives
        /// (40,0,60,30) and (0,30,100,70).
        /// </summary>
        public List<EmptyBin> Fill(int w, int h)
        {
            List<EmptyBin> newbins = new List<EmptyBin>();
            int wdif = Width - w;
            int hdif = Height - h;

            if (wdif > minSize)
            {
                newbins.Add(new EmptyBin(X + w, Y, wdif, h));
                if (hdif > minSize)
                {
                    newbins.Add(new EmptyBin(X, Y + h, Width, hdif));
                }
            }
            else
            {
                if (hdif > minSize)
                {
                    newbins.Add(new EmptyBin(X, Y + h, Width, hdif));
                }
            }
            return newbins;
        }
    }
}
