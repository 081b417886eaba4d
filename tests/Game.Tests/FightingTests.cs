/*
 * Two fighters are built from a hand-made prefab and the engine is stepped frame by frame to check
 * punches, combos, death, blocking, grabbing, throwing and an enemy AI. Fighter builds the prefab:
 * a hierarchy, a sprite collection whose definitions carry collider boxes, an animation library
 * and attack data. It then instantiates and resets a copy. Pair resets the engine, gives the hero
 * keyboard input, places the enemy facing it, and waits 150 frames before any test presses a key.
 * Other test classes reuse Fighter and Attack.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The fighters (NormalPlayerController on the PlayerController base) and the enemies' AI, built from a
// prefab the way StageController builds one (Instantiate, ResetPlayer(position, 2)), with the art a
// prefab holds: a clip library whose frames carry the custom colliders AdjustCollidersAndPivos reads.
public class FightingTests
{
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// Each box is centred at (x, 20) with size w by 40 by 10. A box at x 0 and width 20 spans -10
    /// to 10, and the punch's box at x 20 spans 10 to 30. The two boxes touch edge to edge, and the
    /// hit box reaches forward from the body.
    /// </summary>
    internal static tk2dSpriteColliderDefinition Box(string name, float x, float w)
    {
        return new tk2dSpriteColliderDefinition(name, new Vector3(x, 20, 0), new Vector3(w, 40, 10));
    }

    /// <summary>
    /// Each id indexes data.spriteDefinitions, so the frame ids decide which collider boxes are
    /// present. For example, Punch (0, 1, 1, 0) carries the C_HIT box only on its two middle
    /// frames.
    /// </summary>
    internal static tk2dSpriteAnimationClip Clip(tk2dSpriteCollectionData data, string name, tk2dSpriteAnimationClip.WrapMode mode, params int[] ids)
    {
        return new tk2dSpriteAnimationClip(name, 10, mode, Array.ConvertAll(ids, i => new tk2dSpriteAnimationFrame(data, i)));
    }

    // Unity's serializer gives every [Serializable] attack and list of the info blocks an instance.
    static void Serialize(object info)
    {
        // Reflection visits every public field. Each null one, except SpecialContent, gets a new
        // instance from its parameterless constructor. Fields that are already set are left alone.
        foreach (FieldInfo f in info.GetType().GetFields())
            if (f.GetValue(info) == null && f.FieldType != typeof(SpecialContent)) f.SetValue(info, Activator.CreateInstance(f.FieldType));
    }

    /// <summary>
    /// The attack has a single configuration: the clip it plays, its damage, and a combo window of
    /// 1.
    /// </summary>
    internal static AttackInfo Attack(AttackInfo.ATTACK_TYPE type, string clip, float damage)
    {
        AttackInfo a = new AttackInfo { enum_attackType = type };
        a.list_configurations.Add(new AttackConfigurations { str_animation = clip, f_damage = damage, f_timeToDisableCombo = 1f });
        return a;
    }

    internal static NormalPlayerController Fighter(bool enemy, float x, bool right, Action<NormalPlayerController> prefab = null)
    {
        GameObject root = new GameObject(enemy ? "Enemy" : "Hero");
        GameObject grab = Child(root, "GrabPivo"), captured = Child(root, "CapturedPivo");
        GameObject anim = Child(root, "Anim"), bas = Child(anim, "Base"), element = Child(anim, "Element");
        // One child per COLLIDER_TYPE, named after it. The loop at 83 pairs boxes[i] with
        // types[i], so each collider info carries its own type.
        var types = (PlayerColliderInfo.COLLIDER_TYPE[])Enum.GetValues(typeof(PlayerColliderInfo.COLLIDER_TYPE));
        GameObject[] boxes = Array.ConvertAll(types, t => Child(root, t.ToString()));
        EngineHost.MakeAsset(root);

        tk2dSpriteCollectionData data = root.AddComponent<tk2dSpriteCollectionData>();
        // The same body box is shared by stand, punch and walk, so only the second box changes
        // between frames. "void" has no colliders and is used by the Dead and Void clips.
        tk2dSpriteColliderDefinition body = Box("C_BODY", 0, 20);
        data.spriteDefinitions = new[]
        {
            new tk2dSpriteDefinition("stand") { customColliders = new[] { body, Box("C_GRAB_AREA", 0, 20) } },
            new tk2dSpriteDefinition("punch") { customColliders = new[] { body, Box("C_HIT", 20, 20) } },
            new tk2dSpriteDefinition("walk") { customColliders = new[] { body, Box("C_GRAB_HAND", 14, 8) } },
            new tk2dSpriteDefinition("void")
        };
        tk2dSpriteAnimation library = root.AddComponent<tk2dSpriteAnimation>();
        var loop = tk2dSpriteAnimationClip.WrapMode.Loop;
        var once = tk2dSpriteAnimationClip.WrapMode.Once;
        // These clip names must match the str_* fields set at 95 to 97 and the clip names passed
        // to Attack.
        library.clips = new[]
        {
            Clip(data, "Idle", loop, 0), Clip(data, "Walk", loop, 2), Clip(data, "Void", loop, 3), Clip(data, "Hit", once, 0, 0),
            Clip(data, "Punch", once, 0, 1, 1, 0), Clip(data, "Combo", once, 0, 1, 1, 0), Clip(data, "Dead", once, 3, 3),
            Clip(data, "Grab", loop, 0), Clip(data, "Captured", loop, 0), Clip(data, "Throw", once, 0, 0), Clip(data, "Block", loop, 0)
        };

        NormalPlayerController npc = root.AddComponent<NormalPlayerController>();
        PlayerInput input = root.AddComponent<PlayerInput>();
        input.controller_playerController = npc;
        npc.input_playerInput = input;
        NormalPlayerAnimation animation = anim.AddComponent<NormalPlayerAnimation>();
        animation.spr_base = bas.AddComponent<tk2dSprite>();
        animation.animator_sprAnimatorBase = bas.AddComponent<tk2dSpriteAnimator>();
        animation.spr_element = element.AddComponent<tk2dSprite>();
        animation.animator_sprAnimatorElement = element.AddComponent<tk2dSpriteAnimator>();
        animation.animator_sprAnimatorBase.Library = library;
        // The element animator gets its own library, separate from the base library.
        animation.animator_sprAnimatorElement.Library = element.AddComponent<tk2dSpriteAnimation>(); // effect clips only
        animation.animator_sprAnimatorElement.Library.clips = new[] { Clip(data, "Void", loop, 3) };
        for (int i = 0; i < types.Length; i++)
        {
            NormalPlayerColliderInfo box = boxes[i].AddComponent<NormalPlayerColliderInfo>();
            box.enum_colliderType = types[i];
            npc.list_colliders.Add(box);
        }

        npc.go_grabPivo = grab;
        npc.go_capturedPivo = captured;
        npc.b_isEnemy = enemy;
        npc.b_initialOrientationIsRight = right;
        PlayerAnimationsInfo clips = npc.info_animations;
        clips.str_idle = "Idle"; clips.str_walk = clips.str_walkBack = "Walk"; clips.str_dead = clips.str_deadAir = "Dead";
        clips.str_grab = "Grab"; clips.str_captured = "Captured"; clips.str_block = "Block";
        clips.list_receiveDamageAnimations.Add("Hit");
        npc.info_movimentation.v2_walkingSpeed = new Vector2(60, 30);
        npc.info_jump.f_gravity = 900;
        npc.info_damage.f_deadTimeToDestroy = 0.5f;
        npc.info_grabInfo.i_maxGrabHits = 3;
        npc.info_grabInfo.f_timeToBreakGrab = 1f;
        npc.info_attacks.attackInfo_commonPunch = Attack(AttackInfo.ATTACK_TYPE.PUNCH, "Punch", 10);
        npc.info_attacks.attackInfo_grabBackThrow = Attack(AttackInfo.ATTACK_TYPE.THROW, "Throw", 20);
        // This runs after the two attacks are assigned, so only the remaining null attack and list
        // fields are filled in.
        Serialize(npc.info_attacks);
        Serialize(npc.info_damage);
        ComboList combo = root.AddComponent<ComboList>();
        // The combo's next attack plays "Combo" for 15 damage. After the first punch's 10, the
        // enemy drops from 100 to 75.
        combo.comboList[0].attackList.Add(Attack(AttackInfo.ATTACK_TYPE.PUNCH, "Combo", 15));
        npc.info_attacks.list_combos.Add(combo);

        // The hook edits the template before Instantiate, so components added here, such as an AI,
        // are part of the copy.
        if (prefab != null) prefab(npc);
        NormalPlayerController fighter = UnityEngine.Object.Instantiate(npc);
        fighter.ResetPlayer(new Vector2(x, 0), 2);
        return fighter;
    }

    static (NormalPlayerController hero, NormalPlayerController enemy) Pair(float gap = 30)
    {
        Engine.Reset();
        NormalPlayerController hero = Fighter(false, 0, true);
        // Only the hero gets a user input. The enemy's PlayerInput has no source, so key presses
        // drive the hero alone.
        hero.GetPlayerInput().SetOriginalUserInput(new Platform.KeyboardInput(0));
        NormalPlayerController enemy = Fighter(true, gap, false);
        Engine.Frames(150); // lands and the respawn invincibility runs out
        return (hero, enemy);
    }

    [Fact]
    public void PunchHitboxOverlappingTheEnemyBodyTakesTheAttackDamage()
    {
        var (hero, enemy) = Pair();
        Engine.Press(KeyCode.U);
        Engine.Frames(20);
        // The common punch deals 10, taking the enemy from 100 to 90, and the hero takes nothing.
        Assert.Equal(90, enemy.CurrentLife);
        Assert.Equal(100, hero.CurrentLife);
        Assert.Equal(NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE, enemy.GetPlayerState());
    }

    [Fact]
    public void ComboFollowsTheHitPunchWithItsNextAttack()
    {
        var (hero, enemy) = Pair();
        Engine.Press(KeyCode.U);
        Engine.Frames(20);
        Engine.Press(KeyCode.U);
        Engine.Frames(20);
        Assert.Equal("Combo", hero.GetPlayerAnimation().GetSpriteAnimator().CurrentClip.name);
        // 100 - 10 (punch) - 15 (combo) = 75.
        Assert.Equal(75, enemy.CurrentLife);
    }

    [Fact]
    public void AtZeroLifeTheDeathStartsThenFinishes()
    {
        var (hero, enemy) = Pair();
        // Life 10 equals the punch damage, so a single hit brings the enemy to zero.
        enemy.CurrentLife = 10;
        int dead = 0;
        enemy.DEAD += (p, v) => dead++;
        Engine.Press(KeyCode.U);
        Engine.Frames(10);
        Assert.True(enemy.DeadActionStartCalled);
        Assert.Equal(NormalPlayerController.PLAYER_STATE.DEAD_TIME, enemy.GetPlayerState());
        // The death has started, but DEAD has not been raised yet. It fires once during the next
        // 120 frames, after f_deadTimeToDestroy (0.5) has passed.
        Assert.Equal(0, dead);
        Engine.Frames(120);
        Assert.Equal(1, dead);
        Assert.True(enemy == null); // an enemy is destroyed at the end of its death
    }

    [Theory]
    [InlineData(false, 100)] // blocking toward the attacker: the counter pushes back, no damage
    [InlineData(true, 90)]   // blocking with the back turned: the block is cancelled and the hit lands
    public void BlockFromTheFrontTurnsIntoTheCounter(bool enemyFacesAway, float life)
    {
        var (_, enemy) = Pair();
        enemy.ForceOrientation(enemyFacesAway);
        enemy.MakeBlock();
        Engine.Frames(2);
        Assert.True(enemy.InBlock());
        Engine.Press(KeyCode.U);
        Engine.Frames(10);
        Assert.Equal(life, enemy.CurrentLife);
    }

    [Fact]
    public void WalkingIntoTheEnemyGrabsItAndTheGrabBreaksFreeingIt()
    {
        var (hero, enemy) = Pair();
        EngineHost.HoldKey(KeyCode.D);
        // Holding D walks the hero toward the enemy. The loop stops on the first frame that has a
        // capture, or after 60 frames.
        for (int i = 0; i < 60 && hero.GetPlayerCapturedByMe() == null; i++) Engine.Frames(1);
        EngineHost.ReleaseKey(KeyCode.D);
        Assert.Same(enemy, hero.GetPlayerCapturedByMe());
        Assert.Same(hero, enemy.GetPlayerWhoCapturedMe());
        Assert.Equal(NormalPlayerController.PLAYER_STATE.CAPTURED, enemy.GetPlayerState());
        Engine.Frames(70); // f_timeToBreakGrab without a hit
        Assert.Null(hero.GetPlayerCapturedByMe());
        Assert.Null(enemy.GetPlayerWhoCapturedMe());
        Assert.NotEqual(NormalPlayerController.PLAYER_STATE.CAPTURED, enemy.GetPlayerState());
    }

    [Fact]
    public void BackThrowFromTheGrabThrowsAndReleasesTheEnemy()
    {
        var (hero, enemy) = Pair();
        EngineHost.HoldKey(KeyCode.D);
        for (int i = 0; i < 60 && hero.GetPlayerCapturedByMe() == null; i++) Engine.Frames(1);
        EngineHost.ReleaseKey(KeyCode.D);
        // Holding A, away from the enemy, while pressing U picks attackInfo_grabBackThrow, whose
        // clip is "Throw".
        EngineHost.HoldKey(KeyCode.A);
        Engine.Press(KeyCode.U);
        EngineHost.ReleaseKey(KeyCode.A);
        Assert.Equal("Throw", hero.GetPlayerAnimation().GetSpriteAnimator().CurrentClip.name);
        Assert.True(enemy.GetThrown());
        Engine.Frames(15);
        Assert.Null(hero.GetPlayerCapturedByMe());
        Assert.Equal(NormalPlayerController.PLAYER_STATE.IDLE, hero.GetPlayerState());
    }

    [Fact]
    public void PunkAiHuntsItsTargetAndPunchesItInRange()
    {
        Engine.Reset();
        new GameObject("Stage").AddComponent<StageController>();
        NormalPlayerController hero = Fighter(false, 0, true);
        // The hook adds the AI to the template, so the instantiated punk carries a PunkIA wired to
        // its own controller.
        NormalPlayerController punk = Fighter(true, 150, false, npc =>
        {
            PunkIA ai = npc.gameObject.AddComponent<PunkIA>();
            ai.playerController_controller = npc;
            // Equal minimum and maximum speeds match the fighter's walking speed, 60 by 30.
            ai.v2_minWalkingSpeed = ai.v2_maxWalkingSpeed = new Vector2(60, 30);
            ai.i_punchChance = 100;
            ai.f_punchMinDistance = 35; // in reach of the punch, before its walking hand reaches the grab area
            ai.f_punchMaxDistance = 45;
            ai.f_timeToPunchAttack = 0.1f;
        });
        Engine.Frames(300);
        Assert.Equal(Enemy.IA_ACTION.ATTACK, punk.enemy_config.GetCurrentAction());
        // Starting at x 150, the punk must have walked past x 60 toward the hero at 0.
        Assert.True(punk.transform.position.x < 60);
        Assert.True(hero.CurrentLife < 100);
    }
}
