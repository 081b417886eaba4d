/*
 * Adapts one DualShock 4 pad, read through DS4Pad on a fixed port, to the game's IPlatformInput
 * interface by comparing two consecutive pad snapshots to answer pressed, held and released
 * queries. UpdateKeyStates must be called once per frame before any query. It decides whether the
 * left stick or the D-pad drives direction, raises the shared connection event on a change, then
 * moves the current snapshot into the previous one and reads a new one. Direction queries use
 * stick thresholds or the D-pad depending on that mode, action queries look up the button bound to
 * each game input in m_keyBindings, and GUI and raw queries read fixed or translated buttons.
 * Bindings are saved to and restored from a joystick profile as integer strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using DS4InputManaged;

namespace Platform
{
    /// <summary>
    /// Every edge query compares m_prevPadState with m_padState: Pressed means idle then pressed,
    /// Down or Held means pressed in both, and Release means pressed then idle.
    /// </summary>
    public class DualShock4Controller : UserInput, IPlatformInput
    {
        /// <summary>
        /// Used only by ControllerID and the number shown in DisplayName; every DS4Pad call uses
        /// m_portID instead.
        /// </summary>
        private int m_controllerID;
        /// <summary>
        /// Port index passed to every DS4Pad call: state reads, light bar and vibration.
        /// </summary>
        private int m_portID;
        /// <summary>
        /// Stays -1 until AssociateWithPlayer assigns a player.
        /// </summary>
        private int m_playerID;
        /// <summary>
        /// Maps each rebindable game input to a pad button. Only keys written by ResetKeyBindings
        /// or SetKeyBinding exist, which is why GetKeyBinding answers directions and START without
        /// a lookup.
        /// </summary>
        private Dictionary<PlayerInput.INPUT_TYPE, DualShockButton> m_keyBindings;

        /// <summary>
        /// Newest snapshot, read at the end of UpdateKeyStates and once in the constructor.
        /// </summary>
        private DS4PadState m_padState;
        /// <summary>
        /// Snapshot from the update before, compared with m_padState to detect edges.
        /// </summary>
        private DS4PadState m_prevPadState;
        /// <summary>
        /// Direction-mode flags. At most one is ever true, and whichever input set its flag keeps
        /// the other locked out until it returns to neutral (see UpdateKeyStates).
        /// </summary>
        private bool m_usingStick;
        private bool m_usingDPad;
        /// <summary>
        /// Last known connection state. It starts true, so a pad first read as disconnected raises
        /// the event with false on the first update.
        /// </summary>
        private bool m_isPadConnected;

        /// <summary>
        /// Trigger travel above which L2 and R2 count as pressed. The comparison is strict, so
        /// exactly 0.75 is Idle.
        /// </summary>
        private readonly float kTriggersActionRange = 0.75f;
        /// <summary>
        /// Left-stick deflection per axis that counts as a direction, also strict: 0.25 is neutral,
        /// 0.26 is a direction, and -0.26 is the opposite direction.
        /// </summary>
        private readonly float kSticksActionRange = 0.25f;

        /// <summary>
        /// Static, so one subscription hears every controller instance; the handler receives the
        /// instance and its new connection state.
        /// </summary>
        public static event OnControllerConnectionDelegate OnControllerEvent;
        public delegate void OnControllerConnectionDelegate(IPlatformInput aInput, bool aIsConnected);

        /// <summary>
        /// The initial read fills only m_padState. The first UpdateKeyStates then checks that
        /// snapshot's connection state against the assumed true and shifts it into m_prevPadState.
        /// </summary>
        public DualShock4Controller(int aControllerID, int aPortID)
        {
            m_controllerID = aControllerID;
            m_playerID = -1;
            m_portID = aPortID;

            m_usingStick = false;
            m_usingDPad = false;

            // Set the default key sets
            m_keyBindings = new Dictionary<PlayerInput.INPUT_TYPE, DualShockButton>(20);

            m_padState = DS4Pad.GetState(m_portID);
            m_isPadConnected = true;

            // Logs the library's stored results for its link, init and read steps; nothing here
            // acts on them.
            Debug.Log("DS4: LibLink: " + DS4Pad.GetLastResult(DS4Pad.LastCall.Link));
            Debug.Log("DS4: LibInit: " + DS4Pad.GetLastResult(DS4Pad.LastCall.Init));
            Debug.Log("DS4: Read: " + DS4Pad.GetLastResult(DS4Pad.LastCall.Read));

            // Must run after the dictionary is created. It adds the seven keys the action
            // properties index, so without it every action query throws KeyNotFoundException.
            ResetKeyBindings();
        }

        public int ControllerID
        {
            get { return m_controllerID; }
        }

        public int PlayerID
        {
            get { return m_playerID; }
        }

        public ButtonStyle InputStyle
        {
            get { return ButtonStyle.DualShock; }
        }

        public string DisplayName
        {
            // IDs are zero-based, so controller 0 shows as "#1".
            get { return "DualShock4 Controller #" + (m_controllerID + 1); }
        }

        /// <summary>
        /// Reduces any button, digital or analog, to Pressed or Idle for the given snapshot, so
        /// edge checks compare two snapshots the same way. Digital buttons pass their reported
        /// state through. L2 and R2 compare the analog trigger with kTriggersActionRange, so 0.8
        /// gives Pressed and 0.5 gives Idle. Any button without a case, including an out-of-range
        /// value stored by SetKeyBinding, falls to Idle.
        /// </summary>
        public ButtonState GetButtonState(DualShockButton aBtn, DS4PadState aPadState)
        {
            ButtonState state = ButtonState.Idle;

            switch (aBtn)
            {
                case DualShockButton.Cross:
                    state = aPadState.Buttons.Cross; break;
                case DualShockButton.Circle:
                    state = aPadState.Buttons.Circle; break;
                case DualShockButton.Square:
                    state = aPadState.Buttons.Square; break;
                case DualShockButton.Triangle:
                    state = aPadState.Buttons.Triangle; break;
                case DualShockButton.R1:
                    state = aPadState.Buttons.RightShoulder; break;
                case DualShockButton.L1:
                    state = aPadState.Buttons.LeftShoulder; break;
                case DualShockButton.Start:
                    state = aPadState.Buttons.Start; break;
                case DualShockButton.PSButton:
                    state = aPadState.Buttons.PSButton; break;
                case DualShockButton.Select:
                    state = aPadState.Buttons.Select; break;
                case DualShockButton.L3:
                    state = aPadState.Buttons.LeftStick; break;
                case DualShockButton.R3:
                    state = aPadState.Buttons.RightStick; break;
                case DualShockButton.DPadDown:
                    state = aPadState.DPad.Down; break;
                case DualShockButton.DPadUp:
                    state = aPadState.DPad.Up; break;
                case DualShockButton.DPadLeft:
                    state = aPadState.DPad.Left; break;
                case DualShockButton.DPadRight:
                    state = aPadState.DPad.Right; break;
                case DualShockButton.L2:
                    state = (aPadState.Triggers.Left > kTriggersActionRange) ? ButtonState.Pressed : ButtonState.Idle; break;
                case DualShockButton.R2:
                    state = (aPadState.Triggers.Right > kTriggersActionRange) ? ButtonState.Pressed : ButtonState.Idle; break;
                default:
                    break;
            }

            return state;
        }

        public DS4PadState GetGamePadState()
        {
            // Returns the newest snapshot, not the previous one.
            return m_padState;
        }

        /// <summary>
        /// Fires on the update where stick X crosses +0.25 (previous below, current above), unless
        /// the D-pad owns direction, and then sets m_usingStick. Reading this getter therefore
        /// changes what the other direction getters return later in the same frame. If the stick is
        /// in use but did not just cross, the getter returns false rather than checking the D-pad.
        /// Example: X of 0.1 then 0.6 gives true, while 0.6 then 0.7 gives false.
        /// </summary>
        public bool RightPressed
        {
            get
            {
                if (!m_usingDPad)
                {
                    if (m_prevPadState.ThumbSticks.Left.X<kSticksActionRange)
                    {
                        if (m_padState.ThumbSticks.Left.X>kSticksActionRange)
                        {
                            m_usingStick = true;
                            return true;
                        }
                    }
                }

                if (m_usingStick)
                    return false;

                // This D-pad edge is checked without requiring m_usingDPad. On the first frame of
                // a press that flag is still false, because UpdateKeyStates set it from the
                // snapshot that is now the previous one.
                return (GetButtonState(DualShockButton.DPadRight,m_prevPadState) == ButtonState.Idle) && (GetButtonState(DualShockButton.DPadRight,m_padState) == ButtonState.Pressed);
            }
        }

        /// <summary>
        /// Held requires both snapshots past the threshold in the active mode, and is false when
        /// neither mode is active. D-pad example: a press on frame N gives RightPressed. On frame
        /// N+1 UpdateKeyStates sees the pressed snapshot and sets m_usingDPad, so this returns true
        /// while the button stays down.
        /// </summary>
        public bool RightDown
        {
            get
            {
                if (m_usingStick)
                {
                    return ((m_prevPadState.ThumbSticks.Left.X>kSticksActionRange) && (m_padState.ThumbSticks.Left.X>kSticksActionRange));
                }

                if (!m_usingDPad)
                    return false;
                return (GetButtonState(DualShockButton.DPadRight,m_prevPadState) == ButtonState.Pressed) && (GetButtonState(DualShockButton.DPadRight,m_padState) == ButtonState.Pressed);
            }
        }

        /// <summary>
        /// True on the first update back inside the threshold, or on the D-pad release. The mode
        /// flag is still set at that point, because UpdateKeyStates computed it from the snapshot
        /// that was still deflected or pressed.
        /// </summary>
        public bool RightRelease
        {
            get
            {
                if (m_usingStick)
                {
                    return (m_prevPadState.ThumbSticks.Left.X>kSticksActionRange) && (m_padState.ThumbSticks.Left.X<kSticksActionRange);
                }

                if (!m_usingDPad)
                    return false;
                return (GetButtonState(DualShockButton.DPadRight,m_prevPadState) == ButtonState.Pressed) && (GetButtonState(DualShockButton.DPadRight,m_padState) == ButtonState.Idle);
            }
        }

        /// <summary>
        /// Negative-X mirror of RightPressed: previous X above -0.25 and current X below it, for
        /// example -0.1 then -0.5.
        /// </summary>
        public bool LeftPressed
        {
            get
            {
                if (!m_usingDPad)
                {
                    if (m_prevPadState.ThumbSticks.Left.X>-kSticksActionRange)
                    {
                        if (m_padState.ThumbSticks.Left.X<-kSticksActionRange)
                        {
                            m_usingStick = true;
                            return true;
                        }
                    }
                }

                if (m_usingStick)
                    return false;

                return (GetButtonState(DualShockButton.DPadLeft,m_prevPadState) == ButtonState.Idle) && (GetButtonState(DualShockButton.DPadLeft,m_padState) == ButtonState.Pressed);
            }
        }

        /// <summary>
        /// Negative-X counterpart of RightDown: both snapshots below -0.25 while the stick is in
        /// use.
        /// </summary>
        public bool LeftDown
        {
            get
            {
                if (m_usingStick)
                {
                    return (m_prevPadState.ThumbSticks.Left.X<-kSticksActionRange) && (m_padState.ThumbSticks.Left.X<-kSticksActionRange);
                }

                if (!m_usingDPad)
                    return false;
                return (GetButtonState(DualShockButton.DPadLeft,m_prevPadState) == ButtonState.Pressed) && (GetButtonState(DualShockButton.DPadLeft,m_padState) == ButtonState.Pressed);
            }
        }

        /// <summary>
        /// Previous X below -0.25 and current X above it, for example -0.5 then -0.1.
        /// </summary>
        public bool LeftRelease
        {
            get
            {
                if (m_usingStick)
                {
                    return (m_prevPadState.ThumbSticks.Left.X<-kSticksActionRange) && (m_padState.ThumbSticks.Left.X>-kSticksActionRange);
                }

                if (!m_usingDPad)
                    return false;
                return (GetButtonState(DualShockButton.DPadLeft,m_prevPadState) == ButtonState.Pressed) && (GetButtonState(DualShockButton.DPadLeft,m_padState) == ButtonState.Idle);
            }
        }

        /// <summary>
        /// Uses the stick's Y axis with positive treated as up; DownPressed uses the negative
        /// threshold for the opposite direction.
        /// </summary>
        public bool UpPressed
        {
            get
            {
                if (!m_usingDPad)
                {
                    if (m_prevPadState.ThumbSticks.Left.Y<kSticksActionRange)
                    {
                        if (m_padState.ThumbSticks.Left.Y>kSticksActionRange)
                        {
                            m_usingStick = true;
                            return true;
                        }
                    }
                }

                if (m_usingStick)
                    return false;

                return (GetButtonState(DualShockButton.DPadUp,m_prevPadState) == ButtonState.Idle) && (GetButtonState(DualShockButton.DPadUp,m_padState) == ButtonState.Pressed);
            }
        }

        public bool UpDown
        {
            get
            {
                if (m_usingStick)
                {
                    return ((m_prevPadState.ThumbSticks.Left.Y>kSticksActionRange) && (m_padState.ThumbSticks.Left.Y>kSticksActionRange));
                }

                if (!m_usingDPad)
                    return false;
                return (GetButtonState(DualShockButton.DPadUp,m_prevPadState) == ButtonState.Pressed) && (GetButtonState(DualShockButton.DPadUp,m_padState) == ButtonState.Pressed);
            }
        }

        public bool UpRelease
        {
            get
            {
                if (m_usingStick)
                {
                    return (m_prevPadState.ThumbSticks.Left.Y>kSticksActionRange) && (m_padState.ThumbSticks.Left.Y<kSticksActionRange);
                }

                if (!m_usingDPad)
                    return false;
                return (GetButtonState(DualShockButton.DPadUp,m_prevPadState) == ButtonState.Pressed) && (GetButtonState(DualShockButton.DPadUp,m_padState) == ButtonState.Idle);
            }
        }

        /// <summary>
        /// Previous Y above -0.25 and current Y below it, with the same side effect on m_usingStick
        /// as the other Pressed getters.
        /// </summary>
        public bool DownPressed
        {
            get
            {
                if (!m_usingDPad)
                {
                    if (m_prevPadState.ThumbSticks.Left.Y>-kSticksActionRange)
                    {
                        if (m_padState.ThumbSticks.Left.Y<-kSticksActionRange)
                        {
                            m_usingStick = true;
                            return true;
                        }
                    }
                }

                if (m_usingStick)
                    return false;

                return (GetButtonState(DualShockButton.DPadDown,m_prevPadState) == ButtonState.Idle) && (GetButtonState(DualShockButton.DPadDown,m_padState) == ButtonState.Pressed);
            }
        }

        public bool DownDown
        {
            get
            {
                if (m_usingStick)
                {
                    return (m_prevPadState.ThumbSticks.Left.Y<-kSticksActionRange) && (m_padState.ThumbSticks.Left.Y<-kSticksActionRange);
                }

                if (!m_usingDPad)
                    return false;
                return (GetButtonState(DualShockButton.DPadDown,m_prevPadState) == ButtonState.Pressed) && (GetButtonState(DualShockButton.DPadDown,m_padState) == ButtonState.Pressed);
            }
        }

        /// <summary>
        /// Stick release on the negative Y side, for example Y of -0.4 then -0.2.
        /// </summary>
        public bool DownRelease
        {
            get
            {
                if (m_usingStick)
                {
                    return (m_prevPadState.ThumbSticks.Left.Y<-kSticksActionRange) && (m_padState.ThumbSticks.Left.Y>-kSticksActionRange);
                }

                if (!m_usingDPad)
                    return false;
                return (GetButtonState(DualShockButton.DPadDown,m_prevPadState) == ButtonState.Pressed) && (GetButtonState(DualShockButton.DPadDown,m_padState) == ButtonState.Idle);
            }
        }

        /// <summary>
        /// Action edges read whichever button is bound at the moment of the query, so a rebind
        /// through SetKeyBinding applies to the next query. The same button is checked in both
        /// snapshots.
        /// </summary>
        public bool PunchPressed
        {
            get
            {
                // The indexer throws if PUNCH has no entry; ResetKeyBindings in the constructor
                // creates one.
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.PUNCH];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Idle)&&(GetButtonState(btn,m_padState) == ButtonState.Pressed);
            }
        }

        public bool PunchDown
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.PUNCH];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Pressed)&&(GetButtonState(btn,m_padState) == ButtonState.Pressed);
            }
        }

        public bool PunchRelease
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.PUNCH];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Pressed)&&(GetButtonState(btn,m_padState) == ButtonState.Idle);
            }
        }

        /// <summary>
        /// Same pattern as Punch, using the KICK binding, which defaults to Triangle.
        /// </summary>
        public bool KickPressed
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.KICK];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Idle)&&(GetButtonState(btn,m_padState) == ButtonState.Pressed);
            }
        }

        public bool KickDown
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.KICK];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Pressed)&&(GetButtonState(btn,m_padState) == ButtonState.Pressed);
            }
        }

        public bool KickRelease
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.KICK];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Pressed)&&(GetButtonState(btn,m_padState) == ButtonState.Idle);
            }
        }

        /// <summary>
        /// JUMP defaults to Cross, the same button the GUI action getters check directly.
        /// </summary>
        public bool JumpPressed
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.JUMP];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Idle)&&(GetButtonState(btn,m_padState) == ButtonState.Pressed);
            }
        }

        public bool JumpDown
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.JUMP];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Pressed)&&(GetButtonState(btn,m_padState) == ButtonState.Pressed);
            }
        }

        public bool JumpRelease
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.JUMP];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Pressed)&&(GetButtonState(btn,m_padState) == ButtonState.Idle);
            }
        }

        /// <summary>
        /// SPECIAL defaults to R1.
        /// </summary>
        public bool SpecialPressed
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.SPECIAL];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Idle)&&(GetButtonState(btn,m_padState) == ButtonState.Pressed);
            }
        }

        public bool SpecialDown
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.SPECIAL];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Pressed)&&(GetButtonState(btn,m_padState) == ButtonState.Pressed);
            }
        }

        public bool SpecialRelease
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.SPECIAL];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Pressed)&&(GetButtonState(btn,m_padState) == ButtonState.Idle);
            }
        }

        /// <summary>
        /// Uses the SUPER binding, which defaults to Circle, the same button as GUI back.
        /// </summary>
        public bool SuperSpecialPressed
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.SUPER];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Idle)&&(GetButtonState(btn,m_padState) == ButtonState.Pressed);
            }
        }

        public bool SuperSpecialDown
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.SUPER];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Pressed)&&(GetButtonState(btn,m_padState) == ButtonState.Pressed);
            }
        }

        public bool SuperSpecialRelease
        {
            get
            {
                DualShockButton btn = m_keyBindings[PlayerInput.INPUT_TYPE.SUPER];
                return (GetButtonState(btn, m_prevPadState) == ButtonState.Pressed)&&(GetButtonState(btn,m_padState) == ButtonState.Idle);
            }
        }

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, this is a Cross edge or a Jump edge. With
        /// default bindings Jump is also Cross, but a rebound Jump adds a second confirm button.
        /// </summary>
        public bool GUIActionPress
        {
            get{return (GetButtonState(DualShockButton.Cross,m_prevPadState) == ButtonState.Idle) && (GetButtonState(DualShockButton.Cross,m_padState) == ButtonState.Pressed) || JumpPressed;}
        }

        public bool GUIActionHeld
        {
            get{return (GetButtonState(DualShockButton.Cross,m_prevPadState) == ButtonState.Pressed) && (GetButtonState(DualShockButton.Cross,m_padState) == ButtonState.Pressed) || JumpDown;}
        }

        public bool GUIActionRelease
        {
            get{return (GetButtonState(DualShockButton.Cross,m_prevPadState) == ButtonState.Pressed) && (GetButtonState(DualShockButton.Cross,m_padState) == ButtonState.Idle) || JumpRelease;}
        }

        /// <summary>
        /// Circle edge or Punch edge. Punch defaults to Square, so by default both Circle and
        /// Square act as back.
        /// </summary>
        public bool GUIBackPress
        {
            get{return (GetButtonState(DualShockButton.Circle,m_prevPadState) == ButtonState.Idle) && (GetButtonState(DualShockButton.Circle,m_padState) == ButtonState.Pressed) || PunchPressed;}
        }

        public bool GUIBackHeld
        {
            get{return (GetButtonState(DualShockButton.Circle,m_prevPadState) == ButtonState.Pressed) && (GetButtonState(DualShockButton.Circle,m_padState) == ButtonState.Pressed) || PunchDown;}
        }

        public bool GUIBackRelease
        {
            get{return (GetButtonState(DualShockButton.Circle,m_prevPadState) == ButtonState.Pressed) && (GetButtonState(DualShockButton.Circle,m_padState) == ButtonState.Idle) || PunchRelease;}
        }

        /// <summary>
        /// Start is fixed rather than bound. Only a press edge exists, so held and release queries
        /// for START return false.
        /// </summary>
        public bool StartPress
        {
            get{return (GetButtonState(DualShockButton.Start,m_prevPadState) == ButtonState.Idle)&&(GetButtonState(DualShockButton.Start,m_padState) == ButtonState.Pressed);}
        }

        /// <summary>
        /// Dispatches an integer game-input code to the matching press getter. Only directions, GUI
        /// action, GUI back and START are answered; codes such as PUNCH or JUMP return false here
        /// and must be read through their own properties.
        /// </summary>
        public bool GetButtonPressed(int aKeyCode)
        {
            bool state = false;

            PlayerInput.INPUT_TYPE incoming = (PlayerInput.INPUT_TYPE)aKeyCode;
            switch (incoming)
            {
                case PlayerInput.INPUT_TYPE.DOWN:
                    state = DownPressed;
                    break;
                case PlayerInput.INPUT_TYPE.UP:
                    state = UpPressed;
                    break;
                case PlayerInput.INPUT_TYPE.LEFT:
                    state = LeftPressed;
                    break;
                case PlayerInput.INPUT_TYPE.RIGHT:
                    state = RightPressed;
                    break;
                case PlayerInput.INPUT_TYPE.GUIACTION:
                    state = GUIActionPress;
                    break;
                case PlayerInput.INPUT_TYPE.GUIBACK:
                    state = GUIBackPress;
                    break;
                case PlayerInput.INPUT_TYPE.START:
                    state = StartPress;
                    break;
                default:
                    state = false;
                    break;
            }

            return state;
        }

        /// <summary>
        /// Same dispatch for held state, without a START case.
        /// </summary>
        public bool GetButtonHeld(int aKeyCode)
        {
            bool state = false;

            PlayerInput.INPUT_TYPE incoming = (PlayerInput.INPUT_TYPE)aKeyCode;
            switch (incoming)
            {
                case PlayerInput.INPUT_TYPE.DOWN:
                    state = DownDown;
                    break;
                case PlayerInput.INPUT_TYPE.UP:
                    state = UpDown;
                    break;
                case PlayerInput.INPUT_TYPE.LEFT:
                    state = LeftDown;
                    break;
                case PlayerInput.INPUT_TYPE.RIGHT:
                    state = RightDown;
                    break;
                case PlayerInput.INPUT_TYPE.GUIACTION:
                    state = GUIActionHeld;
                    break;
                case PlayerInput.INPUT_TYPE.GUIBACK:
                    state = GUIBackHeld;
                    break;
                default:
                    state = false;
                    break;
            }

            return state;
        }

        /// <summary>
        /// Same dispatch for release edges; START and the action inputs return false.
        /// </summary>
        public bool GetButtonRelease(int aKeyCode)
        {
            bool state = false;

            PlayerInput.INPUT_TYPE incoming = (PlayerInput.INPUT_TYPE)aKeyCode;
            switch (incoming)
            {
                case PlayerInput.INPUT_TYPE.DOWN:
                    state = DownRelease;
                    break;
                case PlayerInput.INPUT_TYPE.UP:
                    state = UpRelease;
                    break;
                case PlayerInput.INPUT_TYPE.LEFT:
                    state = LeftRelease;
                    break;
                case PlayerInput.INPUT_TYPE.RIGHT:
                    state = RightRelease;
                    break;
                case PlayerInput.INPUT_TYPE.GUIACTION:
                    state = GUIActionRelease;
                    break;
                case PlayerInput.INPUT_TYPE.GUIBACK:
                    state = GUIBackRelease;
                    break;
                default:
                    state = false;
                    break;
            }

            return state;
        }

        /// <summary>
        /// Pairs each XInput button with a DualShock button: A to Cross, B to Circle, LB to L1,
        /// Back to Select and so on. Any value without a case becomes PSButton, so raw queries for
        /// it read the PS button.
        /// </summary>
        private DualShockButton TranslateFromXInput(XInputButton aBtn)
        {
            DualShockButton btn = DualShockButton.PSButton;

            switch (aBtn)
            {
                case XInputButton.A:
                    btn = DualShockButton.Cross;
                    break;
                case XInputButton.B:
                    btn = DualShockButton.Circle;
                    break;
                case XInputButton.X:
                    btn = DualShockButton.Square;
                    break;
                case XInputButton.Y:
                    btn = DualShockButton.Triangle;
                    break;
                case XInputButton.LB:
                    btn = DualShockButton.L1;
                    break;
                case XInputButton.RB:
                    btn = DualShockButton.R1;
                    break;
                case XInputButton.LS:
                    btn = DualShockButton.L3;
                    break;
                case XInputButton.RS:
                    btn = DualShockButton.R3;
                    break;
                case XInputButton.LT:
                    btn = DualShockButton.L2;
                    break;
                case XInputButton.RT:
                    btn = DualShockButton.R2;
                    break;
                case XInputButton.Back:
                    btn = DualShockButton.Select;
                    break;
                case XInputButton.Start:
                    btn = DualShockButton.Start;
                    break;
                case XInputButton.DPadDown:
                    btn = DualShockButton.DPadDown;
                    break;
                case XInputButton.DPadLeft:
                    btn = DualShockButton.DPadLeft;
                    break;
                case XInputButton.DPadRight:
                    btn = DualShockButton.DPadRight;
                    break;
                case XInputButton.DPadUp:
                    btn = DualShockButton.DPadUp;
                    break;
                default:
                    btn = DualShockButton.PSButton;
                    break;
            }

            return btn;
        }

        /// <summary>
        /// Raw queries skip m_keyBindings and test the translated physical button with the same
        /// edge check; LT and RT go through the trigger threshold.
        /// </summary>
        public bool GetRawButtonPressed(XInputButton aBtn)
        {
            DualShockButton btn = TranslateFromXInput(aBtn);

            return (GetButtonState(btn, m_prevPadState) == ButtonState.Idle) && (GetButtonState(btn, m_padState) == ButtonState.Pressed);
        }

        public bool GetRawButtonHeld(XInputButton aBtn)
        {
            DualShockButton btn = TranslateFromXInput(aBtn);

            return (GetButtonState(btn, m_prevPadState) == ButtonState.Pressed) && (GetButtonState(btn, m_padState) == ButtonState.Pressed);
        }

        public bool GetRawButtonRelease(XInputButton aBtn)
        {
            DualShockButton btn = TranslateFromXInput(aBtn);

            return (GetButtonState(btn, m_prevPadState) == ButtonState.Pressed) && (GetButtonState(btn, m_padState) == ButtonState.Idle);
        }

        public void ResetAll()
        {
        }

        /// <summary>
        /// Overwrites the seven default entries, replacing any custom binding for those keys.
        /// Entries for other keys are left as they are.
        /// </summary>
        public void ResetKeyBindings()
        {
            m_keyBindings[PlayerInput.INPUT_TYPE.PUNCH] = DualShockButton.Square;
            m_keyBindings[PlayerInput.INPUT_TYPE.KICK] = DualShockButton.Triangle;
            m_keyBindings[PlayerInput.INPUT_TYPE.JUMP] = DualShockButton.Cross;
            m_keyBindings[PlayerInput.INPUT_TYPE.SPECIAL] = DualShockButton.R1;
            m_keyBindings[PlayerInput.INPUT_TYPE.SUPER] = DualShockButton.Circle;

            // The following two keys are static, so let's just make sure they are set properly
            m_keyBindings[PlayerInput.INPUT_TYPE.GUIACTION] = DualShockButton.Cross;
            m_keyBindings[PlayerInput.INPUT_TYPE.GUIBACK] = DualShockButton.Circle;
        }

        /// <summary>
        /// Records the player index and sends DS4Pad one fixed light-bar value per index from 0 to
        /// 3. Any other index, including -1, gets the same fallback value.
        /// </summary>
        public void AssociateWithPlayer(int aPlayerID)
        {
            this.m_playerID = aPlayerID;
            switch(aPlayerID)
            {
                case 0:
                    DS4Pad.SetLightBar(m_portID, 128, 0, 0);
                    break;
                case 1:
                    DS4Pad.SetLightBar(m_portID, 128, 40, 0);
                    break;
                case 2:
                    DS4Pad.SetLightBar(m_portID, 0, 90, 40);
                    break;
                case 3:
                    DS4Pad.SetLightBar(m_portID, 0, 70, 10);
                    break;
                default:
                    DS4Pad.SetLightBar(m_portID, 128, 128, 128);
                    break;
            }
        }

        /// <summary>
        /// Requests for directions and START are ignored because those inputs are fixed. Any other
        /// key stores the integer cast to DualShockButton with no range check, adding the entry if
        /// it was missing; an unknown value later reads as Idle in GetButtonState.
        /// </summary>
        public void SetKeyBinding(PlayerInput.INPUT_TYPE aKey, int aKeyCode)
        {
            switch (aKey)
            {
                case PlayerInput.INPUT_TYPE.UP:
                case PlayerInput.INPUT_TYPE.DOWN:
                case PlayerInput.INPUT_TYPE.LEFT:
                case PlayerInput.INPUT_TYPE.RIGHT:
                case PlayerInput.INPUT_TYPE.START:
                    break;
                default:
                    m_keyBindings[aKey] = (DualShockButton)aKeyCode;
                    break;
            }
        }

        /// <summary>
        /// Fixed keys are never stored, so they return the constant 16 without a lookup. Any other
        /// key must have an entry, or the indexer throws KeyNotFoundException.
        /// </summary>
        public int GetKeyBinding(PlayerInput.INPUT_TYPE aKey)
        {
            switch (aKey)
            {
                case PlayerInput.INPUT_TYPE.UP:
                case PlayerInput.INPUT_TYPE.DOWN:
                case PlayerInput.INPUT_TYPE.LEFT:
                case PlayerInput.INPUT_TYPE.RIGHT:
                case PlayerInput.INPUT_TYPE.START:
                    return 16;
                default:
                    return ((int)m_keyBindings[aKey]);
            }
        }

        public void SetAxisBinding(PlayerInput.INPUT_TYPE aKey, string aAxisName, float aAxisDirection)
        {
        }

        /// <summary>
        /// The out direction is set to 0 and no axis name is reported.
        /// </summary>
        public string GetAxisBinding(PlayerInput.INPUT_TYPE aKey, out float aAxisDirection)
        {
            aAxisDirection = 0.0f;

            return string.Empty;
        }

        /// <summary>
        /// Must run once per frame, before the queries. It picks the direction mode from
        /// m_padState, which is the snapshot about to become the previous one. For example, stick X
        /// at 0.6 sets m_usingStick, which freezes m_usingDPad. Once the stick is back within 0.25
        /// on both axes, the stick flag clears and the D-pad flag is recomputed from that same
        /// snapshot. While m_usingDPad is set, the stick flag is not recomputed, so the stick is
        /// ignored until the D-pad is released.
        /// </summary>
        public void UpdateKeyStates()
        {
            if (!m_usingDPad)
            {
                DS4PadThumbSticks.StickValue val = m_padState.ThumbSticks.Left;
                // Either axis past 0.25 counts, so a diagonal such as (0.2, 0.3) selects the stick
                // even though X alone would not.
                m_usingStick = Mathf.Abs(val.X)>kSticksActionRange || Mathf.Abs(val.Y)>kSticksActionRange;
            }

            if (!m_usingStick)
            {
                m_usingDPad = GetButtonState(DualShockButton.DPadLeft,m_padState) == ButtonState.Pressed ||
                    GetButtonState(DualShockButton.DPadRight,m_padState) == ButtonState.Pressed ||
                    GetButtonState(DualShockButton.DPadUp,m_padState) == ButtonState.Pressed ||
                    GetButtonState(DualShockButton.DPadDown,m_padState) == ButtonState.Pressed;
            }

            // Reads the snapshot from the previous update, so a connection change is reported one
            // update after DS4Pad first shows it.
            bool isConnected = m_padState.IsConnected;
            // Invoking a static event that has no subscribers would throw a
            // NullReferenceException, so the handler is checked first.
            if ((isConnected != m_isPadConnected) && (OnControllerEvent != null))
                OnControllerEvent(this, isConnected);

            m_isPadConnected = isConnected;
            // The shift must come after the mode and connection checks above, which need
            // m_padState as it stood before this update's read.
            m_prevPadState = m_padState;
            m_padState = DS4Pad.GetState(m_portID);
        }

        public void SetRumble(float aLeftMotor, float aRightMotor)
        {
            // Passes both motor values to DS4Pad for this port without clamping or scaling.
            DS4Pad.SetVibration(m_portID, aLeftMotor, aRightMotor);
        }

        public void PlayAudio(AudioClip aClip)
        {
        }

        /// <summary>
        /// Saves the display name, then each INPUT_TYPE from UP through value 9 as the decimal
        /// string of GetKeyBinding. Fixed keys are saved as "16" and the others as their button
        /// number. Each value in that range must be fixed or bound, or GetKeyBinding throws.
        /// </summary>
        public void GenerateProfile(SaveData.JoystickProfile aProfile)
        {
            aProfile.SetProfileName(this.DisplayName);

            //Save player key bindings
            for (PlayerInput.INPUT_TYPE binding = PlayerInput.INPUT_TYPE.UP; (int)binding <= 9; binding++)
            {
                int button = GetKeyBinding(binding);
                aProfile.SetKeyBinding(binding, button + "");
            }
        }

        /// <summary>
        /// Reads the same range back. A value that '|' splits into exactly two parts is skipped;
        /// any other value uses its first part, and a first part that does not parse as an integer
        /// is skipped. Values written by GenerateProfile contain no '|', so "2" splits into one
        /// part and is passed to SetKeyBinding, which ignores the fixed keys' 16.
        /// </summary>
        public void RestoreFromProfile(SaveData.JoystickProfile aProfile)
        {
            //Restore player key bindings
            for (PlayerInput.INPUT_TYPE binding = PlayerInput.INPUT_TYPE.UP; (int)binding <= 9; binding++)
            {
                string[] saveData = aProfile.GetKeyBinding(binding).Split('|');
                if (saveData.Length == 2)
                    continue; // not bound to a button

                int button = 0;
                // The initial 0 is always overwritten by TryParse, and the result is used only
                // when parsing succeeds.
                if (Int32.TryParse(saveData[0], out button))
                {
                    SetKeyBinding(binding, button);
                }
            }
        }
    }
}
