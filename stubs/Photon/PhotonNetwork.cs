// Stand-in for Photon PUN's PhotonNetwork: the static face of the networking. Offline mode runs a
// local room with this client as master; online mode talks to an in-process game server for this one
// client (PunServer): connect, lobby and room list, create/join/leave, properties, RPCs,
// PhotonNetwork.Instantiate/Destroy and LoadLevel.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    public const int MAX_VIEW_IDS = 1000;

    public static ServerSettings PhotonServerSettings = new ServerSettings();
    public static AuthenticationValues AuthValues;
    public static List<FriendInfo> Friends;

    private static bool autoCleanUpPlayerObjectsField = true;
    private static bool isMessageQueueRunningField = true;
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
    public static ConnectionState connectionState { get { return PunServer.GetConnectionState(); } }
    public static ClientState connectionStateDetailed { get { return PunServer.offline ? (PunServer.currentRoom != null ? ClientState.Joined : ClientState.ConnectedToMaster) : PunServer.state; } }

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

    /// <summary>Players in the server's rooms plus this client when it is on the master server.</summary>
    public static int countOfPlayers { get { return PunServer.CountPlayersInRooms() + (PunServer.offline || !connected || room != null ? 0 : 1); } }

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

    /// <summary>Round-trip time to the server in milliseconds; the server runs in this process.</summary>
    public static int GetPing() { return 0; }

    public static bool ConnectUsingSettings(string gameVersion) { return PunServer.Connect(); }

    /// <summary>Leaves room and server; OnDisconnectedFromPhoton follows (offline: at once).</summary>
    public static void Disconnect() { PunServer.Disconnect(); }

    /// <summary>The lobby's listing of visible rooms (empty outside the lobby).</summary>
    public static RoomInfo[] GetRoomList() { return PunServer.GetRoomList(); }

    public static bool CreateRoom(string roomName) { return PunServer.CreateRoom(roomName, null); }
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return PunServer.CreateRoom(roomName, roomOptions); }

    public static bool JoinRoom(string roomName) { return PunServer.JoinRoom(roomName); }

    public static bool LeaveRoom() { return PunServer.LeaveRoom(); }

    /// <summary>Looks up which of these player names are online and in which room; then OnUpdatedFriendList.</summary>
    public static bool FindFriends(string[] friendsToFind) { return PunServer.FindFriends(friendsToFind); }

    /// <summary>
    /// Loads the prefab from Resources and instantiates it for this client: every PhotonView on it
    /// (one is added if there is none) gets a fresh viewID owned by the local player. Only in a room.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return PunServer.Instantiate(prefabName, position, rotation);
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

    /// <summary>
    /// Loads the scene through the engine. As in PUN, the message queue is paused until the scene is
    /// loaded (resumed on the next frame).
    /// </summary>
    public static void LoadLevel(string levelName) { PunServer.LoadLevel(levelName); }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer) { return PunServer.SetMasterClient(masterClientPlayer); }
}
