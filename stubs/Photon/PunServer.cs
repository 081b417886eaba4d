// Stand-in for the machinery behind Photon PUN (its NetworkingPeer and the Photon game server): the
// client state, the in-process server's rooms for this one client, the queue of server replies
// delivered one frame later (online), the registry of PhotonViews, RPC dispatch by name, and the
// callbacks PUN sends by name to all MonoBehaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Hashtable = ExitGames.Client.Photon.Hashtable;

internal static class PunServer
{
    internal const int MaxViewIds = PhotonNetwork.MAX_VIEW_IDS;
    private const int SendRateOnSerialize = 10; // view updates per second, as PUN's default

    // ---- client state ----
    internal static bool offline;
    internal static ClientState state = ClientState.Disconnected;
    internal static Room currentRoom;
    internal static bool inLobby;
    internal static PhotonPlayer localPlayer = new PhotonPlayer(true, -1, "");

    // ---- server state ----
    internal static readonly List<Room> serverRooms = new List<Room>();

    // ---- queue of server replies (online) ----
    private static readonly Queue<Action> pending = new Queue<Action>();
    private static bool roomListUpdatePending;
    private static bool loadingLevelAndPaused;
    private static int loadLevelFrame;
    private static PhotonHandler handler;

    // ---- views ----
    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
    private static readonly Dictionary<int, int> lastViewNr = new Dictionary<int, int>();
    private static readonly List<GameObject> instantiated = new List<GameObject>();
    private static bool suppressSceneIds;
    private static float lastSerializeTime = float.NegativeInfinity;

    private static readonly object[] NoArgs = new object[0];

    #region reset and frames

    static PunServer()
    {
        // An engine reset (between tests) resets PUN too.
        EngineHost.Resetting += Reset;
    }

    internal static void Reset()
    {
        pending.Clear();
        serverRooms.Clear();
        currentRoom = null;
        inLobby = false;
        offline = false;
        state = ClientState.Disconnected;
        localPlayer = new PhotonPlayer(true, -1, "");
        PhotonNetwork.SetPlayerNameInternal("");
        views.Clear();
        lastViewNr.Clear();
        instantiated.Clear();
        roomListUpdatePending = false;
        loadingLevelAndPaused = false;
        lastSerializeTime = float.NegativeInfinity;
        PhotonNetwork.isMessageQueueRunning = true;
        PhotonNetwork.AuthValues = null;
        PhotonNetwork.Friends = null;
        PhotonNetwork.PhotonServerSettings = new ServerSettings();
        PhotonNetwork.autoCleanUpPlayerObjects = true;
    }

    internal static int PendingCount { get { return pending.Count; } }

    /// <summary>One Photon frame: resumes the queue after a level load, delivers what is queued, synchronizes views.</summary>
    internal static void Update()
    {
        if (loadingLevelAndPaused && Time.frameCount > loadLevelFrame)
            LevelLoaded();

        if (PhotonNetwork.isMessageQueueRunning)
        {
            int count = pending.Count;
            for (int i = 0; i < count && pending.Count > 0 && PhotonNetwork.isMessageQueueRunning; i++)
            {
                Action next = pending.Dequeue();
                try { next(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        if (!offline && state == ClientState.Joined && currentRoom != null && currentRoom.players.Count > 1)
        {
            float now = Time.time;
            float interval = 1f / SendRateOnSerialize;
            if (now - lastSerializeTime >= interval || now < lastSerializeTime)
            {
                lastSerializeTime = now;
                RunViewUpdate();
            }
        }
    }

    internal static void LevelLoaded()
    {
        if (!loadingLevelAndPaused) return;
        loadingLevelAndPaused = false;
        PhotonNetwork.isMessageQueueRunning = true;
    }

    private static void Enqueue(Action action)
    {
        pending.Enqueue(action);
        EnsureHandler();
    }

    internal static void EnsureHandler()
    {
        if (handler != null) return;
        try
        {
            GameObject go = new GameObject("PhotonMono");
            handler = go.AddComponent<PhotonHandler>();
            Object.DontDestroyOnLoad(go);
        }
        catch (Exception e)
        {
            Debug.LogWarning("PUN stand-in: could not create the PhotonMono frame driver: " + e.Message);
        }
    }

    #endregion

    #region callbacks by name

    private static readonly Dictionary<string, MethodInfo> callbackCache = new Dictionary<string, MethodInfo>();

    /// <summary>Calls methodName(args) on every MonoBehaviour of the loaded scenes, as PUN does.</summary>
    internal static void SendMonoMessage(string methodName, object[] args)
    {
        // Here every callback goes to all MonoBehaviours found in the loaded scenes. PUN, when
        // PhotonNetwork.SendMonoMessageTargets is set, sends callbacks only to those GameObjects;
        // that set is never read here.
        Object[] all = Object.FindObjectsOfType(typeof(MonoBehaviour));
        if (all == null) return;
        foreach (Object o in all)
        {
            MonoBehaviour mb = o as MonoBehaviour;
            if (mb == null) continue;
            InvokeByName(mb, methodName, args);
        }
    }

    /// <summary>Calls the instance method of that name (any access) on the behaviour; false when there is none.</summary>
    internal static bool InvokeByName(MonoBehaviour target, string methodName, object[] args)
    {
        if (target == null) return false;
        MethodInfo method = FindCallback(target.GetType(), methodName, args ?? NoArgs);
        if (method == null) return false;
        object[] callArgs = method.GetParameters().Length == 0 ? null : args;
        try
        {
            object result = method.Invoke(target, callArgs);
            IEnumerator routine = result as IEnumerator;
            if (routine != null) target.StartCoroutine(routine);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException ?? e);
        }
        catch (ArgumentException e)
        {
            Debug.LogException(e);
        }
        return true;
    }

    private static MethodInfo FindCallback(Type type, string methodName, object[] args)
    {
        string key = type.AssemblyQualifiedName + "|" + methodName + "|" + args.Length;
        MethodInfo cached;
        bool cacheable = true;
        if (callbackCache.TryGetValue(key, out cached)) return cached;
        MethodInfo withArgs = null, without = null;
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != methodName) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (withArgs == null && ps.Length == args.Length && args.Length > 0)
                {
                    if (ArgsFit(ps, args, args.Length)) withArgs = m;
                    else cacheable = false;
                }
                if (without == null && ps.Length == 0) without = m;
            }
            if (withArgs != null) break;
        }
        MethodInfo found = withArgs ?? without;
        if (cacheable) callbackCache[key] = found;
        return found;
    }

    private static bool ArgsFit(ParameterInfo[] ps, object[] args, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Type pt = ps[i].ParameterType;
            if (pt.IsByRef) return false;
            if (args[i] == null)
            {
                if (pt.IsValueType && Nullable.GetUnderlyingType(pt) == null) return false;
            }
            else if (!pt.IsInstanceOfType(args[i])) return false;
        }
        return true;
    }

    private static void Callback(string methodName, params object[] args)
    {
        SendMonoMessage(methodName, args);
    }

    #endregion

    #region connection

    internal static bool IsConnected()
    {
        if (offline) return true;
        switch (state)
        {
            case ClientState.Authenticating:
            case ClientState.ConnectedToMaster:
            case ClientState.JoinedLobby:
            case ClientState.Joining:
            case ClientState.Joined:
            case ClientState.Leaving:
                return true;
        }
        return false;
    }

    private static bool ReadyOnMaster()
    {
        return !offline && (state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby);
    }

    internal static ConnectionState GetConnectionState()
    {
        if (offline) return ConnectionState.Connected;
        switch (state)
        {
            case ClientState.Disconnected:
            case ClientState.PeerCreated:
            case ClientState.Uninitialized:
                return ConnectionState.Disconnected;
            case ClientState.ConnectingToMasterserver:
                return ConnectionState.Connecting;
            case ClientState.Disconnecting:
                return ConnectionState.Disconnecting;
        }
        return ConnectionState.Connected;
    }

    internal static void SetOfflineMode(bool value)
    {
        if (value == offline) return;
        if (value && IsConnected())
        {
            Debug.LogError("Can't start OFFLINE mode while connected!");
            return;
        }
        if (state != ClientState.Disconnected)
        {
            // A connection attempt in progress is dropped.
            pending.Clear();
            state = ClientState.Disconnected;
        }
        offline = value;
        currentRoom = null;
        inLobby = false;
        localPlayer.ChangeID(-1);
        if (offline)
            Callback("OnConnectedToMaster");
    }

    internal static bool Connect()
    {
        if (!offline && state != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }
        if (offline)
        {
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
            SetOfflineMode(false);
        }
        state = ClientState.ConnectingToMasterserver;
        // Every connection attempt here succeeds, one queued step after another.
        // OnFailedToConnectToPhoton and OnConnectionFail, which PUN sends when a connection fails
        // or drops, are never sent by this code.
        Enqueue(delegate
        {
            if (state != ClientState.ConnectingToMasterserver) return;
            // The stand-in server accepts every client (custom authentication included).
            state = ClientState.Authenticating;
            Callback("OnConnectedToPhoton");
            Enqueue(delegate
            {
                if (state != ClientState.Authenticating) return;
                ArrivedOnMaster();
            });
        });
        return true;
    }

    /// <summary>On the master server: into the lobby (PUN's autoJoinLobby).</summary>
    private static void ArrivedOnMaster()
    {
        // Here the client always enters the lobby, and LeaveRoom ends the same way. PUN does so
        // only when PhotonNetwork.autoJoinLobby is true; otherwise it stays on the master server
        // and calls OnConnectedToMaster.
        EnterLobby();
    }

    private static void EnterLobby()
    {
        state = ClientState.JoinedLobby;
        inLobby = true;
        roomListUpdatePending = false;
        Callback("OnJoinedLobby");
        Callback("OnReceivedRoomListUpdate");
    }

    internal static void Disconnect()
    {
        if (offline)
        {
            offline = false;
            currentRoom = null;
            inLobby = false;
            localPlayer.ChangeID(-1);
            state = ClientState.Disconnected;
            Callback("OnDisconnectedFromPhoton");
            return;
        }
        if (state == ClientState.Disconnected) return;
        if (currentRoom != null) LeaveServerRoom(currentRoom);
        currentRoom = null;
        inLobby = false;
        localPlayer.ChangeID(-1);
        state = ClientState.Disconnected;
        pending.Clear();
        roomListUpdatePending = false;
        Enqueue(delegate { Callback("OnDisconnectedFromPhoton"); });
    }

    #endregion

    #region rooms

    internal static Room FindServerRoom(string name)
    {
        foreach (Room r in serverRooms)
            if (r.name == name) return r;
        return null;
    }

    internal static RoomInfo[] GetRoomList()
    {
        if (offline || !inLobby) return new RoomInfo[0];
        List<RoomInfo> list = new List<RoomInfo>();
        foreach (Room r in serverRooms)
            if (r.visible) list.Add(r.ToListing());
        return list.ToArray();
    }

    internal static int CountPlayersInRooms()
    {
        if (offline) return 0;
        int n = 0;
        foreach (Room r in serverRooms) n += r.players.Count;
        return n;
    }

    /// <summary>When the lobby's list changed: OnReceivedRoomListUpdate for a client in the lobby (once per frame).</summary>
    internal static void RoomListChanged()
    {
        if (offline || !inLobby || state != ClientState.JoinedLobby || roomListUpdatePending) return;
        roomListUpdatePending = true;
        Enqueue(delegate
        {
            roomListUpdatePending = false;
            if (inLobby && state == ClientState.JoinedLobby) Callback("OnReceivedRoomListUpdate");
        });
    }

    private static object[] CodeAndMsg(int code, string message)
    {
        return new object[] { (short)code, message };
    }

    internal static bool CreateRoom(string roomName, RoomOptions options)
    {
        if (offline)
        {
            if (currentRoom != null)
            {
                Debug.LogError("CreateRoom failed. In offline mode you still have to leave a room to enter another.");
                return false;
            }
            EnterOfflineRoom(roomName, options, true);
            return true;
        }
        if (!ReadyOnMaster())
        {
            Debug.LogError("CreateRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        ClientState before = state;
        bool wasInLobby = inLobby;
        Room room = new Room(roomName, options, false);
        state = ClientState.Joining;
        Enqueue(delegate
        {
            if (state != ClientState.Joining) return;
            string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
            Room existing = FindServerRoom(name);
            if (existing != null)
            {
                state = before;
                inLobby = wasInLobby;
                Callback("OnPhotonCreateRoomFailed", (object)CodeAndMsg(ErrorCode.GameIdAlreadyExists, "A game with the specified id already exist."));
                return;
            }
            room.name = name;
            serverRooms.Add(room);
            JoinServerRoom(room, true);
        });
        return true;
    }

    internal static bool JoinRoom(string roomName)
    {
        if (offline)
        {
            if (currentRoom != null)
            {
                Debug.LogError("JoinRoom failed. In offline mode you still have to leave a room to enter another.");
                return false;
            }
            EnterOfflineRoom(roomName, null, true);
            return true;
        }
        if (string.IsNullOrEmpty(roomName))
        {
            Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?");
            return false;
        }
        if (!ReadyOnMaster())
        {
            Debug.LogError("JoinRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        ClientState before = state;
        bool wasInLobby = inLobby;
        state = ClientState.Joining;
        Enqueue(delegate
        {
            if (state != ClientState.Joining) return;
            TryJoin(FindServerRoom(roomName), before, wasInLobby);
        });
        return true;
    }

    private static void TryJoin(Room room, ClientState before, bool wasInLobby)
    {
        object[] failure = null;
        if (room == null) failure = CodeAndMsg(ErrorCode.GameDoesNotExist, "Game does not exist");
        else if (!room.open) failure = CodeAndMsg(ErrorCode.GameClosed, "Game closed");
        else if (room.maxPlayers > 0 && room.players.Count >= room.maxPlayers) failure = CodeAndMsg(ErrorCode.GameFull, "Game full");
        if (failure != null)
        {
            state = before;
            inLobby = wasInLobby;
            Callback("OnPhotonJoinRoomFailed", (object)failure);
            return;
        }
        JoinServerRoom(room, false);
    }

    private static void JoinServerRoom(Room room, bool created)
    {
        int actor = room.nextActorNr++;
        localPlayer.ChangeID(actor);
        if (!room.players.Exists(delegate (PhotonPlayer q) { return ReferenceEquals(q, localPlayer); })) room.players.Add(localPlayer);
        if (room.masterClientIdField == 0 || FindInRoom(room, room.masterClientIdField) == null)
            room.masterClientIdField = actor;
        currentRoom = room;
        inLobby = false;
        state = ClientState.Joined;
        EnsureHandler();
        if (created) Callback("OnCreatedRoom");
        Callback("OnJoinedRoom");
    }

    private static void EnterOfflineRoom(string roomName, RoomOptions options, bool created)
    {
        Room room = new Room(roomName, options, true);
        localPlayer.ChangeID(1);
        room.players.Add(localPlayer);
        room.nextActorNr = 2;
        room.masterClientIdField = 1;
        currentRoom = room;
        if (created) Callback("OnCreatedRoom");
        Callback("OnJoinedRoom");
    }

    internal static bool LeaveRoom()
    {
        if (offline)
        {
            if (currentRoom == null)
                Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
            currentRoom = null;
            localPlayer.ChangeID(-1);
            Callback("OnLeftRoom");
            return true;
        }
        if (currentRoom == null || state != ClientState.Joined)
        {
            Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + state);
            return false;
        }
        state = ClientState.Leaving;
        Enqueue(delegate
        {
            if (state != ClientState.Leaving) return;
            Room left = currentRoom;
            if (left != null) LeaveServerRoom(left);
            currentRoom = null;
            localPlayer.ChangeID(-1);
            state = ClientState.ConnectedToMaster;
            Callback("OnLeftRoom");
            // Back on the master server.
            Enqueue(delegate { if (state == ClientState.ConnectedToMaster) EnterLobby(); });
        });
        return true;
    }

    /// <summary>Takes the local player out of a server room; an empty room closes.</summary>
    private static void LeaveServerRoom(Room room)
    {
        room.players.RemoveAll(delegate (PhotonPlayer q) { return ReferenceEquals(q, localPlayer); });
        if (room.autoCleanUp) CleanupInstantiated();
        if (room.players.Count == 0)
        {
            serverRooms.Remove(room);
        }
        else if (room.masterClientIdField == localPlayer.ID)
        {
            room.masterClientIdField = LowestId(room);
        }
    }

    private static void CleanupInstantiated()
    {
        foreach (GameObject go in instantiated)
            if (go != null) Object.Destroy(go);
        instantiated.Clear();
    }

    private static int LowestId(Room room)
    {
        int lowest = 0;
        foreach (PhotonPlayer p in room.players)
            if (lowest == 0 || p.ID < lowest) lowest = p.ID;
        return lowest;
    }

    private static PhotonPlayer FindInRoom(Room room, int id)
    {
        foreach (PhotonPlayer p in room.players)
            if (p.ID == id) return p;
        return null;
    }

    internal static PhotonPlayer FindPlayer(int id)
    {
        Room room = PhotonNetwork.room;
        if (room != null) return FindInRoom(room, id);
        return localPlayer.ID == id ? localPlayer : null;
    }

    internal static bool SetMasterClient(PhotonPlayer player)
    {
        Room room = PhotonNetwork.room;
        if (offline || room == null || player == null || FindInRoom(room, player.ID) == null) return false;
        if (!PhotonNetwork.isMasterClient) return false;
        room.masterClientIdField = player.ID;
        Enqueue(delegate { Callback("OnMasterClientSwitched", player); });
        return true;
    }

    internal static bool FindFriends(string[] names)
    {
        if (offline || names == null || !ReadyOnMaster()) return false;
        string[] copy = (string[])names.Clone();
        Enqueue(delegate
        {
            List<FriendInfo> found = new List<FriendInfo>();
            foreach (string name in copy)
            {
                FriendInfo info = new FriendInfo { Name = name, IsOnline = false, Room = "" };
                if (name != null && name == localPlayer.name && IsConnected())
                {
                    info.IsOnline = true;
                    info.Room = currentRoom != null ? currentRoom.name : "";
                }
                foreach (Room r in serverRooms)
                    foreach (PhotonPlayer p in r.players)
                        if (!p.isLocal && p.name == name) { info.IsOnline = true; info.Room = r.name; }
                found.Add(info);
            }
            PhotonNetwork.Friends = found;
            Callback("OnUpdatedFriendList");
        });
        return true;
    }

    #endregion

    #region properties

    private static bool Matches(Hashtable current, Hashtable expected)
    {
        if (expected == null) return true;
        foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)expected)
        {
            if (!Equals(current[pair.Key], pair.Value)) return false;
        }
        return true;
    }

    private static void Merge(Hashtable target, Hashtable changes)
    {
        foreach (KeyValuePair<object, object> pair in (Dictionary<object, object>)changes)
        {
            if (pair.Value == null) target.Remove(pair.Key);
            else target[pair.Key] = pair.Value;
        }
    }

    internal static void SetRoomProperties(Room room, Hashtable propertiesToSet, Hashtable expectedValues)
    {
        Hashtable changes = Room.StripToStringKeys(propertiesToSet, false);
        Hashtable expected = Room.StripToStringKeys(expectedValues, false);
        bool cas = expected.Count > 0;
        if (cas && !Matches(room.LiveProperties, expected))
        {
            Debug.LogWarning("Room.SetCustomProperties: the expected values do not match the current ones; nothing was set.");
            return;
        }
        Merge(room.LiveProperties, changes);
        RoomListChanged();
        if (offline || !cas || room.isOffline)
            Callback("OnPhotonCustomRoomPropertiesChanged", changes);
        else
            Enqueue(delegate { Callback("OnPhotonCustomRoomPropertiesChanged", changes); });
    }

    internal static void SetPlayerProperties(PhotonPlayer player, Hashtable propertiesToSet, Hashtable expectedValues)
    {
        Hashtable changes = Room.StripToStringKeys(propertiesToSet, false);
        Hashtable expected = Room.StripToStringKeys(expectedValues, false);
        bool cas = expected.Count > 0;
        if (cas && !Matches(player.customProperties, expected))
        {
            Debug.LogWarning("PhotonPlayer.SetCustomProperties: the expected values do not match the current ones; nothing was set.");
            return;
        }
        Merge(player.customProperties, changes);
        object[] playerAndProps = new object[] { player, changes };
        bool inOnlineRoom = !offline && player.ID > 0 && PhotonNetwork.room != null;
        if (!inOnlineRoom || !cas)
            Callback("OnPhotonPlayerPropertiesChanged", (object)playerAndProps);
        else
            Enqueue(delegate { Callback("OnPhotonPlayerPropertiesChanged", (object)playerAndProps); });
    }

    #endregion

    #region views, ownership, instantiate

    internal static void RegisterView(PhotonView view)
    {
        if (view == null || view.viewID == 0) return;
        PhotonView existing;
        if (views.TryGetValue(view.viewID, out existing) && existing != null && !ReferenceEquals(existing, view))
            Debug.LogWarning("PhotonView ID " + view.viewID + " was in use by " + existing + "; now " + view + ".");
        views[view.viewID] = view;
    }

    internal static void UnregisterView(PhotonView view)
    {
        if ((object)view == null) return;
        PhotonView existing;
        if (views.TryGetValue(view.viewID, out existing) && ReferenceEquals(existing, view))
            views.Remove(view.viewID);
    }

    internal static PhotonView FindView(int viewID)
    {
        PhotonView view;
        if (views.TryGetValue(viewID, out view))
        {
            if (view != null) return view;
            views.Remove(viewID);
        }
        return null;
    }

    /// <summary>A view without an ID gets a scene view ID.</summary>
    internal static void EnsureViewId(PhotonView view)
    {
        if (view == null || suppressSceneIds) return;
        if (view.viewID == 0) view.viewID = AllocateViewID(0);
        else RegisterView(view);
    }

    /// <summary>A free ID of this owner's range (owner * 1000 + 1 .. 999; owner 0 = scene).</summary>
    internal static int AllocateViewID(int ownerId)
    {
        if (ownerId < 0) ownerId = 0;
        int last;
        lastViewNr.TryGetValue(ownerId, out last);
        for (int tries = 0; tries < MaxViewIds * 10; tries++)
        {
            last++;
            int id = ownerId * MaxViewIds + last;
            if (FindView(id) == null)
            {
                lastViewNr[ownerId] = last;
                return id;
            }
        }
        throw new InvalidOperationException("AllocateViewID() failed: no free view ID for player " + ownerId);
    }

    internal static void RequestOwnership(PhotonView view)
    {
        if (view == null) return;
        switch (view.ownershipTransfer)
        {
            case OwnershipOption.Fixed:
                Debug.LogWarning("Attempting to request ownership of " + view + " but its ownershipTransfer is Fixed.");
                return;
            case OwnershipOption.Takeover:
                view.ownerId = localPlayer.ID;
                return;
            case OwnershipOption.Request:
                // The request reaches the client that controls the view; that is this one when the
                // owner is the local player, or nobody active and this client is master.
                int owner = view.ownerId;
                bool controlledHere = offline || owner == localPlayer.ID || ((owner == 0 || FindPlayer(owner) == null) && PhotonNetwork.isMasterClient);
                if (!controlledHere) return;
                object[] viewAndPlayer = new object[] { view, localPlayer };
                if (offline) Callback("OnOwnershipRequest", (object)viewAndPlayer);
                else Enqueue(delegate { Callback("OnOwnershipRequest", (object)viewAndPlayer); });
                return;
        }
    }

    internal static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
    {
        if (!IsConnected() || PhotonNetwork.room == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + PhotonNetwork.connectionStateDetailed);
            return null;
        }
        GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        int ownerId = localPlayer.ID;
        if (ownerId < 0) ownerId = 0;

        // The prefab's views carry the new IDs while it is cloned, so the clone's Awake sees them.
        PhotonView[] prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        List<int> ids = new List<int>();
        foreach (PhotonView unused in prefabViews) ids.Add(AllocateFreshId(ownerId, ids));
        int[] savedIds = new int[prefabViews.Length];
        int[] savedOwners = new int[prefabViews.Length];
        for (int i = 0; i < prefabViews.Length; i++)
        {
            savedIds[i] = prefabViews[i].viewID;
            savedOwners[i] = prefabViews[i].ownerId;
            prefabViews[i].SetViewIdRaw(ids[i]);
            prefabViews[i].ownerId = ownerId;
        }
        GameObject go;
        try
        {
            go = Object.Instantiate(prefab, position, rotation) as GameObject;
        }
        finally
        {
            for (int i = 0; i < prefabViews.Length; i++)
            {
                prefabViews[i].SetViewIdRaw(savedIds[i]);
                prefabViews[i].ownerId = savedOwners[i];
            }
        }
        if (go == null) return null;

        PhotonView[] goViews = go.GetComponentsInChildren<PhotonView>(true);
        if (goViews.Length == 0)
        {
            suppressSceneIds = true;
            try { goViews = new PhotonView[] { go.AddComponent<PhotonView>() }; }
            finally { suppressSceneIds = false; }
        }
        while (ids.Count < goViews.Length) ids.Add(AllocateFreshId(ownerId, ids));
        for (int i = 0; i < goViews.Length; i++)
        {
            PhotonView v = goViews[i];
            v.ownerId = ownerId;
            v.viewID = ids[i];
        }
        instantiated.Add(go);

        PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, goViews[0]);
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            InvokeByName(mb, "OnPhotonInstantiate", new object[] { info });
        return go;
    }

    private static int AllocateFreshId(int ownerId, List<int> taken)
    {
        int id;
        do { id = AllocateViewID(ownerId); } while (taken.Contains(id));
        return id;
    }

    internal static void DestroyNetworked(GameObject go)
    {
        if (go == null) return;
        if (!offline && PhotonNetwork.room != null)
        {
            PhotonView view = go.GetComponent<PhotonView>();
            if (view != null && !view.isMine && !PhotonNetwork.isMasterClient)
            {
                Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
                return;
            }
        }
        // A GameObject without any PhotonView is destroyed here too, whereas PUN's
        // PhotonNetwork.Destroy logs an error for it and leaves it in place. No destroy event goes
        // to other players either.
        instantiated.Remove(go);
        foreach (PhotonView v in go.GetComponentsInChildren<PhotonView>(true)) UnregisterView(v);
        Object.Destroy(go);
    }

    #endregion

    #region RPC

    private static readonly Dictionary<Type, List<MethodInfo>> rpcMethodCache = new Dictionary<Type, List<MethodInfo>>();

    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (view == null)
        {
            Debug.LogError("RPC \"" + methodName + "\" called on a null or destroyed PhotonView.");
            return;
        }
        if (string.IsNullOrEmpty(methodName))
        {
            Debug.LogError("RPC method name cannot be null or empty.");
            return;
        }
        object[] args = parameters ?? NoArgs;
        EnsureViewId(view);

        if (offline)
        {
            if (target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered) ExecuteRpc(view, methodName, args, localPlayer);
            return;
        }

        if (PhotonNetwork.room == null || state != ClientState.Joined)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return;
        }

        bool local = false, viaServer = false, goesOut = true;
        switch (target)
        {
            case PhotonTargets.All:
            // AllBuffered and AllBufferedViaServer act like All and AllViaServer here, so no call
            // is kept for players who join later. Photon's server stores buffered RPCs and sends
            // them to players who join later.
            case PhotonTargets.AllBuffered:
                local = true;
                break;
            case PhotonTargets.MasterClient:
                local = PhotonNetwork.isMasterClient;
                goesOut = !local;
                break;
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                viaServer = true;
                break;
        }

        object[] echoed = null;
        if (goesOut)
        {
            // What goes to the server is the encoded argument list, as Photon sends it.
            try
            {
                // This encoding only checks that the arguments can be sent and, for the ViaServer
                // targets, supplies the echoed copy. No other player receives the call, so Others,
                // OthersBuffered and MasterClient (when another player is master) run nowhere. PUN
                // delivers those calls to the other clients.
                byte[] wire = Protocol.Serialize(args);
                if (viaServer) echoed = (object[])Protocol.Deserialize(wire);
            }
            catch (Exception e)
            {
                Debug.LogError("RPC \"" + methodName + "\" on " + view + ": its arguments cannot be sent: " + e.Message);
                return;
            }
        }

        if (local) ExecuteRpc(view, methodName, args, localPlayer);
        if (viaServer && echoed != null)
        {
            int viewID = view.viewID;
            PhotonView sender = view;
            Enqueue(delegate
            {
                PhotonView target2 = FindView(viewID);
                if (target2 == null && sender != null) target2 = sender;
                if (target2 != null) ExecuteRpc(target2, methodName, echoed, localPlayer);
            });
        }
    }

    /// <summary>Runs the [PunRPC] method of that name on every component of the view's GameObject that has it.</summary>
    internal static void ExecuteRpc(PhotonView view, string methodName, object[] args, PhotonPlayer sender)
    {
        if (view == null) return;
        PhotonMessageInfo info = new PhotonMessageInfo(sender, view);
        int receivers = 0, mismatches = 0;
        foreach (MonoBehaviour mb in view.gameObject.GetComponents<MonoBehaviour>())
        {
            if (mb == null) continue;
            foreach (MethodInfo m in RpcMethods(mb.GetType()))
            {
                if (m.Name != methodName) continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] callArgs = null;
                if (ps.Length == args.Length && ArgsFit(ps, args, args.Length))
                {
                    callArgs = args;
                }
                else if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) && ArgsFit(ps, args, args.Length))
                {
                    callArgs = new object[args.Length + 1];
                    Array.Copy(args, callArgs, args.Length);
                    callArgs[args.Length] = info;
                }
                if (callArgs == null) { mismatches++; continue; }
                receivers++;
                try
                {
                    object result = m.Invoke(mb, callArgs);
                    IEnumerator routine = result as IEnumerator;
                    if (routine != null) mb.StartCoroutine(routine);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                break;
            }
        }
        if (receivers == 0)
        {
            if (mismatches > 0)
                Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s): " + DescribeTypes(args));
            else
                Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + DescribeTypes(args));
        }
    }

    private static string DescribeTypes(object[] args)
    {
        List<string> names = new List<string>();
        foreach (object a in args) names.Add(a == null ? "null" : a.GetType().Name);
        return string.Join(", ", names.ToArray());
    }

    private static List<MethodInfo> RpcMethods(Type type)
    {
        List<MethodInfo> list;
        if (rpcMethodCache.TryGetValue(type, out list)) return list;
        list = new List<MethodInfo>();
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.IsDefined(typeof(PunRPC), true)) list.Add(m);
        }
        rpcMethodCache[type] = list;
        return list;
    }

    #endregion

    #region serialization of views

    private static void RunViewUpdate()
    {
        List<PhotonView> snapshot = new List<PhotonView>(views.Values);
        foreach (PhotonView view in snapshot)
        {
            if (view == null || view.synchronization == ViewSynchronization.Off || !view.isMine) continue;
            if (!view.gameObject.activeInHierarchy) continue;
            // The bytes SerializeView returns are dropped here; in PUN they are sent to the other
            // clients in the room. So during frames only the writing side of OnPhotonSerializeView
            // runs.
            try { SerializeView(view); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>Runs OnPhotonSerializeView(writing) of the observed components and encodes what they wrote.</summary>
    internal static byte[] SerializeView(PhotonView view)
    {
        PhotonStream stream = new PhotonStream(true, null);
        PhotonMessageInfo info = new PhotonMessageInfo(localPlayer, view);
        CallObserved(view, stream, info);
        return Protocol.Serialize(stream.ToArray());
    }

    /// <summary>Decodes data made by SerializeView and hands it to OnPhotonSerializeView(reading) of the observed components.</summary>
    internal static void DeserializeView(PhotonView view, byte[] data)
    {
        object[] values = (object[])Protocol.Deserialize(data);
        PhotonStream stream = new PhotonStream(false, values);
        PhotonMessageInfo info = new PhotonMessageInfo(view.owner, view);
        CallObserved(view, stream, info);
    }

    private static void CallObserved(PhotonView view, PhotonStream stream, PhotonMessageInfo info)
    {
        if (view.ObservedComponents == null) return;
        object[] args = new object[] { stream, info };
        foreach (Component c in view.ObservedComponents.ToArray())
        {
            if (c == null) continue;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) continue;
            if (!InvokeByName(mb, "OnPhotonSerializeView", args))
                Debug.LogError("PhotonView " + view + " observes " + mb.GetType().Name + ", which has no OnPhotonSerializeView(PhotonStream, PhotonMessageInfo).");
        }
    }

    #endregion

    #region scenes

    internal static void LoadLevel(string levelName)
    {
        if (!offline)
        {
            PhotonNetwork.isMessageQueueRunning = false;
            loadingLevelAndPaused = true;
            loadLevelFrame = Time.frameCount;
            EnsureHandler();
        }
        // Unlike PUN, this does not put the level name into the room properties when
        // PhotonNetwork.automaticallySyncScene is on, so other players are not told to load the
        // level.
        UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
    }

    #endregion

    #region remote players (test-facing, used by PhotonStandIn)

    internal static PhotonPlayer AddRemotePlayer(string name)
    {
        Room room = PhotonNetwork.room;
        if (offline || room == null || state != ClientState.Joined)
        {
            Debug.LogError("PhotonStandIn.AddRemotePlayer: the client must be in an online room.");
            return null;
        }
        PhotonPlayer p = new PhotonPlayer(false, room.nextActorNr++, null);
        p.name = string.IsNullOrEmpty(name) ? "Remote" + p.ID : name;
        room.players.Add(p);
        if (FindInRoom(room, room.masterClientIdField) == null) room.masterClientIdField = LowestId(room);
        Enqueue(delegate { Callback("OnPhotonPlayerConnected", p); });
        return p;
    }

    internal static void RemoveRemotePlayer(PhotonPlayer player)
    {
        if (player == null) return;
        if (player.isLocal)
        {
            Debug.LogError("PhotonStandIn.RemoveRemotePlayer: that is the local player (use LeaveRoom or Disconnect).");
            return;
        }
        foreach (Room room in serverRooms.ToArray())
        {
            int index = room.players.FindIndex(delegate (PhotonPlayer q) { return ReferenceEquals(q, player); });
            if (index < 0) continue;
            room.players.RemoveAt(index);
            if (ReferenceEquals(room, currentRoom))
            {
                bool wasMaster = room.masterClientIdField == player.ID;
                if (wasMaster) room.masterClientIdField = LowestId(room);
                PhotonPlayer newMaster = wasMaster ? FindInRoom(room, room.masterClientIdField) : null;
                Enqueue(delegate
                {
                    Callback("OnPhotonPlayerDisconnected", player);
                    if (newMaster != null) Callback("OnMasterClientSwitched", newMaster);
                });
            }
            else
            {
                if (room.players.Count == 0) serverRooms.Remove(room);
                else if (room.masterClientIdField == player.ID) room.masterClientIdField = LowestId(room);
                RoomListChanged();
            }
            return;
        }
    }

    internal static Room CreateRemoteRoom(string name, RoomOptions options, string hostName)
    {
        if (string.IsNullOrEmpty(name)) name = Guid.NewGuid().ToString();
        if (FindServerRoom(name) != null)
        {
            Debug.LogError("PhotonStandIn.CreateRemoteRoom: a room named " + name + " exists already.");
            return null;
        }
        Room room = new Room(name, options, false);
        PhotonPlayer host = new PhotonPlayer(false, room.nextActorNr++, null);
        host.name = string.IsNullOrEmpty(hostName) ? "Host" : hostName;
        room.players.Add(host);
        room.masterClientIdField = host.ID;
        serverRooms.Add(room);
        RoomListChanged();
        return room;
    }

    #endregion
}
