using Hashtable = ExitGames.Client.Photon.Hashtable;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using OnlineScreen;
using Platform;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Online play on the Photon stand-in's online mode: the lobby scene from the host's list (its maintenance check left
// failing: no address is set), rooms, the master's slot and character answers, RPCs and view sync of
// NetworkEventManager, and the custom types of NetworkRegisterCustomTypes through the byte layer.
public class OnlineTests : System.IDisposable
{
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    // The lobby leaves the game online (GameState.isOnline, a Photon connection): later tests start offline.
    public void Dispose()
    {
        Engine.Reset();
        PhotonStandIn.Reset();
        GameState.isOnline = false;
    }

    // A clean run: server, roster, platform (with its save) and menu audio as the game makes them, then the lobby.
    internal static LobbyController Lobby(LobbyGUI.Mode mode = LobbyGUI.Mode.CreateRoom)
    {
        Engine.Reset(true);
        PhotonStandIn.Reset();
        foreach (System.Type t in new[] { typeof(PhotonManager), typeof(NetworkEventManager) })
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                if (typeof(System.Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null); // handlers of earlier runs
        Engine.Roster(0);
        EngineHost.FillBlankSceneData(new GameObject("AudioPlayerMenus").AddComponent<AudioPlayerMenus>()); // from the title
        Engine.NewPlatform();
        GameState.currentPlayMode = GameState.Game_Mode.CAMPAIGN;
        LobbyGUI.m_mode = mode;
        EngineHost.LoadScene("OnlineLobby");
        Engine.Frames(60);
        // the maintenance check's request runs on a worker thread: the lobby connects when it has failed, after
        // however many frames that takes on the real clock
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!PhotonNetwork.insideLobby && clock.ElapsedMilliseconds < 10000) { Engine.Frames(1); System.Threading.Thread.Sleep(1); }
        return Engine.Find<LobbyController>();
    }

    internal static Data Room(string name, string password)
    {
        return new Data(new List<ISetting> { new Setting<string>("name", name), new Setting<string>("password", password),
            new Setting<int>("difficult", 3), new Setting<int>("versus", 2) });
    }

    static void Call(object target, string method, params object[] args)
    {
        target.GetType().GetMethod(method, Any).Invoke(target, args);
    }

    [Fact]
    public void ACreatedRoomIsListedWithItsSettingsAndOnlyItsPasswordJoinsIt()
    {
        LobbyController lobby = Lobby();
        Assert.True(PhotonNetwork.insideLobby);
        lobby.CreateRoom(Room("SALA", "ABC"));
        Assert.True(Engine.RunUntilScene("CharacterSelect", 300));
        Assert.Equal("ABC", PhotonNetwork.room.customProperties["Password"]);

        // a friend joins and stays when this player leaves for the lobby's room list
        PhotonStandIn.AddRemotePlayer("guest");
        PhotonStandIn.DeliverAll();
        PhotonNetwork.LeaveRoom();
        PhotonStandIn.DeliverAll();
        LobbyGUI.m_mode = LobbyGUI.Mode.JoinRoom;
        EngineHost.LoadScene("OnlineLobby");
        Engine.Frames(60);
        lobby = Engine.Find<LobbyController>();
        Data listed = lobby.GetFreeRooms().Find(d => d.m_name == "SALA");
        Assert.Equal("ABC", listed.m_password);
        Assert.Equal(3, listed.m_difficult);

        var password = Engine.Find<InsertPasswordGUI>();
        var input = Engine.Get<TextInputController>(password, "m_passwordInput");
        GUIState.IsAllInputBlocked = false; // the list's scroll-line prefab is scene data, missing here: Start stops there
        LobbyGUI.Instance.EnterInInsertPassword(listed);
        input.textInput.Text = "abd";
        Call(password, "OnInsertPasswordConfirmBtn");
        Assert.Equal(PhotonManager.ErrorType.PasswordIncorrect, LobbyGUI.Instance.PopupManager.m_errorType);
        Assert.False(PhotonNetwork.inRoom);

        LobbyGUI.Instance.ClosePopup();
        input.textInput.Text = "abc ";
        Call(password, "OnInsertPasswordConfirmBtn");
        PhotonStandIn.DeliverAll();
        Assert.Equal("SALA", PhotonNetwork.room.name);
    }

    // The create-or-join screen of NetworkCreateJoinRoom, in the lobby scene in the place of its controller.
    [Fact]
    public void TheCreateOrJoinScreenGoesToCharacterSelectWhenTheMasterGivesItASlot()
    {
        Lobby().enabled = false;
        GameObject go = new GameObject("NetworkCreateJoinRoom");
        go.SetActive(false);
        NetworkCreateJoinRoom screen = go.AddComponent<NetworkCreateJoinRoom>();
        EngineHost.FillBlankSceneData(screen);
        go.SetActive(true);
        Engine.Frames(2);
        screen.roomInputField.Text = "ROOM";
        Call(screen, "OnCreateRoomBtn");
        Assert.True(Engine.RunUntilScene("CharacterSelect", 300));
        Assert.Equal("ROOM", NetworkCharSelectOnRoom.RoomName);
    }

    [Fact]
    public void TheMasterGivesSlotsInOrderAndRefusesAFifthPlayer()
    {
        Lobby().CreateRoom(Room("SLOTS", null));
        Assert.True(Engine.RunUntilScene("CharacterSelect", 300));
        var answers = new List<int>();
        NetworkEventManager.OnPlayerSlotRequestEvent += (slot, id) => answers.Add(slot);
        PhotonPlayer last = null;
        for (int i = 0; i < 3; i++) { last = PhotonStandIn.AddRemotePlayer(); PhotonStandIn.DeliverAll(); Engine.Frames(30); }
        NetworkEventManager.GetInstance().RPCSendPlayerSlotRequest(last.ID);
        Engine.Frames(30);
        NetworkEventManager.OnPlayerSlotRequestEvent = null;

        Assert.Equal(new[] { 1, 2, 3, PhotonManager.ERROR_JOINING_ROOM_FULL }, answers);
        Assert.Equal(4, PhotonNetwork.room.customProperties["NumPlayers"]);
        Assert.Equal(last.ID, NetworkEventManager.GetInstance().SlotReserved[3]);
    }

    [Fact]
    public void TwoPlayersCannotChooseTheSameCharacter()
    {
        Lobby().CreateRoom(Room("CHARS", null));
        Assert.True(Engine.RunUntilScene("CharacterSelect", 300));
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "Slot_1", "2;4" } });
        PhotonStandIn.DeliverAll();
        var net = NetworkEventManager.GetInstance();

        net.RPCSendCharacterAvailableRequest(0, 2, PhotonNetwork.player.ID);
        PhotonStandIn.DeliverAll();
        Assert.False(net.IsCharacterAvailableRequesting);
        Assert.False(net.IsCharacterCanBeUsed);

        net.RPCSendCharacterAvailableRequest(0, 3, PhotonNetwork.player.ID);
        PhotonStandIn.DeliverAll();
        Assert.True(net.IsCharacterCanBeUsed);
    }

    [Fact]
    public void ARpcToAllReachesItsMethodAndAViewsStateIsReadBack()
    {
        Lobby().CreateRoom(Room("SYNC", null));
        Assert.True(Engine.RunUntilScene("CharacterSelect", 300));
        var net = NetworkEventManager.GetInstance();
        net.RPCSendPhotonViewID(1234);
        PhotonStandIn.DeliverAll();
        Assert.Equal(1234, net.LastPhotonViewIDCreated);

        net.photonView.ObservedComponents.Add(net); // the scene's view observes the manager
        for (int i = 0; i < 4; i++) net.SlotReserved[i] = 77;
        byte[] sent = PhotonStandIn.SerializeView(net.photonView);
        PhotonPlayer other = PhotonStandIn.AddRemotePlayer();
        PhotonStandIn.DeliverAll();
        PhotonNetwork.SetMasterClient(other);
        PhotonStandIn.DeliverAll();
        for (int i = 0; i < 4; i++) net.SlotReserved[i] = -1;
        net.m_currentLevel = GameState.Level.None;
        PhotonStandIn.DeserializeView(net.photonView, sent);
        Assert.Contains(77, net.SlotReserved);
        Assert.Equal(GameState.Level.CharSelect, net.CurrentLevel);
    }

    [Fact]
    public void ALostConnectionReturnsToTheTitleScreen()
    {
        Lobby().CreateRoom(Room("LOST", null));
        Assert.True(Engine.RunUntilScene("CharacterSelect", 300));
        PhotonManager.GetInstance().OnConnectionFail(DisconnectCause.DisconnectByServerTimeout);
        Assert.True(Engine.RunUntilScene("TitleScreen", 300));
    }

    // Every type NetworkRegisterCustomTypes registers, its fields set to distinct values, comes back from the byte
    // layer as the same bytes: each field is written and read at the same place.
    [Theory]
    [InlineData(typeof(ActionStruct))]
    [InlineData(typeof(AttackConfigurations))]
    [InlineData(typeof(NormalPlayerVO))]
    [InlineData(typeof(SrRobertoVO))]
    [InlineData(typeof(BossVO))]
    [InlineData(typeof(HardIzzyVO))]
    [InlineData(typeof(BigBossVO))]
    [InlineData(typeof(JujurandirVO))]
    [InlineData(typeof(CyberBrunoVO))]
    [InlineData(typeof(EspirroVO))]
    public void RegisteredCustomTypesRoundTripThroughTheByteLayer(System.Type type)
    {
        NetworkRegisterCustomTypes.RegisterGameCustomTypes();
        int n = 1;
        object value = Fill(type, ref n);
        byte[] bytes = Protocol.Serialize(value);
        object back = Protocol.Deserialize(bytes);

        Assert.IsType(type, back);
        Assert.Equal(bytes, Protocol.Serialize(back));
    }

    // An action struct with more than ten attack types (a long combo) still goes out as the fixed block.
    [Fact]
    public void AnActionStructWithMoreThanTenAttackTypesIsSent()
    {
        NetworkRegisterCustomTypes.RegisterGameCustomTypes();
        var action = new ActionStruct { i_action = 7 };
        for (int i = 0; i < 12; i++) action.list_attackTypes.Add((AttackInfo.ATTACK_TYPE)2);
        var back = (ActionStruct)PhotonStandIn.RoundTrip(action);
        Assert.Equal(10, back.list_attackTypes.Count);
        Assert.Equal(7, back.i_action);
    }

    static object Fill(System.Type type, ref int n)
    {
        object o = System.Activator.CreateInstance(type);
        foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            System.Type t = f.FieldType;
            n++;
            if (t == typeof(int)) f.SetValue(o, n);
            else if (t == typeof(float)) f.SetValue(o, n + 0.5f);
            else if (t == typeof(bool)) f.SetValue(o, n % 2 == 0);
            else if (t == typeof(Vector2)) f.SetValue(o, new Vector2(n, -n));
            else if (t == typeof(Vector3)) f.SetValue(o, new Vector3(n, -n, n * 2));
            else if (t.IsEnum) { System.Array v = System.Enum.GetValues(t); f.SetValue(o, v.GetValue(n % v.Length)); }
            else if (t == typeof(List<AttackInfo.ATTACK_TYPE>))
                f.SetValue(o, new List<AttackInfo.ATTACK_TYPE> { (AttackInfo.ATTACK_TYPE)2, (AttackInfo.ATTACK_TYPE)3 });
            else if (t == typeof(AttackAudioSetup)) f.SetValue(o, Fill(t, ref n));
        }
        return o;
    }
}
