using UnityEngine;
using System.Collections.Generic;

namespace Platform
{
    /// <summary>
    /// Merges menu and direction input from every connected controller and the keyboard. Each input
    /// type has at most one owner at a time, and that owner is kept until it stops holding the key.
    /// Through its own IPlatformInput and UserInput members it also acts as the keyboard device.
    /// </summary>
    public class PCMasterInput : MasterInput, UserInput, IPlatformInput
    {
        /// <summary>
        /// Maps an int-cast INPUT_TYPE to the input that currently owns that key, or null when
        /// nobody does. Every enum value is present as a key, so indexing never throws for a valid
        /// INPUT_TYPE.
        /// </summary>
        private Dictionary<int, IPlatformInput> m_inputPressingDic;

        /// <summary>
        /// When false, the keyboard fallback in CheckKeyPress and CheckKeyHeld is skipped, so only
        /// connected controllers can take ownership of a key.
        /// </summary>
        private bool m_generateCommonKeyEvents;

        public PCMasterInput()
        {
            // The capacity of 20 is only an initial size. The constructor loop below adds one
            // entry per INPUT_TYPE, however many there are.
            m_inputPressingDic = new Dictionary<int, IPlatformInput>(20);
            m_generateCommonKeyEvents = true;

            // Every INPUT_TYPE is seeded with null so the indexer in the Check methods and
            // UpdatePressingInputs never hits a missing key. If an enum value were added without
            // an entry, those lookups would throw KeyNotFoundException.
            foreach (int i in System.Enum.GetValues(typeof(PlayerInput.INPUT_TYPE)))
            {
                m_inputPressingDic[i] = null;
            }
        }

        #region implemented abstract members of IPlatformInput
        /// <summary>
        /// The keyboard side reports -1 for both IDs, so it never matches a real controller or
        /// player slot.
        /// </summary>
        int IPlatformInput.ControllerID { get { return -1; } }

        int IPlatformInput.PlayerID { get { return -1; } }

        ButtonStyle IPlatformInput.InputStyle { get { return ButtonStyle.Generic; } }

        string IPlatformInput.DisplayName { get { return "MASTER_INPUT"; } }

        /// <summary>
        /// The keyboard maps GUI action and Start both to Return. One Return press therefore
        /// satisfies both GUIActionPress and StartPress in the same frame.
        /// </summary>
        bool IPlatformInput.GUIActionPress { get { return Input.GetKeyDown(KeyCode.Return); } }

        bool IPlatformInput.GUIActionHeld { get { return Input.GetKey(KeyCode.Return); } }

        bool IPlatformInput.GUIActionRelease { get { return Input.GetKeyUp(KeyCode.Return); } }

        bool IPlatformInput.GUIBackPress { get { return Input.GetKeyDown(KeyCode.Escape); } }

        bool IPlatformInput.GUIBackHeld { get { return Input.GetKey(KeyCode.Escape); } }

        bool IPlatformInput.GUIBackRelease { get { return Input.GetKeyUp(KeyCode.Escape); } }

        bool IPlatformInput.StartPress { get { return Input.GetKeyDown(KeyCode.Return); } }
        #endregion

        #region implemented abstract members of UserInput
        bool UserInput.RightPressed { get { return Input.GetKeyDown(KeyCode.RightArrow); } }

        bool UserInput.RightDown { get { return Input.GetKey(KeyCode.RightArrow); } }

        bool UserInput.RightRelease { get { return Input.GetKeyUp(KeyCode.RightArrow); } }

        bool UserInput.LeftPressed { get { return Input.GetKeyDown(KeyCode.LeftArrow); } }

        bool UserInput.LeftDown { get { return Input.GetKey(KeyCode.LeftArrow); } }

        bool UserInput.LeftRelease { get { return Input.GetKeyUp(KeyCode.LeftArrow); } }

        bool UserInput.UpPressed { get { return Input.GetKeyDown(KeyCode.UpArrow); } }

        bool UserInput.UpDown { get { return Input.GetKey(KeyCode.UpArrow); } }

        bool UserInput.UpRelease { get { return Input.GetKeyUp(KeyCode.UpArrow); } }

        bool UserInput.DownPressed { get { return Input.GetKeyDown(KeyCode.DownArrow); } }

        bool UserInput.DownDown { get { return Input.GetKey(KeyCode.DownArrow); } }

        bool UserInput.DownRelease { get { return Input.GetKeyUp(KeyCode.DownArrow); } }

        /// <summary>
        /// Fighting actions always read false here. The master input only relays menu and direction
        /// keys.
        /// </summary>
        bool UserInput.PunchPressed { get { return false; } }

        bool UserInput.PunchDown { get { return false; } }

        bool UserInput.PunchRelease { get { return false; } }

        bool UserInput.KickPressed { get { return false; } }

        bool UserInput.KickDown { get { return false; } }

        bool UserInput.KickRelease { get { return false; } }

        bool UserInput.JumpPressed { get { return false; } }

        bool UserInput.JumpDown { get { return false; } }

        bool UserInput.JumpRelease { get { return false; } }

        bool UserInput.SpecialPressed { get { return false; } }

        bool UserInput.SpecialDown { get { return false; } }

        bool UserInput.SpecialRelease { get { return false; } }

        bool UserInput.SuperSpecialPressed { get { return false; } }

        bool UserInput.SuperSpecialDown { get { return false; } }

        bool UserInput.SuperSpecialRelease { get { return false; } }
        #endregion

        #region implemented abstract members of IPlatformInput
        /// <summary>
        /// Translates an int-cast INPUT_TYPE into this keyboard's own per-frame state. The Check
        /// methods call this same method on controllers and on this object, so keyboard and pads
        /// are queried the same way. Unlisted types, including the fight actions, return false.
        /// </summary>
        bool IPlatformInput.GetButtonPressed(int aKeyCode)
        {
            bool lIsKeyPressing = false;
            switch((PlayerInput.INPUT_TYPE)aKeyCode)
            {
                case PlayerInput.INPUT_TYPE.DOWN:
                lIsKeyPressing = ((UserInput)this).DownPressed;
                break;

                case PlayerInput.INPUT_TYPE.UP:
                lIsKeyPressing = ((UserInput)this).UpPressed;
                break;

                case PlayerInput.INPUT_TYPE.LEFT:
                lIsKeyPressing = ((UserInput)this).LeftPressed;
                break;

                case PlayerInput.INPUT_TYPE.RIGHT:
                lIsKeyPressing = ((UserInput)this).RightPressed;
                break;

                case PlayerInput.INPUT_TYPE.GUIACTION:
                lIsKeyPressing = ((IPlatformInput)this).GUIActionPress;
                break;

                case PlayerInput.INPUT_TYPE.GUIBACK:
                lIsKeyPressing = ((IPlatformInput)this).GUIBackPress;
                break;

                case PlayerInput.INPUT_TYPE.START:
                lIsKeyPressing = ((IPlatformInput)this).StartPress;
                break;

                default:
                lIsKeyPressing = false;
                break;
            }
            return lIsKeyPressing;
            }

            /// <summary>
            /// This switch has no START case, so a keyboard Start press is never reported as held.
            /// It also never stays owned after UpdatePressingInputs runs.
            /// </summary>
            bool IPlatformInput.GetButtonHeld(int aKeyCode)
            {
                bool lIsKeyHeld = false;
                switch((PlayerInput.INPUT_TYPE)aKeyCode)
                {
                    case PlayerInput.INPUT_TYPE.DOWN:
                    lIsKeyHeld = ((UserInput)this).DownDown;
                    break;

                    case PlayerInput.INPUT_TYPE.UP:
                    lIsKeyHeld = ((UserInput)this).UpDown;
                    break;

                    case PlayerInput.INPUT_TYPE.LEFT:
                    lIsKeyHeld = ((UserInput)this).LeftDown;
                    break;

                    case PlayerInput.INPUT_TYPE.RIGHT:
                    lIsKeyHeld = ((UserInput)this).RightDown;
                    break;

                    case PlayerInput.INPUT_TYPE.GUIACTION:
                    lIsKeyHeld = ((IPlatformInput)this).GUIActionHeld;
                    break;

                    case PlayerInput.INPUT_TYPE.GUIBACK:
                    lIsKeyHeld = ((IPlatformInput)this).GUIBackHeld;
                    break;

                    default:
                    lIsKeyHeld = false;
                    break;
                }
                return lIsKeyHeld;
                }

                /// <summary>
                /// As with GetButtonHeld, START has no case and always reports false here.
                /// </summary>
                bool IPlatformInput.GetButtonRelease(int aKeyCode)
                {
                    bool lIsKeyReleased = false;
                    switch((PlayerInput.INPUT_TYPE)aKeyCode)
                    {
                        case PlayerInput.INPUT_TYPE.DOWN:
                        lIsKeyReleased = ((UserInput)this).DownRelease;
                        break;

                        case PlayerInput.INPUT_TYPE.UP:
                        lIsKeyReleased = ((UserInput)this).UpRelease;
                        break;

                        case PlayerInput.INPUT_TYPE.LEFT:
                        lIsKeyReleased = ((UserInput)this).LeftRelease;
                        break;

                        case PlayerInput.INPUT_TYPE.RIGHT:
                        lIsKeyReleased = ((UserInput)this).RightRelease;
                        break;

                        case PlayerInput.INPUT_TYPE.GUIACTION:
                        lIsKeyReleased = ((IPlatformInput)this).GUIActionRelease;
                        break;

                        case PlayerInput.INPUT_TYPE.GUIBACK:
                        lIsKeyReleased = ((IPlatformInput)this).GUIBackRelease;
                        break;

                        default:
                        lIsKeyReleased = false;
                        break;
                    }
                    return lIsKeyReleased;
                    }

                    /// <summary>
                    /// The keyboard has no raw pad buttons, so all raw queries are false.
                    /// </summary>
                    bool IPlatformInput.GetRawButtonPressed(XInputButton aBtn)
                    {
                        return false;
                    }

                    bool IPlatformInput.GetRawButtonHeld(XInputButton aBtn)
                    {
                        return false;
                    }

                    bool IPlatformInput.GetRawButtonRelease(XInputButton aBtn)
                    {
                        return false;
                    }

                    /// <summary>
                    /// These members are empty for the keyboard. The master input keeps no
                    /// bindings, profiles, rumble or per-frame state of its own.
                    /// </summary>
                    void UserInput.ResetAll()
                    {
                    }

                    void IPlatformInput.AssociateWithPlayer(int aPlayerID)
                    {
                    }

                    void IPlatformInput.ResetKeyBindings()
                    {
                    }

                    void IPlatformInput.SetKeyBinding(PlayerInput.INPUT_TYPE aKey, int aKeyCode)
                    {
                    }

                    int IPlatformInput.GetKeyBinding(PlayerInput.INPUT_TYPE aKey)
                    {
                        return 0;
                    }

                    void IPlatformInput.UpdateKeyStates()
                    {
                    }

                    void IPlatformInput.SetRumble(float aLeftMotor, float aRightMotor)
                    {
                    }

                    void IPlatformInput.PlayAudio(AudioClip aClip)
                    {
                    }

                    void IPlatformInput.GenerateProfile(SaveData.JoystickProfile aProfile)
                    {
                    }

                    void IPlatformInput.RestoreFromProfile(SaveData.JoystickProfile aProfile)
                    {
                    }

                    #endregion

                    /// <summary>
                    /// Resolves a press for one key in a fixed priority order: the current owner
                    /// first, then the first connected controller pressing it, then the keyboard
                    /// when common events are enabled. Whichever input reports the press is stored
                    /// as the owner, and later calls query only that input until
                    /// UpdatePressingInputs clears it.
                    /// </summary>
                    private bool CheckKeyPress(int aKeyCode)
                    {
                        //Check first if the user using the key is already
                        //mapped in the input dictionary
                        if (m_inputPressingDic[aKeyCode] != null)
                        {
                            // While an owner is stored, other devices are not consulted. A second
                            // pad pressing the same key is ignored until the owner lets go.
                            bool lKeyPressed = m_inputPressingDic[aKeyCode].GetButtonPressed(aKeyCode);
                            return lKeyPressed;
                        }

                        //No input is using the desired key. Serch for the
                        //first player using it to set him as responsible
                        IListRO<IPlatformInput> lControllers =
                        PlatformEnvironment.GetConnectedControllerList();
                        // Controllers are checked in list order, so when two press in the same
                        // frame the earlier one in the list wins.
                        foreach(IPlatformInput lUser in lControllers)
                        {
                            if (lUser.GetButtonPressed(aKeyCode))
                            {
                                m_inputPressingDic[aKeyCode] = lUser;
                                return true;
                            }
                        }

                        //No user is using the desired key. Assign just this user
                        //as the owner if it is enabled in the settings
                        if (m_generateCommonKeyEvents)
                        {
                            // The keyboard is checked last, so a controller pressing at the same
                            // moment takes priority.
                            if (((IPlatformInput)this).GetButtonPressed(aKeyCode))
                            {
                                m_inputPressingDic[aKeyCode] = this;
                                return true;
                            }
                        }
                        return false;
                    }

                    /// <summary>
                    /// Same priority order as CheckKeyPress, but for the held state. A key that is
                    /// already down can still acquire an owner here even if no press was seen this
                    /// frame.
                    /// </summary>
                    private bool CheckKeyHeld(int aKeyCode)
                    {
                        //Check first if the user using the key is already
                        //mapped in the input dictionary
                        if (m_inputPressingDic[aKeyCode] != null)
                        {
                            bool lKeyHeld = m_inputPressingDic[aKeyCode].GetButtonHeld(aKeyCode);
                            return lKeyHeld;
                        }

                        //No input is using the desired key. Serch for the
                        //first player using it to set him as responsible
                        IListRO<IPlatformInput> lControllers =
                        PlatformEnvironment.GetConnectedControllerList();
                        foreach(IPlatformInput lUser in lControllers)
                        {
                            if (lUser.GetButtonHeld(aKeyCode))
                            {
                                m_inputPressingDic[aKeyCode] = lUser;
                                return true;
                            }
                        }

                        //No user is using the desired key. Assign just this user
                        //as the owner if it is enabled in the settings
                        if (m_generateCommonKeyEvents)
                        {
                            if (((IPlatformInput)this).GetButtonHeld(aKeyCode))
                            {
                                m_inputPressingDic[aKeyCode] = this;
                                return true;
                            }
                        }
                        return false;
                    }

                    /// <summary>
                    /// Unlike press and held, a release is only reported from an input that already
                    /// owns the key. With no owner, the result is always false, because ownership
                    /// cannot be assigned on release.
                    /// </summary>
                    private bool CheckKeyRelease(int aKeyCode)
                    {
                        //Check first if the user using the key is already
                        //mapped in the input dictionary
                        if (m_inputPressingDic[aKeyCode] != null)
                        {
                            bool lKeyReleased =
                            m_inputPressingDic[aKeyCode].GetButtonRelease(aKeyCode);
                            return lKeyReleased;
                        }

                        return false;
                    }

                    /// <summary>
                    /// Checks if any user pressed the Right key on this frame
                    /// </summary>
                    /// <param name="aInput">The last user which pressed this key</param>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool RightPressed(ref IPlatformInput aInput)
                    {
                        // The owner is read from the dictionary right after CheckKeyPress, which
                        // has just set or confirmed it. On false, aInput is left unchanged.
                        bool lIsPressed = CheckKeyPress((int)PlayerInput.INPUT_TYPE.RIGHT);

                        if (lIsPressed)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.RIGHT];
                        }
                        return lIsPressed;
                    }
                    /// <summary>
                    /// Checks if any user is pressing the Right key on this frame
                    /// </summary>
                    /// <param name="aInput">The last user which is pressing this key</param>
                    /// <returns><c>true</c> if this key was held on this frame; otherwise, <c>false</c>.</returns>
                    public override bool RightDown(ref IPlatformInput aInput)
                    {
                        bool lIsPressing = CheckKeyHeld((int)PlayerInput.INPUT_TYPE.RIGHT);

                        if (lIsPressing)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.RIGHT];
                        }
                        return lIsPressing;
                    }

                    /// <summary>
                    /// Checks if any user pressed the Left key on this frame
                    /// </summary>
                    /// <param name="aInput">The last user which pressed this key</param>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool LeftPressed(ref IPlatformInput aInput)
                    {
                        bool lIsPressed = CheckKeyPress((int)PlayerInput.INPUT_TYPE.LEFT);

                        if (lIsPressed)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.LEFT];
                        }
                        return lIsPressed;
                    }

                    /// <summary>
                    /// Checks if any user is pressing the Left key on this frame
                    /// </summary>
                    /// <param name="aInput">The last user which is pressing this key</param>
                    /// <returns><c>true</c> if this key was held on this frame; otherwise, <c>false</c>.</returns>
                    public override bool LeftDown(ref IPlatformInput aInput)
                    {
                        bool lIsPressing = CheckKeyHeld((int)PlayerInput.INPUT_TYPE.LEFT);

                        if (lIsPressing)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.LEFT];
                        }
                        return lIsPressing;
                    }

                    /// <summary>
                    /// Checks if any user pressed the Up key on this frame
                    /// </summary>
                    /// <param name="aInput">The last user which pressed this key</param>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool UpPressed(ref IPlatformInput aInput)
                    {
                        bool lIsPressed = CheckKeyPress((int)PlayerInput.INPUT_TYPE.UP);

                        if (lIsPressed)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.UP];
                        }
                        return lIsPressed;
                    }

                    /// <summary>
                    /// Checks if any user is pressing the Up key on this frame
                    /// </summary>
                    /// <param name="aInput">The last user which is pressing this key</param>
                    /// <returns><c>true</c> if this key was held on this frame; otherwise, <c>false</c>.</returns>
                    public override bool UpDown(ref IPlatformInput aInput)
                    {
                        bool lIsPressing = CheckKeyHeld((int)PlayerInput.INPUT_TYPE.UP);

                        if (lIsPressing)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.UP];
                        }
                        return lIsPressing;
                    }

                    /// <summary>
                    /// Checks if any user pressed the Down key on this frame
                    /// </summary>
                    /// <param name="aInput">The last user which pressed this key</param>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool DownPressed(ref IPlatformInput aInput)
                    {
                        bool lIsPressed = CheckKeyPress((int)PlayerInput.INPUT_TYPE.DOWN);

                        if (lIsPressed)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.DOWN];
                        }
                        return lIsPressed;
                    }

                    /// <summary>
                    /// Checks if any user is pressing the Down key on this frame
                    /// </summary>
                    /// <param name="aInput">The last user which is pressing this key</param>
                    /// <returns><c>true</c> if this key was held on this frame; otherwise, <c>false</c>.</returns>
                    public override bool DownDown(ref IPlatformInput aInput)
                    {
                        bool lIsPressing = CheckKeyHeld((int)PlayerInput.INPUT_TYPE.DOWN);

                        if (lIsPressing)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.DOWN];
                        }
                        return lIsPressing;
                    }

                    /// <summary>
                    /// Checks if any user pressed the Punch key on this frame
                    /// </summary>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool PunchPressed(ref IPlatformInput aInput)
                    {
                        return false;
                    }

                    /// <summary>
                    /// Checks if any user is pressing the Punch key on this frame
                    /// </summary>
                    /// <returns><c>true</c> if this key was held on this frame; otherwise, <c>false</c>.</returns>
                    public override bool PunchDown(ref IPlatformInput aInput)
                    {
                        return false;
                    }

                    /// <summary>
                    /// Checks if any user pressed the Kick key on this frame
                    /// </summary>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool KickPressed(ref IPlatformInput aInput)
                    {
                        return false;
                    }

                    /// <summary>
                    /// Checks if any user is pressing the Kick key on this frame
                    /// </summary>
                    /// <returns><c>true</c> if this key was held on this frame; otherwise, <c>false</c>.</returns>
                    public override bool KickDown(ref IPlatformInput aInput)
                    {
                        return false;
                    }

                    /// <summary>
                    /// Checks if any user pressed the Jump key on this frame
                    /// </summary>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool JumpPressed(ref IPlatformInput aInput)
                    {
                        return false;
                    }

                    /// <summary>
                    /// Checks if any user is pressing the Jump key on this frame
                    /// </summary>
                    /// <returns><c>true</c> if this key was held on this frame; otherwise, <c>false</c>.</returns>
                    public override bool JumpDown(ref IPlatformInput aInput)
                    {
                        return false;
                    }

                    /// <summary>
                    /// Checks if any user pressed the Special key on this frame
                    /// </summary>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool SpecialPressed(ref IPlatformInput aInput)
                    {
                        return false;
                    }

                    /// <summary>
                    /// Checks if any user is pressing the Special key on this frame
                    /// </summary>
                    /// <returns><c>true</c> if this key was held on this frame; otherwise, <c>false</c>.</returns>
                    public override bool SpecialDown(ref IPlatformInput aInput)
                    {
                        return false;
                    }

                    /// <summary>
                    /// Checks if any user pressed a key which is bound to the action for GUI input
                    /// </summary>
                    /// <param name="aInput">The last user which pressed this key</param>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool GUIActionPress(ref IPlatformInput aInput)
                    {
                        bool lIsPressed = CheckKeyPress((int)PlayerInput.INPUT_TYPE.GUIACTION);

                        if (lIsPressed)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.GUIACTION];
                        }
                        return lIsPressed;
                    }

                    /// <summary>
                    /// Checks if any user is pressing a key which is bound to the action for GUI input
                    /// </summary>
                    /// <param name="aInput">The last user which is pressing this key</param>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool GUIActionHeld(ref IPlatformInput aInput)
                    {
                        bool lIsPressing = CheckKeyHeld((int)PlayerInput.INPUT_TYPE.GUIACTION);

                        if (lIsPressing)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.GUIACTION];
                        }
                        return lIsPressing;
                    }

                    /// <summary>
                    /// Checks if any user released a key which is bound to the action for GUI input
                    /// </summary>
                    /// <param name="aInput">The last user which released this key</param>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool GUIActionRelease(ref IPlatformInput aInput)
                    {
                        // The owner is captured before CheckKeyRelease. On false, aInput is
                        // nulled, so the caller only gets an input back when a release actually
                        // happened.
                        aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.GUIACTION];

                        bool lIsKeyReleased = CheckKeyRelease((int)PlayerInput.INPUT_TYPE.GUIACTION);

                        if (!lIsKeyReleased)
                        {
                            aInput = null;
                        }

                        return lIsKeyReleased;
                    }

                    /// <summary>
                    /// Checks if any user pressed a key which is bound to the action to goi back
                    /// in the GUI
                    /// </summary>
                    /// <param name="aInput">The last user which pressed this key</param>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool GUIBackPress(ref IPlatformInput aInput)
                    {
                        bool lIsPressed = CheckKeyPress((int)PlayerInput.INPUT_TYPE.GUIBACK);

                        if (lIsPressed)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.GUIBACK];
                        }
                        return lIsPressed;
                    }

                    /// <summary>
                    /// Checks if any user is pressing a key which is bound to the action to go
                    /// back in the GUI
                    /// </summary>
                    /// <param name="aInput">The last user which is pressing this key</param>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool GUIBackHeld(ref IPlatformInput aInput)
                    {
                        bool lIsPressing = CheckKeyHeld((int)PlayerInput.INPUT_TYPE.GUIBACK);

                        if (lIsPressing)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.GUIBACK];
                        }
                        return lIsPressing;
                    }

                    /// <summary>
                    /// Checks if any user released a key which is bound to the action to go
                    /// back in the GUI
                    /// </summary>
                    /// <param name="aInput">The last user which released this key</param>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool GUIBackRelease(ref IPlatformInput aInput)
                    {
                        // Same capture-then-null pattern as GUIActionRelease. Only the owning
                        // input can produce a release.
                        aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.GUIBACK];

                        bool lIsKeyReleased = CheckKeyRelease((int)PlayerInput.INPUT_TYPE.GUIBACK);

                        if (!lIsKeyReleased)
                        {
                            aInput = null;
                        }

                        return lIsKeyReleased;
                    }

                    /// <summary>
                    /// Checks if any user pressed a key which is bound to the action to start
                    /// the pause or start from any custom input source
                    /// </summary>
                    /// <param name="aInput">The last user which pressed this key</param>
                    /// <returns><c>true</c> if this key was pressed on this frame; otherwise, <c>false</c>.</returns>
                    public override bool StartPress(ref IPlatformInput aInput)
                    {
                        bool lIsPressed = CheckKeyPress((int)PlayerInput.INPUT_TYPE.START);

                        if (lIsPressed)
                        {
                            aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.START];
                        }
                        return lIsPressed;
                    }

                    /// <summary>
                    /// Updates the pressing inputs.
                    /// </summary>
                    public override void UpdatePressingInputs()
                    {
                        // Meant to run once per frame. It drops the owner of any key that owner no
                        // longer holds, so the next press can be claimed by any device. An owner
                        // still holding the key is kept, which is the "sticky while held" rule.
                        foreach (int keyIter in System.Enum.GetValues(typeof(PlayerInput.INPUT_TYPE)))
                        {
                            // START always reads as not held, so any START owner is cleared on the
                            // next call.
                            if (m_inputPressingDic[keyIter] != null &&
                            !m_inputPressingDic[keyIter].GetButtonHeld(keyIter))
                            {
                                m_inputPressingDic[keyIter] = null;
                            }
                        }
                    }

                    /// <summary>
                    /// Defines if the MasterInput will generate the commom key events which can be
                    /// created using any device. Such as GUI events.
                    /// </summary>
                    /// <param name="aEnabled">If set to <c>true</c> enables for the commom key
                    /// events.</param>
                    public override void GenerateCommonKeyInputEvents(bool aEnabled)
                    {
                        // This only affects new ownership. A keyboard that already owns a key
                        // keeps it until UpdatePressingInputs clears it.
                        m_generateCommonKeyEvents = aEnabled;
                    }

                    /// <summary>
                    /// Sets an axes as a new input for one of the InputTypes.
                    /// </summary>
                    /// <param name="aKey">The keycode to be set.</param>
                    /// <param name="aAxisName">The name of the axis to be used as input.</param>
                    /// <param name="aAxisDirection">The direction of the axis to be used as input.</param>
                    public void SetAxisBinding(PlayerInput.INPUT_TYPE aKey, string aAxisName,
                    float aAxisDirection)
                    {
                        //not applicable
                    }

                    /// <summary>
                    /// Gets the axis used to generate events for a specific keycode.
                    /// </summary>
                    /// <returns>The name of the axis used as input for a keycode.</returns>
                    /// <param name="aKey">The keycode to check for the Axis.</param>
                    /// <param name="aAxisDirection">The direction of the axis to be used as input.</param>
                    public string GetAxisBinding(PlayerInput.INPUT_TYPE aKey, out float aAxisDirection)
                    {
                        // There is no axis binding: the direction is 0 and the name is empty.
                        aAxisDirection = 0.0f;
                        return string.Empty;
                    }
                }
            }
