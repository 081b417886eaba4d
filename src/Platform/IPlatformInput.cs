/*
 * Per-controller input builds on UserInput with GUI action, back and start queries, key and axis
 * rebinding, rumble, audio playback and joystick profile save and restore. Each GUI and button
 * query comes in press, held and release forms. Bindings map PlayerInput.INPUT_TYPE entries either
 * to int key codes or to a named axis plus a direction.
 */
using UnityEngine;

namespace Platform
{
	public interface IPlatformInput : UserInput
	{
		int ControllerID { get; }
		int PlayerID { get; }
		ButtonStyle InputStyle { get; }
		string DisplayName { get; }

		bool GUIActionPress { get; }
		bool GUIActionHeld { get; }
		bool GUIActionRelease { get; }

		bool GUIBackPress { get; }
		bool GUIBackHeld { get; }
		bool GUIBackRelease { get; }
		bool StartPress { get; }

		bool GetButtonPressed(int aKeyCode);
		bool GetButtonHeld(int aKeyCode);
		bool GetButtonRelease(int aKeyCode);

		bool GetRawButtonPressed(XInputButton aBtn);
		bool GetRawButtonHeld(XInputButton aBtn);
		bool GetRawButtonRelease(XInputButton aBtn);

		void AssociateWithPlayer(int aPlayerID);

		void ResetKeyBindings();

		void SetKeyBinding(PlayerInput.INPUT_TYPE aKey, int aKeyCode);
		int GetKeyBinding(PlayerInput.INPUT_TYPE aKey);

		void SetAxisBinding(PlayerInput.INPUT_TYPE aKey, string aAxisName, float aAxisDirection);
		/// <summary>
		/// The axis name is the return value, and its direction comes back through the out
		/// parameter.
		/// </summary>
		string GetAxisBinding(PlayerInput.INPUT_TYPE aKey, out float aAxisDirection);

		void UpdateKeyStates();

		void SetRumble(float aLeftMotor, float aRightMotor);

		void PlayAudio(AudioClip aClip);

		void GenerateProfile(SaveData.JoystickProfile aProfile);
		void RestoreFromProfile(SaveData.JoystickProfile aProfile);
	}
}
