// The start: plays Unity's part. `dotnet run --project host [-- -dev]` sets the data and save folders,
// registers the GameMaster prefab and the menu levels, loads "Splash" and runs frames at 1/60 s,
// applying the commands typed on standard input (one a line) between frames:
//   click <object name>   move the mouse onto the object, press the left button, release it 3 frames later
//   rclick                right click where the mouse is
//   key <KeyCode>         press a key for one frame (Return and Backspace also type "\r" and "\b")
//   type <text>           Input.inputString for one frame
//   gui <button caption>  click the GUI button with that caption (IngameDebug's menu)
//   wait <seconds>        run that much game time
//   quit                  Application.Quit()
// Commands run back to back in game time (wait for the game with `wait`); with no command pending the
// frames follow the clock. "-dev" reaches IngameDebug as Environment.GetCommandLineArgs()[1].
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class Program
{
    const float FrameTime = 1f / 60f;

    static readonly BlockingCollection<string> lines = new BlockingCollection<string>();
    // Frame-bound steps of the current command: an action, then the number of frames to run after it.
    static readonly Queue<KeyValuePair<Action, int>> steps = new Queue<KeyValuePair<Action, int>>();

    public static int Main(string[] args)
    {
        string checkout = FindCheckout();
        Application.dataPath = Path.Combine(checkout, "src", "Assets");
        // Profiles and saves (save_<ID>.xml, lastprofile.dat) go to <checkout>/saves, kept out of git.
        Application.persistentDataPath = Path.Combine(checkout, "saves");
        Directory.CreateDirectory(Application.persistentDataPath);

        Levels.RegisterAll();
        Application.LoadLevel("Splash");

        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double nextFrame = 0;
        while (!Engine.QuitRequested)
        {
            if (steps.Count == 0)
            {
                string line;
                if (lines.TryTake(out line))
                {
                    Apply(line.Trim());
                    continue;
                }
                // Idle: keep the clock's pace.
                double now = clock.Elapsed.TotalSeconds;
                if (now < nextFrame) Thread.Sleep(TimeSpan.FromSeconds(Math.Min(nextFrame - now, FrameTime)));
                nextFrame = Math.Max(nextFrame, clock.Elapsed.TotalSeconds) + FrameTime;
                Frame();
                continue;
            }
            KeyValuePair<Action, int> step = steps.Dequeue();
            step.Key();
            for (int i = 0; i < step.Value && !Engine.QuitRequested; i++) Frame();
            nextFrame = clock.Elapsed.TotalSeconds;
        }
        Frame(); // the frame that sends OnApplicationQuit
        return 0;
    }

    static void Frame()
    {
        try
        {
            Engine.Step(FrameTime);
        }
        catch (Exception e)
        {
            Console.WriteLine("[host] exception in frame " + Time.frameCount + ": " + e);
        }
    }

    static void Then(Action action, int frames)
    {
        steps.Enqueue(new KeyValuePair<Action, int>(action, frames));
    }

    static void Apply(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return;
        int space = line.IndexOf(' ');
        string cmd = space < 0 ? line : line.Substring(0, space);
        string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
        Console.WriteLine("> " + line);
        switch (cmd)
        {
            case "click":
                if (ScreenPointOf(arg) == null)
                {
                    Console.WriteLine("[host] no active object named '" + arg + "'");
                    return;
                }
                // Aimed again at each step: a HUD bar may slide under the mouse.
                Then(() => Aim(arg), 2);
                Then(() => { Aim(arg); Engine.SetMouseButton(0, true); }, 3);
                Then(() => { Aim(arg); Engine.SetMouseButton(0, false); }, 2);
                break;
            case "rclick":
                Then(() => Engine.SetMouseButton(1, true), 3);
                Then(() => Engine.SetMouseButton(1, false), 2);
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(arg, true, out key))
                {
                    Console.WriteLine("[host] unknown KeyCode '" + arg + "'");
                    return;
                }
                Then(() =>
                {
                    Engine.PressKey(key);
                    // As in Unity, Enter and Backspace also show in Input.inputString.
                    if (key == KeyCode.Return || key == KeyCode.KeypadEnter) Engine.SetInputString("\r");
                    if (key == KeyCode.Backspace) Engine.SetInputString("\b");
                }, 2);
                break;
            case "type":
                Then(() => Engine.SetInputString(arg), 2);
                break;
            case "gui":
                Then(() => GUI.HostClickCaption = arg, 2);
                break;
            case "wait":
                float seconds;
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    Console.WriteLine("[host] wait needs seconds");
                    return;
                }
                Then(() => { }, Math.Max(1, (int)Math.Round(seconds / FrameTime)));
                break;
            case "quit":
                Then(Application.Quit, 0);
                break;
            default:
                Console.WriteLine("[host] unknown command '" + cmd + "' (click, rclick, key, type, gui, wait, quit)");
                break;
        }
    }

    static void Aim(string name)
    {
        Vector3? pos = ScreenPointOf(name);
        if (pos != null) Engine.SetMousePosition(pos.Value);
    }

    /// <summary>Screen position of the named active object: the centre of its clickable sprite (a ScreenObject),
    /// its sprite or its renderer's bounds, through the game's GUI camera.</summary>
    public static Vector3? ScreenPointOf(string name)
    {
        // A path "a/b/c": the first part in the scene, each following one under the last.
        string[] parts = name.Split('/');
        GameObject go = GameObject.Find(parts[0]);
        for (int i = 1; i < parts.Length && go != null; i++)
        {
            Transform child = go.transform.Find(parts[i]);
            go = child != null ? child.gameObject : null;
        }
        if (go == null || !go.activeInHierarchy) return null;
        Vector3 world = go.transform.position;
        ScreenObject so = go.GetComponent<ScreenObject>();
        Sprite spr = go.GetComponent<Sprite>();
        Renderer r = go.GetComponent<Renderer>();
        if (so != null) world = so.GetClickable != null ? so.GetClickable.Center : so.Center;
        else if (spr != null) world = spr.Center;
        else if (r != null) world = r.bounds.center;
        Camera cam = SceneCamera.Instance != null ? SceneCamera.Instance.GUICamera : null;
        return cam != null ? cam.WorldToScreenPoint(world) : world;
    }

    // The checkout holding src/Assets: from the working folder up, else from the program's folder up.
    static string FindCheckout()
    {
        foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "src", "Assets"))) return dir.FullName;
            }
        }
        return Directory.GetCurrentDirectory();
    }
}
