// Stand-in for UnityEngine.Input and KeyCode (engine): keys, named buttons and axes whose state the host sets; down lasts one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> s_Held = new HashSet<string>(), s_PendDown = new HashSet<string>();
        static HashSet<string> s_Down = new HashSet<string>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        internal static void Set(string id, bool held)
        {
            if (held && s_Held.Add(id)) s_PendDown.Add(id);
            else if (!held) s_Held.Remove(id);
        }
        internal static void SetAxis(string name, float value) => s_Axes[name] = value;
        internal static void BeginFrame()
        {
            s_Down = new HashSet<string>(s_PendDown);
            s_PendDown.Clear();
        }
        internal static void Reset() { s_Held.Clear(); s_PendDown.Clear(); s_Down.Clear(); s_Axes.Clear(); }
        static string K(KeyCode k) => "key:" + k;
        static string B(string n) => "button:" + n;

        /// <summary>
        /// An axis that was never set reads 0, and a set value is returned exactly as given, unlike
        /// Unity, which throws for an axis not defined in the Input Manager and smooths keyboard
        /// axes over time.
        /// </summary>
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool GetButton(string buttonName) => s_Held.Contains(B(buttonName));
        public static bool GetButtonDown(string buttonName) => s_Down.Contains(B(buttonName));
        public static bool GetKey(KeyCode key) => s_Held.Contains(K(key));
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(K(key));
        internal static string KeyId(KeyCode k) => K(k);
        internal static string ButtonId(string n) => B(n);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Plus = 43, Comma = 44, Minus = 45, Period = 46,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Equals = 61,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
