using System.Linq;
using UnityEngine;
using Xunit;

// Stage hazards: the bomb timer, the train's enemies, the boss's barrel, a projectile
// that ends on its hit and a box that cracks, built as a stage (Level01) holds them.
public class HazardTests
{
    static Transform At(float x, float y) { Transform t = new GameObject("Point").transform; t.position = new Vector3(x, y, 0); return t; }

    static tk2dSpriteAnimator Anim(GameObject go, params string[] clips)
    {
        go.AddComponent<tk2dSprite>();
        tk2dSpriteAnimator a = go.AddComponent<tk2dSpriteAnimator>();
        a.Library = go.AddComponent<tk2dSpriteAnimation>();
        a.Library.clips = clips.Select(c => new tk2dSpriteAnimationClip(c, 10, tk2dSpriteAnimationClip.WrapMode.Once,
            new[] { new tk2dSpriteAnimationFrame(), new tk2dSpriteAnimationFrame() })).ToArray();
        return a;
    }

    // The difficulty's countdown replaces the stage clock; at zero the screen flashes, the players
    // die, the boss is reset and the dialog plays; its end starts the countdown again.
    [Fact]
    public void TheBombTimerRunningOutKillsThePlayersResetsTheBossAndTheDialogRestartsIt()
    {
        // P1 on a fighter with art (the flash pauses its animation)
        Object.Destroy(MovingSetPieceAndItemTests.Stage().gameObject);
        NormalPlayerController hero = FightingTests.Fighter(false, -100, true);
        Engine.Set(Engine.Find<GameSession>().GetPlayer(0), "m_playerController", hero);
        StageController stage = Object.FindObjectOfType<StageController>();
        BombTimeEvent bomb = new GameObject("Bomb").AddComponent<BombTimeEvent>();
        (bomb.TimeLimitEasy, bomb.ExplosionDuration) = (2, 0.5f);
        bomb.stageController = stage;
        bomb.InGameGui = Object.FindObjectOfType<InGameGUI>();
        GameObject boss = new GameObject("Espirro");
        boss.SetActive(false);
        bomb.Boss = boss.AddComponent<EspirroController>();
        bomb.Players = new[] { new GameObject("P1").AddComponent<PlayerControllerContainer>() };
        bomb.Players[0].i_playerSlot = 0;
        bomb.StarPositions = new[] { At(120, -10) };
        bomb.DialogEvent = new GameObject("Dialog").AddComponent<AC.Cutscene>();
        bomb.DialogEvent.triggerTime = 100;
        EngineHost.FillBlankSceneData(bomb);
        bomb.BlankScreen.SetActive(false);

        bomb.StartCoroutine("Run");
        Engine.Frames(30);
        Assert.Equal(1, bomb.GetRemainingTime());
        Assert.True(bomb.BombTimer.activeSelf && !bomb.GameGuiTimer.activeSelf);
        Assert.True(stage.isTimerPaused);
        boss.transform.position = new Vector3(500, 0, 0);

        for (int i = 0; i < 300 && !bomb.BlankScreen.activeSelf; i++) Engine.Frames(1);
        Assert.Equal(0, hero.CurrentLife);
        Assert.Equal(Vector3.zero, boss.transform.position);
        Engine.Frames(150);
        Assert.True(bomb.DialogEvent.IsRunning);

        bomb.SendMessage("DialogFinished");
        Engine.Frames(30);
        Assert.False(GUIState.IsAllInputBlocked);
        Assert.Equal(1, bomb.GetRemainingTime());
    }

    // Each train enemy comes out locked at its own door and walks to its own mark when the event
    // runs; the wave's end locks play for the next cut-scene.
    [Fact]
    public void TheTrainEnemiesSpawnAtTheirDoorsWalkToTheirMarksAndTheWaveEndLocksPlay()
    {
        MovingSetPieceAndItemTests.Stage();
        StageController stage = Object.FindObjectOfType<StageController>();
        Engine.Set(Engine.Find<CameraTargetController>(), "m_currentConfiguration", new CameraTargetConfiguration());
        // the enemy prefab: a fighter with its AI, where Resources finds it
        GameObject prefab = null;
        Object.Destroy(FightingTests.Fighter(true, 0, false, npc =>
        {
            Enemy ai = npc.gameObject.AddComponent<Enemy>();
            (ai.playerController_controller, ai.v2_minWalkingSpeed, ai.v2_maxWalkingSpeed) = (npc, new Vector2(60, 30), new Vector2(60, 30));
            (npc.info_movimentation.f_lowerLimit, npc.info_movimentation.f_upperLimit) = (-100, 100);
            prefab = npc.gameObject;
        }).gameObject);
        Engine.Get<System.Collections.IDictionary>(typeof(Resources), "s_cache")["foe|" + typeof(GameObject).AssemblyQualifiedName] = prefab;
        PlayableCharacter foe = new GameObject("Foe").AddComponent<PlayableCharacter>();
        foe.resourcePath = "Foe";
        GameObject waveGo = new GameObject("Wave");
        waveGo.SetActive(false);
        Wave wave = waveGo.AddComponent<Wave>();
        wave.waveConfig_easy = new WaveConfig { f_waveTime = 0.05f };
        wave.list_spawnPoint.Add(waveGo);
        waveGo.SetActive(true);
        WaveTrainEvent train = new GameObject("Train").AddComponent<WaveTrainEvent>();
        train.Wave = wave;
        train.list_enemies_easy = new[] { foe, foe };
        train.SpawnPosition = new[] { At(300, 0), At(360, -20) };
        train.EnemiesEndPosition = new[] { At(100, 0), At(160, -20) };
        train.Players = new[] { new GameObject("P1").AddComponent<PlayerControllerContainer>() };
        train.InstantiateEnemies();
        Engine.Frames(2);
        var foes = Engine.Get<NormalPlayerController[]>(train, "Enemies");
        for (int i = 0; i < 2; i++)
            Assert.True(foes[i].transform.parent == train.SpawnPosition[i] && foes[i].GetPlayerInput().b_inputLocked);

        train.StartCoroutine("Run");
        Engine.Frames(600);
        for (int i = 0; i < 2; i++)
            Assert.True((foes[i].transform.position - train.EnemiesEndPosition[i].position).magnitude < 10);
        Assert.False(stage.isTimerPaused);

        foreach (NormalPlayerController f in foes) Object.Destroy(f.gameObject);
        Engine.Frames(10);
        Assert.True(GUIState.IsAllInputBlocked);
        Assert.True(stage.isTimerPaused);
    }

    // Two settled fighters; at one x the second stands in a deeper lane.
    static (NormalPlayerController, NormalPlayerController) Pair(float x2)
    {
        Engine.Reset();
        var hero = FightingTests.Fighter(false, 0, true);
        var other = FightingTests.Fighter(true, x2, false, npc => npc.info_movimentation.f_upperLimit = 100);
        Engine.Frames(1);
        other.ResetPlayer(new Vector2(x2, x2 == 0 ? 40 : 0), 2);
        Engine.Frames(150);
        return (hero, other);
    }

    // The barrel drops on its target's feet, hits only that lane and its explosion's end removes it.
    [Fact]
    public void AFallingBarrelHitsOnlyTheLaneItLandsOnAndEndsWithItsExplosion()
    {
        var (hero, other) = Pair(0);
        var barrel = BossPartsTests.Part<ExplosiveBarrel, ExplosiveBarrelColliderInfo>(out var box, 0);
        GameObject art = barrel.transform.Find("art").gameObject;
        (barrel.sprAnim_animator, barrel.spr_base) = (art.GetComponent<tk2dSpriteAnimator>(), art.AddComponent<tk2dSprite>());
        barrel.shadow_shadow = barrel.gameObject.AddComponent<Shadow>();
        barrel.shadow_shadow.spr_shadow = new GameObject("Shadow").AddComponent<tk2dSprite>();
        (barrel.attackInfo_kamikaze, barrel.attackInfo_explosion) = (FightingTests.Attack(0, "", 12), FightingTests.Attack(0, "", 12));
        (barrel.f_maxDistance, barrel.v2_downVelocity) = (200, new Vector2(0, -600));
        box.eb_barrel = barrel;
        barrel.list_colliders.Add(box);
        BoxCollider feet = new GameObject("Area").AddComponent<BoxCollider>();
        feet.size = Vector3.zero;
        barrel.SetTarget(hero, feet, null);
        barrel.EnableBarrel();
        barrel.KamikazeAttack();
        Assert.Equal(hero.GetGroundReference(), barrel.GetTarget());
        Engine.Frames(60);
        Assert.Equal(88, hero.CurrentLife);
        Assert.Equal(100, other.CurrentLife);
        Assert.True(barrel == null);
    }

    // A projectile that ends on a hit stops at the first enemy and goes after its hit clip.
    [Fact]
    public void AProjectileThatEndsOnAHitSparesTheEnemyBehind()
    {
        var (hero, near) = Pair(80);
        var far = FightingTests.Fighter(true, 160, false);
        Engine.Frames(150);
        var ball = BossPartsTests.Part<EnergyBallFixedDestroy, EnergyBallColliderInfo>(out _, 7);
        ball.enum_destroyType = EnergyBallFixedDestroy.DESTROY_TYPE.HIT;
        ball.transform.position = new Vector3(20, 0, 0);
        ball.Setup(hero, null);
        ball.EnableEnergyBall(false);
        Engine.Frames(60);
        Assert.Equal(93, near.CurrentLife);
        Assert.Equal(100, far.CurrentLife);
        Assert.True(ball == null);
    }

    // Each hit but the last shows the next crack; the last breaks it and the break clip's end removes it.
    [Fact]
    public void ABoxCracksOnItsFirstHitsAndBreaksOnItsLast()
    {
        Engine.Reset();
        ItemContainer box = new GameObject("Box").AddComponent<ItemContainer>();
        box.sprAnim_animator = Anim(box.gameObject, "Whole", "Cracked", "Broken");
        (box.list_brokenStates, box.str_brokenAnimation) = (new System.Collections.Generic.List<string> { "Whole", "Cracked" }, "Broken");
        box.collider_body = new GameObject("Body").AddComponent<ItemColliderInfo>();
        Engine.Frames(2);
        box.ReceiveHit(Vector2.zero, null, null, null);
        Assert.Equal("Cracked", box.sprAnim_animator.CurrentClip.name);
        box.ReceiveHit(Vector2.zero, null, null, null);
        Assert.Equal("Broken", box.sprAnim_animator.CurrentClip.name);
        Assert.False(box.collider_body.gameObject.activeSelf);
        Engine.Frames(30);
        Assert.True(box == null);
    }
}
