using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The boss fights: each boss built as its stage prefab holds it (controller, art with
// clips, BossLife and one setup per phase), fought with frames; phase change at the life its rule
// names, the phase's attack, and the death reaching OnBossDeadEvent's receiver.
public class BossTests
{
    // ---- building the scene data a boss prefab and its stage would hold ----

    static tk2dSpriteAnimationClip Clip(string name, int frames = 3)
    {
        var f = new tk2dSpriteAnimationFrame[frames];
        for (int i = 0; i < frames; i++) f[i] = new tk2dSpriteAnimationFrame();
        return new tk2dSpriteAnimationClip(name, 30, tk2dSpriteAnimationClip.WrapMode.Once, f);
    }

    /// <summary>An attack whose one configuration plays the clip of its name.</summary>
    static AttackInfo Attack(string clip)
    {
        var a = new AttackInfo();
        a.list_configurations.Add(new AttackConfigurations { str_animation = clip, f_damage = 1 });
        return a;
    }

    /// <summary>The boss object (inactive) with its art child: the animation class with every clip
    /// name field set to its own name and a library holding those clips.</summary>
    internal static T Build<T, A>(out A art) where T : PlayerController where A : PlayerAnimation
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T boss = go.AddComponent<T>();
        var artGo = new GameObject("art");
        artGo.transform.parent = go.transform;
        art = artGo.AddComponent<A>();
        var clips = new List<tk2dSpriteAnimationClip>();
        foreach (FieldInfo f in typeof(A).GetFields())
            if (f.FieldType == typeof(string) && f.DeclaringType != typeof(PlayerAnimation))
            { f.SetValue(art, f.Name); clips.Add(Clip(f.Name)); }
        foreach (FieldInfo f in typeof(T).GetFields())
            if (f.FieldType == typeof(AttackInfo))
            { f.SetValue(boss, Attack(f.Name)); clips.Add(Clip(f.Name)); }
            else if (f.FieldType == typeof(List<string>))
            { f.SetValue(boss, new List<string> { f.Name }); clips.Add(Clip(f.Name)); }
        clips.Add(Clip("Void"));
        var lib = artGo.AddComponent<tk2dSpriteAnimation>();
        lib.clips = clips.ToArray();
        art.animator_sprAnimatorBase = artGo.AddComponent<tk2dSpriteAnimator>();
        art.animator_sprAnimatorBase.Library = lib;
        art.spr_base = artGo.GetComponent<tk2dSprite>() ?? artGo.AddComponent<tk2dSprite>();
        art.playerController_player = boss;
        boss.animation_playerAnimation = art;
        boss.b_isEnemy = true;
        return boss;
    }

    static StageController stage;
    static NormalPlayerController player;

    /// <summary>The stage's StageController (kept asleep) with one player standing at a point.</summary>
    static void Stage(Vector2 playerAt)
    {
        Engine.Reset();
        StageController.IsGamePaused = false;
        StageController.SpecialInAction = false;
        GameState.isOnline = false; // an online test before leaves it set, with its room
        GameState.currentDifficulty = GameState.Game_Difficulty.NORMAL;
        var sgo = new GameObject("stage"); sgo.SetActive(false);
        stage = sgo.AddComponent<StageController>();
        var pgo = new GameObject("player"); pgo.SetActive(false);
        player = pgo.AddComponent<NormalPlayerController>();
        pgo.transform.position = playerAt;
        player.SetGroundReference(playerAt);
        stage.AddRemoveCharacters(player);
        GameSession.Create(Engine.Slots());
    }

    /// <summary>The stage's OnBossDeadEvent watching the boss, its receiver a cut-scene.</summary>
    static AC.Cutscene EndEvent(PlayerController boss)
    {
        var cut = new GameObject("cutscene").AddComponent<AC.Cutscene>();
        cut.triggerTime = 60;
        var ev = new GameObject("event").AddComponent<OnBossDeadEvent>();
        ev.Boss = boss; ev.eventReceiver = cut.gameObject;
        return cut;
    }

    static BossLife Life(float life, float first, float second)
    {
        return new BossLife { f_lifeForOnePlayer = life, f_firstRangeForOnePlayer = first, f_secondRangeForOnePlayer = second };
    }

    static GenericAABB Area(GameObject owner, Vector2 size)
    {
        var go = new GameObject("area"); go.transform.parent = owner.transform;
        var a = go.AddComponent<GenericAABB>();
        a.collider_area = go.AddComponent<BoxCollider>();
        a.collider_area.size = new Vector3(size.x, size.y, 1);
        return a;
    }

    [Fact]
    public void SrRoberto_MidPhasePunchesItsComboAndDeathReachesTheEndEvent()
    {
        Stage(new Vector2(200, 0));
        var boss = Build<SrRobertoController, SrRobertoAnimation>(out var art);
        boss.bossLife_normal = Life(100, 60, 30);
        boss.setup_normalBasic = new SrRobertoSetup { f_timeToAuthorizeGlitchCombo = 99, i_minPunchsInCombo = 1, i_maxPunchsInCombo = 2, f_damageFactorOutOfGlitch = 1 };
        boss.setup_normalFirstRange = new SrRobertoSetup { f_timeToAuthorizeGlitchCombo = 99, i_minPunchsInCombo = 3, i_maxPunchsInCombo = 4, f_damageFactorOutOfGlitch = 1 };
        boss.setup_normalSecondRange = boss.setup_normalFirstRange;
        boss.aabb_punch = Area(boss.gameObject, new Vector2(40, 40));
        boss.v2_alignMargin = new Vector2(5, 5);
        boss.stageController_stageController = stage;
        boss.b_turnOn = true;
        EngineHost.FillBlankSceneData(boss);
        EngineHost.FillBlankSceneData(art);
        boss.gameObject.SetActive(true);
        var cut = EndEvent(boss);
        Engine.Frames(30);
        Assert.Equal(PlayerController.LIFE_LEVEL.HIGH, boss.GetCurrentLifeLevel());
        Assert.False(boss.AttackInAction);
        boss.CurrentLife = 59;
        player.SetGroundReference(new Vector2(10, 0));
        Engine.Frames(2);
        Assert.Equal(PlayerController.LIFE_LEVEL.MID, boss.GetCurrentLifeLevel());
        Assert.Equal(SrRobertoController.ACTION_TYPE.PUNCH, boss.GetCurrentAction());
        Assert.Equal("attackInfo_punch2", art.animator_sprAnimatorBase.CurrentClip.name);
        boss.ReceiveHit(null, null, player, new AttackInfo { list_configurations = { new AttackConfigurations { f_damage = 100 } } }, Vector3.zero, true);
        Engine.Frames(30);
        Assert.True(cut.IsRunning);
    }

    /// <summary>Runs frames until the condition holds, at most max; whether it holds.</summary>
    static bool Until(Func<bool> condition, int max = 300)
    {
        for (int i = 0; i < max && !condition(); i++) Engine.Frames(1);
        return condition();
    }

    static AttackInfo Blow(float damage)
    {
        return new AttackInfo { list_configurations = { new AttackConfigurations { f_damage = damage } } };
    }

    [Fact]
    public void HardIzzy_MidPhaseThrowsItsBarrelsAndDeathReachesTheEndEvent()
    {
        Stage(new Vector2(200, 0));
        var boss = Build<HardIzzyController, HardIzzyAnimation>(out var art);
        boss.bossLife_normal = Life(100, 60, 30);
        boss.setup_normalBasic = new HardIzzySetup { f_stayTimeToStartThrowBarrels = 0.5f, i_minBarrels = 1, i_maxBarrels = 1, i_maxHitsToStun = 5, f_damageFactor = 1, f_damageFactorOutOfStun = 1 };
        boss.setup_normalFirstRange = new HardIzzySetup { f_stayTimeToStartThrowBarrels = 0.5f, i_minBarrels = 3, i_maxBarrels = 3, i_maxHitsToStun = 5, f_damageFactor = 1, f_damageFactorOutOfStun = 1 };
        boss.setup_normalSecondRange = boss.setup_normalFirstRange;
        boss.stageController_stageController = stage;
        boss.b_turnOn = true;
        EngineHost.FillBlankSceneData(boss);
        EngineHost.FillBlankSceneData(art);
        boss.gameObject.SetActive(true);
        var cut = EndEvent(boss);
        Engine.Frames(5);
        Assert.Equal(PlayerController.LIFE_LEVEL.HIGH, boss.GetCurrentLifeLevel());
        boss.CurrentLife = 59;
        Assert.True(Until(() => boss.AttackInAction));
        Assert.Equal(PlayerController.LIFE_LEVEL.MID, boss.GetCurrentLifeLevel());
        Assert.Equal("attackInfo_throwBarrelsFirst", art.animator_sprAnimatorBase.CurrentClip.name);
        Assert.Equal(2, Engine.Get<int>(boss, "i_currentBarrels"));
        boss.ReceiveHit(null, null, player, Blow(100), Vector3.zero, true);
        Engine.Frames(60);
        Assert.True(cut.IsRunning);
    }

    /// <summary>A boss (inactive) on setups that differ only in life rules (life 100, ranges 60/30),
    /// each setup given to <paramref name="setup"/> first (null: damage factors 1), its stage data
    /// filled; the stage's points the setup names are laid out by the caller.</summary>
    internal static T Boss<T, A>(out A art, Action<string, object> setup = null) where T : PlayerController where A : PlayerAnimation
    {
        Stage(new Vector2(200, 0));
        var boss = Build<T, A>(out art);
        foreach (FieldInfo f in typeof(T).GetFields())
        {
            if (f.FieldType == typeof(BossLife)) f.SetValue(boss, Life(100, 60, 30));
            else if (f.Name.StartsWith("setup_"))
            {
                object s = Activator.CreateInstance(f.FieldType);
                foreach (FieldInfo g in f.FieldType.GetFields())
                    if (g.Name.StartsWith("f_damage")) g.SetValue(s, 1f);
                setup?.Invoke(f.Name, s);
                f.SetValue(boss, s);
            }
        }
        boss.stageController_stageController = stage;
        typeof(T).GetField("b_turnOn").SetValue(boss, true);
        EngineHost.FillBlankSceneData(boss);
        EngineHost.FillBlankSceneData(art);
        return boss;
    }

    /// <summary>Moves a point the boss holds (filled as its child) to a place of the stage.</summary>
    static void Place(GameObject g, float x, float y) { g.transform.parent = null; g.transform.position = new Vector3(x, y, 0); }

    /// <summary>HIGH at full life, MID below the first range, and a deadly blow reaching the end event.</summary>
    static void PhaseAndDeath<T, A>() where T : PlayerController where A : PlayerAnimation
    {
        var boss = Boss<T, A>(out var art);
        foreach (string limit in new[] { "go_lowerLeftLimit", "go_upperRightLimit" })
            if (typeof(T).GetField(limit) != null)
                Place((GameObject)typeof(T).GetField(limit).GetValue(boss), limit.Contains("lower") ? -100 : 100, limit.Contains("lower") ? 0 : 100);
        boss.gameObject.SetActive(true);
        var cut = EndEvent(boss);
        Engine.Frames(30);
        Assert.Equal(PlayerController.LIFE_LEVEL.HIGH, boss.GetCurrentLifeLevel());
        boss.CurrentLife = 59;
        Engine.Frames(2);
        Assert.Equal(PlayerController.LIFE_LEVEL.MID, boss.GetCurrentLifeLevel());
        boss.ReceiveHit(null, null, player, Blow(100), Vector3.zero, true);
        Assert.True(Until(() => cut.IsRunning));
    }

    [Fact] public void Jujurandir_MidPhaseAndDeathReachesTheEndEvent() { PhaseAndDeath<JujurandirController, JujurandirAnimation>(); }
    [Fact] public void CyberBruno_MidPhaseAndDeathReachesTheEndEvent() { PhaseAndDeath<CyberBrunoController, CyberBrunoAnimation>(); }

    /// <summary>Espirro: MID at the first range; the special hits its setup counts make it drop Evandrinho
    /// (the drop clip's event, at the P_BULLET point of its sprite), who falls and cries; death
    /// drops, walks, falls and reaches the end event and the "Beat Espirro" bit of the player's save.</summary>
    [Fact]
    public void Espirro_MidPhaseDropsEvandrinhoAndDeathReachesTheEndEventAndTheSave()
    {
        var boss = Boss<EspirroController, EspirroAnimation>(out var art, (n, s) => ((EspirroSetup)s).i_maxHitsToStun = 1);
        var input = new Platform.KeyboardInput(0);
        UnityEngine.Object.FindObjectOfType<GameSession>().GetPlayer(0).JoinGame(null, input);
        var coll = new GameObject("sprites").AddComponent<tk2dSpriteCollectionData>();
        coll.spriteDefinitions = new[] { new tk2dSpriteDefinition { customColliders = new[] { new tk2dSpriteColliderDefinition("P_BULLET", new Vector3(10, 20, 0), Vector3.one) } } };
        art.spr_base.SetSprite(coll, 0);
        var drop = art.animator_sprAnimatorBase.Library.GetClipByName("str_drop").frames[1];
        drop.triggerEvent = true; drop.eventInfo = "DropEvandrinho";
        var evanGo = new GameObject("evandrinho"); // Espirro's prefab holds him
        evanGo.transform.parent = boss.transform;
        var evan = boss.controller_evandrinho = evanGo.AddComponent<EvandrinhoController>();
        EngineHost.FillBlankSceneData(evan);
        evan.f_gravity = 300; evan.f_ySpeed = 50;
        boss.gameObject.SetActive(true);
        var cut = EndEvent(boss);
        Engine.Frames(5);
        boss.CurrentLife = 59;
        Engine.Frames(2);
        Assert.Equal(PlayerController.LIFE_LEVEL.MID, boss.GetCurrentLifeLevel());
        boss.SpecialReceiveHit(null, null, player, Blow(1), new Vector3(300, 0, 0));
        Assert.Equal(EspirroController.PLAYER_STATE.DROP_EVANDRINHO, boss.GetPlayerState());
        Assert.True(Until(() => evan.GetPlayerState() == EvandrinhoController.PLAYER_STATE.CRY));
        Assert.False(boss.GetEspirroWithEvandrinho());
        boss.ReceiveHit(null, null, player, Blow(100), Vector3.zero, true);
        Assert.True(Until(() => cut.IsRunning));
        var json = PlatformEnvironment.GetSaveDataForPlayerInput(input).ToJsonData();
        uint achieves1 = uint.Parse(System.Text.RegularExpressions.Regex.Match(json, "\"achieves1\": (\\d+)").Groups[1].Value);
        Assert.NotEqual(0u, achieves1 & (1u << (int)GameAchievement.BeatEspirro));
    }

    /// <summary>Final boss: a ground hit puts it in damage; at the setup's minimum life it jumps to
    /// the table (over the air limit, down on the table), recharges and comes back in its first
    /// range; a second trip enters the second range, where (after its wave trip) the minimum life is
    /// lethal and its death jump reaches the end event.</summary>
    [Fact]
    public void FinalBoss_TableTripsChangeItsRangeAndDeathReachesTheEndEvent()
    {
        var boss = Boss<BossController, BossAnimation>(out var art, (n, s) =>
        {
            var b = (BossSetup)s;
            b.f_minLife = 0.3f; b.f_rechargePercentage = 0.8f; b.i_minHitsToBlock = b.i_maxHitsToBlock = 9;
            if (n.Contains("Second")) b.list_enemiesLanes.Add(0.5f);
        });
        boss.v2_jumpOnTheTableVelocity = new Vector2(0, 300); boss.f_gravity = 600; boss.f_rechargeVelocity = 5;
        Place(boss.go_airLimit, 0, 40); Place(boss.go_airSpot, 0, 80); Place(boss.go_table, 0, 60);
        boss.gameObject.SetActive(true);
        var cut = EndEvent(boss);
        Engine.Frames(5);
        boss.ReceiveHit(null, null, player, Blow(10), Vector3.zero, true);
        Assert.Equal(BossController.PLAYER_STATE.RECEIVE_DAMAGE, boss.GetPlayerState());
        Assert.Equal(90, boss.CurrentLife, 3);
        boss.CurrentLife = 29;
        Engine.Frames(1);
        Assert.Equal(BossController.ACTION_TYPE.JUMP_ON_THE_TABLE_START, boss.GetCurrentAction());
        Assert.True(Until(() => boss.GetCurrentAction() == BossController.ACTION_TYPE.RECHARGE_LOOP));
        Assert.True(Until(() => boss.GetPlayerState() == BossController.PLAYER_STATE.IDLE && !boss.InAir));
        Assert.Equal(80, boss.CurrentLife, 3);
        Assert.True(Engine.Get<bool>(boss, "b_inFirstRange"));
        boss.CurrentLife = 29;
        Assert.True(Until(() => boss.GetCurrentAction() == BossController.ACTION_TYPE.RECHARGE_LOOP));
        Assert.True(Until(() => boss.GetPlayerState() == BossController.PLAYER_STATE.IDLE && !boss.InAir));
        Assert.True(Engine.Get<bool>(boss, "b_inSecondRange"));
        boss.CurrentLife = 45; // its enemy lane: a trip to call the wave
        Assert.True(Until(() => boss.GetCurrentAction() == BossController.ACTION_TYPE.CALL_ENEMIES));
        Assert.True(Until(() => boss.GetPlayerState() == BossController.PLAYER_STATE.IDLE && !boss.InAir));
        boss.CurrentLife = 29;
        Assert.True(Until(() => cut.IsRunning));
    }

    /// <summary>Big final boss: after its intro, below the first range its Jokenpo rolls the
    /// spiritual hands of the first-range setup; death sinks it under its dead limit to the end event.</summary>
    [Fact]
    public void BigFinalBoss_MidPhaseRollsItsSetupsHandsAndDeathReachesTheEndEvent()
    {
        var boss = Boss<BigBossController, BigBossAnimation>(out var art, (n, s) =>
        {
            var b = (BigBossSetup)s;
            b.f_timeToAuthorizeJokenpo = 0.2f;
            b.i_minSpiritualHandsForOnePlayer = b.i_maxSpiritualHandsForOnePlayer = n.Contains("First") ? 3 : 1;
        });
        boss.gui_inGameGui.gameObject.SetActive(false); // the stage's HUD: its own job, kept asleep
        boss.v2_deadVelocity = new Vector2(0, -100);
        Place(boss.go_deadLimit, 0, -20);
        boss.gameObject.SetActive(true);
        var cut = EndEvent(boss);
        Engine.Frames(2);
        Assert.Equal(BigBossController.PLAYER_STATE.INTRO, boss.GetPlayerState());
        Assert.True(Until(() => boss.GetPlayerState() == BigBossController.PLAYER_STATE.IDLE));
        boss.CurrentLife = 59;
        Assert.True(Until(() => boss.GetPlayerState() == BigBossController.PLAYER_STATE.JOKENPO));
        Assert.Equal(PlayerController.LIFE_LEVEL.MID, boss.GetCurrentLifeLevel());
        Assert.Equal(3, Engine.Get<int>(boss, "i_spiritualHandsToCreate"));
        boss.CurrentLife = 0;
        Assert.True(Until(() => cut.IsRunning));
    }

    /// <summary>Big final boss killed while it holds a player: it lets the player go and still sinks to
    /// the end event.</summary>
    [Fact]
    public void BigFinalBoss_DeathWhileHoldingAPlayerStillReachesTheEndEvent()
    {
        var boss = Boss<BigBossController, BigBossAnimation>(out var art, (n, s) => ((BigBossSetup)s).f_timeToAuthorizeJokenpo = 10);
        boss.gui_inGameGui.gameObject.SetActive(false); // the stage's HUD: its own job, kept asleep
        boss.v2_deadVelocity = new Vector2(0, -100);
        Place(boss.go_deadLimit, 0, -20);
        boss.gameObject.SetActive(true);
        var cut = EndEvent(boss);
        Engine.Frames(2);
        Assert.True(Until(() => boss.GetPlayerState() == BigBossController.PLAYER_STATE.IDLE));
        Engine.Set(boss, "controller_playerCapturedByMe", player); // the grab holds the player
        boss.CurrentLife = 0;
        Assert.True(Until(() => cut.IsRunning));
        Assert.Null(boss.GetPlayerCapturedByMe());
    }

    /// <summary>Big final boss art without an element sprite (the boss has no element): Start still
    /// hooks the hands' and head's animation events.</summary>
    [Fact]
    public void BigFinalBoss_ArtWithoutElementStartsWithoutError()
    {
        var boss = Boss<BigBossController, BigBossAnimation>(out var art);
        boss.gui_inGameGui.gameObject.SetActive(false); // the stage's HUD: its own job, kept asleep
        art.spr_element = null;
        boss.gameObject.SetActive(true);
        Engine.Frames(2);
        Assert.DoesNotContain(Engine.Log, l => l.Contains("NullReferenceException"));
    }
}
