// Stand-in for UnityEngine.Input: keys, axes, buttons and mouse as the host set them for a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu,
        Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Dictionary<string, float> frameAxes = new Dictionary<string, float>(), prevAxes = new Dictionary<string, float>();
        internal static Vector3 mouse;

        public static bool GetKey(KeyCode key) => down.Contains(key);
        /// <summary>
        /// GetKeyDown answers exactly as GetKey here, unlike Unity, where it is true only in the
        /// frame the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        static float Read(Dictionary<string, float> d, string name) => d.TryGetValue(name, out float v) ? v : 0f;
        /// <summary>
        /// GetAxis returns the host-set value unsmoothed, the same as GetAxisRaw, whereas Unity
        /// smooths keyboard axes over time.
        /// </summary>
        public static float GetAxis(string axisName) => Read(frameAxes, axisName);
        public static float GetAxisRaw(string axisName) => Read(frameAxes, axisName);
        public static bool GetButtonDown(string buttonName) => Read(frameAxes, buttonName) != 0f && Read(prevAxes, buttonName) == 0f;

        public static Vector3 mousePosition => mouse;

        internal static void Latch()
        {
            down = new HashSet<KeyCode>(pendingKeys);
            pendingKeys.Clear();
            prevAxes = frameAxes;
            frameAxes = new Dictionary<string, float>(axes);
        }

        internal static void Reset()
        {
            pendingKeys.Clear(); down.Clear();
            axes.Clear(); frameAxes.Clear(); prevAxes.Clear();
            mouse = Vector3.zero;
        }
    }
}
