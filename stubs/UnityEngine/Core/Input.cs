// Stand-in for UnityEngine.Input and KeyCode: keyboard state that the host sets between frames; a pad's buttons count as keys for anyKey.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> releaseAfterFrame = new HashSet<KeyCode>();
        private static HashSet<KeyCode> current = new HashSet<KeyCode>();
        private static HashSet<KeyCode> previous = new HashSet<KeyCode>();
        private static HashSet<object> padCurrent = new HashSet<object>();
        private static HashSet<object> padPrevious = new HashSet<object>();

        internal static void Reset()
        {
            held.Clear();
            releaseAfterFrame.Clear();
            current = new HashSet<KeyCode>();
            previous = new HashSet<KeyCode>();
            padCurrent = new HashSet<object>();
            padPrevious = new HashSet<object>();
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
            releaseAfterFrame.Remove(key);
        }

        internal static void Press(KeyCode key)
        {
            held.Add(key);
            releaseAfterFrame.Add(key);
        }

        // The state the host set becomes this frame's state.
        internal static void BeginFrame()
        {
            previous = current;
            current = new HashSet<KeyCode>(held);
            padPrevious = padCurrent;
            padCurrent = PadButtonsHeld();
        }

        // Joystick buttons are keys too: every attached InControl pad's buttons (not its sticks,
        // d-pad or triggers, which are axes) and, on the Switch, every Npad's buttons.
        private static HashSet<object> PadButtonsHeld()
        {
            HashSet<object> buttons = new HashSet<object>();
            foreach (InControl.InputDevice device in InControl.InputManager.Devices)
            {
                foreach (InControl.InputControl control in device.Controls)
                {
                    if (control != null && control.Target >= InControl.InputControlType.LeftBumper && control.IsPressed)
                    {
                        buttons.Add(control);
                    }
                }
            }
            if (Application.platform == RuntimePlatform.Switch)
            {
                foreach (nn.hid.NpadId id in Enum.GetValues(typeof(nn.hid.NpadId)))
                {
                    foreach (nn.hid.NpadButton button in Enum.GetValues(typeof(nn.hid.NpadButton)))
                    {
                        if ((nn.hid.Npad.GetButtons(id) & button) != 0)
                        {
                            buttons.Add((id, button));
                        }
                    }
                }
            }
            return buttons;
        }

        // Pressed keys are up again in the next frame.
        internal static void EndFrame()
        {
            foreach (KeyCode key in releaseAfterFrame)
            {
                held.Remove(key);
            }
            releaseAfterFrame.Clear();
        }

        public static bool GetKey(KeyCode key)
        {
            return current.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return current.Contains(key) && !previous.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !current.Contains(key) && previous.Contains(key);
        }

        public static bool anyKey
        {
            // Only keyboard keys and pad buttons count here, while Unity's anyKey also counts
            // mouse buttons, which this stub never reports.
            get { return current.Count > 0 || padCurrent.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyCode key in current)
                {
                    if (!previous.Contains(key))
                    {
                        return true;
                    }
                }
                foreach (object button in padCurrent)
                {
                    if (!padPrevious.Contains(button))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>"Cancel" is Escape; "Submit" is Return, keypad Enter or Space.</summary>
        public static bool GetButtonDown(string buttonName)
        {
            switch (buttonName)
            {
                case "Cancel":
                    return GetKeyDown(KeyCode.Escape);
                case "Submit":
                    return GetKeyDown(KeyCode.Return) || GetKeyDown(KeyCode.KeypadEnter) || GetKeyDown(KeyCode.Space);
                // An unknown button name gives false here, unlike Unity, which throws an
                // ArgumentException for a button that is not set up in the input settings.
                default:
                    return false;
            }
        }
    }

    /// <summary>Keyboard keys with the engine's names and numbers.</summary>
    public enum KeyCode
    {
        /// <summary>
        /// This enum has fewer members than Unity's KeyCode and no mouse or joystick button values,
        /// so in this stub pad buttons show up only through anyKey and anyKeyDown.
        /// </summary>
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Exclaim = 33,
        DoubleQuote = 34,
        Hash = 35,
        Dollar = 36,
        Ampersand = 38,
        Quote = 39,
        LeftParen = 40,
        RightParen = 41,
        Asterisk = 42,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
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
        Colon = 58,
        Semicolon = 59,
        Less = 60,
        Equals = 61,
        Greater = 62,
        Question = 63,
        At = 64,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        Caret = 94,
        Underscore = 95,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
    }
}
