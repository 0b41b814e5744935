// Test harness: resets the stand-in and the game's static state, plays the host's part for a test
// (data and save folders, the GameMaster prefab and menu levels, content levels a test builds) and
// drives frames and input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Game
{
    /// <summary>
    /// Frames and Seconds step at 60 fps.
    /// </summary>
    public const float Frame = 1f / 60f;

    /// <summary>Every line the game logged since the last Reset.</summary>
    public static readonly List<string> Log = new List<string>();

    /// <summary>
    /// Fixed when the type loads, from this source file's path at build time.
    /// </summary>
    static readonly string checkout = FindCheckout();
    static List<KeyValuePair<FieldInfo, object>> statics;

    /// <summary>The checkout's src/Assets (the game's own data).</summary>
    public static string Assets { get { return Path.Combine(checkout, "src", "Assets"); } }

    /// <summary>Test data under tests/Tortadex.Tests/Data/&lt;name&gt; (as copied beside the tests).</summary>
    public static string Data(string name)
    {
        return Path.Combine(AppContext.BaseDirectory, "Data", name);
    }

    /// <summary>A fresh engine and game: statics as at load, dataPath (default the game's own), an empty
    /// save folder, the host's GameMaster prefab and menu levels registered.</summary>
    public static void Reset(string dataPath = null)
    {
        Engine.Reset();
        // Every test gets the game's static fields as they were snapshotted on the first Reset.
        RestoreStatics();
        Application.dataPath = dataPath ?? Assets;
        // A new folder on every Reset, so no test sees another test's saves or lastprofile.dat.
        string saves = Path.Combine(Path.GetTempPath(), "tortadex-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saves);
        Application.persistentDataPath = saves;
        Log.Clear();
        // Lines read "<type>: <text>", e.g. "Log: TMP:...", which Said and Logged search.
        Application.logMessageReceived += (text, stack, type) => Log.Add(type + ": " + text);
        Levels.RegisterAll();
    }

    /// <summary>Registers a content level as its scene would hold it and loads it (two frames: load, Start).</summary>
    public static ScreenMaster Location(string name, string script, Action<ScreenMaster> content)
    {
        Engine.RegisterLevel(name, Levels.Location(name, script, content));
        Application.LoadLevel(name);
        Frames(2);
        // Returns the first ScreenMaster found, or null when the level has none.
        return UnityEngine.Object.FindObjectOfType(typeof(ScreenMaster)) as ScreenMaster;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step(Frame);
    }

    public static void Seconds(float seconds)
    {
        // Rounded up so a wait never falls short of the time asked for.
        Frames((int)Math.Ceiling(seconds / Frame));
    }

    /// <summary>Moves the mouse onto the named object and clicks it with the button (0 left, 1 right), as the host does.</summary>
    public static void Click(string name, int button = 0)
    {
        Vector3? pos = Program.ScreenPointOf(name);
        // A missing target fails the test instead of clicking empty space.
        if (pos == null) throw new InvalidOperationException("no active object named " + name);
        ClickAt(pos.Value, button);
    }

    public static void ClickAt(Vector3 screen, int button = 0)
    {
        // Move, press and release each get two frames, so the game sees the hover before the press
        // and the press before the release.
        Engine.SetMousePosition(screen);
        Frames(2);
        Engine.SetMouseButton(button, true);
        Frames(2);
        Engine.SetMouseButton(button, false);
        Frames(2);
    }

    public static void Key(KeyCode key)
    {
        Engine.PressKey(key);
        Frames(2);
    }

    /// <summary>The texts the scripts' <c>Log "..."</c> command logged ("TMP:" lines), in order.</summary>
    public static string[] Said()
    {
        // "Log: TMP:" is 9 characters long, so Substring(9) keeps only the logged text.
        return Log.Where(l => l.StartsWith("Log: TMP:")).Select(l => l.Substring(9).Trim()).ToArray();
    }

    /// <summary>A sound clip asset as the inspector assigns one: a name and a length (Unity has no public constructor).</summary>
    public static AudioClip Clip(string name, float length = 0.05f)
    {
        // Calls AudioClip's non-public (name, length) constructor.
        return (AudioClip)Activator.CreateInstance(typeof(AudioClip), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { name, length }, null);
    }

    /// <summary>True when a logged line contains the text.</summary>
    public static bool Logged(string text)
    {
        return Log.Exists(l => l.Contains(text));
    }

    // The game keeps singletons and flags in static fields; each test starts from their first values.
    static void RestoreStatics()
    {
        // The snapshot is taken once, on the first Reset, and every later Reset reuses it.
        if (statics == null)
        {
            statics = new List<KeyValuePair<FieldInfo, object>>();
            foreach (Type t in typeof(GameMaster).Assembly.GetTypes())
            {
                // Open generic types have no static fields that can be read.
                if (t.IsGenericTypeDefinition) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Constants have no storage, and readonly fields are not set back.
                    if (f.IsLiteral || f.IsInitOnly) continue;
                    statics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
                }
            }
        }
        foreach (var s in statics)
        {
            object v = s.Value;
            // Collections are mutated in place: start each test from a new empty one.
            if (v is ICollection && v.GetType().GetConstructor(Type.EmptyTypes) != null && ((ICollection)v).Count == 0)
                v = Activator.CreateInstance(v.GetType());
            s.Key.SetValue(null, v);
        }
    }

    // The checkout this file was built from.
    static string FindCheckout([System.Runtime.CompilerServices.CallerFilePath] string source = "")
    {
        // Two levels up from tests/Tortadex.Tests is the checkout root.
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
    }
}
