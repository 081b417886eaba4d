using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stage set-pieces (Locadora*, Beco*, Parque*, Elevator*) and the stage triggers they rest on, in Level01 of
// the host's list with the session StageTests builds; each object is built as the stage scene would hold it.
public class SetPieceTests
{
    private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    // Level01 with P1 in game; the camera target gets the configurations, anchors and limits the scene holds.
    private static NormalPlayerController Stage(float heroX = 0)
    {
        PlayerSlot[] slots = StageTests.Boot();
        StageTests.Level01(slots);
        Engine.Set(typeof(CameraShake), "_isDestroying", false);
        CameraController cam = StageTests.Cameras(out CameraTargetController target);
        cam.f_limitRight = 8000;
        target.SetLimits(0, 8000, false, true);
        NormalPlayerController hero = slots[0].PlayerController;
        hero.info_anchors.go_lowerLeftAnchor = new GameObject("LL");
        hero.info_anchors.go_upperRightAnchor = new GameObject("UR");
        hero.transform.position = new Vector3(heroX, 40, 0);
        hero.SetGroundReference(new Vector2(heroX, 40));
        return hero;
    }

    private static void AssertControlHandedBack(NormalPlayerController hero)
    {
        Assert.IsNotType<AnimateUserInput>(hero.GetPlayerInput().GetCurrentUserInput());
        Assert.False(hero.GetInEvent());
        Assert.False(GUIState.IsAllInputBlocked);
        Assert.False(Object.FindObjectOfType<StageController>().isTimerPaused);
    }

    // The stage's first event: the HUD switches on its VisibleInFrustum, which calls the video-store start once
    // it is on screen; the players are set at their start points and walked in by scripted input with the clock
    // stopped, then get their own input back.
    [Fact]
    public void TheVideoStoreStartPlacesThePlayersAndHandsControlBack()
    {
        NormalPlayerController hero = Stage();
        LocadoraStartEvent start = new GameObject("LocadoraStart").AddComponent<LocadoraStartEvent>();
        EngineHost.FillBlankSceneData(start);
        start.fadeObj.color = Color.black;
        GameObject trigger = new GameObject("FirstEvent");
        trigger.SetActive(false);
        trigger.AddComponent<VisibleInFrustum>().eventReceiver = start.gameObject;
        trigger.SetActive(true);
        Engine.Frames(30);

        Assert.Equal(new Vector3(-86, 61, 0), hero.transform.position);
        Assert.IsType<AnimateUserInput>(hero.GetPlayerInput().GetCurrentUserInput());
        Assert.True(hero.GetInEvent() && GUIState.IsAllInputBlocked);
        Assert.True(Object.FindObjectOfType<StageController>().isTimerPaused);
        Engine.Frames(60 * 11);
        Assert.False(start.fadeObj.gameObject.activeSelf);
        AssertControlHandedBack(hero);
    }

    // The counter scene leaves the clock stopped and the players scripted behind a white fade, with the camera
    // moved into the alley; the alley start then walks them in and gives control back.
    [Fact]
    public void TheCounterSceneMovesOnToTheAlleyWhoseStartGivesControlBack()
    {
        NormalPlayerController hero = Stage(1700);
        CameraController cam = Camera.main.GetComponent<CameraController>();
        LocadoraBalcaoEvent counter = new GameObject("Balcao").AddComponent<LocadoraBalcaoEvent>();
        BecoStartEvent alley = new GameObject("Beco").AddComponent<BecoStartEvent>();
        EngineHost.FillBlankSceneData(counter);
        EngineHost.FillBlankSceneData(alley);
        counter.SendMessage("Interact");
        Engine.Frames(60 * 10);

        Assert.Equal(new[] { 1972f, 5000f }, new[] { cam.f_limitLeft, cam.f_limitRight });
        Assert.Equal(1f, counter.fadeObj.color.a);
        Assert.True(hero.GetInEvent() && GUIState.IsAllInputBlocked);
        Assert.True(Object.FindObjectOfType<StageController>().isTimerPaused);

        alley.fadeObj = counter.fadeObj;
        alley.SendMessage("Interact");
        Engine.Frames(60 * 15);
        Assert.False(alley.fadeObj.gameObject.activeSelf);
        AssertControlHandedBack(hero);
    }

    // The park's end walks the players into the arena, plays the boss intro on the zoom camera, then gives the
    // main camera and control back, locks the camera in the arena and starts the boss.
    [Fact]
    public void TheParkEndPlaysTheBossIntroThenStartsTheBoss()
    {
        NormalPlayerController hero = Stage(4960);
        Engine.Frames(300);
        ParqueEndEvent end = new GameObject("ParqueEnd").AddComponent<ParqueEndEvent>();
        end.mainCam = Camera.main;
        end.bossController = BossTests.Build<HardIzzyController, HardIzzyAnimation>(out _); // the stage holds the boss
        EngineHost.FillBlankSceneData(end);
        end.bossController.gameObject.SetActive(false);
        end.zoomCam.gameObject.SetActive(false);
        end.SendMessage("Interact");
        Engine.Frames(60 * 30);

        CameraController cam = end.mainCam.GetComponent<CameraController>();
        Assert.True(end.mainCam.gameObject.activeSelf);
        Assert.False(end.zoomCam.gameObject.activeSelf);
        Assert.True(end.bossController.gameObject.activeSelf);
        Assert.Equal(new[] { 4740f, 8000f }, new[] { cam.f_limitLeft, cam.f_limitRight });
        AssertControlHandedBack(hero);
    }

    private static Wave MakeWave(string name, float time)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        Wave wave = go.AddComponent<Wave>();
        wave.list_spawnPoint.Add(new GameObject("Spawn"));
        wave.ForceLists(new WaveConfig { f_waveTime = time, list_enemiesFor1Player = new List<PlayableCharacter>() });
        go.SetActive(true);
        return wave;
    }

    // Each elevator step waits for both its wave and its ride (doors closed, then the eased scroll) before the
    // next cutscene; the last step runs the short cutscene when the cutscene dialogs are off.
    [Fact]
    public void TheElevatorRunsTheNextCutsceneOnlyWhenItsWaveAndRideHaveEnded()
    {
        Stage();
        GameObject root = new GameObject("Elevator");
        root.SetActive(false);
        ElevatorEvent lift = root.AddComponent<ElevatorEvent>();
        lift.Waves = new[] { MakeWave("W0", 0.2f), MakeWave("W1", 0.2f) };
        tk2dSpriteAnimator door = root.AddComponent<tk2dSpriteAnimator>();
        door.Library = root.AddComponent<tk2dSpriteAnimation>();
        door.Library.clips = new[] { new tk2dSpriteAnimationClip("Close", 10, tk2dSpriteAnimationClip.WrapMode.Once, new[] { new tk2dSpriteAnimationFrame() }) };
        lift.Doors = lift.DoorsLight = new[] { door, door };
        lift.DoorCloseAnimationName = lift.DoorLightCloseAnimationName = "Close";
        lift.PoolingSystems = new[] { root.AddComponent<ScenarioLoop>() };
        lift.SidePoolingSystem = root.AddComponent<MovingObjectsController>();
        var layer = new MovingObjectsLayer { ObjectsInLayer = new List<GameObject> { new GameObject("Wall") }, LayerSpeed = 80, UseFixedLength = true, FixedLength = 10 };
        Engine.Set(lift.SidePoolingSystem, "m_objectsToMove", new List<MovingObjectsLayer> { layer });
        lift.BGLayerSpeed = new[] { 100f, 100f };
        lift.BGLayerDuration = new[] { 1f, 1f };
        lift.Cutscenes = new AC.Cutscene[2];
        for (int i = 0; i < 3; i++)
        {
            AC.Cutscene c = new GameObject("Cutscene" + i).AddComponent<AC.Cutscene>();
            c.triggerTime = 100;
            if (i < 2) lift.Cutscenes[i] = c; else lift.FinalCutsceneIfSkipActive = c;
        }
        EngineHost.FillBlankSceneData(lift.PoolingSystems[0]);
        EngineHost.FillBlankSceneData(lift.SidePoolingSystem);
        EngineHost.FillBlankSceneData(lift);
        root.SetActive(true);
        Engine.Frames(2);

        lift.CloseDoors();
        lift.StartWave();
        Engine.Frames(40); // wave over, ride still going
        Assert.Equal(100f, lift.PoolingSystems[0].Speed);
        Assert.False(lift.Cutscenes[0].IsRunning);
        Engine.Frames(60);
        Assert.Equal(0f, lift.PoolingSystems[0].Speed);
        Assert.True(lift.Cutscenes[0].IsRunning);

        GameState.currentCutsceneDialogsEnabled = false;
        lift.StartWave();
        lift.CloseDoors();
        Engine.Frames(100);
        GameState.currentCutsceneDialogsEnabled = true;
        Assert.True(lift.FinalCutsceneIfSkipActive.IsRunning);
        Assert.False(lift.Cutscenes[1].IsRunning);
    }

    // A wave set in the stage to follow a fighter starts once that fighter reaches its left range line.
    [Fact]
    public void AWaveStartsWhenItsTriggerObjectReachesItsRangeLine()
    {
        NormalPlayerController hero = Stage();
        Wave wave = MakeWave("Wave", 5);
        wave.b_triggerWithCamera = false;
        wave.go_triggerObject = hero.gameObject;
        wave.go_rangeLeft = new GameObject("RangeLeft");
        wave.go_rangeLeft.transform.position = new Vector3(400, 0, 0);
        StageController stage = Object.FindObjectOfType<StageController>();
        Engine.Frames(30);
        Assert.Null(stage.GetCurrentWave());

        hero.transform.position = new Vector3(400, 40, 0);
        Engine.Frames(2);
        Assert.Same(wave, stage.GetCurrentWave());
    }

    // A trigger that all players must pass fires its receiver once the players in the game have passed it.
    [Fact]
    public void AnAllPlayersProximityTriggerFiresWhenEveryPlayerInTheGameHasPassed()
    {
        NormalPlayerController hero = Stage();
        GameObject receiver = new GameObject("Receiver");
        receiver.SetActive(false);
        PlayerProximityTrigger trigger = new GameObject("Trigger").AddComponent<PlayerProximityTrigger>();
        trigger.transform.position = new Vector3(300, 0, 0);
        Engine.Set(trigger, "m_allPlayersMustTrigger", true);
        Engine.Set(trigger, "m_turnOnReceiver", true);
        Engine.Set(trigger, "m_eventReceiver", receiver);
        Engine.Frames(10);
        Assert.False(receiver.activeSelf);

        hero.SetGroundReference(new Vector2(320, 40));
        Engine.Frames(10);
        Assert.True(receiver.activeSelf);
    }

    // The pool hands out its inactive copies under the Spawner, and a despawned copy is put back, not destroyed.
    [Fact]
    public void TheSpawnerHandsOutPooledCopiesAndTakesThemBack()
    {
        Engine.Reset();
        GameObject crate = new GameObject("Crate");
        EngineHost.MakeAsset(crate);
        Spawner spawner = new GameObject("Spawner").AddComponent<Spawner>();
        spawner.caches = new[] { new Spawner.ObjectCache { prefab = crate, cacheSize = 2 } };
        typeof(Spawner).GetMethod("Awake", Any).Invoke(spawner, null);
        Engine.Frames(3);

        GameObject a = Spawner.Spawn(crate, new Vector3(5, 0, 0), Quaternion.identity);
        GameObject b = Spawner.Spawn(crate, Vector3.zero, Quaternion.identity);
        Assert.NotSame(a, b);
        Assert.True(a.activeSelf && a.transform.parent == spawner.transform && a.transform.position.x == 5);
        Spawner.Despawn(a);
        Engine.Frames(1);
        Assert.False(a == null || a.activeSelf);
        Assert.Same(a, Spawner.Spawn(crate, Vector3.zero, Quaternion.identity));
    }

    // A scenario loop given a single piece clones it so two pieces scroll; the clone, hidden past the right
    // limit at first, comes into view once it scrolls in.
    [Fact]
    public void AOnePieceScenarioLoopShowsItsClonedPieceWhenItScrollsIn()
    {
        Engine.Reset();
        GameObject go = new GameObject("Loop");
        go.SetActive(false);
        ScenarioLoop loop = go.AddComponent<ScenarioLoop>();
        loop.BackgroundPool = new[] { new GameObject("Piece") };
        loop.ForegroundPool = new GameObject[0];
        loop.UseFixedLenghtForAll = true;
        loop.FixedLenght = 100;
        loop.Speed = 100;
        loop.DisplaceDirection = Vector3.right;
        loop.Left = new GameObject("Left").transform;
        loop.Right = new GameObject("Right").transform;
        loop.Right.position = new Vector3(100, 0, 0);
        go.SetActive(true);
        Engine.Frames(2);
        GameObject clone = loop.BackgroundPool[1];
        Assert.False(clone.activeSelf);

        Engine.Frames(90); // the clone has scrolled from x 100 to about -50
        Assert.True(clone.activeSelf);
    }
}
