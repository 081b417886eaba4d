using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BOSS FINAL SR. ROBERTO
/// </summary>
public class SrRobertoController : PlayerController
{
    // CLASSES ======================================================================================================

    [Header("BOSS BATTLE START!")]
    public bool b_turnOn;

    /// <summary>
    /// Each difficulty block pairs a BossLife (total life and thresholds per player count, read in
    /// StartBattle) with three setups; GetCurrentSetup picks Basic at high life, FirstRange at mid
    /// life and SecondRange at low life.
    /// </summary>
    [Header("Boss Setup Easy")]
    public BossLife                             bossLife_easy;
    public SrRobertoSetup                       setup_easyBasic;
    public SrRobertoSetup                       setup_easyFirstRange;
    public SrRobertoSetup                       setup_easySecondRange;

    [Header("Boss Setup Normal")]
    public BossLife                             bossLife_normal;
    public SrRobertoSetup                       setup_normalBasic;
    public SrRobertoSetup                       setup_normalFirstRange;
    public SrRobertoSetup                       setup_normalSecondRange;

    [Header("Boss Setup Hard")]
    public BossLife                             bossLife_hard;
    public SrRobertoSetup                       setup_hardBasic;
    public SrRobertoSetup                       setup_hardFirstRange;
    public SrRobertoSetup                       setup_hardSecondRange;

    [Header("Boss Setup Elite")]
    public BossLife                             bossLife_elite;
    public SrRobertoSetup                       setup_eliteBasic;
    public SrRobertoSetup                       setup_eliteFirstRange;
    public SrRobertoSetup                       setup_eliteSecondRange;

    /// <summary>
    /// Attack data used by MakeAttack: punch1 and punch2 alternate within a combo, and their Finish
    /// variants replace them on the last punch; GetAttackConfigurations supplies the animation,
    /// sounds, damage and displacement.
    /// </summary>
    [Header("Attacks")]
    public AttackInfo                           attackInfo_punch1;
    public AttackInfo                           attackInfo_punch1Finish;
    public AttackInfo                           attackInfo_punch2;
    public AttackInfo                           attackInfo_punch2Finish;
    public AttackInfo                           attackInfo_kick;
    public AttackInfo                           attackInfo_airKick;
    public AttackInfo                           attackInfo_blitzPunch;

    /// <summary>
    /// Trigger areas tested against players' ground points in AttackProcessor;
    /// AdjustCollidersAndPivos mirrors their local x to the facing side.
    /// </summary>
    [Header("Areas")]
    public GenericAABB                          aabb_punch;
    public GenericAABB                          aabb_kick;
    public GenericAABB                          aabb_jump;
    public GenericAABB                          aabb_blitz;

    [Header("Boss Random Setup")]
    public BossInput                            input_srRoberto;
    /// <summary>
    /// Parent of the trigger areas; LateUpdate moves it onto the ground reference each frame, so
    /// the areas follow the boss's feet rather than its jump height.
    /// </summary>
    public GameObject                           go_areas;
    /// <summary>
    /// Minion spawner: started in StartBattle, its spawn lists swapped whenever the life level
    /// changes, called each frame by the owner and finished on death.
    /// </summary>
    public Wave                                 wave_myWave;
    /// <summary>
    /// Tolerance before the AI presses a direction toward its target, per axis; its y part is also
    /// the largest depth gap at which any attack may fire.
    /// </summary>
    public Vector2                              v2_alignMargin;
    /// <summary>
    /// While walking back, the boss only retreats while the target is closer than this x distance.
    /// </summary>
    public Vector2                              v2_walkBackMargin;

    /// <summary>
    /// Setting b_disableWaves only stops the per-frame spawning call in LateUpdate; the wave is
    /// still started, has its lists switched and is finished.
    /// </summary>
    [Header("Wave Setup")]
    public bool                                 b_disableWaves = false;

    /// <summary>
    /// Bounds for the ground reference's y (depth): movement, online targets and in-air lane
    /// changes are clamped or stopped at them, e.g. a ground y of 95 becomes 90.
    /// </summary>
    private float                               f_upperLimit = 90.0f;
    private float                               f_lowerLimit = 5.0f;

    // ENUMS ========================================================================================================

    public enum PLAYER_STATE
    {
        /// <summary>
        /// Body states. GLITCH is the pause after a glitch combo and takes damage with the setup's
        /// f_damageFactor. KICK_RECOVERY follows a landing with an air kick still in action and
        /// turns into EXHAUSTED when its clip ends. DEAD_TIME blocks hits and attacks.
        /// </summary>
        IDLE,
        WALK,
        JUMP,
        GLITCH,
        KICK_RECOVERY,
        EXHAUSTED,
        RECEIVE_DAMAGE,
        DEAD_TIME
    }

    public enum ACTION_TYPE
    {
        /// <summary>
        /// JUMP marks the prepare-and-jump sequence toward an airborne player rather than an
        /// attack; PUNCH_GLITCH is a punch combo that ends in the GLITCH state.
        /// </summary>
        NONE,
        PUNCH,
        PUNCH_GLITCH,
        KICK,
        AIR_KICK,
        BLITZ_PUNCH,
        JUMP
    }

    // VARIAVEIS ============================================================================================

    private PLAYER_STATE                        enum_playerState;
    /// <summary>
    /// Read through GetPlayerState and GetCurrentAction, and sent as ints in the snapshot built by
    /// GetSrRobertoVO.
    /// </summary>
    private ACTION_TYPE                         enum_currentAction;

    /// <summary>
    /// Punches left in the current combo; MakeAttack decrements it before choosing the attack, and
    /// AnimationCompleted chains another punch while it is above zero.
    /// </summary>
    private int                                 i_punchCount;

    /// <summary>
    /// Flips on every punch, so consecutive punches alternate between the punch1 and punch2
    /// attacks; it is not reset between combos.
    /// </summary>
    private bool                                b_firstPunch = true;

    /// <summary>
    /// Per-frame offsets added to both the ground reference and the transform in
    /// MovimentationProcessor; the movement helpers set them only while airborne, so they carry the
    /// sideways and lane travel of a jump.
    /// </summary>
    private float                               f_displacementToAddInXAxis;
    private float                               f_displacementToAddInYAxis;

    /// <summary>
    /// Cooldowns in seconds, counted down in AttackProcessor and clamped at zero. An attack's area
    /// is tested only when its timer is at zero (a punch when either punch timer is), and each
    /// timer is reloaded from the setup after that attack.
    /// </summary>
    private float                               f_currentTimeToAuthorizeCombo;
    private float                               f_currentTimeToAuthorizeAirKick;
    private float                               f_currentTimeToAuthorizeBlitz;
    private float                               f_currentTimeToAuthorizeKick;
    private float                               f_currentTimeToAuthorizeGlitchCombo;
    /// <summary>
    /// Recovery timers counted down in LifeProcessor: jump-kick recovery for EXHAUSTED, glitch for
    /// GLITCH (also while the boss is hit during a glitch), damage for RECEIVE_DAMAGE.
    /// </summary>
    private float                               f_currentTimeToRecoveryFromJumpKick;
    private float                               f_currentTimeToRecoveryFromGlitch;
    private float                               f_currentTimeToRecoveryFromDamage;

    /// <summary>
    /// Life thresholds from BossLife, set in StartBattle: life below the first enters the MID level
    /// and life below the second enters the LOW level.
    /// </summary>
    private float                               f_firstRangeValue = 0;
    private float                               f_secondRangeValue = 0;

    /// <summary>
    /// Set by AnimationCompleted when the prepare-jump clip ends, and consumed by
    /// NormalMovimentationY on the next movement step to launch the jump.
    /// </summary>
    private bool                                b_makeJump;
    /// <summary>
    /// True from MakeAction(JUMP) until the prepare clip completes; movement is frozen and new
    /// attacks are held off meanwhile.
    /// </summary>
    private bool                                b_prepareJumpState;
    /// <summary>
    /// Reverses the forced horizontal direction; knockback sets it so the push goes away from the
    /// side the boss faces.
    /// </summary>
    private bool                                b_invertSpeedInForcedMovimentation;
    /// <summary>
    /// When set, the next landing while in RECEIVE_DAMAGE or DEAD_TIME raises SHAKE_CAM once and
    /// clears it.
    /// </summary>
    private bool                                b_shakeCamInNextGroundTouch;

    private bool                                b_stunAirDamage;

    /// <summary>
    /// True from the start of each attack until ConfirmHit reports a landed hit; if it is still
    /// true when the clip ends or a MissAttack frame event fires, the miss sound plays.
    /// </summary>
    private bool                                b_missAttack;

    /// <summary>
    /// Limit the voice and miss sounds to once per attack: MakeAttack sets both, and whichever path
    /// plays each sound first clears its flag.
    /// </summary>
    private bool                                b_authorizePlayVoiceAttackSound;
    private bool                                b_authorizePlayMissAttackSound;

    /// <summary>
    /// Set in StartBattle; until then LateUpdate only watches b_turnOn.
    /// </summary>
    private bool                                b_startBattle;

    // MOVIMENTAÇÃO FORÇADA

    private float                               f_onlineMoveStopMargin = 2.0f;
    /// <summary>
    /// Forced movement overrides input-driven movement. It is a horizontal speed that decays by
    /// drag down to a floor, plus an optional upward launch, and it ends on one of three triggers:
    /// animation end, ground touch or a countdown.
    /// </summary>
    private float                               f_currentTimeToStopForcedMovimentation;
    private bool                                b_inForcedMovimentation;
    private bool                                b_stopForcedMovimentationWithAnimationEndTrigger;
    private bool                                b_stopForcedMovimentationWithGroundTouchTrigger;
    private bool                                b_stopForcedMovimentationWithTimeTrigger;

    /// <summary>
    /// Horizontal speed as a magnitude; ForcedMovimentationXY applies the sign from facing and from
    /// the invert flag.
    /// </summary>
    private float                               f_forcedHorizontalSpeed;
    private float                               f_forcedHorizontalMinSpeed;
    private float                               f_forcedHorizontalDrag;

    /// <summary>
    /// Player the AI walks toward; replaced when it is stunned or dead and another valid player is
    /// closest.
    /// </summary>
    private PlayerController                    controller_target;
    /// <summary>
    /// Remote-copy steering: the owner's reported ground point, extended for ping by SetMoveTarget.
    /// The four flags below are the direction keys OnlineFakeInput holds until each axis arrives.
    /// </summary>
    private Vector2                             v2_targetPositionForOnlineMove;
    /// <summary>
    /// Owner's last reported transform position and ground reference, used by ForceOnlinePositions
    /// to snap the remote copy.
    /// </summary>
    private Vector2                             v2_ownerPlayerPosition;
    private Vector2                             v2_ownerPlayerGroundReference;
    private bool                                b_upOnlineMoveBlock;
    private bool                                b_downOnlineMoveBlock;
    private bool 								b_leftOnlineMoveBlock;
    private bool                                b_rightOnlineMoveBlock;

    /// <summary>
    /// Last snapshot received from the owner; ReceiveHit and OnlineFakeInput read its in-air and
    /// move-input flags.
    /// </summary>
    private SrRobertoVO                         vo_lastVo;

    /// <summary>
    /// Single reused snapshot object handed out by GetSrRobertoVO.
    /// </summary>
    private SrRobertoVO                         vo_recycleVo;

    // MÉTODOS ======================================================================================================

    #region Dano

    public override bool GenericHitConfirmation(AttackInfo attackInfo, bool friendlyFire, bool isEnemy, Vector2 otherGroundReference)
    {
        // Decides whether an incoming attack can connect. It fails outright off-lane, while dead
        // or on a repeated multi-hit; it then allows friendly fire or hits between opposite sides,
        // and finally vetoes by height and by attack priority.
        bool impactSuccess = false;

        // Default contact lane, replaced by the attack's own lane bounds when the attack enables a
        // custom lane.
        float lowerLane = PlayerColliderInfo.C_f_contactLowerLane;
        float upperLane = PlayerColliderInfo.C_f_contactUpperLane;
        bool ignoreMultihit = false;

        if (attackInfo != null)
        {
            ignoreMultihit = attackInfo.GetIgnoreDamageForMultiHit(this);

            if (attackInfo.GetAttackConfigurations() != null && attackInfo.GetAttackConfigurations().b_enableCustomLane)
            {
                lowerLane = attackInfo.GetAttackConfigurations().f_lowerLane;
                upperLane = attackInfo.GetAttackConfigurations().f_upperLane;
            }
        }

        bool inTheLane = CheckObjectInLane(otherGroundReference, lowerLane, upperLane);

        if (!inTheLane || GetPlayerState() == PLAYER_STATE.DEAD_TIME || ignoreMultihit)
        {
            return impactSuccess;
        }

        // Only opposite sides hit: an enemy boss can be hit by a non-enemy attacker and vice
        // versa, unless friendly fire allows either.
        if (friendlyFire || (PlayerIsEnemy() && !isEnemy) || (!PlayerIsEnemy() && isEnemy))
        {
            impactSuccess = true;
        }

        if (attackInfo != null && attackInfo.GetAttackConfigurations() != null)
        {
            AttackConfigurations configurationsSelf = attackInfo.GetAttackConfigurations();

            if (configurationsSelf.b_heightDamage)
            {
                // Height of the body above its ground point, i.e. how high it is jumping.
                float heightDif = Mathf.Abs(GetTransformPosition().y - GetGroundReference().y);

                // A non-negative f_height reaches an airborne boss only up to that height; a
                // negative one needs the boss at least that high. E.g. f_height -20 with the boss
                // 10 above ground: 10 < 20, so the hit fails.
                if (configurationsSelf.f_height >= 0 && InAir && heightDif > configurationsSelf.f_height)
                {
                    impactSuccess = false;
                }
                else if (configurationsSelf.f_height < 0 && heightDif < Mathf.Abs(configurationsSelf.f_height))
                {
                    impactSuccess = false;
                }
            }

            // Priority clash: while the boss is attacking, an incoming attack whose i_attack is
            // below the boss attack's i_defense is ignored, e.g. 2 against 3.
            if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations() != null && configurationsSelf.i_attack < GetLastAttackInfo().GetAttackConfigurations().i_defense)
            {
                impactSuccess = false;
            }
        }

        return impactSuccess;
    }

    public override void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound)
    {
        // Called when one of the boss's attacks lands; clearing b_missAttack stops the miss sound
        // at clip end.
        if (CONFIRM_HIT != null)
        {
            CONFIRM_HIT(this, other);
        }

        if (GetLastAttackInfo() != null)
        {
            PlayConfirmHitSound(GetLastAttackInfo());
        }

        b_missAttack = false;
    }

    public override bool ReceiveHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController hitMe, AttackInfo receivedAttackInfo, Vector3 damageOrigin, bool forceHitSuccess, bool blockRPC = false)
    {
        // Applies a hit: shows a spark, notifies listeners, picks a damage factor by state, knocks
        // the boss back only in interruptible situations, subtracts life on the owner and relays
        // the hit when the attacker is locally owned. Returns false only on missing data, a
        // missing setup or during death.
        if (receivedAttackInfo == null)
        {
            return false;
        }

        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return false;
        }

        SrRobertoSetup setup = GetCurrentSetup();

        if (setup == null)
        {
            return false;
        }

        AttackConfigurations conf = receivedAttackInfo.GetAttackConfigurations();

        if (conf == null)
        {
            return false;
        }

        // Spark placement uses the attacker's sprite only when the attacker is a
        // NormalPlayerController.
        tk2dSprite sprite = null;
        bool isOwner = false;

        if (hitMe != null)
        {
            if (hitMe is NormalPlayerController)
            {
                NormalPlayerController nc = (NormalPlayerController)hitMe;

                if (nc != null && nc.GetPlayerAnimation() != null)
                {
                    sprite = nc.GetPlayerAnimation().GetSprite();
                }
            }

            isOwner = hitMe.GetPlayerIsOwner();
        }

        Vector2 hitSparkPosi = ShowHitSpark(myCollider, otherCollider, sprite, conf.enum_hitSpark);

        // True when the damage came from the left, i.e. the origin's x is not greater than the
        // boss's x.
        bool hitSideRight = damageOrigin.x - transform.position.x > 0 ? false : true;

        if (RECEIVE_HIT != null)
        {
            RECEIVE_HIT(this, hitMe);
        }

        PlayReceiveHitSound();

        // Records this boss as a target of the attack; GenericHitConfirmation consults
        // GetIgnoreDamageForMultiHit on the same AttackInfo.
        receivedAttackInfo.AddTargetToCancelHits(this);

        // Halves the attack's knockback speeds, e.g. a horizontal speed of 40 pushes at 20.
        float airDisplacementMultiplier = 0.5f;

        float damageFactor = 0;

        // calculo do dano

        if (GetPlayerState() == PLAYER_STATE.GLITCH)
        {
            // Damage is f_damage times a state factor: GLITCH uses f_damageFactor, EXHAUSTED uses
            // f_damageFactorInExhausted and every other state uses f_damageFactorOutOfGlitch. E.g.
            // 10 damage with a factor of 0.2 removes 2 life.
            damageFactor = conf.f_damage * setup.f_damageFactor;
        }
        else
        {
            if (GetPlayerState() == PLAYER_STATE.EXHAUSTED)
            {
                damageFactor = conf.f_damage * setup.f_damageFactorInExhausted;
            }
            else
            {
                damageFactor = conf.f_damage * setup.f_damageFactorOutOfGlitch;
            }
        }

        // Knockback needs the boss grounded (on a remote copy, the owner's last snapshot must show
        // it grounded too) and not mid-attack.
        bool applyInGround = !InAir;
        bool applyInMove = !AttackInAction;

        if (vo_lastVo != null)
        {
            applyInGround = applyInGround && !vo_lastVo.b_inAir;
        }

        // A fresh knockback starts only from a grounded, non-attacking, non-glitch, non-jumping
        // state. An already staggered boss takes the else branch, which re-applies the push
        // without resetting the recovery timer. A glitching boss is not pushed at all.
        if (GetPlayerState() != PLAYER_STATE.GLITCH &&
            GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && 
            GetPlayerState() != PLAYER_STATE.JUMP && 
            GetCurrentAction() != ACTION_TYPE.JUMP && 
            applyInGround && 
            applyInMove && 
            GetInPrepareToJumpState() == false && 
            b_prepareJumpState == false)
        {
            f_currentTimeToRecoveryFromDamage = conf.f_timeToRecoveryFromDamage;

            enum_playerState = PLAYER_STATE.RECEIVE_DAMAGE;

            if (GetPlayerState() != PLAYER_STATE.GLITCH)
            {
                // The boss turns to face the attacker, and with invertVelocity set
                // ForcedMovimentationXY pushes the other way. E.g. an origin to the right gives
                // hitSideRight false, so the boss faces right and slides left.
                OrientationIsRight = !hitSideRight;
            }

            AttackInAction = false;

            SetForcedMovimentationWithGroundTouchTrigger(conf.f_enemyHorizontalSpeed * airDisplacementMultiplier, conf.f_enemyHorizontalMinSpeed * airDisplacementMultiplier, conf.f_enemyHorizontalDrag, conf.f_enemyVerticalSpeed * airDisplacementMultiplier, true);
        }
        else if (GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE)
        {
            if (GetPlayerState() != PLAYER_STATE.GLITCH)
            {
                OrientationIsRight = !hitSideRight;
            }

            AttackInAction = false;

            SetForcedMovimentationWithGroundTouchTrigger(conf.f_enemyHorizontalSpeed * airDisplacementMultiplier, conf.f_enemyHorizontalMinSpeed * airDisplacementMultiplier, conf.f_enemyHorizontalDrag, conf.f_enemyVerticalSpeed * airDisplacementMultiplier, true);
        }

        // Only the owner's life is authoritative; remote copies get life from snapshots and hit
        // RPCs.
        if (GetPlayerIsOwner())
        {
            CurrentLife -= damageFactor;
        }

        // Relays only when the attacker is locally owned and never from the RPC handler itself
        // (blockRPC), so each hit is broadcast once.
        if (!blockRPC && isOwner)
        {
            RPCSendSrRobertoReceiveHit(hitMe, receivedAttackInfo, damageOrigin, CurrentLife, CurrentStun, forceHitSuccess, hitSparkPosi);
        }

        return true;
    }

    #endregion

    #region Audio

    public override void PlayConfirmHitSound(AttackInfo attack)
    {
        // Voice on channel 1 at most once per attack (skipped if MakeAttack forced it or a frame
        // event already played it), hit sound on channel 0 every time.
        if (attack == null)
        {
            return;
        }

        if (attack.GetAttackConfigurations() == null)
        {
            return;
        }

        if (b_authorizePlayVoiceAttackSound)
        {
            PlayAudio(attack.GetAttackConfigurations().audioS_voice, 1, false);
            b_authorizePlayVoiceAttackSound = false;
        }

        PlayAudio(attack.GetAttackConfigurations().audioS_hit, 0, false);
    }

    public override void PlayReceiveHitSound()
    {
        PlayAudio(SrRobertoAudioBank.BOSS_SFX.RECEIVE_DAMAGE, 0, false);
    }

    #endregion

    #region Estrutura Controller

    private void Awake()
    {
        // Hit-spark animators start hidden and report clip completion to
        // HitSparkAnimationCompleted.
        if (list_hitSparks != null)
        {
            foreach (tk2dSpriteAnimator spr in list_hitSparks)
            {
                spr.gameObject.SetActive(false);
                spr.AnimationCompleted += HitSparkAnimationCompleted;
            }
        }

        if (GetPlayerAnimation() != null)
        {
            // These two callbacks drive the state machine: clip completion ends attacks and
            // recoveries, and frame events play sounds and adjust forced speed.
            GetPlayerAnimation().ActionAnimationCompleted += this.AnimationCompleted;
            GetPlayerAnimation().ActionAnimationEventTriggered += this.AnimationEventTriggered;
        }

        if (list_colliders != null)
        {
            foreach (SrRobertoColliderInfo col in list_colliders)
            {
                // Gives each collider a back reference to this controller.
                col.SetPlayerController(this);
            }
        }

        if (GetPlayerAnimation() != null)
        {
            OrientationIsRight = GetPlayerAnimation().GetFirstOrientationIsRight();
        }
    }

    private void Start()
    {
        // Finds the stage controller and audio bank when they are not assigned, seeds the ground
        // reference from the spawn position, and starts the fight at once if b_turnOn is already
        // set.
        if (stageController_stageController == null)
        {
            stageController_stageController = FindObjectOfType<StageController>();
        }

        if (stageController_stageController != null)
        {
            RegisterShakeCam();

            if (stageController_stageController.GetMasterAudioBank() != null)
            {
                audioBank_myBank = stageController_stageController.GetMasterAudioBank().GetAudioBank(enum_bankId);
            }
        }

        SetGroundReference(transform.position);

        // Fallback when the stage controller is missing or gave no bank.
        if (audioBank_myBank == null)
        {
            MasterAudioBank masterAudioBank = FindObjectOfType<MasterAudioBank>();

            if (masterAudioBank != null)
            {
                audioBank_myBank = masterAudioBank.GetAudioBank(enum_bankId);
            }
        }

        InitializeVolumes();

        OrientationIsRight = b_initialOrientationIsRight;

        AnimationProcessor();

        if (b_turnOn)
        {
            StartBattle();
        }

        // Master-client changes are routed to MasterChange.
        PhotonManager.OnMasterClientSwitchedEvent += MasterChange;
    }

    void OnDestroy()
    {
        // Raises DEAD when the object is destroyed before DeadFinish ran, so listeners still hear
        // of the boss's end.
        if (DeadActionFinishCalled == false && DEAD != null)
        {
            DEAD(this, GetGroundReference());
        }
    }

    #endregion

    #region Pocessador Logico

    public void StartBattle()
    {
        // Sets up the fight. It picks life and range thresholds by difficulty and player count,
        // starts the wave, and loads attack cooldowns from the setup so the boss does not attack
        // at once; then it tells other clients to turn on.
        b_turnOn = true;
        b_startBattle = true;

        // CLASSE INICIAL

        BossLife bosslife = null;

        switch (GameState.currentDifficulty)
        {
            case GameState.Game_Difficulty.IZZY:
                bosslife = bossLife_easy;
                break;
            case GameState.Game_Difficulty.NORMAL:
                bosslife = bossLife_normal;
                break;
            case GameState.Game_Difficulty.HARD:
                bosslife = bossLife_hard;
                break;
            case GameState.Game_Difficulty.ELITE:
                bosslife = bossLife_elite;
                break;
        }

        // Defaults to the four-player values when no stage controller is found; a player count
        // outside 1 to 4, or a missing BossLife, leaves 99999 for all three values.
        int playerNum = 4;

        float newHealh = 99999;
        float newFirstRange = 99999;
        float newSecondRange = 99999;

        if (bosslife != null)
        {
            if (GetStageController() != null)
            {
                playerNum = GetStageController().GetPlayers().Count;
            }

            // E.g. two players with life 1000, first range 600 and second range 300: life of 600
            // and above is HIGH, below 600 is MID and below 300 is LOW.
            switch (playerNum)
            {
                case 1:
                    newHealh = bosslife.f_lifeForOnePlayer;
                    newFirstRange = bosslife.f_firstRangeForOnePlayer;
                    newSecondRange = bosslife.f_secondRangeForOnePlayer;
                    break;
                case 2:
                    newHealh = bosslife.f_lifeForTwoPlayer;
                    newFirstRange = bosslife.f_firstRangeForTwoPlayer;
                    newSecondRange = bosslife.f_secondRangeForTwoPlayer;
                    break;
                case 3:
                    newHealh = bosslife.f_lifeForThreePlayer;
                    newFirstRange = bosslife.f_firstRangeForThreePlayer;
                    newSecondRange = bosslife.f_secondRangeForThreePlayer;
                    break;
                case 4:
                    newHealh = bosslife.f_lifeForFourPlayer;
                    newFirstRange = bosslife.f_firstRangeForFourPlayer;
                    newSecondRange = bosslife.f_secondRangeForFourPlayer;
                    break;
                default:
                    newHealh = 99999;
                    newFirstRange = 99999;
                    newSecondRange = 99999;
                    break;
            }
        }

        CurrentLife = newHealh;

        f_firstRangeValue = newFirstRange;
        f_secondRangeValue = newSecondRange;

        // f_maxLife follows the chosen starting life.
        f_maxLife = CurrentLife;

        // HIGH is set before GetCurrentSetup is read below, because the setup depends on the life
        // level.
        SetLifeLevel(LIFE_LEVEL.HIGH);

        if (wave_myWave != null)
        {
            wave_myWave.gameObject.SetActive(true);
            wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
            wave_myWave.StartWave();
        }

        SrRobertoSetup setup = GetCurrentSetup();

        if (setup == null)
        {
            return;
        }

        f_currentTimeToAuthorizeAirKick = setup.f_timeToAuthorizeAirKick;
        f_currentTimeToAuthorizeGlitchCombo = setup.f_timeToAuthorizeGlitchCombo;
        f_currentTimeToAuthorizeBlitz = setup.f_timeToAuthorizeBlitz;
        f_currentTimeToAuthorizeCombo = setup.f_timeToAuthorizeCombo;
        f_currentTimeToAuthorizeKick = setup.f_timeToAuthorizeKick;

        // Does nothing unless online and owner, so a client that started through the RPC does not
        // echo it.
        RPCSendSrRobertoTurnOn();
    }

    private void LateUpdate()
    {
        // Before the battle starts the boss only watches b_turnOn, which the inspector, Start or
        // RPCSrRobertoTurnOn can set.
        if (!b_startBattle)
        {
            if (b_turnOn)
            {
                StartBattle();
            }

            return;
        }

        // Stopped processors, an offline pause or a special in progress mute the boss's sounds and
        // skip all logic; in the pause and special cases the animation step still runs.
        if (GetStopedUpdateProcessor() || (StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction)
        {
            EnableAllSFX(false);

            if ((StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction)
            {
                AnimationProcessor();
            }

            return;
        }

        EnableAllSFX(true);

        // Per-frame flags cleared before the processors may set them again.
        ReciveDamageInThisFrame = false;
        HitConfirmation = false;

        // Order matters: colliders for the current frame first, then life and state timers, attack
        // choice, movement, and finally the animation that reflects the resulting state.
        AdjustCollidersAndPivos();

        LifeProcessor();

        AttackProcessor();

        MovimentationProcessor();

        AnimationProcessor();

        if (go_areas != null)
        {
            go_areas.transform.position = GetGroundReference();
        }

        // Only the owner spawns minions, and only while the boss is alive.
        if (!b_disableWaves && GetPlayerState() != PLAYER_STATE.DEAD_TIME && DeadActionStartCalled == false && DeadActionFinishCalled == false && GetPlayerIsOwner() && wave_myWave != null)
        {
            wave_myWave.CallEnemies();
        }

        // Tracks flips in photon-view ownership and calls ChangeOwner when it changes.
        if (PhotonViewIsMine != GetPlayerIsOwner())
        {
            ChangeOwner();
        }

        PhotonViewIsMine = GetPlayerIsOwner();
    }

    protected override void LifeProcessor()
    {
        // Advances recovery timers and returns the boss to IDLE or GLITCH when they end. On the
        // owner it also handles glitch end and death, and on every client it switches the life
        // level as life crosses the BossLife ranges.
        SrRobertoSetup setup = GetCurrentSetup();

        if (setup == null)
        {
            return;
        }

        if (GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE)
        {
            // Every client counts this timer down, but only the owner changes state; remote copies
            // follow through snapshots.
            f_currentTimeToRecoveryFromDamage -= GetFrameTime();

            if (GetPlayerIsOwner())
            {
                bool checkDamageWhileGlicth = false;

                // A positive glitch timer means the hit landed during a glitch, so the glitch
                // countdown keeps running and the boss returns to GLITCH rather than IDLE.
                if (f_currentTimeToRecoveryFromGlitch > 0)
                {
                    checkDamageWhileGlicth = true;
                    f_currentTimeToRecoveryFromGlitch -= GetFrameTime();
                }

                if (f_currentTimeToRecoveryFromDamage <= 0)
                {
                    f_currentTimeToRecoveryFromDamage = 0;

                    if (checkDamageWhileGlicth)
                    {
                        enum_playerState = PLAYER_STATE.GLITCH;
                        enum_currentAction = ACTION_TYPE.NONE;
                    }
                    else
                    {
                        // Airborne knockback stays in RECEIVE_DAMAGE until landing, even after the
                        // timer ends.
                        if (!InAir)
                        {
                            enum_playerState = PLAYER_STATE.IDLE;
                            enum_currentAction = ACTION_TYPE.NONE;
                        }
                    }
                }
                else if (f_currentTimeToRecoveryFromGlitch <= 0 && checkDamageWhileGlicth)
                {
                    // The glitch ran out mid-stagger: going back to GLITCH with a spent timer lets
                    // the glitch-end block below finish it in this same call.
                    enum_playerState = PLAYER_STATE.GLITCH;
                    enum_currentAction = ACTION_TYPE.NONE;
                }
            }
        }

        if (GetPlayerState() == PLAYER_STATE.EXHAUSTED)
        {
            // EXHAUSTED lasts f_timeToRecoveryFromJumpKick, which is loaded when the KICK_RECOVERY
            // clip finishes.
            f_currentTimeToRecoveryFromJumpKick -= GetFrameTime();

            if (GetPlayerIsOwner() && f_currentTimeToRecoveryFromJumpKick <= 0)
            {
                f_currentTimeToRecoveryFromJumpKick = 0;

                enum_playerState = PLAYER_STATE.IDLE;
                enum_currentAction = ACTION_TYPE.NONE;
            }
        }

        if (GetPlayerState() == PLAYER_STATE.GLITCH)
        {
            // The glitched boss stands still: leftover knockback or forced movement is cancelled.
            if (GetCurrentSpeed().x != 0 || GetCurrentSpeed().y != 0)
            {
                if (InForcedMovimentation)
                {
                    StopForcedMovimentation();
                }

                SetCurrentSpeed(Vector2.zero);
            }
        }

        if (GetPlayerIsOwner())
        {
            if (GetPlayerState() == PLAYER_STATE.GLITCH)
            {
                f_currentTimeToRecoveryFromGlitch -= GetFrameTime();

                // Glitch end: reload the glitch-combo cooldown, queue the post-glitch punch count,
                // stop the looping glitch sound on channel 1 and open a punch combo straight away.
                // The RPC goes out first, so other clients start the same combo with the same
                // count and side.
                if (f_currentTimeToRecoveryFromGlitch <= 0)
                {
                    f_currentTimeToRecoveryFromGlitch = 0;

                    f_currentTimeToAuthorizeGlitchCombo = setup.f_timeToAuthorizeGlitchCombo;

                    i_punchCount = setup.i_punchsAfterGlitch;

                    enum_playerState = PLAYER_STATE.IDLE;
                    enum_currentAction = ACTION_TYPE.NONE;

                    StopAudio(1);

                    ActionStruct action = new ActionStruct();
                    action.i_action = (int)ACTION_TYPE.PUNCH;
                    action.f_timeToCallNextAction = f_minTimeToExecuteAction;
                    action.i_randomNumber = i_punchCount;
                    action.b_side = OrientationIsRight;

                    RPCSendSrRobertoGlitchOver(i_punchCount, OrientationIsRight);

                    MakeAction(action);
                }
            }

            // DeadStart ignores calls while DeadActionStartCalled is set, so the flag is cleared
            // first when it is set without the DEAD_TIME state.
            if (CurrentLife <= 0 && GetPlayerIsOwner())
            {
                if (DeadActionStartCalled && GetPlayerState() != PLAYER_STATE.DEAD_TIME)
                {
                    DeadActionStartCalled = false;
                }

                if (DeadActionStartCalled == false)
                {
                    DeadStart();
                }
            }
        }

        // Level boundaries: HIGH at or above both ranges, MID below the first, LOW below the
        // second. Each switch re-forces the wave lists from the new level's setup, so SetLifeLevel
        // must run before GetCurrentSetup.
        if (CurrentLife >= f_secondRangeValue && CurrentLife >= f_firstRangeValue)
        {
            if (GetCurrentLifeLevel() != LIFE_LEVEL.HIGH)
            {
                SetLifeLevel(LIFE_LEVEL.HIGH);

                if (wave_myWave != null)
                {
                    wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
                }
            }
        }
        else if (CurrentLife < f_firstRangeValue && CurrentLife >= f_secondRangeValue)
        {
            if (GetCurrentLifeLevel() != LIFE_LEVEL.MID)
            {
                SetLifeLevel(LIFE_LEVEL.MID);

                if (wave_myWave != null)
                {
                    wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
                }
            }
        }
        else if (CurrentLife < f_secondRangeValue)
        {
            if (GetCurrentLifeLevel() != LIFE_LEVEL.LOW)
            {
                SetLifeLevel(LIFE_LEVEL.LOW);

                if (wave_myWave != null)
                {
                    wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
                }
            }
        }
    }

    #region Input

    private void InputProcessor()
    {
        // Owner-side AI: fills the dummy input each frame to walk toward the target, or away from
        // it when no other player can be targeted. While an attack runs it returns before
        // resetting the input.
        if (input_srRoberto == null)
        {
            return;
        }

        if (input_srRoberto.GetDummyInput() == null)
        {
            return;
        }

        if (AttackInAction)
        {
            return;
        }

        input_srRoberto.ResetAll();

        // With b_forceInput set, or while dead, this method leaves the cleared input empty.
        if (input_srRoberto.b_forceInput || GetPlayerState() == PLAYER_STATE.DEAD_TIME)
        {
            return;
        }

        InWalkBack = false;

        if (controller_target != null && controller_target is NormalPlayerController)
        {
            NormalPlayerController norm_pCont = (NormalPlayerController)controller_target;

            // A stunned or dead target is dropped for the closest valid player; if that is the
            // same player or there is none, the boss backs off instead.
            if (norm_pCont.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || 
                norm_pCont.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME)
            {
                PlayerController otherPlayer = stageController_stageController.GetValidClosestPlayer(GetGroundReference());

                if (otherPlayer != null && otherPlayer != controller_target)
                {
                    controller_target = otherPlayer;
                }
                else
                {
                    InWalkBack = true;
                }
            }
        }

        if (controller_target == null && stageController_stageController != null)
        {
           controller_target = stageController_stageController.GetValidClosestPlayer(GetGroundReference());
        }

        if (controller_target == null)
        {
            return;
        }

        // E.g. with v2_alignMargin (10, 5) and the target 25 to the right and 3 up, only Right is
        // pressed, because the depth gap is inside the margin.
        Vector2 dispToTarget = controller_target.GetGroundReference() - GetGroundReference();

        if (InWalkBack == false)
        {
            if (Mathf.Abs(dispToTarget.x) > v2_alignMargin.x)
            {
                if (dispToTarget.x > 0)
                {
                    input_srRoberto.GetDummyInput().RightPressed = true;
                }
                else if (dispToTarget.x < 0)
                {
                    input_srRoberto.GetDummyInput().LeftPressed = true;
                }
            }

            if (Mathf.Abs(dispToTarget.y) > v2_alignMargin.y)
            {
                if (dispToTarget.y > 0)
                {
                    input_srRoberto.GetDummyInput().UpPressed = true;
                }
                else if (dispToTarget.y < 0)
                {
                    input_srRoberto.GetDummyInput().DownPressed = true;
                }
            }
        }
        else
        {
            // Retreats only while closer than v2_walkBackMargin.x, pressing away from the target
            // but facing it; MovimentationProcessor skips speed-based facing while InWalkBack is
            // set.
            if (Mathf.Abs(dispToTarget.x) < v2_walkBackMargin.x)
            {
                if (dispToTarget.x > 0)
                {
                    input_srRoberto.GetDummyInput().LeftPressed = true;
                    OrientationIsRight = true;
                }
                else if (dispToTarget.x < 0)
                {
                    input_srRoberto.GetDummyInput().RightPressed = true;
                    OrientationIsRight = false;
                }
            }
        }
    }

    #endregion

    #region Movimentação

    protected override void MovimentationProcessor()
    {
        // Moves the boss each frame: builds input (the AI on the owner, network steering
        // elsewhere), picks forced, frozen or normal movement, applies speed and air displacement,
        // then resolves landing or grounded placement and facing.
        if (input_srRoberto == null)
        {
            return;
        }

        if (input_srRoberto.GetDummyInput() == null)
        {
            return;
        }

        SrRobertoSetup setup = GetCurrentSetup();

        if (setup == null)
        {
            return;
        }

        if (GetStopedMovimentationProcessor())
        {
            return;
        }

        // The owner runs the AI; remote copies replay the owner's motion through OnlineFakeInput.
        if (GetPlayerIsOwner())
        {
            if (GetPlayerState() != PLAYER_STATE.GLITCH)
            {
                InputProcessor();
            }
        }
        else
        {
            if (GetPlayerState() != PLAYER_STATE.GLITCH)
            {
                OnlineFakeInput();
            }
        }

        // Reset each frame; only the airborne branches of the movement helpers fill them.
        f_displacementToAddInXAxis = 0;
        f_displacementToAddInYAxis = 0;

        // Forced movement takes priority and preparing a jump freezes the boss. States such as
        // GLITCH, EXHAUSTED, KICK_RECOVERY or RECEIVE_DAMAGE without forced movement stand still.
        if (InForcedMovimentation)
        {
            ForcedMovimentationXY();
        }
        else if (GetInPrepareToJumpState())
        {
            SetCurrentSpeed(Vector2.zero);
        }
        else if (GetPlayerState() == PLAYER_STATE.IDLE || GetPlayerState() == PLAYER_STATE.JUMP || GetPlayerState() == PLAYER_STATE.WALK || GetPlayerState() == PLAYER_STATE.DEAD_TIME)
        {
            NormalMovimentationX();
            NormalMovimentationY();
        }
        else
        {
            SetCurrentSpeed(Vector2.zero);
        }

        // The displacement moves the ground point and the body together, so a jump drifts sideways
        // and across lanes while keeping its height above the ground point.
        SetGroundReference(GetGroundReference().x + f_displacementToAddInXAxis, GetGroundReference().y + f_displacementToAddInYAxis);

        transform.position = new Vector3(transform.position.x + f_displacementToAddInXAxis, transform.position.y + f_displacementToAddInYAxis, transform.position.z);

        // Speed moves the body only; in the air this is what lifts the sprite above its ground
        // reference.
        transform.Translate(GetCurrentSpeed() * GetFrameTime());

        if (InAir)
        {
            Vector2 validPoint = GetGroundReference();
            Vector2 pointBeforeCalc = validPoint;
            validPoint = CalculateValidPoint(validPoint);

            if (pointBeforeCalc != validPoint)
            {
                SetGroundReference(GetGroundReference().x - f_displacementToAddInXAxis, GetGroundReference().y - f_displacementToAddInYAxis);

                transform.position = new Vector3(transform.position.x - f_displacementToAddInXAxis, transform.position.y - f_displacementToAddInYAxis, transform.position.z);
            }

            // In the air the body's x is put back on the ground point's x, so horizontal air
            // travel comes from the displacement alone.
            transform.position = new Vector3(validPoint.x, transform.position.y, transform.position.z);

            validPoint.y = Mathf.Clamp(validPoint.y, f_lowerLimit, f_upperLimit);
            
            SetGroundReference(validPoint);

            // Landing happens when the body is back at ground height with no jump power left. An
            // air kick still running on landing becomes KICK_RECOVERY, and the air-kick cooldown
            // restarts from f_timeToRecoveryFromJumpKick.
            if (transform.position.y <= GetGroundReference().y && CurrentJumpPower <= 0)
            {
                InAir = false;

                if (AttackInAction)
                {
                    AttackInAction = false;

                    StopForcedMovimentation();

                    f_currentTimeToAuthorizeAirKick = setup.f_timeToRecoveryFromJumpKick;
                    enum_playerState = PLAYER_STATE.KICK_RECOVERY;
                    enum_currentAction = ACTION_TYPE.NONE;
                }

                transform.position = new Vector3(transform.position.x, GetGroundReference().y, transform.position.z);

                SetCurrentSpeed(Vector3.zero);

                // Knockback started in ReceiveHit ends on this ground touch.
                if (InForcedMovimentation && b_stopForcedMovimentationWithGroundTouchTrigger)
                {
                    StopForcedMovimentation();
                }

                PlayAudio(SrRobertoAudioBank.BOSS_SFX.LAND, 0, false);

                if (GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE || GetPlayerState() == PLAYER_STATE.DEAD_TIME)
                {
                    if (b_shakeCamInNextGroundTouch)
                    {
                        b_shakeCamInNextGroundTouch = false;

                        if (SHAKE_CAM != null)
                        {
                            SHAKE_CAM();
                        }
                    }
                }
            }
        }
        else
        {
            // On the ground a dying boss loses forced motion and speed; otherwise the ground
            // reference simply tracks the body.
            if (DeadActionStartCalled || DeadActionFinishCalled)
            {
                StopForcedMovimentation();

                SetCurrentSpeed(Vector2.zero);
            }

            Vector2 validPoint = new Vector2(transform.position.x, transform.position.y);
            validPoint = CalculateValidPoint(validPoint);

            validPoint.y = Mathf.Clamp(validPoint.y, f_lowerLimit, f_upperLimit);

            transform.position = new Vector3(validPoint.x, validPoint.y, transform.position.z);

            SetGroundReference(transform.position.x, transform.position.y);
        }

        // The owner marks any airborne boss that is not staggered, dead or exhausted as JUMP,
        // which is what lets AttackProcessor choose an air kick.
        if (InAir && GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && GetPlayerState() != PLAYER_STATE.DEAD_TIME && GetPlayerState() != PLAYER_STATE.EXHAUSTED && GetPlayerIsOwner())
        {
            enum_playerState = PLAYER_STATE.JUMP;
        }

        if (GetPlayerState() == PLAYER_STATE.WALK || GetPlayerState() == PLAYER_STATE.JUMP)
        {
            // Facing follows horizontal speed, except when backing off or preparing a jump.
            if (InWalkBack == false && GetInPrepareToJumpState() == false)
            {
                if (GetCurrentSpeed().x > 0)
                {
                    OrientationIsRight = true;
                }
                else if (GetCurrentSpeed().x < 0)
                {
                    OrientationIsRight = false;
                }
            }
        }
    }

    private void NormalMovimentationX()
    {
        // Horizontal input speed: walking speed on the ground, in-air speed while jumping. Left
        // wins if both keys are down; with neither down the speed is 0.
        if (input_srRoberto == null)
        {
            return;
        }

        if (input_srRoberto.GetDummyInput() == null)
        {
            return;
        }

        SrRobertoSetup setup = GetCurrentSetup();

        if (setup == null)
        {
            return;
        }

        float speed = 0;

        if (GetInPrepareToJumpState())
        {
            SetCurrentXSpeed(speed);
            return;
        }
        else
        {
            if (!InAir)
            {
                speed = setup.v2_walkingSpeed.x;

                if (input_srRoberto.GetDummyInput().LeftDown)
                {
                    speed = -speed;
                }
                else if (input_srRoberto.GetDummyInput().RightDown == false)
                {
                    speed = 0;
                }
            }
            else
            {
                speed = setup.v2_inAirSpeed.x;

                if (input_srRoberto.GetDummyInput().LeftDown)
                {
                    speed = -speed;
                }
                else if (input_srRoberto.GetDummyInput().RightDown == false)
                {
                    speed = 0;
                }
                
                // In the air the x move is also recorded as displacement, so it shifts the ground
                // point.
                f_displacementToAddInXAxis = speed * GetFrameTime();
            }
        }

        SetCurrentXSpeed(speed);

        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }

        // Grounded state follows speed, WALK when moving and IDLE when not; skipped during death
        // so DEAD_TIME is kept.
        if (InAir == false)
        {
            enum_playerState = PLAYER_STATE.WALK;

            if (GetCurrentSpeed() == Vector2.zero)
            {
                enum_playerState = PLAYER_STATE.IDLE;
            }
        }
    }

    private void NormalMovimentationY()
    {
        // Vertical speed: launches a pending jump, walks in depth on the ground, or runs the jump
        // arc in the air while Up and Down shift the ground point between the lane limits.
        if (input_srRoberto == null)
        {
            return;
        }

        if (input_srRoberto.GetDummyInput() == null)
        {
            return;
        }

        SrRobertoSetup setup = GetCurrentSetup();

        if (setup == null)
        {
            return;
        }

        float speed = 0;

        if (GetInPrepareToJumpState())
        {
            SetCurrentXSpeed(speed);
            return;
        }

        if (b_makeJump)
        {
            // Jump launch: the ground point is anchored where the boss stands, and the jump power
            // feeds the rising speed below.
            b_makeJump = false;
            InAir = true;
            CurrentJumpPower = setup.f_jumpPower;
            SetGroundReference(transform.position);
            SetCurrentYSpeed(0);

            PlayAudio(SrRobertoAudioBank.BOSS_SFX.JUMP, 0, false);
        }

        if (InAir == false)
        {
            speed = setup.v2_walkingSpeed.y;

            if (input_srRoberto.GetDummyInput().DownDown)
            {
                speed = -speed;
            }
            else if (input_srRoberto.GetDummyInput().UpDown == false)
            {
                speed = 0;
            }
        }
        else
        {
            // While rising, speed is the average of the power before and after gravity this frame.
            // E.g. power 100, gravity 300 and a 0.02 s frame give power 94 and speed 97. Once the
            // power is spent, speed drops by gravity each frame until landing.
            if (CurrentJumpPower > 0)
            {
                float oldPower = CurrentJumpPower;

                CurrentJumpPower -= Mathf.Abs(setup.f_gravity) * GetFrameTime();

                speed = (oldPower + Mathf.Abs(CurrentJumpPower)) / 2;
            }
            else
            {
                CurrentJumpPower = 0;

                speed = GetCurrentSpeed().y - Mathf.Abs(setup.f_gravity) * GetFrameTime();
            }

            float inAirSpeedY = setup.v2_inAirSpeed.y;

            f_displacementToAddInYAxis = 0;

            // Up and Down in the air change lane only while inside the limits; Up takes priority.
            if (input_srRoberto.GetDummyInput().UpDown)
            {
                if (GetGroundReference().y < f_upperLimit)
                {
                    f_displacementToAddInYAxis = inAirSpeedY * GetFrameTime();
                }
            }
            else if (input_srRoberto.GetDummyInput().DownDown)
            {
                if (GetGroundReference().y > f_lowerLimit)
                {
                    f_displacementToAddInYAxis = -(inAirSpeedY * GetFrameTime());
                }
            }
        }

        SetCurrentYSpeed(speed);
    }

    private void ForcedMovimentationXY()
    {
        // Forced motion step: horizontal speed decays by drag to its floor and gets its sign from
        // facing and the invert flag; the vertical arc uses the same jump-power rule as
        // NormalMovimentationY.
        SrRobertoSetup setup = GetCurrentSetup();

        if (setup == null)
        {
            return;
        }

        float yetSpeed = 0;

        // X =====

        f_forcedHorizontalSpeed -= f_forcedHorizontalDrag * GetFrameTime();

        // E.g. speed 60, drag 100 and a 0.1 s frame give 50 on the next frame; with a floor of 20
        // it never goes lower.
        if (f_forcedHorizontalSpeed < f_forcedHorizontalMinSpeed)
        {
            f_forcedHorizontalSpeed = f_forcedHorizontalMinSpeed;
        }

        yetSpeed = f_forcedHorizontalSpeed;

        if (!OrientationIsRight)
        {
            yetSpeed = -yetSpeed;
        }

        if (b_invertSpeedInForcedMovimentation)
        {
            yetSpeed = -yetSpeed;
        }

        SetCurrentXSpeed(yetSpeed);

        // Only airborne forced motion shifts the ground point; on the ground the speed moves the
        // body and the ground point follows it.
        if (InAir)
        {
            f_displacementToAddInXAxis = yetSpeed * GetFrameTime();
        }

        // Y =====

        float yAxis = 0;

        // A grounded push has no jump power and leaves the vertical speed at 0.
        if (CurrentJumpPower > 0)
        {
            float oldPower = CurrentJumpPower;

            CurrentJumpPower -= Mathf.Abs(setup.f_gravity) * GetFrameTime();

            yAxis = (oldPower + Mathf.Abs(CurrentJumpPower)) / 2;
        }
        else if (InAir)
        {
            CurrentJumpPower = 0;

            yAxis = GetCurrentSpeed().y + -Mathf.Abs(setup.f_gravity) * GetFrameTime();
        }

        SetCurrentYSpeed(yAxis);

        // ================

        if (b_stopForcedMovimentationWithTimeTrigger)
        {
            f_currentTimeToStopForcedMovimentation -= Time.deltaTime;

            if (f_currentTimeToStopForcedMovimentation <= 0)
            {
                StopForcedMovimentation();
            }
        }
    }

    #endregion

    #region Ataques

    protected override void AttackProcessor()
    {
        // Owner-side attack choice. Gated to free, living states with no attack or jump
        // preparation running, it counts down all cooldowns, tests each ready trigger area against
        // standing players and issues at most one action, which it broadcasts unless it is an air
        // kick.
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }

        if (GetPlayerState() != PLAYER_STATE.IDLE && GetPlayerState() != PLAYER_STATE.WALK && GetPlayerState() != PLAYER_STATE.JUMP && GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE)
        {
            return;
        }

        if (AttackInAction || GetInPrepareToJumpState() || b_makeJump)
        {
            return;
        }

        if (GetPlayerIsOwner() == false)
        {
            // Remote copies start the air kick themselves whenever their boss is airborne in JUMP,
            // since air kicks are not sent by RPC.
            if (InAir && GetPlayerState() == PLAYER_STATE.JUMP)
            {
                ActionStruct action = new ActionStruct();
                action.i_action = (int)ACTION_TYPE.AIR_KICK;
                action.f_timeToCallNextAction = f_minTimeToExecuteAction;
                action.i_randomNumber = 0;
                action.b_side = OrientationIsRight;

                MakeAction(action);
            }
        }

        // Without a stage controller or player list, no cooldown counts down.
        List<PlayerController> listOfPlayers = null;

        if (stageController_stageController != null)
        {
            listOfPlayers = stageController_stageController.GetPlayers();
        }

        if (listOfPlayers == null)
        {
            return;
        }

        SrRobertoSetup setup = GetCurrentSetup();

        if (setup == null)
        {
            return;
        }

        f_currentTimeToAuthorizeAirKick -= GetFrameTime();

        if (f_currentTimeToAuthorizeAirKick <= 0)
        {
            f_currentTimeToAuthorizeAirKick = 0;
        }

        f_currentTimeToAuthorizeBlitz -= GetFrameTime();

        if (f_currentTimeToAuthorizeBlitz <= 0)
        {
            f_currentTimeToAuthorizeBlitz = 0;
        }

        f_currentTimeToAuthorizeCombo -= GetFrameTime();

        if (f_currentTimeToAuthorizeCombo <= 0)
        {
            f_currentTimeToAuthorizeCombo = 0;
        }

        f_currentTimeToAuthorizeGlitchCombo -= GetFrameTime();

        if (f_currentTimeToAuthorizeGlitchCombo <= 0)
        {
            f_currentTimeToAuthorizeGlitchCombo = 0;
        }

        f_currentTimeToAuthorizeKick -= GetFrameTime();

        if (f_currentTimeToAuthorizeKick <= 0)
        {
            f_currentTimeToAuthorizeKick = 0;
        }

        bool side = false;

        bool punchAttack = false;

        // Punches open when the combo cooldown is over, or, on the ground, when the glitch-combo
        // cooldown is over.
        if (f_currentTimeToAuthorizeCombo <= 0 || (f_currentTimeToAuthorizeGlitchCombo <= 0 && !InAir))
        {
            if (aabb_punch != null)
            {
                // The loop casts each list entry to NormalPlayerController. It skips dead, stunned
                // or recovering players and anyone farther than v2_alignMargin.y in depth, and the
                // first match sets side (true when the player is to the right). The kick, air-kick
                // and blitz loops repeat this filter and overwrite side when they match.
                foreach (NormalPlayerController element in listOfPlayers)
                {
                    if (element == null)
                    {
                        continue;
                    }

                    if (element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
                    {
                        continue;
                    }

                    punchAttack = aabb_punch.GetAABB().CheckPointInsideObject(element.GetGroundReference());

                    if (punchAttack)
                    {
                        Vector2 dispToTarget = element.GetGroundReference() - GetGroundReference();

                        if (Mathf.Abs(dispToTarget.y) > v2_alignMargin.y)
                        {
                            punchAttack = false;
                            continue;
                        }

                        if (GetGroundReference().x > element.GetGroundReference().x)
                        {
                            side = false;
                        }
                        else if (GetGroundReference().x < element.GetGroundReference().x)
                        {
                            side = true;
                        }

                        break;
                    }
                }
            }
        }

        bool kickAttack = false;

        if (f_currentTimeToAuthorizeKick <= 0 && !InAir && aabb_kick != null)
        {
            foreach (NormalPlayerController element in listOfPlayers)
            {
                if (element == null)
                {
                    continue;
                }

                if (element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
                {
                    continue;
                }

                kickAttack = aabb_kick.GetAABB().CheckPointInsideObject(element.GetGroundReference());

                if (kickAttack)
                {
                    Vector2 dispToTarget = element.GetGroundReference() - GetGroundReference();

                    if (Mathf.Abs(dispToTarget.y) > v2_alignMargin.y)
                    {
                        kickAttack = false;
                        continue;
                    }

                    if (GetGroundReference().x > element.GetGroundReference().x)
                    {
                        side = false;
                    }
                    else if (GetGroundReference().x < element.GetGroundReference().x)
                    {
                        side = true;
                    }

                    break;
                }
            }
        }

        bool airKickAttack = false;

        // The jump area only counts players who are in the air.
        if (f_currentTimeToAuthorizeAirKick <= 0 && aabb_jump != null)
        {
            foreach (NormalPlayerController element in listOfPlayers)
            {
                if (element == null)
                {
                    continue;
                }

                if (element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY  || element.InAir == false)
                {
                    continue;
                }

                airKickAttack = aabb_jump.GetAABB().CheckPointInsideObject(element.GetGroundReference());

                if (airKickAttack)
                {
                    Vector2 dispToTarget = element.GetGroundReference() - GetGroundReference();

                    if (Mathf.Abs(dispToTarget.y) > v2_alignMargin.y)
                    {
                        airKickAttack = false;
                        continue;
                    }

                    if (GetGroundReference().x > element.GetGroundReference().x)
                    {
                        side = false;
                    }
                    else if (GetGroundReference().x < element.GetGroundReference().x)
                    {
                        side = true;
                    }

                    break;
                }
            }
        }

        bool blitzAttack = false;

        if (f_currentTimeToAuthorizeBlitz <= 0 && !InAir && aabb_blitz != null)
        {
            foreach (NormalPlayerController element in listOfPlayers)
            {
                if (element == null)
                {
                    continue;
                }

                if (element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
                {
                    continue;
                }

                blitzAttack = aabb_blitz.GetAABB().CheckPointInsideObject(element.GetGroundReference());

                if (blitzAttack)
                {
                    Vector2 dispToTarget = element.GetGroundReference() - GetGroundReference();

                    if (Mathf.Abs(dispToTarget.y) > v2_alignMargin.y)
                    {
                        blitzAttack = false;
                        continue;
                    }

                    if (GetGroundReference().x > element.GetGroundReference().x)
                    {
                        side = false;
                    }
                    else if (GetGroundReference().x < element.GetGroundReference().x)
                    {
                        side = true;
                    }

                    break;
                }
            }
        }

        ACTION_TYPE ac = ACTION_TYPE.NONE;

        // Airborne in JUMP always means an air kick; on the ground the priority is blitz, then
        // jumping toward an airborne player, then punch, then kick.
        if (InAir)
        {
            if (GetPlayerState() == PLAYER_STATE.JUMP)
            {
                ac = ACTION_TYPE.AIR_KICK;
            }
        }
        else if (punchAttack || kickAttack || airKickAttack || blitzAttack)
        {
            if (blitzAttack)
            {
                ac = ACTION_TYPE.BLITZ_PUNCH;
            }
            else if (airKickAttack)
            {
                if (b_prepareJumpState == false && b_makeJump == false)
                {
                    ac = ACTION_TYPE.JUMP;
                }
            }
            else if (punchAttack)
            {
                ac = ACTION_TYPE.PUNCH;

                // A new combo length is drawn only when none is pending; Random.Range on ints
                // excludes the maximum, e.g. min 2 and max 5 gives 2, 3 or 4.
                if (i_punchCount == 0)
                {
                    i_punchCount = UnityEngine.Random.Range(setup.i_minPunchsInCombo, setup.i_maxPunchsInCombo);
                }

                // A ready glitch combo replaces the normal combo with i_punchsInGlitch punches
                // that end in GLITCH.
                if (f_currentTimeToAuthorizeGlitchCombo <= 0)
                {
                    i_punchCount = setup.i_punchsInGlitch;
                    ac = ACTION_TYPE.PUNCH_GLITCH;
                }
            }
            else if (kickAttack)
            {
                ac = ACTION_TYPE.KICK;
            }
        }

        // Only the owner acts; remote copies get the same action, count and side through
        // RPCSrRobertoMakeAction.
        if (ac != ACTION_TYPE.NONE && GetPlayerIsOwner())
        {
            ActionStruct action = new ActionStruct();
            action.i_action = (int)ac;
            action.f_timeToCallNextAction = f_minTimeToExecuteAction;
            action.i_randomNumber = i_punchCount;
            action.b_side = side;

            bool checkAction = MakeAction(action);

            if (ac != ACTION_TYPE.AIR_KICK && checkAction)
            {
                RPCSendSrRobertoMakeAction(action, GetGroundReference(), GetTransformPosition());
            }
        }
    }

    private void MakeAttack(ACTION_TYPE action, bool side)
    {
        // Starts one attack: picks its AttackInfo, marks AttackInAction, arms the voice and miss
        // sounds, sets up any forward displacement that lasts until the clip ends and plays the
        // attack clip; AnimationCompleted later ends it.
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }

        // Starts only from IDLE, WALK or JUMP; AnimationCompleted sets IDLE before chaining the
        // next punch so this check passes.
        if (GetPlayerState() != PLAYER_STATE.IDLE && GetPlayerState() != PLAYER_STATE.WALK && GetPlayerState() != PLAYER_STATE.JUMP)
        {
            return;
        }

        if (GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE || AttackInAction || GetInPrepareToJumpState() || b_makeJump || action == ACTION_TYPE.NONE)
        {
            return;
        }

        SrRobertoSetup setup = GetCurrentSetup();

        if (setup == null)
        {
            return;
        }

        enum_currentAction = action;
        OrientationIsRight = side;

        AttackInfo attack = null;

        if (GetCurrentAction() == ACTION_TYPE.PUNCH || GetCurrentAction() == ACTION_TYPE.PUNCH_GLITCH)
        {
            // The count drops before the choice, so the last punch gets the Finish variant. E.g.
            // count 3 with b_firstPunch true gives punch2, then punch1, then punch2Finish.
            i_punchCount--;

            b_firstPunch = !b_firstPunch;

            if (b_firstPunch)
            {
                if (i_punchCount > 0)
                {
                    attack = attackInfo_punch1;
                }
                else
                {
                    attack = attackInfo_punch1Finish;
                }
            }
            else
            {
                if (i_punchCount > 0)
                {
                    attack = attackInfo_punch2;
                }
                else
                {
                    attack = attackInfo_punch2Finish;
                }
            }
        }
        else if (GetCurrentAction() == ACTION_TYPE.KICK)
        {
            attack = attackInfo_kick;
        }
        else if (GetCurrentAction() == ACTION_TYPE.AIR_KICK)
        {
            // The air kick needs the boss airborne; otherwise no attack starts.
            if (InAir)
            {
                attack = attackInfo_airKick;
            }
        }
        else if (GetCurrentAction() == ACTION_TYPE.BLITZ_PUNCH)
        {
            attack = attackInfo_blitzPunch;
        }
        else
        {
            return;
        }
        
        if (attack == null)
        {
            return;
        }

        // The attack's level is reset each time it starts, before its configuration is read.
        attack.ResetLevel();

        if (attack.GetAttackConfigurations() == null)
        {
            return;
        }

        AttackInAction = true;
        attackInfo_currentAttack = attack;
        b_authorizePlayVoiceAttackSound = true;
        b_authorizePlayMissAttackSound = true;

        b_missAttack = true;

        // A forced voice plays right away and uses up the once-per-attack voice.
        if (attack.GetAttackConfigurations().b_forceVoice)
        {
            PlayAudio(attack.GetAttackConfigurations().audioS_voice, 1, false);

            b_authorizePlayVoiceAttackSound = false;
        }

        // Attack lunges use the animation-end trigger, so the displacement stops with the clip.
        if (attack.b_attackDisplacementEnabled)
        {
            SetForcedMovimentationWithAnimationEndTrigger(attack.GetAttackConfigurations().f_attackDisplacementInX, attack.GetAttackConfigurations().f_attackMinDisplacementInX, attack.GetAttackConfigurations().f_attackDisplacementDrag, 0, false);
        }

        if (GetPlayerAnimation() != null && string.IsNullOrEmpty(attack.GetAttackConfigurations().str_animation) == false)
        {
            GetPlayerAnimation().PlayAnimation(attack.GetAttackConfigurations().str_animation, false, false);
        }
    }

    #endregion

    #region Animação

    protected override void AnimationProcessor()
    {
        // During a special the sprite is forced to display, even though LateUpdate skips the
        // logic.
        if (GetPlayerAnimation() == null)
        {
            return;
        }

        if (StageController.SpecialInAction)
        {
            GetPlayerAnimation().ForceSpriteAnimationExibition();
        }

        if (GetStopedAnimationUpdate())
        {
            return;
        }

        GetPlayerAnimation().UpdateAnimation();
        GetPlayerAnimation().MakeLayerSorting();
    }

    protected override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        // Clip-end handler. It ends forced moves tied to the clip and drives most transitions:
        // prepare-jump to launch, attack end to combo chaining or cooldown, KICK_RECOVERY to
        // EXHAUSTED, and a grounded death to DeadFinish.
        SrRobertoSetup setup = GetCurrentSetup();

        if (setup == null)
        {
            return;
        }

        if (InForcedMovimentation && b_stopForcedMovimentationWithAnimationEndTrigger)
        {
            StopForcedMovimentation();
        }

        // Prepare clip done: the jump launches on the next NormalMovimentationY.
        if (GetInPrepareToJumpState())
        {
            b_prepareJumpState = false;
            b_makeJump = true;

            return;
        }

        if (AttackInAction)
        {
            AttackInAction = false;

            // With punches left, the state resets to IDLE/NONE so MakeAttack accepts the next
            // punch with the same facing; when the combo is over, the combo cooldown restarts.
            if (GetCurrentAction() == ACTION_TYPE.PUNCH)
            {
                if (i_punchCount > 0)
                {
                    enum_playerState = PLAYER_STATE.IDLE;
                    enum_currentAction = ACTION_TYPE.NONE;

                    MakeAttack(ACTION_TYPE.PUNCH, OrientationIsRight);
                }
                else
                {
                    f_currentTimeToAuthorizeCombo = setup.f_timeToAuthorizeCombo;

                    enum_playerState = PLAYER_STATE.IDLE;
                    enum_currentAction = ACTION_TYPE.NONE;
                }
            }
            else if (GetCurrentAction() == ACTION_TYPE.PUNCH_GLITCH)
            {
                if (i_punchCount > 0)
                {
                    enum_playerState = PLAYER_STATE.IDLE;
                    enum_currentAction = ACTION_TYPE.NONE;

                    MakeAttack(ACTION_TYPE.PUNCH_GLITCH, OrientationIsRight);
                }
                else
                {
                    // A finished glitch combo enters GLITCH with its recovery time, queues the
                    // post-glitch punch count and loops the glitch sound on channel 1 until glitch
                    // end stops it.
                    i_punchCount = setup.i_punchsAfterGlitch;
                    f_currentTimeToRecoveryFromGlitch = setup.f_timeToRecoveryFromGlitch;

                    enum_playerState = PLAYER_STATE.GLITCH;
                    enum_currentAction = ACTION_TYPE.NONE;

                    PlayAudio(SrRobertoAudioBank.BOSS_SFX.GLITCH, 1, true);
                }
            }
            else if (GetCurrentAction() == ACTION_TYPE.KICK)
            {
                f_currentTimeToAuthorizeKick = setup.f_timeToAuthorizeKick;

                enum_playerState = PLAYER_STATE.IDLE;
                enum_currentAction = ACTION_TYPE.NONE;
            }
            else if (GetCurrentAction() == ACTION_TYPE.BLITZ_PUNCH)
            {
                f_currentTimeToAuthorizeBlitz = setup.f_timeToAuthorizeBlitz;

                enum_playerState = PLAYER_STATE.IDLE;
                enum_currentAction = ACTION_TYPE.NONE;
            }

            // If no hit was confirmed during the attack, the miss sound plays, unless a MissAttack
            // frame event already played it.
            if (b_missAttack && b_authorizePlayMissAttackSound)
            {
                PlayAudio(GetLastAttackInfo().GetAttackConfigurations().audioS_miss, 0, false);

                b_authorizePlayMissAttackSound = false;
            }

            b_authorizePlayMissAttackSound = false;
        }
        else if (GetPlayerState() == PLAYER_STATE.KICK_RECOVERY)
        {
            // The KICK_RECOVERY clip ends into EXHAUSTED for f_timeToRecoveryFromJumpKick seconds.
            f_currentTimeToRecoveryFromJumpKick = setup.f_timeToRecoveryFromJumpKick;

            enum_playerState = PLAYER_STATE.EXHAUSTED;
            enum_currentAction = ACTION_TYPE.NONE;
        }
        else if (GetPlayerState() == PLAYER_STATE.DEAD_TIME && !InAir)
        {
            // Death finishes only once the boss is on the ground.
            DeadFinish();
        }
    }

    protected override void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber)
    {
        // Reads the frame's event string: spaces are removed and the rest is split on "||", so
        // "PlayVoice || ClipWalk" runs both commands in order.
        SrRobertoSetup setup = GetCurrentSetup();

        if (setup == null)
        {
            return;
        }

        tk2dSpriteAnimationFrame fr = clip.GetFrame(frameNumber);

        string[] str_sep = { "||" };
        string[] str_evnts = fr.eventInfo.Replace(" ", string.Empty).Split(str_sep, StringSplitOptions.None);

        foreach (string str in str_evnts)
        {
            // Setting both the speed and the floor to eventFloat holds the forced speed constant,
            // since drag cannot push it below the floor; this applies only while forced movement
            // is active.
            if (str == "ForceMovimentationXSpeed")
            {
                if (InForcedMovimentation)
                {
                    f_forcedHorizontalSpeed = fr.eventFloat;
                    f_forcedHorizontalMinSpeed = fr.eventFloat;
                }
            }
            else if (str == "ClipExhausted")
            {
                PlayAudio(SrRobertoAudioBank.BOSS_SFX.CANSADO_1, 0, false);
            }
            else if (str == "ClipWalk")
            {
                PlayAudio(SrRobertoAudioBank.BOSS_SFX.WALK, 0, false);
            }
            else if (str == "ClipRecovery")
            {
                PlayAudio(SrRobertoAudioBank.BOSS_SFX.RECOVERY, 0, false);
            }
            else if (str == "ClipDead")
            {
                PlayAudio(SrRobertoAudioBank.BOSS_SFX.DEATH, 0, false);
            }
            else if (str == "PlayVoice")
            {
                // Voice and miss cues obey the same once-per-attack flags as the clip-end and hit
                // paths.
                if (b_authorizePlayVoiceAttackSound)
                {
                    PlayAudio(GetLastAttackInfo().GetAttackConfigurations().audioS_voice, 1, false);

                    b_authorizePlayVoiceAttackSound = false;
                }
            }
            else if (str == "MissAttack")
            {
                if (b_missAttack && b_authorizePlayMissAttackSound)
                {
                    PlayAudio(GetLastAttackInfo().GetAttackConfigurations().audioS_miss, 0, false);

                    b_authorizePlayMissAttackSound = false;
                }
            }
            else if (str == "PlayReceiveHit")
            {
                PlayReceiveHitSound();
            }
        }
    }

    #endregion

    protected override void DeadStart()
    {
        // Runs once: zeros life and every timer, cancels jump and grab, enters DEAD_TIME, finishes
        // the wave and kills every player in the stage's enemy list, then notifies listeners and,
        // on the owner, other clients.
        if (DeadActionStartCalled)
        {
            return;
        }

        DeadActionStartCalled = true;

        AttackInAction = false;

        CurrentLife = 0;

        f_currentTimeToAuthorizeAirKick = 0;
        f_currentTimeToAuthorizeBlitz = 0;
        f_currentTimeToAuthorizeCombo = 0;
        f_currentTimeToAuthorizeGlitchCombo = 0;
        f_currentTimeToAuthorizeKick = 0;

        f_currentTimeToRecoveryFromDamage = 0;
        f_currentTimeToRecoveryFromGlitch = 0;
        f_currentTimeToRecoveryFromJumpKick = 0;

        b_prepareJumpState = false;
        b_makeJump = false;

        BreakGrab(true);

        enum_playerState = PLAYER_STATE.DEAD_TIME;
        enum_currentAction = ACTION_TYPE.NONE;

        ClearAllSFX();

        if (wave_myWave != null)
        {
            wave_myWave.FinishWave();
        }

        if (stageController_stageController != null)
        {
            List<PlayerController> players = stageController_stageController.GetEnemyList();

            foreach (PlayerController player in players)
            {
                player.KillPlayer();
            }
        }

        if (DEAD_START != null)
        {
            DEAD_START(this, GetGroundReference());
        }

        // Remote copies reach here through RPCSrRobertoDeath and do not send it back.
        if (GetPlayerIsOwner())
        {
            RPCSendSrRobertoDeath(GetGroundReference(), GetTransformPosition());
        }
    }

    protected override void DeadFinish()
    {
        // Raises DEAD once; OnDestroy checks the same flag.
        if (DeadActionFinishCalled)
        {
            return;
        }

        ClearAllSFX();
        EnableAllSFX(false);

        DeadActionFinishCalled = true;

        if (DEAD != null)
        {
            DEAD(this, GetGroundReference());
        }
    }

    private void StopForcedMovimentation()
    {
        // Clears all forced-movement state; jump power and current speed are left as they are.
        InForcedMovimentation = false;
        b_stopForcedMovimentationWithAnimationEndTrigger = false;
        b_stopForcedMovimentationWithGroundTouchTrigger = false;
        b_stopForcedMovimentationWithTimeTrigger = false;

        f_currentTimeToStopForcedMovimentation = 0;

        f_forcedHorizontalSpeed = 0;
        f_forcedHorizontalMinSpeed = 0;
        f_forcedHorizontalDrag = 0;

        b_invertSpeedInForcedMovimentation = false;
    }

    private void SetForcedMovimentationWithAnimationEndTrigger(float xSpeed, float xMinSpeed, float xDrag, float yPower, bool invertVelocity)
    {
        // The three setters differ only in what ends the motion. A positive yPower launches the
        // boss: vertical speed restarts from 0, and the ground point is anchored at the current
        // position unless the boss is already airborne, so a mid-air push keeps the existing
        // ground point.
        InForcedMovimentation = true;
        b_stopForcedMovimentationWithAnimationEndTrigger = true;
        b_stopForcedMovimentationWithGroundTouchTrigger = false;
        b_stopForcedMovimentationWithTimeTrigger = false;

        f_currentTimeToStopForcedMovimentation = 0;

        f_forcedHorizontalSpeed = xSpeed;
        f_forcedHorizontalMinSpeed = xMinSpeed;
        f_forcedHorizontalDrag = xDrag;
        CurrentJumpPower = yPower;

        b_invertSpeedInForcedMovimentation = invertVelocity;

        if (CurrentJumpPower > 0)
        {
            SetCurrentYSpeed(0);

            if (!InAir)
            {
                SetGroundReference(transform.position);
            }

            InAir = true;
        }
    }

    private void SetForcedMovimentationWithGroundTouchTrigger(float xSpeed, float xMinSpeed, float xDrag, float yPower, bool invertVelocity)
    {
        // Ends on the next landing; ReceiveHit uses this for knockback.
        InForcedMovimentation = true;
        b_stopForcedMovimentationWithAnimationEndTrigger = false;
        b_stopForcedMovimentationWithGroundTouchTrigger = true;
        b_stopForcedMovimentationWithTimeTrigger = false;

        f_currentTimeToStopForcedMovimentation = 0;

        f_forcedHorizontalSpeed = xSpeed;
        f_forcedHorizontalMinSpeed = xMinSpeed;
        f_forcedHorizontalDrag = xDrag;
        CurrentJumpPower = yPower;

        b_invertSpeedInForcedMovimentation = invertVelocity;

        if (CurrentJumpPower > 0)
        {
            SetCurrentYSpeed(0);

            if (!InAir)
            {
                SetGroundReference(transform.position);
            }

            InAir = true;
        }
    }

    private void SetForcedMovimentationWithTimeTrigger(float xSpeed, float xMinSpeed, float xDrag, float yPower, bool invertVelocity, float timeToStop)
    {
        // Ends when timeToStop seconds have counted down in ForcedMovimentationXY.
        InForcedMovimentation = true;
        b_stopForcedMovimentationWithAnimationEndTrigger = false;
        b_stopForcedMovimentationWithGroundTouchTrigger = false;
        b_stopForcedMovimentationWithTimeTrigger = true;

        f_currentTimeToStopForcedMovimentation = timeToStop;

        f_forcedHorizontalSpeed = xSpeed;
        f_forcedHorizontalMinSpeed = xMinSpeed;
        f_forcedHorizontalDrag = xDrag;
        CurrentJumpPower = yPower;

        b_invertSpeedInForcedMovimentation = invertVelocity;

        if (CurrentJumpPower > 0)
        {
            SetCurrentYSpeed(0);

            if (!InAir)
            {
                SetGroundReference(transform.position);
            }

            InAir = true;
        }
    }

    public bool InForcedMovimentation
    {
        get { return b_inForcedMovimentation; }
        protected set { this.b_inForcedMovimentation = value; }
    }

    private Vector2 CalculateValidPoint(Vector2 point)
    {
        return point;
    }

    protected override void AdjustCollidersAndPivos()
    {
        // Mirrors the attack areas to the facing side. Then, once per new animation frame, it
        // rebuilds the hit and body colliders from the sprite's named custom colliders and applies
        // any pivot offset.
        SrRobertoSetup setup = GetCurrentSetup();

        // Inverter Colliders ==============
        if (setup != null)
        {
            if (aabb_punch != null)
            {
                // Each area is placed on the facing side by flipping the sign of its local x, e.g.
                // -12 becomes 12 when the boss turns right.
                if (OrientationIsRight)
                {
                    if (aabb_punch.transform.localPosition.x < 0)
                    {
                        Vector3 cachedPositions = aabb_punch.transform.localPosition;
                        cachedPositions.x = -cachedPositions.x;

                        aabb_punch.transform.localPosition = cachedPositions;
                    }
                }
                else
                {
                    if (aabb_punch.transform.localPosition.x > 0)
                    {
                        Vector3 cachedPositions = aabb_punch.transform.localPosition;
                        cachedPositions.x = -cachedPositions.x;

                        aabb_punch.transform.localPosition = cachedPositions;
                    }
                }
            }

            if (aabb_blitz != null)
            {
                if (OrientationIsRight)
                {
                    if (aabb_blitz.transform.localPosition.x < 0)
                    {
                        Vector3 cachedPositions = aabb_blitz.transform.localPosition;
                        cachedPositions.x = -cachedPositions.x;

                        aabb_blitz.transform.localPosition = cachedPositions;
                    }
                }
                else
                {
                    if (aabb_blitz.transform.localPosition.x > 0)
                    {
                        Vector3 cachedPositions = aabb_blitz.transform.localPosition;
                        cachedPositions.x = -cachedPositions.x;

                        aabb_blitz.transform.localPosition = cachedPositions;
                    }
                }
            }

            if (aabb_jump != null)
            {
                if (OrientationIsRight)
                {
                    if (aabb_jump.transform.localPosition.x < 0)
                    {
                        Vector3 cachedPositions = aabb_jump.transform.localPosition;
                        cachedPositions.x = -cachedPositions.x;

                        aabb_jump.transform.localPosition = cachedPositions;
                    }
                }
                else
                {
                    if (aabb_jump.transform.localPosition.x > 0)
                    {
                        Vector3 cachedPositions = aabb_jump.transform.localPosition;
                        cachedPositions.x = -cachedPositions.x;

                        aabb_jump.transform.localPosition = cachedPositions;
                    }
                }
            }

            if (aabb_kick != null)
            {
                if (OrientationIsRight)
                {
                    if (aabb_kick.transform.localPosition.x < 0)
                    {
                        Vector3 cachedPositions = aabb_kick.transform.localPosition;
                        cachedPositions.x = -cachedPositions.x;

                        aabb_kick.transform.localPosition = cachedPositions;
                    }
                }
                else
                {
                    if (aabb_kick.transform.localPosition.x > 0)
                    {
                        Vector3 cachedPositions = aabb_kick.transform.localPosition;
                        cachedPositions.x = -cachedPositions.x;

                        aabb_kick.transform.localPosition = cachedPositions;
                    }
                }
            }
        }

        // ==========================================================================================
        if (GetPlayerAnimation() == null)
        {
            return;
        }

        if (GetPlayerAnimation().GetSpriteAnimator() == null)
        {
            return;
        }

        tk2dSprite tkSpr = GetPlayerAnimation().GetSprite();
        tk2dSpriteAnimator spAnim = GetPlayerAnimation().GetSpriteAnimator();

        // Guards GetFrame against an out-of-range frame index.
        if (spAnim.CurrentFrame < 0 || spAnim.CurrentFrame >= spAnim.CurrentClip.frames.Length)
        {
            return;
        }

        // The work runs once per animation frame; while a frame is held, the colliders from its
        // first pass stay.
        if (sprAnimFrame_lastFrame != null && sprAnimFrame_lastFrame == spAnim.CurrentClip.GetFrame(spAnim.CurrentFrame))
        {
            return;
        }

        sprAnimFrame_lastFrame = spAnim.CurrentClip.GetFrame(spAnim.CurrentFrame);

        // Disabilitar colliders
        foreach (SrRobertoColliderInfo col in list_colliders)
        {
            col.DisableCollider();
        }

        // Blinking attacks deactivate the hit colliders before the per-frame setup.
        if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations().b_blinkDamage)
        {
            foreach (SrRobertoColliderInfo col in list_colliders)
            {
                if (col.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT)
                {
                    col.gameObject.SetActive(false);
                }
            }
        }

        Vector3 scaleFactor = GetPlayerAnimation().ScaleFactor;
        bool firstOrienc = GetPlayerAnimation().GetFirstOrientationIsRight();

        // Each named custom collider claims the first unused collider of the matching type;
        // colliders left unclaimed are deactivated below.
        foreach (tk2dSpriteColliderDefinition col in tkSpr.CurrentSprite.customColliders)
        {
            switch (col.name)
            {
                case "C_BODY":
                    {
                        foreach (SrRobertoColliderInfo col_Infos in list_colliders)
                        {
                            if (col_Infos == null)
                            {
                                continue;
                            }

                            if (col_Infos.GetColliderInUse() == false && col_Infos.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.BODY)
                            {
                                col_Infos.ConfigureCollider(col, scaleFactor, OrientationIsRight, firstOrienc);
                                break;
                            }
                        }
                    }
                    break;
                case "C_HIT":
                    {
                        foreach (SrRobertoColliderInfo col_Infos in list_colliders)
                        {
                            if (col_Infos == null)
                            {
                                continue;
                            }

                            if (col_Infos.GetColliderInUse() == false && col_Infos.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT)
                            {
                                col_Infos.ConfigureCollider(col, scaleFactor, OrientationIsRight, firstOrienc);
                                break;
                            }
                        }
                    }
                    break;
                case "EX_LAST_POSITION":
                    {
                        Vector3 pivoPosition = transform.position;

                        // EX_LAST_POSITION shifts the body by the collider's origin, mirrored in x
                        // by facing.
                        pivoPosition.y += col.origin.y;

                        if (OrientationIsRight)
                        {
                            pivoPosition.x -= col.origin.x;
                        }
                        else
                        {
                            pivoPosition.x += col.origin.x;
                        }

                        transform.position = pivoPosition;
                    }
                    break;
            }
        }

        foreach (SrRobertoColliderInfo col_Infos in list_colliders)
        {
            if (col_Infos.GetColliderInUse() == false)
            {
                col_Infos.gameObject.SetActive(false);
            }
        }
    }

    #endregion

    #region Setters e Getters

    public void PlayAudio(SrRobertoAudioBank.BOSS_SFX sfx, int channel, bool loop)
    {
        // Plays a bank clip on the given source. Looping clips are assigned and played so the
        // source keeps them until stopped; one-shots use the player's SFX volume. Missing sources,
        // a channel past the list, a bank of another type or a missing clip make it a no-op.
        if (list_sources == null || audioBank_myBank == null || enum_bankId == AudioBank.BANK_ID.NONE)
        {
            return;
        }

        if (channel >= list_sources.Count)
        {
            return;
        }

        if (list_sources[channel] == null)
        {
            return;
        }

        if ((audioBank_myBank is SrRobertoAudioBank) == false)
        {
            return;
        }

        SrRobertoAudioBank bank = (SrRobertoAudioBank)audioBank_myBank;

        AudioClip clip = bank.GetAudioClip(sfx);

        if (clip != null)
        {
            list_sources[channel].loop = loop;

            if (loop)
            {
                list_sources[channel].clip = clip;
                list_sources[channel].Play();
            }
            else
            {
                list_sources[channel].PlayOneShot(clip, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
            }
        }
    }

    public BossInput GetSrRobertoInput()
    {
        return input_srRoberto;
    }

    public PLAYER_STATE GetPlayerState()
    {
        return enum_playerState;
    }

    public ACTION_TYPE GetCurrentAction()
    {
        return enum_currentAction;
    }

    public bool GetInPrepareToJumpState()
    {
        return b_prepareJumpState;
    }

    public SrRobertoSetup GetCurrentSetup()
    {
        // Picks one of twelve setups by difficulty and life level. It returns null for any other
        // difficulty or level, or when the chosen field is unassigned, and callers such as
        // LifeProcessor and MovimentationProcessor then return early.
        SrRobertoSetup elementReturn = null;

        switch (GameState.currentDifficulty)
        {
            case GameState.Game_Difficulty.IZZY:
                {
                    ExecuteIfEasy();
                }
                break;
            case GameState.Game_Difficulty.NORMAL:
                {
                    ExecuteIfNormal();
                }
                break;
            case GameState.Game_Difficulty.HARD:
                {
                    ExecuteIfHard();
                }
                break;
            case GameState.Game_Difficulty.ELITE:
                {
                    ExecuteIfElite();
                }
                break;
        }

        void ExecuteIfEasy()
        {
            switch (GetCurrentLifeLevel())
            {
                case LIFE_LEVEL.HIGH:
                    {
                        elementReturn = setup_easyBasic;
                    }
                    break;
                case LIFE_LEVEL.MID:
                    {
                        elementReturn = setup_easyFirstRange;
                    }
                    break;
                case LIFE_LEVEL.LOW:
                    {
                        elementReturn = setup_easySecondRange;
                    }
                    break;
            }
        }
        void ExecuteIfNormal()
        {
            switch (GetCurrentLifeLevel())
            {
                case LIFE_LEVEL.HIGH:
                    {
                        elementReturn = setup_normalBasic;
                    }
                    break;
                case LIFE_LEVEL.MID:
                    {
                        elementReturn = setup_normalFirstRange;
                    }
                    break;
                case LIFE_LEVEL.LOW:
                    {
                        elementReturn = setup_normalSecondRange;
                    }
                    break;
            }
        }
        void ExecuteIfHard()
        {
            switch (GetCurrentLifeLevel())
            {
                case LIFE_LEVEL.HIGH:
                    {
                        elementReturn = setup_hardBasic;
                    }
                    break;
                case LIFE_LEVEL.MID:
                    {
                        elementReturn = setup_hardFirstRange;
                    }
                    break;
                case LIFE_LEVEL.LOW:
                    {
                        elementReturn = setup_hardSecondRange;
                    }
                    break;
            }
        }
        void ExecuteIfElite()
        {
            switch (GetCurrentLifeLevel())
            {
                case LIFE_LEVEL.HIGH:
                    {
                        elementReturn = setup_eliteBasic;
                    }
                    break;
                case LIFE_LEVEL.MID:
                    {
                        elementReturn = setup_eliteFirstRange;
                    }
                    break;
                case LIFE_LEVEL.LOW:
                    {
                        elementReturn = setup_eliteSecondRange;
                    }
                    break;
            }
        }

        return elementReturn;
    }

    public bool CheckPlayersInAABBArea(AABBObject area)
    {
        // True when any standing player's ground point is inside the area; uses the same player
        // filter as AttackProcessor but without the depth check.
        bool checkResultBool = false;

        if (area == null)
        {
            return checkResultBool;
        }

        List<PlayerController> listOfPlayers = null;

        if (stageController_stageController != null)
        {
            listOfPlayers = stageController_stageController.GetPlayers();
        }

        if (listOfPlayers == null)
        {
            return checkResultBool;
        }

        foreach (NormalPlayerController element in listOfPlayers)
        {
            if (element == null)
            {
                continue;
            }

            if (element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || element.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
            {
                continue;
            }

            checkResultBool = area.CheckPointInsideObject(element.GetGroundReference());

            if (checkResultBool)
            {
                break;
            }
        }

        return checkResultBool;
    }

    public void OnlineFakeInput()
    {
        // Remote-copy steering: each direction flag from SetMoveTarget stays held until its axis
        // is within f_onlineMoveStopMargin of the target, or has passed it, and then the axis
        // snaps to the target. E.g. moving left toward x 100 from 101.5 is inside 2, so x becomes
        // 100 and Left is released.
        if (GetSrRobertoInput() == null)
        {
            return;
        }

        if (GetSrRobertoInput().GetDummyInput() == null)
        {
            return;
        }

        GetSrRobertoInput().ResetAll();

        DummyPlayerInput fakeInput = GetSrRobertoInput().GetDummyInput();

        if (fakeInput == null)
        {
            return;
        }

        Vector2 dispToMove = GetGroundReference() - v2_targetPositionForOnlineMove;
        dispToMove.x = Mathf.Abs(dispToMove.x);
        dispToMove.y = Mathf.Abs(dispToMove.y);

        if (b_downOnlineMoveBlock)
        {
            if (dispToMove.y < f_onlineMoveStopMargin || GetGroundReference().y < v2_targetPositionForOnlineMove.y)
            {
                b_downOnlineMoveBlock = false;

                SetYGroundReference(v2_targetPositionForOnlineMove.y);
            }
        }

        if (b_upOnlineMoveBlock)
        {
            if (dispToMove.y < f_onlineMoveStopMargin || GetGroundReference().y > v2_targetPositionForOnlineMove.y)
            {
                b_upOnlineMoveBlock = false;

                SetYGroundReference(v2_targetPositionForOnlineMove.y);
            }
        }

        if (b_leftOnlineMoveBlock)
        {
            if (dispToMove.x < f_onlineMoveStopMargin || GetGroundReference().x < v2_targetPositionForOnlineMove.x)
            {
                b_leftOnlineMoveBlock = false;

                SetXGroundReference(v2_targetPositionForOnlineMove.x);
            }
        }

        if (b_rightOnlineMoveBlock)
        {
            if (dispToMove.x < f_onlineMoveStopMargin || GetGroundReference().x > v2_targetPositionForOnlineMove.x)
            {
                b_rightOnlineMoveBlock = false;

                SetXGroundReference(v2_targetPositionForOnlineMove.x);
            }
        }

        // When idle, grounded and holding no keys, the copy snaps to the owner's reported
        // position, unless the last snapshot shows the owner in the air or moving.
        if (!b_downOnlineMoveBlock && !b_upOnlineMoveBlock && !b_leftOnlineMoveBlock & !b_rightOnlineMoveBlock 
            && GetPlayerState() != PLAYER_STATE.DEAD_TIME && GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && !InAir)
        {
            if (vo_lastVo != null)
            {
                if (vo_lastVo.b_inAir == false && vo_lastVo.b_moveInput == false)
                {
                    ForceOnlinePositions();
                }
            }
            else
            {
                ForceOnlinePositions();
            }
        }

        // The flags become held keys for NormalMovimentationX and NormalMovimentationY.
        fakeInput.DownDown = b_downOnlineMoveBlock;
        fakeInput.UpDown = b_upOnlineMoveBlock;
        fakeInput.LeftDown = b_leftOnlineMoveBlock;
        fakeInput.RightDown = b_rightOnlineMoveBlock;
    }

    public void SetMoveTarget(Vector2 target, float ping)
    {
        // pingMargin scales the remaining distance so the copy aims past the target; e.g. 120 ms
        // gives 1.12.
        float pingMargin = (1000 + ping) / 1000;

        bool xGround = false;
        bool yGround = false;

        // An axis already within f_onlineMoveStopMargin snaps directly.
        if (Mathf.Abs((target - GetGroundReference()).x) < f_onlineMoveStopMargin)
        {
            SetXGroundReference(target.x);
            xGround = true;
        }

        if (Mathf.Abs((target - GetGroundReference()).y) < f_onlineMoveStopMargin)
        {
            SetYGroundReference(target.y);
            yGround = true;
        }

        if (yGround && xGround)
        {
            // Both axes have arrived. With ping 0 (the owner is not moving), steering stops and
            // the copy snaps to the owner's position when alive and grounded; otherwise the held
            // keys stay as they were.
            if (ping == 0)
            {
                DisableMoveTarget();

                if (GetPlayerState() != PLAYER_STATE.DEAD_TIME && !InAir)
                {
                    ForceOnlinePositions();
                }
            }

            return;
        }

        b_leftOnlineMoveBlock = false;
        b_rightOnlineMoveBlock = false;
        if (!xGround)
        {
            if (GetGroundReference().x > target.x)
            {
                b_leftOnlineMoveBlock = true;
            }
            else if (GetGroundReference().x < target.x)
            {
                b_rightOnlineMoveBlock = true;
            }
        }

        b_upOnlineMoveBlock = false;
        b_downOnlineMoveBlock = false;
        if (!yGround)
        {
            if (GetGroundReference().y > target.y)
            {
                b_downOnlineMoveBlock = true;
            }
            else if (GetGroundReference().y < target.y)
            {
                b_upOnlineMoveBlock = true;
            }
        }

        v2_targetPositionForOnlineMove = target;

        // Extends the target by the ping share of the gap, e.g. ground x 50, target 80 and ping
        // 100 give a gap of 30 and an extra 3, so the aim is 83.
        if (b_leftOnlineMoveBlock || b_rightOnlineMoveBlock)
        {
            float dispX = Mathf.Abs(GetGroundReference().x - v2_targetPositionForOnlineMove.x);
            dispX = (dispX * pingMargin) - dispX;

            if (b_leftOnlineMoveBlock)
            {
                v2_targetPositionForOnlineMove.x -= dispX;
            }
            else if (b_rightOnlineMoveBlock)
            {
                v2_targetPositionForOnlineMove.x += dispX;
            }
        }
        else
        {
            SetXGroundReference(v2_targetPositionForOnlineMove.x);

            b_leftOnlineMoveBlock = false;
            b_rightOnlineMoveBlock = false;
        }

        if (b_downOnlineMoveBlock || b_upOnlineMoveBlock)
        {
            float dispY = Mathf.Abs(GetGroundReference().y - v2_targetPositionForOnlineMove.y);
            dispY = (dispY * pingMargin) - dispY;

            if (b_downOnlineMoveBlock)
            {
                v2_targetPositionForOnlineMove.y -= dispY;
            }
            else if (b_upOnlineMoveBlock)
            {
                v2_targetPositionForOnlineMove.y += dispY;
            }
        }
        else
        {
            SetYGroundReference(v2_targetPositionForOnlineMove.y);

            b_downOnlineMoveBlock = false;
            b_upOnlineMoveBlock = false;
        }

        // The target's depth is kept inside the lane limits.
        v2_targetPositionForOnlineMove.y = Mathf.Clamp(v2_targetPositionForOnlineMove.y, f_lowerLimit, f_upperLimit);
    }

    public void DisableMoveTarget()
    {
        b_leftOnlineMoveBlock = false;
        b_rightOnlineMoveBlock = false;
        b_upOnlineMoveBlock = false;
        b_downOnlineMoveBlock = false;
    }

    public void ForceOnlinePositions()
    {
        // Snaps to the owner's last reported transform and ground point, writing only the values
        // that differ.
        if (GetTransformPosition() != v2_ownerPlayerPosition)
        {
            SetTransformPosition(v2_ownerPlayerPosition);
        }

        if (GetGroundReference() != v2_ownerPlayerGroundReference)
        {
            SetGroundReference(v2_ownerPlayerGroundReference);
        }
    }

    public SrRobertoVO GetSrRobertoVO()
    {
        // Returns the same cached object on every call after resetting and refilling it, so a
        // caller that keeps it sees it overwritten on the next call.
        if (vo_recycleVo == null)
        {
            vo_recycleVo = new SrRobertoVO();
        }

        vo_recycleVo.Reset();

        vo_recycleVo.i_playerState = (int)GetPlayerState();
        vo_recycleVo.i_currentAction = (int)GetCurrentAction();
        vo_recycleVo.b_walkBack = InWalkBack;
        vo_recycleVo.b_right = OrientationIsRight;
        vo_recycleVo.b_inAir = InAir;
        if (GetSrRobertoInput() != null)
        {
            // Move input is true when any direction is down, which lets remote copies tell walking
            // from standing.
            vo_recycleVo.b_moveInput = GetSrRobertoInput().LeftDown || GetSrRobertoInput().RightDown || GetSrRobertoInput().UpDown || GetSrRobertoInput().DownDown;
        }
        vo_recycleVo.f_currentLife = CurrentLife;
        vo_recycleVo.f_currentTimeToAuthorizeCombo = f_currentTimeToAuthorizeCombo;
        vo_recycleVo.f_currentTimeToAuthorizeAirKick = f_currentTimeToAuthorizeAirKick;
        vo_recycleVo.f_currentTimeToAuthorizeBlitz = f_currentTimeToAuthorizeBlitz;
        vo_recycleVo.f_currentTimeToAuthorizeKick = f_currentTimeToAuthorizeKick;
        vo_recycleVo.f_currentTimeToAuthorizeGlitchCombo = f_currentTimeToAuthorizeGlitchCombo;
        vo_recycleVo.f_currentTimeToRecoveryFromJumpKick = f_currentTimeToRecoveryFromJumpKick;
        vo_recycleVo.f_currentTimeToRecoveryFromGlitch = f_currentTimeToRecoveryFromGlitch;
        vo_recycleVo.f_currentTimeToRecoveryFromDamage = f_currentTimeToRecoveryFromDamage;
        vo_recycleVo.v2_position = GetTransformPosition();
        vo_recycleVo.v2_currentSpeed = GetCurrentSpeed();
        vo_recycleVo.v2_groundReference = GetGroundReference();

        return vo_recycleVo;
    }

    public void FillFromSrRobertoVO(SrRobertoVO vo)
    {
        if (vo == null)
        {
            return;
        }

        // Applies an owner snapshot on a remote copy: corrects position, facing and state, then
        // copies life and cooldowns.
        vo_lastVo = vo;

        v2_ownerPlayerPosition = vo.v2_position;
        v2_ownerPlayerGroundReference = vo.v2_groundReference;

        PLAYER_STATE svPlayerState = (PLAYER_STATE)vo.i_playerState;
        ACTION_TYPE svCurrentAction = (ACTION_TYPE)vo.i_currentAction;

        // 70 Unidades é o erro mais expressivo que q temos hoje na distancia do inimigo, esse valor optei por deixar como parametro hardcode mesmo.
        if 
        (
            GetPlayerState() != PLAYER_STATE.DEAD_TIME &&
            GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE &&
            GetCurrentAction() != ACTION_TYPE.BLITZ_PUNCH &&
            !InAir && !vo.b_inAir &&
            (GetGroundReference() - vo.v2_groundReference).magnitude > 70.0f)
        {
            ForceOnlinePositions();
        }
        else
        {
            // Small differences are steered out; a standing owner sends ping 0, so SetMoveTarget
            // can snap on arrival.
            if (GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && GetPlayerState() != PLAYER_STATE.DEAD_TIME)
            {
                float ping = PhotonNetwork.GetPing();

                if (vo.b_moveInput == false)
                {
                    ping = 0;
                }

                SetMoveTarget(vo.v2_groundReference, ping);
            }
        }

        // Facing follows the owner unless the copy is staggered, dead while the owner is not,
        // glitching while the owner is not, or mid-attack.
        if (GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && (GetPlayerState() != PLAYER_STATE.DEAD_TIME || svPlayerState == PLAYER_STATE.DEAD_TIME))
        {
            if (GetPlayerState() != PLAYER_STATE.GLITCH || (GetPlayerState() == PLAYER_STATE.GLITCH && svPlayerState == PLAYER_STATE.GLITCH))
            {
                if (!AttackInAction)
                {
                    ForceOrientation(vo.b_right);
                }
            }
        }

        // Entering JUMP, GLITCH, RECEIVE_DAMAGE or EXHAUSTED from the owner. The last three cancel
        // the local attack and call ClearActionsForExecutions, and GLITCH and EXHAUSTED also snap
        // position. A local glitch combo in progress is not cut short by GLITCH.
        if (svPlayerState == PLAYER_STATE.JUMP && GetPlayerState() != PLAYER_STATE.JUMP)
        {
            enum_playerState = PLAYER_STATE.JUMP;
        }
        else if (svPlayerState == PLAYER_STATE.GLITCH && GetPlayerState() != PLAYER_STATE.GLITCH && GetCurrentAction() != ACTION_TYPE.PUNCH_GLITCH)
        {
            enum_playerState = PLAYER_STATE.GLITCH;
            enum_currentAction = svCurrentAction;
            AttackInAction = false;
            ClearActionsForExecutions();
            ForceOnlinePositions();
        }
        else if (svPlayerState == PLAYER_STATE.RECEIVE_DAMAGE && GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE)
        {
            enum_playerState = PLAYER_STATE.RECEIVE_DAMAGE;
            enum_currentAction = svCurrentAction;
            AttackInAction = false;
            ClearActionsForExecutions();
        }
        else if (svPlayerState == PLAYER_STATE.EXHAUSTED && GetPlayerState() != PLAYER_STATE.EXHAUSTED)
        {
            enum_playerState = PLAYER_STATE.EXHAUSTED;
            enum_currentAction = svCurrentAction;
            AttackInAction = false;
            ClearActionsForExecutions();
            ForceOnlinePositions();
        }

        // Leaves those states when the owner has: GLITCH and JUMP at once, EXHAUSTED and
        // RECEIVE_DAMAGE only once grounded.
        if ((GetPlayerState() == PLAYER_STATE.GLITCH && svPlayerState != PLAYER_STATE.GLITCH) ||
            (GetPlayerState() == PLAYER_STATE.EXHAUSTED && svPlayerState != PLAYER_STATE.EXHAUSTED && !InAir) ||
            (GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE && svPlayerState != PLAYER_STATE.RECEIVE_DAMAGE && !InAir) ||
            (GetPlayerState() == PLAYER_STATE.JUMP && svPlayerState != PLAYER_STATE.JUMP))
        {
            enum_playerState = svPlayerState;
        }

        InWalkBack = vo.b_walkBack;
        CurrentLife = vo.f_currentLife;
        // Cooldowns are copied outright.
        f_currentTimeToAuthorizeCombo = vo.f_currentTimeToAuthorizeCombo;
        f_currentTimeToAuthorizeAirKick = vo.f_currentTimeToAuthorizeAirKick;
        f_currentTimeToAuthorizeBlitz = vo.f_currentTimeToAuthorizeBlitz;
        f_currentTimeToAuthorizeKick = vo.f_currentTimeToAuthorizeKick;
        f_currentTimeToAuthorizeGlitchCombo = vo.f_currentTimeToAuthorizeGlitchCombo;

        // Recovery timers only grow, so the longer remaining time wins: local 0.3 and owner 0.5
        // give 0.5, while local 0.5 and owner 0.3 keep 0.5.
        if (vo.f_currentTimeToRecoveryFromGlitch > f_currentTimeToRecoveryFromGlitch)
        {
            f_currentTimeToRecoveryFromGlitch = vo.f_currentTimeToRecoveryFromGlitch;
        }

        if (vo.f_currentTimeToRecoveryFromJumpKick > f_currentTimeToRecoveryFromJumpKick)
        {
            f_currentTimeToRecoveryFromJumpKick = vo.f_currentTimeToRecoveryFromJumpKick;
        }

        if (vo.f_currentTimeToRecoveryFromDamage > f_currentTimeToRecoveryFromDamage)
        {
            f_currentTimeToRecoveryFromDamage = vo.f_currentTimeToRecoveryFromDamage;
        }
    }

    public bool MakeAction(ActionStruct actionStruct)
    {
        // Entry point for the owner's AI, glitch end and action RPCs. JUMP enters prepare-jump,
        // cancelling any attack, and returns true even when a jump is already pending. Other
        // actions are refused while the attack processor is stopped; otherwise the punch count is
        // copied from the struct and MakeAttack is called.
        ACTION_TYPE actionTest = (ACTION_TYPE)actionStruct.i_action;
        
        if (actionTest == ACTION_TYPE.NONE)
        {
            return false;
        }

        enum_currentAction = actionTest;

        if (actionTest == ACTION_TYPE.JUMP)
        {
            if (b_prepareJumpState == false && b_makeJump == false)
            {
                b_prepareJumpState = true;

                if (AttackInAction)
                {
                    AttackInAction = false;

                    StopForcedMovimentation();

                    enum_playerState = PLAYER_STATE.IDLE;
                }
            }

            return true;
        }

        if (GetStopedAttackProcessor())
        {
            return false;
        }

        // Copying the count lets every client run the same combo length.
        if (actionTest == ACTION_TYPE.PUNCH || actionTest == ACTION_TYPE.PUNCH_GLITCH)
        {
            i_punchCount = actionStruct.i_randomNumber;
        }

        MakeAttack(actionTest, actionStruct.b_side);

        return true;
    }

    public override void MasterChange(PhotonPlayer newMasterClient)
    {
        if (PhotonNetwork.player.ID == newMasterClient.ID && GetPlayerIsOwner() == false)
        {
            return;
        }
    }

    protected override void ChangeOwner()
    {
        if (GetPlayerIsOwner() == false)
        {
            return;
        }
    }

    public override void TransferOwnership()
    {
        // Hands the boss's photon view to the first other player in PhotonNetwork.otherPlayers;
        // only the current owner in an online game does this.
        if (!GameState.isOnline || GetPhotonView() == null || GetPlayerIsOwner() == false)
        {
            return;
        }

        PhotonPlayer[] listOfPlayers = PhotonNetwork.otherPlayers;

        if (listOfPlayers == null)
        {
            return;
        }

        PhotonPlayer newOwner = null;

        foreach (PhotonPlayer player in listOfPlayers)
        {
            if (player != null)
            {
                newOwner = player;
                break;
            }
        }

        if (newOwner != null)
        {
            GetPhotonView().TransferOwnership(newOwner);
        }
    }

    #endregion

    #region RPC

    public void RPCSendSrRobertoTurnOn()
    {
        // The senders share this guard: a photon view, online play, a room and local ownership.
        if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || GetPlayerIsOwner() == false)
        {
            return;
        }

        GetPhotonView().RPC("RPCSrRobertoTurnOn", PhotonTargets.Others);
    }

    [PunRPC]
    public void RPCSrRobertoTurnOn()
    {
        // The receiver's next LateUpdate runs StartBattle with its own player count and
        // difficulty.
        b_turnOn = true;
    }

    public void RPCSendSrRobertoDeath(Vector2 groundPosition, Vector2 transPosition)
    {
        if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || GetPlayerIsOwner() == false)
        {
            return;
        }

        GetPhotonView().RPC("RPCSrRobertoDeath", PhotonTargets.Others, groundPosition, transPosition);
    }

    [PunRPC]
    public void RPCSrRobertoDeath(Vector2 groundPosition, Vector2 transPosition)
    {
        // Positions are set first, so DeadStart reports the owner's ground point to DEAD_START
        // listeners.
        SetGroundReference(groundPosition);
        SetTransformPosition(transPosition);

        DeadStart();
    }

    public void RPCSendSrRobertoGlitchOver(int punchCounts, bool side)
    {
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }

        if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || GetPlayerIsOwner() == false)
        {
            return;
        }

        GetPhotonView().RPC("RPCSrRobertoGlitchOver", PhotonTargets.Others, punchCounts, side);
    }

    [PunRPC]
    public void RPCSrRobertoGlitchOver(int punchCounts, bool side)
    {
        // Mirrors the owner's glitch end: leaves GLITCH, stops the loop on channel 1 and starts
        // the same punch combo with the same count and facing.
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }

        enum_playerState = PLAYER_STATE.IDLE;
        enum_currentAction = ACTION_TYPE.NONE;

        StopAudio(1);

        i_punchCount = punchCounts;

        ActionStruct action = new ActionStruct();
        action.i_action = (int)ACTION_TYPE.PUNCH;
        action.f_timeToCallNextAction = f_minTimeToExecuteAction;
        action.b_side = side;
        action.i_randomNumber = i_punchCount;

        MakeAction(action);
    }

    public void RPCSendSrRobertoReceiveHit(PlayerController badPlayer, AttackInfo receiveHit, Vector3 damageOrigin, float originalLife, float originalStun, bool forceHitSuccess, Vector2 hitSparkPosi)
    {
        // Called from ReceiveHit only for a locally owned attacker. sendHit starts from whether
        // the boss is an enemy or locally owned, but a known attacker's ownership decides it;
        // viewId stays -1 when the attacker has no view.
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }

        if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null)
        {
            return;
        }

        AttackConfigurations conf = receiveHit.GetAttackConfigurations();

        bool sendHit = PlayerIsEnemy() || (!PlayerIsEnemy() && GetPlayerIsOwner());

        int viewId = -1;

        if (badPlayer != null)
        {
            sendHit = badPlayer.GetPlayerIsOwner();

            if (badPlayer.GetPhotonView() != null)
            {
                viewId = badPlayer.GetPhotonView().viewID;
            }
        }

        if (sendHit)
        {
            GetPhotonView().RPC("RPCSrRobertoReceiveHit", PhotonTargets.Others, GetGroundReference(), transform.position, originalLife, originalStun,
                viewId, damageOrigin, OrientationIsRight, forceHitSuccess, conf, hitSparkPosi);
        }
    }

    [PunRPC]
    public void RPCSrRobertoReceiveHit(Vector2 myGroundPosition, Vector3 myTransformPosition, float currentLife, float currentStun, int badPlayerId,
        Vector3 damageOrigin, bool myOrientation, bool forceHitSuccess, AttackConfigurations config, Vector2 hitSparkPosi)
    {
        // Receiving side of a relayed hit: keeps the lower of the two lives, syncs stun, rebuilds
        // an AttackInfo around the sent configuration, corrects position and replays the hit
        // locally without relaying it again.
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }

        if (GetStageController() == null)
        {
            return;
        }

        if (config == null)
        {
            return;
        }

        // A relayed hit never raises life.
        if (currentLife < CurrentLife)
        {
            CurrentLife = currentLife;
        }

        CurrentStun = currentStun;

        PlayerController badPlayer = GetStageController().GetControllerByViewID(badPlayerId);

        AttackInfo receiveHit = new AttackInfo();
        receiveHit.list_configurations = new List<AttackConfigurations>();
        receiveHit.list_configurations.Add(config);

        // Position is taken from the sender when the boss is free; while staggered, only a gap of
        // more than 70 units forces it.
        if (!AttackInAction && GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && GetPlayerState() != PLAYER_STATE.GLITCH)
        {
            SetTransformPosition(myTransformPosition);
            SetGroundReference(myGroundPosition);
        }

        if ((GetGroundReference() - myGroundPosition).magnitude > 70.0f && GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE)
        {
            SetTransformPosition(myTransformPosition);
            SetGroundReference(myGroundPosition);
        }

        // blockRPC true stops ReceiveHit from sending this hit back out.
        ReceiveHit(null, null, badPlayer, receiveHit, damageOrigin, forceHitSuccess, true);

        ShowHitSparkFake(hitSparkPosi, badPlayer, receiveHit);

        // The attacker's local copy registers the hit too, and its confirm sound is played
        // directly.
        if (badPlayer != null)
        {
            badPlayer.ConfirmHit(null, null, this, false);
            badPlayer.PlayConfirmHitSound(receiveHit);
        }
    }

    public void RPCSendSrRobertoMakeAction(ActionStruct action, Vector2 groundPosition, Vector2 transPosition)
    {
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }

        if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || GetPlayerIsOwner() == false)
        {
            return;
        }

        GetPhotonView().RPC("RPCSrRobertoMakeAction", PhotonTargets.Others, action, groundPosition, transPosition);
    }

    [PunRPC]
    public void RPCSrRobertoMakeAction(ActionStruct action, Vector2 groundPosition, Vector2 transPosition)
    {
        // Ground actions first reset the copy to a grounded IDLE at the owner's positions,
        // cancelling any attack, forced motion and stagger timer, so MakeAttack's state check
        // accepts the action.
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }

        ACTION_TYPE actionType = (ACTION_TYPE)action.i_action;

        if (actionType == ACTION_TYPE.PUNCH_GLITCH || actionType == ACTION_TYPE.BLITZ_PUNCH || actionType == ACTION_TYPE.PUNCH || actionType == ACTION_TYPE.KICK || actionType == ACTION_TYPE.JUMP)
        {
            enum_playerState = PLAYER_STATE.IDLE;
            enum_currentAction = ACTION_TYPE.NONE;

            SetGroundReference(groundPosition);
            SetTransformPosition(transPosition);

            InAir = false;
            AttackInAction = false;
            StopForcedMovimentation();
            f_currentTimeToRecoveryFromDamage = 0;
        }

        MakeAction(action);
    }

    #endregion
}
