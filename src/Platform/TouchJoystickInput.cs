using UnityEngine;
using System.Collections.Generic;
using GalbeLor.Tools;

#if !MOBILE_BUILD
namespace Platform
{
	// Provides an interface for the touch joystick input that is to be used.
	public class TouchJoystickInput : MonoBehaviour, UserInput, IPlatformInput
	{
		private static TouchJoystickInput s_instance = null;
		private MobileAnalogic m_analogic = null;

		protected Dictionary<PlayerInput.INPUT_TYPE,bool> m_prevButtonsPressingStates;
		protected Dictionary<PlayerInput.INPUT_TYPE,bool> m_buttonsPressingStates;

		protected bool[] m_buttons = new bool[20];
		private int m_playerID;

		public static TouchJoystickInput Instance	{ get { return s_instance; } }

		public static void SetVisible(bool aVisibility)
		{
			if( s_instance )
			{
				s_instance.gameObject.SetActive( aVisibility );

				var uiManager = FindObjectOfType<tk2dUIManager>();
				if( uiManager != null )
				{
					uiManager.UseMultiTouch = aVisibility;
				}
			}
		}

		void Awake()
		{
			m_buttonsPressingStates = new Dictionary<PlayerInput.INPUT_TYPE, bool>(20);
			m_prevButtonsPressingStates = new Dictionary<PlayerInput.INPUT_TYPE, bool>(20);

			m_analogic = GetComponent<MobileAnalogic>();
			m_playerID = -1;
			
			s_instance = this;
			DontDestroyOnLoad(gameObject);

			m_buttonsPressingStates[ PlayerInput.INPUT_TYPE.PUNCH	] = false;
			m_buttonsPressingStates[ PlayerInput.INPUT_TYPE.KICK	] = false;
			m_buttonsPressingStates[ PlayerInput.INPUT_TYPE.JUMP	] = false;
			m_buttonsPressingStates[ PlayerInput.INPUT_TYPE.SPECIAL	] = false;
			m_buttonsPressingStates[ PlayerInput.INPUT_TYPE.SUPER	] = false;
			m_buttonsPressingStates[ PlayerInput.INPUT_TYPE.LEFT	] = false;
			m_buttonsPressingStates[ PlayerInput.INPUT_TYPE.RIGHT	] = false;
			m_buttonsPressingStates[ PlayerInput.INPUT_TYPE.UP		] = false;
			m_buttonsPressingStates[ PlayerInput.INPUT_TYPE.DOWN	] = false;

			m_buttonsPressingStates[ PlayerInput.INPUT_TYPE.GUIACTION	] = false;
			m_buttonsPressingStates[ PlayerInput.INPUT_TYPE.GUIBACK	] = false;
			m_buttonsPressingStates[ PlayerInput.INPUT_TYPE.START	  ] = false;

			m_prevButtonsPressingStates[PlayerInput.INPUT_TYPE.PUNCH	] = false;
			m_prevButtonsPressingStates[PlayerInput.INPUT_TYPE.KICK		] = false;
			m_prevButtonsPressingStates[PlayerInput.INPUT_TYPE.JUMP		] = false;
			m_prevButtonsPressingStates[PlayerInput.INPUT_TYPE.SPECIAL	] = false;
			m_prevButtonsPressingStates[PlayerInput.INPUT_TYPE.SUPER	] = false;
			m_prevButtonsPressingStates[PlayerInput.INPUT_TYPE.LEFT		] = false;
			m_prevButtonsPressingStates[PlayerInput.INPUT_TYPE.RIGHT	] = false;
			m_prevButtonsPressingStates[PlayerInput.INPUT_TYPE.UP		] = false;
			m_prevButtonsPressingStates[PlayerInput.INPUT_TYPE.DOWN		] = false;
			
			m_prevButtonsPressingStates[PlayerInput.INPUT_TYPE.GUIACTION] = false;
			m_prevButtonsPressingStates[PlayerInput.INPUT_TYPE.GUIBACK	] = false;
			m_prevButtonsPressingStates[PlayerInput.INPUT_TYPE.START	  ] = false;
			
		}
		
		public int ControllerID			{ get { return 0; } }
		public int PlayerID				{ get { return m_playerID; } }
		public ButtonStyle InputStyle	{ get { return ButtonStyle.Generic; } }
		public string DisplayName		{ get { return "TOUCH JOYSTICK"; } }
		
		private bool GetPressState(PlayerInput.INPUT_TYPE aBtn)
		{
			return (!m_prevButtonsPressingStates[aBtn] && m_buttonsPressingStates[aBtn]);
		}
		
		private bool GetHoldState(PlayerInput.INPUT_TYPE aBtn)
		{
			return ( m_prevButtonsPressingStates[aBtn] && m_buttonsPressingStates[aBtn] );
		}
		
		private bool GetReleaseState(PlayerInput.INPUT_TYPE aBtn)
		{
			return ( m_prevButtonsPressingStates[aBtn] && !m_buttonsPressingStates[aBtn] );
		}
		
		public bool RightPressed		{ get { return GetPressState(PlayerInput.INPUT_TYPE.RIGHT); } }
		public bool RightDown			{ get { return GetHoldState(PlayerInput.INPUT_TYPE.RIGHT); } }
		public bool RightRelease		{ get { return GetReleaseState(PlayerInput.INPUT_TYPE.RIGHT); } }
		
		public bool LeftPressed			{ get { return GetPressState(PlayerInput.INPUT_TYPE.LEFT); } }
		public bool LeftDown			{ get { return GetHoldState(PlayerInput.INPUT_TYPE.LEFT); } }
		public bool LeftRelease			{ get { return GetReleaseState(PlayerInput.INPUT_TYPE.LEFT); } }
		
		public bool UpPressed			{ get { return GetPressState(PlayerInput.INPUT_TYPE.UP); } }
		public bool UpDown				{ get { return GetHoldState(PlayerInput.INPUT_TYPE.UP); } }
		public bool UpRelease			{ get { return GetReleaseState(PlayerInput.INPUT_TYPE.UP); } }
		
		public bool DownPressed			{ get { return GetPressState(PlayerInput.INPUT_TYPE.DOWN); } }
		public bool DownDown			{ get { return GetHoldState(PlayerInput.INPUT_TYPE.DOWN); } }
		public bool DownRelease			{ get { return GetReleaseState(PlayerInput.INPUT_TYPE.DOWN); } }

		public virtual bool PunchPressed	{ get { return GetPressState(PlayerInput.INPUT_TYPE.PUNCH); } }
		public virtual bool PunchDown		{ get { return GetHoldState(PlayerInput.INPUT_TYPE.PUNCH); } }
		public virtual bool PunchRelease	{ get { return GetReleaseState(PlayerInput.INPUT_TYPE.PUNCH); } }
		
		public virtual bool KickPressed		{ get { return GetPressState(PlayerInput.INPUT_TYPE.KICK); } }
		public virtual bool KickDown		{ get { return GetHoldState(PlayerInput.INPUT_TYPE.KICK); } }
		public virtual bool KickRelease		{ get { return GetReleaseState(PlayerInput.INPUT_TYPE.KICK); } }
		
		public virtual bool JumpPressed		{ get { return GetPressState(PlayerInput.INPUT_TYPE.JUMP); } }
		public virtual bool JumpDown		{ get { return GetHoldState(PlayerInput.INPUT_TYPE.JUMP); } }
		public virtual bool JumpRelease		{ get { return GetReleaseState(PlayerInput.INPUT_TYPE.JUMP); } }
		
		public virtual bool SpecialPressed	{ get { return GetPressState(PlayerInput.INPUT_TYPE.SPECIAL); } }
		public virtual bool SpecialDown		{ get { return GetHoldState(PlayerInput.INPUT_TYPE.SPECIAL); } }
		public virtual bool SpecialRelease	{ get { return GetReleaseState(PlayerInput.INPUT_TYPE.SPECIAL); } }

		public virtual bool SuperSpecialPressed		{ get { return GetPressState(PlayerInput.INPUT_TYPE.SUPER); } }
		public virtual bool SuperSpecialDown		{ get { return GetHoldState(PlayerInput.INPUT_TYPE.SUPER); } }
		public virtual bool SuperSpecialRelease		{ get { return GetReleaseState(PlayerInput.INPUT_TYPE.SUPER); } }

		public bool GUIActionPress		{ get { return false; } }
		public bool GUIActionHeld		{ get { return false; } }
		public bool GUIActionRelease	{ get { return false; } }
		
		public bool GUIBackPress		{ get { return Input.GetKeyDown(KeyCode.Escape); } }
		public bool GUIBackHeld			{ get { return Input.GetKey(KeyCode.Escape); } }
		public bool GUIBackRelease		{ get { return Input.GetKeyUp(KeyCode.Escape); } }

		public bool StartPress { get { return false; } }

		public bool GetButtonPressed( int aKeyCode )
		{
			bool val = false;
			
			switch( (PlayerInput.INPUT_TYPE)aKeyCode )
			{
			case PlayerInput.INPUT_TYPE.DOWN		: val = DownPressed; break;
			case PlayerInput.INPUT_TYPE.UP			: val = UpPressed; break;
			case PlayerInput.INPUT_TYPE.LEFT		: val = LeftPressed; break;
			case PlayerInput.INPUT_TYPE.RIGHT		: val = RightPressed; break;
			default								: val = false; break; 
			}
			
			return val;
		}
		
		public bool GetButtonHeld( int aKeyCode )
		{
			bool val = false;

			switch( (PlayerInput.INPUT_TYPE)aKeyCode )
			{
			case PlayerInput.INPUT_TYPE.DOWN		: val = DownDown; break;
			case PlayerInput.INPUT_TYPE.UP			: val = UpDown; break;
			case PlayerInput.INPUT_TYPE.LEFT		: val = LeftDown; break;
			case PlayerInput.INPUT_TYPE.RIGHT		: val = RightDown; break;
			default								: val = false; break; 
			}
			
			return val;
		}
		
		public bool GetButtonRelease( int aKeyCode )
		{
			bool val = false;

			switch( (PlayerInput.INPUT_TYPE)aKeyCode )
			{
			case PlayerInput.INPUT_TYPE.DOWN		: val = DownRelease; break;
			case PlayerInput.INPUT_TYPE.UP			: val = UpRelease; break;
			case PlayerInput.INPUT_TYPE.LEFT		: val = LeftRelease; break;
			case PlayerInput.INPUT_TYPE.RIGHT		: val = RightRelease; break;
			default								: val = false; break; 
			}
			
			return val;
		}
		
		public bool GetRawButtonPressed( XInputButton aBtn )	{ return false; }
		public bool GetRawButtonHeld( XInputButton aBtn )		{ return false; }
		public bool GetRawButtonRelease( XInputButton aBtn )	{ return false; }
		public void ResetAll()									{}
		public void ResetKeyBindings()							{}
		
		public void AssociateWithPlayer( int aPlayerID )		
		{
			Debug.Log("Input associated to " + aPlayerID);
			m_playerID = aPlayerID;
		}

		public void SetKeyBinding( PlayerInput.INPUT_TYPE aKey, int aKeyCode )								{}
		public int GetKeyBinding( PlayerInput.INPUT_TYPE aKey )												{ return 0; }
		public void SetAxisBinding( PlayerInput.INPUT_TYPE aKey, string aAxisName, float aAxisDirection )	{}
		public string GetAxisBinding( PlayerInput.INPUT_TYPE aKey, out float aAxisDirection )				{ aAxisDirection = 0.0f; return string.Empty; }

		// Reflect the current physical state of the controller 
		public void UpdateKeyStates()
		{
			for (PlayerInput.INPUT_TYPE i = PlayerInput.INPUT_TYPE.UP; (int)i < 9; ++i)
			{
				m_prevButtonsPressingStates[i] = m_buttonsPressingStates[i];
				m_buttonsPressingStates[i] = m_buttons[(int)i];
			}
		}

		// Change the vibration of the controller (if any)
		public void SetRumble( float aLeftMotor, float aRightMotor ) {}

		public void PlayAudio( AudioClip aClip ) {}
				
		// Functions to generate and restore profiles for the input
		public void GenerateProfile( SaveData.JoystickProfile aProfile ) {}
		public void RestoreFromProfile( SaveData.JoystickProfile aProfile ) {}

		public void OnBtnRightPressed() { m_buttons [3] = true; }
		public void OnBtnLeftPressed() { m_buttons [2] = true; }
		public void OnBtnUpPressed() { m_buttons [0] = true; }
		public void OnBtnDownPressed() { m_buttons [1] = true; }
		public void OnBtnPunchPressed() { m_buttons [4] = true; }
		public void OnBtnKickPressed() { m_buttons [5] = true; }
		public void OnBtnJumpPressed() { m_buttons [6] = true; }
		public void OnBtnSpecialPressed() { m_buttons [8] = true; }

		public void OnBtnRightReleased() { m_buttons [3] = false; }
		public void OnBtnLeftReleased() { m_buttons [2] = false; }
		public void OnBtnUpReleased() { m_buttons [0] = false; }
		public void OnBtnDownReleased() { m_buttons [1] = false; }
		public void OnBtnPunchReleased() { m_buttons [4] = false; }
		public void OnBtnKickReleased() { m_buttons [5] = false; }
		public void OnBtnJumpReleased() { m_buttons [6] = false; }
		public void OnBtnSpecialReleased() { m_buttons [8] = false; }
	}
}
#endif //MOBILE_BUILD
