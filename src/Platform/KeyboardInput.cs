using UnityEngine;
using System.Collections.Generic;

namespace Platform
{
    /// <summary>
    /// Keyboard implementation of IPlatformInput; each instance reads one of two fixed key layouts,
    /// selected by its controller ID, and has no axes, raw pad buttons, rumble or audio.
    /// </summary>
    public class KeyboardInput : UserInput, IPlatformInput
    {
        /// <summary>
        /// Selects the default layout in ResetKeyBindings; 0 and any unknown value give the letter
        /// layout, 1 gives the arrow and keypad layout.
        /// </summary>
        private int m_controllerID;

        /// <summary>
        /// Stays -1 until AssociateWithPlayer is called; PCGamePlatform treats -1 as no player and
        /// ignores connection changes for such inputs.
        /// </summary>
        private int m_playerID;
        /// <summary>
        /// Every INPUT_TYPE read by a property below must have an entry here, or the indexer throws
        /// KeyNotFoundException; ResetKeyBindings fills all ten used types.
        /// </summary>
        private Dictionary<PlayerInput.INPUT_TYPE, KeyCode> m_keyBindings;

        /// <summary>
        /// Creates a keyboard input for the given controller slot.
        /// </summary>
        /// <param name="aControllerID">Keyboard slot, which selects the default key layout.</param>
        public KeyboardInput(int aControllerID)
        {
            m_controllerID = aControllerID;
            // Starts unassigned, so GetPlayerInput will not return this input for any real player
            // until it is associated.
            m_playerID = -1;
            m_keyBindings = new Dictionary<PlayerInput.INPUT_TYPE, KeyCode>(20);
            // Fills the bindings before any property can read them; a property read on an empty
            // map would throw.
            ResetKeyBindings();
        }

        /// <summary>
        /// Gets the ID of the controller device this instance is tied to.
        /// </summary>
        /// <returns>The associated controller ID.</returns>
	    public int ControllerID { get { return m_controllerID; } }
        public int PlayerID { get { return m_playerID; } }
        public ButtonStyle InputStyle { get { return ButtonStyle.Generic; } }
        /// <summary>
        /// Shown one-based, so controller 0 reads "KEYBOARD #1"; GenerateProfile also stores this
        /// text as the profile name.
        /// </summary>
        public string DisplayName { get { return "KEYBOARD #" + (m_controllerID + 1); } }

        // Returns true the frame the button is first pressed.
        public bool RightPressed { get { return Input.GetKeyDown(m_keyBindings[PlayerInput.INPUT_TYPE.RIGHT]); } }
        // Returns true while the button is held down.
        public bool RightDown { get { return Input.GetKey(m_keyBindings[PlayerInput.INPUT_TYPE.RIGHT]); } }
        // Returns true the frame the button is first released
        public bool RightRelease { get { return Input.GetKeyUp(m_keyBindings[PlayerInput.INPUT_TYPE.RIGHT]); } }

        // Returns true the frame the button is first pressed.
        public bool LeftPressed { get { return Input.GetKeyDown(m_keyBindings[PlayerInput.INPUT_TYPE.LEFT]); } }
        // Returns true while the button is held down.
        public bool LeftDown { get { return Input.GetKey(m_keyBindings[PlayerInput.INPUT_TYPE.LEFT]); } }
        // Returns true the frame the button is first released
        public bool LeftRelease { get { return Input.GetKeyUp(m_keyBindings[PlayerInput.INPUT_TYPE.LEFT]); } }

        // Returns true the frame the button is first pressed.
        public bool UpPressed { get { return Input.GetKeyDown(m_keyBindings[PlayerInput.INPUT_TYPE.UP]); } }
        // Returns true while the button is held down.
        public bool UpDown { get { return Input.GetKey(m_keyBindings[PlayerInput.INPUT_TYPE.UP]); } }
        // Returns true the frame the button is first released
        public bool UpRelease { get { return Input.GetKeyUp(m_keyBindings[PlayerInput.INPUT_TYPE.UP]); } }

        // Returns true the frame the button is first pressed.
        public bool DownPressed { get { return Input.GetKeyDown(m_keyBindings[PlayerInput.INPUT_TYPE.DOWN]); } }
        // Returns true while the button is held down.
        public bool DownDown { get { return Input.GetKey(m_keyBindings[PlayerInput.INPUT_TYPE.DOWN]); } }
        // Returns true the frame the button is first released
        public bool DownRelease { get { return Input.GetKeyUp(m_keyBindings[PlayerInput.INPUT_TYPE.DOWN]); } }

        // Returns true the frame the button is first pressed.
        public bool PunchPressed { get { return Input.GetKeyDown(m_keyBindings[PlayerInput.INPUT_TYPE.PUNCH]); } }
        // Returns true while the button is held down.
        public bool PunchDown { get { return Input.GetKey(m_keyBindings[PlayerInput.INPUT_TYPE.PUNCH]); } }
        // Returns true the frame the button is first released
        public bool PunchRelease { get { return Input.GetKeyUp(m_keyBindings[PlayerInput.INPUT_TYPE.PUNCH]); } }

        // Returns true the frame the button is first pressed.
        public bool KickPressed { get { return Input.GetKeyDown(m_keyBindings[PlayerInput.INPUT_TYPE.KICK]); } }
        // Returns true while the button is held down.
        public bool KickDown { get { return Input.GetKey(m_keyBindings[PlayerInput.INPUT_TYPE.KICK]); } }
        // Returns true the frame the button is first released
        public bool KickRelease { get { return Input.GetKeyUp(m_keyBindings[PlayerInput.INPUT_TYPE.KICK]); } }

        // Returns true the frame the button is first pressed.
        public bool JumpPressed { get { return Input.GetKeyDown(m_keyBindings[PlayerInput.INPUT_TYPE.JUMP]); } }
        // Returns true while the button is held down.
        public bool JumpDown { get { return Input.GetKey(m_keyBindings[PlayerInput.INPUT_TYPE.JUMP]); } }
        // Returns true the frame the button is first released
        public bool JumpRelease { get { return Input.GetKeyUp(m_keyBindings[PlayerInput.INPUT_TYPE.JUMP]); } }

        // Returns true the frame the button is first pressed.
        public bool SpecialPressed { get { return Input.GetKeyDown(m_keyBindings[PlayerInput.INPUT_TYPE.SPECIAL]); } }
        // Returns true while the button is held down.
        public bool SpecialDown { get { return Input.GetKey(m_keyBindings[PlayerInput.INPUT_TYPE.SPECIAL]); } }
        // Returns true the frame the button is first released
        public bool SpecialRelease { get { return Input.GetKeyUp(m_keyBindings[PlayerInput.INPUT_TYPE.SPECIAL]); } }

        // Returns true the frame the button is first pressed.
        public bool SuperSpecialPressed { get { return Input.GetKeyDown(m_keyBindings[PlayerInput.INPUT_TYPE.SUPER]); } }
        // Returns true while the button is held down.
        public bool SuperSpecialDown { get { return Input.GetKey(m_keyBindings[PlayerInput.INPUT_TYPE.SUPER]); } }
        // Returns true the frame the button is first released
        public bool SuperSpecialRelease { get { return Input.GetKeyUp(m_keyBindings[PlayerInput.INPUT_TYPE.SUPER]); } }

        // Returns true the frame the button is first pressed.
        public bool GUIActionPress { get { return Input.GetKeyDown(m_keyBindings[PlayerInput.INPUT_TYPE.JUMP]); } }
        // Returns true while the button is held down.
        public bool GUIActionHeld { get { return Input.GetKey(m_keyBindings[PlayerInput.INPUT_TYPE.JUMP]); } }
        // Returns true the frame the button is first released
        public bool GUIActionRelease { get { return Input.GetKeyUp(m_keyBindings[PlayerInput.INPUT_TYPE.JUMP]); } }

        // Returns true the frame the button is first pressed.
        public bool GUIBackPress { get { return Input.GetKeyDown(m_keyBindings[PlayerInput.INPUT_TYPE.PUNCH]); } }
        // Returns true while the button is held down.
        public bool GUIBackHeld { get { return Input.GetKey(m_keyBindings[PlayerInput.INPUT_TYPE.PUNCH]); } }
        // Returns true the frame the button is first released
        public bool GUIBackRelease { get { return Input.GetKeyUp(m_keyBindings[PlayerInput.INPUT_TYPE.PUNCH]); } }

        // Returns true the frame the button is first pressed.
        public bool StartPress { get { return Input.GetKeyDown(m_keyBindings[PlayerInput.INPUT_TYPE.START]); } }

        /// <summary>
        /// Takes an INPUT_TYPE as an int; types not listed below, such as PUNCH, KICK, JUMP,
        /// SPECIAL and SUPER, return false here even though they have bindings.
        /// </summary>
        public bool GetButtonPressed(int aKeyCode)
        {
            bool rslt = false;
            switch ((PlayerInput.INPUT_TYPE)aKeyCode)
            {
                case PlayerInput.INPUT_TYPE.DOWN:
                    rslt = DownPressed;
                    break;
                case PlayerInput.INPUT_TYPE.UP:
                    rslt = UpPressed;
                    break;
                case PlayerInput.INPUT_TYPE.LEFT:
                    rslt = LeftPressed;
                    break;
                case PlayerInput.INPUT_TYPE.RIGHT:
                    rslt = RightPressed;
                    break;

                // GUI action shares the JUMP key and GUI back shares the PUNCH key, so rebinding
                // either gameplay action also moves the menu control.
                case PlayerInput.INPUT_TYPE.GUIACTION:
                    rslt = GUIActionPress;
                    break;
                case PlayerInput.INPUT_TYPE.GUIBACK:
                    rslt = GUIBackPress;
                    break;

                // START is handled only for presses; GetButtonHeld and GetButtonRelease return
                // false for it.
                case PlayerInput.INPUT_TYPE.START:
                    rslt = StartPress;
                    break;
                default:
                    rslt = false;
                    break;
            }

            return rslt;
        }
        /// <summary>
        /// Same mapping as GetButtonPressed but without START, which has no held state here.
        /// </summary>
        public bool GetButtonHeld(int aKeyCode)
        {
            bool rslt = false;
            switch ((PlayerInput.INPUT_TYPE)aKeyCode)
            {
                case PlayerInput.INPUT_TYPE.DOWN:
                    rslt = DownDown;
                    break;
                case PlayerInput.INPUT_TYPE.UP:
                    rslt = UpDown;
                    break;
                case PlayerInput.INPUT_TYPE.LEFT:
                    rslt = LeftDown;
                    break;
                case PlayerInput.INPUT_TYPE.RIGHT:
                    rslt = RightDown;
                    break;
                case PlayerInput.INPUT_TYPE.GUIACTION:
                    rslt = GUIActionHeld;
                    break;
                case PlayerInput.INPUT_TYPE.GUIBACK:
                    rslt = GUIBackHeld;
                    break;
                default:
                    rslt = false;
                    break;
            }

            return rslt;
        }
        /// <summary>
        /// Same mapping as GetButtonHeld; START has no release state here.
        /// </summary>
        public bool GetButtonRelease(int aKeyCode)
        {
            bool rslt = false;
            switch ((PlayerInput.INPUT_TYPE)aKeyCode)
            {
                case PlayerInput.INPUT_TYPE.DOWN:
                    rslt = DownRelease;
                    break;
                case PlayerInput.INPUT_TYPE.UP:
                    rslt = UpRelease;
                    break;
                case PlayerInput.INPUT_TYPE.LEFT:
                    rslt = LeftRelease;
                    break;
                case PlayerInput.INPUT_TYPE.RIGHT:
                    rslt = RightRelease;
                    break;
                case PlayerInput.INPUT_TYPE.GUIACTION:
                    rslt = GUIActionRelease;
                    break;
                case PlayerInput.INPUT_TYPE.GUIBACK:
                    rslt = GUIBackRelease;
                    break;
                default:
                    rslt = false;
                    break;
            }

            return rslt;
        }

        /// <summary>
        /// A keyboard has no pad buttons, so the raw queries always report false.
        /// </summary>
        public bool GetRawButtonPressed(XInputButton aBtn) { return false; }
        public bool GetRawButtonHeld(XInputButton aBtn) { return false; }
        public bool GetRawButtonRelease(XInputButton aBtn) { return false; }

        public void ResetAll()
        {
        }

        /// <summary>
        /// Overwrites the ten gameplay and START entries with defaults; keys rebound through
        /// SetKeyBinding are lost.
        /// </summary>
        public void ResetKeyBindings()
        {
            switch (m_controllerID)
            {
                // Any controller ID other than 1, including negative ones, falls through to the
                // first layout, so two such inputs would share the same keys.
                default:
                case 0:
                {
                    m_keyBindings[PlayerInput.INPUT_TYPE.UP] = KeyCode.W;
                    m_keyBindings[PlayerInput.INPUT_TYPE.DOWN] = KeyCode.S;
                    m_keyBindings[PlayerInput.INPUT_TYPE.LEFT] = KeyCode.A;
                    m_keyBindings[PlayerInput.INPUT_TYPE.RIGHT] = KeyCode.D;
                    m_keyBindings[PlayerInput.INPUT_TYPE.PUNCH] = KeyCode.U;
                    m_keyBindings[PlayerInput.INPUT_TYPE.KICK] = KeyCode.I;
                    m_keyBindings[PlayerInput.INPUT_TYPE.JUMP] = KeyCode.O;
                    m_keyBindings[PlayerInput.INPUT_TYPE.SUPER] = KeyCode.P;
                    m_keyBindings[PlayerInput.INPUT_TYPE.SPECIAL] = KeyCode.L;
                    m_keyBindings[PlayerInput.INPUT_TYPE.START] = KeyCode.Return;
                    break;
                }
                // Second layout sits on the arrows and numeric keypad so two players can share one
                // keyboard without overlapping keys.
                case 1:
                {
                    m_keyBindings[PlayerInput.INPUT_TYPE.UP] = KeyCode.UpArrow;
                    m_keyBindings[PlayerInput.INPUT_TYPE.DOWN] = KeyCode.DownArrow;
                    m_keyBindings[PlayerInput.INPUT_TYPE.LEFT] = KeyCode.LeftArrow;
                    m_keyBindings[PlayerInput.INPUT_TYPE.RIGHT] = KeyCode.RightArrow;
                    m_keyBindings[PlayerInput.INPUT_TYPE.PUNCH] = KeyCode.Keypad7;
                    m_keyBindings[PlayerInput.INPUT_TYPE.KICK] = KeyCode.Keypad8;
                    m_keyBindings[PlayerInput.INPUT_TYPE.JUMP] = KeyCode.Keypad9;
                    m_keyBindings[PlayerInput.INPUT_TYPE.SUPER] = KeyCode.KeypadPlus;
                    m_keyBindings[PlayerInput.INPUT_TYPE.SPECIAL] = KeyCode.Keypad6;
                    m_keyBindings[PlayerInput.INPUT_TYPE.START] = KeyCode.KeypadEnter;
                    break;
                }
            }
        }

        /// <summary>
        /// Associates this input object to a player.
        /// </summary>
        /// <param name="aPlayerID">The player that will use this input.</param>
        public void AssociateWithPlayer(int aPlayerID)
        {
            m_playerID = aPlayerID;
        }

        /// <summary>
        /// Remaps the Key for the given input type.
        /// </summary>
        /// <param name="aKey">Input type to remap</param>
        /// <param name="aKeyCode">New key code to use</param>
        public void SetKeyBinding(PlayerInput.INPUT_TYPE aKey, int aKeyCode)
        {
            // Any int is accepted and cast unchecked; a value outside KeyCode still gets stored
            // and is passed to Unity's key queries as is.
            m_keyBindings[aKey] = (KeyCode)aKeyCode;
        }

        /// <summary>
        /// Gets the key code associated with a given input type.
        /// </summary>
        /// <param name="aKey">Input type.</param>
        /// <returns>The associated key code.</returns>
        public int GetKeyBinding(PlayerInput.INPUT_TYPE aKey)
        {
            // Throws KeyNotFoundException if the type was never bound; only the ten types set in
            // ResetKeyBindings are certain to be present.
            return (int)m_keyBindings[aKey];
        }

        public void SetAxisBinding(PlayerInput.INPUT_TYPE aKey, string aAxisName, float aAxisDirection)
        {
            //  Keyboard can't bind to axis, we don't process assignment for these.
        }

        /// <summary>
        /// Gets the axis name associated with a given input type.
        /// </summary>
        /// <param name="aKey">Input type.</param>
        /// <param name="aAxisDirection">Axis direction negative or positive (-1, 1) to use with the input type. (optional for button bindings).</param>
        /// <returns>The associated axis name.</returns>
        public string GetAxisBinding(PlayerInput.INPUT_TYPE aKey, out float aAxisDirection)
        {
            // Keyboards have no axes, so callers always get direction 0 and an empty name.
            aAxisDirection = 0f;
            return string.Empty;
        }

        public void UpdateKeyStates() { }
        public void SetRumble(float aLeftMotor, float aRightMotor) { }
        public void PlayAudio(AudioClip aClip) { }

        /// <summary>
        /// Writes each key as its integer KeyCode text, for example "119"; RestoreFromProfile
        /// parses the same form back.
        /// </summary>
        public void GenerateProfile(SaveData.JoystickProfile aProfile)
        {
            aProfile.SetProfileName(DisplayName);
            // Walks the enum values from UP up to the integer 9, so it relies on those ten values
            // being contiguous from UP; a type placed past 9 is never saved.
            for (PlayerInput.INPUT_TYPE key = PlayerInput.INPUT_TYPE.UP; (int)key <= 9; ++key)
            {
                int keyCode = GetKeyBinding(key);                
                aProfile.SetKeyBinding(key, keyCode.ToString());                
            }
        }
        public void RestoreFromProfile(SaveData.JoystickProfile aProfile)
        {
            for (PlayerInput.INPUT_TYPE key = PlayerInput.INPUT_TYPE.UP; (int)key <= 9; ++key)
            {
                // A binding text with a single '|' gives two parts and is skipped, leaving that
                // key as it was.
                string[] btnCode = aProfile.GetKeyBinding(key).Split('|');
                // Two parts mean an entry in another form than the plain key code written by
                // GenerateProfile, so it is not read as a key.
                if (btnCode.Length == 2) continue;

                int keyCode = 0;
                // Text that does not parse leaves the current binding unchanged instead of
                // clearing it.
                if(int.TryParse(btnCode[0], out keyCode))
                    SetKeyBinding(key, keyCode);
            }
        }
    }
}
