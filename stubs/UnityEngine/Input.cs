// Stand-in of the game engine's API: Input (mouse, keys, axes) and KeyCode, fed by EngineLoop's queued input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Input state lives in static fields. Apply rebuilds it from each frame's queued event batch,
    /// and Clear resets it to nothing held and the mouse at zero.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
    }

    public static class Input
    {
        internal static Vector2 s_mouse;
        static readonly bool[] s_held = new bool[3];
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>();

        /// <summary>Screen form: origin bottom-left.</summary>
        public static Vector3 mousePosition { get { return new Vector3(s_mouse.x, Screen.height - s_mouse.y, 0f); } }

        public static bool GetMouseButton(int button) { return s_held[button]; }
        public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                // Unity smooths this axis toward its target and by default also reads the A and D
                // keys and joysticks. Here it jumps straight to -1, 0 or 1 from the arrow keys
                // alone.
                case "Horizontal": return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
                default: throw new ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        public static bool GetButtonDown(string buttonName)
        {
            if (buttonName != "Jump") throw new ArgumentException("Input Button " + buttonName + " is not setup.");
            return GetKeyDown(KeyCode.Space);
        }

        internal static char CharOf(KeyCode a_key)
        {
            if (a_key == KeyCode.Return) return '\n';
            if (a_key == KeyCode.Space || (a_key >= KeyCode.Alpha0 && a_key <= KeyCode.Alpha9) || (a_key >= KeyCode.A && a_key <= KeyCode.Z)) return (char)a_key;
            return '\0';
        }

        // One frame's batch: held state, keys down this frame; a move with a button held is a drag.
        internal static void Apply(List<Event> a_events)
        {
            s_keysDown.Clear();
            foreach (Event l_e in a_events)
            {
                switch (l_e.type)
                {
                    case EventType.MouseDown:
                        s_mouse = l_e.m_mouse;
                        s_held[l_e.button] = true;
                        break;
                    case EventType.MouseUp:
                        s_mouse = l_e.m_mouse;
                        s_held[l_e.button] = false;
                        break;
                    case EventType.MouseMove:
                        s_mouse = l_e.m_mouse;
                        if (s_held[0] || s_held[1] || s_held[2]) l_e.type = EventType.MouseDrag;
                        break;
                    case EventType.KeyDown:
                        l_e.m_mouse = s_mouse;
                        if (!l_e.m_typed && l_e.keyCode != KeyCode.None && s_keys.Add(l_e.keyCode)) s_keysDown.Add(l_e.keyCode);
                        break;
                    case EventType.KeyUp:
                        l_e.m_mouse = s_mouse;
                        s_keys.Remove(l_e.keyCode);
                        break;
                }
            }
        }

        internal static void Clear()
        {
            s_mouse = Vector2.zero;
            Array.Clear(s_held, 0, 3);
            s_keys.Clear();
            s_keysDown.Clear();
        }
    }
}
