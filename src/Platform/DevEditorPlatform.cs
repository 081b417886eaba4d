using System;
using GalbeLor.Tools.Localization;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GalbeLor.Tools;
using XInputDotNetPure;

#if !MOBILE_BUILD
namespace Platform
{
	public class DevEditorPlatform : MonoBehaviour, IPlatform
	{
		// Event used to notify when a controller gets connected.
		private event PlatformEnvironment.OnControllerInputConnectedEvent m_controllerConnectedAction;

		// Event used to notify when a controller gets disconnected.
		private event PlatformEnvironment.OnControllerInputDisconnectedEvent m_controllerDisconnectedAction;

		//=============================================================================
		// Public Members
		//=============================================================================
		// customizable features
		public bool supportsTouchGUI = false;
		public bool supportsExitFromMenu = false;
		public bool requiresSignedIn = false;
		public bool isOnlineAgeRestricted = false;
		public bool supportsResolutionChange = false;
		public bool supportsWindowedMode = false;
		public uint maxLocalPlayers = 4;
		public int[] inputIdx = new int[] { -1, -1, -1, -1 };

		//=============================================================================
		// Private Members
		//=============================================================================
		private List<IPlatformInput> m_controllerList;
		private PCMasterInput m_masterInput;
		private SaveData m_saveData;
		private PCSaveDataTask m_saveDataTask;

		//=============================================================================
		// Creation
		//=============================================================================

		public static DevEditorPlatform Create()
		{
			var platformObject = new GameObject( "PlatformEnvironment_DevEditor" );
			DontDestroyOnLoad( platformObject );
			return platformObject.AddComponent<DevEditorPlatform>();
		}

		//=============================================================================
		// Unity Messages
		//=============================================================================

		void Awake()
		{
			QualitySettings.vSyncCount = 1;
			Application.targetFrameRate = 60;

			m_controllerList = new List<IPlatformInput>( (int)MaxLocalPlayers );
			m_masterInput = new PCMasterInput();

			m_controllerList.Add( new KeyboardInput( 0 ) );
			m_controllerList.Add( new KeyboardInput( 1 ) );

			m_saveDataTask = new PCSaveDataTask( this, Application.dataPath + "/../SaveGame.dat" );
			m_saveData = new SaveData( "0" );
		}

		void Start()
		{
			for( int i = 0; i < m_controllerList.Count; ++i )
			{
				m_controllerList[i].SetRumble( 0.0f, 0.0f );
			}

			LoadSaveData( m_masterInput );
		}

		void Update()
		{
			for( int i = 0; i < m_controllerList.Count; ++i )
			{
				m_controllerList[i].UpdateKeyStates();
			}
		}

		void OnDestroy()
		{
			for( int i = 0; i < m_controllerList.Count; ++i )
			{
				m_controllerList[i].SetRumble( 0.0f, 0.0f );
			}
		}

		//=============================================================================
		// Public Properties (IPlatform interface)
		//=============================================================================

		public bool SupportsTouchGUI				{ get { return supportsTouchGUI; } }
		public bool ShouldUseVirtualKeyboard		{ get { return false; } }
		public bool SupportsExitFromMenu			{ get { return supportsExitFromMenu; } }
		public uint MaxLocalPlayers					{ get { return maxLocalPlayers; } }
		public Language BestLocalizationLanguage	{ get { return Language.Portuguese; } }
		public bool RequiresSignedIn				{ get { return requiresSignedIn; } }
		public bool IsOnlineAgeRestricted			{ get { return isOnlineAgeRestricted; } }
		public bool SupportsResolutionChange		{ get { return supportsResolutionChange; } }
		public bool SupportsWindowedMode			{ get { return supportsWindowedMode; } }
		public PlatformEnvironment.OnlineService OnlineService	{ get { return PlatformEnvironment.OnlineService.SteamPlay; } }


		//=============================================================================
		// Public Interface (IPlatform)
		//=============================================================================

		public IPlatformInput GetPlayerInput( int aPlayerID )
		{
			for( int i = 0; i < m_controllerList.Count; ++i )
			{
				if( m_controllerList[i].PlayerID == aPlayerID )
				{
					return m_controllerList[i];
				}
			}

			return null;
		}

		// return a list of all IPlatformInputs that currently connected
		public List<IPlatformInput> GetConnectedControllerList()
		{
			return m_controllerList;
		}

		// return the input class that represents the entire game (for anything that affects the entire application/game).
		public MasterInput GetMasterInput()
		{
			return m_masterInput;
		}

		// Gets the current appOwner controller input
		public IPlatformInput GetAppOwnerInput()
		{
			var appOwner = GetPlayerInput( 0 );
			if( appOwner != null )
			{
				return appOwner;
			}

			return m_masterInput;
		}

		// Promote this controller to be the app owner controller
		public void PromoteAsAppOwner( IPlatformInput aInput )
		{
			// nothing to be done here!
		}

		// Determines if an input is being utilized by any user currently, assigned at TitleScreen.
		public bool InputHasAnyUserConnected( IPlatformInput aInput )
		{
			return true; // all given inputs will always be assigned
		}


		// Saves settings for the input given.
		public void CommitSaveData( IPlatformInput aPlayer )
		{
			if(aPlayer == null) return;
			StartCoroutine( m_saveDataTask.RunSaveTask ( aPlayer ) );
		}

		public void QuickSave( IPlatformInput aPlayer )
		{
			if(aPlayer == null || aPlayer is NetworkDummyInput) return;
			StartCoroutine( RunQuickSave( aPlayer ) );
		}

		IEnumerator RunQuickSave( IPlatformInput aPlayer )
		{
			var wasRunning = m_saveDataTask.IsSavingInProgress;
			PlatformEnvironment.OnSaveDataFinishedSavingEvent resultAction = 
				(IPlatformInput player, SaveData.Result result) => {
					Debug.Log("QuickSave for " + player.DisplayName + " : " + result);
				};

			if( !wasRunning )
				RegisterSaveDataFinishedSavingEvent( resultAction );
			yield return StartCoroutine( m_saveDataTask.RunSaveTask ( aPlayer ) );
			if( !wasRunning )
				UnregisterSaveDataFinishedSavingEvent( resultAction );
		}

		// Loads settings for the input given.
		public void LoadSaveData( IPlatformInput aPlayer )
		{
			if(aPlayer == null) return;
			StartCoroutine( m_saveDataTask.RunLoadTask ( aPlayer ) );
		}

		// Retrieves the save data for this input.
		public SaveData GetSaveDataForPlayerInput( IPlatformInput aInput )
		{
			if (aInput == null || aInput is NetworkDummyInput)
				return null;
			
			return m_saveData;
		}

		// Retrieves the save data for the app owner
		public SaveData GetAppOwnerSaveData()
		{
			return m_saveData;
		}	

		// Unlocks an achievement. Does nothing if it's already unlocked.
		public void UnlockAchievement( GameAchievement aAchievement, IPlatformInput aTargetPlayerInput )
		{
			Debug.Log("Unlocked Achievement: " + aAchievement);
		}

		// Requests signin for a platform specific input source (device, control, etc).
		public void RequestUserSigninForInput( IPlatformInput aInput, System.Action<IPlatformInput, int> aCallback = null )
		{
			// nothing to be done here!
		}

		// Register to an event that gets fired whenever a new controller is connected.
		public void RegisterControllerConnectionEvent( PlatformEnvironment.OnControllerInputConnectedEvent aEvt )
		{
			m_controllerConnectedAction += aEvt;
		}

		// Register to an event that gets fired whenever an existing controller is disconnected.
		public void RegisterControllerDisconnectionEvent( PlatformEnvironment.OnControllerInputDisconnectedEvent aEvt )
		{
			m_controllerDisconnectedAction += aEvt;
		}

		// Cancel registered function to controller connection event.
		public void UnregisterControllerConnectionEvent( PlatformEnvironment.OnControllerInputConnectedEvent aEvt )
		{
			m_controllerConnectedAction -= aEvt;
		}

		// Cancel registered function to controller disconnection event.
		public void UnregisterControllerDisconnectionEvent( PlatformEnvironment.OnControllerInputDisconnectedEvent aEvt )
		{
			m_controllerDisconnectedAction -= aEvt;
		}

		public void RegisterSaveDataFinishedSavingEvent( PlatformEnvironment.OnSaveDataFinishedSavingEvent aEvt )
		{
			m_saveDataTask.RegisterFinishedSavingEvent( aEvt );
		}

		public void RegisterSaveDataFinishedLoadingEvent( PlatformEnvironment.OnSaveDataFinishedLoadingEvent aEvt )
		{
			m_saveDataTask.RegisterFinishedLoadingEvent( aEvt );
		}

		public void UnregisterSaveDataFinishedSavingEvent( PlatformEnvironment.OnSaveDataFinishedSavingEvent aEvt )
		{
			m_saveDataTask.UnregisterFinishedSavingEvent( aEvt );
		}

		public void UnregisterSaveDataFinishedLoadingEvent( PlatformEnvironment.OnSaveDataFinishedLoadingEvent aEvt )
		{
			m_saveDataTask.UnregisterFinishedLoadingEvent( aEvt );
		}

		// Register to an event that gets fired whenever a new user signs in.
		public void RegisterPairedUserSignedInEvent( PlatformEnvironment.OnPairedUserSignedIn aEvt )
		{}

		// Register to an event that gets fired whenever a user signs out.
		public void RegisterPairedUserSignedOutEvent( PlatformEnvironment.OnPairedUserSignedOut aEvt )
		{}

		// Register to an event that gets the app constrain status.
		public void RegisterAppConstrainedEvent( PlatformEnvironment.OnAppConstrained aEvt )
		{}

		// Cancel registered function to app constrain status event.
		public void UnregisterAppConstrainedEvent( PlatformEnvironment.OnAppConstrained aEvt )
		{}

		public IPlatformVirtualKeyboard LaunchVirtualKeyboard( string aStartTxt, int aMaxLen )
		{
			return null;
		}

		//=============================================================================
		// Private Methods
		//=============================================================================

		private void OnEvent_Controller( IPlatformInput aInput, bool aIsConnected )
		{
			if( aIsConnected && aInput.PlayerID != -1 )
			{
				if( m_controllerConnectedAction != null )
				{
					m_controllerConnectedAction( aInput );
				}
			}
			else if( !aIsConnected && aInput.PlayerID != -1 )
			{
				if( m_controllerDisconnectedAction != null )
				{
					m_controllerDisconnectedAction( aInput );
				}
			}
		}
	}

}
#endif
