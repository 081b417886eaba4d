using UnityEngine;
using Xunit;

// Versus: a Versus_ stage of the build's list with a GameVersusSession as CharacterSelect leaves it, the end
// (last fighter standing or time-out), the result panel run by the finish event's cut-scene, and the exit.
// The roster, fighter prefab and the HUD's data are built here as the prefabs and the scene would hold them.
public class VersusTests : System.IDisposable
{
    // Later tests start offline, in campaign mode.
    public void Dispose()
    {
        PhotonStandIn.Reset();
        GameState.isOnline = false;
        GameState.currentPlayMode = GameState.Game_Mode.CAMPAIGN;
    }

    // Roster prefab with heroes 1 and 2 (their versus prefab), the platform made again, and a versus
    // session with P1 and P2 in game, as CharSelectController.InitGameplay builds it.
    private static PlayerSlot[] Boot()
    {
        Engine.Reset(true);
        GameState.isOnline = false;
        GameState.currentPlayMode = GameState.Game_Mode.VERSUS;
        GUIState.IsAllInputBlocked = GUIState.IsTransitioning = false;
        PhotonManager.PlayInOfflineMode();
        foreach (PlayableCharacter pc in Engine.Roster(2, true).charList) pc.resourcePath = pc.resourcePathVersus = "Players/VersusHero";
        Engine.NewPlatform();
        GameObject fighter = Engine.FighterPrefab("Players/VersusHero");
        if (fighter.GetComponent<PhotonView>() == null) fighter.AddComponent<PhotonView>();

        PlayerSlot[] slots = Engine.Slots();
        for (int i = 0; i < 2; i++)
        {
            PlatformEnvironment.GetConnectedControllerList()[i].AssociateWithPlayer(i);
            slots[i].JoinGame(PlayableCharacterList.GetCharacter(i + 1), PlatformEnvironment.GetPlayerInput(i));
        }
        Object.DontDestroyOnLoad(GameVersusSession.CreateVersus(slots).gameObject);
        return slots;
    }

    // A stage event: off-screen inside the stage anchors, it runs a one-step cut-scene when turned on.
    private static VisibleInFrustum Event(GameObject gui, AC.Action step, string field, object value)
    {
        Engine.Set(step, field, value);
        AC.Cutscene cutscene = new GameObject("Cutscene").AddComponent<AC.Cutscene>();
        cutscene.actions.Add(step);
        VisibleInFrustum e = new GameObject("Event").AddComponent<VisibleInFrustum>();
        e.eventReceiver = cutscene.gameObject;
        e.gameObject.SetActive(false);
        e.transform.parent = gui.transform;
        return e;
    }

    // Online: this client is the master of a room on the server stand-in, with its network event manager.
    internal static void Online()
    {
        PhotonStandIn.Reset();
        PhotonNetwork.ConnectUsingSettings("versus");
        PhotonStandIn.DeliverAll();
        PhotonNetwork.CreateRoom("VS");
        PhotonStandIn.DeliverAll();
        GameState.isOnline = true;
        GameObject go = new GameObject("NetworkEventManager");
        go.SetActive(false);
        EngineHost.FillBlankSceneData(go.AddComponent<NetworkEventManager>());
        go.SetActive(true);
        Object.DontDestroyOnLoad(go);
    }

    // The HUD prefab with its labels, bars and face; the life count sits in a panel of its own.
    private static GameObject Hud()
    {
        GameObject go = new GameObject("PlayerHUD");
        T Part<T>(string name, Transform parent = null) where T : Component
        {
            GameObject part = new GameObject(name);
            part.transform.parent = parent ?? go.transform;
            return part.AddComponent<T>();
        }
        PlayerHUD hud = go.AddComponent<PlayerHUD>();
        hud.characterName = Part<tk2dTextMesh>("Name");
        hud.playerScore = Part<tk2dTextMesh>("Score");
        hud.lifeCount = Part<tk2dTextMesh>("Lives", new GameObject("LivesPanel").transform);
        hud.lifeCount.transform.parent.parent = go.transform;
        hud.hpBar = Part<tk2dClippedSprite>("Hp");
        hud.specialBar = new[] { Part<tk2dClippedSprite>("Super1"), Part<tk2dClippedSprite>("Super2") };
        hud.minValue = new[] { 0f, 50f };
        hud.maxValue = new[] { 50f, 100f };
        hud.playerMarker = Part<tk2dSprite>("Marker");
        hud.playerFace = Part<tk2dSprite>("Face");
        hud.playerMarkerSpriteID = new int[4];
        EngineHost.MakeAsset(go);
        return go;
    }

    // A Versus_ stage from the host's list. Blank scene data leaves the HUD without its reference points and
    // parents it under its own loading text, so it is built again here as the scene would hold it, with its
    // opening event (resumes the clock) and finish event (the result panel's Run as a complex event).
    private static InGameGUI_Versus Stage(string scene = "Versus_Level01")
    {
        EngineHost.LoadScene(scene);
        Object.Destroy(Camera.main.GetComponentInChildren<InGameGUI_Versus>(true).gameObject);
        Engine.Frames(1);
        StageReferences refs = Camera.main.GetComponent<StageReferences>();
        refs.anchor_lowerLeft.transform.position = new Vector3(-100, 0, 0);
        refs.anchor_upperRight.transform.position = new Vector3(100, 0, 0);
        ConfigEndVersusGUI panel = Object.FindObjectOfType<ConfigEndVersusGUI>();
        panel.pElement = new GameObject[4];
        for (int i = 0; i < 4; i++) panel.pElement[i] = new GameObject("P" + (i + 1));

        GameObject go = new GameObject("InGameGUI_Versus");
        go.SetActive(false);
        InGameGUI_Versus gui = go.AddComponent<InGameGUI_Versus>();
        gui.firstLevelEvent = Event(go, ScriptableObject.CreateInstance<ActionResumeTimer>(), "m_stageController", Object.FindObjectOfType<StageController>());
        gui.finishEvent = Event(go, ScriptableObject.CreateInstance<ActionComplexEvent>(), "m_complexEventScript", panel);
        gui.playerHUDPrefab = Hud();
        gui.playerHUDReferencePointArr = new Transform[4];
        gui.playerHitCounterArr = new GameObject[4];
        gui.playerHitCountTxtArr = new tk2dTextMesh[4];
        for (int i = 0; i < 4; i++)
        {
            gui.playerHUDReferencePointArr[i] = new GameObject("Ref" + i).transform;
            gui.playerHitCounterArr[i] = new GameObject("Hits" + i);
            gui.playerHitCountTxtArr[i] = new GameObject("HitsTxt" + i).AddComponent<tk2dTextMesh>();
        }
        gui.animatedLoadingTxt = new GameObject("Loading").AddComponent<tk2dTextMesh>();
        gui.animatedLoadingTxt.transform.parent = new GameObject("LoadingPanel").transform;
        EngineHost.FillBlankSceneData(gui);
        go.SetActive(true);
        Engine.Frames(10);
        return gui;
    }

    private static void Is(string panel, int winner)
    {
        ConfigEndVersusGUI end = Object.FindObjectOfType<ConfigEndVersusGUI>();
        Assert.Equal(panel == "wins", end.winsElement.activeSelf);
        Assert.Equal(panel == "draw", end.drawElement.activeSelf);
        if (winner >= 0) for (int i = 0; i < 4; i++) Assert.Equal(i == winner, end.pElement[i].activeSelf);
    }

    [Fact]
    public void TheLastFighterStandingWinsTheMatch()
    {
        PlayerSlot[] slots = Boot();
        InGameGUI_Versus gui = Stage();
        StageController stage = Object.FindObjectOfType<StageController>();
        Assert.Equal(InGameGUI_Versus.ViewState.Main, gui.GetCurrentGameState);
        Assert.Contains(slots[0].PlayerController, stage.GetPlayers());
        Assert.Contains(slots[1].PlayerController, stage.GetPlayers());
        Assert.Equal(PlayerSlot.PlayableState.GameOver, slots[2].SlotState);

        slots[1].OnPlayerDead(slots[1].PlayerController, Vector2.zero);
        Engine.Frames(10);
        Assert.Equal(PlayerSlot.PlayableState.GameOver, slots[1].SlotState);
        Assert.True(gui.IsGameOver);
        Assert.True(stage.isTimerPaused);
        Is("wins", 0);
        object save = Engine.Get<object>(PlatformEnvironment.GetSaveDataForPlayerInput(slots[0].AssignedInput), "m_saveData");
        Assert.Equal(1u << (int)GameAchievement.WonVSMatch - 32, Engine.Get<uint>(save, "achieves2"));
    }

    // The HUD's touch super button: its item sends the press and the release to P1's handlers (the campaign HUD's too).
    [Fact]
    public void TheTouchSuperButtonPressesTheSpecialAndItsReleaseLetsGo()
    {
        Boot();
        InGameGUI_Versus gui = Stage();
        GameObject hud = new GameObject("HUD");
        hud.SetActive(false);
        InGameGUI campaign = hud.AddComponent<InGameGUI>();
        Engine.Set(campaign, "m_gameSession", Engine.Get<GameSession>(gui, "m_gameSession"));
        Platform.TouchJoystickInput touch = new GameObject("Touch").AddComponent<Platform.TouchJoystickInput>();
        touch.AssociateWithPlayer(0);
        foreach (System.Action[] button in new[] { new System.Action[] { gui.OnP1SuperBtn, gui.OnP1SuperBtnRelease },
            new System.Action[] { campaign.OnP1SuperBtn, campaign.OnP1SuperBtnRelease } })
        {
            button[0]();
            touch.UpdateKeyStates();
            Assert.True(touch.SpecialPressed);
            button[1]();
            touch.UpdateKeyStates();
            Assert.True(touch.SpecialRelease);
        }
    }

    // At time-out every fighter is still in; the panel names the one with the most life left, or a draw.
    [Theory]
    [InlineData(30f, "wins", 1)]
    [InlineData(0f, "draw", -1)]
    public void TheTimeOutEndsTheMatchOnTheLifeLeft(float p2Extra, string panel, int winner)
    {
        PlayerSlot[] slots = Boot();
        InGameGUI_Versus gui = Stage();
        slots[1].PlayerController.CurrentLife = slots[0].PlayerController.CurrentLife + p2Extra;
        Engine.Set(Object.FindObjectOfType<StageController>(), "<timeLeft>k__BackingField", 0.2f);
        Engine.Frames(40);
        Assert.True(gui.IsGameOver);
        Assert.Equal(PlayerSlot.PlayableState.InGame, slots[0].SlotState);
        Is(panel, winner);
    }

    // Skipping the result leaves for the scene the mode names: character select offline, the title online
    // (where the match syncs through the network event manager before it starts).
    [Theory]
    [InlineData(false, "CharacterSelect")]
    [InlineData(true, "TitleScreen")]
    public void SkippingTheResultExitsToTheSceneOfTheMode(bool online, string scene)
    {
        PlayerSlot[] slots = Boot();
        if (online) Online();
        InGameGUI_Versus gui = Stage();
        Assert.Equal(InGameGUI_Versus.ViewState.Main, gui.GetCurrentGameState);
        slots[0].OnPlayerDead(slots[0].PlayerController, Vector2.zero);
        Engine.Frames(10);
        Assert.True(gui.IsGameOver);
        gui.OnSkipGameOverBtn();
        Assert.True(Engine.RunUntilScene(scene, 10));
    }

    [Fact]
    public void StartPausesTheMatchAndTheConfirmedExitFadesToCharacterSelect()
    {
        Boot();
        InGameGUI_Versus gui = Stage();
        StageController stage = Object.FindObjectOfType<StageController>();
        Engine.Press(KeyCode.Return);
        float paused = stage.timeLeft;
        Engine.Frames(30);
        Assert.Equal(InGameGUI_Versus.ViewState.PausePopup, gui.GetCurrentGameState);
        Assert.True(StageController.IsGamePaused);
        Assert.Equal(paused, stage.timeLeft);

        gui.OnExitBtn();
        gui.OnConfirmExitBtn();
        Engine.Frames(5);
        Assert.Equal("Versus_Level01", EngineHost.ActiveSceneName);
        Assert.True(Engine.RunUntilScene("CharacterSelect", 120));
        Assert.Equal("LevelSelectScreen", SaveScreenController.NextLevel);
    }

    // A Versus_ stage played without a session (from the editor) makes the default one: P1 and P2 on
    // the first two controllers with characters 1 and 2, spawned in the offline room.
    [Fact]
    public void AStageWithoutSessionPlaysTheDefaultVersus()
    {
        Boot();
        Object.Destroy(Object.FindObjectOfType<GameVersusSession>().gameObject);
        PhotonNetwork.offlineMode = false;
        Engine.Frames(1);
        Stage("Versus_Level03");
        GameVersusSession session = Object.FindObjectOfType<GameVersusSession>();
        Assert.NotNull(PhotonNetwork.room);
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(i + 1, session.GetPlayer(i).ChosenCharacter.characterID);
            Assert.Equal(1, session.GetPlayer(i).RemainingLives);
            Assert.NotNull(session.GetPlayer(i).PlayerController.GetPhotonView());
        }
    }

    // The time-out is raised once, not again on every later frame while the clock stays at zero.
    [Fact]
    public void TheTimeOutIsRaisedOnce()
    {
        PlayerSlot[] slots = Boot();
        InGameGUI_Versus gui = Stage();
        int raised = 0;
        System.Action count = () => raised++;
        StageController.OnTimeUp += count;
        try
        {
            Engine.Set(Object.FindObjectOfType<StageController>(), "<timeLeft>k__BackingField", 0.2f);
            Engine.Frames(40);
            Assert.True(gui.IsGameOver);
            Assert.Equal(1, raised);
        }
        finally { StageController.OnTimeUp -= count; }
    }
}
