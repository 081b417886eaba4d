/*
 * One interface for a target platform, covering capability flags and limits, per-player input
 * lookup, user sign-in, save data, achievements and a virtual keyboard. Callers resolve an
 * IPlatformInput by player ID, from the connected controller list or as the app owner. They then
 * pass that input back as the key for sign-in, save and achievement calls. Controller connection,
 * paired-user sign-in and sign-out, save completion and app constraint changes reach callers
 * through registered delegates rather than return values.
 */
using UnityEngine;
using System.Collections.Generic;
using GalbeLor.Tools.Localization;

namespace Platform
{
	public interface IPlatform
	{
		bool SupportsTouchGUI { get; }
		bool ShouldUseVirtualKeyboard { get; }
		bool SupportsExitFromMenu { get; }
		uint MaxLocalPlayers { get; }
		GalbeLor.Tools.Localization.Language BestLocalizationLanguage { get; }
		PlatformEnvironment.OnlineService OnlineService { get; }
		bool RequiresSignedIn { get; }
		bool IsOnlineAgeRestricted { get; }
		bool SupportsResolutionChange { get; }
		bool SupportsWindowedMode { get; }

		IPlatformInput GetPlayerInput(int aPlayerID);
		List<IPlatformInput> GetConnectedControllerList();
		bool InputHasAnyUserConnected(IPlatformInput aInput);
		/// <summary>
		/// Sign-in completes through the callback, which receives the input and an int result
		/// instead of a return value.
		/// </summary>
		void RequestUserSigninForInput(IPlatformInput aInput, System.Action<IPlatformInput, int> aCallback);
		MasterInput GetMasterInput();
		IPlatformInput GetAppOwnerInput();
		void PromoteAsAppOwner(IPlatformInput aInput);

		void CommitSaveData(IPlatformInput aPlayer);
		void QuickSave(IPlatformInput aPlayer);
		void LoadSaveData(IPlatformInput aPlayer);
		SaveData GetSaveDataForPlayerInput(IPlatformInput aPlayer);
		SaveData GetAppOwnerSaveData();

		void UnlockAchievement(GameAchievement aAchievement, IPlatformInput aTargetPlayerInput);

		/// <summary>
		/// Connection changes are pushed to registered delegates, and each Register call here has a
		/// matching Unregister to remove the handler.
		/// </summary>
		void RegisterControllerConnectionEvent(PlatformEnvironment.OnControllerInputConnectedEvent aEvt);
		void RegisterControllerDisconnectionEvent(PlatformEnvironment.OnControllerInputDisconnectedEvent aEvt);

		void UnregisterControllerConnectionEvent(PlatformEnvironment.OnControllerInputConnectedEvent aEvt);
		void UnregisterControllerDisconnectionEvent(PlatformEnvironment.OnControllerInputDisconnectedEvent aEvt);

		void RegisterPairedUserSignedInEvent(PlatformEnvironment.OnPairedUserSignedIn aEvt);
		void RegisterPairedUserSignedOutEvent(PlatformEnvironment.OnPairedUserSignedOut aEvt);

		void RegisterSaveDataFinishedSavingEvent(PlatformEnvironment.OnSaveDataFinishedSavingEvent aEvt);
		void RegisterSaveDataFinishedLoadingEvent(PlatformEnvironment.OnSaveDataFinishedLoadingEvent aEvt);
		void UnregisterSaveDataFinishedSavingEvent(PlatformEnvironment.OnSaveDataFinishedSavingEvent aEvt);
		void UnregisterSaveDataFinishedLoadingEvent(PlatformEnvironment.OnSaveDataFinishedLoadingEvent aEvt);

		void RegisterAppConstrainedEvent(PlatformEnvironment.OnAppConstrained aEvt);
		void UnregisterAppConstrainedEvent(PlatformEnvironment.OnAppConstrained aEvt);

		/// <summary>
		/// Returns a keyboard handle whose IsOpen and EnteredText can be polled for the result.
		/// </summary>
		IPlatformVirtualKeyboard LaunchVirtualKeyboard(string aStartTxt, int aMaxLen);
	}
}
