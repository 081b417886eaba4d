/*
 * Keeps online character-select slots consistent between clients in a Photon room. Each client
 * publishes its own slots as "playerId;state" player properties, and the master client copies them
 * into room properties. Every client then reacts to room property changes by updating
 * charactersInfo and the CharSelectGUI slot widgets. Joining goes through TryToJoinRoom, and the
 * granted slot comes back through LocalJoiningRoomEvent. Leaving marks a slot Available, and the
 * slot is removed once the room echoes the change. Update and AllPlayersDone then decide when all
 * slots are confirmed and the match may start.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Text;

using Platform;

/* Dados da sala:
 * Numero de players na sala: "NumPlayers"
 * 
 * Estado dos slots: "Slot_N" onde N = 0, 1, 2 ... ; Valor: "PhotonPlayerID;Estado"
 * ex: 
 * Para saber o nºdo player do slot 0, ehh só ler "Slot_0" e pegar o valor antes do ';', sendo o nº do player 'PhotonPlayerID'
 * Para saber o estado do slot 0, ehh só ler "Slot_0" e pegar o valor depos do ';'
 * 
 * Dados do player:
 * Estado dos slots que o player controla: "MySlots" ; Valor: "slotIdx;slotIdx;slotIdx"
 * 
 */
public class NetworkCharSelectOnRoom : MonoBehaviour
{
	/// <summary>
	/// Entries keyed "Slot_N", one per occupied slot, whether driven locally or mirrored from
	/// another client through a NetworkDummyInput.
	/// </summary>
	public Dictionary<string, CharacterInfo> charactersInfo;
	
	public CharSelectGUI charSelectGUI;
	
	/// <summary>
	/// Frames AllPlayersDone still waits after readiness is detected; with 10 it returns true on
	/// the eleventh call after the one that sets readyToStart.
	/// </summary>
	public int framesToStart = 10;
	public bool readyToStart;
	public bool playerLeftRoom;
	/// <summary>
	/// True while a create-or-join request started by TryToJoinRoom awaits its answer; cleared on
	/// success or failure.
	/// </summary>
	public bool processingJoingOnRoom;
	public bool sendindPlayerProperties;
	
	/// <summary>
	/// Static, so it survives scene loads; any value below zero means no slot is reserved.
	/// </summary>
	private static int _slotReserved;
	private static string _roomName;
	/// <summary>
	/// Input that started the pending join, reused when the slot grant arrives.
	/// </summary>
	private IPlatformInput _lastInput;
	private NetworkEventManager networkEventManager;	
	
	public static int SlotReserved {//Slot q estava reservado ao entrar na sala
		get { return _slotReserved; }
		set { _slotReserved = value; }
	}
	
	public static string RoomName {
		get { return _roomName; }
		set { _roomName = value; }
	}
	
	public bool CanJoinOnThisRoom {
		get {
			// The room holds four players; the unboxing cast needs NumPlayers to be present as an
			// int.
			bool hasAvailableSlots = (int) PhotonNetwork.room.customProperties["NumPlayers"] < 4;
			// Parsed as reserved || (free seats && not already joining), so a reserved slot allows
			// joining even in a full room.
			return SlotReserved >= 0 || hasAvailableSlots && !processingJoingOnRoom;
		}
	}
	
	public int AvailableSlots {
		// For example, NumPlayers 3 leaves 1.
		get { return 4 - (int) PhotonNetwork.room.customProperties["NumPlayers"]; }
	}
	
	public bool HasAnyRemoteSlot {
		get {
			foreach (string key in charactersInfo.Keys) {
				CharacterInfo info = charactersInfo[key];
				if (!info.Local)
					return true;
			}
			return false;
		}
	}

	void OnEnable()
	{
		// The events are static, so OnDisable must unsubscribe each handler or they keep calling
		// into a disabled or destroyed component.
		PhotonManager.OnRoomCreatedJoinedFailedEvent += CreatedOrJoinedRoomFailedEvent;
		CharSelectSlot.OnChangeCharacterEvent += LocalRoomPropertiesChangedEvent;
		PhotonManager.OnPlayerPropertiesChangedEvent += RemotePlayerPropertiesChangedEvent;
		PhotonManager.OnRoomPropertiesChangedEvent += RemoteRoomPropertiesChangedEvent;
		PhotonManager.OnLeftRoomSucessfulEvent += PlayerLeftRoomEvent;
		NetworkEventManager.OnPlayerSlotRequestEvent += LocalJoiningRoomEvent;
	}

	void OnDisable()
	{
		PhotonManager.OnRoomCreatedJoinedFailedEvent -= CreatedOrJoinedRoomFailedEvent;
		CharSelectSlot.OnChangeCharacterEvent -= LocalRoomPropertiesChangedEvent;
		PhotonManager.OnPlayerPropertiesChangedEvent -= RemotePlayerPropertiesChangedEvent;
		PhotonManager.OnRoomPropertiesChangedEvent -= RemoteRoomPropertiesChangedEvent;
		PhotonManager.OnLeftRoomSucessfulEvent -= PlayerLeftRoomEvent;
		NetworkEventManager.OnPlayerSlotRequestEvent -= LocalJoiningRoomEvent;
	}
	
	#region Monobehaviours
	
	void Awake()
	{
		charactersInfo = new Dictionary<string, CharacterInfo>();
		
		// Offline the whole object is removed; online it needs the NetworkEventManager that
		// DoLeaveRoom later destroys.
		if (!GameState.isOnline)
			Destroy(this.transform.gameObject);
		else
			networkEventManager = GameObject.FindObjectOfType<NetworkEventManager>();
	}
	
	void Start()
	{
		GUIState.IsAllInputBlocked = false;
		readyToStart = false;
		sendindPlayerProperties = false;
	}
	
	void Update()
	{
		if (PhotonNetwork.connectionState != ConnectionState.Connected)
			return;

		// After leaving, no more readiness flags are written.
		if (playerLeftRoom)
			return;

		if (PhotonNetwork.room != null && PhotonNetwork.room.customProperties != null) {
			if (!readyToStart) {
				#region Verifica se está tudo pronto
				// Ready means every entry is CharacterConfirmed and, for local slots, the
				// confirmation sound has finished; an empty map counts as ready but writes
				// nothing.
				bool allReady = true;
				foreach (string key in charactersInfo.Keys) {
					CharacterInfo info = charactersInfo[key];
					if (info.State != (int) CharSelectSlot.ViewState.CharacterConfirmed
						|| (info.Local && charSelectGUI.charSlotArr [info.Slot].selectedAudioSource.isPlaying)) {
						allReady = false;
						break;
					}
				}

				if (allReady) {
					// This edits the local player's own property table and then republishes it;
					// the master copies the PlayerN keys into the room for AllPlayersDone.
					ExitGames.Client.Photon.Hashtable hashtable = PhotonNetwork.player.customProperties;
					bool hasUpdate = false;
					StringBuilder mySlotsStr = new StringBuilder();
					foreach (string key in charactersInfo.Keys) {
						CharacterInfo info = charactersInfo[key];
						string strKey = "Player" + (info.Slot + 1);
						// Slot 2 becomes Player3. The key check flags each local slot at most
						// once, and MySlots lists only the slots newly flagged in this pass, for
						// example "0;2".
						if (info.Local && !hashtable.ContainsKey(strKey)) {
							hashtable.Add(strKey, "OK");
							if (mySlotsStr.Length > 0)
								mySlotsStr.Append(";");
							mySlotsStr.Append(info.Slot.ToString());
							hasUpdate = true;
						}
					}

					if (hasUpdate) {
						Debug.Log("Alterando propriedades");

						//Salva os slots que ele controla no próprio jogador
						if (!hashtable.ContainsKey("MySlots"))
							hashtable.Add("MySlots", mySlotsStr.ToString());
						else
							hashtable["MySlots"] = mySlotsStr.ToString();

						PhotonNetwork.player.SetCustomProperties(hashtable);
					}
				}
				#endregion
			}
		}
	}
	#endregion
	
	#region Slot Manipulation
	
	/// <summary>
	/// Builds a fresh entry rather than editing the old one. A NetworkDummyInput marks it remote,
	/// any other input or null marks it local, and a null input gives PlayerId -1.
	/// </summary>
	private CharacterInfo AddOrReplaceCharacterInfo(int slot, int state, IPlatformInput aInput)
	{
		CharacterInfo charInfo = new CharacterInfo();
		if (aInput is NetworkDummyInput) {
			charInfo.Local = false;
		} else {
			charInfo.Local = true;
		}
		if (aInput != null) {
			charInfo.PlayerId = aInput.PlayerID;
			charInfo.Input = aInput;
		} else {
			charInfo.PlayerId = -1;
		}
		charInfo.State = state;
		charInfo.Slot = slot;

		string key = "Slot_" + slot;
		if (charactersInfo.ContainsKey(key))
			charactersInfo[key] = charInfo;
		else
			charactersInfo.Add(key, charInfo);
		
		return charInfo;
	}
	
	private bool TryReadSlot(string strKey, out int slot)
	{
		// "Slot_2" yields 2; the text after the first underscore must parse and index an existing
		// GUI slot.
		string tSlot = strKey.Substring(strKey.IndexOf("_") + 1).Trim();
		return int.TryParse(tSlot, out slot) && slot >= 0 && slot < charSelectGUI.charSlotArr.Length;
	}
	
	public void InitializeSlotsCharSelect()
	{
		CharacterInfo firstPlayerInfo = null;
		// The reserved slot is entered first as local, waiting for input, with no input yet.
		if (SlotReserved >= 0)
			firstPlayerInfo = AddOrReplaceCharacterInfo(SlotReserved, (int) CharSelectSlot.ViewState.WaitingInputAction, null);

		ExitGames.Client.Photon.Hashtable hashtable = PhotonNetwork.room.customProperties;

		foreach (object key in hashtable.Keys) {
			if (!(key is string))
				continue;

			string strKey = (string) key;

			if ("NumPlayers" == strKey)
				continue;

			if (!strKey.StartsWith("Slot_"))
				continue;

			// The reserved slot's room value is skipped so the local entry is not replaced by a
			// remote one.
			if (strKey == "Slot_" + SlotReserved)
				continue;

			string playerSlotInfo = hashtable[strKey] as string;
			if (string.IsNullOrEmpty(playerSlotInfo))
				continue;
			string[] vals = playerSlotInfo.Split(';');
			int photonPlayerId;
			int state;
			// A value "7;2" gives player 7 and state 2; anything with fewer fields or non-numbers
			// is skipped.
			if (vals.Length < 2 || !int.TryParse(vals[0], out photonPlayerId) || !int.TryParse(vals [1], out state))
				continue;
			
			int slot;
			if (!TryReadSlot(strKey, out slot))
				continue;

			IPlatformInput input = new NetworkDummyInput();
			input.AssociateWithPlayer(photonPlayerId);
			AddOrReplaceCharacterInfo(slot, state, input);
		}

		// Keys here all come from AddOrReplaceCharacterInfo, so int.Parse cannot meet a malformed
		// key.
		foreach (string key in charactersInfo.Keys) {
			string tSlot = key.Substring(key.IndexOf("_") + 1).Trim();
			int slot = int.Parse(tSlot);
			CharacterInfo info = charactersInfo [key];

			// PlayerId 0 or -1 means no known owner, so the slot waits without one.
			if (info.PlayerId <= 0)
				charSelectGUI.charSlotArr [slot].InitAsWaitInputAction ();
			else
				charSelectGUI.charSlotArr [slot].InitAsWaitInputAction (info.PlayerId);


			// Each later state replays the earlier steps, enabling selection before marking the
			// slot checking, selected or confirmed.
			if (info.State == (int)CharSelectSlot.ViewState.SelectingCharacter) {
				charSelectGUI.charSlotArr [slot].EnableCharSelection (info.Input);
			} else if (info.State == (int)CharSelectSlot.ViewState.CheckingCharacterAvailable) {
				charSelectGUI.charSlotArr [slot].EnableCharSelection (info.Input);
				charSelectGUI.charSlotArr [slot].SetCharacterAsCheckingAvailable ();
			} else if (info.State == (int)CharSelectSlot.ViewState.CharacterSelected) {
				charSelectGUI.charSlotArr [slot].EnableCharSelection (info.Input);
				charSelectGUI.charSlotArr [slot].SetCharacterAsSelected ();
			} else if (info.State == (int)CharSelectSlot.ViewState.CharacterConfirmed) {
				charSelectGUI.charSlotArr [slot].EnableCharSelection (info.Input);
				charSelectGUI.CharacterConfirmed (charSelectGUI.charSlotArr [slot]);
				charSelectGUI.charSlotArr [slot].ConfirmSelectedCharacter ();
			}
		}
		
		//Atualiza esse slot somente depois de processar todos os outros slots
		//Se não processar antes podem acontecer de liberar os dois slots 0 e 1 quando um player com os dois slots entra
		//(isso pq o LocalJoinedRoomSuccessfulEvent() é chamado rapido demais e ele nao tem tempo de atualizar as propriedades)
		if (firstPlayerInfo != null)
			LocalRoomPropertiesChangedEvent(firstPlayerInfo.Slot, firstPlayerInfo.PlayerId, (CharSelectSlot.ViewState) firstPlayerInfo.State, firstPlayerInfo.Input);
	}
	
	#endregion
	
	#region Photon Messages
	/// <summary>
	/// With a reserved slot the join is local only and published at once. Otherwise the room
	/// request is sent, and the slot arrives later through LocalJoiningRoomEvent using _lastInput.
	/// </summary>
	public void TryToJoinRoom(IPlatformInput aInput)
	{
		aInput.AssociateWithPlayer(0);
		if (SlotReserved >= 0) {
			// Requires InitializeSlotsCharSelect to have added the reserved entry, since
			// LocalRoomPropertiesChangedEvent indexes charactersInfo directly.
			LocalRoomPropertiesChangedEvent(SlotReserved, 1, CharSelectSlot.ViewState.SelectingCharacter, aInput);
			charSelectGUI.charSlotArr[SlotReserved].EnableCharSelection(aInput);	
			SlotReserved = -1;
		} else {
			processingJoingOnRoom = true;
			_lastInput = aInput;
			PhotonManager.CreateOrJoinToRoom(RoomName, false, 1, aInput);
		}
	}
	
	public bool AllPlayersDone()
	{
		if (PhotonNetwork.connectionState != ConnectionState.Connected)
			return false;
		
		if (PhotonNetwork.room == null)
			return false;
		
		if (!readyToStart) {
			bool hasRemoteSlot = false;
			int numPlayers = (int)PhotonNetwork.room.customProperties["NumPlayers"];
			int numReady = 0;
			for (int slot = 0; slot < 4; slot++) {
				string key = "Player" + (slot + 1);
				if (PhotonNetwork.room.customProperties.ContainsKey(key))
					numReady++;
	
				if (charactersInfo.ContainsKey("Slot_" + slot))
					if (charactersInfo ["Slot_" + slot].Input is NetworkDummyInput)
						hasRemoteSlot = true;
			}
	
			// Starting needs more than one player, a PlayerN flag in the room for each of them,
			// and at least one remote slot here, so one machine with several local players never
			// starts alone.
			if (numPlayers > 1 && numReady == numPlayers && hasRemoteSlot) {
				readyToStart = true;
			}
			return false;
		} else {
			if (framesToStart <= 0)
				return true;
			else
				framesToStart--;
		}
		return false;
	}
	
	/// <summary>
	/// Unbinds the input with -1 so it is no longer tied to a player.
	/// </summary>
	void CreatedOrJoinedRoomFailedEvent(string msg, PhotonManager.ErrorType aErrorType, IPlatformInput aInput)
	{
		processingJoingOnRoom = false;
		if (aInput != null)
			aInput.AssociateWithPlayer(-1);
	}

	void LocalJoinedRoomSuccessfulEvent(int slot, IPlatformInput aInput)
	{
		processingJoingOnRoom = false;
		aInput.AssociateWithPlayer(0);
		CharacterInfo info = AddOrReplaceCharacterInfo(slot, (int) CharSelectSlot.ViewState.SelectingCharacter, aInput);
		charSelectGUI.charSlotArr[slot].EnableCharSelection(aInput);

		LocalRoomPropertiesChangedEvent(info.Slot, info.PlayerId, (CharSelectSlot.ViewState) info.State, info.Input);
	}
	
	/// <summary>
	/// Raised for every slot grant. Only grants for this client's Photon player ID with a slot of 0
	/// or more are handled, and SlotReserved is set only for the duration of the call.
	/// </summary>
	public void LocalJoiningRoomEvent(int slotIdx, int photonPlayerId)
	{
		if (PhotonNetwork.player.ID == photonPlayerId) {
			int slot = slotIdx;
			if (slot >= 0) {
				SlotReserved = slot;
				LocalJoinedRoomSuccessfulEvent(SlotReserved, _lastInput);
				SlotReserved = -1;
			}
		}
	}

	/// <summary>
	/// Writes "playerId;state" under Slot_N in this client's player properties and mirrors it into
	/// the local entry. For example, player 1 selecting slot 0 stores Slot_0 as "1;" plus the state
	/// number. The slot must already be in charactersInfo or the lookup throws.
	/// </summary>
	public void LocalRoomPropertiesChangedEvent(int slot, int playerId, CharSelectSlot.ViewState state, IPlatformInput aInput = null)
	{
		ExitGames.Client.Photon.Hashtable hashtable = PhotonNetwork.player.customProperties;
		
		string key = "Slot_" + slot;


		StringBuilder strBuilder = new StringBuilder();
		strBuilder.Append(playerId).Append(";").Append((int) state);

		if (hashtable.ContainsKey(key))
			hashtable[key] = strBuilder.ToString();
		else
			hashtable.Add(key, strBuilder.ToString());
		
		CharacterInfo charInfo = charactersInfo [key];
		charInfo.PlayerId = playerId;
		charInfo.State = (int) state;
		if (aInput != null)
			charInfo.Input = aInput;
		
		if (state == CharSelectSlot.ViewState.Available) {//Permite joystick de volta ao lobby
			// Available only flags the entry; RemoteRoomPropertiesChangedEvent removes it once the
			// room echoes the change.
			charInfo.Remove = true;
			int numLocalPlayers = 0;
			foreach (string keySlot in charactersInfo.Keys) {
				if (charactersInfo [keySlot].Local) {
					numLocalPlayers++;
				}
			}
			if (numLocalPlayers <= 0) {
				GUIState.IsAllInputBlocked = true;
			}
		}
		
		charactersInfo[key] = charInfo;
		PhotonNetwork.player.SetCustomProperties(hashtable);
	}

	/// <summary>
	/// Runs on every client, but only the master acts. It relays PlayerN flags and Slot_N values
	/// from one player's properties into room properties, then pushes the room table once.
	/// </summary>
	public void RemotePlayerPropertiesChangedEvent(PhotonPlayer photonPlayer, ExitGames.Client.Photon.Hashtable propertiesChanged)
	{
		ExitGames.Client.Photon.Hashtable hashtable = photonPlayer.customProperties;
		if (PhotonNetwork.isMasterClient) {
			List<object> keys = new List<object>(propertiesChanged.Keys);
			ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.customProperties;
			for (int i = 0; i < keys.Count; i++) {
				if (!(keys[i] is string))
					continue;

				string strKey = (string)keys[i];

				// Skips nulls, including the null this method writes below when a slot is
				// released, so that follow-up change is not relayed.
				if (propertiesChanged[strKey] == null)
					continue;

				if (strKey.StartsWith("Player")) {
					if (roomProperties.ContainsKey(strKey))
						roomProperties[strKey] = propertiesChanged[strKey];
					else
						roomProperties.Add(strKey, propertiesChanged[strKey]);
				} else if(strKey.StartsWith("Slot_")) {
					string playerSlotInfo = propertiesChanged[strKey] as string;
					int slotIdx;
					if (playerSlotInfo == null || !TryReadSlot(strKey, out slotIdx))
						continue;
					string[] vals = playerSlotInfo.Split(';');
					int playerId;//Esse player que está atualizando o status do slot
					int state;
					if (vals.Length < 2 || !int.TryParse(vals[0], out playerId) || !int.TryParse(vals[1], out state))
						continue;
					
					string playerSlotInfoNew = (string) propertiesChanged[strKey];
					
					if (state == 0) {//Player Left Room
						// Counts the Slot_0 to Slot_3 keys in that player's own properties. With
						// two slots held, releasing one drops NumPlayers (e.g. 3 to 2) and nulls
						// that key; with one slot held, NumPlayers is kept.
						int numPlayersInRoom = 0;
						for (int slot = 0; slot < 4; slot ++) {
							if (hashtable.ContainsKey("Slot_" + slot))
								numPlayersInRoom++;
						}
						
						if (numPlayersInRoom > 1) {//Nao permite q a sala fique vazia
							int numPlayers = (int) roomProperties["NumPlayers"];
							numPlayers--;
							roomProperties["NumPlayers"] = numPlayers;
							
							//Desassocia o slot do jogador na sua propriedade
							ExitGames.Client.Photon.Hashtable tHash = photonPlayer.customProperties;
							tHash[strKey] = null;
							photonPlayer.SetCustomProperties(tHash);
							
						}
					}
					
					// The released value is still copied into the room.
					if (roomProperties.ContainsKey(strKey))
						roomProperties[strKey] = playerSlotInfoNew;
					else
						roomProperties.Add(strKey, playerSlotInfoNew);
				}
			}
			
			PhotonNetwork.room.SetCustomProperties(roomProperties);
		}
	}
	
	/// <summary>
	/// Runs on every client for room changes. Remote entries follow the published state in the GUI,
	/// local entries flagged Remove are dropped once echoed, and unknown slots get a new remote
	/// entry.
	/// </summary>
	public void RemoteRoomPropertiesChangedEvent(ExitGames.Client.Photon.Hashtable propertiesChanged)
	{
		if (playerLeftRoom) {
			return;
		}

		List<object> keys = new List<object>(propertiesChanged.Keys);

		for (int i = 0; i < keys.Count; i++) {
			if (!(keys[i] is string))
				continue;

			string strKey = (string)keys[i];

			//Ignora esssa chave
			if ("NumPlayers" == strKey)
				continue;

			if (!strKey.StartsWith("Slot_"))
				continue;

			string playerSlotInfo = propertiesChanged[strKey] as string;

			if (string.IsNullOrEmpty(playerSlotInfo))
				continue;

			string[] vals = playerSlotInfo.Split(';');
			int photonPlayerId;
			int state;
			if (vals.Length < 2 || !int.TryParse(vals[0], out photonPlayerId) || !int.TryParse(vals[1], out state))
				continue;

			int slot;
			if (!TryReadSlot(strKey, out slot))
				continue;

			if (charactersInfo.ContainsKey(strKey)) {
				//Se é um player que não é a máquina local
				CharacterInfo charInfo = charactersInfo[strKey];
				if (!charInfo.Local) {
					if (state == (int) CharSelectSlot.ViewState.SelectingCharacter) {
						// An entry without a player (-1) adopts the sender's id and binds its
						// input to it.
						if (charInfo.PlayerId == -1) {
							charInfo.PlayerId = photonPlayerId;
							charInfo.Input.AssociateWithPlayer (charInfo.PlayerId);
						}

						// Compares with the stored old state, which is overwritten only at the end
						// of this branch, so these tests must stay above that write.
						if (charInfo.State == (int) CharSelectSlot.ViewState.WaitingInputAction)
							charSelectGUI.charSlotArr[slot].EnableCharSelection(charInfo.Input);
						
						if (charInfo.PlayerId != photonPlayerId) {//Nao desativa se for o slot ativo
							charSelectGUI.charSlotArr[slot].SetCharacterByPlayerId(photonPlayerId);
							charInfo.PlayerId = photonPlayerId;
						}
						
						if (charInfo.State != state)
							charSelectGUI.charSlotArr[slot].SetCharacterAsSelecting();
						
					} else if (state == (int) CharSelectSlot.ViewState.CheckingCharacterAvailable) {
						charSelectGUI.charSlotArr[slot].SetCharacterAsCheckingAvailable();
					} else if (state == (int) CharSelectSlot.ViewState.CharacterSelected) {
						charSelectGUI.charSlotArr[slot].SetCharacterAsSelected();
					} else if (state == (int) CharSelectSlot.ViewState.CharacterConfirmed) {
						if (charInfo.State != state) {
							charSelectGUI.CharacterConfirmed(charSelectGUI.charSlotArr[slot]);
							charSelectGUI.charSlotArr [slot].ConfirmSelectedCharacter ();
						}
					} else if (state == (int) CharSelectSlot.ViewState.WaitingInputAction) {
						charSelectGUI.charSlotArr[slot].InitAsWaitInputAction ();
						
					} else if (state == (int) CharSelectSlot.ViewState.Available) {
						charSelectGUI.charSlotArr[slot].InitAsWaitInputAction ();
						// Removed here and not stored again below, since storing it would bring
						// the key back.
						charactersInfo.Remove(strKey);

					}

					if (state != (int) CharSelectSlot.ViewState.Available) {
						charInfo.State = state;
						charactersInfo[strKey] = charInfo;
					}

				} else {

					// This client marked the slot Available earlier. If other local slots remain,
					// only this one is freed; if it was the last local slot, the client leaves the
					// room.
					if (charInfo.Remove) {
						int numLocalPlayers = 0;
						foreach (string keySlot in charactersInfo.Keys) {
							if (charactersInfo[keySlot].Local) {
								numLocalPlayers++;
							}
						}

						if (numLocalPlayers > 1) {
							charInfo.Input.AssociateWithPlayer (-1);
							charSelectGUI.charSlotArr[slot].InitAsWaitInputAction ();
							charactersInfo.Remove (strKey);
						} else {
							PlayerLeaveRoom ();
							// Returns because leaving has already torn down this client's state.
							return;
						}
					}
				}
			} else {
				// Available is ignored for unknown slots, so freed slots are not recreated.
				if (state != (int) CharSelectSlot.ViewState.Available) {
					//Slot não estava na minha lista local, criando um dummyplayer
					
					IPlatformInput input = new NetworkDummyInput();
					input.AssociateWithPlayer(0);
					CharacterInfo info = AddOrReplaceCharacterInfo(slot, state, input);

					if (state == (int) CharSelectSlot.ViewState.WaitingInputAction)
						charSelectGUI.charSlotArr[slot].InitAsWaitInputAction ();
					else {
						charSelectGUI.charSlotArr[slot].InitAsWaitInputAction ();
						charSelectGUI.charSlotArr[slot].EnableCharSelection(info.Input);
					}
					
				}
			}
		}
	}
	
	/// <summary>
	/// Cleans up first, then asks Photon to leave. The left-room event later calls
	/// PlayerLeftRoomEvent, which runs the cleanup again and loads the lobby through the Loading
	/// scene.
	/// </summary>
	public void PlayerLeaveRoom()
	{	
		DoLeaveRoom();
		PhotonNetwork.LeaveRoom();
	}
	
	void PlayerLeftRoomEvent()
	{
		DoLeaveRoom();
		LoadingLevel.nextLevel = "OnlineLobby";
		StartCoroutine(charSelectGUI.ChangeToScene("Loading"));
	}
	
	void DoLeaveRoom()
	{
		Debug.Log("DoLeaveRoom()");
		// Setting this stops Update and RemoteRoomPropertiesChangedEvent from acting further.
		playerLeftRoom = true;
		GUIState.IsAllInputBlocked = true;
		// Only real local inputs are unbound; remote dummy inputs are left alone.
		foreach (string key in charactersInfo.Keys) {
			//Todos os slots que eram deste player receberam PlayerId = -1
			if(charactersInfo[key].Input != null && !(charactersInfo[key].Input is NetworkDummyInput))
				charactersInfo[key].Input.AssociateWithPlayer(-1);
		}
		
		if (networkEventManager != null)
			Destroy(networkEventManager.transform.gameObject);
	}
	#endregion
}
