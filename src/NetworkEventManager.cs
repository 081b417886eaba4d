/*
 * Coordinates room-level networking for an online session over Photon. A single instance, stored
 * in Awake, relays RPCs for photon view IDs, slot requests, character checks and a gameplay sync
 * barrier. The master client computes the answers, reading and writing room custom properties.
 * Reserved slots and the current level reach other clients through OnPhotonSerializeView. Handlers
 * subscribed in OnEnable react to master switches, disconnects and connection failures by freeing
 * slots, updating the HUD or returning to the title screen.
 */
using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class NetworkEventManager : Photon.MonoBehaviour, IPunObservable
{
	public enum OnlineGameState
	{
		Loading = 0,
		Lobby = 1,
		CharacterSelect = 2,
		LevelTransition = 3,
		LevelSelectScreen = 4,
		StartingGameplay = 5,
		InGameplay = 6,
		ComboShopScene = 7
	}

	public enum SyncState
	{
		Init = 0,
		SyncRequest = 1,
		WaitingRPC = 2,
		Done = 3,
		Clear = 4
	}

	public const int MAX_SYNC_TIMEOUT = 180;

	public const int MAX_SYNC_ROOM_PROPERTIES_TIMEOUT = 60;

	private static NetworkEventManager _instance;

	public static Action<int, int> OnPlayerSlotRequestEvent;

	/// <summary>
	/// Set on every client by RPCSetPhotonViewID; -1 after ResetLastPhotonViewIDCreated.
	/// </summary>
	private int lastPhotonViewIDCreated;

	/// <summary>
	/// Becomes true only when the master's RPCSetSyncGameplay arrives; read through IsSyncDone.
	/// </summary>
	private bool flagSyncGameplay;

	/// <summary>
	/// Stay true from a request until the master's matching response RPC arrives or the Reset
	/// method is called.
	/// </summary>
	private bool flagCharacterAvailableRequesting;

	private bool flagCharacterCanBeUsed;

	private bool flagPlayerSlotRequesting;

	private static string RPC_PHOTON_VIEW_ID = "RPCSetPhotonViewID";

	private static string RPC_SYNC_GAMEPLAY = "RPCSetSyncGameplay";

	private static string RPC_SYNC_REQUEST = "RPCSetSyncRequest";

	private static string RPC_PLAYER_SLOT_REQUEST = "RPCPlayerSlotRequest";

	private static string RPC_PLAYER_SLOT_RESPONSE = "RPCPlayerSlotResponse";

	private static string RPC_CHARACTER_AVAILABLE_REQUEST = "RPCCharacterAvailableRequest";

	private static string RPC_CHARACTER_AVAILABLE_RESPONSE = "RPCCharacterAvailableResponse";

	private GameSession m_gameSession;

	private InGameGUI m_gui;

	private InGameGUI_Versus m_guiVersus;

	public NetworkEventManager.SyncState m_syncState;

	/// <summary>
	/// Counts RPCSetSyncRequest calls received since the last RPCSetSyncGameplay reset it to zero.
	/// </summary>
	public int m_numberSyncRequest;

	public NetworkEventManager.OnlineGameState m_onlineGameState;

	/// <summary>
	/// Player ID per slot; -1 marks a free slot, so it matches no player in CheckSyncState.
	/// </summary>
	public int[] m_slotReserved = new int[4];

	public GameState.Level m_currentLevel;

	public GameObject m_messagePopup;

	public tk2dTextMesh m_messagePopupCountdown;

	/// <summary>
	/// Filled by OnRemotePlayerPropertiesChanged with the latest changed-property set per player.
	/// </summary>
	private Dictionary<PhotonPlayer, Hashtable> m_cachePlayerProperties;

	public bool playerLeftRoom;

	/// <summary>
	/// Round-robin cursor; the master sends one slot per serialization tick.
	/// </summary>
	private int idxSlotReservedSend;

	public Dictionary<PhotonPlayer, Hashtable> CachePlayerProperties
	{
		get
		{
			return m_cachePlayerProperties;
		}
	}

	public int[] SlotReserved
	{
		get
		{
			return m_slotReserved;
		}
		set
		{
			m_slotReserved = value;
		}
	}

	public GameState.Level CurrentLevel
	{
		get
		{
			return m_currentLevel;
		}
		set
		{
			// Only the master writes; on other clients the setter does nothing and m_currentLevel
			// is received through OnPhotonSerializeView.
			if (IsConnectedInRoom && PhotonNetwork.isMasterClient)
			{
				m_currentLevel = value;
				Hashtable customProperties = PhotonNetwork.room.customProperties;
				int num = -1;
				if (customProperties.ContainsKey("Level"))
				{
					num = (int)customProperties["Level"];
				}
				// Skips the room update when the room already holds this level, so repeated
				// assignments send nothing.
				if (num != (int)m_currentLevel)
				{
					if (customProperties.ContainsKey("Level"))
					{
						customProperties["Level"] = (int)m_currentLevel;
					}
					else
					{
						customProperties.Add("Level", (int)m_currentLevel);
					}
					GameState.Level nextLevel = GameState.Level.None;
					// Levels with values 0 to 4 advance by one, e.g. value 2 gives NextLevel 3;
					// the two EX levels map to fixed levels and anything else gives None.
					if ((int)m_currentLevel >= 0 && (int)m_currentLevel < 5)
					{
						SaveData appOwnerSaveData = PlatformEnvironment.GetAppOwnerSaveData();
						if (appOwnerSaveData != null)
						{
							GameState.Game_Difficulty game_Difficulty = (GameState.Game_Difficulty)(int)PhotonNetwork.room.customProperties["Difficult"];
							GameState.Level stageProgressForDifficulty = appOwnerSaveData.GetStageProgressForDifficulty(GameState.currentDifficulty);
							// LastLevelUnlock is only overwritten when the room already has the
							// key; it is never added here.
							if (customProperties.ContainsKey("LastLevelUnlock"))
							{
								customProperties["LastLevelUnlock"] = (int)stageProgressForDifficulty;
							}
						}
						nextLevel = (GameState.Level)((int)m_currentLevel + 1);
					}
					else if (m_currentLevel == GameState.Level.LevelEX2)
					{
						nextLevel = GameState.Level.Level3;
					}
					else if (m_currentLevel == GameState.Level.LevelEX1)
					{
						nextLevel = GameState.Level.Level5;
					}
					if (customProperties.ContainsKey("NextLevel"))
					{
						customProperties["NextLevel"] = (int)nextLevel;
					}
					else
					{
						customProperties.Add("NextLevel", (int)nextLevel);
					}
					PhotonNetwork.room.SetCustomProperties(customProperties);
				}
			}
		}
	}

	public NetworkEventManager.OnlineGameState CurrentOnlineGameState
	{
		get
		{
			return m_onlineGameState;
		}
		set
		{
			m_onlineGameState = value;
		}
	}

	public int LastPhotonViewIDCreated
	{
		get
		{
			return lastPhotonViewIDCreated;
		}
	}

	public void ResetLastPhotonViewIDCreated()
	{
		lastPhotonViewIDCreated = -1;
	}

	public void ResetSyncGameplay()
	{
		Debug.Log("ResetSyncGameplay()");
		flagSyncGameplay = false;
		// Clear makes IsSyncReleased true again, so StartSyncState can run after a finished sync.
		m_syncState = NetworkEventManager.SyncState.Clear;
	}

	public void RPCSendPhotonViewID(int newPhotonViewID)
	{
		photonView.RPC("RPCSetPhotonViewID", PhotonTargets.All, new object[]
		{
			newPhotonViewID
		});
	}

	[PunRPC]
	private void RPCSetPhotonViewID(int photonViewID)
	{
		Debug.Log("photonViewID: " + photonViewID);
		lastPhotonViewIDCreated = photonViewID;
	}

	public void RPCSendSyncGameplay(bool syncGameplay)
	{
		photonView.RPC("RPCSetSyncGameplay", PhotonTargets.All, new object[]
		{
			syncGameplay
		});
	}

	[PunRPC]
	private void RPCSetSyncGameplay(bool syncGameplay)
	{
		// Resets the counter so the next sync round starts from zero requests.
		m_numberSyncRequest = 0;
		m_syncState = NetworkEventManager.SyncState.Done;
		flagSyncGameplay = syncGameplay;
	}

	private void RPCSendSyncRequest(int photonPlayerId)
	{
		photonView.RPC("RPCSetSyncRequest", PhotonTargets.All, new object[]
		{
			photonPlayerId
		});
	}

	[PunRPC]
	private void RPCSetSyncRequest(int playerId)
	{
		// The request is sent to All, including the sender, so each client counts every
		// participant's request.
		m_numberSyncRequest++;
		// The sender's own request moves it from SyncRequest to WaitingRPC; clients that have not
		// called StartSyncState only count.
		if (m_syncState == NetworkEventManager.SyncState.SyncRequest)
		{
			m_syncState = NetworkEventManager.SyncState.WaitingRPC;
		}
	}

	public void RPCSendPlayerSlotRequest(int photonPlayerId, Platform.IPlatformInput aInput = null)
	{
		flagPlayerSlotRequesting = true;
		// Only the master answers; the response arrives through RPCPlayerSlotResponse and clears
		// the flag.
		photonView.RPC("RPCPlayerSlotRequest", PhotonTargets.MasterClient, new object[]
		{
			photonPlayerId
		});
	}

	[PunRPC]
	private void RPCPlayerSlotRequest(int photonPlayerId)
	{
		if (PhotonNetwork.isMasterClient)
		{
			PhotonPlayer photonPlayer = null;
			// A requesting ID that is no longer in the room gets no response, leaving the
			// requester's flag set until ResetPlayerSlotRequestOp.
			for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
			{
				if (PhotonNetwork.playerList[i].ID == photonPlayerId)
				{
					photonPlayer = PhotonNetwork.playerList[i];
				}
			}
			if (photonPlayer != null)
			{
				// Before LevelTransition the master tries to allocate a slot; from LevelTransition
				// on, -2 is answered directly.
				if (CurrentLevel < GameState.Level.LevelTransition)
				{
					StartCoroutine(PhotonManager.GetInstance().TryAllocateNewSlot(photonPlayer, -1));
				}
				else
				{
					int slotIdx = -2;
					RPCSendPlayerSlotResponse(slotIdx, photonPlayerId);
				}
			}
		}
	}

	public void RPCSendPlayerSlotResponse(int slotIdx, int photonPlayerId)
	{
		photonView.RPC("RPCPlayerSlotResponse", PhotonTargets.All, new object[]
		{
			slotIdx,
			photonPlayerId
		});
	}

	[PunRPC]
	private void RPCPlayerSlotResponse(int slotIdx, int photonPlayerId)
	{
		// Runs on every client, so listeners must check photonPlayerId themselves.
		if (OnPlayerSlotRequestEvent != null)
		{
			OnPlayerSlotRequestEvent(slotIdx, photonPlayerId);
		}
		flagPlayerSlotRequesting = false;
	}

	public void RPCSendCharacterAvailableRequest(int slotIdx, int characterId, int photonPlayerId)
	{
		flagCharacterAvailableRequesting = true;
		// Cleared first so a stale true from an earlier check cannot be read while this request is
		// pending.
		flagCharacterCanBeUsed = false;
		photonView.RPC("RPCCharacterAvailableRequest", PhotonTargets.MasterClient, new object[]
		{
			slotIdx,
			characterId,
			photonPlayerId
		});
	}

	[PunRPC]
	private void RPCCharacterAvailableRequest(int slotIdx, int characterId, int photonPlayerId)
	{
		if (PhotonNetwork.isMasterClient)
		{
			Hashtable customProperties = PhotonNetwork.room.customProperties;
			bool flag = true;
			// Each other slot's property holds two fields separated by a semicolon; the character
			// is refused when another slot has the same character and its second field is 4 or 5,
			// e.g. Slot_1 "7;4" blocks character 7 for slot 0.
			for (int i = 0; i < 4; i++)
			{
				if (slotIdx == i)
				{
					continue;
				}
				if (customProperties.ContainsKey("Slot_" + i))
				{
					string text = (string)customProperties["Slot_" + i];
					string[] array = text.Split(';');
					int num = int.Parse(array[0]);
					int num2 = int.Parse(array[1]);
					if (num == characterId && (num2 == 4 || num2 == 5))
					{
						flag = false;
						break;
					}
				}
			}
			photonView.RPC("RPCCharacterAvailableResponse", PhotonTargets.All, new object[]
			{
				slotIdx,
				characterId,
				photonPlayerId,
				flag
			});
		}
	}

	[PunRPC]
	private void RPCCharacterAvailableResponse(int slotIdx, int characterId, int photonPlayerId, bool canSelect)
	{
		// Every client receives the answer but only the requester stores it; all clients clear the
		// pending flag.
		if (PhotonNetwork.player.ID == photonPlayerId)
		{
			flagCharacterCanBeUsed = canSelect;
		}
		flagCharacterAvailableRequesting = false;
	}

	public void ResetCharacterAvailableOp()
	{
		flagCharacterCanBeUsed = false;
		flagCharacterAvailableRequesting = false;
	}

	public void ResetPlayerSlotRequestOp()
	{
		flagPlayerSlotRequesting = false;
	}

	private void OnEnable()
	{
		// Each subscription here has a matching removal in OnDisable, so a disabled instance
		// receives no events.
		PhotonManager.OnMasterClientSwitchedEvent += OnMasterClientSwitched;
		PhotonManager.OnPlayerDisconnectEvent += OnPlayerDisconnect;
		PhotonManager.OnRoomCreatedSuccessfulEvent += OnRoomCreatedSuccessful;
		PhotonManager.OnLeftRoomSucessfulEvent += PlayerLeftRoomEvent;
		PhotonManager.OnPlayerPropertiesChangedEvent += OnRemotePlayerPropertiesChanged;
		PhotonManager.OnPlayerConnectionFailEvent += OnPlayerConnectionFail;
	}

	private void OnDisable()
	{
		PhotonManager.OnMasterClientSwitchedEvent -= OnMasterClientSwitched;
		PhotonManager.OnPlayerDisconnectEvent -= OnPlayerDisconnect;
		PhotonManager.OnRoomCreatedSuccessfulEvent -= OnRoomCreatedSuccessful;
		PhotonManager.OnLeftRoomSucessfulEvent -= PlayerLeftRoomEvent;
		PhotonManager.OnPlayerPropertiesChangedEvent -= OnRemotePlayerPropertiesChanged;
		PhotonManager.OnPlayerConnectionFailEvent -= OnPlayerConnectionFail;
	}

	private void Awake()
	{
		// The latest Awake wins; GetInstance returns that object.
		_instance = this;
		m_syncState = NetworkEventManager.SyncState.Init;
		m_currentLevel = GameState.Level.None;
		m_cachePlayerProperties = new Dictionary<PhotonPlayer, Hashtable>();
		// The popup starts hidden and is shown only by OnPlayerConnectionFail.
		m_messagePopup.SetActive(false);
		for (int i = 0; i < m_slotReserved.Length; i++)
		{
			m_slotReserved[i] = -1;
		}
	}

	public static NetworkEventManager GetInstance()
	{
		return _instance;
	}

	public IEnumerator StartSyncState()
	{
		Debug.Log("StartSyncState()");
		// Refuses to start while a round is in progress; a round left in Done still starts a new
		// one.
		if (m_syncState == NetworkEventManager.SyncState.SyncRequest || m_syncState == NetworkEventManager.SyncState.WaitingRPC)
		{
			Debug.LogError("Existe uma operacao de sync em andamento, aguarde finalizacao");
			yield break;
		}
		m_syncState = NetworkEventManager.SyncState.SyncRequest;
		RPCSendSyncRequest(PhotonNetwork.player.ID);
		// Only the master runs the barrier; other clients wait for RPCSetSyncGameplay.
		if (PhotonNetwork.isMasterClient)
		{
			StartCoroutine(CheckSyncState());
		}
	}

	public bool IsSyncDone
	{
		get
		{
			return flagSyncGameplay;
		}
	}

	public bool IsSyncReleased
	{
		get
		{
			// True before any sync and after ResetSyncGameplay; false during a round and once it
			// reaches Done.
			return m_syncState == NetworkEventManager.SyncState.Init || m_syncState == NetworkEventManager.SyncState.Clear;
		}
	}

	public bool IsCharacterAvailableRequesting
	{
		get
		{
			return flagCharacterAvailableRequesting;
		}
	}

	public bool IsCharacterCanBeUsed
	{
		get
		{
			return flagCharacterCanBeUsed;
		}
	}

	public bool IsPlayerSlotRequesting
	{
		get
		{
			return flagPlayerSlotRequesting;
		}
	}

	private IEnumerator CheckSyncState()
	{
		// Deadline, not a start time: 180 seconds scaled by timeScale past the current level time.
		float timeStarted = Time.timeSinceLevelLoad + 180f * Time.timeScale;
		bool rpcSent = false;
		if (m_gameSession == null)
		{
			m_gameSession = UnityEngine.Object.FindObjectOfType<GameSession>();
		}
		// Each frame counts room players who own an InGame slot and releases everyone once the
		// request count reaches that number.
		while (timeStarted > Time.timeSinceLevelLoad)
		{
			int numPlayersInGame = 0;
			// A player holding several slots is counted once, because of the break after the first
			// match.
			for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
			{
				int photonPlayerId = PhotonNetwork.playerList[i].ID;
				for (int j = 0; j < m_slotReserved.Length; j++)
				{
					if (m_slotReserved[j] == photonPlayerId && m_gameSession.GetPlayer(j).SlotState == PlayerSlot.PlayableState.InGame)
					{
						numPlayersInGame++;
						break;
					}
				}
			}
			if (m_numberSyncRequest >= numPlayersInGame)
			{
				Debug.Log("Enviando RPCSendSyncGameplay");
				RPCSendSyncGameplay(true);
				rpcSent = true;
				break;
			}
			yield return null;
		}
		// On timeout the release is still sent, so clients are never left waiting forever.
		if (!rpcSent)
		{
			Debug.LogError("RPCTimeout: Enviando RPCSendSyncGameplay");
			RPCSendSyncGameplay(true);
		}
	}

	private void PlayerLeftRoomEvent()
	{
	}

	private void OnRoomCreatedSuccessful()
	{
		Debug.Log("OnRoomCreatedSuccessful");
		CurrentLevel = GameState.Level.CharSelect;
	}

	private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		Debug.Log("OnMasterClientSwitched");
		// When the master leaves mid-round, the new master restarts the barrier so the release is
		// still sent.
		if (m_syncState == NetworkEventManager.SyncState.WaitingRPC)
		{
			if (PhotonNetwork.player.ID == newMasterClient.ID)
			{
				StartCoroutine(CheckSyncState());
			}
			return;
		}
		if (m_onlineGameState == NetworkEventManager.OnlineGameState.CharacterSelect)
		{
			NetworkCharSelectOnRoom networkCharSelectOnRoom = UnityEngine.Object.FindObjectOfType<NetworkCharSelectOnRoom>();
			networkCharSelectOnRoom.PlayerLeaveRoom();
			return;
		}
		// In the combo shop, a master switch while heading to level select sends the local player
		// back to the title screen through the Loading scene.
		if (m_onlineGameState == NetworkEventManager.OnlineGameState.ComboShopScene && SaveScreenController.NextLevel == "LevelSelectScreen")
		{
			ComboShopGUI comboShopGUI = UnityEngine.Object.FindObjectOfType<ComboShopGUI>();
			if (comboShopGUI != null)
			{
				GUIState.IsAllInputBlocked = true;
				comboShopGUI.CurrentViewState = ComboShopGUI.ViewState.Disconnected;
				LoadingLevel.nextLevel = "TitleScreen";
				PhotonNetwork.LoadLevel("Loading");
			}
		}
	}

	private void OnPlayerDisconnect(PhotonPlayer photonPlayer, Hashtable customProperties)
	{
		Debug.Log("OnPlayerDisconnect");
		string text = null;
		// Works out which slots the leaving player held, as a semicolon-separated list of slot
		// indices.
		switch (m_onlineGameState)
		{
		case NetworkEventManager.OnlineGameState.StartingGameplay:
		{
			List<PlayerSlot> list = null;
			if (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN)
			{
				if (m_gui == null)
				{
					m_gui = UnityEngine.Object.FindObjectOfType<InGameGUI>();
				}
				list = m_gui.m_missingHUDInit;
			}
			else
			{
				if (m_guiVersus == null)
				{
					m_guiVersus = UnityEngine.Object.FindObjectOfType<InGameGUI_Versus>();
				}
				list = m_guiVersus.m_missingHUDInit;
			}
			// While starting gameplay, slots are freed only if some HUDs are still waiting to
			// initialize.
			if (list != null && list.Count > 0)
			{
				text = (string)customProperties["MySlots"];
			}
			break;
		}
		case NetworkEventManager.OnlineGameState.LevelTransition:
		case NetworkEventManager.OnlineGameState.LevelSelectScreen:
		case NetworkEventManager.OnlineGameState.InGameplay:
		case NetworkEventManager.OnlineGameState.ComboShopScene:
			text = (string)customProperties["MySlots"];
			break;
		case NetworkEventManager.OnlineGameState.CharacterSelect:
			text = string.Empty;
			// Builds the list from the player's Slot_ keys, e.g. slots 0 and 2 give "0;2;", and
			// the trailing semicolon is then cut to "0;2".
			for (int i = 0; i < 4; i++)
			{
				if (photonPlayer.customProperties.ContainsKey("Slot_" + i))
				{
					text = text + i + ";";
				}
			}
			if (!string.IsNullOrEmpty(text))
			{
				text = text.Trim();
				text = text.Substring(0, text.Length - 1);
			}
			break;
		}
		if (!string.IsNullOrEmpty(text))
		{
			RemoveFromRoomProperties(text);
		}
	}

	private void RemoveFromRoomProperties(string slots)
	{
		if (!string.IsNullOrEmpty(slots))
		{
			string[] array = null;
			// A single index has no semicolon, so it is wrapped in a one-item array instead of
			// split.
			if (slots.IndexOf(";") >= 0)
			{
				array = slots.Split(';');
			}
			else
			{
				array = new string[1]
				{
					slots
				};
			}
			// Only the master rewrites room properties; every client still drops the slots locally
			// below.
			if (PhotonNetwork.isMasterClient && PhotonNetwork.room != null)
			{
				Hashtable customProperties = PhotonNetwork.room.customProperties;
				for (int i = 0; i < array.Length; i++)
				{
					string key = "Slot_" + array[i];
					if (customProperties.ContainsKey(key))
					{
						string text = (string)customProperties[key];
						string[] array2 = text.Split(';');
						// Keeps the first field and sets the second to 0, e.g. "3;4" becomes
						// "3;0".
						customProperties[key] = array2[0] + ";" + 0;
					}
				}
				int num = (int)customProperties["NumPlayers"];
				// NumPlayers falls by one for each freed slot.
				num -= array.Length;
				customProperties["NumPlayers"] = num;
				PhotonNetwork.room.SetCustomProperties(customProperties);
			}
			if (m_gameSession == null)
			{
				m_gameSession = UnityEngine.Object.FindObjectOfType<GameSession>();
			}
			if (m_gameSession != null)
			{
				for (int j = 0; j < array.Length; j++)
				{
					int index = int.Parse(array[j]);
					m_gameSession.GetPlayer(index).DropFromGame();
				}
			}
			// During gameplay the freed slots' HUD elements are hidden and the slots leave the
			// list of HUDs still waiting to initialize.
			if (m_onlineGameState == NetworkEventManager.OnlineGameState.InGameplay || m_onlineGameState == NetworkEventManager.OnlineGameState.StartingGameplay)
			{
				List<PlayerSlot> list = null;
				if (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN)
				{
					if (m_gui == null)
					{
						m_gui = UnityEngine.Object.FindObjectOfType<InGameGUI>();
					}
					list = m_gui.m_missingHUDInit;
				}
				else
				{
					if (m_guiVersus == null)
					{
						m_guiVersus = UnityEngine.Object.FindObjectOfType<InGameGUI_Versus>();
					}
					list = m_guiVersus.m_missingHUDInit;
				}
				if (m_gameSession == null)
				{
					m_gameSession = UnityEngine.Object.FindObjectOfType<GameSession>();
				}
				for (int k = 0; k < array.Length; k++)
				{
					int num2 = int.Parse(array[k]);
					PlayerSlot player = m_gameSession.GetPlayer(num2);
					if (GameState.currentPlayMode == GameState.Game_Mode.CAMPAIGN)
					{
						m_gui.playerHitCounterArr[player.SlotIdx].SetActive(false);
						m_gui.playerSelectArr[player.SlotIdx].gameObject.SetActive(false);
						m_gui.playerHUDStateTxtArr[player.SlotIdx].gameObject.SetActive(false);
					}
					else
					{
						m_guiVersus.playerHitCounterArr[player.SlotIdx].SetActive(false);
					}
					m_gameSession.GetPlayer(num2).DropFromGame();
					if (list != null && list.Count > 0)
					{
						list.Remove(player);
					}
				}
			}
			else if (m_onlineGameState == NetworkEventManager.OnlineGameState.ComboShopScene)
			{
				if (m_gameSession == null)
				{
					m_gameSession = UnityEngine.Object.FindObjectOfType<GameSession>();
				}
				ComboShopGUI comboShopGUI = UnityEngine.Object.FindObjectOfType<ComboShopGUI>();
				if (m_gameSession != null && comboShopGUI != null)
				{
					for (int l = 0; l < array.Length; l++)
					{
						int num3 = int.Parse(array[l]);
						// Unbinds the input from any player before dropping the slot, and marks
						// its shop panel Done.
						m_gameSession.GetPlayer(num3).AssignedInput.AssociateWithPlayer(-1);
						m_gameSession.GetPlayer(num3).DropFromGame();
						comboShopGUI.shopSlot[num3].CurrentViewState = ShopSlot.ViewState.Done;
					}
				}
			}
		}
	}

	private void OnRemotePlayerPropertiesChanged(PhotonPlayer photonPlayer, Hashtable propertiesChanged)
	{
		if (m_cachePlayerProperties.ContainsKey(photonPlayer))
		{
			// Replaces rather than merges, so the cache holds only the last changed set, not every
			// property.
			m_cachePlayerProperties[photonPlayer] = propertiesChanged;
		}
		else
		{
			m_cachePlayerProperties.Add(photonPlayer, propertiesChanged);
		}
	}

	private void OnPlayerConnectionFail(DisconnectCause cause)
	{
		GUIState.IsAllInputBlocked = true;
		// Parents the popup to the main camera before showing it.
		m_messagePopup.transform.parent = Camera.main.transform;
		m_messagePopup.SetActive(true);
		StartCoroutine(MessasgeConnectionFailCountdown());
	}

	private IEnumerator MessasgeConnectionFailCountdown()
	{
		// Shows 3, 2, 1, 0 for one second each, then loads TitleScreen.
		int countdown = 3;
		while (countdown >= 0)
		{
			m_messagePopupCountdown.text = countdown.ToString();
			yield return new WaitForSeconds(1f);
			countdown--;
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene("TitleScreen");
	}

	public bool IsFriendlyFireOn
	{
		get
		{
			if (!IsConnectedInRoom)
			{
				return false;
			}
			Hashtable customProperties = PhotonNetwork.room.customProperties;
			// False when the room has no FriendlyFire value.
			return customProperties["FriendlyFire"] != null && (bool)customProperties["FriendlyFire"];
		}
	}

	public bool IsConnectedInRoom
	{
		get
		{
			return PhotonNetwork.connectionState == ConnectionState.Connected && PhotonNetwork.room != null;
		}
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (PhotonNetwork.isMasterClient)
		{
			// Sends index then value, so the receiver knows which slot this tick updates; with 4
			// slots a full pass takes four ticks.
			stream.SendNext(idxSlotReservedSend);
			stream.SendNext(m_slotReserved[idxSlotReservedSend]);
			if (idxSlotReservedSend + 1 >= m_slotReserved.Length)
			{
				idxSlotReservedSend = 0;
			}
			else
			{
				idxSlotReservedSend++;
			}
			stream.SendNext((int)m_currentLevel);
		}
		else
		{
			int num = (int)stream.ReceiveNext();
			int value = (int)stream.ReceiveNext();
			// An index outside the array is ignored, but the level is still read so the stream
			// stays aligned.
			if (num > -1 && num < m_slotReserved.Length)
			{
				m_slotReserved[num] = value;
			}
			m_currentLevel = (GameState.Level)(int)stream.ReceiveNext();
		}
	}
}
