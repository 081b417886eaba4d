/*
 * Wraps Photon PUN networking: the connect entry points set the static mode fields (quick match,
 * friend to find, room name), then TryConnectOnServer attaches Steam custom authentication and
 * connects. Photon callbacks then drive the rest of the flow. OnJoinedLobby either looks up
 * friends or raises an event; OnReceivedRoomListUpdate joins or creates a quick-match room;
 * OnUpdatedFriendList joins a friend's room. One stored connect callback is answered by the first
 * connect, failure or join callback and then cleared. In custom rooms the master client allocates
 * player slots in the room's custom properties and replies through NetworkEventManager, while
 * static events pass room and player changes on to listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Photon;
using System.Text;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonManager : Photon.MonoBehaviour, IPunCallbacks
{
    /// <summary>
    /// Negative, so these never collide with a slot index 0–3; AllocateNewSlot returns the FULL
    /// code in place of a slot.
    /// </summary>
    public const int ERROR_JOINING_ROOM_TIMEOUT = -3;
    public const int ERROR_JOINING_ROOM_FAILED = -2;
    public const int ERROR_JOINING_ROOM_FULL = -1;

    /// <summary>
    /// A player property under this key carries a count that OnPhotonPlayerPropertiesChanged copies
    /// into NumPlayers.
    /// </summary>
    private const string KEY_NUM_PLAYERS_UPDATE = "NumPlayersUpdate";

    public const string KEY_SHOP_PLAYER_SLOT = "ShopPlayerSlot_";
    public const string KEY_SHOP_PLAYER_SLOT_CHANGE = "ShopPlayerSlotChange"; 
    public const string KEY_NUM_PLAYERS = "NumPlayers";
    /// <summary>
    /// Prefix of the room keys Slot_0 to Slot_3; each value is "playerId;usedFlag", e.g. "5;1" for
    /// player 5 holding the slot.
    /// </summary>
    public const string KEY_PLAYER_SLOT = "Slot_";
    public const string KEY_PLAYER = "Player";
    public const string KEY_SLOT_NEW = "Slot_New_";
    public const string KEY_CLIENT_SLOTS = "MySlots";
    public const string KEY_MODE = "Mode";
    public const string KEY_DIFFICULT = "Difficult";
    public const string KEY_FRIENDLY_FIRE = "FriendlyFire";
    public const string KEY_DIALOG = "Dialog";
    public const string KEY_LEVEL = "Level";
    public const string KEY_PASSWORD = "Password";
    public const string KEY_NEXT_LEVEL = "NextLevel";
    public const string KEY_LAST_LEVEL_UNLOCK = "LastLevelUnlock";
    public const string KEY_LEVEL_EX1_UNLOCKED = "LevelEX1Unlocked";
    public const string KEY_LEVEL_EX2_UNLOCKED = "LevelEX2Unlocked";
    public const string KEY_ONLINE_SERVICE = "OnlineService";

    /// <summary>
    /// Only the first delegate passed to a connect method is kept; msg carries a reason on some
    /// failures.
    /// </summary>
    public delegate void JoinedOrFailedToConnect(bool success, string msg = null);

    public static List<string> localFriendsList = new List<string>();
    public static string friendToFind = string.Empty;

    /// <summary>
    /// Starts as true; most room callbacks below act only when this is false, i.e. in custom
    /// (named) rooms.
    /// </summary>
    private static bool quickMatch = true;
    public static bool IsQuickMatch
    {
        get
        {
            return quickMatch;
        }
        set
        {
            quickMatch = value;
        }
    }

    /// <summary>
    /// The setter keeps the serialized field and Photon's message dispatch in step, so false pauses
    /// incoming network messages.
    /// </summary>
    public bool ReceiveMessageQueue
    {
        get
        { 
            return receiveMessageQueue;
        }
        set
        { 
            receiveMessageQueue = value;
            PhotonNetwork.isMessageQueueRunning = value;
        }
    }

    /// <summary>
    /// Progress of TryAllocateNewSlot; the order matters because the code compares states with &gt;
    /// and &lt;. Init holds only until the first allocation, after which the state rests at Done.
    /// </summary>
    public enum AllocateSlotState
    {
        Init,
        Start,
        Processing,
        Done
    }

    AllocateSlotState m_slotState;

    /// <summary>
    /// Assigned in Awake, so the most recent PhotonManager to wake is the one returned.
    /// </summary>
    public static PhotonManager instance;

    public static string playerName;

    /// <summary>
    /// One pending result for a connect call; each call that passes a callback replaces it, and the
    /// connect, failure and join callbacks invoke it once and set it to null.
    /// </summary>
    private static JoinedOrFailedToConnect storedCallback;

    /// <summary>
    /// Static hooks that stay null until subscribed; each raise below is guarded by a null check.
    /// </summary>
    public static Action<string, ErrorType> OnRoomErrorMsg;
    public static Action<string, ErrorType, Platform.IPlatformInput> OnRoomCreatedJoinedFailedEvent;
    public static Action<Hashtable> OnRoomPropertiesChangedEvent;
    public static Action OnLeftRoomSucessfulEvent;
    public static Action<PhotonPlayer, Hashtable> OnPlayerPropertiesChangedEvent;
    public static Action<PhotonPlayer, Hashtable> OnPlayerDisconnectEvent;
    public static Action<PhotonPlayer> OnMasterClientSwitchedEvent;
    public static Action OnRoomCreatedSuccessfulEvent;
    public static Action<DisconnectCause> OnPlayerConnectionFailEvent;
    public static Action<string> OnAuthenticationFailedEvent;
    public static Action OnPlayerJoinedLobby;

    public enum ErrorType
    {
        None,
        Generic,
        RoomFull,
        RoomNameEmpty,
        RoomNameAlreadyUsed,
        RoomNameInvalid,
        PasswordIncorrect,
        MaxUser,
        Internet,
        EnteringRoom,
        ServerMaintenance
    }

    /// <summary>
    /// Found in Start and looked up again in TryAllocateNewSlot if still null.
    /// </summary>
    private NetworkEventManager m_networkEventManager;

    [SerializeField]
    private bool receiveMessageQueue = false;
    /// <summary>
    /// Set by CreateOrJoinToRoom and cleared by the quick-match connects; used in the create-failed
    /// message.
    /// </summary>
    private static string customRoomName;

    public static PhotonManager GetInstance()
    {
        return instance;
    }

    
    private void Awake()
    {
        instance = this;

        m_slotState = AllocateSlotState.Init;

        // Outside a room, turns off Photon's automatic removal of a leaving player's objects.
        if (PhotonNetwork.room == null && PhotonNetwork.autoCleanUpPlayerObjects)
        {
            PhotonNetwork.autoCleanUpPlayerObjects = false;
        }

        // When this component wakes inside an online room, the serialized flag decides whether
        // messages flow; false holds them until ReceiveMessageQueue or
        // PhotonPlay.StartNetworkTraffic turns the queue back on.
        if (PhotonNetwork.room != null && !PhotonNetwork.offlineMode)
            PhotonNetwork.isMessageQueueRunning = receiveMessageQueue;
    }


    private void Start()
    {
        m_networkEventManager = FindObjectOfType<NetworkEventManager>();

        // Fills the friend list with "plr0" to "plr9"; these are the names that FindFriends
        // queries in OnJoinedLobby.
        string[] strList = new string[10];
        for (int i = 0; i < strList.Length; i++)
        {
            strList[i] = "plr"+i;
        }
        SetFriendsList(strList);
    }

    /// <summary>
    /// https://doc.photonengine.com/en/pun/current/gameplay/matchmaking-and-lobby
    /// </summary>
    /// <param name="callback"></param>
    public static void ConnectToAnyRoom(params JoinedOrFailedToConnect[] callback)
    {
        // Clearing friend and room name lets OnReceivedRoomListUpdate choose the room once the
        // lobby lists rooms.
        friendToFind = string.Empty;
        IsQuickMatch = true;
        customRoomName = null;
        TryConnectOnServer(callback);
    }

    public static void Connect(params JoinedOrFailedToConnect[] callback)
    {
        // Iniciando a máquina de estados de conexão com Photon
        friendToFind = string.Empty;
        // With quick match off, no room is picked automatically; the caller goes on with
        // CreateOrJoinToRoom once connected.
        IsQuickMatch = false;
        TryConnectOnServer(callback);
    }

    public static void ConnectToFriendRoom(string friendID, params JoinedOrFailedToConnect[] callback)
    {
        if (string.IsNullOrEmpty(friendID))
        {
            Debug.LogError("nome do amigo não pode ser nulo");
            if (callback != null && callback.Length > 0 && callback[0] != null)
            {
                callback[0].Invoke(false);
            }
        }

        // A non-empty friend name makes OnJoinedLobby call FindFriends, which leads to
        // OnUpdatedFriendList.
        friendToFind = friendID;
        IsQuickMatch = true;
        customRoomName = null;
        TryConnectOnServer(callback);
    }
    private static void TryConnectOnServer(params JoinedOrFailedToConnect[] callback)
    {
        // A new connection starts only from Disconnected; otherwise the first callback is stored
        // and answered at once with false and a message.
        if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            Debug.LogWarning("Conexão ao servidor em andamento ou já conectado, aguarde o callback. Função abortada");
            if (callback != null && callback.Length > 0)
            {
                storedCallback = callback[0];
                storedCallback.Invoke(false, "Conexão ao servidor em andamento ou já conectado");
            }
            return;
        }

        // The region saved in the player's preferences is applied before each connect.
        CloudRegionCode savedRegion = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().OnlineServerRegion;
        PhotonNetwork.PhotonServerSettings.PreferredRegion = savedRegion ;

        string tkt = string.Empty;
        string publisherID = string.Empty;
        string steamid = string.Empty;

        tkt = SteamAPI.GetTicket();
        publisherID = "YOUR_STEAM_APP_ID";
        steamid = SteamAPI.GetSteamID().ToString();

        // Inserindo dados de vaidação extra do Steam:
        AuthenticationValues authValues = new AuthenticationValues();
        authValues.AuthType = CustomAuthenticationType.Custom;
        authValues.AddAuthParameter("_ctyzxc_hg1",tkt);
        authValues.AddAuthParameter("appId",publisherID);
        authValues.AddAuthParameter("version","1.0");
        authValues.AddAuthParameter("steamId", steamid);
        PhotonNetwork.AuthValues = authValues;
                        
        // Connects asynchronously with game version "1.0"; clients with a different version string
        // are kept apart by Photon.
        PhotonNetwork.ConnectUsingSettings("1.0"); // Photon API

        // Stored so that OnConnectedToPhoton, OnFailedToConnectToPhoton, OnConnectionFail or
        // OnJoinedRoom can answer it later.
        if (callback != null && callback.Length > 0)
        {
            storedCallback = callback[0];
        }
    }

    /// <summary>
    /// Adds entries to the room's custom property table it reads and sends the whole table back;
    /// returns the slot index 0–3, or ERROR_JOINING_ROOM_FULL. With no NumPlayers entry the caller
    /// is the first player: count 1, slot 0.
    /// </summary>
    private int AllocateNewSlot(ref int numPlayers, int playerId = 1)
    {
        Hashtable roomProperties = PhotonNetwork.room.customProperties;

        int index = 0;
        if (!roomProperties.ContainsKey(KEY_NUM_PLAYERS))
        {
            numPlayers = 1;
            roomProperties.Add(KEY_NUM_PLAYERS, numPlayers);
        }
        else
        {
            numPlayers = (int)roomProperties[KEY_NUM_PLAYERS];
            // The stored count alone can reject the join once it reaches 4.
            if (numPlayers >= 4)
            {
                return ERROR_JOINING_ROOM_FULL;
            }

            // index advances with i, so after a break it names the first free slot; with no break
            // it ends at 4. Example: Slot_0 "3;1", Slot_1 "7;0" gives index 1, and NumPlayers goes
            // from 2 to 3.
            for (int i = 0; i < 4; i++, index++)
            {
                string slotKey = KEY_PLAYER_SLOT + i;
                if (!roomProperties.ContainsKey(slotKey))
                {
                    break;
                }

                // The second field is the used flag; a value that does not parse leaves slotUsed
                // at 0, so that slot counts as free.
                string[] slotData = ((string)roomProperties[slotKey]).Split(';');
                int slotUsed = 0;
                int.TryParse(slotData[1], out slotUsed);
                if (slotUsed == 0)
                {
                    break;
                }
            }

            // All four slot keys are in use even though the count is below 4.
            if (index >= 4)
            { 
                return ERROR_JOINING_ROOM_FULL;
            }
            numPlayers++;
            roomProperties[KEY_NUM_PLAYERS] = numPlayers;
        }

        StringBuilder str = new StringBuilder();
        // The new value marks the slot used, e.g. playerId 5 gives "5;1".
        str.Append(playerId).Append(";").Append(1);
        string key = KEY_PLAYER_SLOT + index;
        if (roomProperties.ContainsKey(key))
            roomProperties[key] = str.ToString();
        else
            roomProperties.Add(key, str.ToString());

        PhotonNetwork.room.SetCustomProperties(roomProperties);

        return index;
    }

    /// <summary>
    /// Runs as a coroutine on the master client only. It serializes slot allocation and always
    /// answers the requesting player, with either a slot index or the negative FULL code.
    /// </summary>
    public IEnumerator TryAllocateNewSlot(PhotonPlayer player, int playerId = -1)
    {
        if (!PhotonNetwork.isMasterClient) yield break;
        Debug.Log("TryAllocateNewSlot");

        // While an earlier allocation is in Start or Processing, waits in steps of 0.3 s until it
        // reaches Done.
        if (m_slotState > AllocateSlotState.Init)
        {
            while (m_slotState < AllocateSlotState.Done)
            {
                Debug.Log("Ja existe uma operacao sendo executada, aguardando finalizar...");
                yield return new WaitForSeconds(0.3f);
            }
        }
        m_slotState = AllocateSlotState.Start;

        Hashtable roomProperties = PhotonNetwork.room.customProperties;

        // 0 when the room has no count yet; AllocateNewSlot overwrites it through ref.
        int numPlayersInThisRoom = roomProperties.ContainsKey(KEY_NUM_PLAYERS) ? (int)roomProperties[KEY_NUM_PLAYERS] : 0;

        int slot = 0;

        m_slotState = AllocateSlotState.Processing;
        {
            // playerId defaults to -1 here, so a call passing only the player writes "-1;1" into
            // the slot.
            slot = AllocateNewSlot(ref numPlayersInThisRoom, playerId);
        }
        if (m_networkEventManager == null)
            m_networkEventManager = FindObjectOfType<NetworkEventManager>();

        // The response is sent even on failure, and then the slot number is the negative error
        // code.
        m_networkEventManager.RPCSendPlayerSlotResponse(slot, player.ID);
        if (slot >= 0)
        {
            // SlotReserved maps the slot index to the Photon player ID only when allocation
            // succeeded.
            m_networkEventManager.SlotReserved[slot] = player.ID;
        }
        // Done releases any coroutine waiting in the loop above.
        m_slotState = AllocateSlotState.Done;
    }

    /// <summary>
    /// Needs ConnectionState.Connected and a non-empty name; each early exit reports through
    /// OnRoomCreatedJoinedFailedEvent along with aInput.
    /// </summary>
    public static void CreateOrJoinToRoom(string roomName, bool create, int playerId = 0, Platform.IPlatformInput aInput = null, Hashtable customProperties = null)
    {
        if (PhotonNetwork.connectionState != ConnectionState.Connected)
        {
            if (OnRoomCreatedJoinedFailedEvent != null)
            {
                OnRoomCreatedJoinedFailedEvent("Conexão com servidor ainda nao estabelecida, aguarde o callback. Função abortada", ErrorType.Generic, aInput);
            }
            return;
        }

        if (string.IsNullOrEmpty(roomName))
        {
            if (OnRoomCreatedJoinedFailedEvent != null)
            {
                OnRoomCreatedJoinedFailedEvent("Nome da sala nao informado", ErrorType.RoomNameEmpty, aInput);
            }
            return;
        }

        customRoomName = roomName;

        // Outside a room this creates or joins by name; inside a room it only asks for a slot for
        // the local player.
        if (PhotonNetwork.room == null)
        {
            if (create)
            {

                // Quais variáveis queremos acessar fora de uma sala?
                // Mínimo de variáveis acessíveis
                HashSet<string> exposeProperties = new HashSet<string>();

                // Custom rooms are open, listed in the lobby and capped at 4 players.
                RoomOptions roomOptions = new RoomOptions();
                roomOptions.IsOpen = true;
                roomOptions.IsVisible = true;
                roomOptions.MaxPlayers = 4;

                // NumPlayers and OnlineService are always visible in the lobby. When initial
                // properties are given, their keys, Slot_0 to Slot_3 and Level are also exposed,
                // and they become the room's starting properties.
                exposeProperties.Add(KEY_NUM_PLAYERS);
                exposeProperties.Add(KEY_ONLINE_SERVICE);
                if (customProperties != null)
                {
                    foreach (DictionaryEntry customProp in customProperties)
                    {
                        exposeProperties.Add((string)customProp.Key);
                    }

                    for (int i = 0; i < 4; i++)
                    {
                        exposeProperties.Add(KEY_PLAYER_SLOT + i);
                    }
                    exposeProperties.Add(KEY_LEVEL);
                    roomOptions.CustomRoomProperties = customProperties;
                }

                roomOptions.CustomRoomPropertiesForLobby = exposeProperties.ToArray<string>();
                PhotonNetwork.CreateRoom(customRoomName, roomOptions, TypedLobby.Default);
            }
            else
            {
                // A failed join arrives in OnPhotonJoinRoomFailed.
                PhotonNetwork.JoinRoom(customRoomName);
            }
        }
        else
        {

            if (NetworkEventManager.GetInstance() != null)
            {
                // The slot request goes through NetworkEventManager; when no instance is found,
                // nothing is sent.
                NetworkEventManager.GetInstance().RPCSendPlayerSlotRequest(PhotonNetwork.player.ID);
            }
        }
    }

    public static void SetFriendsList(string[] list)
    {
        // Replaces the whole list rather than adding to it.
        localFriendsList.Clear();
        localFriendsList.AddRange(list);
    }

    public static void PlayInOfflineMode(params JoinedOrFailedToConnect[] callback)
    {
        // The callback is stored for OnJoinedRoom, which fires once the offline room exists.
        if (callback != null && callback.Length > 0)
        {
            storedCallback = callback[0];
        }

        if (PhotonNetwork.connectionState == ConnectionState.Connected || PhotonNetwork.connectionState == ConnectionState.Connecting)
        {
            Debug.LogWarning("O jogo estava conectado ao Photon, verificar o callback OnDisconnectedFromPhoton ou executar o PhotonNetwork.Disconnect().");
            // Drops a live or pending connection before switching to offline mode.
            PhotonNetwork.Disconnect();
        }

        // OnConnectedToMaster creates "offline_room" when it runs in offline mode.
        PhotonNetwork.offlineMode = true;

    }

    public static void PlayInOnlineMode()
    {
        PhotonNetwork.offlineMode = false;
    }

    /// <summary>
    /// Claims a character for a slot in the room's "slotN" properties. It returns false if any slot
    /// already holds that character, and true once the change is sent.
    /// </summary>
    public static bool ChooseCharater(int slot, int characaterIdx)
    {
        if (PhotonNetwork.room == null)
        {
            Debug.LogWarning("É necessário estar numa sala.");
            return false;
        }

        Hashtable originalCustomProperties = CreateOrGetRoomCustomProperties();

        // Verifica se o character já foi selecionado
        Hashtable room = new Hashtable();
        // A separate copy is edited so the original table can serve as the expected values below.
        foreach (DictionaryEntry p in originalCustomProperties)
        {
            room.Add(p.Key, p.Value);
        }

        int selectedChar;
        // Fails if any of the four "slotN" entries already holds this character; each entry that
        // exists must parse as an int.
        for (int i = 0; i < 4; i++)
        {
            if (room["slot" + i.ToString()] == null) continue;
            selectedChar = int.Parse(room["slot" + i.ToString()].ToString());
            if (object.Equals(characaterIdx, selectedChar))
            {
                return false;
            }
        }

        // Example: slot 2, character 3 sets "slot2" to "3".
        room["slot" + slot.ToString()] = characaterIdx.ToString();
        // Passing the old properties as expected values makes Photon apply the change only if the
        // room still matches them, so two players cannot claim the same character at once; the
        // server can still reject it after this returns true.
        PhotonNetwork.room.SetCustomProperties(room, originalCustomProperties);

        return true;
    }

    /// <summary>
    /// Returns the existing properties when there are any. A room with none gets "slot0" to "slot3"
    /// set to "-1", which means free. These keys are separate from the "Slot_N" allocation keys.
    /// </summary>
    public static Hashtable CreateOrGetRoomCustomProperties()
    {
        if (PhotonNetwork.room.customProperties.Count > 0)
        {
            return PhotonNetwork.room.customProperties;
        }

        Hashtable roomProperties = new Hashtable();
        for (int i = 0; i < 4; i++)
        {
            roomProperties.Add("slot" + i.ToString(), "-1");
        }
        PhotonNetwork.room.SetCustomProperties(roomProperties);

        return PhotonNetwork.room.customProperties;
    }

    /// <summary>
    /// The connect callback is answered here on reaching the server, so OnJoinedRoom answers only a
    /// callback still stored at that point.
    /// </summary>
    public void OnConnectedToPhoton()
    {
        if (storedCallback != null)
        {
            storedCallback.Invoke(true);
            storedCallback = null;
        }

    }

    public void OnLeftRoom()
    {
        // Listeners hear about leaving only for custom rooms.
        if (!IsQuickMatch)
        {
            if (OnLeftRoomSucessfulEvent != null)
            {
                OnLeftRoomSucessfulEvent();
            }
        }
    }

    public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (OnMasterClientSwitchedEvent != null)
        {
            OnMasterClientSwitchedEvent(newMasterClient);
        }
    }

    /// <summary>
    /// Any create failure is reported as a name clash, naming customRoomName; quick match reports
    /// nothing.
    /// </summary>
    public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        if (!IsQuickMatch)
        {
            if (OnRoomCreatedJoinedFailedEvent != null)
            {
                OnRoomCreatedJoinedFailedEvent("Já existe uma sala com nome " + customRoomName + ". Por favor, escolha outro.", ErrorType.RoomNameAlreadyUsed, null);
            }
        }
    }

    public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
    }

    /// <summary>
    /// In custom online rooms, the creator first allocates its own slot (written as "-1;1", because
    /// no playerId is passed) and then raises the success event; the offline room skips both.
    /// </summary>
    public void OnCreatedRoom()
    {
        if (!IsQuickMatch)
        {
            if (!PhotonNetwork.offlineMode)
            {
                StartCoroutine(TryAllocateNewSlot(PhotonNetwork.player));
                if (OnRoomCreatedSuccessfulEvent != null)
                {
                    OnRoomCreatedSuccessfulEvent();
                }
            }
        }
    }

    public void OnJoinedLobby()
    {
        // A missing name gets a random one from "player0" to "player8", since Random.Range with
        // ints excludes the maximum.
        if (string.IsNullOrEmpty(playerName))
        {
            playerName = "player"+ UnityEngine.Random.Range(0,9);
        }
        PhotonNetwork.player.name = playerName;

        // With a friend to find, the flow continues in OnUpdatedFriendList; otherwise quick match
        // waits for OnReceivedRoomListUpdate.
        if (!string.IsNullOrEmpty(friendToFind))
        {
            PhotonNetwork.FindFriends(localFriendsList.ToArray<string>());
        }
        else
        {
            if (OnPlayerJoinedLobby != null)
            {
                OnPlayerJoinedLobby();
            }
        }

    }

    public void OnLeftLobby()
    {

    }



    /// <summary>
    /// The connect callback gets false and a message asking the user to check their connection.
    /// </summary>
    public void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        if (storedCallback != null)
        {
            storedCallback.Invoke(false, "Falha ao conectar ao servidor.\nVerifique sua conexão com a internet.");
            storedCallback = null;
        }
    }

    /// <summary>
    /// Answers any stored callback with false, then passes the cause to listeners.
    /// </summary>
    public void OnConnectionFail(DisconnectCause cause)
    {
        Debug.Log("OnConnectionFail");
        if (storedCallback != null)
        {
            storedCallback.Invoke(false);
            storedCallback = null;
        }
        if (OnPlayerConnectionFailEvent != null)
        {
            OnPlayerConnectionFailEvent(cause);
        }
    }

    public void OnDisconnectedFromPhoton()
    {
        Debug.Log("OnDisconnectedFromPhoton");
    }

    public void OnPhotonInstantiate(PhotonMessageInfo info)
    {

    }

    /// <summary>
    /// Only acts for quick match without a friend. It joins the first listed room with fewer than 4
    /// players, e.g. counts 4 and 2 join the second. With no such room it creates a 4-player room,
    /// with a null name for the server to assign.
    /// </summary>
    public void OnReceivedRoomListUpdate()
    {
        if (IsQuickMatch && string.IsNullOrEmpty(friendToFind))
        {
            RoomInfo[] rooms = PhotonNetwork.GetRoomList();

            if (rooms.Length > 0)
            {
                foreach (RoomInfo room in PhotonNetwork.GetRoomList())
                {
                    if (room.playerCount < 4)
                    {
                        PhotonNetwork.JoinRoom(room.name);
                        return;
                    }
                }
            }

            RoomOptions roomOptions = new RoomOptions();
            roomOptions.maxPlayers = 4;
            roomOptions.isOpen = true;
            roomOptions.isVisible = true;
            PhotonNetwork.CreateRoom(null, roomOptions, null);
        }
    }

    public void OnJoinedRoom()
    {
        if (storedCallback != null)
        {
            storedCallback.Invoke(true);
            storedCallback = null;
        }

    }

    /// <summary>
    /// In custom online rooms the master asks NetworkEventManager for a slot for each new player;
    /// quick-match rooms skip slot allocation.
    /// </summary>
    public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        //Quando entrar numa sala que aguarda coop, Photon realiza uma conexao dos jogadores antes de chamar
        //o método OnJoinedRoom de cada jogador. O server manda esta chamada apenas ao master da sala.

        if (!IsQuickMatch)
        {
            if (PhotonNetwork.isMasterClient)
            {
                if (!PhotonNetwork.offlineMode)
                {
                    NetworkEventManager.GetInstance().RPCSendPlayerSlotRequest(newPlayer.ID);
                }
            }
        }
    }


    public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        Debug.Log("OnPhotonPlayerDisconnected");
        if (OnPlayerDisconnectEvent != null)
        {
            // Forwards the player with its last known custom properties.
            OnPlayerDisconnectEvent(otherPlayer, otherPlayer.customProperties);
        }
    }

    public void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {

    }

    public void OnConnectedToMaster()
    {
        // Online, nothing happens here; the room is entered from the lobby flow or from
        // CreateOrJoinToRoom.
        if (PhotonNetwork.offlineMode)
        {
            PhotonNetwork.CreateRoom("offline_room");
        }

    }

    public void OnPhotonMaxCccuReached()
    {
        if (OnRoomErrorMsg != null)
        {
            // Reports that the server's concurrent user limit was reached.
            OnRoomErrorMsg("Número máximo de usuários\nfoi atingido.\nPor favor, tente mais tarde.", ErrorType.MaxUser);
        }
    }

    public void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        if (!IsQuickMatch)
        {
            if (OnRoomPropertiesChangedEvent != null)
            {
                // Forwards only the changed keys, and only for custom rooms.
                OnRoomPropertiesChangedEvent(propertiesThatChanged);
            }
        }
    }

    public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        if (!IsQuickMatch)
        {
            // Photon passes the player at index 0 and the changed properties at index 1.
            PhotonPlayer player = (PhotonPlayer)playerAndUpdatedProps[0];
            Hashtable currentProps = player.customProperties;
            Hashtable updatedProps = (Hashtable)playerAndUpdatedProps[1];

            // flag de verificação de update de propriedades do player
            if (currentProps.ContainsKey(KEY_NUM_PLAYERS_UPDATE))
            {
                // Example: flag 3 sets NumPlayers to 3; the flag is set to null before the whole
                // table is sent back, so each count is applied once.
                int numActivePlayers = (int)currentProps[KEY_NUM_PLAYERS_UPDATE];
                if (currentProps.ContainsKey(KEY_NUM_PLAYERS))
                {
                    currentProps[KEY_NUM_PLAYERS] = numActivePlayers;
                }
                else
                {
                    currentProps.Add(KEY_NUM_PLAYERS, numActivePlayers);
                }
                currentProps[KEY_NUM_PLAYERS_UPDATE] = null;
                player.SetCustomProperties(currentProps);
            }
            else if (OnPlayerPropertiesChangedEvent != null)
            {
                // Changes without the flag reach listeners with only the updated keys.
                OnPlayerPropertiesChangedEvent(player, updatedProps);
            }
        }
    }

    public void OnUpdatedFriendList()
    {
        // Joins the room of the first entry whose name matches friendToFind and that is in a room.
        foreach (FriendInfo info in PhotonNetwork.Friends)
        {
            if (info.Name == friendToFind && !string.IsNullOrEmpty(info.Room))
            {
                PhotonNetwork.JoinRoom(info.Room);
                return;
            }
        }

        // Friend not found: quick match as without a friend.
        friendToFind = string.Empty;
        // friendToFind is now empty and IsQuickMatch is still true from ConnectToFriendRoom, so
        // this runs the quick-match branch on the current room list.
        OnReceivedRoomListUpdate();
    }

    public void OnCustomAuthenticationFailed(string debugMessage)
    {
        // Passes Photon's debug text for a rejected custom authentication to listeners.
        if (OnAuthenticationFailedEvent != null)
        {
            OnAuthenticationFailedEvent(debugMessage);
        }
    }

    /// <summary>
    /// Empty bodies satisfy IPunCallbacks; these events need no handling here.
    /// </summary>
    public void OnCustomAuthenticationResponse(Dictionary<string, object> data)
    {
    }

    public void OnWebRpcResponse(OperationResponse response)
    {
    }

    public void OnOwnershipRequest(object[] viewAndPlayer)
    {
    }

    public void OnLobbyStatisticsUpdate()
    {
    }
}
