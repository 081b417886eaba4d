using Hashtable = ExitGames.Client.Photon.Hashtable;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using OnlineScreen;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The online session past the lobby on the Photon stand-in's online mode (scenes from the host's list, the lobby of
// OnlineTests): the master's sync barrier, leaving a room from character select, the combo shop's relay of a
// player's change, and the lobby's search filter and quick match.
public class NetworkSyncTests : System.IDisposable
{
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public void Dispose()
    {
        Engine.Reset();
        PhotonStandIn.Reset();
        GameState.isOnline = false;
    }

    // This client creates a room and reaches character select; a guest joins and gets the next slot.
    static PhotonPlayer RoomWithGuest(string name)
    {
        OnlineTests.Lobby().CreateRoom(OnlineTests.Room(name, null));
        Assert.True(Engine.RunUntilScene("CharacterSelect", 300));
        PhotonPlayer guest = PhotonStandIn.AddRemotePlayer("guest");
        PhotonStandIn.DeliverAll();
        Engine.Frames(30);
        return guest;
    }

    // A room made by another client, listed in the lobby as the game's rooms are.
    static void RemoteRoom(string name)
    {
        var props = new Hashtable { { "NumPlayers", 1 }, { "OnlineService", (int)PlatformEnvironment.OnlineServiceType }, { "Mode", 0 } };
        PhotonStandIn.CreateRemoteRoom(name, new RoomOptions { MaxPlayers = 4, CustomRoomProperties = props,
            CustomRoomPropertiesForLobby = new[] { "NumPlayers", "OnlineService", "Mode" } });
    }

    // The room list's line prefab (scene data): a RoomScrollLine with its labels.
    static void ScrollLinePrefab()
    {
        var line = new GameObject("RoomScrollLine").AddComponent<RoomScrollLine>();
        EngineHost.FillBlankSceneData(line);
        EngineHost.MakeAsset(line.gameObject);
        Engine.Set(Engine.Find<RoomListGUI>(), "m_prefabScrollLine", line.gameObject);
    }

    [Fact]
    public void TheMasterGoesOnOnlyWhenEveryPlayerInGameReachedTheBarrier()
    {
        PhotonPlayer guest = RoomWithGuest("BARRIER");
        var net = NetworkEventManager.GetInstance();
        Assert.Equal(guest.ID, net.SlotReserved[1]);
        var slots = Engine.Slots();
        var hero = new GameObject("hero").AddComponent<PlayableCharacter>();
        slots[0].JoinGame(hero, null);
        slots[1].JoinGame(hero, new Platform.NetworkDummyInput());
        GameSession.Create(slots);

        net.StartCoroutine(net.StartSyncState());
        Engine.Frames(30);
        Assert.False(net.IsSyncDone);

        PhotonStandIn.ReceiveRpc(net.photonView, "RPCSetSyncRequest", new object[] { guest.ID }, guest); // the guest's arrives
        Engine.Frames(2);
        Assert.True(net.IsSyncDone);
        net.ResetSyncGameplay();
        Assert.True(net.IsSyncReleased);
    }

    [Fact]
    public void LeavingTheRoomInCharacterSelectGoesBackToTheLobbyThroughLoading()
    {
        RoomWithGuest("LEAVE");
        Engine.Find<NetworkCharSelectOnRoom>().PlayerLeaveRoom();
        Assert.True(Engine.RunUntilScene("Loading", 120));
        Assert.True(Engine.RunUntilScene("OnlineLobby", 120));
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void TheMasterRelaysAPlayersShopChangeToTheRoom()
    {
        PhotonPlayer guest = RoomWithGuest("SHOP");
        new GameObject("NetworkComboShop").AddComponent<NetworkComboShop>();
        Engine.Frames(1);

        guest.SetCustomProperties(new Hashtable { { "ShopPlayerSlotChange", "1;500;2;0;3;0;0;0;0;0;0" } });
        PhotonStandIn.DeliverAll();
        Assert.Equal("1;500;2;0;3;0;0;0;0;0;0", PhotonNetwork.room.customProperties["ShopPlayerSlot_1"]);
        Assert.False(guest.customProperties.ContainsKey("ShopPlayerSlotChange")); // relayed once
    }

    [Fact]
    public void ASearchListsOnlyTheRoomsWhoseNameHoldsTheText()
    {
        OnlineTests.Lobby(LobbyGUI.Mode.JoinRoom);
        RemoteRoom("ALPHA");
        RemoteRoom("BETA");
        ScrollLinePrefab();

        // the search pane's name field (scene data): a text container whose text input tells it OnTextChange
        var search = Engine.Find<SearchGUI>();
        var field = new GameObject("name");
        field.transform.SetParent(Engine.Get<Transform>(search, "m_pane"));
        var container = field.AddComponent<SettingTextContainer>();
        container.m_key = "name";
        container.m_selector = new GameObject("selector").AddComponent<tk2dSprite>();
        var input = field.AddComponent<TextInputController>();
        input.textInput = field.AddComponent<tk2dUITextInput>();
        input.textInput.sendMessageTarget = field;
        input.textInput.SendMessageOnTextChangeMethodName = "OnTextChange";
        search.Initialize();

        input.textInput.Text = "alp";
        GUIState.IsAllInputBlocked = false;
        search.GetType().GetMethod("OnSearchConfirmBtn", Any).Invoke(search, null);
        Engine.Frames(150);

        string[] listed = Object.FindObjectsOfType<RoomScrollLine>().Select(l => Engine.Get<tk2dTextMesh>(l, "m_nameTxt").text).ToArray();
        Assert.Equal(new[] { "ALPHA" }, listed);
    }

    [Fact]
    public void QuickMatchOpensTheInfoOfTheEarliestRoom()
    {
        OnlineTests.Lobby(LobbyGUI.Mode.QuickMatch);
        RemoteRoom("QUICK");
        var info = Engine.Find<RoomInfoGUI>();
        var faces = new tk2dSpriteAnimator[4];
        for (int i = 0; i < 4; i++) faces[i] = new GameObject("face").AddComponent<tk2dSprite>().gameObject.AddComponent<tk2dSpriteAnimator>();
        Engine.Set(info, "characterFaceArray", faces);
        Engine.Frames(60 * 8);
        Assert.Equal("QUICK", info.m_roomData.m_name);
        Assert.Equal(LobbyGUI.ViewState.RoomInfoView, Engine.Get<LobbyGUI.ViewState>(LobbyGUI.Instance, "m_curViewState"));
    }

    // A local player dropped from an online game (a lost controller) sends its game over to the others.
    [Fact]
    public void ALocalPlayerDroppedFromAnOnlineGameSendsItsGameOver()
    {
        RoomWithGuest("DROP");
        PlayerSlot slot = Engine.Slots()[0];
        slot.JoinGame(new GameObject("hero").AddComponent<PlayableCharacter>(), PlatformEnvironment.GetPlayerInput(-1));
        Assert.NotNull(slot.AssignedInput);
        slot.DropFromGame();
        Assert.Equal((int)PlayerSlot.PlayableState.GameOver, PhotonNetwork.player.customProperties["PSlot_0_state"]);
    }
}
