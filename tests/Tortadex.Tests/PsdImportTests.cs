/*
 * Exercises the PSD importer end to end: each test builds a .psd in memory with the writer at the
 * bottom, saves it under a fresh temp folder, loads it with PSDFile and checks the layer tree, PNG
 * export, textures, atlas packing, scene building and scene update. The constructor resets the
 * engine, points persistentDataPath at that folder and collects Unity log messages so tests can
 * assert on errors; Dispose deletes the folder. Psd writes the header and layer records, Channel
 * encodes each channel raw, with PackBits or with zlib, and I16/I32 write big-endian integers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PSDImport;
using StbImageSharp;
using UnityEngine;
using Xunit;

// PSD import (PSDFile) to PNGs, a TextureAtlas of AtlasSheets and a 2D scene of Sprites under a ScreenMaster.
// The .psd files are built by the small writer at the end (L, Psd): layers are given top first, as in Photoshop's panel.
public class PsdImportTests : IDisposable
{
    /// <summary>
    /// A new folder for each test instance, removed with its contents in Dispose.
    /// </summary>
    private readonly string tmp;
    /// <summary>
    /// Each log message as "LogType: message", so a check for errors only needs the "Error" prefix.
    /// </summary>
    private readonly List<string> log = new List<string>();

    public PsdImportTests()
    {
        Engine.Reset();
        // The "N" format gives 32 hex digits without hyphens, so folder names never clash between
        // tests.
        tmp = Path.Combine(Path.GetTempPath(), "psd-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(tmp);
        Application.persistentDataPath = tmp;
        // The log type comes first, giving lines such as "Error: Wrong signature!" as matched in
        // the refusal test.
        Application.logMessageReceived += (m, s, t) => log.Add(t + ": " + m);
    }

    public void Dispose()
    {
        Directory.Delete(tmp, true);
    }

    [Fact]
    public void PsdFileBecomesPngsAtlasAndSceneOfSprites()
    {
        // Layers top first: key (PackBits) whose alpha is 255 and whose row 0 is 200 in every
        // colour channel, then group shelf holding book, its end marker, and bg (zip).
        string file = Save("room.psd", Psd(64, 48,
            new L("key", 40, 4, 8, 6, comp: 1) { Px = (c, x, y) => (byte)(c == 3 ? 255 : y == 0 ? 200 : 10 * c) },
            new L("shelf", section: 1),
            new L("book", 4, 20, 10, 12),
            new L("", section: 3),
            new L("bg", 0, 0, 64, 48, comp: 2)));

        PSDFile psd = PSDFile.LoadFromFile(file);
        // The group end marker is not a layer of its own; book appears only inside shelf.
        Assert.Equal(new[] { "key", "shelf", "bg" }, psd.Layers.Select(l => l.Name));
        Assert.Equal("book", Assert.Single(psd.Layers[1].Layers).Name);

        string png = Path.Combine(tmp, "png");
        // A group becomes a subfolder, so book is written as shelf/book.png.
        psd.SaveAllLayers(png);
        Assert.True(File.Exists(Path.Combine(png, "bg.png")) && File.Exists(Path.Combine(png, "shelf", "book.png")));
        ImageResult key = ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(png, "key.png")), ColorComponents.RedGreenBlueAlpha);
        Assert.Equal((8, 6), (key.Width, key.Height));
        // PNG rows run top-down: the first pixel is row 0 (200 200 200 255), and offset 4*8*5 is
        // row 5, column 0, where channel c is 10*c, giving 0 10 20 255.
        Assert.Equal(new byte[] { 200, 200, 200, 255, 0, 10, 20, 255 }, key.Data.Take(4).Concat(key.Data.Skip(4 * 8 * 5).Take(4)));

        // All three pixel layers fit on one 128x128 sheet.
        TextureAtlas atlas = psd.ExportToAtlas(128);
        Assert.Single(atlas.AllSheets);
        GameObject root = psd.Create2DScene(atlas);

        Assert.Equal("room", root.name);
        Assert.Same(atlas, root.GetComponent<ScreenMaster>().SourceAtlas);
        Sprite book = root.transform.Find("shelf").Find("book").GetComponent<Sprite>();
        // Packed textures are named "file//group/layer".
        Assert.Same(atlas.FindByName("room//shelf/book"), book.spriteTexture);
        Assert.Equal(("room//shelf/book", 10f, 12f), (book.PSDSourceLayer, book.Width, book.Height));
        // x = left, y = canvas height - top (y up), z = order from the top layer
        Assert.Equal(new Vector3(40, 44, 0), root.transform.Find("key").position);
        // y = 48 - 20 = 28; z counts key 0, shelf 1, book 2, and bg gets 3 because the end marker
        // takes no z.
        Assert.Equal(new Vector3(4, 28, 2), book.transform.position);
        Assert.Equal(new Vector3(0, 48, 3), root.transform.Find("bg").position);
    }

    [Fact]
    public void RawRleAndZipChannelsGiveTheSamePixels()
    {
        // in every 5 bytes of a row 2 differ and 3 repeat, so PackBits writes both kinds of packet
        Func<int, int, int, byte> px = (c, x, y) => (byte)((x % 5 < 2 ? 7 * x : 40 * (x / 5)) + 3 * y + 50 * c);
        // The same pixels stored three ways, plus a PackBits layer at opacity 128 to check that
        // opacity scales alpha.
        string file = Save("pix.psd", Psd(40, 30,
            new L("raw", 0, 0, 40, 30, comp: 0) { Px = px },
            new L("rle", 0, 0, 40, 30, comp: 1) { Px = px },
            new L("zip", 0, 0, 40, 30, comp: 2) { Px = px },
            new L("half", 0, 0, 40, 30, comp: 1) { Px = px, Opacity = 128 }));

        List<Texture2D> textures = PSDFile.LoadFromFile(file).ExportAllLayersToTexture();

        Assert.Equal(new[] { "pix//raw", "pix//rle", "pix//zip", "pix//half" }, textures.Select(t => t.name));
        // Alpha 255 at opacity 128 should come out as round(255 * 128 / 255) = 128.
        foreach (var (tex, opacity) in textures.Zip(new[] { 255, 255, 255, 128 }))
        {
            var expected = new List<string>();
            for (int y = 29; y >= 0; y--) // texture rows run bottom-up
                for (int x = 0; x < 40; x++)
                    expected.Add($"{px(0, x, y)} {px(1, x, y)} {px(2, x, y)} {Math.Round(px(3, x, y) * opacity / 255.0)}");
            Assert.Equal(expected, tex.GetPixels().Select(Bytes));
        }
        // No decoder error may be logged for any of the three compressions.
        Assert.DoesNotContain(log, l => l.StartsWith("Error"));
    }

    [Fact]
    public void GroupsAndNameSuffixesShapeTheScene()
    {
        string file = Save("ui.psd", Psd(100, 80,
            new L("note_ignore", 0, 0, 5, 5),
            new L("junk_ignore", section: 1),
            new L("inner", 1, 1, 5, 5),
            new L("", section: 3),
            new L("Ключ", 2, 2, 4, 4), // the name comes from 'luni': the Pascal name is "????"
            new L("door_pivot", 19, 29, 2, 2),
            new L("door", 10, 20, 10, 20),
            new L("hot_clickable_area", 50, 10, 6, 6),
            new L("exit_area", 70, 10, 6, 6),
            new L("sign_textarea", 30, 60, 20, 8),
            new L("anim_bounds", 60, 40, 16, 16),
            new L("anim", section: 2),
            new L("f1", 62, 42, 4, 4) { Px = (c, x, y) => 255 },
            new L("f2_pivot", 67, 47, 2, 2),
            new L("f2", 66, 46, 6, 6),
            new L("", section: 3),
            new L("bg", 0, 0, 100, 80)));

        PSDFile psd = PSDFile.LoadFromFile(file);
        TextureAtlas atlas = psd.ExportToAtlas(256);
        GameObject root = psd.Create2DScene(atlas);

        // textures only for pixel layers; ignored, area, text, pivot and bounds layers have none
        Assert.Equal(new[] { "ui//anim/f1", "ui//anim/f2", "ui//bg", "ui//door", "ui//Ключ" },
            atlas.AllSheets.SelectMany(s => s.ContainedTextures).Select(t => t.name).OrderBy(n => n, StringComparer.Ordinal));
        // Keyed by name, which needs every sprite name in this scene to be unique.
        var sprites = Utils.SearchAllObjects<Sprite>(root.transform).ToDictionary(s => s.name);
        Assert.Equal(new[] { "anim", "bg", "door", "exit_area", "f1", "f2", "hot_clickable_area", "sign_textarea", "Ключ" },
            Utils.SearchAllObjects<Transform>(root.transform).Skip(1).Select(t => t.name).OrderBy(n => n, StringComparer.Ordinal));

        // areas: sprites with no texture; only clickable_area is clickable
        Assert.Equal((null, true, 6f), (sprites["hot_clickable_area"].spriteTexture, sprites["hot_clickable_area"].IsClickable, sprites["hot_clickable_area"].Width));
        Assert.False(sprites["exit_area"].IsClickable || sprites["sign_textarea"].IsClickable);
        Assert.Null(sprites["sign_textarea"].spriteTexture);

        // the pivot layer's centre (20, 80-30) becomes the door's position; the quad stays where the layer is
        Sprite door = sprites["door"];
        // Only layers with pixels or a special suffix become objects; pivot, bounds and ignored
        // layers do not.
        Assert.Equal(new Vector3(20, 50, 3), door.transform.position); // z 0-1 went to the ignored group and its child
        Assert.Equal(new Vector2(-10, 10), door.Pivot);

        // the bounds layer sizes the group below it: each frame is 16x16 at the bounds' corner, its pixels where they were
        Assert.Equal(new Vector3(60, 40, 8), sprites["f1"].transform.position);
        PackedTexture f1 = sprites["f1"].spriteTexture;
        Assert.Equal((16, 16), (f1.Width, f1.Height));
        // Sheet rows run bottom-up, so at() turns a frame's top-left based (x, y) into an index of
        // the whole sheet.
        Color[] sheet = f1.Sheet.SheetTexture.GetPixels();
        int at(int x, int y) => (int)(f1.v0 * 256 + 15 - y) * 256 + (int)(f1.u0 * 256) + x; // (x, y) from the top-left
        // f1 sits 2 px right of and below the bounds' corner (62-60, 42-40) and is 4 px wide, so
        // alpha is 1 at x 2..5 and 0 at x 1 and 6.
        Assert.Equal(new[] { 0f, 1f, 1f, 0f }, new[] { sheet[at(1, 2)].a, sheet[at(2, 2)].a, sheet[at(5, 5)].a, sheet[at(6, 5)].a });
        Assert.Equal((16f, 16f), (sprites["f2"].Width, sprites["f2"].Height));
        // The pivot's centre is (67 + 1, 80 - (47 + 1)) = (68, 32).
        Assert.Equal(new Vector3(68, 32, 9), sprites["f2"].transform.position); // a pivot inside the sized group
        // ... and no layer past it
        Assert.Equal((100f, 80f, new Vector3(0, 80, 10)), (sprites["bg"].Width, sprites["bg"].Height, sprites["bg"].transform.position));
    }

    [Fact]
    public void AtlasStartsNewSheetsWhenFullAndNormalizesUVs()
    {
        // Every pixel of row y is 30*y + c, so sheet rows can be traced back to layer rows.
        Func<int, int, int, byte> px = (c, x, y) => (byte)(c == 3 ? 255 : 30 * y + c);
        string file = Save("atl.psd", Psd(64, 64,
            new L("a", 0, 0, 20, 20), new L("b", 20, 0, 20, 20), new L("c", 40, 0, 20, 20),
            new L("wide", 0, 30, 12, 8), new L("small", 0, 40, 8, 8) { Px = px }));
        PSDFile psd = PSDFile.LoadFromFile(file);

        // 32x32 sheets: a 20x20 layer plus one pixel of padding leaves no room for a second one
        // beside or above it.
        TextureAtlas atlas = psd.ExportToAtlas(32);

        // biggest first: each 20x20 (21x21 with padding) needs a sheet of its own; the small ones fill the gaps of the first
        AtlasSheet[] sheets = atlas.AllSheets.ToArray();
        // Sheets are named after the file with a running index.
        Assert.Equal(new[] { "atl0", "atl1", "atl2" }, sheets.Select(s => s.name));
        Assert.Equal(new[] { 0, 1, 2, 0, 0 }, new[] { "a", "b", "c", "wide", "small" }.Select(n => Array.IndexOf(sheets, atlas.FindByName("atl//" + n).Sheet)));
        PackedTexture a = atlas.FindByName("atl//a"), wide = atlas.FindByName("atl//wide"), small = atlas.FindByName("atl//small");
        Assert.Equal((0f, 20 / 32f, 0f, 20 / 32f), (a.u0, a.u1, a.v0, a.v1));
        // wide is placed above a's 21 padded rows: v0 = 21/32, v1 = (21 + 8)/32.
        Assert.Equal((0f, 12 / 32f, 21 / 32f, 29 / 32f), (wide.u0, wide.u1, wide.v0, wide.v1));
        // small follows wide's 12 px plus one of padding: u0 = 13/32.
        Assert.Equal((13 / 32f, 21 / 32f, 21 / 32f, 29 / 32f), (small.u0, small.u1, small.v0, small.v1));
        Color[] sheet = sheets[0].SheetTexture.GetPixels();
        // Sheet row 21 + y, column 13 holds small's row 7 - y, since the sheet is stored
        // bottom-up.
        Assert.Equal(Enumerable.Range(0, 8).Select(y => $"{30 * (7 - y)} {30 * (7 - y) + 1} {30 * (7 - y) + 2} 255"),
            Enumerable.Range(21, 8).Select(y => Bytes(sheet[y * 32 + 13]))); // bottom row first

        // a limit on sheets leaves the rest out, with an error
        TextureAtlas two = psd.ExportToAtlas(32, 2);
        // With two sheets c has nowhere to go, so only four of the five layers are found.
        Assert.Equal(2, two.AllSheets.Count());
        Assert.Contains(log, l => l.StartsWith("Error") && l.Contains("doesn't fit into the 2 sheets of atl"));
        Assert.Equal(4, new[] { "a", "b", "c", "wide", "small" }.Count(n => two.FindByName("atl//" + n) != null));
    }

    [Fact]
    public void UpdateSceneMovesAndResizesSpritesExceptWhereMarked()
    {
        // The new version keeps the file name "scene" so its texture names match the first
        // scene's.
        Directory.CreateDirectory(Path.Combine(tmp, "v2"));
        PSDFile v1 = PSDFile.LoadFromFile(Save("scene.psd", Psd(100, 100,
            new L("a", 10, 10, 10, 10), new L("b", 30, 10, 10, 10), new L("c", 50, 10, 10, 10), new L("d", 70, 10, 10, 10))));
        GameObject root = v1.Create2DScene(v1.ExportToAtlas(64));
        Sprite Get(string n) => root.transform.Find(n).GetComponent<Sprite>();
        Sprite b = Get("b"), c = Get("c"), d = Get("d");
        // KeepSize keeps 10x10 even though the layer grows.
        b.KeepSize = true;
        // KeepPivotPosition keeps the old position even though the layer moves.
        c.KeepPivotPosition = true;
        // IgnoreOnUpdate leaves this sprite and its texture untouched by UpdateScene.
        d.IgnoreOnUpdate = true;
        PackedTexture oldD = d.spriteTexture;

        // every layer moves 5 down and grows to 12x14; "e" is new
        PSDFile v2 = PSDFile.LoadFromFile(Save("v2/scene.psd", Psd(100, 100,
            new L("a", 10, 15, 12, 14), new L("b", 30, 15, 12, 14), new L("c", 50, 15, 12, 14), new L("d", 70, 15, 12, 14),
            new L("e", 0, 50, 5, 5))));
        TextureAtlas atlas2 = v2.ExportToAtlas(64);
        v2.UpdateScene(root, atlas2);

        // "new" means the sprite now uses the texture from the second atlas.
        string State(Sprite s) => $"{s.transform.position} {s.Width}x{s.Height} {(s.spriteTexture == atlas2.FindByName("scene//" + s.name) ? "new" : "old")}";
        // y = 100 - 15 = 85 after the layer moved from top 10 to top 15.
        Assert.Equal($"{new Vector3(10, 85, 0)} 12x14 new", State(Get("a")));
        Assert.Equal($"{new Vector3(30, 85, 1)} 10x10 new", State(b));
        Assert.Equal($"{new Vector3(50, 90, 2)} 12x14 new", State(c));
        Assert.Equal($"{new Vector3(70, 90, 3)} 10x10 old", State(d));
        Assert.Same(oldD, d.spriteTexture);
        // the ignored sprite is left alone, so layer "d" gets a sprite of its own, as does the new layer "e"
        var all = Utils.SearchAllObjects<Sprite>(root.transform);
        Assert.Equal(new[] { $"{new Vector3(70, 85, 3)} 12x14 new" }, all.Where(s => s.name == "d" && s != d).Select(State));
        Assert.Equal(new[] { $"{new Vector3(0, 50, 4)} 5x5 new" }, all.Where(s => s.name == "e").Select(State));
        // a, b, c, the ignored d, the new d and e.
        Assert.Equal(6, all.Count);
    }

    [Fact]
    public void FilesThatAreNotEightBitRgbPsdAreRefused()
    {
        // A PNG signature, a 16-bit RGB file and a mode 4 file, each with the one error it should
        // log.
        var cases = new (byte[] bytes, string message)[]
        {
            (new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 0 }, "Wrong signature!"),
            (Psd(8, 8, new[] { new L("x", 0, 0, 8, 8) }, depth: 16), "Unsupported bit depth of 16"),
            (Psd(8, 8, new[] { new L("x", 0, 0, 8, 8) }, mode: 4), "Unsupported colorMode 4"), // CMYK
        };
        foreach (var (bytes, message) in cases)
        {
            log.Clear();
            // Refusal returns null and logs exactly that message, nothing else.
            Assert.Null(PSDFile.LoadFromFile(Save("bad.psd", bytes)));
            Assert.Equal(new[] { "Error: " + message }, log);
        }
    }

    [Fact]
    public void ReadOnlyFileIsOpenedForReading()
    {
        string file = Save("ro.psd", Psd(8, 8, new L("x", 0, 0, 8, 8)));
        // Opening must not need write access to the file.
        File.SetAttributes(file, FileAttributes.ReadOnly);
        Assert.NotNull(PSDFile.LoadFromFile(file));
        Assert.Empty(log);
        // Clears the attribute again so Dispose can delete the folder.
        File.SetAttributes(file, FileAttributes.Normal);
    }

    private string Save(string name, byte[] bytes)
    {
        string path = Path.Combine(tmp, name);
        File.WriteAllBytes(path, bytes);
        return path;
    }

    private static string Bytes(Color c)
    {
        // Turns float channels back to 0-255 integers in the form the expected strings use.
        return string.Join(" ", new[] { c.r, c.g, c.b, c.a }.Select(v => Math.Round(v * 255)));
    }

    // ---- a minimal .psd writer: 8BPS header, layer records (name, luni, lsct), RGBA channels raw (0), PackBits (1) or zip (2)

    private sealed class L
    {
        public string Name;
        public int X, Y, W, H, Comp, Section; // Section: 1 or 2 group start, 3 group end
        public byte Opacity = 255;
        /// <summary>
        /// Default pixels: alpha 255 and a gradient in x, y and channel, wrapped by the byte cast.
        /// </summary>
        public Func<int, int, int, byte> Px = (c, x, y) => (byte)(c == 3 ? 255 : x * 7 + y * 3 + c * 60); // channel 0-2 RGB, 3 alpha

        public L(string name, int x = 0, int y = 0, int w = 0, int h = 0, int comp = 0, int section = 0)
        {
            Name = name; X = x; Y = y; W = w; H = h; Comp = comp; Section = section;
        }
    }

    private static byte[] Psd(int w, int h, params L[] layers)
    {
        // 8-bit depth and colour mode 3; the other overload lets the refusal test change either.
        return Psd(w, h, layers, 8, 3);
    }

    private static byte[] Psd(int w, int h, L[] layers, short depth = 8, short mode = 3)
    {
        var file = new MemoryStream();
        // Signature, version 1, six reserved bytes, 3 channels, then height before width.
        file.Write("8BPS"u8); I16(file, 1); file.Write(new byte[6]); I16(file, 3); I32(file, h); I32(file, w);
        // Depth and mode, then zero-length colour mode data and image resources.
        I16(file, depth); I16(file, mode); I32(file, 0); I32(file, 0);

        var info = new MemoryStream();
        var data = new MemoryStream();
        I16(info, layers.Length);
        foreach (L l in layers.Reverse()) // the file keeps the bottom layer first
        {
            // The rectangle is written top, left, bottom, right.
            I32(info, l.Y); I32(info, l.X); I32(info, l.Y + l.H); I32(info, l.X + l.W);
            I16(info, 4);
            // Channel ids 0-2 are colour and -1 is transparency, encoded from Px channel 3.
            foreach (int ch in new[] { 0, 1, 2, -1 })
            {
                byte[] bytes = Channel(l, ch < 0 ? 3 : ch);
                // The record holds only each channel's length; the bytes go to data, which follows
                // all records.
                I16(info, ch); I32(info, bytes.Length);
                data.Write(bytes);
            }
            // Blend signature and "norm" mode, then opacity, clipping 0, flags 8 and a filler
            // byte.
            info.Write("8BIMnorm"u8); info.Write(new byte[] { l.Opacity, 0, 8, 0 });
            var extra = new MemoryStream();
            I32(extra, 0); I32(extra, 0); // no mask, no blending ranges
            // The Pascal name: a length byte, ASCII with '?' for other characters, padded to 4
            // bytes; "Ключ" gives 4, "????", then 3 zeros.
            extra.WriteByte((byte)l.Name.Length);
            foreach (char c in l.Name) extra.WriteByte(c < 128 ? (byte)c : (byte)'?');
            while (extra.Length % 4 != 0) extra.WriteByte(0);
            // Block length is 4 for the count plus 2 bytes per character rounded up to a multiple
            // of 4: "key" (3 chars) gives 4 + 8 = 12, written as key plus a null.
            extra.Write("8BIMluni"u8); I32(extra, 4 + 4 * ((l.Name.Length + 1) / 2)); I32(extra, l.Name.Length);
            extra.Write(System.Text.Encoding.BigEndianUnicode.GetBytes(l.Name + (l.Name.Length % 2 == 1 ? "\0" : "")));
            // Section 1 or 2 opens a group, 3 closes it.
            if (l.Section != 0) { extra.Write("8BIMlsct"u8); I32(extra, 4); I32(extra, l.Section); }
            // The length of the extra data precedes it.
            I32(info, (int)extra.Length); extra.WriteTo(info);
        }
        data.WriteTo(info);
        // The layer info is padded to an even length.
        if (info.Length % 2 == 1) info.WriteByte(0);
        // The section length covers the info length field, the info and the trailing zero global
        // mask length: info + 8.
        I32(file, (int)info.Length + 8); I32(file, (int)info.Length); info.WriteTo(file); I32(file, 0);
        return file.ToArray();
    }

    private static byte[] Channel(L l, int c)
    {
        var s = new MemoryStream();
        // Each channel begins with its own compression code.
        I16(s, l.Comp);
        var rows = Enumerable.Range(0, l.H).Select(y => Enumerable.Range(0, l.W).Select(x => l.Px(c, x, y)).ToArray()).ToList();
        if (l.Comp == 0)
            rows.ForEach(r => s.Write(r));
        else if (l.Comp == 1)
        {
            // PackBits stores all row byte counts (16 bits each) first, then the packed rows.
            var packed = rows.Select(PackBits).ToList();
            packed.ForEach(p => I16(s, p.Length));
            packed.ForEach(p => s.Write(p));
        }
        else
            using (var z = new ZLibStream(s, CompressionLevel.Optimal, true))
                rows.ForEach(r => z.Write(r));
        return s.ToArray();
    }

    private static byte[] PackBits(byte[] row)
    {
        var o = new List<byte>();
        // Example: row 5 5 5 1 2 packs to FE 05 (a repeat of 3, header 1 - 3) and 01 01 02 (a
        // literal of 2, header 2 - 1).
        for (int i = 0; i < row.Length;)
        {
            int run = 1;
            while (i + run < row.Length && run < 128 && row[i + run] == row[i]) run++;
            if (run > 1) { o.Add((byte)(1 - run)); o.Add(row[i]); i += run; continue; }
            int n = 1;
            while (i + n < row.Length && n < 128 && (i + n + 1 >= row.Length || row[i + n] != row[i + n + 1])) n++;
            o.Add((byte)(n - 1)); o.AddRange(row.Skip(i).Take(n)); i += n;
        }
        return o.ToArray();
    }

    /// <summary>
    /// Big-endian, high byte first, as PSD stores integers.
    /// </summary>
    private static void I16(Stream s, int v) { s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

    /// <summary>
    /// The high 16 bits first, then the low 16 bits.
    /// </summary>
    private static void I32(Stream s, int v) { I16(s, v >> 16); I16(s, v); }
}
