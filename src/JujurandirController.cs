/*
 * Runs a boss enemy as a per-frame state machine on top of PlayerController. LateUpdate calls the
 * life, attack, action, movement and animation processors in a fixed order, and the
 * animation-completed and animation-event callbacks move most states forward. The owning client
 * chooses attacks and tree climbs from countdown timers and AABB checks, then sends them through
 * Photon RPCs, or applies them directly when offline. Other clients copy the owner's state from
 * JujurandirVO snapshots and drive the boss with synthesized dummy input. Difficulty and life
 * level together pick one of twelve JujurandirSetup assets, which supply speeds, timers and damage
 * factors.
 */
using UnityEngine;
using System.Collections.Generic;

public class JujurandirController : PlayerController
{
    /// <summary>
    /// States are set by writing enum_playerState directly. CLIMB, AIMING and FALLING form the tree
    /// sequence, which ends in an area attack on landing. STUN_INITIAL leads to STUN and then
    /// RECOVERY, and DEAD_TIME is final.
    /// </summary>
    public enum PLAYER_STATE { IDLE, WALK, STUN_INITIAL, STUN, RECOVERY, DEAD_TIME, ATTACK, PREPARE_TO_CLIMB, CLIMB, AIMING, FALLING, EXHAUSTED, EXHAUSTED_AREA_ATTACK, AREA_ATTACK_SUCCESS, CYCLONIC_WAR_CRY }
    /// <summary>
    /// START_FALLING and CYCLONIC_WAR_CRY only change state in MakeAction. The five ATTACK_* values
    /// go through MakeAttack and put the boss in the ATTACK state.
    /// </summary>
    public enum ACTION_TYPE { NONE, ATTACK_PUNCH, ATTACK_CYCLONIC, ATTACK_FISH, ATTACK_FISH_STUN, ATTACK_AREA, START_FALLING, CYCLONIC_WAR_CRY }

    #region FIELDS
    [Header("BOSS BATTLE START!")]
    public bool b_turnOn;

    [Header("Boss Setup Easy")]
    public BossLife bossLife_easy;
    /// <summary>
    /// GetCurrentSetup returns the Basic setup at HIGH life level, FirstRange at MID and
    /// SecondRange at LOW. The same pattern holds for the other three difficulties below.
    /// </summary>
    public JujurandirSetup setup_easyBasic;
    public JujurandirSetup setup_easyFirstRange;
    public JujurandirSetup setup_easySecondRange;
    [Header("Boss Setup Normal")]
    public BossLife bossLife_normal;
    public JujurandirSetup setup_normalBasic;
    public JujurandirSetup setup_normalFirstRange;
    public JujurandirSetup setup_normalSecondRange;
    [Header("Boss Setup Hard")]
    public BossLife bossLife_hard;
    public JujurandirSetup setup_hardBasic;
    public JujurandirSetup setup_hardFirstRange;
    public JujurandirSetup setup_hardSecondRange;
    [Header("Boss Setup Elite")]
    public BossLife bossLife_elite;
    public JujurandirSetup setup_eliteBasic;
    public JujurandirSetup setup_eliteFirstRange;
    public JujurandirSetup setup_eliteSecondRange;

    // Attack Observers
    [Header("Attack Margin")]
    public GenericAABB aabb_areaPunch;
    public GenericAABB aabb_areaCyclonic;
    public GenericAABB aabb_areaRod;
    /// <summary>
    /// Per-axis dead zone used when chasing the target player. The punch check also rejects any
    /// player whose vertical ground gap is larger than its y.
    /// </summary>
    public Vector2 v2_alignMargin;

    // Attack Infos
    [Header("Attacks")]
    public AttackInfo attackInfo_areaAttack;
    public AttackInfo attackInfo_punch;
    public AttackInfo attackInfo_throw;
    public AttackInfo attackInfo_throwStun;
    public AttackInfo attackInfo_cyclonic;

    // Tree Behaviour
    [Header("Tree")]
    public List<Tree> list_targets = new List<Tree>();
    /// <summary>
    /// Per-axis distance from a tree's go_target within which the boss counts as arrived and starts
    /// PREPARE_TO_CLIMB.
    /// </summary>
    public Vector2 v2_treeMargin;
    /// <summary>
    /// Transform height at which CLIMB stops and AIMING begins.
    /// </summary>
    public float f_maxClimbHeight;

    // Random Setup
    [Header("Boss Random Setup")]
    public BossInput input_jujurandir;
    /// <summary>
    /// Prefab cloned at each P_BULLET sprite collider when the CreateEnergyBall or DropFish
    /// animation events fire.
    /// </summary>
    public Fish fish_fish;
    /// <summary>
    /// Spawns the add-on enemies. Its lists are replaced from the current setup's wave config on
    /// every life-level change.
    /// </summary>
    public Wave wave_myWave;
    /// <summary>
    /// Activated after every area attack. It blinks for f_shakeTime and is then disabled in
    /// LateUpdate.
    /// </summary>
    public GroundDamage groundDamage_stun;
    /// <summary>
    /// Optional left and right x bounds for the cyclonic bounce. When either is unset, the stage's
    /// lower-left or upper-right anchor is used instead.
    /// </summary>
    public GameObject go_leftObject;
    public GameObject go_rightObject;

    // Systems
    [Header("Wave Setup")]
    public bool b_disableWaves;

    // Internal control
    private PLAYER_STATE enum_playerState;
    private ACTION_TYPE enum_currentAction;
    /// <summary>
    /// Counts punches finished in a row. AnimationCompleted exhausts the boss when it reaches the
    /// setup's i_validPunchs, and the punch RPC carries it so peers count alike.
    /// </summary>
    private int i_punchCount;
    private int i_treeIndex = -1;
    /// <summary>
    /// Vertical clamp for ground-bound movement, the cyclonic bounce and remote move targets,
    /// between 5 and 90 by default.
    /// </summary>
    private float f_upperLimit = 90;
    private float f_lowerLimit = 5;
    /// <summary>
    /// These countdowns drop by GetFrameTime each frame and act when they reach zero. StartBattle,
    /// AnimationCompleted and snapshots reload them.
    /// </summary>
    private float f_currentTimeToRecoveryFromStun;
    private float f_currentCyclonicTime;
    private float f_currentTimeToAuthorizeWarCry;
    private float f_currentTimeToAuthorizeCyclonicAttack;
    private float f_currentTimeToAuthorizeRodAttack;
    private float f_currentTimeToAuthorizeTreeAttack;
    private float f_currentAimingTime;
    private float f_currentExhaustedTime;
    private float f_currentShakeTime;
    /// <summary>
    /// Life thresholds from BossLife. Below the first the level becomes MID, and below the second
    /// it becomes LOW.
    /// </summary>
    private float f_firstRangeValue;
    private float f_secondRangeValue;
    private bool b_cyclonicOrientationIsRight;
    /// <summary>
    /// Set by ConfirmHit while ATTACK_AREA runs. AnimationCompleted then chooses
    /// AREA_ATTACK_SUCCESS over EXHAUSTED_AREA_ATTACK and clears the flag.
    /// </summary>
    private bool b_areaAttackHit;
    private bool b_goToTree;
    /// <summary>
    /// A window opened and closed by the AuthorizeStunHit and DisableStunHit animation events. A
    /// hit taken during ATTACK while it is open stuns the boss.
    /// </summary>
    private bool b_getFishStunAuthorized;
    /// <summary>
    /// True while the ground stun area is blinking and f_currentShakeTime is counting down.
    /// </summary>
    private bool b_groundStunActivated;
    /// <summary>
    /// Recorded by DeadStart. It is false only when death happens in STUN, STUN_INITIAL or
    /// RECOVERY.
    /// </summary>
    private bool b_deadWithHat;
    private bool b_startBattle;
    /// <summary>
    /// Set by the remote hit RPC when the sender reported a stun. The next ReceiveHit uses it and
    /// always clears it.
    /// </summary>
    private bool b_forceStun;
    /// <summary>
    /// Keeps the falling target from being picked twice while AIMING. LateUpdate clears it every
    /// frame the boss is in CLIMB.
    /// </summary>
    private bool b_selectedTarget;
    /// <summary>
    /// Armed by the war cry. AttackProcessor sends the cyclonic attack once its timer ends, then
    /// disarms it.
    /// </summary>
    private bool b_authorizeCyclonicAttack;
    /// <summary>
    /// Player chased by the owner's InputProcessor. It is dropped when that player is stunned or
    /// dead.
    /// </summary>
    private PlayerController controller_target;
    private Tree tree_targetTree;
    /// <summary>
    /// The initial velocity is the undamped cyclonic velocity, mirrored for facing. The current
    /// velocity is the damped value whose signs flip on each bounce.
    /// </summary>
    private Vector2 v2_initialCyclonicVelocity;
    private Vector2 v2_currentCyclonicVelocity;
    /// <summary>
    /// Ground point the boss falls onto. It is chosen by SelectFallingTarget and copied to peers in
    /// the START_FALLING RPC.
    /// </summary>
    private Vector2 v2_fallingTarget;

    // Online control
    private float f_onlineMoveStopMargin = 2;
    /// <summary>
    /// Destination of the remote walk, pushed past the owner's reported point to make up for ping.
    /// </summary>
    private Vector2 v2_targetPositionForOnlineMove;
    /// <summary>
    /// Owner's last reported transform and ground positions, used by ForceOnlinePositions to snap.
    /// </summary>
    private Vector2 v2_ownerPlayerPosition;
    private Vector2 v2_ownerPlayerGroundReference;
    /// <summary>
    /// While true, OnlineFakeInput holds the matching direction on the dummy input. SetMoveTarget
    /// sets these flags and they clear on arrival or overshoot.
    /// </summary>
    private bool b_upOnlineMoveBlock = false;
    private bool b_downOnlineMoveBlock = false;
    private bool b_leftOnlineMoveBlock = false;
    private bool b_rightOnlineMoveBlock = false;
    /// <summary>
    /// The last received snapshot, and one instance that GetJujurandirVO reuses. Every call returns
    /// the same object, so a caller must use it before the next call.
    /// </summary>
    private JujurandirVO vo_lastVo;
    private JujurandirVO vo_recycleVo;
    #endregion

    #region HIT_CALLS
    /// <summary>
    /// Applies checks in order. First the lane (custom lanes replace the defaults) and the
    /// multi-hit ignore. Then the side rule: friendly fire, or attacker and boss on opposite sides.
    /// Then the height rule. A positive f_height misses when the boss is airborne above it. A
    /// negative one misses below its absolute value, so with -3 and the boss 2 up, 2 &lt; 3 gives a
    /// miss. Last comes the defense rule.
    /// </summary>
    public override bool GenericHitConfirmation(AttackInfo attackInfo, bool friendlyFire, bool isEnemy, Vector2 otherGroundReference)
    {
        bool hit = false;
        float lowerLane = PlayerColliderInfo.C_f_contactLowerLane;
        float upperLane = PlayerColliderInfo.C_f_contactUpperLane;
        bool ignoreDamage = false;
        if (attackInfo != null)
        {
            ignoreDamage = attackInfo.GetIgnoreDamageForMultiHit(this);
            if (attackInfo.GetAttackConfigurations() != null && attackInfo.GetAttackConfigurations().b_enableCustomLane)
            {
                lowerLane = attackInfo.GetAttackConfigurations().f_lowerLane;
                upperLane = attackInfo.GetAttackConfigurations().f_upperLane;
            }
        }
        bool inLane = CheckObjectInLane(otherGroundReference, lowerLane, upperLane, true);
        // A hit outside the lane, or one marked as ignored for multi-hit, fails before any other
        // rule is checked.
        if (!inLane || ignoreDamage) return hit;
        if (friendlyFire || (PlayerIsEnemy() && !isEnemy) || (!PlayerIsEnemy() && isEnemy))
            hit = true;
        if (attackInfo != null && attackInfo.GetAttackConfigurations() != null)
        {
            AttackConfigurations config = attackInfo.GetAttackConfigurations();
            if (config.b_heightDamage)
            {
                float height = Mathf.Abs(GetTransformPosition().y - GetGroundReference().y);
                if (config.f_height >= 0 && InAir && height > config.f_height)
                    hit = false;
                else if (config.f_height < 0 && height < Mathf.Abs(config.f_height))
                    hit = false;
            }
            // While the boss is attacking, an incoming attack whose i_attack is below the defense
            // of the boss's own attack is cancelled. For example, attack 1 against defense 2 gives
            // no hit.
            if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations() != null && config.i_attack < GetLastAttackInfo().GetAttackConfigurations().i_defense)
                hit = false;
        }
        return hit;
    }

    /// <summary>
    /// Runs when one of the boss's attacks lands. It raises CONFIRM_HIT and plays the hit sound if
    /// asked, and during the area attack it records success for AnimationCompleted.
    /// </summary>
    public override void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound)
    {
        if (CONFIRM_HIT != null) CONFIRM_HIT(this, other);
        if (GetLastAttackInfo() != null && playSound)
            PlayAudio(GetLastAttackInfo().GetAttackConfigurations().audioS_hit, 0, false);
        if (GetActionType() == ACTION_TYPE.ATTACK_AREA)
            b_areaAttackHit = true;
    }

    /// <summary>
    /// Scales incoming damage by state with setup factors: full factor in STUN, the exhausted
    /// factor in either exhausted state, and the out-of-stun factor otherwise. Only the owner
    /// subtracts life. The hit is relayed to peers when the hitter is owned here and the call did
    /// not come from the hit RPC. It returns false only for a missing attack, setup or
    /// configuration.
    /// </summary>
    public override bool ReceiveHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController hitMe, AttackInfo receivedAttackInfo, Vector3 damageOrigin, bool forceHitSuccess, bool blockRPC = false)
    {
        if (receivedAttackInfo == null) return false;
        JujurandirSetup sp = GetCurrentSetup();
        if (sp == null) return false;
        AttackConfigurations config = receivedAttackInfo.GetAttackConfigurations();
        if (config == null) return false;
        tk2dSprite otherSprite = null;
        bool hitterIsOwner = false;
        if (hitMe != null)
        {
            if (hitMe is NormalPlayerController)
            {
                NormalPlayerController normal = (NormalPlayerController)hitMe;
                if (normal != null && normal.GetPlayerAnimation() != null)
                    otherSprite = normal.GetPlayerAnimation().GetSprite();
            }
            hitterIsOwner = hitMe.GetPlayerIsOwner();
        }
        // The spark position is computed before damage so it can be forwarded in the RPC and
        // replayed at the same spot on peers.
        Vector2 hitSparkPosi = ShowHitSpark(myCollider, otherCollider, otherSprite, config.enum_hitSpark);
        if (RECEIVE_HIT != null) RECEIVE_HIT(this, hitMe);
        receivedAttackInfo.AddTargetToCancelHits(this);
        float damage = 0;
        bool stunHit = false;
        // A stun reported by the owner's side applies even if this client is not in ATTACK or the
        // window has closed. Out-of-stun damage is used, and an existing stun is not restarted.
        if (b_forceStun)
        {
            damage = config.f_damage * sp.f_damageFactorOutOfStun;
            PlayAudio(JujurandirAudioBank.BOSS_SFX.RECEIVE_DAMAGE, 0, false);
            if (GetPlayerState() != PLAYER_STATE.STUN && GetPlayerState() != PLAYER_STATE.STUN_INITIAL)
            {
                b_getFishStunAuthorized = false;
                enum_playerState = PLAYER_STATE.STUN_INITIAL;
                enum_currentAction = ACTION_TYPE.NONE;
                AttackInAction = false;
            }
        }
        else
        {
            switch (GetPlayerState())
            {
                case PLAYER_STATE.STUN:
                    damage = config.f_damage * sp.f_damageFactor;
                    PlayReceiveHitSound();
                    break;
                // A hit inside the fish-stun window interrupts the attack and starts STUN_INITIAL.
                // It also marks the hit as a stun so peers are forced into the same state.
                case PLAYER_STATE.ATTACK:
                    damage = config.f_damage * sp.f_damageFactorOutOfStun;
                    if (b_getFishStunAuthorized)
                    {
                        b_getFishStunAuthorized = false;
                        enum_playerState = PLAYER_STATE.STUN_INITIAL;
                        enum_currentAction = ACTION_TYPE.NONE;
                        AttackInAction = false;
                        stunHit = true;
                    }
                    PlayReceiveHitSound();
                    break;
                case PLAYER_STATE.EXHAUSTED:
                case PLAYER_STATE.EXHAUSTED_AREA_ATTACK:
                    damage = config.f_damage * sp.f_damageFactorInExhausted;
                    PlayReceiveHitSound();
                    break;
                // Idle, walking and other states take reduced damage without the hit sound.
                default:
                    damage = config.f_damage * sp.f_damageFactorOutOfStun;
                    break;
            }
        }
        b_forceStun = false;
        // Non-owners take their life value from the hit RPC and snapshots instead of subtracting
        // it here.
        if (GetPlayerIsOwner())
        {
            CurrentLife -= damage;
            // During the tree sequence life cannot reach zero. With 5 life and 10 damage it stays
            // at 0.01, so death cannot start mid-air and the boss still lands.
            if (GetPlayerState() == PLAYER_STATE.PREPARE_TO_CLIMB || GetPlayerState() == PLAYER_STATE.CLIMB || GetPlayerState() == PLAYER_STATE.AIMING || GetPlayerState() == PLAYER_STATE.FALLING)
            {
                if (CurrentLife <= 0)
                    CurrentLife = 0.01f;
            }
        }
        // blockRPC is true when this call came from the hit RPC, which keeps the hit from being
        // sent back.
        if (!blockRPC && hitterIsOwner)
            RPCSendJujurandirReceiveHit(hitMe, receivedAttackInfo, damageOrigin, CurrentLife, CurrentStun, forceHitSuccess, stunHit, hitSparkPosi);
        return true;
    }

    public override void PlayReceiveHitSound()
    {
        PlayAudio(JujurandirAudioBank.BOSS_SFX.RECEIVE_DAMAGE, 0, false);
    }
    #endregion

    #region UNITY_CALLS
    /// <summary>
    /// Prepares components before Start. It hides the hit sparks and hooks their completion, and
    /// subscribes the two animation callbacks that advance the state machine. It binds every
    /// collider info to this controller and takes the animation's first orientation.
    /// </summary>
    void Awake()
    {
        CurrentSpecial = GetMaxSpecial();
        CurrentStun = 0;
        SetCurrentSpeed(Vector2.zero);
        if(list_hitSparks != null)
        {
            foreach(tk2dSpriteAnimator spr in list_hitSparks)
            {
                spr.gameObject.SetActive(false);
                spr.AnimationCompleted += new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(HitSparkAnimationCompleted);
            }
        }
        if (GetPlayerAnimation() != null)
        {
            GetPlayerAnimation().ActionAnimationCompleted += this.AnimationCompleted;
            GetPlayerAnimation().ActionAnimationEventTriggered += this.AnimationEventTriggered;
        }
        if(list_colliders != null)
        {
            foreach(JujurandirColliderInfo info in list_colliders)
            {
                info.SetPlayerController(this);
            }
        }
        if (GetPlayerAnimation() != null) OrientationIsRight = GetPlayerAnimation().GetFirstOrientationIsRight();
    }

    /// <summary>
    /// Finds the stage controller if unset and registers the camera shake. It seeds the ground
    /// reference from the spawn position and resolves the audio bank. The orientation set here
    /// replaces the one from Awake. One animation pass runs so the first frame draws.
    /// </summary>
    void Start()
    {
        if (stageController_stageController == null) stageController_stageController = FindObjectOfType<StageController>();
        if (stageController_stageController != null) RegisterShakeCam();
        SetGroundReference(transform.position);
        if (audioBank_myBank == null)
        {
            MasterAudioBank mstbank = FindObjectOfType<MasterAudioBank>();
            if (mstbank != null) audioBank_myBank = mstbank.GetAudioBank(enum_bankId);
        }
        InitializeVolumes();
        OrientationIsRight = b_initialOrientationIsRight;
        AnimationProcessor();

        // Battles flagged in the inspector start here, and others start later when LateUpdate sees
        // b_turnOn.
        if (b_turnOn) StartBattle();

        PhotonManager.OnMasterClientSwitchedEvent += this.MasterChange;
    }

    /// <summary>
    /// Picks BossLife by difficulty and reads life and thresholds for the player count. Without a
    /// BossLife, or with a count outside 1 to 4, all three stay 99999. For example, two players
    /// with 1000 life and ranges 600 and 300 give MID below 600 and LOW below 300.
    /// </summary>
    public void StartBattle()
    {
        b_turnOn = true;
        b_startBattle = true;
        BossLife lf = null;
        switch(GameState.currentDifficulty)
        {
            case GameState.Game_Difficulty.IZZY:
                lf = bossLife_easy;
                break;
            case GameState.Game_Difficulty.NORMAL:
                lf = bossLife_normal;
                break;
            case GameState.Game_Difficulty.HARD:
                lf = bossLife_hard;
                break;
            case GameState.Game_Difficulty.ELITE:
                lf = bossLife_elite;
                break;
        }
        // Four players are assumed when no stage controller is available.
        int playerCount = 4;
        float life = 99999;
        float firstRange = 99999;
        float secondRange = 99999;
        if(lf != null)
        {
            if(GetStageController() != null)
            {
                playerCount = GetStageController().GetPlayers().Count;
            }
            switch(playerCount)
            {
                case 1:
                    life = lf.f_lifeForOnePlayer;
                    firstRange = lf.f_firstRangeForOnePlayer;
                    secondRange = lf.f_secondRangeForOnePlayer;
                    break;
                case 2:
                    life = lf.f_lifeForTwoPlayer;
                    firstRange = lf.f_firstRangeForTwoPlayer;
                    secondRange = lf.f_secondRangeForTwoPlayer;
                    break;
                case 3:
                    life = lf.f_lifeForThreePlayer;
                    firstRange = lf.f_firstRangeForThreePlayer;
                    secondRange = lf.f_secondRangeForThreePlayer;
                    break;
                case 4:
                    life = lf.f_lifeForFourPlayer;
                    firstRange = lf.f_firstRangeForFourPlayer;
                    secondRange = lf.f_secondRangeForFourPlayer;
                    break;
                default:
                    life = 99999;
                    firstRange = 99999;
                    secondRange = 99999;
                    break;
            }
        }
        CurrentLife = life;
        f_firstRangeValue = firstRange;
        f_secondRangeValue = secondRange;
        f_maxLife = CurrentLife;
        // The level must be HIGH before GetCurrentSetup is called, because the setup depends on
        // it. The wave config and timers below therefore come from the Basic setup.
        SetLifeLevel(PlayerController.LIFE_LEVEL.HIGH);
        if(wave_myWave != null)
        {
            wave_myWave.gameObject.SetActive(true);
            wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
            wave_myWave.StartWave();
        }
        JujurandirSetup sp = GetCurrentSetup();
        if (sp == null) return;
        // The war cry, rod and tree cooldowns start from the setup, so none of these attacks can
        // fire at the very start of the battle.
        f_currentTimeToAuthorizeWarCry = sp.f_timeToAuthorizeWarCry;
        f_currentTimeToAuthorizeRodAttack = sp.f_timeToAuthorizeRodAttack;
        f_currentTimeToAuthorizeTreeAttack = sp.f_timeToAuthorizeAreaAttack;

        // Only the owner announces the start. Peers set b_turnOn in the RPC and start on their
        // next LateUpdate.
        if(GetPlayerIsOwner())
            RPCSendJujurandirTurnOn();
    }

    /// <summary>
    /// Per-frame driver, run after other scripts' Update. Life runs first so death and level
    /// changes apply before attacks are chosen. Attacks come before movement, and animation runs
    /// last so it shows this frame's state.
    /// </summary>
    void LateUpdate()
    {
        if (!b_startBattle)
        {
            if (b_turnOn)
                StartBattle();
            return;
        }
        // A pause halts the boss only offline, while a special halts it in both modes. In either
        // case SFX are muted and only the animation keeps running.
        if (GetStopedUpdateProcessor() || (StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction)
        {
            EnableAllSFX(false);
            if ((StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction)
                AnimationProcessor();
            return;
        }
        EnableAllSFX(true);
        // Per-frame hit flags restart as false before any processor runs.
        ReciveDamageInThisFrame = false;
        HitConfirmation = false;
        b_friendlyFire = false;
        AdjustCollidersAndPivos();
        LifeProcessor();
        AttackProcessor();
        ActionProcessor();
        MovimentationProcessor();
        // Only the owner calls for wave enemies, and only while the boss is alive and no death has
        // started.
        if(!b_disableWaves)
            if(GetPlayerState() != PLAYER_STATE.DEAD_TIME)
                if(!DeadActionStartCalled)
                    if(!DeadActionFinishCalled)
                        if(GetPlayerIsOwner())
                            if(wave_myWave != null)
                                wave_myWave.CallEnemies();

        // After an area attack the ground stun blinks each frame until f_shakeTime runs out, and
        // then its damage area is turned off.
        if(b_groundStunActivated)
        {
            f_currentShakeTime -= GetFrameTime();
            if(f_currentShakeTime <= 0)
            {
                f_currentShakeTime = 0;
                groundDamage_stun.DisableArea();
                b_groundStunActivated = false;
            }
            else groundDamage_stun.Blink();
        }
        // Friendly fire is on only during the cyclonic and area attacks, so those can also hit
        // other enemies.
        if (AttackInAction)
        {
            switch (GetActionType())
            {
                case ACTION_TYPE.ATTACK_CYCLONIC:
                case ACTION_TYPE.ATTACK_AREA:
                    b_friendlyFire = true;
                    break;
                default:
                    b_friendlyFire = false;
                    break;
            }
        }
        else b_friendlyFire = false;
        // Clearing the flag during CLIMB lets the next AIMING phase choose a new falling target.
        if(GetPlayerState() == PLAYER_STATE.CLIMB) b_selectedTarget = false;
        AnimationProcessor();
        // Compares Photon view ownership with last frame's value to catch an ownership change.
        if (PhotonViewIsMine != GetPlayerIsOwner()) ChangeOwner();
        PhotonViewIsMine = GetPlayerIsOwner();
    }
    #endregion

    #region UP_ROUTINES
    /// <summary>
    /// Counts down the stun and exhaustion timers. It starts death for the owner and moves the life
    /// level across the BossLife thresholds.
    /// </summary>
    protected override void LifeProcessor()
    {

        // When stun time runs out the boss moves to RECOVERY and the stun loop on audio channel 1
        // stops. That loop was started in AnimationCompleted.
        if(GetPlayerState() == PLAYER_STATE.STUN)
        {
            f_currentTimeToRecoveryFromStun -= GetFrameTime();
            if(f_currentTimeToRecoveryFromStun <= 0)
            {
                f_currentTimeToRecoveryFromStun = 0;
                enum_playerState = PLAYER_STATE.RECOVERY;
                enum_currentAction = ACTION_TYPE.NONE;
                i_punchCount = 0;
                StopAudio(1);
            }
        }
        // Exhaustion from punches, the cyclonic attack or a failed area attack ends by returning
        // to IDLE with the punch count cleared.
        if (GetPlayerState() == PLAYER_STATE.EXHAUSTED || GetPlayerState() == PLAYER_STATE.EXHAUSTED_AREA_ATTACK)
        {
            f_currentExhaustedTime -= GetFrameTime();
            if (f_currentExhaustedTime <= 0)
            {
                f_currentExhaustedTime = 0;
                enum_playerState = PLAYER_STATE.IDLE;
                enum_currentAction = ACTION_TYPE.NONE;
                i_punchCount = 0;
            }
        }
        if (CurrentLife <= 0)
        {
            if (GetPlayerIsOwner())
            {
                // A stale start flag without DEAD_TIME is cleared so DeadStart can run again.
                if (DeadActionStartCalled && GetPlayerState() != PLAYER_STATE.DEAD_TIME)
                {
                    DeadActionStartCalled = false;
                }
                if (!DeadActionStartCalled)
                {
                    DeadStart();
                }
            }
        }

        // Life is checked against both thresholds. With 600 and 300, life 450 gives MID and 250
        // gives LOW. Each change reloads the wave lists from the setup of the new level, because
        // SetLifeLevel runs first.
        if (CurrentLife >= f_secondRangeValue && CurrentLife >= f_firstRangeValue && GetCurrentLifeLevel() != PlayerController.LIFE_LEVEL.HIGH)
        {
            SetLifeLevel(PlayerController.LIFE_LEVEL.HIGH);
            if (wave_myWave != null)
                wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
        }
        else if (CurrentLife < f_firstRangeValue && CurrentLife >= f_secondRangeValue && GetCurrentLifeLevel() != PlayerController.LIFE_LEVEL.MID)
        {
            SetLifeLevel(PlayerController.LIFE_LEVEL.MID);
            if (wave_myWave != null)
                wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
        }
        else if (CurrentLife < f_secondRangeValue && GetCurrentLifeLevel() != PlayerController.LIFE_LEVEL.LOW)
        {
            SetLifeLevel(PlayerController.LIFE_LEVEL.LOW);
            if (wave_myWave != null)
                wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
        }
    }

    /// <summary>
    /// The owner makes its own input, and remote clients synthesize it from snapshots. The mode is
    /// then chosen: tree, cyclonic, walking, or standing still. Speed is applied to the transform,
    /// and a fall ends when the transform reaches the stored ground height.
    /// </summary>
    protected override void MovimentationProcessor()
    {
        if(GetPlayerIsOwner()) InputProcessor();
        else OnlineFakeInput();
        if (GetPlayerState() == PLAYER_STATE.CLIMB || GetPlayerState() == PLAYER_STATE.FALLING || GetPlayerState() == PLAYER_STATE.AIMING)
            InTreeMovimentation();
        else if (GetActionType() == ACTION_TYPE.ATTACK_CYCLONIC)
            CyclonicMovimentation();
        else if (GetPlayerState() == PLAYER_STATE.IDLE || GetPlayerState() == PLAYER_STATE.WALK)
            NormalMovimentation();
        else
            SetCurrentSpeed(Vector2.zero);

        transform.Translate(GetCurrentSpeed() * GetFrameTime());

        // On the ground the y position is clamped to the limits and the ground reference follows
        // the transform.
        if (!InAir)
        {
            Vector3 position = transform.position;
            position.y = Mathf.Clamp(position.y, f_lowerLimit, f_upperLimit);
            transform.position = position;
            SetGroundReference(transform.position);
        }
        else if (transform.position.y <= GetGroundReference().y)
        {
            InAir = false;
            transform.position = new Vector3(transform.position.x, GetGroundReference().y, transform.position.z);
            SetCurrentSpeed(Vector3.zero);
            MakeAction(ACTION_TYPE.ATTACK_AREA, OrientationIsRight);
            if (SHAKE_CAM != null)
                SHAKE_CAM();
        }
        // Facing follows the sign of x speed only while walking or spinning. Zero x speed keeps
        // the current facing.
        if (GetPlayerState() == PLAYER_STATE.IDLE || GetPlayerState() == PLAYER_STATE.WALK || (GetPlayerState() == PLAYER_STATE.ATTACK && GetActionType() == ACTION_TYPE.ATTACK_CYCLONIC))
        {
            if (GetCurrentSpeed().x > 0) OrientationIsRight = true;
            else if (GetCurrentSpeed().x < 0) OrientationIsRight = false;
        }
    }

    /// <summary>
    /// Owner-side AI that presses dummy directions. It does nothing while attacking, dead or under
    /// forced input. In tree mode it walks to the tree's go_target and then starts the climb.
    /// Otherwise it keeps a valid target, picks the closest valid player when it has none, and
    /// presses toward that player outside v2_alignMargin.
    /// </summary>
    private void InputProcessor()
    {
        if (input_jujurandir == null) return;
        if (input_jujurandir.GetDummyInput() == null) return;
        if (AttackInAction || input_jujurandir.b_forceInput || GetPlayerState() == PLAYER_STATE.DEAD_TIME) return;
        input_jujurandir.ResetAll();
        if (b_goToTree)
        {
            if (tree_targetTree != null && tree_targetTree.go_target != null)
            {
                // With the tree target at (10,20), ground at (4,20) and margin (1,1), dx is 6 so
                // Right is pressed and the boss is not yet in position. dy is 0, so no vertical
                // press is made.
                Vector2 dif = (Vector2)(tree_targetTree.go_target.transform.position - new Vector3(GetGroundReference().x, GetGroundReference().y, 0));
                bool inPosition = true;
                if (Mathf.Abs(dif.x) > v2_treeMargin.x)
                {
                    if (dif.x > 0)
                    {
                        input_jujurandir.GetDummyInput().RightPressed = true;
                        inPosition = false;
                    }
                    else if (dif.x < 0)
                    {
                        input_jujurandir.GetDummyInput().LeftPressed = true;
                        inPosition = false;
                    }
                }
                if (Mathf.Abs(dif.y) > v2_treeMargin.y)
                {
                    if (dif.y > 0)
                    {
                        input_jujurandir.GetDummyInput().UpPressed = true;
                        inPosition = false;
                    }
                    else if (dif.y < 0)
                    {
                        input_jujurandir.GetDummyInput().DownPressed = true;
                        inPosition = false;
                    }
                }
                if (inPosition)
                {
                    // Climbing starts only from IDLE or WALK, so an attack in progress delays it
                    // until the boss is free.
                    if (GetPlayerState() == PLAYER_STATE.IDLE || GetPlayerState() == PLAYER_STATE.WALK)
                    {
                        enum_playerState = PLAYER_STATE.PREPARE_TO_CLIMB;
                        enum_currentAction = ACTION_TYPE.NONE;
                        RPCSendJujurandirClimb(GetIdFromTree(tree_targetTree), GetGroundReference(), GetTransformPosition());
                    }
                }
            }
        }
        else
        {
            if(controller_target != null)
            {
                if(controller_target is NormalPlayerController)
                {
                    NormalPlayerController cont = (NormalPlayerController)controller_target;
                    // Stunned or dead targets are dropped so the next lines can choose the closest
                    // valid player.
                    if(cont.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || cont.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME)
                    {
                        controller_target = null;
                    }
                }
            }
            if(controller_target == null && stageController_stageController != null)
            {
                controller_target = stageController_stageController.GetValidClosestPlayer(GetGroundReference());
            }
            if (controller_target == null) return;
            Vector2 dif = controller_target.GetGroundReference() - GetGroundReference();
            if (Mathf.Abs(dif.x) > v2_alignMargin.x)
            {
                if (dif.x > 0)
                {
                    input_jujurandir.GetDummyInput().RightPressed = true;
                }
                else if (dif.x < 0)
                {
                    input_jujurandir.GetDummyInput().LeftPressed = true;
                }
            }
            if (Mathf.Abs(dif.y) > v2_alignMargin.y)
            {
                if (dif.y > 0)
                {
                    input_jujurandir.GetDummyInput().UpPressed = true;
                }
                else if (dif.y < 0)
                {
                    input_jujurandir.GetDummyInput().DownPressed = true;
                }
            }
        }
    }

    /// <summary>
    /// Builds walking speed from the held dummy directions and the setup's v2_walkingSpeed. Left
    /// wins over Right and Down over Up, so with speed (3,2) and Left held, x is -3. The state
    /// becomes WALK, or IDLE when both speeds are zero.
    /// </summary>
    private void NormalMovimentation()
    {
        float xSpeed = 0;
        JujurandirSetup sp = GetCurrentSetup();
        xSpeed = sp.v2_walkingSpeed.x;
        if (GetJujurandirInput().LeftDown) xSpeed = -xSpeed;
        else if (GetJujurandirInput().RightDown) { }
        else xSpeed = 0;

        SetCurrentXSpeed(xSpeed);

        float ySpeed = 0;
        ySpeed = sp.v2_walkingSpeed.y;
        if (GetJujurandirInput().DownDown) ySpeed = -ySpeed;
        else if (GetJujurandirInput().UpDown) { }
        else ySpeed = 0;

        SetCurrentYSpeed(ySpeed);

        enum_playerState = PLAYER_STATE.WALK;
        if (GetCurrentSpeed() == Vector2.zero)
            enum_playerState = PLAYER_STATE.IDLE;
    }

    /// <summary>
    /// Ends the spin after f_cyclonicTime by switching to EXHAUSTED. In the last f_stopCyclonicTime
    /// it slows down, with p = 1 - (stop - remaining) / stop. With stop 1 and 0.25 left, p is 0.25,
    /// so speed is a quarter of the initial value but never below v2_cyclonicMinVelocity. Hitting a
    /// bound flips that axis.
    /// </summary>
    private void CyclonicMovimentation()
    {
        JujurandirSetup sp = GetCurrentSetup();
        if (sp == null) return;
        f_currentCyclonicTime -= GetFrameTime();
        if(f_currentCyclonicTime <= 0)
        {
            f_currentCyclonicTime = 0;
            f_currentTimeToAuthorizeWarCry = sp.f_timeToAuthorizeCyclonicAttack;
            enum_playerState = PLAYER_STATE.EXHAUSTED;
            enum_currentAction = ACTION_TYPE.NONE;
            f_currentExhaustedTime = sp.f_exhaustedCyclonicTime;
            AttackInAction = false;
            return;
        }
        float dif = sp.f_stopCyclonicTime - f_currentCyclonicTime;
        if(dif >= 0)
        {
            float p = dif / sp.f_stopCyclonicTime;
            p = 1 - Mathf.Clamp(p, 0, 1);
            // Signs are taken before the magnitude is rebuilt from the initial velocity, so
            // directions flipped by earlier bounces are kept.
            float xSignal = v2_currentCyclonicVelocity.x > 0 ? 1 : -1;
            float ySignal = v2_currentCyclonicVelocity.y > 0 ? 1 : -1;
            v2_currentCyclonicVelocity.x = v2_initialCyclonicVelocity.x * p;
            v2_currentCyclonicVelocity.y = v2_initialCyclonicVelocity.y * p;
            v2_currentCyclonicVelocity.x = Mathf.Clamp(Mathf.Abs(v2_currentCyclonicVelocity.x), sp.v2_cyclonicMinVelocity.x, Mathf.Abs(v2_initialCyclonicVelocity.x));
            v2_currentCyclonicVelocity.y = Mathf.Clamp(Mathf.Abs(v2_currentCyclonicVelocity.y), sp.v2_cyclonicMinVelocity.y, Mathf.Abs(v2_initialCyclonicVelocity.y));
            v2_currentCyclonicVelocity.x = v2_currentCyclonicVelocity.x * xSignal;
            v2_currentCyclonicVelocity.y = v2_currentCyclonicVelocity.y * ySignal;
        }
        Vector3 transPosi = transform.position;
        // At the vertical limits the position is clamped and the y velocity flips, which produces
        // the bounce.
        if(GetGroundReference().y <= f_lowerLimit)
        {
            transPosi.y = f_lowerLimit;
            v2_currentCyclonicVelocity.y = -v2_currentCyclonicVelocity.y;
        }
        if(GetGroundReference().y >= f_upperLimit)
        {
            transPosi.y = f_upperLimit;
            v2_currentCyclonicVelocity.y = -v2_currentCyclonicVelocity.y;
        }
        // The left bound comes from go_leftObject if set, otherwise from the stage's lower-left
        // anchor. If neither exists there is no left bound.
        if (go_leftObject != null)
        {
            if (GetGroundReference().x <= go_leftObject.transform.position.x)
            {
                transPosi.x = go_leftObject.transform.position.x;
                v2_currentCyclonicVelocity.x = -v2_currentCyclonicVelocity.x;
            }
        }
        else if(stageController_stageController.stageRef_stageReferences != null && stageController_stageController.stageRef_stageReferences.anchor_lowerLeft != null)
        {
            if (GetGroundReference().x <= stageController_stageController.stageRef_stageReferences.anchor_lowerLeft.transform.position.x)
            {
                transPosi.x = stageController_stageController.stageRef_stageReferences.anchor_lowerLeft.transform.position.x;
                v2_currentCyclonicVelocity.x = -v2_currentCyclonicVelocity.x;
            }
        }
        // The right bound mirrors the left one, using the upper-right anchor as fallback.
        if (go_rightObject != null)
        {
            if (GetGroundReference().x >= go_rightObject.transform.position.x)
            {
                transPosi.x = go_rightObject.transform.position.x;
                v2_currentCyclonicVelocity.x = -v2_currentCyclonicVelocity.x;
            }
        }
        else if(stageController_stageController.stageRef_stageReferences != null && stageController_stageController.stageRef_stageReferences.anchor_upperRight != null)
        {
            if (GetGroundReference().x >= stageController_stageController.stageRef_stageReferences.anchor_upperRight.transform.position.x)
            {
                transPosi.x = stageController_stageController.stageRef_stageReferences.anchor_upperRight.transform.position.x;
                v2_currentCyclonicVelocity.x = -v2_currentCyclonicVelocity.x;
            }
        }
        // Position and ground reference are set together. The new velocity moves the boss in
        // MovimentationProcessor's translate step.
        transform.position = transPosi;
        SetGroundReference(transPosi);
        SetCurrentSpeed(v2_currentCyclonicVelocity);
    }

    /// <summary>
    /// Marks the boss airborne every frame of the tree sequence so MovimentationProcessor watches
    /// for landing. CLIMB rises until f_maxClimbHeight and then enters AIMING with the aim timer
    /// set and the tree idle. FALLING descends at f_fallingVelocity, and AIMING holds still.
    /// </summary>
    private void InTreeMovimentation()
    {
        JujurandirSetup sp = GetCurrentSetup();
        InAir = true;
        if (enum_playerState == PLAYER_STATE.CLIMB)
        {
            if (GetTransformPosition().y < f_maxClimbHeight)
            {
                SetCurrentXSpeed(0);
                SetCurrentYSpeed(sp.f_climbVelocity);
            }
            else
            {
                SetCurrentSpeed(Vector2.zero);
                enum_playerState = PLAYER_STATE.AIMING;
                enum_currentAction = ACTION_TYPE.NONE;
                f_currentAimingTime = sp.f_aimingTime;
                tree_targetTree.Idle();
            }
        }
        else if (enum_playerState == PLAYER_STATE.FALLING)
        {
            SetCurrentXSpeed(0);
            SetCurrentYSpeed(sp.f_fallingVelocity);
        }
        else if(enum_playerState == PLAYER_STATE.AIMING)
        {
            SetCurrentSpeed(Vector2.zero);
        }
    }

    /// <summary>
    /// Owner-only attack planner. Cooldowns tick outside the tree sequence and attacks. A war cry
    /// releases the cyclonic attack when its timer ends, and the tree timer sends the boss to a
    /// random tree. In IDLE, WALK or AIMING it picks an attack, or a falling target while aiming.
    /// </summary>
    protected override void AttackProcessor()
    {
        if (!GetPlayerIsOwner()) return;

        if (GetPlayerState() != PLAYER_STATE.CLIMB && GetPlayerState() != PLAYER_STATE.AIMING && GetPlayerState() != PLAYER_STATE.FALLING && !AttackInAction)
        {
            f_currentTimeToAuthorizeWarCry -= GetFrameTime();
            if (f_currentTimeToAuthorizeWarCry <= 0) f_currentTimeToAuthorizeWarCry = 0;
            f_currentTimeToAuthorizeRodAttack -= GetFrameTime();
            if(f_currentTimeToAuthorizeRodAttack <= 0) f_currentTimeToAuthorizeRodAttack = 0;
            f_currentTimeToAuthorizeCyclonicAttack -= GetFrameTime();
            // The war cry arms this timer. The cyclonic attack is sent once it reaches zero, then
            // disarmed so it goes out only once.
            if(f_currentTimeToAuthorizeCyclonicAttack <= 0 && b_authorizeCyclonicAttack)
            {
                f_currentTimeToAuthorizeCyclonicAttack = 0;
                RPCSendJujurandirMakeAction(ACTION_TYPE.ATTACK_CYCLONIC, OrientationIsRight, GetGroundReference(), GetTransformPosition(), v2_fallingTarget, i_punchCount);
                b_authorizeCyclonicAttack = false;
            }
        }
        // The tree timer counts only while no tree is the goal, even during attacks. At zero a
        // tree index is broadcast and b_goToTree is set on every client.
        if (!b_goToTree)
        {
            f_currentTimeToAuthorizeTreeAttack -= GetFrameTime();
            if(f_currentTimeToAuthorizeTreeAttack <= 0)
            {
                f_currentTimeToAuthorizeTreeAttack = 0;
                SelectTree();
                RPCSendJujurandirGoToTree(GetIdFromTree(tree_targetTree));
            }
        }

        // CHECK STATE...
        if (GetPlayerState() != PLAYER_STATE.IDLE && GetPlayerState() != PLAYER_STATE.WALK && GetPlayerState() != PLAYER_STATE.AIMING || AttackInAction) return;
        JujurandirSetup sp = GetCurrentSetup();
        if (sp == null) return;
        List<PlayerController> list_players = null;
        if (stageController_stageController != null) list_players = stageController_stageController.GetPlayers();
        if (list_players == null) return;
        if (list_players.Count < 1) return;

        if(GetPlayerState() == PLAYER_STATE.AIMING)
        {
            // Once aiming time ends, a target is chosen only once, and START_FALLING carries it to
            // every client.
            f_currentAimingTime -= GetFrameTime();
            if(f_currentAimingTime <= 0 && !b_selectedTarget)
            {
                f_currentAimingTime = 0;
                b_selectedTarget = true;
                SelectFallingTarget();
                RPCSendJujurandirMakeAction(ACTION_TYPE.START_FALLING, OrientationIsRight, GetGroundReference(), GetTransformPosition(), v2_fallingTarget, i_punchCount);
            }
        }
        else
        {
            // CHECK AREA STUFF
            bool side = false;
            // Punch check: the first player who is not dead, stunned or recovering, is inside the
            // punch area, and whose vertical gap is within v2_alignMargin.y. side becomes true
            // when that player is to the right.
            bool verification = false;
            if (aabb_areaPunch != null)
            {
                foreach (NormalPlayerController bad in list_players)
                {
                    if (bad == null) continue;
                    if (bad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || bad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || bad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
                        continue;
                    verification = aabb_areaPunch.GetAABB().CheckPointInsideObject(bad.GetGroundReference());
                    if (verification)
                    {
                        Vector2 difPos = bad.GetGroundReference() - GetGroundReference();
                        if (Mathf.Abs(difPos.y) > v2_alignMargin.y)
                        {
                            verification = false;
                            continue;
                        }
                        if (GetGroundReference().x > bad.GetGroundReference().x) side = false;
                        else if (GetGroundReference().x < bad.GetGroundReference().x) side = true;
                        break;
                    }
                }
            }

            // The rod (fish) check runs only after its cooldown, and overwrites side only when it
            // finds a player.
            bool verification2 = false;
            if(f_currentTimeToAuthorizeRodAttack <= 0)
            {
                f_currentTimeToAuthorizeRodAttack = 0;
                if (aabb_areaRod != null)
                {
                    foreach (NormalPlayerController bad in list_players)
                    {
                        if (bad == null) continue;
                        if (bad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || bad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || bad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
                            continue;
                        verification2 = aabb_areaRod.GetAABB().CheckPointInsideObject(bad.GetGroundReference());
                        if (verification2)
                        {
                            if (GetGroundReference().x > bad.GetGroundReference().x) side = false;
                            else if (GetGroundReference().x < bad.GetGroundReference().x) side = true;
                            break;
                        }
                    }
                }
            }

            // The war cry check runs only after its cooldown, so side ends up from the last check
            // that found someone.
            bool verification3 = false;
            if(f_currentTimeToAuthorizeWarCry <= 0)
            {
                f_currentTimeToAuthorizeWarCry = 0;
                if (aabb_areaCyclonic != null)
                {
                    foreach (NormalPlayerController bad in list_players)
                    {
                        if (bad == null) continue;
                        if (bad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || bad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || bad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
                            continue;
                        verification3 = aabb_areaCyclonic.GetAABB().CheckPointInsideObject(bad.GetGroundReference());
                        if (verification3)
                        {
                            if (GetGroundReference().x > bad.GetGroundReference().x) side = false;
                            else if (GetGroundReference().x < bad.GetGroundReference().x) side = true;
                            break;
                        }
                    }
                }
            }

            if (verification || verification2 || verification3)
            {
                ACTION_TYPE action = ACTION_TYPE.NONE;
                // CHECAR OPERACAO ALEATORIA...
                if (verification2)
                {
                    // The rod check has priority over the war cry, which has priority over the
                    // punch. For example, with f_getFishStunChance 0.3 a roll of at most 0.3
                    // throws the stunning fish, about three times in ten.
                    if (Random.Range(0.0f, 1.0f) <= sp.f_getFishStunChance)
                        action = ACTION_TYPE.ATTACK_FISH_STUN;
                    else
                        action = ACTION_TYPE.ATTACK_FISH;
                }
                else if (verification3)
                {
                    action = ACTION_TYPE.CYCLONIC_WAR_CRY;
                }
                else action = ACTION_TYPE.ATTACK_PUNCH;
                if(action != ACTION_TYPE.NONE)
                    RPCSendJujurandirMakeAction(action, side, GetGroundReference(), GetTransformPosition(), v2_fallingTarget, i_punchCount);
            }
        }
    }

    /// <summary>
    /// Forces the sprite to show during specials, returns early when animation updates are stopped,
    /// then updates the animation and layer sorting.
    /// </summary>
    protected override void AnimationProcessor()
    {
        if (GetPlayerAnimation() == null) return;
        if (StageController.SpecialInAction) GetPlayerAnimation().ForceSpriteAnimationExibition();
        if (GetStopedAnimationUpdate()) return;
        GetPlayerAnimation().UpdateAnimation();
        GetPlayerAnimation().MakeLayerSorting();
    }

	/// <summary>
	/// Advances the state when a clip ends. Fish attacks return to IDLE and restart the rod
	/// cooldown. Punches count toward exhaustion. The area attack starts the ground stun and camera
	/// shake and ends tree mode. STUN_INITIAL, RECOVERY, AREA_ATTACK_SUCCESS, DEAD_TIME and
	/// PREPARE_TO_CLIMB each lead to their next state.
	/// </summary>
	protected override void AnimationCompleted( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        JujurandirSetup sp = GetCurrentSetup();
        if (sp == null) return;
        if(AttackInAction)
        {
            if(enum_currentAction == ACTION_TYPE.ATTACK_FISH || enum_currentAction == ACTION_TYPE.ATTACK_FISH_STUN)
            {
                i_punchCount = 0;
                enum_playerState = PLAYER_STATE.IDLE;
                enum_currentAction = ACTION_TYPE.NONE;
                f_currentTimeToAuthorizeRodAttack = sp.f_timeToAuthorizeRodAttack;
            }
            else if(enum_currentAction == ACTION_TYPE.ATTACK_PUNCH)
            {
                i_punchCount++;
                // With i_validPunchs 3, the third finished punch leads to EXHAUSTED for
                // f_exhaustedPunchTime. Earlier punches go back to IDLE.
                if (i_punchCount >= sp.i_validPunchs)
                {
                    enum_playerState = PLAYER_STATE.EXHAUSTED;
                    enum_currentAction = ACTION_TYPE.NONE;
                    i_punchCount = 0;
                    f_currentExhaustedTime = sp.f_exhaustedPunchTime;
                }
                else
                {
                    enum_playerState = PLAYER_STATE.IDLE;
                    enum_currentAction = ACTION_TYPE.NONE;
                }
            }
            else if(enum_currentAction == ACTION_TYPE.ATTACK_AREA)
            {
                // Online, the area attack always takes the success path whether or not a hit was
                // recorded.
                if (b_areaAttackHit || GameState.isOnline)
                {
                    enum_playerState = PLAYER_STATE.AREA_ATTACK_SUCCESS;
                    enum_currentAction = ACTION_TYPE.NONE;
                    f_currentShakeTime = sp.f_shakeTime;
                    b_groundStunActivated = true;
                    if (SHAKE_CAM != null)
                        SHAKE_CAM();
                }
                else
                {
                    enum_playerState = PLAYER_STATE.EXHAUSTED_AREA_ATTACK;
                    enum_currentAction = ACTION_TYPE.NONE;
                    f_currentExhaustedTime = sp.f_exhaustedAreaAttackTime;
                    f_currentShakeTime = sp.f_shakeTime;
                    b_groundStunActivated = true;
                    if (SHAKE_CAM != null)
                        SHAKE_CAM();
                }
                // The tree cooldown restarts and tree mode ends after either landing result, which
                // lets the next climb be scheduled.
                f_currentTimeToAuthorizeTreeAttack = sp.f_timeToAuthorizeAreaAttack;
                b_goToTree = false;
                b_areaAttackHit = false;
            }
            else
            {
                enum_playerState = PLAYER_STATE.IDLE;
                enum_currentAction = ACTION_TYPE.NONE;
            }
            // The stun window closes after every attack, so a late hit cannot use it.
            b_getFishStunAuthorized = false;
            AttackInAction = false;
        }
        else if(GetPlayerState() == PLAYER_STATE.STUN_INITIAL)
        {
            // The looping stun sound uses channel 1, which LifeProcessor stops when recovery
            // begins.
            enum_playerState = PLAYER_STATE.STUN;
            enum_currentAction = ACTION_TYPE.NONE;
            f_currentTimeToRecoveryFromStun = sp.f_timeToRecoveryFromStun;
            PlayAudio(JujurandirAudioBank.BOSS_SFX.STUN, 1, true);
        }
        else if(GetPlayerState() == PLAYER_STATE.RECOVERY)
        {
            // Recovery restarts every cooldown and clears tree mode and punch count, so the boss
            // resumes from a clean state.
            enum_playerState = PLAYER_STATE.IDLE;
            enum_currentAction = ACTION_TYPE.NONE;
            f_currentTimeToAuthorizeTreeAttack = sp.f_timeToAuthorizeAreaAttack;
            f_currentTimeToAuthorizeRodAttack = sp.f_timeToAuthorizeRodAttack;
            f_currentTimeToAuthorizeWarCry = sp.f_timeToAuthorizeCyclonicAttack;
            b_goToTree = false;
            i_punchCount = 0;
        }
        else if(GetPlayerState() == PLAYER_STATE.AREA_ATTACK_SUCCESS)
        {
            enum_playerState = PLAYER_STATE.IDLE;
            enum_currentAction = ACTION_TYPE.NONE;
        }
        else if(GetPlayerState() == PLAYER_STATE.DEAD_TIME)
        {
            DeadFinish();
        }
        else if(GetPlayerState() == PLAYER_STATE.PREPARE_TO_CLIMB)
        {
            // The climb starts after the preparation clip, and the target tree shakes as the boss
            // goes up.
            enum_playerState = PLAYER_STATE.CLIMB;
            enum_currentAction = ACTION_TYPE.NONE;
            tree_targetTree.Shake();
        }
    }

    /// <summary>
    /// Each frame's eventInfo has its spaces removed and is split on "||". For example, "ClipPunch
    /// || AuthorizeStunHit" gives two tokens handled in turn. Tokens that match no branch are
    /// ignored.
    /// </summary>
    protected override void AnimationEventTriggered( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber)
    {
        JujurandirSetup sp = GetCurrentSetup();
        if (sp == null) return;
        tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNumber);
        string[] separator = new string[] { "||" };
        string[] events = frame.eventInfo.Replace(" ", string.Empty).Split(separator, System.StringSplitOptions.None);
        foreach(string eventD in events)
        {
            // One fish is spawned and thrown with the setup's v2_fishForce at every P_BULLET
            // collider of the current sprite.
            if(eventD == "CreateEnergyBall")
            {
                foreach (tk2dSpriteColliderDefinition coll in GetPlayerAnimation().GetSprite().CurrentSprite.customColliders)
                {
                    switch (coll.name) {
                        case "P_BULLET":
                            if (fish_fish != null)
                            {
                                Fish fish = Instantiate<Fish>(fish_fish);
                                Vector3 posi = transform.position + coll.origin;
                                if(!OrientationIsRight)
                                {
                                    // When facing left the x offset is mirrored. With origin x 2
                                    // at position 10, the fish appears at 12 facing right and at 8
                                    // facing left.
                                    posi.x = transform.position.x - coll.origin.x;
                                }
                                fish.ThrownFish(this, posi, sp.v2_fishForce);
                            }
                            break;
                    }
                }
            }
            else if(eventD == "DropFish")
            {
                foreach (tk2dSpriteColliderDefinition coll in GetPlayerAnimation().GetSprite().CurrentSprite.customColliders)
                {
                    switch (coll.name)
                    {
                        case "P_BULLET":
                            if (fish_fish != null)
                            {
                                Fish fish = Instantiate<Fish>(fish_fish);
                                Vector3 posi = transform.position + coll.origin;
                                if (!OrientationIsRight)
                                {
                                    posi.x = transform.position.x - coll.origin.x;
                                }
                                // DropFish uses the same spawn point as the throw but calls
                                // DropFish, which gets no force.
                                fish.DropFish(this, posi);
                            }
                            break;
                    }
                }
            }
            else if(eventD == "AuthorizeStunHit")
                b_getFishStunAuthorized = true;
            else if(eventD == "DisableStunHit")
                b_getFishStunAuthorized = false;
            else if (eventD == "ClipChestBeatingVoice")
                PlayAudio(JujurandirAudioBank.BOSS_SFX.CHEST_BEATING_VOICE, 0, false);
            else if (eventD == "ClipChestBeatingNoVoice")
                PlayAudio(JujurandirAudioBank.BOSS_SFX.CHEST_BEATING_NO_VOICE, 0, false);
            else if (eventD == "ClipFishDamage")
                PlayAudio(JujurandirAudioBank.BOSS_SFX.FISH_DAMAGE, 0, false);
            else if (eventD == "ClipExhausted")
                PlayAudio(JujurandirAudioBank.BOSS_SFX.EXHAUSTED, 0, false);
            else if (eventD == "ClipDeath")
                PlayAudio(JujurandirAudioBank.BOSS_SFX.DEATH, 0, false);
            else if (eventD == "ClipThrownFish")
                PlayAudio(JujurandirAudioBank.BOSS_SFX.THROWN_FISH, 0, false);
            else if (eventD == "ClipNuclearJump")
                PlayAudio(JujurandirAudioBank.BOSS_SFX.NUCLEAR_JUMP, 0, false);
            else if (eventD == "ClipExhaustedJump")
                PlayAudio(JujurandirAudioBank.BOSS_SFX.EXHAUSTED_JUMP, 0, false);
            else if (eventD == "ClipRecovery")
                PlayAudio(JujurandirAudioBank.BOSS_SFX.RECOVERY, 0, false);
            else if (eventD == "ClipPunch")
                PlayAudio(JujurandirAudioBank.BOSS_SFX.PUNCH, 0, false);
            else if (eventD == "ClipGetFish")
                PlayAudio(JujurandirAudioBank.BOSS_SFX.GET_FISH, 0, false);
            else if(eventD == "ClipClimb")
            {
                // The climb sound plays only while in CLIMB, even if the clip carries the event in
                // other states.
                if(GetPlayerState() == PLAYER_STATE.CLIMB)
                    PlayAudio(JujurandirAudioBank.BOSS_SFX.CLIMB, 0, false);
            }
            else if(eventD == "PlayReceiveHit")
            {
                PlayReceiveHitSound();
            }
        }
    }

    /// <summary>
    /// Runs at most once per start flag. It stops attacks, zeroes life and sound, records whether
    /// death came during stun, and enters DEAD_TIME. It ends the wave, kills the stage's enemy
    /// list, raises DEAD_START, and, when owner, tells peers.
    /// </summary>
    protected override void DeadStart()
    {
        if(DeadActionStartCalled)
        {
            return;
        }
        DeadActionStartCalled = true;
        AttackInAction = false;
        f_currentTimeToRecoveryFromStun = 0;
        CurrentLife = 0;
        ClearAllSFX();
        if(GetPlayerState() == PLAYER_STATE.STUN || GetPlayerState() == PLAYER_STATE.STUN_INITIAL || GetPlayerState() == PLAYER_STATE.RECOVERY)
        {
            b_deadWithHat = false;
        }
        else
        {
            b_deadWithHat = true;
        }
        enum_playerState = PLAYER_STATE.DEAD_TIME;
        enum_currentAction = ACTION_TYPE.NONE;
        if (wave_myWave != null) wave_myWave.FinishWave();
        if(stageController_stageController != null)
        {
            // KillPlayer is called on each controller in the stage's enemy list, so spawned adds
            // die with the boss.
            foreach(PlayerController p in stageController_stageController.GetEnemyList())
            {
                p.KillPlayer();
            }
        }
        if (DEAD_START != null) DEAD_START(this, GetGroundReference());

        if (GetPlayerIsOwner()) RPCSendJujurandirDeath(GetGroundReference(), GetTransformPosition());
    }
    /// <summary>
    /// Called when the DEAD_TIME clip completes. It silences audio and raises DEAD once, guarded by
    /// DeadActionFinishCalled.
    /// </summary>
    protected override void DeadFinish()
    {
        if (DeadActionFinishCalled)
        {
            return;
        }
        ClearAllSFX();
        EnableAllSFX(false);
        DeadActionFinishCalled = true;
        if(DEAD != null) DEAD(this, GetGroundReference());
    }

    /// <summary>
    /// Mirrors the three attack areas to the facing side every frame. Colliders are rebuilt only
    /// when the animation frame changes. Each C_BODY or C_HIT sprite collider takes the first free
    /// collider of that type, EX_LAST_POSITION shifts the transform, and colliders left unused are
    /// hidden.
    /// </summary>
    protected override void AdjustCollidersAndPivos()
    {
        JujurandirSetup sp = GetCurrentSetup();
        if(sp != null)
        {
            if(aabb_areaPunch != null)
            {
                if(OrientationIsRight)
                {
                    // A flip happens only when the sign disagrees with facing, so the offset is
                    // inverted once per turn and not every frame.
                    if(aabb_areaPunch.transform.localPosition.x < 0)
                    {
                        Vector3 posi = aabb_areaPunch.transform.localPosition;
                        posi.x = -posi.x;
                        aabb_areaPunch.transform.localPosition = posi;
                    }
                }
                else if(!OrientationIsRight)
                {
                    if(aabb_areaPunch.transform.localPosition.x > 0)
                    {
                        Vector3 posi = aabb_areaPunch.transform.localPosition;
                        posi.x = -posi.x;
                        aabb_areaPunch.transform.localPosition = posi;
                    }
                }
            }
            if(aabb_areaRod != null)
            {
                if(OrientationIsRight)
                {
                    if(aabb_areaRod.transform.localPosition.x < 0)
                    {
                        Vector3 posi = aabb_areaRod.transform.localPosition;
                        posi.x = -posi.x;
                        aabb_areaRod.transform.localPosition = posi;
                    }
                }
                else if(!OrientationIsRight)
                {
                    if(aabb_areaRod.transform.localPosition.x > 0)
                    {
                        Vector3 posi = aabb_areaRod.transform.localPosition;
                        posi.x = -posi.x;
                        aabb_areaRod.transform.localPosition = posi;
                    }
                }
            }
            if(aabb_areaCyclonic != null)
            {
                if(OrientationIsRight)
                {
                    if(aabb_areaCyclonic.transform.localPosition.x < 0)
                    {
                        Vector3 posi = aabb_areaCyclonic.transform.localPosition;
                        posi.x = -posi.x;
                        aabb_areaCyclonic.transform.localPosition = posi;
                    }
                }
                else if(!OrientationIsRight)
                {
                    if(aabb_areaCyclonic.transform.localPosition.x > 0)
                    {
                        Vector3 posi = aabb_areaCyclonic.transform.localPosition;
                        posi.x = -posi.x;
                        aabb_areaCyclonic.transform.localPosition = posi;
                    }
                }
            }
        }
        if (GetPlayerAnimation() == null) return;
        if (GetPlayerAnimation().GetSpriteAnimator() == null) return;
        tk2dSprite spr = GetPlayerAnimation().GetSprite();
        tk2dSpriteAnimator anim = GetPlayerAnimation().GetSpriteAnimator();
        // An index outside the current clip's frames is skipped.
        if (anim.CurrentFrame < 0 || anim.CurrentFrame >= anim.CurrentClip.frames.Length) return;
        // Repeating the work for the same frame would apply EX_LAST_POSITION's shift again, so a
        // frame already processed is skipped.
        if (sprAnimFrame_lastFrame != null && sprAnimFrame_lastFrame == anim.CurrentClip.GetFrame(anim.CurrentFrame))
            return;

        sprAnimFrame_lastFrame = anim.CurrentClip.GetFrame(anim.CurrentFrame);
        foreach (JujurandirColliderInfo info in list_colliders)
        {
            info.DisableCollider();
        }
        // Attacks with b_blinkDamage hide every HIT collider. Matching definitions may still
        // configure them below.
        if(AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations().b_blinkDamage)
        {
            foreach (JujurandirColliderInfo info in list_colliders)
            {
                if (info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT)
                    info.gameObject.SetActive(false);
            }
        }

        Vector3 scale = GetPlayerAnimation().ScaleFactor;
        bool firstOrientationIsRight = GetPlayerAnimation().GetFirstOrientationIsRight();
        foreach (tk2dSpriteColliderDefinition coll in spr.CurrentSprite.customColliders)
        {
            switch (coll.name) {
                case "C_BODY":
                    foreach(JujurandirColliderInfo info in list_colliders)
                    {
                        if(info == null) continue;
                        // Colliders already used are skipped, so several definitions of the same
                        // type fill different colliders.
                        if(info.GetColliderInUse()) continue;
                        if (info.GetColliderType() != PlayerColliderInfo.COLLIDER_TYPE.BODY) continue;
                        info.ConfigureCollider(coll, scale, OrientationIsRight, firstOrientationIsRight);
                        break;
                    }
                    break;
                case "C_HIT":
                    foreach(JujurandirColliderInfo info in list_colliders)
                    {
                        if(info == null) continue;
                        if(info.GetColliderInUse()) continue;
                        if (info.GetColliderType() != PlayerColliderInfo.COLLIDER_TYPE.HIT) continue;
                        info.ConfigureCollider(coll, scale, OrientationIsRight, firstOrientationIsRight);
                        break;
                    }
                    break;
                // The transform moves by the collider origin, with x against facing. Origin (4,1)
                // facing right moves it by (-4,+1).
                case "EX_LAST_POSITION":
                    Vector3 posi = transform.position;
                    posi.y += coll.origin.y;
                    if(OrientationIsRight)
                    {
                        posi.x -= coll.origin.x;
                    }
                    else
                    {
                        posi.x += coll.origin.x;
                    }
                    transform.position = posi;
                    break;
            }
        }
        foreach(JujurandirColliderInfo info in list_colliders)
        {
            if(!info.GetColliderInUse())
            {
                info.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region SPECIAL_CALLS
    /// <summary>
    /// Owner only. It picks any index from 0 to Count-1, because the int Random.Range excludes its
    /// maximum. A null entry keeps the previous tree.
    /// </summary>
    private void SelectTree()
    {
        if (list_targets == null || !GetPlayerIsOwner()) return;
        if (list_targets.Count == 0) return;
        Tree tree = list_targets[Random.Range(0, list_targets.Count)];
        if (tree == null) return;
        tree_targetTree = tree;
    }

    /// <summary>
    /// Returns null for an empty list, for -1, or for an id at or beyond Count.
    /// </summary>
    private Tree GetTreeFromId(int id)
    {
        Tree tree = null;
        if (list_targets == null) return tree;
        if (list_targets.Count == 0 || id == -1 || id >= list_targets.Count) return tree;
        tree = list_targets[id];
        return tree;
    }

    /// <summary>
    /// Returns the first matching index, or -1 when the tree is null or not in the list.
    /// </summary>
    private int GetIdFromTree(Tree spot)
    {
        int id = -1;
        if (spot == null || list_targets == null) return id;
        if (list_targets.Count == 0) return id;
        for (int i = 0; i < list_targets.Count; i++)
        {
            if (list_targets[i] == null) continue;
            if (list_targets[i] == spot)
            {
                id = i;
                break;
            }
        }
        return id;
    }

    /// <summary>
    /// Picks a random player with no state filter. The ground reference moves to that player's
    /// ground point, and the transform x moves with it while the height stays, so the fall comes
    /// straight down on the player.
    /// </summary>
    private void SelectFallingTarget()
    {
        List<PlayerController> list_players = null;
        if (stageController_stageController != null) list_players = stageController_stageController.GetPlayers();
        if (list_players == null) return;
        if (list_players.Count < 1) return;
        PlayerController p = list_players[Random.Range(0, list_players.Count)];
        if (p != null)
        {
            v2_fallingTarget = p.GetGroundReference();
            SetGroundReference(v2_fallingTarget);
            SetTransformPosition(new Vector2(v2_fallingTarget.x, transform.position.y));
        }
    }

    /// <summary>
    /// Plays a bank clip on a channel index. Looping replaces the channel's clip and restarts it.
    /// One-shots use PlayOneShot at the saved SFX volume. A missing source, bank or clip, or a
    /// channel out of range, plays nothing.
    /// </summary>
    public void PlayAudio(JujurandirAudioBank.BOSS_SFX sfx, int channel, bool loop)
    {
        // Audio Setup...
        if (list_sources == null || audioBank_myBank == null || enum_bankId == AudioBank.BANK_ID.NONE) return;
        if (channel >= list_sources.Count) return;
        if (list_sources[channel] == null) return;
        if (!(audioBank_myBank is JujurandirAudioBank)) return;
        JujurandirAudioBank jBank = (JujurandirAudioBank)audioBank_myBank;
        AudioClip clip = jBank.GetAudioClip(sfx);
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
    #endregion

    #region ACCESS_METHODS
    /// <summary>
    /// Looks up difficulty, then life level. It returns null for an unmatched difficulty or level
    /// or an unassigned field, which most callers check before use.
    /// </summary>
    public JujurandirSetup GetCurrentSetup()
    {
        JujurandirSetup currentSetUp = null;
        switch (GameState.currentDifficulty)
        {
            case GameState.Game_Difficulty.IZZY:
                switch (GetCurrentLifeLevel())
                {
                    case PlayerController.LIFE_LEVEL.HIGH:
                        currentSetUp = setup_easyBasic;
                        break;
                    case PlayerController.LIFE_LEVEL.MID:
                        currentSetUp = setup_easyFirstRange;
                        break;
                    case PlayerController.LIFE_LEVEL.LOW:
                        currentSetUp = setup_easySecondRange;
                        break;
                }
                break;
            case GameState.Game_Difficulty.NORMAL:
                switch (GetCurrentLifeLevel())
                {
                    case PlayerController.LIFE_LEVEL.HIGH:
                        currentSetUp = setup_normalBasic;
                        break;
                    case PlayerController.LIFE_LEVEL.MID:
                        currentSetUp = setup_normalFirstRange;
                        break;
                    case PlayerController.LIFE_LEVEL.LOW:
                        currentSetUp = setup_normalSecondRange;
                        break;
                }
                break;
            case GameState.Game_Difficulty.HARD:
                switch (GetCurrentLifeLevel())
                {
                    case PlayerController.LIFE_LEVEL.HIGH:
                        currentSetUp = setup_hardBasic;
                        break;
                    case PlayerController.LIFE_LEVEL.MID:
                        currentSetUp = setup_hardFirstRange;
                        break;
                    case PlayerController.LIFE_LEVEL.LOW:
                        currentSetUp = setup_hardSecondRange;
                        break;
                }
                break;
            case GameState.Game_Difficulty.ELITE:
                switch (GetCurrentLifeLevel())
                {
                    case PlayerController.LIFE_LEVEL.HIGH:
                        currentSetUp = setup_eliteBasic;
                        break;
                    case PlayerController.LIFE_LEVEL.MID:
                        currentSetUp = setup_eliteFirstRange;
                        break;
                    case PlayerController.LIFE_LEVEL.LOW:
                        currentSetUp = setup_eliteSecondRange;
                        break;
                }
                break;
        }
        return currentSetUp;
    }
    public PLAYER_STATE GetPlayerState()
    {
        return enum_playerState;
    }
    public ACTION_TYPE GetActionType()
    {
        return enum_currentAction;
    }
    public BossInput GetJujurandirInput()
    {
        return input_jujurandir;
    }
    public bool GetDeadWithHat()
    {
        return b_deadWithHat;
    }
    /// <summary>
    /// Returns true as soon as any player who is not dead, stunned or recovering has a ground point
    /// inside the area. foreach casts every entry to NormalPlayerController.
    /// </summary>
    public bool CheckPlayersInAABBArea(AABBObject area)
    {
        bool verification = false;
        if (area == null) return verification;
        List<PlayerController> list_players = null;
        if (stageController_stageController != null) list_players = stageController_stageController.GetPlayers();
        if (list_players == null) return verification;
        foreach (NormalPlayerController bad in list_players)
        {
            if (bad == null) continue;
            if (bad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || bad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || bad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
                continue;
            verification = area.CheckPointInsideObject(bad.GetGroundReference());
            if (verification)
            {
                break;
            }
        }
        return verification;
    }
    #endregion

    #region CUSTOM_CALLS
    /// <summary>
    /// Non-owner movement built from snapshots. In tree mode it walks to the tree like the owner
    /// but sends no RPC. Otherwise it holds directions set by SetMoveTarget, stops each one on
    /// arrival or overshoot, and snaps to the owner's position when all have stopped and both sides
    /// stand still.
    /// </summary>
    public void OnlineFakeInput()
    {
        if (GetJujurandirInput() == null) return;
        if (GetJujurandirInput().GetDummyInput() == null) return;
        GetJujurandirInput().ResetAll();
        DummyPlayerInput dummyInput = GetJujurandirInput().GetDummyInput();
        if (dummyInput == null) return;
        if (b_goToTree)
        {
            if (tree_targetTree != null && tree_targetTree.go_target != null)
            {
                Vector2 dif = (Vector2)(tree_targetTree.go_target.transform.position - new Vector3(GetGroundReference().x, GetGroundReference().y, 0));
                bool inPosition = true;
                if (Mathf.Abs(dif.x) > v2_treeMargin.x)
                {
                    if (dif.x > 0)
                    {
                        input_jujurandir.GetDummyInput().RightPressed = true;
                        inPosition = false;
                    }
                    else if (dif.x < 0)
                    {
                        input_jujurandir.GetDummyInput().LeftPressed = true;
                        inPosition = false;
                    }
                }
                if (Mathf.Abs(dif.y) > v2_treeMargin.y)
                {
                    if (dif.y > 0)
                    {
                        input_jujurandir.GetDummyInput().UpPressed = true;
                        inPosition = false;
                    }
                    else if (dif.y < 0)
                    {
                        input_jujurandir.GetDummyInput().DownPressed = true;
                        inPosition = false;
                    }
                }
                if (inPosition)
                {
                    if (GetPlayerState() == PLAYER_STATE.IDLE || GetPlayerState() == PLAYER_STATE.WALK)
                    {
                        enum_playerState = PLAYER_STATE.PREPARE_TO_CLIMB;
                        enum_currentAction = ACTION_TYPE.NONE;
                    }
                }
            }
        }
        else
        {
            Vector2 dif = GetGroundReference() - v2_targetPositionForOnlineMove;
            dif.x = Mathf.Abs(dif.x);
            dif.y = Mathf.Abs(dif.y);

            if(b_downOnlineMoveBlock)
            {
                // Each axis stops when the gap is under the margin or the boss has passed the
                // target, and the ground coordinate is snapped then.
                if(dif.y < f_onlineMoveStopMargin || GetGroundReference().y < v2_targetPositionForOnlineMove.y)
                {
                    b_downOnlineMoveBlock = false;
                    SetYGroundReference(v2_targetPositionForOnlineMove.y);
                }
            }
            if(b_upOnlineMoveBlock)
            {
                if (dif.y < f_onlineMoveStopMargin || GetGroundReference().y > v2_targetPositionForOnlineMove.y)
                {
                    b_upOnlineMoveBlock = false;
                    SetYGroundReference(v2_targetPositionForOnlineMove.y);
                }
            }
            if (b_leftOnlineMoveBlock)
            {
                if (dif.x < f_onlineMoveStopMargin || GetGroundReference().x < v2_targetPositionForOnlineMove.x)
                {
                    b_leftOnlineMoveBlock = false;
                    SetXGroundReference(v2_targetPositionForOnlineMove.x);
                }
            }
            if (b_rightOnlineMoveBlock)
            {
                if (dif.x < f_onlineMoveStopMargin || GetGroundReference().x > v2_targetPositionForOnlineMove.x)
                {
                    b_rightOnlineMoveBlock = false;
                    SetXGroundReference(v2_targetPositionForOnlineMove.x);
                }
            }

            if(!b_downOnlineMoveBlock && !b_upOnlineMoveBlock && !b_leftOnlineMoveBlock && !b_rightOnlineMoveBlock)
            {
                // Snapping is skipped during attacks, the tree sequence and while airborne, and
                // also when the last snapshot shows the owner moving or in the air.
                if (GetPlayerState() != PLAYER_STATE.ATTACK && GetPlayerState() != PLAYER_STATE.FALLING 
                    && GetPlayerState() != PLAYER_STATE.CLIMB && GetPlayerState() != PLAYER_STATE.AIMING 
                    && GetPlayerState() != PLAYER_STATE.PREPARE_TO_CLIMB && !InAir)
                {
                    if (vo_lastVo != null)
                    {
                        if (!vo_lastVo.b_inAir && !vo_lastVo.b_moveInput)
                        {
                            ForceOnlinePositions();
                        }
                    }
                    else
                    {
                        ForceOnlinePositions();
                    }
                }
            }

            // Every frame the flags replace the held directions, so NormalMovimentation walks the
            // copy toward the target.
            dummyInput.DownDown = b_downOnlineMoveBlock;
            dummyInput.UpDown = b_upOnlineMoveBlock;
            dummyInput.LeftDown = b_leftOnlineMoveBlock;
            dummyInput.RightDown = b_rightOnlineMoveBlock;
        }
    }

    /// <summary>
    /// Steers a remote copy. Axes within the margin snap at once. Otherwise a direction is held and
    /// the target is pushed further by ping. With ping 100 and an x gap of 20, the factor is 1.1
    /// and the target moves 2 beyond, 22 away. The y target is then clamped to the limits.
    /// </summary>
    public void SetMoveTarget(Vector2 target, float ping)
    {
        float realTarget = (1000 + ping) / 1000;
        bool xPosiOk = false;
        bool yPosiOk = false;
        if (Mathf.Abs((target - GetGroundReference()).x) < f_onlineMoveStopMargin)
        {
            SetXGroundReference(target.x);
            xPosiOk = true;
        }
        if (Mathf.Abs((target - GetGroundReference()).y) < f_onlineMoveStopMargin)
        {
            SetYGroundReference(target.y);
            yPosiOk = true;
        }

        // If both axes already match, the direction flags are left as they were. Only an idle
        // owner, with ping 0, clears them and snaps positions while grounded.
        if(yPosiOk && xPosiOk)
        {
            if(ping == 0)
            {
                DisableMoveTarget();
                if (!InAir)
                    ForceOnlinePositions();
            }
            return;
        }

        b_leftOnlineMoveBlock = false;
        b_rightOnlineMoveBlock = false;
        if (!xPosiOk)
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
        if (!yPosiOk)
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
        if (b_leftOnlineMoveBlock || b_rightOnlineMoveBlock)
        {
            float realDif = Mathf.Abs(GetGroundReference().x - v2_targetPositionForOnlineMove.x);
            realDif = (realDif * realTarget) - realDif;
            if (b_leftOnlineMoveBlock)
            {
                v2_targetPositionForOnlineMove.x -= realDif;
            }
            else if (b_rightOnlineMoveBlock)
            {
                v2_targetPositionForOnlineMove.x += realDif;
            }
        }
        else
        {
            // With no horizontal travel needed, x snaps and both horizontal flags clear. The
            // vertical branch below does the same.
            SetXGroundReference(v2_targetPositionForOnlineMove.x);
            b_leftOnlineMoveBlock = false;
            b_rightOnlineMoveBlock = false;
        }
        if (b_downOnlineMoveBlock || b_upOnlineMoveBlock)
        {
            float realDif = Mathf.Abs(GetGroundReference().y - v2_targetPositionForOnlineMove.y);
            realDif = (realDif * realTarget) - realDif;
            if (b_downOnlineMoveBlock)
            {
                v2_targetPositionForOnlineMove.y -= realDif;
            }
            else if (b_upOnlineMoveBlock)
            {
                v2_targetPositionForOnlineMove.y += realDif;
            }
        }
        else
        {
            SetYGroundReference(v2_targetPositionForOnlineMove.y);
            b_downOnlineMoveBlock = false;
            b_upOnlineMoveBlock = false;
        }
        v2_targetPositionForOnlineMove.y = Mathf.Clamp(v2_targetPositionForOnlineMove.y, f_lowerLimit, f_upperLimit);
    }

    public void DisableMoveTarget()
    {
        b_leftOnlineMoveBlock = false;
        b_rightOnlineMoveBlock = false;
        b_upOnlineMoveBlock = false;
        b_downOnlineMoveBlock = false;
    }

    /// <summary>
    /// Snaps to the owner's last reported positions, writing only values that differ.
    /// </summary>
    public void ForceOnlinePositions()
    {
        if(GetTransformPosition() != v2_ownerPlayerPosition)
            SetTransformPosition(v2_ownerPlayerPosition);
        if(GetGroundReference() != v2_ownerPlayerGroundReference)
            SetGroundReference(v2_ownerPlayerGroundReference);
    }

    /// <summary>
    /// Reset runs first, so b_moveInput stays false when no input object exists.
    /// </summary>
    public JujurandirVO GetJujurandirVO()
    {
        if (vo_recycleVo == null) vo_recycleVo = new JujurandirVO();
        vo_recycleVo.Reset();
        vo_recycleVo.i_playerState = (int)GetPlayerState();
        vo_recycleVo.i_currentAction = (int)enum_currentAction;
        vo_recycleVo.f_currentLife = CurrentLife;
        vo_recycleVo.f_currentTimeToRecoveryFromStun = f_currentTimeToRecoveryFromStun;
        vo_recycleVo.f_currentTimeToAuthorizeWarCry = f_currentTimeToAuthorizeWarCry;
        vo_recycleVo.f_currentTimeToAuthorizeRodAttack = f_currentTimeToAuthorizeRodAttack;
        vo_recycleVo.f_currentTimeToAuthorizeTreeAttack = f_currentTimeToAuthorizeTreeAttack;
        vo_recycleVo.f_currentAimingTime = f_currentAimingTime;
        vo_recycleVo.f_currentExhaustedTime = f_currentExhaustedTime;
        vo_recycleVo.b_cyclonicOrientationIsRight = b_cyclonicOrientationIsRight;
        vo_recycleVo.b_walkBack = InWalkBack;
        vo_recycleVo.b_right = OrientationIsRight;
        vo_recycleVo.b_inAir = InAir;
        if (GetJujurandirInput() != null)
        {
            // Any held direction counts as moving. Receivers then keep ping compensation and do
            // not snap.
            vo_recycleVo.b_moveInput = GetJujurandirInput().LeftDown || GetJujurandirInput().RightDown || GetJujurandirInput().UpDown || GetJujurandirInput().DownDown;
        }
        vo_recycleVo.v2_position = GetTransformPosition();
        vo_recycleVo.v2_currentSpeed = GetCurrentSpeed();
        vo_recycleVo.v2_groundReference = GetGroundReference();
        return vo_recycleVo;
    }
    /// <summary>
    /// Applies an owner snapshot. Both grounded, outside the tree sequence, spin and death, a
    /// ground gap over 70 snaps, so 80 snaps and 50 walks. Otherwise SetMoveTarget steers. Remote
    /// exhaustion or stun is forced if missing here. Life and cooldowns are copied, while the stun
    /// and exhaustion timers only rise.
    /// </summary>
    public void FillFromJujurandirVO(JujurandirVO vo)
    {
        if (vo == null) return;
        vo_lastVo = vo;
        v2_ownerPlayerPosition = vo.v2_position;
        v2_ownerPlayerGroundReference = vo.v2_groundReference;
        PLAYER_STATE remote_playerState = (PLAYER_STATE)vo.i_playerState;
        ACTION_TYPE remote_currentAction = (ACTION_TYPE)vo.i_currentAction;
        bool forcedPosition = false;
        if (GetPlayerState() != PLAYER_STATE.CLIMB && GetPlayerState() != PLAYER_STATE.FALLING && GetPlayerState() != PLAYER_STATE.PREPARE_TO_CLIMB && GetPlayerState() != PLAYER_STATE.AIMING
            && GetPlayerState() != PLAYER_STATE.DEAD_TIME && enum_currentAction != ACTION_TYPE.ATTACK_CYCLONIC && !InAir && !vo.b_inAir)
        {
            if ((GetGroundReference() - vo.v2_groundReference).magnitude > 70f)
            {
                ForceOnlinePositions();
                forcedPosition = true;
            }
        }
        if(!forcedPosition && GetPlayerState() != PLAYER_STATE.DEAD_TIME)
        {
            float ping = PhotonNetwork.GetPing();
            // An idle owner sends ping 0, so the target is not extended and SetMoveTarget may stop
            // and snap.
            if (!vo.b_moveInput)
                ping = 0;
            SetMoveTarget(vo.v2_groundReference, ping);
        }
        // Facing follows the owner only outside tree mode and attacks, where this client sets its
        // own.
        if (!b_goToTree && !AttackInAction)
        {
            ForceOrientation(vo.b_right);
        }
        if (remote_playerState == PLAYER_STATE.EXHAUSTED && GetPlayerState() != PLAYER_STATE.EXHAUSTED)
        {
            // FORCE EXHAUSTED...
            enum_playerState = PLAYER_STATE.EXHAUSTED;
            enum_currentAction = remote_currentAction;
            AttackInAction = false;
            ClearActionsForExecutions();
            ForceOnlinePositions();
        }
        else if (remote_playerState == PLAYER_STATE.EXHAUSTED_AREA_ATTACK && GetPlayerState() != PLAYER_STATE.EXHAUSTED_AREA_ATTACK)
        {
            // FORCE EXHAUSTED AREA ATTACK...
            enum_playerState = PLAYER_STATE.EXHAUSTED_AREA_ATTACK;
            enum_currentAction = remote_currentAction;
            AttackInAction = false;
            ClearActionsForExecutions();
            ForceOnlinePositions();
        }
        else if (remote_playerState == PLAYER_STATE.STUN && GetPlayerState() != PLAYER_STATE.STUN && GetPlayerState() != PLAYER_STATE.STUN_INITIAL)
        {
            // FORCE STUN...
            enum_playerState = PLAYER_STATE.STUN;
            enum_currentAction = remote_currentAction;
            AttackInAction = false;
            ClearActionsForExecutions();
            ForceOnlinePositions();
        }
        CurrentLife = vo.f_currentLife;
        // Taking the larger value keeps a snapshot from shortening a local stun or exhaustion that
        // was just restarted.
        if(vo.f_currentTimeToRecoveryFromStun > f_currentTimeToRecoveryFromStun)
            f_currentTimeToRecoveryFromStun = vo.f_currentTimeToRecoveryFromStun;
        f_currentTimeToAuthorizeWarCry = vo.f_currentTimeToAuthorizeWarCry;
        f_currentTimeToAuthorizeRodAttack = vo.f_currentTimeToAuthorizeRodAttack;
        f_currentTimeToAuthorizeTreeAttack = vo.f_currentTimeToAuthorizeTreeAttack;
        f_currentAimingTime = vo.f_currentAimingTime;
        if(vo.f_currentExhaustedTime > f_currentExhaustedTime)
            f_currentExhaustedTime = vo.f_currentExhaustedTime;
        InWalkBack = vo.b_walkBack;
    }
    #endregion

    #region SPECIAL_ROUTINES
    /// <summary>
    /// START_FALLING moves the boss above the stored target and enters FALLING. The war cry arms
    /// the cyclonic attack after the setup delay, or 0.5 without a setup. The five attack types go
    /// to MakeAttack.
    /// </summary>
    private void MakeAction(ACTION_TYPE action, bool side)
    {
        switch (action)
        {
            case ACTION_TYPE.START_FALLING:
                SetGroundReference(v2_fallingTarget);
                SetTransformPosition(new Vector2(v2_fallingTarget.x, transform.position.y));
                enum_playerState = PLAYER_STATE.FALLING;
                enum_currentAction = ACTION_TYPE.NONE;
                break;
            case ACTION_TYPE.CYCLONIC_WAR_CRY:
                enum_playerState = PLAYER_STATE.CYCLONIC_WAR_CRY;
                enum_currentAction = ACTION_TYPE.NONE;
                JujurandirSetup sp = GetCurrentSetup();
                b_authorizeCyclonicAttack = true;
                if (sp != null)
                {
                    f_currentTimeToAuthorizeCyclonicAttack = sp.f_timeToAuthorizeCyclonicAttack;
                }
                else
                {
                    f_currentTimeToAuthorizeCyclonicAttack = 0.5f;
                }
                break;
            case ACTION_TYPE.ATTACK_PUNCH:
            case ACTION_TYPE.ATTACK_CYCLONIC:
            case ACTION_TYPE.ATTACK_FISH:
            case ACTION_TYPE.ATTACK_FISH_STUN:
            case ACTION_TYPE.ATTACK_AREA:
                MakeAttack(action, side);
                break;
        }
    }
    /// <summary>
    /// Starts an attack only from IDLE, WALK, FALLING (the landing attack) or CYCLONIC_WAR_CRY (the
    /// following spin), and never while another runs. Action and facing are set before the setup
    /// and attack checks. The ATTACK state and AttackInAction are set only once an attack with
    /// configurations is found.
    /// </summary>
    private void MakeAttack(ACTION_TYPE action, bool side)
    {
        if (
            (GetPlayerState() != PLAYER_STATE.IDLE && GetPlayerState() != PLAYER_STATE.WALK && GetPlayerState() != PLAYER_STATE.FALLING && GetPlayerState() != PLAYER_STATE.CYCLONIC_WAR_CRY) 
            || AttackInAction || action == ACTION_TYPE.NONE
            ) return;
        enum_currentAction = action;
        OrientationIsRight = side;
        AttackInfo currAttack = null;
        JujurandirSetup sp = GetCurrentSetup();
        if (sp == null) return;
        if (GetActionType() == ACTION_TYPE.ATTACK_AREA)
        {
            currAttack = attackInfo_areaAttack;
            b_areaAttackHit = false;
        }
        else if (GetActionType() == ACTION_TYPE.ATTACK_PUNCH)
        {
            currAttack = attackInfo_punch;
        }
        else if (GetActionType() == ACTION_TYPE.ATTACK_CYCLONIC)
        {
            currAttack = attackInfo_cyclonic;
            // The spin lasts f_cyclonicTime and starts at the setup velocity, with x negated when
            // facing left.
            f_currentCyclonicTime = sp.f_cyclonicTime;
            v2_initialCyclonicVelocity = sp.v2_cyclonicVelocity;
            if (!OrientationIsRight)
                v2_initialCyclonicVelocity.x = -v2_initialCyclonicVelocity.x;
            v2_currentCyclonicVelocity = v2_initialCyclonicVelocity;
        }
        else if (GetActionType() == ACTION_TYPE.ATTACK_FISH)
        {
            currAttack = attackInfo_throw;
        }
        else if (GetActionType() == ACTION_TYPE.ATTACK_FISH_STUN)
        {
            currAttack = attackInfo_throwStun;
        }
        else return;
        if (currAttack != null)
            currAttack.ResetLevel();
        else return;
        if (currAttack.GetAttackConfigurations() == null) return;
        AttackInAction = true;
        if (GetPlayerAnimation() != null && !string.IsNullOrEmpty(currAttack.GetAttackConfigurations().str_animation))
            GetPlayerAnimation().PlayAnimation(currAttack.GetAttackConfigurations().str_animation, false, false);

        attackInfo_currentAttack = currAttack;
        enum_playerState = PLAYER_STATE.ATTACK;
    }
    public override void MasterChange(PhotonPlayer newMasterClient)
    {
        if (PhotonNetwork.player.ID == newMasterClient.ID && !GetPlayerIsOwner()) return;
    }

    protected override void ChangeOwner()
    {
        if (!GetPlayerIsOwner()) return;
    }
    /// <summary>
    /// Online, an owner hands the Photon view to the first non-null other player, if any.
    /// </summary>
    public override void TransferOwnership()
    {
        if (!GameState.isOnline || GetPhotonView() == null || !GetPlayerIsOwner()) return;
        PhotonPlayer[] otherPlayers = PhotonNetwork.otherPlayers;
        if (otherPlayers == null) return;
        PhotonPlayer target = null;
        foreach (PhotonPlayer player in otherPlayers)
        {
            if (player != null)
            {
                target = player;
                break;
            }
        }
        if (target != null)
        {
            GetPhotonView().TransferOwnership(target);
        }
    }

    /// <summary>
    /// Sent to Others because the owner has already started locally.
    /// </summary>
    public void RPCSendJujurandirTurnOn()
    {
        if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner()) return;
        GetPhotonView().RPC("RPCJujurandirTurnOn", PhotonTargets.Others);
    }
    [PunRPC]
    public void RPCJujurandirTurnOn()
    {
        b_turnOn = true;
    }

    public void RPCSendJujurandirDeath(Vector2 groundPosition, Vector2 transPosition)
    {
        if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner()) return;
        GetPhotonView().RPC("RPCJujurandirDeath", PhotonTargets.Others, groundPosition, transPosition);
    }
    /// <summary>
    /// Snaps to the owner's final positions, then runs DeadStart, whose guard ignores repeats.
    /// Non-owners do not send it on.
    /// </summary>
    [PunRPC]
    public void RPCJujurandirDeath(Vector2 groundPosition, Vector2 transPosition)
    {
        SetGroundReference(groundPosition);
        SetTransformPosition(transPosition);
        DeadStart();
    }

    /// <summary>
    /// Offline, the action runs directly. Online, only the owner sends it AllViaServer, so the
    /// owner also runs it through the RPC, in the order the server relays to every client.
    /// </summary>
    public void RPCSendJujurandirMakeAction(ACTION_TYPE action, bool orientation, Vector2 groundPosition, Vector2 transPosition, Vector2 target, int punchCount)
    {
        if (DeadActionStartCalled || DeadActionFinishCalled) return;
        if (!GameState.isOnline)
        {
            MakeAction(action, orientation);
            return;
        }
        if (GetPhotonView() == null || PhotonNetwork.room == null || !GetPlayerIsOwner()) return;
        GetPhotonView().RPC("RPCJujurandirMakeAction", PhotonTargets.AllViaServer, (int)action, orientation, groundPosition, transPosition, target, punchCount);
    }
    [PunRPC]
    public void RPCJujurandirMakeAction(int action, bool orientation, Vector2 groundPosition, Vector2 transPosition, Vector2 target, int punchCount)
    {
        // An action that arrives while another attack runs, or after death started, is dropped on
        // that client.
        if (DeadActionStartCalled || DeadActionFinishCalled || AttackInAction)
        {
            return;
        }
        ACTION_TYPE act = (ACTION_TYPE)action;
        // The falling target and punch count come from the sender so every client uses the same
        // values.
        if (act == ACTION_TYPE.START_FALLING)
        {
            v2_fallingTarget = target;
        }
        else if (act == ACTION_TYPE.ATTACK_PUNCH)
        {
            i_punchCount = punchCount;
        }
        MakeAction(act, orientation);
    }

    /// <summary>
    /// Offline, the target tree is set directly. Online, it goes to every client, the owner
    /// included, by index.
    /// </summary>
    public void RPCSendJujurandirGoToTree(int tree)
    {
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }
        if (!GameState.isOnline)
        {
            b_goToTree = true;
            tree_targetTree = GetTreeFromId(tree);
            return;
        }
        if (GetPhotonView() == null || PhotonNetwork.room == null || !GetPlayerIsOwner()) return;
        GetPhotonView().RPC("RPCJujurandirGoToTree", PhotonTargets.AllViaServer, tree);
    }
    [PunRPC]
    public void RPCJujurandirGoToTree(int tree)
    {
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }
        b_goToTree = true;
        tree_targetTree = GetTreeFromId(tree);
    }

    /// <summary>
    /// Sent to Others because InputProcessor already set PREPARE_TO_CLIMB on the owner.
    /// </summary>
    public void RPCSendJujurandirClimb(int tree, Vector2 groundPosition, Vector2 transPosition)
    {
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }
        if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner()) return;
        GetPhotonView().RPC("RPCJujurandirClimb", PhotonTargets.Others, tree, groundPosition, transPosition);
    }
    [PunRPC]
    public void RPCJujurandirClimb(int tree, Vector2 groundPosition, Vector2 transPosition)
    {
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }
        // A climb request is ignored when the boss is already in the tree sequence.
        if (GetPlayerState() == PLAYER_STATE.CLIMB || GetPlayerState() == PLAYER_STATE.PREPARE_TO_CLIMB || GetPlayerState() == PLAYER_STATE.AIMING || GetPlayerState() == PLAYER_STATE.FALLING)
        {
            return;
        }
        // Snaps to the owner's positions and enters PREPARE_TO_CLIMB, ending any attack in
        // progress.
        SetGroundReference(groundPosition);
        SetTransformPosition(transPosition);
        enum_playerState = PLAYER_STATE.PREPARE_TO_CLIMB;
        enum_currentAction = ACTION_TYPE.NONE;
        AttackInAction = false;
        if (i_treeIndex != tree || tree_targetTree == null)
        {
            tree_targetTree = GetTreeFromId(tree);
        }
    }

    /// <summary>
    /// Sends on when the hitter is owned here. Without a hitter, an enemy boss or an owned one
    /// sends. The hitter is sent as its view ID, or -1 when there is none.
    /// </summary>
    public void RPCSendJujurandirReceiveHit(PlayerController badPlayer, AttackInfo receiveHit, Vector3 damageOrigin, float life, float stun, bool forceHitSuccess, bool stunHit, Vector2 hitSparkPosi)
    {
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }
        if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null) return;
        AttackConfigurations config = receiveHit.GetAttackConfigurations();
        bool sendRPC = PlayerIsEnemy() || (!PlayerIsEnemy() && GetPlayerIsOwner());
        int badPlayerId = -1;
        if (badPlayer != null)
        {
            sendRPC = badPlayer.GetPlayerIsOwner();
            if (badPlayer.GetPhotonView() != null)
                badPlayerId = badPlayer.GetPhotonView().viewID;
        }
        if (sendRPC)
        {
            GetPhotonView().RPC("RPCJujurandirReceiveHit", PhotonTargets.Others, GetGroundReference(), transform.position, life, stun, badPlayerId, damageOrigin, OrientationIsRight, forceHitSuccess, stunHit, config, hitSparkPosi);
        }
    }
    /// <summary>
    /// Applies a hit reported by a peer. Life is only lowered and stun is copied. The hitter is
    /// found by view ID and a one-configuration AttackInfo is rebuilt. ReceiveHit then runs with
    /// blockRPC true, so nothing is sent back. The spark is replayed at the sender's position, and
    /// the hitter confirms the hit without sound.
    /// </summary>
    [PunRPC]
    public void RPCJujurandirReceiveHit(Vector2 myGroundPosition, Vector3 myTransformPosition, float currentLife, float currentStun, int badPlayerId, Vector3 damageOrigin, bool myOrientation, bool forceHitSuccess, bool stunHit, AttackConfigurations config, Vector2 hitSparkPosi)
    {
        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return;
        }
        if (GetStageController() == null) return;
        if (config == null) return;
        if (currentLife < CurrentLife)
            CurrentLife = currentLife;
        CurrentStun = currentStun;
        PlayerController p = GetStageController().GetControllerByViewID(badPlayerId);
        AttackInfo receive = new AttackInfo();
        receive.list_configurations = new List<AttackConfigurations>();
        receive.list_configurations.Add(config);
        // A reported stun is passed on through b_forceStun, which the ReceiveHit call below uses
        // and clears.
        if (stunHit)
        {
            b_forceStun = true;
        }
        ReceiveHit(null, null, p, receive, damageOrigin, forceHitSuccess, true);
        ShowHitSparkFake(hitSparkPosi, p, receive);
        if (p != null)
        {
            p.ConfirmHit(null, null, this, false);
            p.PlayConfirmHitSound(receive);
        }
    }
    #endregion

}
