using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Static helpers for hierarchies, layers, geometry, colors and strings
/// </summary>
public static class Utils
{
    #region Hierarchy
    /// <summary>
    /// Finds the first component of type T on root or its children (depth first)
    /// </summary>
    /// <param name="root">Where to start</param>
    /// <param name="includeInactive">Also search inactive objects</param>
    /// <returns>The component or null</returns>
    public static T FindObject<T>(Transform root, bool includeInactive) where T : Component
    {
        if (root == null)
            return null;

        T[] found = root.GetComponentsInChildren<T>(includeInactive);
        return found.Length > 0 ? found[0] : null;
    }

    /// <summary>
    /// Finds a component of type T on the active scene object with that name
    /// </summary>
    /// <returns>The component or null</returns>
    public static T FindInScene<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        if (go == null)
            return null;

        return go.GetComponent<T>();
    }

    /// <summary>
    /// All components of type T on root and all its children, inactive ones too, in hierarchy order
    /// </summary>
    public static List<T> SearchAllObjects<T>(Transform root) where T : Component
    {
        return new List<T>(root.GetComponentsInChildren<T>(true));
    }

    /// <summary>
    /// Hierarchy path of the transform, names separated by '\'
    /// </summary>
    public static string GetFullName(Transform tr)
    {
        string name = tr.name;
        for (Transform p = tr.parent; p != null; p = p.parent)
        {
            name = p.name + "\\" + name;
        }

        return name;
    }

    /// <summary>
    /// The screen object that owns the transform: the nearest one on it or its parents
    /// </summary>
    public static ScreenObject GetScreenObject(this Transform tr)
    {
        for (Transform t = tr; t != null; t = t.parent)
        {
            ScreenObject so = t.GetComponent<ScreenObject>();
            if (so != null)
                return so;
        }

        return null;
    }

    /// <summary>
    /// Sets the layer of the object and all its children
    /// </summary>
    /// <param name="skipLayer">Objects already in this layer keep it (-1: none)</param>
    public static void SetLayerRecursively(GameObject go, int layer, int skipLayer = -1)
    {
        if (go == null)
            return;

        if (go.layer != skipLayer)
            go.layer = layer;

        foreach (Transform ch in go.transform)
        {
            SetLayerRecursively(ch.gameObject, layer, skipLayer);
        }
    }

    /// <summary>
    /// Moves the transform to a new pivot (world position), the children stay where they are
    /// </summary>
    public static void SetPivot(Transform tr, Vector3 newPivot)
    {
        List<Transform> children = new List<Transform>();
        List<Vector3> positions = new List<Vector3>();
        foreach (Transform ch in tr)
        {
            children.Add(ch);
            positions.Add(ch.position);
        }

        tr.position = newPivot;

        for (int i = 0; i < children.Count; i++)
        {
            children[i].position = positions[i];
        }
    }
    #endregion

    #region Geometry
    /// <summary>
    /// The smallest rectangle containing both rectangles
    /// </summary>
    public static Rect RectangleUnion(Rect a, Rect b)
    {
        float xMin = Math.Min(a.xMin, b.xMin);
        float yMin = Math.Min(a.yMin, b.yMin);
        float xMax = Math.Max(a.xMax, b.xMax);
        float yMax = Math.Max(a.yMax, b.yMax);
        return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
    }

    /// <summary>
    /// True if the point lies inside the polygon given by the quad's corners in order (z is ignored)
    /// </summary>
    public static bool PointInQuad2D(Vector3 p, Vector3[] quad)
    {
        bool inside = false;
        for (int i = 0, j = quad.Length - 1; i < quad.Length; j = i++)
        {
            if ((quad[i].y > p.y) != (quad[j].y > p.y) &&
                p.x < (quad[j].x - quad[i].x) * (p.y - quad[i].y) / (quad[j].y - quad[i].y) + quad[i].x)
            {
                inside = !inside;
            }
        }

        return inside;
    }

    /// <summary>
    /// Wraps an UV offset into 0..1
    /// </summary>
    public static float ClampUV(float uv)
    {
        return uv - (float)Math.Floor(uv);
    }

    /// <summary>
    /// Nearest quarter turn of a z rotation in degrees: 0..3
    /// </summary>
    public static int ConvertQuadrantRotation(float angle)
    {
        float r = angle % 360;
        if (r < 0)
            r += 360;

        if (r >= 45 && r <= 135)
            return 1;
        if (r > 135 && r <= 225)
            return 2;
        if (r > 225 && r <= 315)
            return 3;

        return 0;
    }
    #endregion

    #region Colors and strings
    /// <summary>
    /// Color from 8 hex digits "RRGGBBAA" (no '#')
    /// </summary>
    public static Color ColorFromHexa(string hex)
    {
        return new Color(HexByte(hex, 0), HexByte(hex, 2), HexByte(hex, 4), HexByte(hex, 6));
    }

    private static float HexByte(string hex, int index)
    {
        return int.Parse(hex.Substring(index, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 255f;
    }

    /// <summary>
    /// Color as 8 hex digits "rrggbbaa" (no '#')
    /// </summary>
    public static string ColorToHexa(Color c)
    {
        return ByteHex(c.r) + ByteHex(c.g) + ByteHex(c.b) + ByteHex(c.a);
    }

    private static string ByteHex(float v)
    {
        int b = (int)Math.Round(Math.Max(0f, Math.Min(1f, v)) * 255f);
        return b.ToString("x2", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Keeps only the letters A-Z, a-z and digits (only digits if numericOnly)
    /// </summary>
    public static string StringToAlphaNumeric(string s, bool numericOnly)
    {
        StringBuilder sb = new StringBuilder();
        foreach (char c in s)
        {
            bool digit = c >= '0' && c <= '9';
            bool letter = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
            if (digit || (letter && !numericOnly))
                sb.Append(c);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Index of the quote closing the one at startIndex, or -1
    /// </summary>
    public static int EndQuoteIndex(string line, int startIndex)
    {
        return line.IndexOf('"', startIndex + 1);
    }
    #endregion
}
