// Stand-in for UnityEngine.Input: no device here; the host and tests feed touches, the mouse and keys
// (Input.SetTouches, SetMouse, PressKey), and the game reads them as on the phone.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Touch, mouse and key state that the host sets through SetTouches, SetMouse and PressKey and
    /// the game reads back as Unity input; EndFrame clears this frame's mouse edges and turns
    /// pressed keys into released ones.
    /// </summary>
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public TouchType type { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, End = 279, Menu = 319,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, LeftShift = 304, RightShift = 303, LeftControl = 306, RightControl = 305,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static Touch[] touchList = new Touch[0];
        static Vector3 mouse;
        static bool mouseDown, mouseWasDown, mouseDownThisFrame, mouseUpThisFrame;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported => true;
        public static bool mousePresent => false;
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchList.Length) throw new ArgumentException("Index out of bounds.");
            return touchList[index];
        }
        public static Vector3 mousePosition => mouse;
        public static Vector2 mouseScrollDelta => Vector2.zero;
        /// <summary>
        /// Only the left button (0) is answered here, while Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDownThisFrame;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUpThisFrame;
        /// <summary>
        /// keysHeld is never filled here, so GetKey is true only in a key's press frame, while
        /// Unity keeps it true as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => keysHeld.Contains(key) || keysDown.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static bool GetKey(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKey(k);
        public static bool GetKeyDown(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKeyUp(k);
        public static bool anyKey => keysHeld.Count > 0 || keysDown.Count > 0 || mouseDown || touchList.Length > 0;
        public static bool anyKeyDown => keysDown.Count > 0 || mouseDownThisFrame;
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static string inputString => "";
        public static Vector3 acceleration => Vector3.zero;

        // ---- the feed (stand-in only) ----
        /// <summary>The touches the game sees from the next frame on, until set again (SetTouches() lifts every finger).</summary>
        public static void SetTouches(params Touch[] newTouches) => touchList = newTouches ?? new Touch[0];
        /// <summary>Moves the mouse and presses or releases its left button; Down/Up hold for the next frame.</summary>
        public static void SetMouse(Vector3 position, bool down)
        {
            mouse = position;
            if (down && !mouseDown) mouseDownThisFrame = true;
            if (!down && mouseDown) mouseUpThisFrame = true;
            mouseDown = down;
        }
        /// <summary>Presses a key for the next frame: GetKeyDown and GetKey are true in it, GetKeyUp in the frame after.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame()
        {
            mouseDownThisFrame = mouseUpThisFrame = false;
            keysUp.Clear();
            foreach (var k in keysDown) keysUp.Add(k);
            keysDown.Clear();
        }
        internal static void Reset()
        {
            touchList = new Touch[0];
            mouse = Vector3.zero;
            mouseDown = mouseWasDown = mouseDownThisFrame = mouseUpThisFrame = false;
            keysDown.Clear(); keysHeld.Clear(); keysUp.Clear();
        }
    }
}
