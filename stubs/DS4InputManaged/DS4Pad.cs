// Stand-in for DS4InputManaged (the DualShock 4 pad wrapper): a device with four ports.
// Nothing is connected unless a test puts a state on a port with DS4Pad.SetState; GetState then
// returns it. SetVibration records the motor speeds per port; tests read them back with
// DS4Pad.GetVibration. SetLightBar shows nothing; GetLastResult reports on the stand-in itself.
namespace DS4InputManaged
{
    /// <summary>Idle is 0, so a default (empty) state reads as idle.</summary>
    public enum ButtonState
    {
        Idle,
        Pressed
    }

    public struct DS4PadButtons
    {
        private readonly ButtonState m_cross, m_circle, m_square, m_triangle, m_leftShoulder,
            m_rightShoulder, m_start, m_select, m_psButton, m_leftStick, m_rightStick;

        public DS4PadButtons(ButtonState cross, ButtonState circle, ButtonState square, ButtonState triangle,
            ButtonState leftShoulder, ButtonState rightShoulder, ButtonState start, ButtonState select,
            ButtonState psButton, ButtonState leftStick, ButtonState rightStick)
        {
            m_cross = cross;
            m_circle = circle;
            m_square = square;
            m_triangle = triangle;
            m_leftShoulder = leftShoulder;
            m_rightShoulder = rightShoulder;
            m_start = start;
            m_select = select;
            m_psButton = psButton;
            m_leftStick = leftStick;
            m_rightStick = rightStick;
        }

        public ButtonState Cross { get { return m_cross; } }
        public ButtonState Circle { get { return m_circle; } }
        public ButtonState Square { get { return m_square; } }
        public ButtonState Triangle { get { return m_triangle; } }
        public ButtonState LeftShoulder { get { return m_leftShoulder; } }
        public ButtonState RightShoulder { get { return m_rightShoulder; } }
        public ButtonState Start { get { return m_start; } }
        public ButtonState Select { get { return m_select; } }
        public ButtonState PSButton { get { return m_psButton; } }
        public ButtonState LeftStick { get { return m_leftStick; } }
        public ButtonState RightStick { get { return m_rightStick; } }
    }

    public struct DS4PadDPad
    {
        private readonly ButtonState m_up, m_down, m_left, m_right;

        public DS4PadDPad(ButtonState up, ButtonState down, ButtonState left, ButtonState right)
        {
            m_up = up;
            m_down = down;
            m_left = left;
            m_right = right;
        }

        public ButtonState Up { get { return m_up; } }
        public ButtonState Down { get { return m_down; } }
        public ButtonState Left { get { return m_left; } }
        public ButtonState Right { get { return m_right; } }
    }

    public struct DS4PadThumbSticks
    {
        /// <summary>One stick, each axis in -1..1 (values given outside are clamped).</summary>
        public struct StickValue
        {
            private readonly float m_x, m_y;

            public StickValue(float x, float y)
            {
                m_x = Clamp(x, -1f, 1f);
                m_y = Clamp(y, -1f, 1f);
            }

            public float X { get { return m_x; } }
            public float Y { get { return m_y; } }

            internal static float Clamp(float v, float min, float max)
            {
                if (float.IsNaN(v)) return 0f;
                return v < min ? min : (v > max ? max : v);
            }
        }

        private readonly StickValue m_left, m_right;

        public DS4PadThumbSticks(StickValue left, StickValue right)
        {
            m_left = left;
            m_right = right;
        }

        public StickValue Left { get { return m_left; } }
        public StickValue Right { get { return m_right; } }
    }

    public struct DS4PadTriggers
    {
        private readonly float m_left, m_right;

        /// <summary>Each trigger in 0..1 (values given outside are clamped).</summary>
        public DS4PadTriggers(float left, float right)
        {
            m_left = DS4PadThumbSticks.StickValue.Clamp(left, 0f, 1f);
            m_right = DS4PadThumbSticks.StickValue.Clamp(right, 0f, 1f);
        }

        public float Left { get { return m_left; } }
        public float Right { get { return m_right; } }
    }

    /// <summary>A snapshot of one pad. The default value is a disconnected pad with nothing pressed.</summary>
    public struct DS4PadState
    {
        private readonly bool m_isConnected;
        private readonly DS4PadButtons m_buttons;
        private readonly DS4PadDPad m_dPad;
        private readonly DS4PadThumbSticks m_thumbSticks;
        private readonly DS4PadTriggers m_triggers;

        public DS4PadState(bool isConnected, DS4PadButtons buttons, DS4PadDPad dPad,
            DS4PadThumbSticks thumbSticks, DS4PadTriggers triggers)
        {
            m_isConnected = isConnected;
            m_buttons = buttons;
            m_dPad = dPad;
            m_thumbSticks = thumbSticks;
            m_triggers = triggers;
        }

        public bool IsConnected { get { return m_isConnected; } }
        public DS4PadButtons Buttons { get { return m_buttons; } }
        public DS4PadDPad DPad { get { return m_dPad; } }
        public DS4PadThumbSticks ThumbSticks { get { return m_thumbSticks; } }
        public DS4PadTriggers Triggers { get { return m_triggers; } }
    }

    /// <summary>The last motor speeds sent to a port (0..1 each).</summary>
    public struct DS4Vibration
    {
        public readonly float LeftMotor;
        public readonly float RightMotor;

        public DS4Vibration(float leftMotor, float rightMotor)
        {
            LeftMotor = leftMotor;
            RightMotor = rightMotor;
        }
    }

    public static class DS4Pad
    {
        /// <summary>The stages GetLastResult can report on.</summary>
        public enum LastCall
        {
            Link,
            Init,
            Read
        }

        private const int PortCount = 4;

        private static readonly DS4PadState[] s_states = new DS4PadState[PortCount];
        private static readonly DS4Vibration[] s_vibrations = new DS4Vibration[PortCount];

        /// <summary>The state of a port as a test set it; disconnected otherwise (and for ports outside 0..3).</summary>
        public static DS4PadState GetState(int port)
        {
            if (port < 0 || port >= PortCount)
            {
                return new DS4PadState();
            }
            return s_states[port];
        }

        /// <summary>A text about the stand-in (there is no native library to link, initialise or read).</summary>
        public static string GetLastResult(LastCall call)
        {
            return "stand-in: no native library";
        }

        /// <summary>No light bar to light.</summary>
        public static void SetLightBar(int port, int r, int g, int b)
        {
        }

        /// <summary>Records the motor speeds (clamped to 0..1) for the port.</summary>
        public static void SetVibration(int port, float leftMotor, float rightMotor)
        {
            if (port < 0 || port >= PortCount)
            {
                return;
            }
            s_vibrations[port] = new DS4Vibration(
                DS4PadThumbSticks.StickValue.Clamp(leftMotor, 0f, 1f),
                DS4PadThumbSticks.StickValue.Clamp(rightMotor, 0f, 1f));
        }

        // ---- For tests ----

        /// <summary>Puts a pad state on a port; GetState returns it from then on.</summary>
        public static void SetState(int port, DS4PadState state)
        {
            s_states[port] = state;
        }

        /// <summary>The last vibration set on the port (0, 0 if none).</summary>
        public static DS4Vibration GetVibration(int port)
        {
            return s_vibrations[port];
        }

        /// <summary>Disconnects every port and clears the recorded vibrations.</summary>
        public static void ResetAll()
        {
            System.Array.Clear(s_states);
            System.Array.Clear(s_vibrations);
        }
    }
}
