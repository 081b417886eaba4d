// Stand-in for DS4InputManaged (the DualShock 4 pad wrapper): a device with four ports.
// Nothing is connected unless a test puts a state on a port with DS4Pad.SetState; GetState then
// returns it. SetVibration and SetLightBar record what was sent per port; tests read them back
// with DS4Pad.GetVibration and DS4Pad.GetLightBar. GetLastResult reports on the stand-in itself.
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

    /// <summary>The last light bar colour sent to a port (0..255 each).</summary>
    public struct DS4LightBar
    {
        public readonly int R;
        public readonly int G;
        public readonly int B;

        public DS4LightBar(int r, int g, int b)
        {
            R = r;
            G = g;
            B = b;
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

        public const int PortCount = 4;

        private static readonly object s_lock = new object();
        private static readonly DS4PadState[] s_states = new DS4PadState[PortCount];
        private static readonly DS4Vibration[] s_vibrations = new DS4Vibration[PortCount];
        private static readonly DS4LightBar[] s_lightBars = new DS4LightBar[PortCount];
        private static string s_lastRead = "no read yet";

        /// <summary>The state of a port as a test set it; disconnected otherwise (and for ports outside 0..3).</summary>
        public static DS4PadState GetState(int port)
        {
            lock (s_lock)
            {
                if (port < 0 || port >= PortCount)
                {
                    s_lastRead = "port " + port + ": no such port";
                    return new DS4PadState();
                }
                DS4PadState state = s_states[port];
                s_lastRead = "port " + port + ": " + (state.IsConnected ? "connected" : "no pad");
                return state;
            }
        }

        /// <summary>A text about the stand-in's last call of that kind (there is no native library to link or initialise).</summary>
        public static string GetLastResult(LastCall call)
        {
            switch (call)
            {
                case LastCall.Link:
                    return "stand-in: no native library to link";
                case LastCall.Init:
                    return "stand-in: ready";
                default:
                    lock (s_lock)
                    {
                        return s_lastRead;
                    }
            }
        }

        /// <summary>Records the light bar colour (each channel clamped to 0..255) for the port.</summary>
        public static void SetLightBar(int port, int r, int g, int b)
        {
            if (port < 0 || port >= PortCount)
            {
                return;
            }
            lock (s_lock)
            {
                s_lightBars[port] = new DS4LightBar(ClampByte(r), ClampByte(g), ClampByte(b));
            }
        }

        /// <summary>Records the motor speeds (clamped to 0..1) for the port.</summary>
        public static void SetVibration(int port, float leftMotor, float rightMotor)
        {
            if (port < 0 || port >= PortCount)
            {
                return;
            }
            lock (s_lock)
            {
                s_vibrations[port] = new DS4Vibration(
                    DS4PadThumbSticks.StickValue.Clamp(leftMotor, 0f, 1f),
                    DS4PadThumbSticks.StickValue.Clamp(rightMotor, 0f, 1f));
            }
        }

        // ---- For tests ----

        /// <summary>Puts a pad state on a port; GetState returns it from then on.</summary>
        public static void SetState(int port, DS4PadState state)
        {
            if (port < 0 || port >= PortCount)
            {
                throw new System.ArgumentOutOfRangeException("port");
            }
            lock (s_lock)
            {
                s_states[port] = state;
            }
        }

        /// <summary>Empties a port: the pad reads as disconnected again.</summary>
        public static void Disconnect(int port)
        {
            SetState(port, new DS4PadState());
        }

        /// <summary>The last vibration set on the port (0, 0 if none).</summary>
        public static DS4Vibration GetVibration(int port)
        {
            if (port < 0 || port >= PortCount)
            {
                return new DS4Vibration();
            }
            lock (s_lock)
            {
                return s_vibrations[port];
            }
        }

        /// <summary>The last light bar colour set on the port (0, 0, 0 if none).</summary>
        public static DS4LightBar GetLightBar(int port)
        {
            if (port < 0 || port >= PortCount)
            {
                return new DS4LightBar();
            }
            lock (s_lock)
            {
                return s_lightBars[port];
            }
        }

        /// <summary>Disconnects every port and clears recorded vibrations and light bars.</summary>
        public static void ResetAll()
        {
            lock (s_lock)
            {
                for (int i = 0; i < PortCount; i++)
                {
                    s_states[i] = new DS4PadState();
                    s_vibrations[i] = new DS4Vibration();
                    s_lightBars[i] = new DS4LightBar();
                }
                s_lastRead = "no read yet";
            }
        }

        private static int ClampByte(int v)
        {
            return v < 0 ? 0 : (v > 255 ? 255 : v);
        }
    }
}
