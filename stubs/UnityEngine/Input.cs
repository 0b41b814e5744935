// Stand-in for the Unity engine, written for this project: Input (mouse, keys, typed text), Touch and TouchPhase.
// The host sets the state between frames (Engine.SetMouseButton...); Down/Up edges are true on the one frame after the change.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Input
    {
        private static Vector3 mouse;
        private static bool[] buttonsSet = new bool[3];     // as the host set them
        private static bool[] buttons = new bool[3];        // during the frame
        private static bool[] buttonsBefore = new bool[3];  // during the previous frame
        private static bool[] buttonsDown = new bool[3];
        private static bool[] buttonsUp = new bool[3];
        private static HashSet<KeyCode> keysPressedOnce = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keysBefore = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static string typedNext = "";
        private static string typed = "";

        public static Vector3 mousePosition { get { return mouse; } }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && buttonsDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && buttonsUp[button]; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static bool anyKey { get { return keys.Count > 0 || buttons[0] || buttons[1] || buttons[2]; } }

        public static bool anyKeyDown { get { return keysDown.Count > 0 || buttonsDown[0] || buttonsDown[1] || buttonsDown[2]; } }

        // The characters typed this frame ('\b' backspace, '\n' or '\r' return).
        public static string inputString { get { return typed; } }

        public static int touchCount { get { return 0; } }

        public static Touch[] touches { get { return new Touch[0]; } }

        internal static void Reset()
        {
            mouse = Vector3.zero;
            buttonsSet = new bool[3];
            buttons = new bool[3];
            buttonsBefore = new bool[3];
            buttonsDown = new bool[3];
            buttonsUp = new bool[3];
            keysPressedOnce = new HashSet<KeyCode>();
            keys = new HashSet<KeyCode>();
            keysBefore = new HashSet<KeyCode>();
            keysDown = new HashSet<KeyCode>();
            typedNext = "";
            typed = "";
        }

        internal static void SetMousePosition(Vector3 p) { mouse = new Vector3(p.x, p.y, 0f); }

        internal static void SetMouseButton(int button, bool down)
        {
            if (button >= 0 && button < 3) buttonsSet[button] = down;
        }

        internal static void PressKey(KeyCode key) { keysPressedOnce.Add(key); }

        internal static void SetInputString(string s) { typedNext += s ?? ""; }

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                buttons[i] = buttonsSet[i];
                buttonsDown[i] = buttons[i] && !buttonsBefore[i];
                buttonsUp[i] = !buttons[i] && buttonsBefore[i];
            }
            // A key given to PressKey counts as held for the next frame only, so anyKey does not
            // stay true while a key is held as it does in Unity. Pressing the same key on two
            // frames in a row gives GetKeyDown only on the first, because keysBefore still holds
            // it.
            keys = new HashSet<KeyCode>(keysPressedOnce);
            keysPressedOnce.Clear();
            keysDown = new HashSet<KeyCode>(keys);
            keysDown.ExceptWith(keysBefore);
            typed = typedNext;
            typedNext = "";
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                buttonsBefore[i] = buttons[i];
                buttonsDown[i] = false;
                buttonsUp[i] = false;
            }
            keysBefore = keys;
            keysDown = new HashSet<KeyCode>();
            typed = "";
        }
    }

    // There is no touch screen here: Input.touchCount is 0.
    public struct Touch
    {
        public Vector2 position { get { return default(Vector2); } }
        public TouchPhase phase { get { return default(TouchPhase); } }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }
}
