/*
 * Decides which connected controller owns each logical input and reports that owner to callers,
 * with a keyboard mapping of its own for menu and direction keys. The constructor puts a null
 * entry in m_inputPressingDic for every PlayerInput.INPUT_TYPE value. The press and held checks
 * first ask the input recorded for a key, and only when there is none do they scan
 * PlatformEnvironment.GetConnectedControllerList and record the first controller that reports it.
 * Release checks ask only the recorded owner. UpdatePressingInputs is the only place an owner is
 * cleared, once it stops reporting held, so it must run each frame for ownership to pass to
 * another controller.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Platform
{
	public class ConsolesMasterInput : MasterInput, UserInput, IPlatformInput
	{
		/// <summary>
		/// Maps each INPUT_TYPE value, as an int, to the input that currently owns that logical
		/// button, or to null when no one does. Every enum value is present from construction, so
		/// indexing with any of them is safe, but an int outside the enum throws
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<int, IPlatformInput> m_inputPressingDic;
		/// <summary>
		/// When true, the press and held checks try this object's own keyboard mapping after every
		/// connected controller has been asked.
		/// </summary>
		private bool m_generateCommonKeyEvents;

		public ConsolesMasterInput() : base()
		{
			m_inputPressingDic = new Dictionary<int, IPlatformInput>(20);
			m_generateCommonKeyEvents = false;

			// The entries must exist up front because the checks and UpdatePressingInputs read
			// through the indexer rather than TryGetValue.
			foreach (int iteratorOne in System.Enum.GetValues(typeof(PlayerInput.INPUT_TYPE)))
			{
				m_inputPressingDic[iteratorOne] = null;
			}
		}

		/// <summary>
		/// ControllerID and PlayerID are fixed at -1, and AssociateWithPlayer below leaves them as
		/// they are.
		/// </summary>
		int IPlatformInput.ControllerID
		{
			get { return -1; }
		}

		int IPlatformInput.PlayerID
		{
			get { return -1; }
		}

		ButtonStyle IPlatformInput.InputStyle
		{
			get { return ButtonStyle.Generic; }
		}

		string IPlatformInput.DisplayName
		{
			get { return "MASTER_INPUT"; }
		}

		/// <summary>
		/// GUI action is Return or Space and GUI back is Escape or Backspace, while StartPress is
		/// Return alone, so one Return press reports both GUIACTION and START in the same frame.
		/// </summary>
		bool IPlatformInput.GUIActionPress
		{
			get { return Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space); }
		}

		bool IPlatformInput.GUIActionHeld
		{
			get { return Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.Space); }
		}

		bool IPlatformInput.GUIActionRelease
		{
			get { return Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.Space); }
		}

		bool IPlatformInput.GUIBackPress
		{
			get { return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace);}
		}

		bool IPlatformInput.GUIBackHeld
		{
			get { return Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Backspace); }
		}

		bool IPlatformInput.GUIBackRelease
		{
			get { return Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Backspace); }
		}

		bool IPlatformInput.StartPress
		{
			get { return Input.GetKeyDown(KeyCode.Return); }
		}

		/// <summary>
		/// Directions use the arrow keys with Unity's three states: GetKeyDown is true only on the
		/// frame the key goes down, GetKey on every frame it is held, and GetKeyUp only on the
		/// frame it is let go.
		/// </summary>
		bool UserInput.RightPressed
		{
			get { return Input.GetKeyDown(KeyCode.RightArrow); }
		}

		bool UserInput.RightDown
		{
			get { return Input.GetKey(KeyCode.RightArrow); }
		}

		bool UserInput.RightRelease
		{
			get { return Input.GetKeyUp(KeyCode.RightArrow); }
		}

		bool UserInput.LeftPressed
		{
			get { return Input.GetKeyDown(KeyCode.LeftArrow); }
		}

		bool UserInput.LeftDown
		{
			get { return Input.GetKey(KeyCode.LeftArrow); }
		}

		bool UserInput.LeftRelease
		{
			get { return Input.GetKeyUp(KeyCode.LeftArrow); }
		}

		bool UserInput.UpPressed
		{
			get { return Input.GetKeyDown(KeyCode.UpArrow); }
		}

		bool UserInput.UpDown
		{
			get { return Input.GetKey(KeyCode.UpArrow); }
		}

		bool UserInput.UpRelease
		{
			get { return Input.GetKeyUp(KeyCode.UpArrow); }
		}

		bool UserInput.DownPressed
		{
			get { return Input.GetKeyDown(KeyCode.DownArrow); }
		}

		bool UserInput.DownDown
		{
			get { return Input.GetKey(KeyCode.DownArrow); }
		}

		bool UserInput.DownRelease
		{
			get { return Input.GetKeyUp(KeyCode.DownArrow); }
		}

		/// <summary>
		/// All fight actions report false, so the keyboard mapping never produces them.
		/// </summary>
		bool UserInput.PunchPressed
		{
			get { return false; }
		}

		bool UserInput.PunchDown
		{
			get { return false; }
		}

		bool UserInput.PunchRelease
		{
			get { return false; }
		}

		bool UserInput.KickPressed
		{
			get { return false; }
		}

		bool UserInput.KickDown
		{
			get { return false; }
		}

		bool UserInput.KickRelease
		{
			get { return false; }
		}

		bool UserInput.JumpPressed
		{
			get { return false; }
		}

		bool UserInput.JumpDown
		{
			get { return false; }
		}

		bool UserInput.JumpRelease
		{
			get { return false; }
		}

		bool UserInput.SpecialPressed
		{
			get { return false; }
		}

		bool UserInput.SpecialDown
		{
			get { return false; }
		}

		bool UserInput.SpecialRelease
		{
			get { return false; }
		}

		bool UserInput.SuperSpecialPressed
		{
			get { return false; }
		}

		bool UserInput.SuperSpecialDown
		{
			get { return false; }
		}

		bool UserInput.SuperSpecialRelease
		{
			get { return false; }
		}

		void UserInput.ResetAll()
		{ }

		/// <summary>
		/// Casts the int to INPUT_TYPE and reads this object's explicit keyboard properties through
		/// interface casts; any value without a case gives false. For example,
		/// (int)INPUT_TYPE.START returns StartPress, so it is true only on the frame Return goes
		/// down.
		/// </summary>
		bool IPlatformInput.GetButtonPressed(int aKeyCode)
		{
			bool result = false;

			switch ((PlayerInput.INPUT_TYPE)aKeyCode)
			{
				case PlayerInput.INPUT_TYPE.DOWN:
					result = ((UserInput)this).DownPressed;
					break;
				case PlayerInput.INPUT_TYPE.UP:
					result = ((UserInput)this).UpPressed;
					break;
				case PlayerInput.INPUT_TYPE.LEFT:
					result = ((UserInput)this).LeftPressed;
					break;
				case PlayerInput.INPUT_TYPE.RIGHT:
					result = ((UserInput)this).RightPressed;
					break;
				case PlayerInput.INPUT_TYPE.GUIACTION:
					result = ((IPlatformInput)this).GUIActionPress;
					break;
				case PlayerInput.INPUT_TYPE.GUIBACK:
					result = ((IPlatformInput)this).GUIBackPress;
					break;
				case PlayerInput.INPUT_TYPE.START:
					result = ((IPlatformInput)this).StartPress;
					break;

				default:
					result = false;
					break;
			}

			return result;
		}

		/// <summary>
		/// Has no START case, so START falls to the default and reads false here and in
		/// GetButtonRelease.
		/// </summary>
		bool IPlatformInput.GetButtonHeld(int aKeyCode)
		{
			bool result = false;

			switch ((PlayerInput.INPUT_TYPE)aKeyCode)
			{
				case PlayerInput.INPUT_TYPE.DOWN:
					result = ((UserInput)this).DownDown;
					break;
				case PlayerInput.INPUT_TYPE.UP:
					result = ((UserInput)this).UpDown;
					break;
				case PlayerInput.INPUT_TYPE.LEFT:
					result = ((UserInput)this).LeftDown;
					break;
				case PlayerInput.INPUT_TYPE.RIGHT:
					result = ((UserInput)this).RightDown;
					break;
				case PlayerInput.INPUT_TYPE.GUIACTION:
					result = ((IPlatformInput)this).GUIActionHeld;
					break;
				case PlayerInput.INPUT_TYPE.GUIBACK:
					result = ((IPlatformInput)this).GUIBackHeld;
					break;

				default:
					result = false;
					break;
			}

			return result;
		}

		bool IPlatformInput.GetButtonRelease(int aKeyCode)
		{
			bool result = false;

			switch ((PlayerInput.INPUT_TYPE)aKeyCode)
			{
				case PlayerInput.INPUT_TYPE.DOWN:
					result = ((UserInput)this).DownRelease;
					break;
				case PlayerInput.INPUT_TYPE.UP:
					result = ((UserInput)this).UpRelease;
					break;
				case PlayerInput.INPUT_TYPE.LEFT:
					result = ((UserInput)this).LeftRelease;
					break;
				case PlayerInput.INPUT_TYPE.RIGHT:
					result = ((UserInput)this).RightRelease;
					break;
				case PlayerInput.INPUT_TYPE.GUIACTION:
					result = ((IPlatformInput)this).GUIActionRelease;
					break;
				case PlayerInput.INPUT_TYPE.GUIBACK:
					result = ((IPlatformInput)this).GUIBackRelease;
					break;

				default:
					result = false;
					break;
			}

			return result;
		}

		/// <summary>
		/// Raw button queries, binding, rumble, audio and profile members do nothing and return
		/// fixed values; GetKeyBinding gives 0 for every key.
		/// </summary>
		bool IPlatformInput.GetRawButtonPressed(XInputButton aBtn)
		{ return false; }

		bool IPlatformInput.GetRawButtonHeld(XInputButton aBtn)
		{ return false; }

		bool IPlatformInput.GetRawButtonRelease(XInputButton aBtn)
		{ return false; }

		void IPlatformInput.AssociateWithPlayer(int aPlayerID)
		{}

		void IPlatformInput.ResetKeyBindings()
		{}

		void IPlatformInput.SetKeyBinding(PlayerInput.INPUT_TYPE aKey, int aKeyCode)
		{}

		int IPlatformInput.GetKeyBinding(PlayerInput.INPUT_TYPE aKey)
		{ return 0; }

		void IPlatformInput.UpdateKeyStates()
		{}

		void IPlatformInput.SetRumble(float aLeftMotor, float aRightMotor)
		{}

		void IPlatformInput.PlayAudio(AudioClip aClip)
		{}

		void IPlatformInput.GenerateProfile(SaveData.JoystickProfile aProfile)
		{ }

		void IPlatformInput.RestoreFromProfile(SaveData.JoystickProfile aProfile)
		{}

		/// <summary>
		/// If a key already has an owner, this returns only what that owner reports and scans no
		/// one else, even when the owner says false. Another controller therefore cannot take the
		/// key until UpdatePressingInputs clears the owner.
		/// </summary>
		private bool CheckKeyPress(int aKeyCode)
		{
			// Check if current key-dependant gamePad is still pressing the key
			if (m_inputPressingDic[aKeyCode] != null)
			{
				bool returnValue = m_inputPressingDic[aKeyCode].GetButtonPressed(aKeyCode);

				return returnValue;
			}

			// Check every key for a new key press
			foreach (IPlatformInput iteratorOne in PlatformEnvironment.GetConnectedControllerList())
			{
				if (iteratorOne.GetButtonPressed(aKeyCode))
				{
					m_inputPressingDic[aKeyCode] = iteratorOne;

					return true;
				}
			}

			// Should we use the master input also?
			if (m_generateCommonKeyEvents)
			{
				if (((IPlatformInput)this).GetButtonPressed(aKeyCode))
				{
					m_inputPressingDic[aKeyCode] = this;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Follows the same owner-first pattern with held state. Because a held state can also
		/// create an owner, a controller that is still holding when a slot is cleared takes
		/// ownership without pressing again.
		/// </summary>
		private bool CheckKeyHeld(int aKeyCode)
		{
			// Check if current key-dependant gamePad is still pressing the key
			if (m_inputPressingDic[aKeyCode] != null)
			{
				bool returnValue = m_inputPressingDic[aKeyCode].GetButtonHeld(aKeyCode);

				return returnValue;
			}

			// Check every key for a new key press
			foreach (IPlatformInput iteratorOne in PlatformEnvironment.GetConnectedControllerList())
			{
				if (iteratorOne.GetButtonHeld(aKeyCode))
				{
					m_inputPressingDic[aKeyCode] = iteratorOne;

					return true;
				}
			}

			// Should we use the master input also?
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
		/// Asks only the recorded owner and neither scans nor clears the slot. With no owner it
		/// returns false; clearing is left to UpdatePressingInputs.
		/// </summary>
		private bool CheckKeyRelease(int aKeyCode)
		{
			// Check if current key-dependant gamePad is still pressing the key
			if (m_inputPressingDic[aKeyCode] != null)
			{
				bool returnValue = m_inputPressingDic[aKeyCode].GetButtonRelease(aKeyCode);

				return returnValue;
			}

			return false;
		}

		/// <summary>
		/// Each of these overrides runs the check and, on true, writes the key's owner into aInput.
		/// On false, aInput keeps whatever the caller passed in.
		/// </summary>
		public override bool RightPressed(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyPress( (int)PlayerInput.INPUT_TYPE.RIGHT );

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.RIGHT]; }

			return returnValue;
		}

		public override bool RightDown(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyHeld((int)PlayerInput.INPUT_TYPE.RIGHT);

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.RIGHT]; }

			return returnValue;
		}

		public override bool LeftPressed(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyPress((int)PlayerInput.INPUT_TYPE.LEFT);

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.LEFT]; }

			return returnValue;
		}

		public override bool LeftDown(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyHeld((int)PlayerInput.INPUT_TYPE.LEFT);

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.LEFT]; }

			return returnValue;
		}

		public override bool UpPressed(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyPress((int)PlayerInput.INPUT_TYPE.UP);

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.UP]; }

			return returnValue;
		}

		public override bool UpDown(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyHeld((int)PlayerInput.INPUT_TYPE.UP);

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.UP]; }

			return returnValue;
		}

		public override bool DownPressed(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyPress((int)PlayerInput.INPUT_TYPE.DOWN);

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.DOWN]; }

			return returnValue;
		}

		public override bool DownDown(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyHeld((int)PlayerInput.INPUT_TYPE.DOWN);

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.DOWN]; }

			return returnValue;
		}

		/// <summary>
		/// These action queries return false without touching aInput.
		/// </summary>
		public override bool PunchPressed(ref IPlatformInput aInput)
		{
			return false;
		}

		public override bool PunchDown(ref IPlatformInput aInput)
		{ return false; }

		public override bool KickPressed(ref IPlatformInput aInput)
		{ return false; }

		public override bool KickDown(ref IPlatformInput aInput)
		{ return false; }

		public override bool JumpPressed(ref IPlatformInput aInput)
		{ return false; }

		public override bool JumpDown(ref IPlatformInput aInput)
		{ return false; }

		public override bool SpecialPressed(ref IPlatformInput aInput)
		{ return false; }

		public override bool SpecialDown(ref IPlatformInput aInput)
		{ return false; }

		public override bool GUIActionPress(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyPress( (int)PlayerInput.INPUT_TYPE.GUIACTION );

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.GUIACTION]; }

			return returnValue;
		}

		public override bool GUIActionHeld(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyHeld( (int)PlayerInput.INPUT_TYPE.GUIACTION );

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.GUIACTION]; }

			return returnValue;
		}

		/// <summary>
		/// Unlike the press and held overrides, aInput is always overwritten: it is set to the
		/// owner before the check and nulled when the check gives false, so callers get the
		/// releasing input or null.
		/// </summary>
		public override bool GUIActionRelease(ref IPlatformInput aInput)
		{
			aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.GUIACTION];

			bool returnValue = CheckKeyRelease( (int)PlayerInput.INPUT_TYPE.GUIACTION );

			if (returnValue == false)
			{ aInput = null; }

			return returnValue;
		}

		public override bool GUIBackPress(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyPress( (int)PlayerInput.INPUT_TYPE.GUIBACK );

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.GUIBACK]; }

			return returnValue;
		}

		public override bool GUIBackHeld(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyHeld( (int)PlayerInput.INPUT_TYPE.GUIBACK );

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.GUIBACK]; }

			return returnValue;
		}

		/// <summary>
		/// Mirrors GUIActionRelease for the back key, with the owner on true and null on false.
		/// </summary>
		public override bool GUIBackRelease(ref IPlatformInput aInput)
		{
			aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.GUIBACK];

			bool returnValue = CheckKeyRelease( (int)PlayerInput.INPUT_TYPE.GUIBACK );

			if (returnValue == false)
			{ aInput = null; }

			return returnValue;
		}

		public override bool StartPress(ref IPlatformInput aInput)
		{
			bool returnValue = CheckKeyPress( (int)PlayerInput.INPUT_TYPE.START );

			if (returnValue)
			{ aInput = m_inputPressingDic[(int)PlayerInput.INPUT_TYPE.START]; }

			return returnValue;
		}

		/// <summary>
		/// Empties every slot whose owner no longer reports held. With a keyboard owner, GetKey is
		/// already false on the frame GetKeyUp fires. Running this before a release query in that
		/// frame empties the slot, and the release then reads false, so release queries must come
		/// first.
		/// </summary>
		public override void UpdatePressingInputs()
		{
			foreach (int iteratorOne in System.Enum.GetValues(typeof(PlayerInput.INPUT_TYPE)))
			{
				if (m_inputPressingDic[iteratorOne] != null &&
					m_inputPressingDic[iteratorOne].GetButtonHeld(iteratorOne) == false)
				{
					m_inputPressingDic[iteratorOne] = null;
				}
			}
		}

		public override void GenerateCommonKeyInputEvents(bool aEnabled)
		{
		}

		// The axis name, and the axis direction.
		public void SetAxisBinding(PlayerInput.INPUT_TYPE aKey, string aAxisName, float aAxisDirection)
		{
		}

		/// <summary>
		/// Returns string.Empty and a zero direction for every key.
		/// </summary>
		public string GetAxisBinding(PlayerInput.INPUT_TYPE aKey, out float aAxisDirection)
		{
			aAxisDirection = 0.0f;

			return string.Empty;
		}
	}
}
