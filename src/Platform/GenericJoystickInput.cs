/*
 * Reads one joystick through Unity's legacy Input API and turns each game or menu action into
 * press, hold and release flags. Each action is bound either to a digital KeyCode or to a named
 * axis with a direction and a neutral value. UpdateKeyStates must run once per frame: it moves
 * every current state into the previous map and polls the binding again, and all the
 * Pressed/Down/Release getters compare those two maps. Bindings can be written to a
 * SaveData.JoystickProfile as button numbers counted from this joystick's first button, or as axis
 * strings, and read back from it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Platform
{
	public class GenericJoystickInput : UserInput, IPlatformInput
	{
		// controller information
		private int m_controllerID;
		/// <summary>
		/// Set to -1 by the public constructor until AssociateWithPlayer gives it a player.
		/// </summary>
		private int m_playerID;

		/// <summary>
		/// The one query every binding answers. UpdateKeyStates reads it once per binding per
		/// update, so a getter never polls the device itself.
		/// </summary>
		protected interface ButtonState
		{
			bool IsDown 
			{
				get;
			}
		}
		protected class DigitalButton : ButtonState
		{
			public KeyCode button;

			public bool IsDown 
			{
				get
				{
					return Input.GetKey(button);
				}
			}
		}
		
		/// <summary>
		/// Treats an axis as a button. With direction 1 and neutral 0, an axis value of 0.7 is
		/// above 0 + 0.5 and counts as down, but 0.3 does not. With direction -1 the value must
		/// drop below -0.5. Any direction that is not positive, zero included, takes the negative
		/// branch.
		/// </summary>
		protected class AnalogicButton : ButtonState
		{
			public string axisName;
			public float axisDirection;
			public float neutralState;
			
			public bool IsDown 
			{
				get
				{
					// The constructor's default directional bindings have no axis name, so they
					// report up until a profile or SetAxisBinding supplies one.
					if (axisName == null)
						return false;
					if (axisDirection > 0f)
						return  Input.GetAxis(axisName) > neutralState + kGenericAxisActionRange;
					else
						return Input.GetAxis(axisName) < neutralState - kGenericAxisActionRange;
				}
			}
		}

		// input bindings
		protected Dictionary<PlayerInput.INPUT_TYPE, ButtonState> 	m_genericKeyBindings;

		// button states
		protected Dictionary<PlayerInput.INPUT_TYPE, bool> m_genericPrevPressingStates;
		/// <summary>
		/// Holds the values from the latest UpdateKeyStates. The previous map holds the values from
		/// the update before it, and every edge query reads the pair.
		/// </summary>
		protected Dictionary<PlayerInput.INPUT_TYPE, bool> m_genericPressingStates;

		// axis thresholds
		protected static readonly float kGenericAxisActionRange = 0.5f;

		// base keys for joysticks
		private readonly KeyCode kBaseBtn;

		//=========================================================================
		// IPlatformInput
		//=========================================================================
		public virtual int ControllerID 
		{
			get { return m_controllerID; }
		}
		
		public virtual int PlayerID
		{
			get { return m_playerID; }
		}

        public virtual ButtonStyle InputStyle
        {
            get { return ButtonStyle.Generic; }
        }
		
		public virtual string DisplayName 
		{
			get 
			{
				return Input.GetJoystickNames()[m_controllerID - 1];
			}
		}
		
		//=========================================================================
		// INPUT OUTPUT
		//=========================================================================
		private bool GetPressState(PlayerInput.INPUT_TYPE aBtn)
		{
			// True only on the first update with the button down: a previous value of false and a
			// current value of true. The indexer throws if ResetKeyBindings never seeded this key.
			return(!m_genericPrevPressingStates[aBtn] && m_genericPressingStates[aBtn]);
		}
		
		private bool GetHoldState(PlayerInput.INPUT_TYPE aBtn)
		{
			return(m_genericPrevPressingStates[aBtn] && m_genericPressingStates[aBtn]);
		}
		
		private bool GetReleaseState(PlayerInput.INPUT_TYPE aBtn)
		{
			return(m_genericPrevPressingStates[aBtn] && !m_genericPressingStates[aBtn]);
		}
		
		//group GAME
		public virtual bool RightPressed 
		{ 
			get { return GetPressState(PlayerInput.INPUT_TYPE.RIGHT); }
		}
		
		public virtual bool RightDown 
		{ 
			get { return GetHoldState(PlayerInput.INPUT_TYPE.RIGHT); }
		}
	
		public virtual bool RightRelease 
		{ 
			get { return GetReleaseState(PlayerInput.INPUT_TYPE.RIGHT); }
		}
	
		public virtual bool LeftPressed 
		{ 
			get { return GetPressState(PlayerInput.INPUT_TYPE.LEFT); }
		}
		
		public virtual bool LeftDown 
		{ 
			get { return GetHoldState(PlayerInput.INPUT_TYPE.LEFT); }
		}
	
		public virtual bool LeftRelease 
		{ 
			get { return GetReleaseState(PlayerInput.INPUT_TYPE.LEFT); }
		}
		
		public virtual bool UpPressed 
		{ 
			get { return GetPressState(PlayerInput.INPUT_TYPE.UP); }
		}
	
		public virtual bool UpDown 
		{ 
			get { return GetHoldState(PlayerInput.INPUT_TYPE.UP); }
		}
	
		public virtual bool UpRelease 
		{ 
			get { return GetReleaseState(PlayerInput.INPUT_TYPE.UP); }
		}
	
		public virtual bool DownPressed 
		{ 
			get { return GetPressState(PlayerInput.INPUT_TYPE.DOWN); }
		}
	
		public virtual bool DownDown 
		{ 
			get { return GetHoldState(PlayerInput.INPUT_TYPE.DOWN); }
		}
	
		public virtual bool DownRelease 
		{ 
			get { return GetReleaseState(PlayerInput.INPUT_TYPE.DOWN); }
		}
		

		public virtual bool PunchPressed 
		{ 
			get { return GetPressState(PlayerInput.INPUT_TYPE.PUNCH); }
		}
	
		public virtual bool PunchDown 
		{ 
			get { return GetHoldState(PlayerInput.INPUT_TYPE.PUNCH);}
		}
	
		public virtual bool PunchRelease 
		{ 
			get { return GetReleaseState(PlayerInput.INPUT_TYPE.PUNCH); }
		}
		
		public virtual bool KickPressed 
		{ 
			get { return GetPressState(PlayerInput.INPUT_TYPE.KICK); }
		}
	
		public virtual bool KickDown
		{ 
			get { return GetHoldState(PlayerInput.INPUT_TYPE.KICK);  }
		}

		public virtual bool KickRelease 
		{ 
			get { return GetReleaseState(PlayerInput.INPUT_TYPE.KICK); }
		}
		
		public virtual bool JumpPressed
		{ 
			get { return GetPressState(PlayerInput.INPUT_TYPE.JUMP);	}
		}
	
		public virtual bool JumpDown
		{ 
			get { return GetHoldState(PlayerInput.INPUT_TYPE.JUMP); }
		}
	
		public virtual bool JumpRelease
		{ 
			get { return GetReleaseState(PlayerInput.INPUT_TYPE.JUMP); }
		}
	
		public virtual bool SpecialPressed 
		{ 
			get { return GetPressState(PlayerInput.INPUT_TYPE.SPECIAL); }
		}
	
		public virtual bool SpecialDown 
		{ 
			get { return GetHoldState(PlayerInput.INPUT_TYPE.SPECIAL); }
		}
	
		public virtual bool SpecialRelease 
		{ 
			get { return GetReleaseState(PlayerInput.INPUT_TYPE.SPECIAL); }
		}

		public virtual bool SuperSpecialPressed 
		{ 
			get { return GetPressState(PlayerInput.INPUT_TYPE.SUPER); }
		}
	
		public virtual bool SuperSpecialDown 
		{ 
			get { return GetHoldState(PlayerInput.INPUT_TYPE.SUPER); }
		}
	
		public virtual bool SuperSpecialRelease 
		{ 
			get { return GetReleaseState(PlayerInput.INPUT_TYPE.SUPER); }
		}
		
		//group GUI
		public virtual bool GUIActionPress
		{ 
			// The GUI action getters read the JUMP state, not the GUIACTION binding, so the menu
			// confirm follows whatever JUMP is bound to.
			get { return GetPressState(PlayerInput.INPUT_TYPE.JUMP); }
		}
	
		public virtual bool GUIActionHeld 
		{ 
			get { return GetHoldState(PlayerInput.INPUT_TYPE.JUMP); }
		}
	
		public virtual bool GUIActionRelease 
		{
			get { return GetReleaseState(PlayerInput.INPUT_TYPE.JUMP); }
		}
		
		public virtual bool GUIBackPress
		{ 
			// The GUI back getters read the PUNCH binding in the same way.
			get { return GetPressState(PlayerInput.INPUT_TYPE.PUNCH); }
		}
	
		public virtual bool GUIBackHeld 
		{ 
			get { return GetHoldState(PlayerInput.INPUT_TYPE.PUNCH); }
		}
	
		public virtual bool GUIBackRelease 
		{
			get { return GetReleaseState(PlayerInput.INPUT_TYPE.PUNCH); }
		}		
		
		public virtual bool StartPress 
		{
			get { return GetPressState(PlayerInput.INPUT_TYPE.START); }
		}
		
		// dynamic client input
		public virtual bool GetButtonPressed(int aKeyCode) 
		{ 
			bool pressed = false; 
			// The int is cast straight to the enum. Any value not listed, including KICK, JUMP,
			// PUNCH and the specials, returns false.
			switch ((PlayerInput.INPUT_TYPE)aKeyCode)
			{
				case PlayerInput.INPUT_TYPE.DOWN:
				    pressed = DownPressed;
				    break;
			    case PlayerInput.INPUT_TYPE.UP:
				    pressed = UpPressed;
				    break;
			    case PlayerInput.INPUT_TYPE.LEFT:
				    pressed = LeftPressed;
				    break;
			    case PlayerInput.INPUT_TYPE.RIGHT:
				    pressed = RightPressed;
				    break;
			    // GUIACTION and GUIBACK resolve through the GUI getters, which means the JUMP and
			    // PUNCH states.
			    case PlayerInput.INPUT_TYPE.GUIACTION:
				    pressed = GUIActionPress;
				    break;
			    case PlayerInput.INPUT_TYPE.GUIBACK:
				    pressed = GUIBackPress;
				    break;
			    case PlayerInput.INPUT_TYPE.START:
				    pressed = StartPress;
				    break;
			    default:
				    pressed = false;
				    break;
			}
			return pressed; 
		}
		
		public virtual bool GetButtonHeld(int aKeyCode)
		{ 
			bool pressed = false; 
			// This switch has no START case, so a START query falls to the default and returns
			// false.
			switch ((PlayerInput.INPUT_TYPE)aKeyCode)
			{
				case PlayerInput.INPUT_TYPE.DOWN:
				    pressed = DownDown;
				    break;
			    case PlayerInput.INPUT_TYPE.UP:
				    pressed = UpDown;
				    break;
			    case PlayerInput.INPUT_TYPE.LEFT:
				    pressed = LeftDown;
				    break;
			    case PlayerInput.INPUT_TYPE.RIGHT:
				    pressed = RightDown;
				    break;
			    case PlayerInput.INPUT_TYPE.GUIACTION:
				    pressed = GUIActionHeld;
				    break;
			    case PlayerInput.INPUT_TYPE.GUIBACK:
				    pressed = GUIBackHeld;
				    break;
			    default:
				    pressed = false;
				    break;
			}
			return pressed; 
		}
		
		public virtual bool GetButtonRelease(int aKeyCode)
		{ 
			bool pressed = false; 
			switch ((PlayerInput.INPUT_TYPE)aKeyCode)
			{
				case PlayerInput.INPUT_TYPE.DOWN:
				    pressed = DownRelease;
				    break;
			    case PlayerInput.INPUT_TYPE.UP:
				    pressed = UpRelease;
				    break;
			    case PlayerInput.INPUT_TYPE.LEFT:
				    pressed = LeftRelease;
				    break;
			    case PlayerInput.INPUT_TYPE.RIGHT:
				    pressed = RightRelease;
				    break;
			    case PlayerInput.INPUT_TYPE.GUIACTION:
				    pressed = GUIActionRelease;
				    break;
			    case PlayerInput.INPUT_TYPE.GUIBACK:
				    pressed = GUIBackRelease;
				    break;
			    default:
				    pressed = false;
				    break;
			}
			return pressed; 
		}
		
        /// <summary>
        /// The raw XInput-style queries always return false for this input type.
        /// </summary>
        public bool GetRawButtonPressed(XInputButton aBtn)
        {
            return false;
        }

        public bool GetRawButtonHeld(XInputButton aBtn)
        {
            return false;
        }

        public bool GetRawButtonRelease(XInputButton aBtn)
        {
            return false;
        }
		
		public void ResetAll()
		{
			// do nothing
		}
		
		//=========================================================================
		// KEY BINDING
		//=========================================================================
		public virtual void ResetKeyBindings()
		{
			// One DigitalButton instance is shared by all twelve entries, because the class never
			// mutates a binding in place. SetKeyBinding and SetAxisBinding always store a new
			// object.
			DigitalButton empty_btn = new DigitalButton();
			empty_btn.button = KeyCode.None;
			
			// default key bindings
			m_genericKeyBindings[PlayerInput.INPUT_TYPE.PUNCH] = empty_btn;
			m_genericKeyBindings[PlayerInput.INPUT_TYPE.KICK] = empty_btn;
			m_genericKeyBindings[PlayerInput.INPUT_TYPE.JUMP] = empty_btn;
			m_genericKeyBindings[PlayerInput.INPUT_TYPE.SPECIAL] = empty_btn;
			m_genericKeyBindings[PlayerInput.INPUT_TYPE.SUPER] = empty_btn;
			m_genericKeyBindings[PlayerInput.INPUT_TYPE.GUIACTION] = empty_btn;
			m_genericKeyBindings[PlayerInput.INPUT_TYPE.GUIBACK] = empty_btn;
			m_genericKeyBindings[PlayerInput.INPUT_TYPE.LEFT] = empty_btn;
			m_genericKeyBindings[PlayerInput.INPUT_TYPE.RIGHT] = empty_btn;
			m_genericKeyBindings[PlayerInput.INPUT_TYPE.UP] = empty_btn;
			m_genericKeyBindings[PlayerInput.INPUT_TYPE.DOWN] = empty_btn;
			m_genericKeyBindings[PlayerInput.INPUT_TYPE.START] = empty_btn;
			
			// default key states
			m_genericPressingStates[PlayerInput.INPUT_TYPE.PUNCH] = 			false;
			// Both state maps are seeded for the same twelve keys as the bindings. The edge
			// getters and UpdateKeyStates read them with the indexer and would throw on a missing
			// key.
			m_genericPressingStates[PlayerInput.INPUT_TYPE.KICK] = 				false;
			m_genericPressingStates[PlayerInput.INPUT_TYPE.JUMP] =				false;
			m_genericPressingStates[PlayerInput.INPUT_TYPE.SPECIAL] =			false;
			m_genericPressingStates[PlayerInput.INPUT_TYPE.SUPER] =				false;
			m_genericPressingStates[PlayerInput.INPUT_TYPE.GUIACTION] =			false;
			m_genericPressingStates[PlayerInput.INPUT_TYPE.GUIBACK] =			false;		
			m_genericPressingStates[PlayerInput.INPUT_TYPE.LEFT] = 				false;
			m_genericPressingStates[PlayerInput.INPUT_TYPE.RIGHT] =				false;
			m_genericPressingStates[PlayerInput.INPUT_TYPE.UP] =				false;		
			m_genericPressingStates[PlayerInput.INPUT_TYPE.DOWN] =				false;
			m_genericPressingStates[PlayerInput.INPUT_TYPE.START] =				false;
			
			// default prev key states
			m_genericPrevPressingStates[PlayerInput.INPUT_TYPE.PUNCH] = 		false;
			m_genericPrevPressingStates[PlayerInput.INPUT_TYPE.KICK] = 			false;
			m_genericPrevPressingStates[PlayerInput.INPUT_TYPE.JUMP] =			false;
			m_genericPrevPressingStates[PlayerInput.INPUT_TYPE.SPECIAL] =		false;
			m_genericPrevPressingStates[PlayerInput.INPUT_TYPE.SUPER] = 		false;	
			m_genericPrevPressingStates[PlayerInput.INPUT_TYPE.GUIACTION] =		false;
			m_genericPrevPressingStates[PlayerInput.INPUT_TYPE.GUIBACK] =		false;		
			m_genericPrevPressingStates[PlayerInput.INPUT_TYPE.LEFT] = 			false;
			m_genericPrevPressingStates[PlayerInput.INPUT_TYPE.RIGHT] =			false;
			m_genericPrevPressingStates[PlayerInput.INPUT_TYPE.UP] =			false;
			m_genericPrevPressingStates[PlayerInput.INPUT_TYPE.DOWN] =			false;
			m_genericPrevPressingStates[PlayerInput.INPUT_TYPE.START] =			false;
		}
		
		public virtual void AssociateWithPlayer(int aPlayerID)
		{
			m_playerID = aPlayerID;
		}

		// button bindings
		public virtual void SetKeyBinding(PlayerInput.INPUT_TYPE aKey, int aKeyCode)
		{
			// Replaces any earlier binding for the key, axis or digital. The code is used as an
			// absolute KeyCode, not as an offset from kBaseBtn.
			DigitalButton binding = new DigitalButton();
			binding.button = (KeyCode)aKeyCode;
			m_genericKeyBindings[aKey] = binding;
		}
		
		public virtual int GetKeyBinding(PlayerInput.INPUT_TYPE aKey)
		{
			// Axis bindings report 0, the same value as KeyCode.None. GenerateProfile relies on
			// this to tell the two kinds apart.
			return m_genericKeyBindings[aKey] is DigitalButton ? (int)(m_genericKeyBindings[aKey] as DigitalButton).button : 0;
		}

        // raw axis bindings
        public virtual void SetAxisBinding(PlayerInput.INPUT_TYPE aKey, string aAxisName, float aAxisDirection)
        {
            // The neutral state defaults to 0, so the axis must pass ±0.5 to count as down.
            SetAxisBinding(aKey, aAxisName, aAxisDirection, 0f);
        }

        public virtual void SetAxisBinding(PlayerInput.INPUT_TYPE aKey, string aAxisName, float aAxisDirection, float aNeutralState)
        {
            AnalogicButton binding = new AnalogicButton();
            binding.axisName = aAxisName;
            binding.axisDirection = aAxisDirection;
            binding.neutralState = aNeutralState;
            m_genericKeyBindings[aKey] = binding;
        }

        public virtual string GetAxisBinding(PlayerInput.INPUT_TYPE aKey)
        {
            // Always returns an empty string and never looks at the bindings. The overloads with
            // out parameters give the real axis name.
            return string.Empty;
        }

        public virtual string GetAxisBinding(PlayerInput.INPUT_TYPE aKey, out float aAxisDirection)
        {
            // The caller has no use for the neutral value, so it is discarded here.
            float useless = 0f;
            return GetAxisBinding(aKey, out aAxisDirection, out useless);
        }

        public virtual string GetAxisBinding(PlayerInput.INPUT_TYPE aKey, out float aAxisDirection, out float aNeutralState)
        {
            // Digital bindings give null and zeroed outputs, which GenerateProfile treats as
            // "nothing to save".
            if (m_genericKeyBindings[aKey] is AnalogicButton)
            {
                aAxisDirection = (m_genericKeyBindings[aKey] as AnalogicButton).axisDirection;
                aNeutralState = (m_genericKeyBindings[aKey] as AnalogicButton).neutralState;
                return (m_genericKeyBindings[aKey] as AnalogicButton).axisName;
            }
            else
            {
                aAxisDirection = 0f;
                aNeutralState = 0f;
                return null;
            }
        }
		
		public virtual void UpdateKeyStates()
		{
			// Only keys present in the binding map are updated. The state maps hold the same
			// twelve keys because ResetKeyBindings seeds all three together.
			foreach (KeyValuePair<PlayerInput.INPUT_TYPE, ButtonState> entry in m_genericKeyBindings)
			{
				// The previous state must be copied before the current one is overwritten.
				// Reversing these two lines would make previous and current equal, and no press or
				// release would ever be seen.
				m_genericPrevPressingStates[entry.Key] = m_genericPressingStates[entry.Key];
				m_genericPressingStates[entry.Key] = m_genericKeyBindings[entry.Key].IsDown;
			}
		}

        public virtual void SetRumble(float aLeftMotor, float aRightMotor)
        {
            // do nothing
        }
		
		public virtual void PlayAudio(AudioClip aClip)
		{
			// do nothing
		}
		
		public virtual void GenerateProfile(SaveData.JoystickProfile aProfile)
		{
			// The profile is named after the device name that Unity reports for this controller.
			aProfile.SetProfileName(DisplayName);
			// Walks every INPUT_TYPE whose numeric value lies from UP to START. This relies on the
			// enum's order.
			for (PlayerInput.INPUT_TYPE i = PlayerInput.INPUT_TYPE.UP; i <= PlayerInput.INPUT_TYPE.START; i++)
			{
				int keyCode = GetKeyBinding(i);
				// Unbound buttons and axis bindings both give 0 here. An unbound button then gets
				// a null axis name and writes nothing.
				if (keyCode == (int)KeyCode.None) // analogic?
				{
					float axisDirection = 0f;
					float neutralState = 0f;
					string axisName = GetAxisBinding(i, out axisDirection, out neutralState);
					if (!string.IsNullOrEmpty(axisName))
					{
                        // Drops the joystick-specific prefix so the saved name is portable. For
                        // example, "joystick 1 analog 0" with direction 1 and neutral 0 is stored
                        // as "analog 0|1|0", and RestoreFromProfile adds the current controller's
                        // prefix back.
                        int idx = axisName.IndexOf("analog");
                        axisName = axisName.Substring(idx);
                        aProfile.SetKeyBinding(i, axisName + "|" + axisDirection.ToString() + "|" + neutralState.ToString());
					}
				}
				else // buttons
				{
					// Stores the button relative to this joystick. On controller 2,
					// Joystick2Button3 is saved as "3".
					keyCode -= (int)kBaseBtn;
					aProfile.SetKeyBinding(i, keyCode.ToString());
				}
			}
		}
		
		public virtual void RestoreFromProfile(SaveData.JoystickProfile aProfile)
		{
			for (PlayerInput.INPUT_TYPE i = PlayerInput.INPUT_TYPE.UP; i <= PlayerInput.INPUT_TYPE.START; i++)
			{
                // Three '|'-separated parts mean an axis entry (name|direction|neutral). Anything
                // else is treated as a relative button number.
                string[] bindings = aProfile.GetKeyBinding(i).Split('|');
			    if (bindings.Length == 3)
			    {
					float axisDirection = 0f;
					float neutralState = 0f;
					// Both numbers must parse, or the axis binding is left unchanged.
					if (float.TryParse(bindings[1], out axisDirection) && float.TryParse(bindings[2], out neutralState))
					    SetAxisBinding(i, string.Format("joystick {0} {1}", m_controllerID.ToString(), bindings[0]), axisDirection, neutralState);
			    }
			    else
				{
					int keyCode = 0;
					if (int.TryParse(bindings[0], out keyCode))
					{
						// Turns the saved relative number back into a KeyCode for this joystick.
						// On controller 3, "3" becomes Joystick3Button0 + 3.
						keyCode += (int)kBaseBtn;
						SetKeyBinding(i, keyCode);
					}
				}
			}
		}

		//=========================================================================
		// CONSTRUCTORS / DESTRUCTORS
		//=========================================================================
		protected GenericJoystickInput()
		{
		}
		
		public GenericJoystickInput(int aControllerID)
		{
			// custom id bindings
			m_controllerID = aControllerID + 1;
			// m_controllerID, set on the line above, is one-based. DisplayName subtracts 1 again
			// to index Unity's joystick name array.
			m_playerID = -1; // not assigned yet

			// dictionaries init
			m_genericKeyBindings = new Dictionary<PlayerInput.INPUT_TYPE, ButtonState>(20);
			m_genericPressingStates = new Dictionary<PlayerInput.INPUT_TYPE, bool>(20);
			m_genericPrevPressingStates = new Dictionary<PlayerInput.INPUT_TYPE, bool>(20);
			ResetKeyBindings();
			
			// need it calculating base btn
			switch (m_controllerID - 1)
			{
				// Ids outside 0–7 fall through to joystick 1's buttons, so kBaseBtn is always
				// assigned.
				default:
				case 0: kBaseBtn = KeyCode.Joystick1Button0; break;
				case 1: kBaseBtn = KeyCode.Joystick2Button0; break;
				case 2: kBaseBtn = KeyCode.Joystick3Button0; break;
				case 3: kBaseBtn = KeyCode.Joystick4Button0; break;
				case 4: kBaseBtn = KeyCode.Joystick5Button0; break;
				case 5: kBaseBtn = KeyCode.Joystick6Button0; break;
				case 6: kBaseBtn = KeyCode.Joystick7Button0; break;
				case 7: kBaseBtn = KeyCode.Joystick8Button0; break;
			}
			
			// setting default joystick bindings
			SetKeyBinding(PlayerInput.INPUT_TYPE.PUNCH, 	0);
			// A code of 0 is KeyCode.None, so these actions are unbound until a profile or a later
			// SetKeyBinding call sets them.
			SetKeyBinding(PlayerInput.INPUT_TYPE.JUMP,		0);
			SetKeyBinding(PlayerInput.INPUT_TYPE.KICK,		0);
			SetKeyBinding(PlayerInput.INPUT_TYPE.SPECIAL, 	0);
			SetKeyBinding(PlayerInput.INPUT_TYPE.SUPER, 	0);
			SetKeyBinding(PlayerInput.INPUT_TYPE.START, 	0);
		    // The directional axes start without a name, so they never read as down. Only their
		    // direction signs (right/down positive, left/up negative) are preset.
		    SetAxisBinding(PlayerInput.INPUT_TYPE.RIGHT, null,   1f, 0f);
			SetAxisBinding(PlayerInput.INPUT_TYPE.LEFT,  null,  -1f, 0f);
			SetAxisBinding(PlayerInput.INPUT_TYPE.DOWN,  null,   1f, 0f);
			SetAxisBinding(PlayerInput.INPUT_TYPE.UP,    null,  -1f, 0f);
		}
	}
}
