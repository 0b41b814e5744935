// Stand-in for the Unity engine, written for this project: Engine, the host interface of the stand-in
// (reset, frame step, level and prefab registration, input setters). Unity has no such class; only the host and tests call it.
using System;

namespace UnityEngine
{
    // host interface of the stand-in
    public static class Engine
    {
        // Debug.isDebugBuild (default false).
        public static bool DebugBuild { get; set; }

        // Set by Application.Quit(); the host ends its loop.
        public static bool QuitRequested { get { return Application.quitRequested; } }

        private static bool quitMessageSent;

        // Destroys everything (old objects compare equal to null), clears the registries and the
        // Time/Input/Screen/Application state. Tests call it first.
        public static void Reset()
        {
            Scene.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            Random.rng = new System.Random(0);
            DebugBuild = false;
            quitMessageSent = false;
        }

        // One frame: Start (once, before the first Update), Update, coroutines, LateUpdate, OnGUI,
        // end-of-frame coroutines, the Destroy queue, a pending LoadLevel, OnApplicationQuit after Application.Quit().
        public static void Step(float dt = 1f / 60f)
        {
            Time.Advance(dt);
            Input.BeginFrame();
            try
            {
                foreach (MonoBehaviour mb in Scene.LiveBehaviours())
                {
                    if (!mb.started && mb.live)
                    {
                        mb.started = true;
                        Messages.Send(mb, "Start");
                    }
                }
                foreach (MonoBehaviour mb in Scene.LiveBehaviours())
                {
                    if (mb.started && mb.live) Messages.Send(mb, "Update");
                }
                Coroutines.RunAfterUpdate();
                foreach (MonoBehaviour mb in Scene.LiveBehaviours())
                {
                    if (mb.started && mb.live) Messages.Send(mb, "LateUpdate");
                }
                foreach (MonoBehaviour mb in Scene.LiveBehaviours())
                {
                    if (mb.live) Messages.Send(mb, "OnGUI");
                }
                GUI.HostClickCaption = null;
                Coroutines.RunEndOfFrame();
                Scene.ProcessDestroyQueue();
                if (Scene.pendingLevel != null)
                {
                    Scene.LoadPendingLevel();
                    Scene.ProcessDestroyQueue();
                }
                if (Application.quitRequested && !quitMessageSent)
                {
                    quitMessageSent = true;
                    foreach (MonoBehaviour mb in Scene.LiveBehaviours()) Messages.Send(mb, "OnApplicationQuit");
                }
            }
            finally
            {
                Input.EndFrame();
            }
        }

        // The stand-in of a scene file: LoadLevel(name) destroys the old level and runs this builder.
        // Awake/OnEnable of the objects it makes run after it returns, as when Unity loads a scene.
        public static void RegisterLevel(string name, Action builder)
        {
            Scene.levelBuilders[name] = builder;
        }

        // The stand-in of a prefab asset under Resources: Resources.Load(resourcePath) runs the builder once;
        // the objects it makes are assets (no messages, not in the scene) that Instantiate copies.
        public static void RegisterPrefab(string resourcePath, Func<GameObject> builder)
        {
            Resources.prefabBuilders[resourcePath.Replace('\\', '/').Trim('/')] = builder;
        }

        // Screen pixels, origin bottom left.
        public static void SetMousePosition(Vector3 position) { Input.SetMousePosition(position); }

        // 0 left, 1 right, 2 middle; the change shows as Down/Up on the next frame.
        public static void SetMouseButton(int button, bool down) { Input.SetMouseButton(button, down); }

        // Held during the next frame only (Down on it, Up on the one after).
        public static void PressKey(KeyCode key) { Input.PressKey(key); }

        // Input.inputString of the next frame.
        public static void SetInputString(string text) { Input.SetInputString(text); }
    }
}
