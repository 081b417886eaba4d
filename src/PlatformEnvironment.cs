/*
 * Gives one static entry point for platform services such as input, save data, achievements,
 * online state and event registration, and forwards most calls to a single IPlatform instance
 * created in the static constructor. A few members answer locally instead: the user mode is always
 * SingleUser, the online status is always NotSigned, the nickname and ID come from Unity's
 * SystemInfo, and the friend-list request completes at once with an empty list. Save-data lookup
 * and achievement unlock ignore null players and NetworkDummyInput players before reaching the
 * implementation.
 */
using UnityEngine;
using System.Collections.Generic;
using Platform;

public class PlatformEnvironment
{
	public enum UserMode
	{
		SingleUser = 0,
		MultiUser
	}

	public enum OnlineService
	{
		None = 0,
		Piracy,
		SteamPlay,
		PSN,
		XboxLive,
		GameCenter,
		PlayGames,
		MicrosoftStore
	}

	public enum OnlineServiceUserStatus
	{
		NotSigned = 0,
		SignedInOnlineMode,
		SignedInOfflineMode
	}

	public delegate void ControllerInputConnectionCallback( IPlatformInput aInput, bool aConnectionStatus );
	public static event ControllerInputConnectionCallback OnControllerInputConnectionEvent = null;

	/// <summary>
	/// The only implementation every forwarding member dereferences; it is assigned only in the
	/// static constructor.
	/// </summary>
	private static IPlatform s_impl;

	/// <summary>
	/// The private constructor prevents instances, since every member is static.
	/// </summary>
	private PlatformEnvironment()
	{
	}

	/// <summary>
	/// Runs once, before the first use of any static member, and registers network custom types
	/// before creating the implementation. If either step throws, the type fails to initialise, and
	/// every later access to PlatformEnvironment throws TypeInitializationException.
	/// </summary>
	static PlatformEnvironment()
	{
		NetworkRegisterCustomTypes.RegisterGameCustomTypes();

		s_impl = WinSteamPlatform.Create();


	}
	
	// Platform-dependent settings
	public static bool SupportsTouchGUI { get { return s_impl.SupportsTouchGUI; } }
	public static bool ShouldUseVirtualKeyboard { get { return s_impl.ShouldUseVirtualKeyboard; } }

	public static bool SupportsExitFromMenu { get { return s_impl.SupportsExitFromMenu; } }
	public static bool SupportsResolutionChange { get { return s_impl.SupportsResolutionChange; } }
	public static bool SupportsWindowedMode { get { return s_impl.SupportsWindowedMode; } }

	// User management
	public static uint MaxLocalPlayers { get { return s_impl.MaxLocalPlayers; } }
	/// <summary>
	/// Always SingleUser, whatever the implementation supports.
	/// </summary>
	public static UserMode UserManagementMode { get { return UserMode.SingleUser; } }
	public static GalbeLor.Tools.Localization.Language BestLocalizationLanguage { get { return s_impl.BestLocalizationLanguage; } }
	
	public static IPlatformInput GetPlayerInput( int aPlayerID ) { return s_impl.GetPlayerInput(aPlayerID); }
	public static List<IPlatformInput> GetConnectedControllerList(){ return s_impl.GetConnectedControllerList(); }
	public static bool InputHasAnyUserConnected( IPlatformInput aInput ){ return s_impl.InputHasAnyUserConnected( aInput); }
	public static void RequestUserSigninForInput( IPlatformInput aInput, System.Action<IPlatformInput,int> aCallback ){ s_impl.RequestUserSigninForInput( aInput, aCallback ); }
	public static MasterInput GetMasterInput() {return s_impl.GetMasterInput();}
	public static IPlatformInput GetAppOwnerInput() {return s_impl.GetAppOwnerInput();}
	public static void PromoteAsAppOwner( IPlatformInput aInput ){ s_impl.PromoteAsAppOwner(aInput); }

	// Keyboard
	public static IPlatformVirtualKeyboard LaunchVirtualKeyboard( string aStartTxt, int aMaxLen ){ return s_impl.LaunchVirtualKeyboard( aStartTxt, aMaxLen ); }

	/// <summary> Save current save data. </summary>
	public static void CommitSaveData(IPlatformInput aPlayer, bool aQuick = false)
	{
		// aQuick chooses QuickSave over CommitSaveData; it defaults to false, which gives a full
		// commit.
		if (!aQuick)
		{
			s_impl.CommitSaveData(aPlayer);
		}
		else
		{
			s_impl.QuickSave(aPlayer);
		}
	}
	/// <summary> Load save data from storage. </summary>
	public static void LoadSaveData(IPlatformInput aPlayer)
	{
		s_impl.LoadSaveData(aPlayer);
	}

	public static SaveData GetSaveDataForPlayerInput(IPlatformInput aPlayer){
		// Returns null for a null player or a NetworkDummyInput without asking the implementation,
		// so callers must handle null.
		if( aPlayer == null || aPlayer is NetworkDummyInput ){
			return null;
		}
		return s_impl.GetSaveDataForPlayerInput( aPlayer );
	}

	public static SaveData GetAppOwnerSaveData(){
		return s_impl.GetAppOwnerSaveData();
	}

	// Online
	public static OnlineService OnlineServiceType{ get{ return s_impl.OnlineService; } }
	/// <summary>
	/// Always reports NotSigned and does not ask the implementation.
	/// </summary>
	public static OnlineServiceUserStatus UserOnlineServiceStatus { get { return OnlineServiceUserStatus.NotSigned; } }
	public static bool RequiresSignedIn { get { return s_impl.RequiresSignedIn; } }
	public static bool IsOnlineAgeRestricted{ get { return s_impl.IsOnlineAgeRestricted; } }
	/// <summary>
	/// Nickname and UID come from the local device through Unity's SystemInfo rather than from the
	/// online service.
	/// </summary>
	public static string OnlineNickname { get{ return SystemInfo.deviceName; }}
	public static string OnlineUID { get { return SystemInfo.deviceUniqueIdentifier; } }
	/// <summary>
	/// Calls the handler at once, on the caller's thread, with an empty array and -1, then returns
	/// false; with a null handler it just returns false.
	/// </summary>
	public static bool RequestFriendList( System.Action<string[],int> completionHandler ) 
	{
		if( completionHandler != null )
		{
			completionHandler( new string[0], -1 );
		}
		return false;
	}

	//Achievement
	public static void UnlockAchievement(GameAchievement aAchievement, IPlatformInput aTargetPlayerInput)
	{
		// Uses the same guard as GetSaveDataForPlayerInput. After the implementation unlocks the
		// achievement, the player's save data records it, so the platform call always comes first.
		if (aTargetPlayerInput == null || aTargetPlayerInput is NetworkDummyInput)
		{
			return;
		}
		s_impl.UnlockAchievement(aAchievement, aTargetPlayerInput);

		GetSaveDataForPlayerInput(aTargetPlayerInput).MarkAchievementUnlocked( aAchievement, aTargetPlayerInput );
	}

	// Event Registration
	public delegate void OnControllerInputConnectedEvent( IPlatformInput aInput );
	public delegate void OnControllerInputDisconnectedEvent( IPlatformInput aInput );
	public delegate void OnPairedUserSignedIn( IPlatformInput aInput, int aUserID );
	public delegate void OnPairedUserSignedOut( IPlatformInput aInput, int aUserID );
	public delegate void OnSaveDataFinishedSavingEvent( IPlatformInput aPlayer, SaveData.Result aResult );
	public delegate void OnSaveDataFinishedLoadingEvent( IPlatformInput aPlayer, SaveData.Result aResult );
	public delegate void OnAppConstrained( bool aIsConstrained );

	/// <summary>
	/// Each Register and Unregister method passes the delegate unchanged to s_impl; this class
	/// keeps no list of subscribers of its own.
	/// </summary>
	public static void RegisterControllerConnectionEvent( OnControllerInputConnectedEvent aEvt ){ s_impl.RegisterControllerConnectionEvent( aEvt ); }
	public static void RegisterControllerDisconnectionEvent( OnControllerInputDisconnectedEvent aEvt ){ s_impl.RegisterControllerDisconnectionEvent(aEvt); }

	public static void UnregisterControllerConnectionEvent( OnControllerInputConnectedEvent aEvt ){ s_impl.UnregisterControllerConnectionEvent(aEvt); }
	public static void UnregisterControllerDisconnectionEvent( OnControllerInputDisconnectedEvent aEvt ){ s_impl.UnregisterControllerDisconnectionEvent(aEvt); }



	public static void RegisterSaveDataFinishedSavingEvent( OnSaveDataFinishedSavingEvent aEvt ){ s_impl.RegisterSaveDataFinishedSavingEvent( aEvt ); }
	public static void RegisterSaveDataFinishedLoadingEvent( OnSaveDataFinishedLoadingEvent aEvt ){ s_impl.RegisterSaveDataFinishedLoadingEvent(aEvt); }

	public static void UnregisterSaveDataFinishedSavingEvent( OnSaveDataFinishedSavingEvent aEvt ){ s_impl.UnregisterSaveDataFinishedSavingEvent( aEvt ); }
	public static void UnregisterSaveDataFinishedLoadingEvent( OnSaveDataFinishedLoadingEvent aEvt ){ s_impl.UnregisterSaveDataFinishedLoadingEvent(aEvt); }


	public static void RegisterAppConstrainedEvent( OnAppConstrained aEvt ){ s_impl.RegisterAppConstrainedEvent( aEvt ); }
	public static void UnregisterAppConstrainedEvent( OnAppConstrained aEvt ){ s_impl.UnregisterAppConstrainedEvent( aEvt ); }
}
