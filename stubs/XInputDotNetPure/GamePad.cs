// Stand-in for XInputDotNetPure (the XInput gamepad wrapper): a device with four pad slots.
// Nothing is connected unless a test puts a state in a slot with GamePad.SetState; GetState then
// returns that state. SetVibration records the
// motor speeds per slot; tests read them back with GamePad.GetVibration.
namespace XInputDotNetPure
{
    /// <summary>Released is 0, so a default (empty) state reads as released.</summary>
    public enum ButtonState
    {
        Released,
        Pressed
    }

    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    public struct GamePadButtons
    {
        private readonly ButtonState m_start, m_back, m_leftStick, m_rightStick, m_leftShoulder,
            m_rightShoulder, m_guide, m_a, m_b, m_x, m_y;

        public GamePadButtons(ButtonState start, ButtonState back, ButtonState leftStick, ButtonState rightStick,
            ButtonState leftShoulder, ButtonState rightShoulder, ButtonState guide,
            ButtonState a, ButtonState b, ButtonState x, ButtonState y)
        {
            m_start = start;
            m_back = back;
            m_leftStick = leftStick;
            m_rightStick = rightStick;
            m_leftShoulder = leftShoulder;
            m_rightShoulder = rightShoulder;
            m_guide = guide;
            m_a = a;
            m_b = b;
            m_x = x;
            m_y = y;
        }

        public ButtonState Start { get { return m_start; } }
        public ButtonState Back { get { return m_back; } }
        public ButtonState LeftStick { get { return m_leftStick; } }
        public ButtonState RightStick { get { return m_rightStick; } }
        public ButtonState LeftShoulder { get { return m_leftShoulder; } }
        public ButtonState RightShoulder { get { return m_rightShoulder; } }
        public ButtonState Guide { get { return m_guide; } }
        public ButtonState A { get { return m_a; } }
        public ButtonState B { get { return m_b; } }
        public ButtonState X { get { return m_x; } }
        public ButtonState Y { get { return m_y; } }
    }

    public struct GamePadDPad
    {
        private readonly ButtonState m_up, m_down, m_left, m_right;

        public GamePadDPad(ButtonState up, ButtonState down, ButtonState left, ButtonState right)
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

    public struct GamePadThumbSticks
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

        public GamePadThumbSticks(StickValue left, StickValue right)
        {
            m_left = left;
            m_right = right;
        }

        public StickValue Left { get { return m_left; } }
        public StickValue Right { get { return m_right; } }
    }

    public struct GamePadTriggers
    {
        private readonly float m_left, m_right;

        /// <summary>Each trigger in 0..1 (values given outside are clamped).</summary>
        public GamePadTriggers(float left, float right)
        {
            m_left = GamePadThumbSticks.StickValue.Clamp(left, 0f, 1f);
            m_right = GamePadThumbSticks.StickValue.Clamp(right, 0f, 1f);
        }

        public float Left { get { return m_left; } }
        public float Right { get { return m_right; } }
    }

    /// <summary>A snapshot of one pad. The default value is a disconnected pad with nothing pressed.</summary>
    public struct GamePadState
    {
        private readonly bool m_isConnected;
        private readonly GamePadButtons m_buttons;
        private readonly GamePadDPad m_dPad;
        private readonly GamePadThumbSticks m_thumbSticks;
        private readonly GamePadTriggers m_triggers;

        public GamePadState(bool isConnected, GamePadButtons buttons, GamePadDPad dPad,
            GamePadThumbSticks thumbSticks, GamePadTriggers triggers)
        {
            m_isConnected = isConnected;
            m_buttons = buttons;
            m_dPad = dPad;
            m_thumbSticks = thumbSticks;
            m_triggers = triggers;
        }

        public bool IsConnected { get { return m_isConnected; } }
        public GamePadButtons Buttons { get { return m_buttons; } }
        public GamePadDPad DPad { get { return m_dPad; } }
        public GamePadThumbSticks ThumbSticks { get { return m_thumbSticks; } }
        public GamePadTriggers Triggers { get { return m_triggers; } }
    }

    /// <summary>The last motor speeds sent to a pad slot (0..1 each).</summary>
    public struct GamePadVibration
    {
        public readonly float LeftMotor;
        public readonly float RightMotor;

        public GamePadVibration(float leftMotor, float rightMotor)
        {
            LeftMotor = leftMotor;
            RightMotor = rightMotor;
        }
    }

    public static class GamePad
    {
        private const int SlotCount = 4;

        private static readonly GamePadState[] s_states = new GamePadState[SlotCount];
        private static readonly GamePadVibration[] s_vibrations = new GamePadVibration[SlotCount];

        /// <summary>The state of a slot as set. Disconnected unless a test set one.</summary>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            int slot = (int)playerIndex;
            if (slot < 0 || slot >= SlotCount)
            {
                return new GamePadState();
            }
            return s_states[slot];
        }

        /// <summary>Records the motor speeds (clamped to 0..1) for the slot.</summary>
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            int slot = (int)playerIndex;
            if (slot < 0 || slot >= SlotCount)
            {
                return;
            }
            s_vibrations[slot] = new GamePadVibration(
                GamePadThumbSticks.StickValue.Clamp(leftMotor, 0f, 1f),
                GamePadThumbSticks.StickValue.Clamp(rightMotor, 0f, 1f));
        }

        // ---- For tests ----

        /// <summary>Puts a pad state in a slot; GetState returns it from then on.</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            s_states[(int)playerIndex] = state;
        }

        /// <summary>The last vibration set on the slot (0, 0 if none).</summary>
        public static GamePadVibration GetVibration(PlayerIndex playerIndex)
        {
            return s_vibrations[(int)playerIndex];
        }

        /// <summary>Disconnects every slot and clears the recorded vibrations.</summary>
        public static void ResetAll()
        {
            System.Array.Clear(s_states);
            System.Array.Clear(s_vibrations);
        }
    }
}
