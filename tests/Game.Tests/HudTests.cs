using Platform;
using UnityEngine;
using XInputDotNetPure;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// The campaign HUD's popups and endings (pause options and exit, lost pad, game over offline and online, bonus
// stage), on Level01 as StageTests builds it; then the stage's own rules: time up, respawn, a special in action
// holding level objects and the camera shake, and a boss death's routing. The buttons' dispatch names are scene
// data, so each test wires the buttons it presses.
public class HudTests : System.IDisposable
{
    readonly string m_levelName = TempLoadAsync.LevelName;

    public void Dispose()
    {
        GamePad.ResetAll();
        PhotonStandIn.Reset();
        GameState.isOnline = false;
        StageController.SpecialInAction = false;
        TempLoadAsync.LevelName = m_levelName;
    }

    static void Wire(GUIButtonDispatcher b, Component target, string method)
    {
        tk2dUIItem item = b.GetComponent<tk2dUIItem>();
        item.sendMessageTarget = b.gameObject; item.SendMessageOnClickMethodName = "OnBtnClick";
        b.target = target.gameObject; b.onClickMethod = method;
    }

    static void Keys(params KeyCode[] keys)
    {
        foreach (KeyCode k in keys) { Engine.Press(k); Engine.Frames(3); }
    }

    static void Pad(bool connected)
    {
        GamePad.SetState(PlayerIndex.One, new GamePadState(connected, new GamePadButtons(), new GamePadDPad(), new GamePadThumbSticks(), new GamePadTriggers()));
    }

    // P1 on the keyboard: Return pauses, S/W move, O is the action, U is back.
    [Fact]
    public void PauseOptionsSetTheVolumeAndTheConfirmedExitSavesItAndGoesToTheTitle()
    {
        InGameGUI gui = StageTests.Level01(StageTests.Boot());
        Wire(gui.pausePopupOptionsBtn, gui, "OnOptionsBtn");
        Wire(gui.pausePopupExitBtn, gui, "OnExitBtn");
        Wire(gui.exitPopupConfirmBtn, gui, "OnConfirmExitBtn");

        Keys(KeyCode.Return, KeyCode.S, KeyCode.O, KeyCode.A);
        Assert.Equal(InGameGUI.ViewState.OptionsPopup, gui.CurrentGameState);
        Assert.Equal("90%", gui.volumeBGMOption.text);
        Keys(KeyCode.U, KeyCode.S, KeyCode.O);
        Assert.Equal(InGameGUI.ViewState.ExitConfirmPopup, gui.CurrentGameState);
        Keys(KeyCode.U);
        Assert.Equal(InGameGUI.ViewState.PausePopup, gui.CurrentGameState);
        Keys(KeyCode.W, KeyCode.O, KeyCode.O);
        Assert.True(Engine.RunUntilScene("TitleScreen", 300));

        Engine.Reset();
        Engine.NewPlatform();
        PlatformEnvironment.LoadSaveData(PlatformEnvironment.GetAppOwnerInput());
        Engine.Frames(10);
        Assert.Equal(0.9f, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeBGM, 3);
    }

    // P2's pad disconnects (also while P1 has the game paused): the stage pauses under the lost-pad popup, whose
    // drop button waits 1.5 s; dropping P2 or plugging the pad back resumes the game.
    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void ALostPadHoldsTheStageUnderItsPopupUntilDroppedOrBack(bool paused, bool reconnect)
    {
        Engine.Set(typeof(XInputController), "OnControllerEvent", null);
        GamePad.ResetAll();
        PlayerSlot[] slots = StageTests.Boot();
        Pad(true);
        Engine.Frames(62);
        IPlatformInput pad = PlatformEnvironment.GetConnectedControllerList()[2];
        pad.AssociateWithPlayer(1);
        slots[1].JoinGame(PlayableCharacterList.GetCharacter(2), pad);
        InGameGUI gui = StageTests.Level01(slots);
        Wire(gui.inputLostPopupDropBtn, gui, "OnDropPlayerBtn");
        if (paused) Keys(KeyCode.Return);

        Pad(false);
        Keys(KeyCode.O);
        Assert.Equal(InGameGUI.ViewState.InputLostPopup, gui.CurrentGameState);
        Assert.True(StageController.IsGamePaused);
        Assert.False(gui.pausePopupPanel.activeSelf);
        Assert.Equal(PlayerSlot.PlayableState.InGame, slots[1].SlotState);

        if (reconnect) { Pad(true); Engine.Frames(3); }
        else { Engine.Frames(90); Keys(KeyCode.O); }
        Assert.Equal(InGameGUI.ViewState.Main, gui.CurrentGameState);
        Assert.False(StageController.IsGamePaused);
        Assert.False(gui.inputLostPanel.activeSelf);
        Assert.Equal(reconnect ? PlayerSlot.PlayableState.InGame : PlayerSlot.PlayableState.GameOver, slots[1].SlotState);
    }

    // After the game-over animation, offline play waits for Start and online play leaves by itself. Online, the
    // bonus stage named in the room ("NextLevel") is handed to the network event manager when the stage starts.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GameOverGoesToTheTitleOnStartOfflineAndByItselfOnline(bool online)
    {
        PlayerSlot[] slots = StageTests.Boot();
        if (online)
        {
            VersusTests.Online();
            PhotonNetwork.room.SetCustomProperties(new Hashtable { { "FriendlyFire", false }, { "NextLevel", (int)GameState.Level.LevelEX2 } });
        }
        InGameGUI gui = StageTests.Level01(slots);
        if (online) Assert.Equal(GameState.Level.LevelEX2, NetworkEventManager.GetInstance().CurrentLevel);

        for (int i = 0; i < 5; i++) slots[0].OnPlayerDead(slots[0].PlayerController, Vector2.zero);
        Engine.Frames(2);
        Assert.Equal(InGameGUI.ViewState.GameOver, gui.CurrentGameState);
        Assert.True(GUIState.IsTransitioning);
        Engine.Frames(200);
        Assert.Equal(online ? "TitleScreen" : "Level01", EngineHost.ActiveSceneName);
        if (online) return;
        Keys(KeyCode.Return);
        Assert.True(Engine.RunUntilScene("TitleScreen", 120));
    }

    [Fact]
    public void ABonusStageUnlocksItsAchievementForThePlayersInGameEightSecondsIn()
    {
        PlayerSlot[] slots = StageTests.Boot();
        TempLoadAsync.LevelName = "Level07";
        StageTests.Level01(slots);
        Engine.Frames(440);
        Assert.DoesNotContain(Engine.Log, l => l.Contains("EnteredBonusStage"));
        Engine.Frames(60);
        Assert.Contains(Engine.Log, l => l.Contains("Unlocked Achievement: EnteredBonusStage2"));
    }

    [Fact]
    public void TimeUpKillsTheFightersAndRestartsTheClock()
    {
        PlayerSlot[] slots = StageTests.Boot();
        StageTests.Level01(slots);
        StageController stage = Object.FindObjectOfType<StageController>();
        typeof(StageController).GetProperty("timeLeft").SetValue(stage, 0.005f);
        Engine.Frames(1);
        Assert.Equal(0f, slots[0].PlayerController.CurrentLife);
        Assert.InRange(stage.timeLeft, 98.9f, 99f);
        Engine.Frames(60);
        Assert.InRange(stage.timeLeft, 98f, 98.9f);
    }

    // A fighter down with lives left comes back with full life on the ground point nearest to where it fell
    // inside the band the camera's anchors make (5 to 90 above the lower anchor).
    [Fact]
    public void AFighterDownWithLivesLeftRespawnsInsideTheCameraBand()
    {
        PlayerSlot[] slots = StageTests.Boot();
        StageTests.Level01(slots);
        StageReferences refs = Camera.main.GetComponent<StageReferences>();
        refs.anchor_lowerLeft.transform.position = new Vector3(-100, 0, 0);
        refs.anchor_upperRight.transform.position = new Vector3(100, 200, 0);
        Engine.Frames(2);
        NormalPlayerController hero = slots[0].PlayerController;
        hero.CurrentLife = 0;
        slots[0].OnPlayerDead(hero, new Vector2(500, -40));
        Assert.Equal(new Vector2(100, 5), hero.GetGroundReference());
        Assert.Equal(hero.GetMaxLife(), hero.CurrentLife);
    }

    // A full-screen special (SpecialInAction) holds the level objects (their sprites pause once) and the camera
    // shake; both go on afterwards and a sine shake easing out ends where the camera started.
    [Fact]
    public void ASpecialInActionHoldsLevelObjectsAndTheCameraShakeUntilItEnds()
    {
        Engine.Reset();
        Engine.Set(typeof(CameraShake), "_isDestroying", false);
        Engine.Set(typeof(CameraShake), "_instance", null);
        Transform cam = new GameObject("Camera").AddComponent<Camera>().transform;
        DynamicLevelObject owner = new GameObject("Object").AddComponent<DynamicLevelObject>();
        GameObject art = new GameObject("Art");
        art.SetActive(false);
        art.AddComponent<AnimatedSpriteObject>().Owner = owner;
        art.SetActive(true);
        int pauses = 0, resumes = 0;
        bool ended = false;
        owner.OnPause += () => pauses++;
        owner.OnResume += () => resumes++;
        CameraShake.Instance.OnShakeEnd += () => ended = true;

        CameraShake.Instance.ShakeInX(CameraShakeMode.SINE, CameraEaseMode.OUT, 10f, 0.5f, false);
        Engine.Frames(8);
        float x = cam.localPosition.x;
        Assert.True(x > 3f);
        StageController.SpecialInAction = true;
        Engine.Frames(60);
        Assert.Equal(x, cam.localPosition.x);
        Assert.True(owner._animatedSprite.animation.Paused);
        StageController.SpecialInAction = false;
        Engine.Frames(30);
        Assert.True(ended);
        Assert.Equal(0f, cam.localPosition.x, 3);
        Assert.False(owner._animatedSprite.animation.Paused);
        Assert.Equal((1, 1), (pauses, resumes));
    }

    // The boss's dying starts its first receiver, its death the second; the wave in progress is finished and
    // every enemy left is killed.
    [Fact]
    public void ABossDeathRunsItsEventsFinishesTheWaveAndKillsTheEnemiesLeft()
    {
        StageTests.Boot();
        GameObject stageGo = new GameObject("StageController");
        stageGo.AddComponent<PhotonView>();
        StageController stage = stageGo.AddComponent<StageController>();
        NormalPlayerController boss = new GameObject("Boss").AddComponent<NormalPlayerController>();
        NormalPlayerController enemy = new GameObject("Enemy").AddComponent<NormalPlayerController>();
        enemy.b_isEnemy = true;
        enemy.CurrentLife = 50;
        stage.AddRemoveCharacters(enemy);
        Wave wave = new GameObject("Wave").AddComponent<Wave>();
        stage.WaveStarted(wave);
        OnBossDeadEvent ev = new GameObject("OnBossDead").AddComponent<OnBossDeadEvent>();
        DynamicLevelObject dying = new GameObject("Dying").AddComponent<DynamicLevelObject>();
        DynamicLevelObject dead = new GameObject("Dead").AddComponent<DynamicLevelObject>();
        int started = 0, ended = 0;
        dying.OnTrigger += () => started++;
        dead.OnTrigger += () => ended++;
        ev.Boss = boss; ev.StartDeadEventReceiver = dying.gameObject; ev.eventReceiver = dead.gameObject;
        Engine.Frames(2);

        boss.DEAD_START(boss, Vector2.zero);
        Assert.Equal((1, 0), (started, ended));
        Assert.Same(wave, stage.GetCurrentWave());
        boss.DEAD(boss, Vector2.zero);
        Assert.Equal((1, 1), (started, ended));
        Assert.Null(stage.GetCurrentWave());
        Assert.Equal(0f, enemy.CurrentLife);
    }
}
