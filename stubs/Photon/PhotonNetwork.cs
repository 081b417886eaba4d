// Stand-in for Photon PUN's PhotonNetwork: the static face of the networking. Offline mode runs a
// local room with this client as master; online mode talks to an in-process game server for this one
// client (PunServer): connect, lobby and room list, create/join/leave, properties, RPCs,
// PhotonNetwork.Instantiate/Destroy and LoadLevel.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    public const string versionPUN = "1.80-standin";
    public const int MAX_VIEW_IDS = 1000;

    public static bool autoJoinLobby = true;
    public static bool automaticallySyncScene;
    public static bool InstantiateInRoomOnly = true;
    public static bool UseRpcMonoBehaviourCache;
    public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;
    public static float precisionForVectorSynchronization = 0.000099f;
    public static float precisionForQuaternionSynchronization = 1.0f;
    public static float precisionForFloatSynchronization = 0.01f;
    public static ServerSettings PhotonServerSettings = new ServerSettings();
    public static AuthenticationValues AuthValues;
    public static List<FriendInfo> Friends;
    public static TypedLobby lobby = TypedLobby.Default;
    public static int maxConnections;

    private static bool autoCleanUpPlayerObjectsField = true;
    private static bool isMessageQueueRunningField = true;
    private static int sendRateField = 20;
    private static int sendRateOnSerializeField = 10;
    private static string playerNameField = "";

    /// <summary>
    /// True runs without a server: the client counts as connected and OnConnectedToMaster is sent at
    /// once; rooms are local, this client is always master, every view is its own.
    /// </summary>
    public static bool offlineMode
    {
        get { return PunServer.offline; }
        set { PunServer.SetOfflineMode(value); }
    }

    public static bool connected { get { return PunServer.IsConnected(); } }
    public static bool connecting { get { return !PunServer.offline && (PunServer.state == ClientState.ConnectingToMasterserver || PunServer.state == ClientState.Authenticating); } }
    public static bool connectedAndReady { get { return PunServer.offline || PunServer.ReadyForOperations(); } }
    public static ConnectionState connectionState { get { return PunServer.GetConnectionState(); } }
    public static ClientState connectionStateDetailed { get { return PunServer.offline ? (PunServer.currentRoom != null ? ClientState.Joined : ClientState.ConnectedToMaster) : PunServer.state; } }
    public static ServerConnection Server { get { return PunServer.currentRoom != null ? ServerConnection.GameServer : ServerConnection.MasterServer; } }
    public static CloudRegionCode CloudRegion { get; internal set; }
    public static string gameVersion { get; set; }

    /// <summary>The room this client is in, or null.</summary>
    public static Room room { get { return PunServer.offline || PunServer.state == ClientState.Joined || PunServer.state == ClientState.Leaving ? PunServer.currentRoom : null; } }
    public static bool inRoom { get { return room != null; } }
    public static bool insideLobby { get { return !PunServer.offline && PunServer.inLobby; } }

    /// <summary>This client's player.</summary>
    public static PhotonPlayer player { get { return PunServer.localPlayer; } }

    public static string playerName
    {
        get { return playerNameField; }
        set { PunServer.localPlayer.name = value; }
    }

    internal static void SetPlayerNameInternal(string value) { playerNameField = value ?? ""; }

    /// <summary>The master client: offline the local player; online the room's master, null outside a room.</summary>
    public static PhotonPlayer masterClient
    {
        get
        {
            if (PunServer.offline) return PunServer.localPlayer;
            Room r = room;
            return r == null ? null : PunServer.FindPlayer(r.masterClientIdField);
        }
    }

    public static bool isMasterClient
    {
        get
        {
            if (PunServer.offline) return true;
            Room r = room;
            return r != null && r.masterClientIdField == PunServer.localPlayer.ID;
        }
    }

    public static bool isNonMasterClientInRoom { get { return !isMasterClient && room != null; } }

    /// <summary>All players of the room ordered by ID (outside a room: only the local player).</summary>
    public static PhotonPlayer[] playerList
    {
        get
        {
            Room r = room;
            if (r == null) return new PhotonPlayer[] { PunServer.localPlayer };
            List<PhotonPlayer> list = new List<PhotonPlayer>(r.players);
            list.Sort((a, b) => a.ID.CompareTo(b.ID));
            return list.ToArray();
        }
    }

    /// <summary>The other players of the room ordered by ID.</summary>
    public static PhotonPlayer[] otherPlayers
    {
        get
        {
            Room r = room;
            if (r == null) return new PhotonPlayer[0];
            List<PhotonPlayer> list = new List<PhotonPlayer>();
            foreach (PhotonPlayer p in r.players) if (!p.isLocal) list.Add(p);
            list.Sort((a, b) => a.ID.CompareTo(b.ID));
            return list.ToArray();
        }
    }

    public static int countOfPlayersOnMaster { get { return PunServer.offline || !connected || room != null ? 0 : 1; } }
    public static int countOfPlayersInRooms { get { return PunServer.CountPlayersInRooms(); } }
    public static int countOfPlayers { get { return countOfPlayersInRooms + countOfPlayersOnMaster; } }
    public static int countOfRooms { get { return PunServer.CountRooms(); } }

    public static bool autoCleanUpPlayerObjects
    {
        get { return autoCleanUpPlayerObjectsField; }
        set
        {
            if (room != null) Debug.LogError("Setting autoCleanUpPlayerObjects while in a room is not supported.");
            else autoCleanUpPlayerObjectsField = value;
        }
    }

    /// <summary>False holds the queued server messages (callbacks, RPCs via server) until it is true again.</summary>
    public static bool isMessageQueueRunning
    {
        get { return isMessageQueueRunningField; }
        set { isMessageQueueRunningField = value; }
    }

    public static int sendRate
    {
        get { return sendRateField; }
        set { sendRateField = value; if (sendRateOnSerializeField > value) sendRateOnSerializeField = value; }
    }

    public static int sendRateOnSerialize
    {
        get { return sendRateOnSerializeField; }
        set { sendRateOnSerializeField = value > sendRateField ? sendRateField : value; }
    }

    /// <summary>Network time in seconds (offline: Time.time).</summary>
    public static double time { get { return PunServer.GetTime(); } }

    /// <summary>Network time in milliseconds.</summary>
    public static int ServerTimestamp { get { return (int)(uint)(long)(PunServer.GetTime() * 1000.0); } }

    /// <summary>Round-trip time to the server in milliseconds; the server runs in this process.</summary>
    public static int GetPing() { return 0; }

    public static bool ConnectUsingSettings(string gameVersion) { return PunServer.Connect(gameVersion, PhotonServerSettings.PreferredRegion); }

    public static bool ConnectToBestCloudServer(string gameVersion) { return PunServer.Connect(gameVersion, PhotonServerSettings.PreferredRegion); }

    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion) { return PunServer.Connect(gameVersion, region); }

    public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion) { return PunServer.Connect(gameVersion, PhotonServerSettings.PreferredRegion); }

    /// <summary>Leaves room and server; OnDisconnectedFromPhoton follows (offline: at once).</summary>
    public static void Disconnect() { PunServer.Disconnect(); }

    public static bool JoinLobby() { return PunServer.JoinLobby(null); }
    public static bool JoinLobby(TypedLobby typedLobby) { return PunServer.JoinLobby(typedLobby); }
    public static bool LeaveLobby() { return PunServer.LeaveLobby(); }

    /// <summary>The lobby's listing of visible rooms (empty outside the lobby).</summary>
    public static RoomInfo[] GetRoomList() { return PunServer.GetRoomList(); }

    public static bool CreateRoom(string roomName) { return PunServer.CreateRoom(roomName, null, false); }
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return PunServer.CreateRoom(roomName, roomOptions, false); }
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers) { return PunServer.CreateRoom(roomName, roomOptions, false); }

    public static bool JoinRoom(string roomName) { return PunServer.JoinRoom(roomName); }
    public static bool JoinRoom(string roomName, string[] expectedUsers) { return PunServer.JoinRoom(roomName); }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return PunServer.CreateRoom(roomName, roomOptions, true); }
    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers) { return PunServer.CreateRoom(roomName, roomOptions, true); }

    public static bool JoinRandomRoom() { return PunServer.JoinRandomRoom(null, 0); }
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers) { return PunServer.JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers); }
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        return PunServer.JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers);
    }

    public static bool LeaveRoom() { return PunServer.LeaveRoom(); }
    public static bool LeaveRoom(bool becomeInactive) { return PunServer.LeaveRoom(); }

    /// <summary>Looks up which of these player names are online and in which room; then OnUpdatedFriendList.</summary>
    public static bool FindFriends(string[] friendsToFind) { return PunServer.FindFriends(friendsToFind); }

    /// <summary>
    /// Loads the prefab from Resources and instantiates it for this client: every PhotonView on it
    /// (one is added if there is none) gets a fresh viewID owned by the local player. Only in a room.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return PunServer.Instantiate(prefabName, position, rotation, group, null, false);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        return PunServer.Instantiate(prefabName, position, rotation, group, data, false);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        return PunServer.Instantiate(prefabName, position, rotation, group, data, true);
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView == null)
        {
            Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
            return;
        }
        PunServer.DestroyNetworked(targetView.gameObject);
    }

    public static void Destroy(GameObject targetGo)
    {
        PunServer.DestroyNetworked(targetGo);
    }

    /// <summary>A fresh viewID owned by the local player.</summary>
    public static int AllocateViewID() { return PunServer.AllocateViewID(player.ID); }

    public static int AllocateSceneViewID() { return PunServer.AllocateViewID(0); }

    public static void UnAllocateViewID(int viewID) { }

    /// <summary>
    /// Loads the scene through the engine. As in PUN, the message queue is paused until the scene is
    /// loaded (resumed on the next frame).
    /// </summary>
    public static void LoadLevel(string levelName) { PunServer.LoadLevel(levelName, -1); }

    public static void LoadLevel(int levelNumber) { PunServer.LoadLevel(null, levelNumber); }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer) { return PunServer.SetMasterClient(masterClientPlayer); }

    public static void SetPlayerCustomProperties(Hashtable customProperties)
    {
        if (customProperties == null) customProperties = new Hashtable();
        player.SetCustomProperties(customProperties);
    }

    public static void SendOutgoingCommands() { }

    public static void FetchServerTimestamp() { }
}
