// Stand-in for Unity's Input: keys, mouse buttons, the mouse position and touches, set by the host
// or a test through the Set* calls; the frame loop clears the Down/Up edges at the end of a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3];
        static readonly bool[] mouseDown = new bool[3];
        static readonly bool[] mouseUp = new bool[3];
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount { get { return touchList.Length; } }

        public static Touch GetTouch(int index) { return touchList[index]; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }

        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed) held.Remove(key);
        }

        public static void SetMouse(Vector3 position)
        {
            mousePosition = position;
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (mouseHeld[button] == pressed) return;
            mouseHeld[button] = pressed;
            if (pressed) mouseDown[button] = true;
            else mouseUp[button] = true;
        }

        // The touches stay as set until the next call.
        public static void SetTouches(params Touch[] touches)
        {
            touchList = touches ?? new Touch[0];
        }

        internal static void EndFrame()
        {
            down.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            for (int i = 0; i < 3; i++) mouseHeld[i] = false;
            mousePosition = Vector3.zero;
            touchList = new Touch[0];
        }
    }

    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            this.fingerId = fingerId;
            this.position = position;
            this.phase = phase;
        }

        public int fingerId { get; private set; }
        public Vector2 position { get; private set; }
        public TouchPhase phase { get; private set; }
    }

    /// <summary>
    /// Unity's TouchPhase also has Stationary (2) and Canceled (4), so no touch in this stub can be
    /// in either phase.
    /// </summary>
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3
    }

    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Escape = 27,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        D = 100,
        S = 115,
        W = 119
    }
}
