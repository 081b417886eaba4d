/*
 * Stands in as the input device for a network-driven player. Every button, GUI and raw-button
 * query returns false, and binding lookups return -1 or an empty string. Setters, rumble, audio,
 * profile and per-frame update calls do nothing. The only state is the player ID, which
 * AssociateWithPlayer writes and PlayerID reads back. All members are explicit interface
 * implementations, so they can only be reached through a UserInput or IPlatformInput reference,
 * not through a NetworkDummyInput variable.
 */
using UnityEngine;

namespace Platform
{
	/// <summary>
	/// Input manager specific to Network players to work properly with Network Components.
	/// This input class is essentially a do-not-care because we will inject network
	/// input directly into the appropriate place of the User Input Abstraction layer we
	/// have on top of the platform level device which feed actual character actions.
	/// </summary>
	public class NetworkDummyInput : UserInput, IPlatformInput
	{
		/// <summary>
		/// Stays 0 until AssociateWithPlayer is called. It is the only field this class mutates.
		/// </summary>
		private int m_playerID = 0;

		public NetworkDummyInput ()
		{
		}

		// MARK: - IPlatformInput methods.

		int IPlatformInput.ControllerID
		{
			// A constant -1 is reported whether or not a player has been associated.
			get { return -1; }
		}

		string IPlatformInput.DisplayName
		{
			get { return string.Empty; }
		}

		bool UserInput.DownDown
		{
			get { return false; }
		}

		bool UserInput.DownPressed
		{
			get { return false; }
		}

		bool UserInput.DownRelease
		{
			get { return false; }
		}

		bool IPlatformInput.GUIActionHeld
		{
			get { return false; }
		}

		bool IPlatformInput.GUIActionPress
		{
			get { return false; }
		}

		bool IPlatformInput.GUIActionRelease
		{
			get { return false; }
		}

		bool IPlatformInput.GUIBackHeld
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Platform.NetworkDummyInput"/> GUI back press.
		/// </summary>
		/// <value><c>true</c> if GUI back press; otherwise, <c>false</c>.</value>
		bool IPlatformInput.GUIBackPress
		{
			get { return false; }
		}

		bool IPlatformInput.GUIBackRelease
		{
			get { return false; }
		}

		ButtonStyle IPlatformInput.InputStyle
		{
			// Fixed to Generic, so callers that choose button styles by this value always get the
			// generic style for network players.
			get { return ButtonStyle.Generic; }
		}

		bool UserInput.JumpDown
		{
			get { return false; }
		}

		bool UserInput.JumpPressed
		{
			get { return false; }
		}

		bool UserInput.JumpRelease
		{
			get { return false; }
		}

		bool UserInput.KickDown
		{
			get { return false; }
		}

		bool UserInput.KickPressed
		{
			get { return false; }
		}

		bool UserInput.KickRelease
		{
			get { return false; }
		}

		bool UserInput.LeftDown
		{
			get { return false; }
		}

		bool UserInput.LeftPressed
		{
			get { return false; }
		}

		bool UserInput.LeftRelease
		{
			get { return false; }
		}

		int IPlatformInput.PlayerID
		{
			// Returns the last ID passed to AssociateWithPlayer, or 0 if it was never called.
			get { return m_playerID; }
		}

		bool UserInput.PunchDown
		{
			get { return false; }
		}

		bool UserInput.PunchPressed
		{
			get { return false; }
		}

		bool UserInput.PunchRelease
		{
			get { return false; }
		}

		bool UserInput.RightDown
		{
			get { return false; }
		}

		bool UserInput.RightPressed
		{
			get { return false; }
		}

		bool UserInput.RightRelease
		{
			get { return false; }
		}

		bool UserInput.SpecialDown
		{
			get { return false; }
		}

		bool UserInput.SpecialPressed
		{
			get { return false; }
		}

		bool UserInput.SpecialRelease
		{
			get { return false; }
		}

		bool UserInput.SuperSpecialDown
		{
			get { return false; }
		}

		bool UserInput.SuperSpecialPressed
		{
			get { return false; }
		}

		bool UserInput.SuperSpecialRelease
		{
			get { return false; }
		}

		bool IPlatformInput.StartPress
		{
			get { return false; }
		}

		bool UserInput.UpDown
		{
			get { return false; }
		}

		bool UserInput.UpPressed
		{
			get { return false; }
		}

		bool UserInput.UpRelease
		{
			get { return false; }
		}

		/// <summary>
		/// Leaves m_playerID untouched, so a reset does not undo a player association.
		/// </summary>
		void UserInput.ResetAll ()
		{
	
		}

		void IPlatformInput.AssociateWithPlayer (int aPlayerID)
		{
			// Overwrites any earlier ID without validation. Negative or repeated IDs are stored as
			// given.
			m_playerID = aPlayerID;
		}
		
		string IPlatformInput.GetAxisBinding (PlayerInput.INPUT_TYPE aKey, out float aAxisDirection)

	{
			// C# requires the out parameter to be assigned before returning. Zero direction with
			// an empty name reports no axis binding for every key.
			aAxisDirection = 0.0f;
			return string.Empty;
		}

		bool IPlatformInput.GetButtonHeld (int aKeyCode)
		{
			return false;
		}
		
		bool IPlatformInput.GetButtonPressed (int aKeyCode)
		{
			return false;
		}
		
		bool IPlatformInput.GetButtonRelease (int aKeyCode)
		{
			return false;
		}

		bool IPlatformInput.GetRawButtonPressed (XInputButton aBtn)
		{
			return false;
		}

		bool IPlatformInput.GetRawButtonHeld (XInputButton aBtn)
		{
			return false;
		}

		bool IPlatformInput.GetRawButtonRelease (XInputButton aBtn)
		{
			return false;
		}

		/// <summary>
		/// Every key reports -1, and SetKeyBinding below does not change that.
		/// </summary>
		int IPlatformInput.GetKeyBinding (PlayerInput.INPUT_TYPE aKey)
		{
			return -1;
		}

		/// <summary>
		/// Binding setters discard their arguments, so later GetKeyBinding or GetAxisBinding calls
		/// still return the defaults.
		/// </summary>
		void IPlatformInput.ResetKeyBindings ()
		{

		}

		void IPlatformInput.SetAxisBinding (PlayerInput.INPUT_TYPE aKey, string aAxisName, float aAxisDirection)
		{

		}

		void IPlatformInput.SetKeyBinding (PlayerInput.INPUT_TYPE aKey, int aKeyCode)
		{

		}

		/// <summary>
		/// Rumble and audio requests are accepted and dropped, letting shared code call them for
		/// any player without type checks.
		/// </summary>
		void IPlatformInput.SetRumble (float aLeftMotor, float aRightMotor)
		{

		}
		
		void IPlatformInput.PlayAudio (AudioClip aClip)
		{

		}
		
		/// <summary>
		/// The passed profile is left unmodified, so anything saved from it keeps whatever the
		/// caller already put there.
		/// </summary>
		void IPlatformInput.GenerateProfile (SaveData.JoystickProfile aProfile)
		{

		}
		
		void IPlatformInput.RestoreFromProfile (SaveData.JoystickProfile aProfile)
		{

		}
		
		/// <summary>
		/// With nothing to poll, per-frame calls leave every Pressed, Held and Release query at
		/// false.
		/// </summary>
		void IPlatformInput.UpdateKeyStates ()
		{

		}
	}
}
