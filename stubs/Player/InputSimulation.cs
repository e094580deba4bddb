// The stand-in's own input driver (not an engine API): tests press keys and mouse buttons, move the mouse and
// scroll. A press holds the key down for exactly the next frame; Hold/Release span frames. Both the Input
// System devices and the legacy Input class read this state, worked out from Time.frameCount.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace StandIn
{
    public static class InputSimulation
    {
        // Down in frames [downFrom, upAt).
        internal struct ButtonState
        {
            public int downFrom, upAt;
            public bool IsPressed { get { int f = Time.frameCount; return downFrom > 0 && f >= downFrom && f < upAt; } }
            public bool WasPressed => downFrom > 0 && Time.frameCount == downFrom;
            public bool WasReleased => downFrom > 0 && Time.frameCount == upAt;
        }

        static readonly object gate = new object();
        static readonly Dictionary<Key, ButtonState> keys = new Dictionary<Key, ButtonState>();
        static readonly ButtonState[] buttons = new ButtonState[5];
        internal static Vector2 mousePosition;
        static Vector2 scroll, delta;
        static int scrollFrame = -1, deltaFrame = -1;

        static int Next => Time.frameCount + 1;

        /// <summary>Presses the key for exactly the next frame.</summary>
        public static void Press(Key key) { lock (gate) keys[key] = new ButtonState { downFrom = Next, upAt = Next + 1 }; }
        /// <summary>Holds the key down from the next frame until Release.</summary>
        public static void Hold(Key key) { lock (gate) keys[key] = new ButtonState { downFrom = Next, upAt = int.MaxValue }; }
        /// <summary>Releases a held key from the next frame on.</summary>
        public static void Release(Key key)
        {
            lock (gate)
                if (keys.TryGetValue(key, out var s) && s.upAt > Next) { s.upAt = Math.Max(Next, s.downFrom + 1); keys[key] = s; }
        }

        /// <summary>Presses a mouse button (0 left, 1 right, 2 middle, 3 back, 4 forward) for the next frame.</summary>
        public static void PressMouseButton(int button) { lock (gate) buttons[button] = new ButtonState { downFrom = Next, upAt = Next + 1 }; }
        public static void HoldMouseButton(int button) { lock (gate) buttons[button] = new ButtonState { downFrom = Next, upAt = int.MaxValue }; }
        public static void ReleaseMouseButton(int button)
        {
            lock (gate)
            {
                var s = buttons[button];
                if (s.upAt > Next) { s.upAt = Math.Max(Next, s.downFrom + 1); buttons[button] = s; }
            }
        }

        /// <summary>Moves the pointer (screen pixels, origin bottom-left); the move is the next frame's delta.</summary>
        public static void SetMousePosition(Vector2 position)
        {
            lock (gate)
            {
                delta = (deltaFrame == Next ? delta : Vector2.zero) + (position - mousePosition);
                deltaFrame = Next;
                mousePosition = position;
            }
        }

        /// <summary>Scrolls by the given amount in the next frame.</summary>
        public static void Scroll(Vector2 amount)
        {
            lock (gate)
            {
                scroll = (scrollFrame == Next ? scroll : Vector2.zero) + amount;
                scrollFrame = Next;
            }
        }

        /// <summary>Clicks: moves the pointer there and presses the button for the next frame.</summary>
        public static void Click(Vector2 position, int button = 0)
        {
            SetMousePosition(position);
            PressMouseButton(button);
        }

        internal static ButtonState KeyState(Key key) { lock (gate) return keys.TryGetValue(key, out var s) ? s : default; }
        internal static ButtonState MouseButtonState(int b) { lock (gate) return b >= 0 && b < buttons.Length ? buttons[b] : default; }
        internal static Vector2 ScrollDelta { get { lock (gate) return scrollFrame == Time.frameCount ? scroll : Vector2.zero; } }
        internal static Vector2 MouseDelta { get { lock (gate) return deltaFrame == Time.frameCount ? delta : Vector2.zero; } }

        // Any key down: pressed if any is; pressed this frame if one went down this frame.
        internal static ButtonState AnyKey()
        {
            lock (gate)
            {
                var r = default(ButtonState);
                foreach (var s in keys.Values) r = Combine(r, s);
                return r;
            }
        }
        internal static ButtonState Combine(ButtonState a, ButtonState b)
        {
            if (a.downFrom <= 0) return b;
            if (b.downFrom <= 0) return a;
            if (a.IsPressed || a.WasPressed || a.WasReleased) return a;
            return b;
        }
    }
}
