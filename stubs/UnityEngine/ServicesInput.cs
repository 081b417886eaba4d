// Stand-in for Unity's Input class (keys fed by the host each frame through Input.BeginFrame, joystick buttons
// among them as their KeyCodes; joystick names and axes only as the host or a test sets them with
// SetJoystickNames/SetAxis; no touches), with the Touch struct and TouchPhase enum.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2
    }

    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    public static class Input
    {
        private static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        private static string[] s_joystickNames = new string[0];
        private static Dictionary<string, float> s_axes = new Dictionary<string, float>();

        /// <summary>
        /// Called by the player loop at the start of each frame with the keys held in that frame.
        /// GetKeyDown is true in the first frame a key is held, GetKeyUp in the first frame after it is released.
        /// </summary>
        internal static void BeginFrame(ICollection<KeyCode> held)
        {
            HashSet<KeyCode> now = held == null ? new HashSet<KeyCode>() : new HashSet<KeyCode>(held);
            s_down.Clear();
            s_up.Clear();
            foreach (KeyCode k in now) if (!s_held.Contains(k)) s_down.Add(k);
            foreach (KeyCode k in s_held) if (!now.Contains(k)) s_up.Add(k);
            s_held = now;
        }

        /// <summary>Forgets every key (held, down and up), joystick and axis, e.g. between runs of the host or tests.</summary>
        internal static void ResetInputState()
        {
            s_held.Clear();
            s_down.Clear();
            s_up.Clear();
            s_joystickNames = new string[0];
            s_axes.Clear();
        }

        /// <summary>The joysticks connected, in order (joystick 1 first); GetJoystickNames returns them from then on.</summary>
        public static void SetJoystickNames(params string[] names) { s_joystickNames = (string[])names.Clone(); }

        /// <summary>Puts an axis (e.g. "joystick 1 analog 0") at a value; GetAxis returns it from then on.</summary>
        public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

        public static float GetAxis(string axisName) { float v; return s_axes.TryGetValue(axisName, out v) ? v : 0f; }

        public static string[] GetJoystickNames() { return (string[])s_joystickNames.Clone(); }

        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
    }
}
