// Stand-in for XInputDotNetPure (the XInput gamepad wrapper): a device with four pad slots.
// Nothing is connected unless a test puts a state in a slot with GamePad.SetState; GetState then
// returns that state (with the dead zone applied when one is passed). SetVibration records the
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

    /// <summary>
    /// How GetState(index, deadZone) filters the sticks. IndependentAxes zeroes each axis inside the
    /// dead zone; Circular zeroes the stick when its length is inside the dead zone; None leaves the
    /// values as they are. Outside the dead zone the rest of the range is rescaled to 0..1.
    /// </summary>
    public enum GamePadDeadZone
    {
        Circular,
        IndependentAxes,
        None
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
        private readonly uint m_packetNumber;
        private readonly GamePadButtons m_buttons;
        private readonly GamePadDPad m_dPad;
        private readonly GamePadThumbSticks m_thumbSticks;
        private readonly GamePadTriggers m_triggers;

        public GamePadState(bool isConnected, GamePadButtons buttons, GamePadDPad dPad,
            GamePadThumbSticks thumbSticks, GamePadTriggers triggers)
            : this(isConnected, 0u, buttons, dPad, thumbSticks, triggers)
        {
        }

        public GamePadState(bool isConnected, uint packetNumber, GamePadButtons buttons, GamePadDPad dPad,
            GamePadThumbSticks thumbSticks, GamePadTriggers triggers)
        {
            m_isConnected = isConnected;
            m_packetNumber = packetNumber;
            m_buttons = buttons;
            m_dPad = dPad;
            m_thumbSticks = thumbSticks;
            m_triggers = triggers;
        }

        public bool IsConnected { get { return m_isConnected; } }
        public uint PacketNumber { get { return m_packetNumber; } }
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
        public const int SlotCount = 4;

        // XInput's usual stick dead zones (7849 and 8689 of 32767).
        public const float LeftStickDeadZone = 7849f / 32767f;
        public const float RightStickDeadZone = 8689f / 32767f;

        private static readonly object s_lock = new object();
        private static readonly GamePadState[] s_states = new GamePadState[SlotCount];
        private static readonly GamePadVibration[] s_vibrations = new GamePadVibration[SlotCount];

        /// <summary>The state of a slot exactly as set (no dead zone). Disconnected unless a test set one.</summary>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            int slot = (int)playerIndex;
            if (slot < 0 || slot >= SlotCount)
            {
                return new GamePadState();
            }
            lock (s_lock)
            {
                return s_states[slot];
            }
        }

        /// <summary>The state of a slot with the given dead zone applied to both sticks.</summary>
        public static GamePadState GetState(PlayerIndex playerIndex, GamePadDeadZone deadZone)
        {
            GamePadState raw = GetState(playerIndex);
            if (deadZone == GamePadDeadZone.None)
            {
                return raw;
            }
            GamePadThumbSticks sticks = new GamePadThumbSticks(
                ApplyDeadZone(raw.ThumbSticks.Left, LeftStickDeadZone, deadZone),
                ApplyDeadZone(raw.ThumbSticks.Right, RightStickDeadZone, deadZone));
            return new GamePadState(raw.IsConnected, raw.PacketNumber, raw.Buttons, raw.DPad, sticks, raw.Triggers);
        }

        /// <summary>Records the motor speeds (clamped to 0..1) for the slot.</summary>
        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {
            int slot = (int)playerIndex;
            if (slot < 0 || slot >= SlotCount)
            {
                return;
            }
            lock (s_lock)
            {
                s_vibrations[slot] = new GamePadVibration(
                    GamePadThumbSticks.StickValue.Clamp(leftMotor, 0f, 1f),
                    GamePadThumbSticks.StickValue.Clamp(rightMotor, 0f, 1f));
            }
        }

        // ---- For tests ----

        /// <summary>Puts a pad state in a slot; GetState returns it from then on.</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            int slot = (int)playerIndex;
            if (slot < 0 || slot >= SlotCount)
            {
                throw new System.ArgumentOutOfRangeException("playerIndex");
            }
            lock (s_lock)
            {
                s_states[slot] = state;
            }
        }

        /// <summary>Empties a slot: the pad reads as disconnected again.</summary>
        public static void Disconnect(PlayerIndex playerIndex)
        {
            SetState(playerIndex, new GamePadState());
        }

        /// <summary>The last vibration set on the slot (0, 0 if none).</summary>
        public static GamePadVibration GetVibration(PlayerIndex playerIndex)
        {
            int slot = (int)playerIndex;
            if (slot < 0 || slot >= SlotCount)
            {
                return new GamePadVibration();
            }
            lock (s_lock)
            {
                return s_vibrations[slot];
            }
        }

        /// <summary>Disconnects every slot and clears the recorded vibrations.</summary>
        public static void ResetAll()
        {
            lock (s_lock)
            {
                for (int i = 0; i < SlotCount; i++)
                {
                    s_states[i] = new GamePadState();
                    s_vibrations[i] = new GamePadVibration();
                }
            }
        }

        private static GamePadThumbSticks.StickValue ApplyDeadZone(GamePadThumbSticks.StickValue stick,
            float zone, GamePadDeadZone mode)
        {
            if (mode == GamePadDeadZone.IndependentAxes)
            {
                return new GamePadThumbSticks.StickValue(Rescale(stick.X, zone), Rescale(stick.Y, zone));
            }

            // Circular
            float length = (float)System.Math.Sqrt(stick.X * stick.X + stick.Y * stick.Y);
            if (length <= zone)
            {
                return new GamePadThumbSticks.StickValue(0f, 0f);
            }
            float scaled = System.Math.Min(1f, (length - zone) / (1f - zone));
            float factor = scaled / length;
            return new GamePadThumbSticks.StickValue(stick.X * factor, stick.Y * factor);
        }

        private static float Rescale(float value, float zone)
        {
            float magnitude = System.Math.Abs(value);
            if (magnitude <= zone)
            {
                return 0f;
            }
            float scaled = System.Math.Min(1f, (magnitude - zone) / (1f - zone));
            return value < 0f ? -scaled : scaled;
        }
    }
}
