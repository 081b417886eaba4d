/*
 * Creates a persistent object named PlatformEnvironment_SteamPlay and, one second after it wakes,
 * fills the inherited m_controllerList with wrappers for connected XInput and DualShock 4 pads and
 * for the other joysticks Unity reports.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using DS4InputManaged;
using XInputDotNetPure;

#region WIN_STEAM_PLATFORM

namespace Platform
{
	public class WinSteamPlatform : PCGamePlatform
	{
		
		public WinSteamPlatform ()
		{
			
		}
		
		
		public static WinSteamPlatform Create ()
		{
			GameObject lEnvironment = new GameObject ("PlatformEnvironment_SteamPlay");
			DontDestroyOnLoad (lEnvironment);
			return lEnvironment.AddComponent <WinSteamPlatform>();
		}
		
		protected override void Awake ()
		{
			base.Awake();
			
			// Reads each of the four XInput and DS4 slots once and keeps no result; the controller
			// list is built only in DelayedAwake.
			for (int i = 0; i < 4; i++)
			{
				GamePadState lPadState = GamePad.GetState((PlayerIndex)i);
				DS4PadState lDS4PadState = DS4Pad.GetState( i );
			}
			
			Invoke( "DelayedAwake", 1f );
		}
		
		private void DelayedAwake()
		{
			for (int i = 0; i < 4; i++)
			{
				GamePadState lPadState = GamePad.GetState((PlayerIndex)i);
				if (lPadState.IsConnected)
				{
					// The ID is the list length minus two when the pad is added: with two entries
					// already present the first pad gets 0 and the second gets 1.
					m_controllerList.Add(new XInputController( m_controllerList.Count - 2, (PlayerIndex)i ));
				}
			}
			
			XInputController.OnControllerEvent += OnEvent_Controller;
			
			for (int i = 0; i < 4; i++)
			{
				DS4PadState lDS4PadState = DS4Pad.GetState( i );
				if (lDS4PadState.IsConnected)
				{
					m_controllerList.Add(new DualShock4Controller( m_controllerList.Count - 2, i ));
				}
			}
			
			DualShock4Controller.OnControllerEvent += OnEvent_Controller;
			
			string[] lNames = Input.GetJoystickNames();
			
			for (int i = 0; i < lNames.Length; i++)
			{
				
				Debug.Log ("Connected Controller " + i + ": " + lNames[i]);

				// Names with these two prefixes are skipped, and every other index Unity lists is
				// wrapped as a GenericJoystickInput.
				if (lNames[i].StartsWith( "Controller (XBOX" ))
				{
					continue;
				}
				
				if (lNames[i].StartsWith( "Wireless Controller" ))
				{
					continue;
				}
				
				m_controllerList.Add(new GenericJoystickInput( i ));
			}
			
		}
		
	}
}
#endregion // WIN_STEAM_PLATFORM
