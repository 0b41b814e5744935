using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The localized text table, loaded from the text asset Resources/Settings/Texts.
/// Each line holds "ID=Text" ("\n" in the text is a line break); empty lines and
/// lines starting with "//" are skipped.
/// </summary>
public class TextBase
{
    public const string ResourcePath = "Settings/Texts";

    protected static TextBase _instance;

    protected Dictionary<string, string> Texts = new Dictionary<string, string>();

    /// <summary>
    /// The text table, loaded on first use
    /// </summary>
    public static TextBase Instance
    {
        get
        {
            if (_instance == null)
            {
                // Assigned before loading, so a missing asset leaves an empty table that is never
                // retried. GetText then returns the ids.
                _instance = new TextBase();
                TextAsset asset = Resources.Load(ResourcePath, typeof(TextAsset)) as TextAsset;
                if (asset == null)
                {
                    Debug.LogError("Can't load text table " + ResourcePath);
                }
                else
                {
                    _instance.Parse(asset.text);
                }
            }

            return _instance;
        }
    }

    protected void Parse(string source)
    {
        // Trim below removes a trailing '\r', so CRLF files parse the same.
        string[] lines = source.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length == 0 || line.StartsWith("//"))
                continue;

            int eq = line.IndexOf('=');
            // No '=' (-1) or an empty id (0) skips the line. The reported line number is 1-based.
            if (eq <= 0)
            {
                Debug.LogWarning("Bad text line " + (i + 1) + ": " + line);
                continue;
            }

            string id = line.Substring(0, eq).Trim();
            // Only the first '=' splits, e.g. "A=x=y" gives id "A" and text "x=y". A literal
            // backslash-n becomes a line break.
            string text = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
            if (Texts.ContainsKey(id))
            {
                Debug.LogWarning("Duplicated text id " + id);
            }
            // For a duplicated id, the later line wins.
            Texts[id] = text;
        }
    }

    /// <summary>
    /// Text for display: the localized text, or the id itself if it isn't in the table
    /// (so hardcoded strings pass through)
    /// </summary>
    public static string GetText(string id)
    {
        // null or empty gives "", not the id.
        if (string.IsNullOrEmpty(id))
            return string.Empty;

        string text = GetRawText(id);
        if (text == null)
            return id;

        return text;
    }

    /// <summary>
    /// The localized text, or null if the id isn't in the table
    /// </summary>
    public static string GetRawText(string id)
    {
        if (id == null)
            return null;

        string text;
        if (Instance.Texts.TryGetValue(id, out text))
            return text;

        return null;
    }
}
