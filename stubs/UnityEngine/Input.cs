// Stand-in for UnityEngine's Input (the engine is not available here): keys, axes and touches set by the host through Engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Return = 13, A = 97, F1 = 282, F2 = 283, F3 = 284, F4 = 285, JoystickButton1 = 331, JoystickButton2 = 332 }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_pressed = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        internal static Touch[] s_touches = new Touch[0];

        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        /// <summary>
        /// An unknown key name gives false in this stub, unlike Unity, which throws an
        /// ArgumentException.
        /// </summary>
        public static bool GetKeyDown(string name) { return Enum.TryParse(name.Replace(" ", ""), true, out KeyCode key) && GetKeyDown(key); }
        /// <summary>
        /// An axis name that was never set reads 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return s_axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static int touchCount { get { return s_touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (!down) s_held.Remove(key);
            else if (s_held.Add(key)) s_pressed.Add(key);
        }

        // A key that went down since the last frame reads as down for this one frame.
        internal static void NextFrame()
        {
            s_down = s_pressed;
            s_pressed = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_pressed.Clear();
            s_down.Clear();
            s_axes.Clear();
            s_touches = new Touch[0];
        }
    }
}
