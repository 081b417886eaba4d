// Stand-in for Unity's Input class (keys fed by the host each frame through Input.BeginFrame; no axes, joysticks or
// touches), with the Touch struct and TouchPhase enum.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1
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

        /// <summary>Forgets every key (held, down and up), e.g. between runs of the host or tests.</summary>
        internal static void ResetInputState()
        {
            s_held.Clear();
            s_down.Clear();
            s_up.Clear();
        }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

        public static float GetAxis(string axisName) { return 0f; }

        public static string[] GetJoystickNames() { return new string[0]; }

        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
    }
}
