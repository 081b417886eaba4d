/*
 * Exercises the player fighter's extra moves (jump attack, air stun and recovery, run blitz, area
 * special, screen-wide super, online area hits, weapon pickup, forward throw and fidget) by adding
 * clips, sprite frames and attack entries to fighters built by FightingTests, then driving them
 * with Engine key presses and frame runs. Most tests start from Pair, which resets the engine,
 * binds the hero to keyboard input 0, places an enemy at a gap and lets both settle. Assertions
 * read life, special, state and current clip after set frame counts, so those counts are part of
 * what each test checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using T = AttackInfo.ATTACK_TYPE;
using S = NormalPlayerController.PLAYER_STATE;
using W = tk2dSpriteAnimationClip.WrapMode;
using static FightingTests;

// The player fighter's moves beyond FightingTests' punch, combo, grab and block, on fighters built as it builds
// them, with the extra clips and frames each move's art would hold.
public class FighterMoveTests
{
    /// <summary>
    /// Checks done before each frame, so nothing runs if it already holds; on reaching max it
    /// returns quietly and leaves the failure to the assertion that follows.
    /// </summary>
    static void Until(Func<bool> done, int max = 120) { for (int i = 0; i < max && !done(); i++) Engine.Frames(1); }

    // A sprite frame with these colliders, added to the fighter's collection; returns its id.
    static int Frame(NormalPlayerController npc, params tk2dSpriteColliderDefinition[] colliders)
    {
        tk2dSpriteCollectionData data = npc.GetComponent<tk2dSpriteCollectionData>();
        // The array is rebuilt with the new definition at its end, so its index is the new frame
        // id: with two definitions before, the call returns 2, and clips in the same test name the
        // frame by that id.
        data.spriteDefinitions = data.spriteDefinitions.Append(new tk2dSpriteDefinition("f") { customColliders = colliders }).ToArray();
        return data.spriteDefinitions.Length - 1;
    }

    static void Clip(NormalPlayerController npc, string name, bool loop, params int[] frames)
    {
        tk2dSpriteAnimation library = npc.GetPlayerAnimation().GetSpriteAnimator().Library;
        tk2dSpriteCollectionData data = npc.GetComponent<tk2dSpriteCollectionData>();
        // Loop gives a looping clip, else it plays once; the frames list is the sprite ids in play
        // order, so its length sets how long a once clip lasts.
        library.clips = library.clips.Append(FightingTests.Clip(data, name, loop ? W.Loop : W.Once, frames)).ToArray();
    }

    static AttackInfo Attack(T type, string clip, float damage, float special = 0)
    {
        AttackInfo a = FightingTests.Attack(type, clip, damage);
        AttackConfigurations c = a.GetAttackConfigurations();
        (c.b_consumeResourcesInAction, c.f_special) = (special > 0, special);
        return a;
    }

    static (NormalPlayerController hero, NormalPlayerController enemy) Pair(Action<NormalPlayerController> hero, float gap = 30)
    {
        Engine.Reset();
        // The hero callback runs after the shared tweaks, so a test can override them.
        NormalPlayerController h = Fighter(false, 0, true, npc =>
        {
            // Both jump clips point at Idle, so a jump needs no clip of its own in the library.
            npc.info_animations.str_jump = npc.info_animations.str_jumpAirborne = "Idle";
            npc.info_jump.f_jumpPower = 300;
            hero(npc);
        });
        // Only the hero gets keyboard input here, so Engine.Press drives it and the enemy stays
        // still unless a test binds it too.
        h.GetPlayerInput().SetOriginalUserInput(new Platform.KeyboardInput(0));
        NormalPlayerController e = Fighter(true, gap, false);
        // 150 frames let both fighters settle before any key is pressed.
        Engine.Frames(150);
        return (h, e);
    }

    static string ClipOf(NormalPlayerController p) { return p.GetPlayerAnimation().GetSpriteAnimator().CurrentClip.name; }

    [Fact]
    public void PunchInTheAirIsTheJumpAttackAndLandingEndsIt()
    {
        var (hero, enemy) = Pair(npc =>
        {
            // Ten frames make the clip outlast the jump, so landing, not the clip's end, must be
            // what stops the attack.
            Clip(npc, "JumpPunch", false, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1);
            npc.info_attacks.attackInfo_jumpPunch = Attack(T.AIR_PUNCH, "JumpPunch", 12);
        });
        // O jumps; after eight frames of rising, U punches while airborne, which picks the jump
        // punch entry.
        Engine.Press(KeyCode.O);
        Engine.Frames(8);
        Engine.Press(KeyCode.U);
        Assert.Equal("JumpPunch", ClipOf(hero));
        Until(() => enemy.CurrentLife < 100);
        // 100 - 12 damage of the jump punch.
        Assert.Equal(88, enemy.CurrentLife);
        Assert.True(hero.InAir);
        Until(() => !hero.InAir);
        Engine.Frames(1);
        Assert.False(hero.AttackInAction); // the clip still had frames to play: the landing cut it
        Assert.Equal("Idle", ClipOf(hero));
    }

    [Fact]
    public void HitInTheAirStunsAndTheRecoveryEndsInvincible()
    {
        var (hero, enemy) = Pair(npc =>
        {
            // Stun loops so the stun lasts until the recovery timer ends it.
            Clip(npc, "Stun", true, 0);
            Clip(npc, "Recovery", false, 0, 0);
            npc.info_animations.str_stunAir = npc.info_animations.str_stun = npc.info_animations.str_stunAnim = "Stun";
            npc.info_animations.str_stunRecovery = "Recovery";
            (npc.info_damage.f_timeToRecoveryFromStun, npc.info_damage.f_invincibilityTimeFromStunRecovery) = (0.3f, 1f);
        });
        // Input 1 lets Keypad7 drive the enemy while the hero's keys stay on input 0.
        enemy.GetPlayerInput().SetOriginalUserInput(new Platform.KeyboardInput(1));
        // The hero jumps first so the enemy's hit lands while it is in the air.
        Engine.Press(KeyCode.O);
        Engine.Frames(3);
        Engine.Press(KeyCode.Keypad7);
        Until(() => hero.CurrentLife < 100);
        Assert.Equal(90, hero.CurrentLife);
        Assert.Equal(S.STUN, hero.GetPlayerState()); // stun filled in the air
        Until(() => hero.GetPlayerState() == S.IDLE);
        Assert.Equal(S.IDLE, hero.GetPlayerState());
        // The 1 s invincibility was granted on recovery; above 0.9 shows it started only moments
        // before idle.
        Assert.True(hero.GetInvincibilityTime() > 0.9f);
    }

    [Fact]
    public void DoubleTapRunsAndAPunchWhileRunningIsTheBlitzOfItsLevel()
    {
        var (hero, enemy) = Pair(npc =>
        {
            Clip(npc, "Run", true, 0);
            Clip(npc, "Blitz1", false, 0, 1, 1, 0);
            Clip(npc, "Blitz2", false, 0, 1, 1, 0);
            npc.info_animations.str_run = "Run";
            npc.info_movimentation.v2_runningSpeed = new Vector2(120, 30);
            // Entries are listed by level: level 2 takes the second, Blitz2 at 25, so the enemy
            // ends at 75 where Blitz1 would have left 80.
            npc.info_attacks.list_blitzPunch.Add(Attack(T.BLITZ_PUNCH, "Blitz1", 20));
            npc.info_attacks.list_blitzPunch.Add(Attack(T.BLITZ_PUNCH, "Blitz2", 25));
            npc.info_attacks.list_blitzPunchInCombo.Add(Attack(T.BLITZ_PUNCH, "Blitz1", 20));
            npc.i_blitzPunchLevel = 2;
        }, 40);
        // A press, two frames, then holding the same key makes the double tap.
        Engine.Press(KeyCode.D);
        Engine.Frames(2);
        EngineHost.HoldKey(KeyCode.D);
        Engine.Frames(10);
        Assert.Equal(S.RUN, hero.GetPlayerState());
        Engine.Press(KeyCode.U);
        EngineHost.ReleaseKey(KeyCode.D);
        Assert.Equal("Blitz2", ClipOf(hero));
        Engine.Frames(20);
        Assert.Equal(75, enemy.CurrentLife);
    }

    [Fact]
    public void AreaSpecialFreesTheCapturedFighterHitsAndCostsItsSpecial()
    {
        var (hero, enemy) = Pair(npc =>
        {
            // The C_HIT box reaching 80 covers the enemy 30 away.
            int area = Frame(npc, Box("C_BODY", 0, 20), Box("C_HIT", 0, 80));
            Clip(npc, "Area", false, 0, area, area, 0);
            // 30 damage and a 40 special cost: the enemy ends at 70 and the special drops by 40 to
            // 60.
            npc.info_attacks.attackInfo_areaSpecialAttack = Attack(T.SPECIAL_AREA, "Area", 30, 40);
        });
        enemy.GrabPlayer(hero); // what the enemy's grab hand does on the hero's grab area
        Engine.Frames(2);
        Assert.Equal(S.CAPTURED, hero.GetPlayerState());
        Engine.Press(KeyCode.L);
        // Using the area special while captured releases the hero from its captor.
        Assert.Null(hero.GetPlayerWhoCapturedMe());
        Assert.Equal(60, hero.CurrentSpecial);
        Engine.Frames(20);
        Assert.Equal(70, enemy.CurrentLife);
    }

    [Fact]
    public void SuperFallsBackToTheLevelItsBarPaysAndHitsEveryEnemyAtItsEnd()
    {
        Engine.Reset();
        // Offline mode lets the fighter's PhotonView act without a connection.
        PhotonNetwork.offlineMode = true;
        StageController stage = new GameObject("Stage").AddComponent<StageController>();
        SpecialContent specials = new GameObject("Specials").AddComponent<SpecialContent>();
        // Level 1 costs 50 and level 2 costs 100, so a bar of 60 pays only level 1: 60 - 50 = 10
        // left.
        specials.list_specialLevel1.Add(Attack(T.SPECIAL_SCREEN, "FullScreen1", 40, 50));
        specials.list_specialLevel2.Add(Attack(T.SPECIAL_SCREEN, "FullScreen2", 80, 100));
        NormalPlayerController hero = Fighter(false, 0, true, npc =>
        {
            npc.gameObject.AddComponent<PhotonView>();
            Clip(npc, "SuperStart", false, 0, 0, 0);
            Clip(npc, "SuperEnd", false, 0, 0);
            (npc.info_animations.str_bigSpecialStart, npc.info_animations.str_bigSpecialEnd) = ("SuperStart", "SuperEnd");
            // Both levels point at entry 0 of the SpecialContent lists.
            npc.info_attacks.list_specialLevel1 = npc.info_attacks.list_specialLevel2 = new List<int> { 0 };
        });
        hero.GetPlayerInput().SetOriginalUserInput(new Platform.KeyboardInput(0));
        NormalPlayerController near = Fighter(true, 30, false), far = Fighter(true, 400, false);
        // The HUD's part as InGameGUI hooks it: the full-screen clip (none here: it ends at once), the hits.
        GameObject hud = new GameObject("HUD");
        // Inactive, so the InGameGUI component runs none of its own Unity callbacks; the test
        // calls only what it hooks.
        hud.SetActive(false);
        InGameGUI gui = hud.AddComponent<InGameGUI>();
        gui.controller = stage;
        hero.HIT_ALL_ENEMIES += gui.HitAllEnemies;
        string shown = null;
        // Records the clip chosen and ends the special at once, playing the part of the
        // full-screen clip finishing.
        hero.StartSpecialAction += (p, clip, attack) => { shown = clip; p.SpecialEnd(); };
        Engine.Frames(150);
        hero.CurrentSpecial = 60;
        Engine.Press(KeyCode.P);
        Assert.Equal(S.SPECIAL_START, hero.GetPlayerState());
        Engine.Frames(40);
        Assert.Equal("FullScreen1", shown);
        Assert.Equal(10, hero.CurrentSpecial);
        Assert.Equal(60, near.CurrentLife);
        // The far enemy at 400 takes the same 40 as the near one, showing the hit goes to every
        // enemy and not only those in reach.
        Assert.Equal(60, far.CurrentLife);
        Assert.Equal(S.IDLE, hero.GetPlayerState());
    }

    [Fact]
    public void AnAreaHitOnlineHitsOnlyOwnedEnemiesAndLeavesTheAttackDamage()
    {
        Engine.Reset();
        PhotonStandIn.Reset();
        PhotonNetwork.ConnectUsingSettings("1");
        PhotonStandIn.DeliverAll();
        PhotonNetwork.CreateRoom("AREA");
        PhotonStandIn.DeliverAll();
        PhotonPlayer guest = PhotonStandIn.AddRemotePlayer("guest");
        GameState.isOnline = true;
        try
        {
            StageController stage = new GameObject("Stage").AddComponent<StageController>();
            NormalPlayerController hero = Fighter(false, 0, true), own = Fighter(true, 30, false), remote = Fighter(true, 400, false);
            // A view owned by the guest makes this enemy a remote copy the local side must not
            // damage.
            remote.gameObject.AddComponent<PhotonView>().ownerId = guest.ID; // the last listed enemy is a remote copy
            Engine.Frames(150);
            AttackInfo area = Attack(T.SPECIAL_AREA, "Area", 20);
            GameObject hud = new GameObject("HUD");
            hud.SetActive(false);
            InGameGUI gui = hud.AddComponent<InGameGUI>();
            InGameGUI_Versus versus = hud.AddComponent<InGameGUI_Versus>();
            gui.controller = versus.controller = stage;
            gui.HitAllEnemies(hero, area, false);
            Assert.Equal(20, area.GetAttackConfigurations().f_damage);
            // Each call hits the owned enemy once for 20, so it ends at 100 - 40 = 60, and the
            // attack's damage must still read 20 after each.
            versus.HitAllEnemies(hero, area, false);
            Assert.Equal(20, area.GetAttackConfigurations().f_damage);
            Assert.Equal(60, own.CurrentLife);
            Assert.Equal(100, remote.CurrentLife);
        }
        finally
        {
            GameState.isOnline = false;
            PhotonStandIn.Reset();
        }
    }

    static ItemWeapon Pipe()
    {
        GameObject go = new GameObject("Pipe");
        GameObject art = new GameObject("Art"), body = new GameObject("Body");
        art.transform.parent = body.transform.parent = go.transform;
        tk2dSpriteCollectionData data = go.AddComponent<tk2dSpriteCollectionData>();
        data.spriteDefinitions = new[] { new tk2dSpriteDefinition("pipe") { customColliders = new[] { Box("C_BODY", 0, 20) } } };
        ItemWeapon pipe = go.AddComponent<ItemWeapon>();
        // The body collider is registered on the weapon and linked back to it.
        pipe.list_colliders.Add(body.AddComponent<ItemColliderInfo>());
        pipe.list_colliders[0].item_myItem = pipe;
        (pipe.spr_sprite, pipe.sprAnim_animator) = (art.AddComponent<tk2dSprite>(), art.AddComponent<tk2dSpriteAnimator>());
        pipe.sprAnim_animator.Library = art.AddComponent<tk2dSpriteAnimation>();
        pipe.sprAnim_animator.Library.clips = new[] { FightingTests.Clip(data, "Ground", W.Loop, 0) };
        pipe.str_inGroundAnimation = pipe.str_dropAnimation = pipe.str_destroyAnimation = "Ground";
        (pipe.b_startInScene, pipe.f_weaponLife, pipe.f_hitDamage, pipe.i_dropQtd) = (true, 2, 1, 3);
        (pipe.f_gravity, pipe.f_destroyBlink, pipe.f_timeToStartBlink) = (900, 0.3f, 100);
        return pipe;
    }

    [Fact]
    public void PickedUpWeaponHitsWithTheItemAttackAndBreaksAfterItsLife()
    {
        var (hero, enemy) = Pair(npc =>
        {
            tk2dSpriteDefinition stand = npc.GetComponent<tk2dSpriteCollectionData>().spriteDefinitions[0];
            // A C_FOOT box on the standing frame lets the hero find the pipe lying under it.
            stand.customColliders = stand.customColliders.Append(Box("C_FOOT", 0, 10)).ToArray();
            // The C_ITEM_HAND box on the pickup frame takes the item into the hero's hand.
            int hand = Frame(npc, Box("C_BODY", 0, 20), Box("C_ITEM_HAND", 0, 10));
            Clip(npc, "GetItem", false, hand, hand);
            Clip(npc, "PipeReturn", false, 0);
            Clip(npc, "PipeIdle", true, 0);
            Clip(npc, "PipePunch", false, 0, 1, 1, 0);
            PlayerAnimationsInfo clips = npc.info_animations;
            (clips.str_getItem, clips.str_getItemReturn, clips.str_pipe) = ("GetItem", "Idle", "Pipe");
            (clips.str_itemIdle, clips.str_itemGetItemReturn) = ("Idle", "Return");
            npc.info_attacks.attackInfo_itemPunch = Attack(T.PUNCH, "Punch", 18);
        });
        ItemWeapon pipe = Pipe(); // life 2, each hit costs 1
        Engine.Frames(5);
        Assert.Same(pipe, hero.GetItemInFoot());
        Engine.Press(KeyCode.U);
        Engine.Frames(30);
        Assert.Same(pipe, hero.GetCurrentWeapon());
        for (int hit = 1; hit <= 2; hit++)
        {
            Engine.Press(KeyCode.U);
            Assert.Equal("PipePunch", ClipOf(hero));
            Engine.Frames(70); // the combo window of the hit closes
            // Each hit takes 18: 82 after the first, 64 after the second.
            Assert.Equal(100 - 18 * hit, enemy.CurrentLife);
        }
        Assert.True(pipe.WeaponIsBroken());
        Assert.Null(hero.GetCurrentWeapon()); // dropped once the breaking attack ended
        Engine.Frames(120);
        // Unity's overloaded == reports a destroyed object as null.
        Assert.True(pipe == null);
    }

    [Fact]
    public void ForwardThrowHitStunsFreesAndFlingsTheHeldEnemyForward()
    {
        var (hero, enemy) = Pair(npc =>
        {
            int grabHit = Frame(npc, Box("C_BODY", 0, 20), Box("C_GRAB_HIT", 0, 40));
            Clip(npc, "FrontThrow", false, 0, grabHit, grabHit, 0);
            AttackInfo toss = Attack(T.THROW, "FrontThrow", 20);
            AttackConfigurations c = toss.GetAttackConfigurations();
            (c.b_forceStun, c.f_enemyHorizontalSpeed, c.f_enemyHorizontalMinSpeed, c.f_enemyVerticalSpeed) = (true, 100, 100, 150);
            npc.info_attacks.attackInfo_grabForwardThrow = toss;
        });
        // Walking right brings the hero to the enemy until its grab catches it.
        EngineHost.HoldKey(KeyCode.D);
        Until(() => hero.GetPlayerCapturedByMe() != null);
        Engine.Frames(2);
        Assert.Equal("Captured", ClipOf(enemy));
        Engine.Press(KeyCode.U);
        EngineHost.ReleaseKey(KeyCode.D);
        Assert.Equal("FrontThrow", ClipOf(hero));
        Engine.Frames(30);
        // 100 - 20 throw damage.
        Assert.Equal(80, enemy.CurrentLife);
        Assert.Null(hero.GetPlayerCapturedByMe());
        Assert.Equal(S.RECOVERY, enemy.GetPlayerState()); // its stun has run
        // More than 20 beyond the hero shows the fling carried it forward.
        Assert.True(enemy.transform.position.x > hero.transform.position.x + 20);
    }

    [Fact]
    public void IdleFighterFidgetsAfterItsTimeThenIdlesAgain()
    {
        var (hero, enemy) = Pair(npc =>
        {
            Clip(npc, "Fidget", false, 0, 0, 0);
            npc.info_animations.str_fidget = "Fidget";
        }, 300);
        Engine.Press(KeyCode.D);
        Engine.Frames(150); // 2.5 s idle: not yet
        Assert.Equal("Idle", ClipOf(hero));
        // By 190 frames the idle time has passed and the fidget clip plays.
        Engine.Frames(40);
        Assert.Equal("Fidget", ClipOf(hero));
        // The three-frame fidget plays once, then the fighter returns to Idle.
        Engine.Frames(30);
        Assert.Equal("Idle", ClipOf(hero));
    }
}
