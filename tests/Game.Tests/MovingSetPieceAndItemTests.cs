using System.Linq;
using UnityEngine;
using Xunit;

// Stage set pieces and items: the Tigradas burst, the traffic event, the truck, the
// escort car, a weapon worn out in hand and a box that cracks before it breaks, each built on Level01
// with the session's fighter as a stage prefab would hold it (art clips made here).
public class MovingSetPieceAndItemTests
{
    internal static NormalPlayerController Stage()
    {
        PlayerSlot[] slots = StageTests.Boot();
        StageTests.Level01(slots);
        GameState.currentDifficulty = GameState.Game_Difficulty.IZZY;
        return slots[0].PlayerController;
    }

    static tk2dSpriteAnimator Anim(GameObject go, params string[] clips)
    {
        if (go.GetComponent<tk2dSprite>() == null) go.AddComponent<tk2dSprite>();
        tk2dSpriteAnimator a = go.GetComponent<tk2dSpriteAnimator>() ?? go.AddComponent<tk2dSpriteAnimator>();
        tk2dSpriteAnimation lib = go.AddComponent<tk2dSpriteAnimation>();
        lib.clips = clips.Select(c => new tk2dSpriteAnimationClip(c, 30, tk2dSpriteAnimationClip.WrapMode.Once,
            new[] { new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame() })).ToArray();
        a.Library = lib;
        return a;
    }

    // The sprite child whose AnimatedSpriteObject hands itself to its owner (that starts the owner).
    static void Art(DynamicLevelObject owner, params string[] clips)
    {
        GameObject go = new GameObject("Art");
        go.SetActive(false);
        go.transform.parent = owner.transform;
        Anim(go, clips);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<AnimatedSpriteObject>().Owner = owner;
        go.SetActive(true);
    }

    static T Hitbox<T>(Component owner, float w, float h) where T : PlayerColliderInfo
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.parent = owner.transform;
        go.transform.localPosition = Vector3.zero;
        go.AddComponent<BoxCollider>().size = new Vector3(w, h, 10);
        T info = go.AddComponent<T>();
        info.enum_colliderType = PlayerColliderInfo.COLLIDER_TYPE.HIT;
        info.Awake();
        return info;
    }

    static AttackInfo Blow(float damage) { return new AttackInfo { list_configurations = { new AttackConfigurations { f_damage = damage } } }; }

    // The wave's start schedules the burst: the template and its clones (2 rows of 2 and 4 lanes)
    // rush left from the spawn point.
    [Fact]
    public void AWaveStartSendsTheWholeTigradaGridRushingLeft()
    {
        Stage();
        TigradaObject tigrada = new GameObject("Tigrada").AddComponent<TigradaObject>();
        tigrada.hit = Blow(5);
        tigrada.HitCollider = Hitbox<TigradaHitInfo>(tigrada, 20, 20);
        Art(tigrada, "Run");
        GameObject waveGo = new GameObject("Wave");
        waveGo.SetActive(false);
        Wave wave = waveGo.AddComponent<Wave>();
        wave.waveConfig_easy = new WaveConfig { f_waveTime = 0.05f };
        GameObject go = new GameObject("Burst");
        go.SetActive(false);
        TigradasBurst burst = go.AddComponent<TigradasBurst>();
        burst.Tigrada = tigrada;
        burst.SpawnPoint = new GameObject("Spawn").transform;
        burst.SpawnPoint.position = new Vector3(600, -40, 0);
        burst.Root = new GameObject("Root").transform;
        burst.Size = new Rect(0, -80, 100, -20);
        burst.Waves = new[] { wave };
        burst.LastWaves = wave;
        burst.BlinkWarning = new GameObject("Warning").AddComponent<MovingObstacleWarning>();
        burst.BlinkWarning.Animator = Anim(burst.BlinkWarning.gameObject);
        burst.BlinkWarning.minimunDistanceForTrigger = -1;
        go.SetActive(true);
        Engine.Frames(5);
        Assert.Equal(7, burst.Root.GetComponentsInChildren<TigradaObject>(true).Length + 1);

        burst.Waves[0].WaveStarted(wave);
        for (int i = 0; i < 1000 && Object.FindObjectsOfType<TigradaObject>().Length < 7; i++) { System.Threading.Thread.Sleep(5); Engine.Frames(1); }
        Assert.Equal(7, Object.FindObjectsOfType<TigradaObject>().Length);
        System.Threading.Thread.Sleep(100);
        Engine.Frames(5);
        float x = tigrada.transform.position.x;
        Engine.Frames(10);
        Assert.True(tigrada.transform.position.x < x);
    }

    // The traffic event sends a car along its road from the start limit; the car's lane is the road
    // it drives on, so it hits a fighter standing there; past the end limit it comes round again
    // until the cut-scene ends the event.
    [Fact]
    public void TheTrafficEventDrivesCarsAlongTheRoadHittingAFighterOnItUntilItEnds()
    {
        Stage().transform.position = new Vector3(5000, 0, 0);
        NormalPlayerController hero = FightingTests.Fighter(false, 0, true);
        hero.LimitPlayerInGamePlayLane(false);
        hero.ResetPlayer(new Vector2(0, -60), 0);

        MovingObstacles car = new GameObject("Car").AddComponent<MovingObstacles>();
        car.hit = Blow(1);
        car.damage_easy = 20;
        car.Collider = Hitbox<MovingObstaclesInfo>(car, 40, 20);
        car.transform.position = new Vector3(-5000, -60, 0);
        Art(car, "Drive");
        GameObject go = new GameObject("Traffic");
        go.SetActive(false);
        MovingObstacleEvent traffic = go.AddComponent<MovingObstacleEvent>();
        traffic.Obstacles = new System.Collections.Generic.List<GameObject> { car.gameObject };
        traffic.Speed = 600;
        Transform start = new GameObject("Start").transform, end = new GameObject("End").transform;
        start.position = new Vector3(-300, -60, 0);
        end.position = new Vector3(300, -60, 0);
        Engine.Set(traffic, "m_startLimit", start);
        Engine.Set(traffic, "m_endLimit", end);
        go.SetActive(true);
        Engine.Frames(120);
        float life = hero.CurrentLife;

        traffic.Interact();
        Engine.Frames(40);
        Assert.True(hero.CurrentLife < life);
        float x = car.transform.position.x;
        Engine.Frames(60);
        Assert.True(car.transform.position.x < x);
        traffic.CutsceneEnded();
        Assert.True(traffic.Ended);
        Assert.False(car.gameObject.activeSelf);
    }

    // The truck appears when triggered, runs at full speed after its cut-scene, pulls a fighter who
    // fell behind back to his respawn point, and ends its run at its end limit.
    [Fact]
    public void TheTruckRunsToItsEndLimitAndPullsFallenFightersForward()
    {
        NormalPlayerController hero = Stage();
        GameObject go = new GameObject("Truck");
        go.SetActive(false);
        Truck truck = go.AddComponent<Truck>();
        truck.Collider = Hitbox<TruckColliderInfo>(truck, 50, 20);
        truck.BigCollider = Hitbox<TruckColliderInfo>(truck, 80, 20);
        truck.WallCollider = new GameObject("Wall");
        truck.EndLimit = new GameObject("End").transform;
        truck.EndLimit.position = new Vector3(400, 0, 0);
        truck.Waves = new Wave[0];
        truck.RespawnPoints = Enumerable.Range(0, 4).Select(i => new GameObject("Respawn").transform).ToArray();
        truck.RespawnPoints[0].position = new Vector3(150, -30, 0);
        truck.FullSpeed = 900;
        truck.Idle = "Idle"; truck.Moving = "Moving"; truck.Breaked = "Breaked";
        go.SetActive(true);
        Art(truck, "Idle", "Moving", "Breaked");
        int ended = 0;
        truck.OnAnctionEnded += () => ended++;
        Engine.Frames(2);
        Assert.False(truck.WallCollider.activeSelf);

        truck.Interact();
        Assert.True(truck.WallCollider.activeSelf);
        hero.SetGroundReference(new Vector2(0, -30));
        PlayerSlot slot = Object.FindObjectOfType<GameSession>().GetPlayer(0);
        slot.actionDead(slot, Vector2.zero, false);
        Assert.Equal(new Vector2(150, -30), hero.GetGroundReference());

        truck.CutSceneEnded();
        Engine.Frames(120);
        Assert.Equal(1, ended);
        Assert.False(truck.Collider.gameObject.activeSelf);
        float x = truck.transform.position.x;
        Engine.Frames(10);
        Assert.Equal(x, truck.transform.position.x);
    }

    // The escort car slows to its stop while the camera pans to its mark; then the door opens and the
    // camera target's own processing comes back.
    [Fact]
    public void TheEscortCarStopsAtItsMarkAndOpensItsDoor()
    {
        Stage();
        CameraTargetController target = Object.FindObjectOfType<CameraTargetController>();
        GameObject go = new GameObject("Escort");
        go.SetActive(false);
        Escort escort = go.AddComponent<Escort>();
        Engine.Set(escort, "m_escortFinalPosition", new GameObject("Stop").transform);
        Engine.Set(escort, "m_cameraFinalPosition", new GameObject("CamStop").transform);
        Engine.Set(escort, "m_escortStartSpeed", 600f);
        Engine.Set(escort, "m_escortEndSpeed", 100f);
        Engine.Set(escort, "m_cameraStartSpeed", 900f);
        Engine.Set(escort, "m_cameraEndSpeed", 300f);
        Engine.Set(escort, "m_waitTime", 0.1f);
        Engine.Set(escort, "m_stoppedAnimation", "Stopped");
        Engine.Set(escort, "m_cameraTarget", target);
        EngineHost.FillBlankSceneData(escort);
        Anim(Engine.Get<Component>(escort, "m_escortAnimation").gameObject, "Stopped");
        GameObject car = Engine.Get<GameObject>(escort, "m_escort");
        GameObject door = Engine.Get<GameObject>(escort, "m_porta");
        car.transform.position = new Vector3(-500, 0, 0);
        door.SetActive(false);
        go.SetActive(true);
        Engine.Frames(2);

        escort.StartCoroutine("Run");
        Engine.Frames(30);
        Assert.True(target.IgnoreProcessing);
        Engine.Frames(600);
        Assert.InRange(car.transform.position.x, -0.1f, 0.1f);
        Assert.True(door.activeSelf);
        Assert.False(target.IgnoreProcessing);
    }

    // Online, the owner's own spawn comes back through the server; one that arrives after the cut-scene
    // ended the event leaves it ended instead of starting the traffic again.
    [Fact]
    public void AnOwnSpawnArrivingAfterTheEndLeavesTheTrafficEventEnded()
    {
        Stage();
        PhotonStandIn.Reset();
        PhotonNetwork.ConnectUsingSettings("1");
        PhotonStandIn.DeliverAll();
        PhotonNetwork.CreateRoom("TRAFFIC");
        PhotonStandIn.DeliverAll();
        Assert.True(PhotonNetwork.inRoom);
        GameState.isOnline = true;
        try
        {
            MovingObstacles car = new GameObject("Car").AddComponent<MovingObstacles>();
            car.hit = Blow(1);
            car.Collider = Hitbox<MovingObstaclesInfo>(car, 40, 20);
            Art(car, "Drive");
            GameObject go = new GameObject("Traffic");
            go.SetActive(false);
            MovingObstacleEvent traffic = go.AddComponent<MovingObstacleEvent>();
            traffic.Obstacles = new System.Collections.Generic.List<GameObject> { car.gameObject };
            traffic.Speed = 600;
            Transform start = new GameObject("Start").transform, end = new GameObject("End").transform;
            start.position = new Vector3(-300, -60, 0);
            end.position = new Vector3(300, -60, 0);
            Engine.Set(traffic, "m_startLimit", start);
            Engine.Set(traffic, "m_endLimit", end);
            go.SetActive(true);
            Engine.Frames(2);

            traffic.Interact();
            Engine.Frames(1); // the owner sends its spawn via the server
            traffic.CutsceneEnded();
            Assert.True(traffic.Ended);
            PhotonStandIn.DeliverAll(); // the spawn arrives back
            Engine.Frames(5);
            Assert.True(traffic.Ended);
            Assert.False(car.gameObject.activeSelf);
        }
        finally
        {
            GameState.isOnline = false;
            PhotonStandIn.Reset();
        }
    }
}
