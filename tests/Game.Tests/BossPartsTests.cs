/*
 * Builds bosses' attack parts in code (sprite art, clips, a hit box and an AttackInfo), runs them
 * for a number of frames against two fighters and checks life totals and whether the part object
 * is gone. Owner makes an inactive CyberBruno as the owner and stores the fighters in the static
 * hero and other fields that the shot tests read after their frames. Part builds any part and Fire
 * places and arms a shot. The remaining tests wire intro events, an Espirro ghost and a network
 * view by hand. Engine.Frames advances the scene, so each assertion depends on how many frames ran
 * before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The bosses' parts: their shots, laser and tiger dash built as their prefabs hold them and
// fired at FightingTests' fighters, the intro events handing the fight over, Espirro's clone at MID and
// a boss view's state read back.
public class BossPartsTests
{
    /// <summary>
    /// Static, so each Owner call, and the intro test for hero, replaces the previous test's
    /// fighters.
    /// </summary>
    static NormalPlayerController hero, other;

    /// <summary>A CyberBruno (asleep, the owner of the shots) facing its side, and two fighters landed at x/y.</summary>
    static CyberBrunoController Owner(bool right, Vector2 heroAt, Vector2 otherAt)
    {
        // Boss runs BossTests.Stage, which calls Engine.Reset, so the fighters must be made after
        // it; the boss object stays inactive and only serves as owner and facing.
        var boss = BossTests.Boss<CyberBrunoController, CyberBrunoAnimation>(out _);
        // The shots take this ground as their lane: the last test reads y 0 back from a shot fired
        // at y 30.
        boss.SetGroundReference(Vector2.zero); boss.ForceOrientation(right);
        hero = FightingTests.Fighter(false, heroAt.x, true);
        other = FightingTests.Fighter(false, otherAt.x, true, npc => npc.info_movimentation.f_upperLimit = 100); // a stage with a deeper lane
        // Fighter gets only an x, so the second fighter is given its full point, y included, after
        // one frame; heroAt.y is not used.
        Engine.Frames(1);
        other.ResetPlayer(otherAt, 2);
        // 150 frames pass before anything is fired, so each shot meets fighters already standing.
        Engine.Frames(150);
        return boss;
    }

    /// <summary>An object of type T (inactive) with an art child whose clips, named after T's own string
    /// fields ("loop" ones looping), show one sprite with a C_HIT box; its hit box a child of class C.</summary>
    internal static T Part<T, C>(out C box, float damage) where T : Component where C : PlayerColliderInfo
    {
        // Kept inactive so every component is added and wired before the part's Awake runs.
        var go = new GameObject(typeof(T).Name); go.SetActive(false);
        T part = go.AddComponent<T>();
        var art = new GameObject("art"); art.transform.parent = go.transform;
        var data = art.AddComponent<tk2dSpriteCollectionData>();
        // One sprite with a C_HIT box 20 by 40 centred 10 up; every frame below shows sprite 0, so
        // the box is the same throughout.
        data.spriteDefinitions = new[] { new tk2dSpriteDefinition("hit") { customColliders = new[] { new tk2dSpriteColliderDefinition("C_HIT", new Vector3(0, 10, 0), new Vector3(20, 40, 10)) } } };
        // Only string fields declared on T itself: each gets its own name as value and a clip of
        // that name, so any clip the part plays by those fields exists.
        var names = typeof(T).GetFields().Where(f => f.FieldType == typeof(string) && f.DeclaringType == typeof(T)).ToList();
        names.ForEach(f => f.SetValue(part, f.Name));
        // With no such fields a single "loop" clip is made; each clip has three frames at 10 fps
        // and loops when its name contains "loop" in any case.
        var clips = names.Select(f => f.Name).DefaultIfEmpty("loop").Select(n => new tk2dSpriteAnimationClip(n, 10,
            n.ToLower().Contains("loop") ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once,
            Enumerable.Range(0, 3).Select(_ => new tk2dSpriteAnimationFrame(data, 0)).ToArray())).ToArray();
        var anim = art.AddComponent<tk2dSpriteAnimator>();
        anim.Library = art.AddComponent<tk2dSpriteAnimation>();
        anim.Library.clips = clips;
        // The hit box has no BoxCollider of its own; the laser test adds one.
        var hit = new GameObject("hit"); hit.transform.parent = go.transform;
        box = hit.AddComponent<C>();
        box.enum_colliderType = PlayerColliderInfo.COLLIDER_TYPE.HIT;
        var attack = new AttackInfo();
        // Damage is the caller's; displacement and minimum displacement in x are both 300.
        attack.list_configurations.Add(new AttackConfigurations { f_damage = damage, f_attackDisplacementInX = 300, f_attackMinDisplacementInX = 300 });
        // C is only known as PlayerColliderInfo, so the cast goes through object and throws
        // InvalidCastException when C is not an EnergyBallColliderInfo.
        if (part is EnergyBall ball)
        {
            ball.spr_base = art.AddComponent<tk2dSprite>(); ball.sprAnim_animator = anim;
            ball.attackInfo_myAttackInfo = attack;
            ((EnergyBallColliderInfo)(object)box).energyBall_ball = ball;
            ball.list_colliders.Add((EnergyBallColliderInfo)(object)box);
        }
        else if (part is TigradaInfinityBlitz tiger)
        {
            tiger.spr_base = art.AddComponent<tk2dSprite>(); tiger.sprAnim_animator = anim;
            // Starts its clip by itself once the tiger object is activated.
            anim.playAutomatically = true;
            tiger.attackInfo_attack = attack; tiger.f_speed = 300; tiger.b_isEnemy = true;
            box.playerController_player = tiger;
            tiger.list_colliders.Add(box);
        }
        // A part of any other type gets art, clips and box but none of this wiring.
        return part;
    }

    /// <summary>Fires a shot of the boss from x the way its "CreateEnergyBall" event does.</summary>
    static T Fire<T, C>(PlayerController boss, float x, float damage) where T : EnergyBall where C : EnergyBallColliderInfo
    {
        T shot = Part<T, C>(out _, damage);
        // Placed on y 0 at the caller's x before Setup ties it to the boss.
        shot.transform.position = new Vector3(x, 0, 0);
        shot.Setup(boss, null, false);
        shot.EnableEnergyBall(false);
        return shot;
    }

    [Fact]
    public void SimpleShotHitsTheFighterInItsLaneForItsDamageThenEndsWithItsHitClip()
    {
        var boss = Owner(true, new Vector2(0, 0), new Vector2(0, 20));
        var shot = Fire<SimpleShot, CyberBrunoSimpleShotCollider>(boss, -60, 7);
        Engine.Frames(30);
        // The asserts take 100 as full life: one hit of 7 leaves 93, a second would show 86.
        Assert.Equal(93, hero.CurrentLife);
        Assert.Equal(100, other.CurrentLife); // its box overlaps, its lane does not
        Engine.Frames(30);
        // Unity's == reports a destroyed object as null, so this checks the shot destroyed itself
        // within 60 frames.
        Assert.True(shot == null);
    }

    [Fact]
    public void WaveShotHitsOnItsWayAndIsRemovedPastTheEdgeAhead()
    {
        var boss = Owner(false, new Vector2(0, 0), new Vector2(300, 0));
        var shot = Fire<WaveShot, EnergyBallColliderInfo>(boss, 60, 5);
        // Boss faces left, so this reference at x -100 is the edge ahead; the right one stays at
        // the origin.
        var left = new GameObject("left"); left.transform.position = new Vector3(-100, 0, 0);
        shot.SetDestroyReferences(left, new GameObject("right"));
        Engine.Frames(20);
        // One hit of 5: 100 - 5 = 95; the other fighter at x 300 is behind the boss.
        Assert.Equal(95, hero.CurrentLife);
        Assert.True(shot != null);
        Engine.Frames(20);
        Assert.True(shot == null);
    }

    [Fact]
    public void LaserFacingLeftMirrorsItsBoxToTheLeftAndLastsItsBaseClip()
    {
        var boss = Owner(false, new Vector2(-50, 0), new Vector2(50, 0));
        var laser = Part<LaserBeam, EnergyBallColliderInfo>(out var box, 9);
        box.transform.localPosition = new Vector3(50, 0, 0); // the beam's reach, drawn to the right
        // Drawn to the right the box covers x 20..80, which holds the other fighter at 50;
        // mirrored for a left-facing boss it covers -80..-20, which holds the hero at -50, as the
        // asserts expect.
        box.gameObject.AddComponent<BoxCollider>().size = new Vector3(60, 1, 1);
        laser.Setup(boss, null, false);
        laser.EnableEnergyBall(false);
        Engine.Frames(10);
        // 100 - 9 = 91.
        Assert.Equal(91, hero.CurrentLife);
        Assert.Equal(100, other.CurrentLife);
        Engine.Frames(30);
        Assert.True(laser == null);
    }

    [Fact]
    public void TigerDashCrossesFromTheTargetsSideOnItsLaneHittingTheFighter()
    {
        Owner(true, new Vector2(20, 0), new Vector2(0, 20));
        var tiger = Part<TigradaInfinityBlitz, TigradaInfinityBlitz_ColliderInfo>(out _, 8);
        tiger.transform.position = new Vector3(500, 500, 0); // waiting off the stage
        tiger.gameObject.SetActive(true);
        Engine.Frames(1);
        // MakeRun places the tiger at once on the 100 limit at the hero's ground y 0, before any
        // frame.
        tiger.MakeRun(hero.GetGroundReference(), 0, -100, 100);
        Assert.Equal(new Vector3(100, 0, 0), tiger.transform.position);
        Engine.Frames(60);
        Assert.Equal(92, hero.CurrentLife);
        Assert.Equal(100, other.CurrentLife);
        // From 100 to the -100 limit is 200 units; the range allows up to 6 past it.
        Assert.InRange(tiger.transform.position.x, -106, -100); // stops at the far limit
    }

    /// <summary>Sr Roberto's intro as its cut-scene runs it (dialogs off): the fake boss transforms, the show
    /// event presents it and hands over to the boss, whose fight Startbattle starts with its wave.</summary>
    [Fact]
    public void IntroEventsHandOverToTheBossAndStartbattleStartsItsFight()
    {
        var boss = BossTests.Boss<SrRobertoController, SrRobertoAnimation>(out _);
        // Boss sets b_turnOn true; the intro test clears it.
        boss.b_turnOn = false;
        // Made after Boss, whose Stage resets the engine.
        hero = FightingTests.Fighter(false, 0, true);
        GameState.currentCutsceneDialogsEnabled = false;
        var cam = new GameObject("camera");
        cam.AddComponent<Camera>(); cam.AddComponent<tk2dCamera>();
        EngineHost.FillBlankSceneData(cam.AddComponent<StageReferences>());
        var bgm = new GameObject("bgm"); bgm.transform.parent = cam.transform;
        EngineHost.FillBlankSceneData(bgm.AddComponent<AudioPlayer>());
        // Inactive until every event field is set; activated further down.
        var go = new GameObject("events"); go.SetActive(false);
        var show = go.AddComponent<BossShowEvent>();
        show.BossController = boss;
        show.BossHUD = new GameObject("hud").AddComponent<BossHUD>(); show.BossHUD.hpBarColors = new Color[3];
        // Near-zero durations let the intro finish in few frames.
        show.ZoomInDuration = show.ZoomOutDuration = 0.01f; show.TimeOnZoom = show.TimeOnPose = 0; show.ShowBGSpeed = 100;
        var start = go.AddComponent<BossStartEvent>();
        start.BossShowEvent = show;
        var container = new GameObject("mah").AddComponent<PlayerControllerContainer>();
        // Engine.Set writes these fields by name.
        Engine.Set(container, "playerController", hero);
        Engine.Set(start, "m_character", container);
        EngineHost.FillBlankSceneData(show);
        EngineHost.FillBlankSceneData(start);
        var lib = go.AddComponent<tk2dSpriteAnimation>();
        // Four two-frame clips shared by the glass and boss animators, named by the four name
        // fields set next.
        lib.clips = new[] { "Glass", "Walk", "Idle", "Transform" }.Select(n => new tk2dSpriteAnimationClip(n, 10, tk2dSpriteAnimationClip.WrapMode.Once, new[] { new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame() })).ToArray();
        start.GlassAnimation.Library = start.SrRobertoAnimatior.Library = lib;
        start.GlassAnimationName = "Glass"; start.SrRobertoWalkName = "Walk"; start.SrRobertoIdleName = "Idle"; start.SrRobertTransformName = "Transform";
        go.SetActive(true);
        Engine.Frames(150);
        var complex = ScriptableObject.CreateInstance<ActionComplexEvent>();
        // The action runs start as its complex event script.
        Engine.Set(complex, "m_complexEventScript", start);
        complex.Run();
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Run is called again each frame while the event runs; the 10-second wall-clock cap makes
        // a stuck event fail the next assert instead of hanging.
        while (complex.isRunning && clock.ElapsedMilliseconds < 10000) { Engine.Frames(1); complex.Run(); }
        Assert.False(complex.isRunning);
        Assert.True(boss.gameObject.activeSelf);
        Assert.True(start.FrontGlassWall.activeSelf);
        Assert.False(Engine.Get<bool>(boss, "b_startBattle"));
        // SendMessage reaches every component on the events object that has Startbattle.
        go.SendMessage("Startbattle");
        Assert.True(Engine.Get<bool>(boss, "b_startBattle"));
        // 100 is the life Boss gives every boss.
        Assert.Equal(100, boss.CurrentLife);
        Assert.True(show.Bosswave.activeSelf);
    }

    /// <summary>Espirro at MID, out of its recovery, clones: the clip's "Clone" event starts ghost 1 (a second
    /// Espirro on the master's setups), which shows its content and starts its own fight.</summary>
    [Fact]
    public void EspirroAtMidClonesItsFirstGhostWhichStartsItsFight()
    {
        var boss = BossTests.Boss<EspirroController, EspirroAnimation>(out var art);
        // Build, not Boss: the ghost gets no stage or setups of its own, so the master's life
        // rules and setups are copied onto it.
        var ghost = BossTests.Build<EspirroController, EspirroAnimation>(out var ghostArt);
        foreach (FieldInfo f in typeof(EspirroController).GetFields())
            if (f.FieldType == typeof(BossLife) || f.Name.StartsWith("setup_")) f.SetValue(ghost, f.GetValue(boss));
        ghost.b_isGhost = true;
        var ctl = new GameObject("ghost1").AddComponent<EspirroGhostController>();
        ctl.espirro_myController = ghost; ctl.espirro_myMaster = boss;
        // Links both ways: the ghost knows its controller and the master's ghost1 is that
        // controller.
        ghost.espirroGhost_myGhost = boss.espirroGhost_ghost1 = ctl;
        EngineHost.FillBlankSceneData(ghost); EngineHost.FillBlankSceneData(ghostArt);
        // Hidden first, so the assert below shows the clone turned it on.
        ghost.go_myContent.SetActive(false);
        // Build gives each clip three frames, so the second frame of str_clone exists.
        var frame = art.animator_sprAnimatorBase.Library.GetClipByName("str_clone").frames[1];
        frame.triggerEvent = true; frame.eventInfo = "Clone";
        boss.gameObject.SetActive(true); ghost.gameObject.SetActive(true);
        Engine.Frames(5);
        // 59 is below the first range of 60, giving MID.
        boss.CurrentLife = 59;
        Engine.Frames(2);
        Engine.Set(boss, "enum_playerState", EspirroController.PLAYER_STATE.RECOVERY);
        // Up to 300 frames for the ghost to go into action.
        for (int i = 0; i < 300 && !ctl.GetGhostInAction(); i++) Engine.Frames(1);
        Assert.True(ctl.GetGhostInAction());
        Assert.Equal(EspirroController.PLAYER_STATE.CLONE, boss.GetPlayerState());
        Assert.True(ghost.go_myContent.activeSelf);
        Assert.True(Engine.Get<bool>(ghost, "b_startBattle"));
    }

    /// <summary>A boss's Network* view (NetworkHardIzzy): the state the owner writes, read on the copy, is taken.</summary>
    [Fact]
    public void BossViewStateWrittenByTheOwnerIsTakenOnRead()
    {
        var boss = BossTests.Boss<HardIzzyController, HardIzzyAnimation>(out _);
        var net = boss.gameObject.AddComponent<NetworkHardIzzy>();
        net.controller_hardIzzy = boss;
        var view = boss.gameObject.AddComponent<PhotonView>();
        view.ObservedComponents.Add(net);
        NetworkRegisterCustomTypes.RegisterGameCustomTypes();
        boss.CurrentLife = 42;
        // The life is set to 100 after sending, so reading 42 back shows the deserialized state
        // replaced it.
        byte[] sent = PhotonStandIn.SerializeView(view);
        boss.CurrentLife = 100;
        PhotonStandIn.DeserializeView(view, sent);
        Assert.Equal(42, boss.CurrentLife);
    }

    // A wave shot placed above the boss's feet (its frame's origin) keeps the boss's ground as its lane.
    [Fact]
    public void WaveShotFiredAboveTheBossFeetKeepsTheBossLane()
    {
        var boss = Owner(false, new Vector2(0, 0), new Vector2(300, 0));
        var shot = Part<WaveShot, EnergyBallColliderInfo>(out _, 5);
        shot.transform.position = new Vector3(60, 30, 0);
        shot.Setup(boss, null, false);
        shot.EnableEnergyBall(false);
        shot.SetDestroyReferences(new GameObject("left"), new GameObject("right"));
        Engine.Frames(2);
        // Zero is the boss's ground from Owner's SetGroundReference, not the shot's y of 30.
        Assert.Equal(0f, shot.GetGroundReference().y);
    }
}
