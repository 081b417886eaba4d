using System;
using UnityEngine;
using Xunit;

// The enemies' AI (Enemy and its 11 subclasses) driving FightingTests' fighters through IAUserInput, on a
// stage with its walk area (StageReferences anchors) and a lane to move in, as a stage scene holds them.
public class EnemyTests
{
    static StageController Stage()
    {
        StageController stage = new GameObject("Stage").AddComponent<StageController>();
        StageReferences refs = new GameObject("Refs").AddComponent<StageReferences>();
        refs.anchor_lowerLeft = new GameObject("LowerLeft").AddComponent<tk2dCameraAnchor>();
        refs.anchor_upperRight = new GameObject("UpperRight").AddComponent<tk2dCameraAnchor>();
        refs.anchor_lowerLeft.transform.position = new Vector3(-1000, -100, 0);
        refs.anchor_upperRight.transform.position = new Vector3(1000, 100, 0);
        return stage;
    }

    static NormalPlayerController Hero(float x = 0, float y = 0)
    {
        NormalPlayerController hero = FightingTests.Fighter(false, x, true, Lane);
        hero.ResetPlayer(new Vector2(x, y), 2);
        return hero;
    }

    static void Lane(NormalPlayerController npc)
    {
        npc.info_movimentation.f_lowerLimit = -100;
        npc.info_movimentation.f_upperLimit = 100;
    }

    static AttackInfo Attack(AttackInfo.ATTACK_TYPE type)
    {
        AttackInfo a = new AttackInfo { enum_attackType = type };
        a.list_configurations.Add(new AttackConfigurations { str_animation = "Punch", f_damage = 10, f_timeToDisableCombo = 1f });
        return a;
    }

    // An enemy prefab: the fighter with the AI of the given type on it, and the moves its AI may call for.
    static NormalPlayerController Foe(Type ai, float x, float y, Action<Enemy> setup = null)
    {
        NormalPlayerController foe = FightingTests.Fighter(true, x, false, npc =>
        {
            Lane(npc);
            npc.info_jump.f_jumpPower = 300;
            npc.info_movimentation.v2_inAirHorizontalMobility = new Vector2(60, 30);
            npc.info_movimentation.v2_runningSpeed = new Vector2(120, 30);
            npc.i_blitzPunchLevel = npc.i_blitzKickLevel = 1;
            PlayerAttacksInfo moves = npc.info_attacks;
            moves.attackInfo_commonKick = Attack(AttackInfo.ATTACK_TYPE.KICK);
            moves.attackInfo_jumpKick = Attack(AttackInfo.ATTACK_TYPE.AIR_KICK);
            moves.attackInfo_grabCommonAttack = Attack(AttackInfo.ATTACK_TYPE.GRAB_HIT);
            moves.list_blitzPunch.Add(Attack(AttackInfo.ATTACK_TYPE.BLITZ_PUNCH));
            moves.list_blitzPunchInCombo.Add(Attack(AttackInfo.ATTACK_TYPE.BLITZ_PUNCH));
            moves.list_blitzKick.Add(Attack(AttackInfo.ATTACK_TYPE.BLITZ_KICK));
            moves.list_blitzKickInCombo.Add(Attack(AttackInfo.ATTACK_TYPE.BLITZ_KICK));
            Enemy e = (Enemy)npc.gameObject.AddComponent(ai);
            e.playerController_controller = npc;
            e.v2_minWalkingSpeed = e.v2_maxWalkingSpeed = new Vector2(60, 30);
            e.v2_minRunningSpeed = e.v2_maxRunningSpeed = new Vector2(120, 30);
            if (setup != null) setup(e);
        });
        foe.ResetPlayer(new Vector2(x, y), 2);
        return foe;
    }

    // Each AI walks round its target when its roll picks the change of side (Mah's ended on its first frame).
    [Theory]
    [InlineData(typeof(PunkIA))]
    [InlineData(typeof(AliceIA))]
    [InlineData(typeof(BoxeadorIA))]
    [InlineData(typeof(DonaGracaIA))]
    [InlineData(typeof(MahIA))]
    [InlineData(typeof(Sadiv66IA))]
    [InlineData(typeof(SapoIA))]
    [InlineData(typeof(SpiritualHandIA))]
    [InlineData(typeof(SujinhoIA))]
    [InlineData(typeof(TetinhaIA))]
    [InlineData(typeof(TigreIA))]
    public void ChangeSideWalksRoundToTheTargetsOtherSide(Type ai)
    {
        Engine.Reset();
        Stage();
        NormalPlayerController hero = Hero();
        NormalPlayerController foe = Foe(ai, 200, 0, e => Engine.Set(e, "i_changeSideChance", 100));
        float minX = 200;
        for (int i = 0; i < 400; i++)
        {
            Engine.Frames(1);
            minX = Math.Min(minX, foe.GetGroundReference().x);
        }
        Assert.True(minX < -50);
        Assert.Equal(100, hero.CurrentLife);
    }

    // The moves other than the punch (FightingTests) that an AI's roll may pick, each by its own range rule.
    [Theory]
    [InlineData(typeof(MahIA), "i_kickChance")]
    [InlineData(typeof(SapoIA), "i_airKickChance")]
    [InlineData(typeof(Sadiv66IA), "i_airKickChance")]
    [InlineData(typeof(BoxeadorIA), "i_blitzChance")]
    [InlineData(typeof(MahIA), "i_blitzChance")]
    [InlineData(typeof(TetinhaIA), "i_grabChance")]
    public void TheMoveTheRollPicksIsMadeInItsRangeAndLands(Type ai, string chance)
    {
        Engine.Reset();
        Stage();
        NormalPlayerController hero = Hero();
        Foe(ai, 200, 0, e =>
        {
            foreach (var (field, value) in new (string, object)[] { ("f_kickMinDistance", 35f), ("f_kickMaxDistance", 45f), ("f_timeToKickAttack", 0.1f),
                ("f_timeToGrabAttack", 0.2f), ("f_startBlitzDistance", 150f), ("f_blitzRunDistance", 120f), ("f_blitzAttackDistance", 40f),
                ("f_distanceToJump", 60f), ("f_distaceToKick", 40f), (chance, 100) })
                if (ai.GetField(field) != null) ai.GetField(field).SetValue(e, value);
        });
        for (int i = 0; i < 400 && hero.CurrentLife == 100; i++) Engine.Frames(1);
        Assert.True(hero.CurrentLife < 100);
    }

    // The stage lets two enemies at a time attack a player; a third peeks, keeping to the middle of its
    // walk-back band on both axes.
    [Fact]
    public void AThirdEnemyKeepsItsDistanceWhileTwoAttackTheTarget()
    {
        Engine.Reset();
        Stage();
        NormalPlayerController hero = Hero();
        for (int i = 0; i < 2; i++)
        {
            Enemy busy = Foe(typeof(Enemy), 600 + 100 * i, 0).enemy_config;
            busy.SetTarget(hero);
            busy.SetCurrentAction(Enemy.IA_ACTION.HUNT);
        }
        NormalPlayerController foe = Foe(typeof(PunkIA), 25.5f, 60.25f, e =>
        {
            e.v2_minWalkBackMargin = e.v2_maxWalkBackMargin = new Vector2(100, 20);
            e.v2_walkBackAddMargin = new Vector2(10, 5);
        });
        Engine.Frames(300);
        Assert.Equal(Enemy.IA_ACTION.PEEKING, foe.enemy_config.GetCurrentAction());
        Assert.Same(hero, foe.enemy_config.GetCurrentTarget());
        Assert.InRange(foe.GetGroundReference().x, 99, 102);
        Assert.InRange(foe.GetGroundReference().y, 19, 21);
    }

    [Fact]
    public void AnEnemyFleesFromAnAttackComingAtIt()
    {
        Engine.Reset();
        Stage();
        NormalPlayerController hero = Hero();
        hero.GetPlayerInput().SetOriginalUserInput(new Platform.KeyboardInput(0));
        NormalPlayerController foe = Foe(typeof(PunkIA), 200, 0, e => e.i_dodgePercentage = 100);
        for (int i = 0; i < 300 && foe.GetGroundReference().x > 60; i++) Engine.Frames(1);
        Engine.Press(KeyCode.U);
        Engine.Frames(1);
        Assert.Equal(Enemy.IA_ACTION.DODGE, foe.enemy_config.GetCurrentAction());
        for (int i = 0; i < 120 && foe.enemy_config.GetCurrentAction() == Enemy.IA_ACTION.DODGE; i++) Engine.Frames(1);
        Assert.Equal(Enemy.IA_ACTION.STAY, foe.enemy_config.GetCurrentAction());
        Assert.True((foe.GetGroundReference() - hero.GetGroundReference()).magnitude >= foe.enemy_config.f_dodgeDistance);
        Assert.Equal(100, foe.CurrentLife);
    }

    [Fact]
    public void SapoBlocksAnAttackComingAtItThenDropsTheBlock()
    {
        Engine.Reset();
        Stage();
        NormalPlayerController hero = Hero();
        hero.GetPlayerInput().SetOriginalUserInput(new Platform.KeyboardInput(0));
        NormalPlayerController foe = Foe(typeof(SapoIA), 30, 0, e =>
        {
            SapoIA sapo = (SapoIA)e;
            sapo.i_blockChance = 100;
            sapo.f_blockDistance = 60;
            sapo.f_blockTime = 0.5f;
            e.v2_maxWalkingSpeed = Vector2.zero;
        });
        Engine.Frames(150);
        Engine.Press(KeyCode.U);
        Engine.Frames(1);
        Assert.Equal(NormalPlayerController.PLAYER_STATE.BLOCK, foe.GetPlayerState());
        Engine.Frames(60);
        Assert.Equal(100, foe.CurrentLife);
        Assert.NotEqual(NormalPlayerController.PLAYER_STATE.BLOCK, foe.GetPlayerState());
    }

    [Fact]
    public void AnEnemyKilledByTheHeroDiesAndIsCountedInTheKillersSave()
    {
        PlayerSlot[] slots = StageTests.Boot();
        GameState.currentPlayMode = GameState.Game_Mode.CAMPAIGN;
        StageController stage = Stage();
        NormalPlayerController hero = Hero();
        slots[0].CreateVisibleSprite(hero);
        NormalPlayerController foe = Foe(typeof(PunkIA), 30, 0, e =>
        {
            ((NormalPlayerController)e.playerController_controller).i_characterID = 92;
            e.v2_maxWalkingSpeed = Vector2.zero;
        });
        Engine.Frames(150);
        foe.CurrentLife = 10;
        Assert.Contains(foe, stage.GetEnemyList());
        Engine.Press(KeyCode.U);
        Engine.Frames(150);
        Assert.True(foe == null);
        Assert.Empty(stage.GetEnemyList());
        Assert.Equal(1, slots[0].PlayerSaveData.GetPlayerStatistics().DefeatedEnemies(92));
    }
}
