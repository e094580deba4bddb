// Stand-in for the engine's legacy Input class and KeyCode (UnityEngine): reads the same state as the Input
// System devices (StandIn.InputSimulation).
using System;
using System.Collections.Generic;
using StandIn;
using InputKey = UnityEngine.InputSystem.Key;

namespace UnityEngine
{
    /// <summary>
    /// The values end at Mouse6, while Unity's KeyCode also has joystick button values from 330 on.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262,
        Keypad7 = 263, Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268,
        KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
        PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291,
        F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305,
        LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310,
        LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317,
        Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
    }

    /// <summary>
    /// Unity throws when the project's active input handling is set to the Input System package
    /// only, but this stub always answers by reading the simulated Input System devices.
    /// </summary>
    public static class Input
    {
        static readonly Dictionary<KeyCode, InputKey> map = BuildMap();

        static Dictionary<KeyCode, InputKey> BuildMap()
        {
            var m = new Dictionary<KeyCode, InputKey>
            {
                [KeyCode.Backspace] = InputKey.Backspace, [KeyCode.Tab] = InputKey.Tab, [KeyCode.Return] = InputKey.Enter,
                [KeyCode.Pause] = InputKey.Pause, [KeyCode.Escape] = InputKey.Escape, [KeyCode.Space] = InputKey.Space,
                [KeyCode.Quote] = InputKey.Quote, [KeyCode.Comma] = InputKey.Comma, [KeyCode.Minus] = InputKey.Minus,
                [KeyCode.Period] = InputKey.Period, [KeyCode.Slash] = InputKey.Slash, [KeyCode.Semicolon] = InputKey.Semicolon,
                [KeyCode.Equals] = InputKey.Equals, [KeyCode.LeftBracket] = InputKey.LeftBracket, [KeyCode.Backslash] = InputKey.Backslash,
                [KeyCode.RightBracket] = InputKey.RightBracket, [KeyCode.BackQuote] = InputKey.Backquote, [KeyCode.Delete] = InputKey.Delete,
                [KeyCode.KeypadPeriod] = InputKey.NumpadPeriod, [KeyCode.KeypadDivide] = InputKey.NumpadDivide,
                [KeyCode.KeypadMultiply] = InputKey.NumpadMultiply, [KeyCode.KeypadMinus] = InputKey.NumpadMinus,
                [KeyCode.KeypadPlus] = InputKey.NumpadPlus, [KeyCode.KeypadEnter] = InputKey.NumpadEnter,
                [KeyCode.KeypadEquals] = InputKey.NumpadEquals, [KeyCode.UpArrow] = InputKey.UpArrow, [KeyCode.DownArrow] = InputKey.DownArrow,
                [KeyCode.RightArrow] = InputKey.RightArrow, [KeyCode.LeftArrow] = InputKey.LeftArrow, [KeyCode.Insert] = InputKey.Insert,
                [KeyCode.Home] = InputKey.Home, [KeyCode.End] = InputKey.End, [KeyCode.PageUp] = InputKey.PageUp, [KeyCode.PageDown] = InputKey.PageDown,
                [KeyCode.Numlock] = InputKey.NumLock, [KeyCode.CapsLock] = InputKey.CapsLock, [KeyCode.ScrollLock] = InputKey.ScrollLock,
                [KeyCode.RightShift] = InputKey.RightShift, [KeyCode.LeftShift] = InputKey.LeftShift, [KeyCode.RightControl] = InputKey.RightCtrl,
                [KeyCode.LeftControl] = InputKey.LeftCtrl, [KeyCode.RightAlt] = InputKey.RightAlt, [KeyCode.LeftAlt] = InputKey.LeftAlt,
                [KeyCode.RightCommand] = InputKey.RightMeta, [KeyCode.LeftCommand] = InputKey.LeftMeta,
                [KeyCode.LeftWindows] = InputKey.LeftMeta, [KeyCode.RightWindows] = InputKey.RightMeta,
                [KeyCode.Print] = InputKey.PrintScreen, [KeyCode.Menu] = InputKey.ContextMenu,
                [KeyCode.Alpha0] = InputKey.Digit0,
            };
            for (int i = 1; i <= 9; i++) m[KeyCode.Alpha0 + i] = InputKey.Digit1 + (i - 1);
            for (int i = 0; i <= 9; i++) m[KeyCode.Keypad0 + i] = InputKey.Numpad0 + i;
            for (int i = 0; i < 26; i++) m[KeyCode.A + i] = InputKey.A + i;
            // Only F1 to F12 are mapped, so F13 to F15, which Unity's legacy input reports, fall
            // through to the default ButtonState below.
            for (int i = 0; i < 12; i++) m[KeyCode.F1 + i] = InputKey.F1 + i;
            return m;
        }

        static InputSimulation.ButtonState State(KeyCode key)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) return InputSimulation.MouseButtonState(key - KeyCode.Mouse0);
            // Any KeyCode that is not in the map gets a default ButtonState rather than a real key
            // reading, for example Clear, AltGr, Help, SysReq or Break.
            return map.TryGetValue(key, out var k) ? InputSimulation.KeyState(k) : default;
        }

        public static bool GetKey(KeyCode key) => State(key).IsPressed;
        public static bool GetKeyDown(KeyCode key) => State(key).WasPressed;

        public static bool GetMouseButton(int button) => InputSimulation.MouseButtonState(button).IsPressed;
        public static bool GetMouseButtonDown(int button) => InputSimulation.MouseButtonState(button).WasPressed;
        public static bool GetMouseButtonUp(int button) => InputSimulation.MouseButtonState(button).WasReleased;

        public static Vector3 mousePosition { get { var p = InputSimulation.mousePosition; return new Vector3(p.x, p.y, 0f); } }
        public static Vector2 mouseScrollDelta => InputSimulation.ScrollDelta;
    }
}
