// Stand-in for Unity's Input class (keys fed by the host each frame through Input.BeginFrame; no axes, joysticks or
// touches), with the Touch struct and TouchPhase enum.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        private int m_FingerId;
        private Vector2 m_Position;
        private Vector2 m_DeltaPosition;
        private float m_DeltaTime;
        private int m_TapCount;
        private TouchPhase m_Phase;

        public int fingerId { get { return m_FingerId; } set { m_FingerId = value; } }
        public Vector2 position { get { return m_Position; } set { m_Position = value; } }
        public Vector2 deltaPosition { get { return m_DeltaPosition; } set { m_DeltaPosition = value; } }
        public float deltaTime { get { return m_DeltaTime; } set { m_DeltaTime = value; } }
        public int tapCount { get { return m_TapCount; } set { m_TapCount = value; } }
        public TouchPhase phase { get { return m_Phase; } set { m_Phase = value; } }
    }

    public static class Input
    {
        private static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        private static Vector3 s_mousePosition = Vector3.zero;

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
            s_mousePosition = Vector3.zero;
        }

        /// <summary>Sets the pointer position in pixels (bottom-left origin) that mousePosition reports.</summary>
        internal static void SetMousePosition(Vector3 position) { s_mousePosition = position; }

        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }

        public static string[] GetJoystickNames() { return new string[0]; }

        public static bool anyKey { get { return s_held.Count > 0; } }
        public static bool anyKeyDown { get { return s_down.Count > 0; } }
        public static string inputString { get { return string.Empty; } }
        public static Vector3 mousePosition { get { return s_mousePosition; } }

        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }
        public static bool touchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
    }
}
