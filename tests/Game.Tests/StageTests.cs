using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Campaign stage play: a stage scene of the build's list with a session as CharacterSelect leaves it, waves,
// pause, game over and stage-clear routing. The roster and fighter prefabs are engine assets that are not
// here, so each test builds what they would hold on the blank placeholders Resources gives.
public class StageTests
{
    private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    // Roster prefab with two heroes, a fighter prefab, the platform made again so its save data sees the
    // roster, and a session with P1 in game, as CharSelectController.InitGameplay builds it.
    internal static PlayerSlot[] Boot()
    {
        Engine.Reset(true);
        GameState.isOnline = false;
        GameState.EnteredBonusStage = GameState.Level.None;
        GUIState.IsAllInputBlocked = GUIState.IsTransitioning = false;
        foreach (PlayableCharacter pc in Engine.Roster(2, true).charList) pc.resourcePath = "Players/StageHero";
        Engine.NewPlatform();
        Engine.FighterPrefab("Players/StageHero");

        PlayerSlot[] slots = Engine.Slots();
        PlatformEnvironment.GetConnectedControllerList()[0].AssociateWithPlayer(0);
        slots[0].JoinGame(PlayableCharacterList.GetCharacter(1), PlatformEnvironment.GetPlayerInput(0));
        Object.DontDestroyOnLoad(GameSession.Create(slots).gameObject);
        return slots;
    }

    // Level01 from the host's list. Blank scene data leaves the HUD without its reference points (so it
    // spawns nobody and sees no player alive); the HUD is built again here as the scene would hold it: four
    // slots, the HUD prefabs, the loading text in a panel.
    internal static InGameGUI Level01(PlayerSlot[] slots)
    {
        EngineHost.LoadScene("Level01");
        Object.Destroy(Camera.main.GetComponentInChildren<InGameGUI>(true).gameObject);
        Engine.Frames(1);
        GameObject go = new GameObject("InGameGUI");
        go.SetActive(false);
        InGameGUI gui = go.AddComponent<InGameGUI>();
        gui.playerHUDPrefab = new GameObject("PlayerHUD");
        gui.playerHUDPrefab.AddComponent<PlayerHUD>();
        gui.enemyHUDPrefab = new GameObject("EnemyHUD");
        gui.enemyHUDPrefab.AddComponent<EnemyHUD>();
        EngineHost.MakeAsset(gui.playerHUDPrefab);
        EngineHost.MakeAsset(gui.enemyHUDPrefab);
        gui.playerHUDReferencePointArr = new Transform[4];
        gui.playerEnemyHUDReferencePointArr = new Transform[4];
        gui.playerHUDStateTxtArr = new tk2dTextMesh[4];
        gui.playerHitCounterArr = new GameObject[4];
        gui.playerHitCountTxtArr = new tk2dTextMesh[4];
        gui.playerSelectArr = new InGameCharSelectSlot[4];
        for (int i = 0; i < 4; i++)
        {
            gui.playerHUDReferencePointArr[i] = new GameObject("Ref" + i).transform;
            gui.playerEnemyHUDReferencePointArr[i] = new GameObject("EnemyRef" + i).transform;
            gui.playerHUDStateTxtArr[i] = new GameObject("State" + i).AddComponent<tk2dTextMesh>();
            gui.playerHitCounterArr[i] = new GameObject("Hits" + i);
            gui.playerHitCountTxtArr[i] = new GameObject("HitsTxt" + i).AddComponent<tk2dTextMesh>();
            gui.playerSelectArr[i] = new GameObject("Select" + i).AddComponent<InGameCharSelectSlot>();
            EngineHost.FillBlankSceneData(gui.playerSelectArr[i]);
        }
        gui.animatedLoadingTxt = new GameObject("Loading").AddComponent<tk2dTextMesh>();
        gui.animatedLoadingTxt.transform.parent = new GameObject("LoadingPanel").transform;
        EngineHost.FillBlankSceneData(gui);
        go.SetActive(true);
        Engine.Frames(10);
        return gui;
    }

    [Fact]
    public void Level01SpawnsTheSessionFighterAndCountsTheClockDown()
    {
        PlayerSlot[] slots = Boot();
        InGameGUI gui = Level01(slots);
        StageController stage = Object.FindObjectOfType<StageController>();
        Engine.Frames(120);

        Assert.NotNull(slots[0].PlayerController);
        Assert.Contains(slots[0].PlayerController, stage.GetPlayers());
        Assert.Equal(InGameGUI.ViewState.Main, gui.CurrentGameState);
        Assert.InRange(stage.timeLeft, 97.5f, 98.9f);
        Assert.Equal("98", gui.stageTimerTxt.text);
    }

    [Fact]
    public void PauseStopsTheClockAndResumeRestartsIt()
    {
        PlayerSlot[] slots = Boot();
        InGameGUI gui = Level01(slots);
        StageController stage = Object.FindObjectOfType<StageController>();

        gui.OnPauseBtn(slots[0]);
        float paused = stage.timeLeft;
        Engine.Frames(30);
        Assert.True(StageController.IsGamePaused);
        Assert.Equal(InGameGUI.ViewState.PausePopup, gui.CurrentGameState);
        Assert.Equal(paused, stage.timeLeft);

        gui.OnResumeBtn();
        Engine.Frames(30);
        Assert.False(StageController.IsGamePaused);
        Assert.Equal(InGameGUI.ViewState.Main, gui.CurrentGameState);
        Assert.True(stage.timeLeft < paused);
    }

    [Fact]
    public void TheLastLifeLostEndsInGameOverWithTheClockStopped()
    {
        PlayerSlot[] slots = Boot();
        InGameGUI gui = Level01(slots);
        StageController stage = Object.FindObjectOfType<StageController>();

        for (int i = 0; i < 4; i++) slots[0].OnPlayerDead(slots[0].PlayerController, Vector2.zero);
        Engine.Frames(2);
        Assert.Equal(1, slots[0].RemainingLives);
        Assert.Equal(InGameGUI.ViewState.Main, gui.CurrentGameState);

        slots[0].OnPlayerDead(slots[0].PlayerController, Vector2.zero);
        Engine.Frames(2);
        Assert.Equal(PlayerSlot.PlayableState.GameOver, slots[0].SlotState);
        Assert.Equal(InGameGUI.ViewState.GameOver, gui.CurrentGameState);
        Assert.True(stage.isTimerPaused);
    }

    private static Wave MakeWave(int id, GameObject spawn, PlayableCharacter enemy)
    {
        GameObject go = new GameObject("Wave" + id);
        go.SetActive(false);
        Wave wave = go.AddComponent<Wave>();
        wave.i_id = id;
        wave.list_spawnPoint.Add(spawn);
        WaveConfig config = new WaveConfig { f_waveTime = 0.2f, list_sporadicEnemiesFor1Player = new List<PlayableCharacter>() };
        config.list_enemiesFor1Player = new List<PlayableCharacter> { enemy };
        config.i_maxEnemiesInSceneFor1Player = 2;
        wave.ForceLists(config);
        go.SetActive(true);
        return wave;
    }

    [Fact]
    public void AWaveSpawnsUpToItsCapAtItsSpawnPointAndTheNextWaveStartsWhenItsEnemiesAreDown()
    {
        Boot();
        new GameObject("PhotonManager").AddComponent<PhotonManager>(); // the title's: local play runs in an offline room
        PhotonManager.PlayInOfflineMode();
        GameObject stageGo = new GameObject("StageController");
        stageGo.AddComponent<PhotonView>();
        StageController stage = stageGo.AddComponent<StageController>();
        new GameObject("P1").AddComponent<NormalPlayerController>();

        GameObject enemyPrefab = Resources.Load<GameObject>("Enemies/StageEnemy");
        enemyPrefab.AddComponent<NormalPlayerController>().b_isEnemy = true;
        PlayableCharacter enemy = new GameObject("Enemy").AddComponent<PlayableCharacter>();
        enemy.characterID = 51;
        enemy.resourcePath = "Enemies/StageEnemy";

        GameObject spawn = new GameObject("Spawn");
        spawn.transform.position = new Vector3(300, -20, 0);
        Wave first = MakeWave(1, spawn, enemy);
        Wave second = MakeWave(2, spawn, enemy);
        TriggerOnWave chain = new GameObject("Chain").AddComponent<TriggerOnWave>();
        Engine.Set(chain, "m_wave", first);
        Engine.Set(chain, "m_onWaveEndEventReceiver", second.gameObject);
        Engine.Frames(2);

        first.StartWave();
        Engine.Frames(30);
        Assert.Same(first, stage.GetCurrentWave());
        Assert.Equal(2, stage.GetEnemyList().Count);
        Assert.All(stage.GetEnemyList(), e => Assert.Equal(new Vector2(300, -20), (Vector2)e.transform.position));

        foreach (PlayerController e in stage.GetEnemyList().ToArray()) Object.Destroy(e.gameObject);
        Engine.Frames(5);
        Assert.Same(second, stage.GetCurrentWave());
        Assert.Equal(2, stage.GetEnemyList().Count);
    }

    // The TRON/PAPER item picked up in a stage marks its bonus stage; the stage clear then sends play
    // there (saving it as the stage to continue from), or to the shop when none was entered.
    [Theory]
    [InlineData(Item.ITEM_TYPE.NONE, "ComboShopScene", GameState.Level.Level3, null)]
    [InlineData(Item.ITEM_TYPE.TRON, "LoadingAsync", GameState.Level.LevelEX1, "Level07")]
    [InlineData(Item.ITEM_TYPE.PAPER, "LoadingAsync", GameState.Level.LevelEX2, "Level08")]
    public void StageClearGoesWhereTheBonusItemAndStageSay(Item.ITEM_TYPE item, string scene, GameState.Level saved, string bonus)
    {
        PlayerSlot[] slots = Boot();
        InGameGUI gui = Level01(slots);
        PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().SetCurStage(GameState.Level.Level2);
        gui.GetItem(slots[0].PlayerController, item);

        Object.FindObjectOfType<StageClearEvent>().StartCoroutine("Run");
        Assert.True(Engine.RunUntilScene(scene, 900));
        Assert.Equal(saved, PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage);
        if (bonus != null) Assert.Equal(bonus, TempLoadAsync.LevelName);
    }

    // Level01's camera target with the configurations and the camera with the walk anchors the scene holds.
    internal static CameraController Cameras(out CameraTargetController target)
    {
        target = Object.FindObjectOfType<CameraTargetController>();
        foreach (string n in new[] { "m_onePlayerConfiguration", "m_twoPlayerConfiguration", "m_threePlayerConfiguration", "m_fourPlayerConfiguration" })
            Engine.Set(target, n, new CameraTargetConfiguration { ChangeDirectionSmoothSpeed = 1000 });
        StageReferences refs = Camera.main.GetComponent<StageReferences>();
        refs.anchor_lowerLeft.transform.localPosition = new Vector3(-200, 0, 0);
        refs.anchor_upperRight.transform.localPosition = new Vector3(200, 0, 0);
        CameraController cam = Camera.main.GetComponent<CameraController>();
        typeof(CameraController).GetMethod("Awake", Any).Invoke(cam, null);
        return cam;
    }

    // The camera target follows the fighter up to the limits an action list sets, and the camera eases after it.
    [Fact]
    public void TheCameraFollowsTheFighterButStaysWithinItsLimits()
    {
        PlayerSlot[] slots = Boot();
        Level01(slots);
        CameraController cam = Cameras(out CameraTargetController target);

        ActionSetCameraLimits limits = ScriptableObject.CreateInstance<ActionSetCameraLimits>();
        Engine.Set(limits, "m_camera", cam);
        Engine.Set(limits, "m_cameraTarget", target);
        Engine.Set(limits, "m_leftLimits", 0f);
        Engine.Set(limits, "m_rightLimits", 1000f);
        limits.Run();

        NormalPlayerController hero = slots[0].PlayerController;
        hero.info_anchors.go_lowerLeftAnchor = new GameObject("LL");
        hero.info_anchors.go_upperRightAnchor = new GameObject("UR");
        hero.transform.position = new Vector3(3000, 0, 0);
        hero.SetGroundReference(new Vector2(3000, 0));
        Engine.Frames(600);
        Assert.Equal(800f, target.transform.position.x);
        Assert.InRange(cam.transform.position.x, 595f, 600f);
    }

    // A box broken by a hit drops its food; the fighter picking it up heals, and at full life the same kind of
    // pickup gives its points instead; each item works once. A weapon picked up is held by its new owner.
    [Fact]
    public void ABrokenBoxDropsItsItemAndEachPickupGivesItsEffectOnce()
    {
        PlayerSlot[] slots = Boot();
        Level01(slots);
        NormalPlayerController hero = slots[0].PlayerController;
        int points = 0;
        hero.POINTS += p => points += p;
        System.Func<ItemResources> food = () =>
        {
            ItemResources f = new GameObject("Food").AddComponent<ItemResources>();
            f.enum_type = Item.ITEM_TYPE.FOOD;
            f.f_life = 30;
            f.i_points = 500;
            f.f_gravity = 300;
            return f;
        };
        ItemContainer box = new GameObject("Box").AddComponent<ItemContainer>();
        ItemResources chicken = food();
        box.item_dropItem = chicken;
        Engine.Frames(2);
        box.ReceiveHit(new Vector2(-50, 0), null, null, null);
        Engine.Frames(60);
        Assert.True(chicken.GetItemInScene());
        Assert.False(chicken.GetItemInAir());

        hero.CurrentLife = hero.GetMaxLife() - 10;
        hero.CatchItem(chicken);
        hero.CatchItem(chicken);
        Engine.Frames(2);
        Assert.Equal(hero.GetMaxLife(), hero.CurrentLife);
        Assert.Equal(0, points);
        Assert.True(chicken == null);

        ItemResources second = food();
        second.b_startInScene = true;
        Engine.Frames(2);
        hero.CatchItem(second);
        hero.CatchItem(second);
        Assert.Equal(500, points);

        ItemWeapon pipe = new GameObject("Pipe").AddComponent<ItemWeapon>();
        pipe.f_weaponLife = 3;
        pipe.i_dropQtd = 2;
        pipe.b_startInScene = true;
        Engine.Frames(2);
        hero.CatchItem(pipe);
        Assert.Same(pipe, hero.GetCurrentWeapon());
        Assert.Same(hero, pipe.GetPlayerOwner());
    }

    // A second keyboard pressing Start mid-stage takes the first free slot to its character pick; its choice
    // (the first hero is taken by P1, so it steps right to the next) brings a new fighter into the stage.
    [Fact]
    public void ASecondPadPressingStartDropsInWithAFreeCharacter()
    {
        PlayerSlot[] slots = Boot();
        Level01(slots);

        Engine.Press(KeyCode.KeypadEnter);
        Engine.Frames(2);
        Assert.Equal(PlayerSlot.PlayableState.SelectingCharacter, slots[1].SlotState);
        Engine.Press(KeyCode.KeypadEnter);
        Engine.Frames(2);
        Assert.Equal(PlayerSlot.PlayableState.SelectingCharacter, slots[1].SlotState);
        Engine.Press(KeyCode.RightArrow);
        Engine.Frames(2);
        Engine.Press(KeyCode.KeypadEnter);
        Engine.Frames(5);
        Assert.Equal(PlayerSlot.PlayableState.InGame, slots[1].SlotState);
        Assert.Equal(2, slots[1].ChosenCharacter.characterID);
        Assert.NotNull(slots[1].PlayerController);
        Assert.Equal(PlayerSlot.PlayableState.WaitForJoin, slots[2].SlotState);
    }

    // Stage clear by the level-selection action: a main stage goes on through the shop, a picked bonus item to
    // its bonus stage, and the end of a bonus stage back to the stage selection.
    [Theory]
    [InlineData(GameState.Level.Level1, Item.ITEM_TYPE.NONE, "ComboShopScene", GameState.Level.Level2)]
    [InlineData(GameState.Level.Level2, Item.ITEM_TYPE.TRON, "LoadingAsync", GameState.Level.LevelEX1)]
    [InlineData(GameState.Level.LevelEX2, Item.ITEM_TYPE.NONE, "LevelSelectScreen", GameState.Level.LevelEX2)]
    public void TheLevelSelectionActionRoutesByStageAndBonus(GameState.Level stage, Item.ITEM_TYPE item, string scene, GameState.Level next)
    {
        PlayerSlot[] slots = Boot();
        InGameGUI gui = Level01(slots);
        SaveData.ContinueData data = PlatformEnvironment.GetAppOwnerSaveData().GetContinueData();
        data.SetCurStage(stage);
        gui.GetItem(slots[0].PlayerController, item);

        ScriptableObject.CreateInstance<ActionLoadLevelSelectionScreen>().Run();
        Assert.True(Engine.RunUntilScene(scene, 5));
        Assert.Equal(next, data.InStage);
        if (scene != "LevelSelectScreen") return;
        CampaignScreenTests.StageSelect(); // with its own menu music player, it fades in and opens its input
        Engine.Frames(60);
        Assert.False(GUIState.IsAllInputBlocked);
    }

    // A fighter brought in mid-stage is set down at the spawn point nearest to the camera.
    [Fact]
    public void ANewFighterStandsAtTheSpawnPointNearestTheCamera()
    {
        PlayerSlot[] slots = Boot();
        Level01(slots);
        StageController stage = Object.FindObjectOfType<StageController>();
        Vector2 cam = Camera.main.transform.position;
        foreach (float dx in new[] { 300f, 40f, -200f })
            stage.spawnPoints.Add(new GameObject("Spawn") { transform = { position = cam + new Vector2(dx, 10) } });
        NormalPlayerController hero = null;
        stage.InstantiatePlayer(PlayableCharacterList.GetCharacter(2), slots[1], "Players/StageHero", c => hero = c);
        Engine.Frames(5);
        Assert.Equal(cam + new Vector2(40, 10), hero.GetGroundReference());
    }

    // The in-stage pick opened on a character its input has not unlocked (fighter 5 in a new save; online, a
    // guest's pick) gives up after one pass over the roster instead of stepping forever.
    [Fact]
    public void TheInStagePickOpenedOnALockedCharacterDoesNotStepForever()
    {
        Engine.Reset(true);
        GameState.isOnline = false;
        Engine.Roster(5, true);
        Engine.NewPlatform();
        PlayerSlot[] slots = Engine.Slots();
        PlatformEnvironment.GetConnectedControllerList()[0].AssociateWithPlayer(0);
        slots[0].JoinGame(PlayableCharacterList.GetCharacter(5), PlatformEnvironment.GetPlayerInput(0));
        GameSession session = GameSession.Create(slots);
        InGameCharSelectSlot pick = new GameObject("Select").AddComponent<InGameCharSelectSlot>();
        EngineHost.FillBlankSceneData(pick);

        Assert.True(System.Threading.Tasks.Task.Run(() => pick.Init(session, 0)).Wait(5000));
        Assert.Equal(PlayerSlot.PlayableState.SelectingCharacter, slots[0].SlotState);
    }

    // A wave started during the game pause spawns nobody and keeps its time until the pause ends.
    [Fact]
    public void AWaveWaitsOutTheGamePause()
    {
        Boot();
        new GameObject("PhotonManager").AddComponent<PhotonManager>();
        PhotonManager.PlayInOfflineMode();
        GameObject stageGo = new GameObject("StageController");
        stageGo.AddComponent<PhotonView>();
        StageController stage = stageGo.AddComponent<StageController>();
        new GameObject("P1").AddComponent<NormalPlayerController>();
        GameObject enemyPrefab = Resources.Load<GameObject>("Enemies/StageEnemy");
        enemyPrefab.AddComponent<NormalPlayerController>().b_isEnemy = true;
        PlayableCharacter enemy = new GameObject("Enemy").AddComponent<PlayableCharacter>();
        enemy.characterID = 51;
        enemy.resourcePath = "Enemies/StageEnemy";
        Wave wave = MakeWave(1, new GameObject("Spawn"), enemy);
        Engine.Frames(2);

        StageController.IsGamePaused = true;
        try
        {
            wave.StartWave();
            Engine.Frames(30);
            Assert.Empty(stage.GetEnemyList());
            Assert.Equal(0.2f, Engine.Get<float>(wave, "f_currentTime"));
        }
        finally { StageController.IsGamePaused = false; }
        Engine.Frames(30);
        Assert.Equal(2, stage.GetEnemyList().Count);
    }
}
