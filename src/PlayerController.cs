using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of every fighter: the playable characters and the enemies (NormalPlayerController), the
/// bosses and their helpers. It keeps life, stun and special, the hit reception and confirmation
/// rules, the grab links, the ownership through the PhotonView, the sounds through the AudioBank,
/// the hit sparks, the action queue used online and the events the HUD and the stage listen to.
/// Each subclass runs its own processors from its own LateUpdate; the ones declared here are the
/// defaults for a character that does not replace them.
/// </summary>
public class PlayerController : DynamicObject
{
    #region ENUMS

    /// <summary>
    /// Life band; bosses pick their setup by it and the HUDs colour the bar by it.
    /// </summary>
    public enum LIFE_LEVEL
    {
        HIGH,
        MID,
        LOW
    }

    /// <summary>
    /// Pose of a captured fighter, set by the grabber's animation events.
    /// </summary>
    public enum CAPTURED_STATE
    {
        NORMAL,
        HORIZONTAL,
        VERTICAL,
        NEUTRAL
    }

    #endregion

    #region EVENTS

    // Plain delegate fields, not events: the subclasses raise them themselves.
    public System.Action<PlayerController, Vector2> DEAD;
    public System.Action<PlayerController, Vector2> DEAD_START;
    /// <summary>
    /// (victim, attacker); the attacker can be null.
    /// </summary>
    public System.Action<PlayerController, PlayerController> RECEIVE_HIT;
    /// <summary>
    /// (attacker, victim); the victim is null for containers.
    /// </summary>
    public System.Action<PlayerController, PlayerController> CONFIRM_HIT;
    public System.Action<PlayerController, AttackInfo, bool> HIT_ALL_ENEMIES;
    public System.Action<PlayerController, AttackInfo, bool> HIT_ALL_BOSSES;
    public System.Action<PlayerController, AttackInfo, bool> HIT_ALL_PLAYERS;
    public System.Action<int> POINTS;
    public System.Action SHAKE_CAM;
    /// <summary>
    /// (fighter, animation name, special attack) when a screen special starts.
    /// </summary>
    public System.Action<PlayerController, string, AttackInfo> StartSpecialAction;
    public System.Action<PlayerController> EndSpecialAction;

    #endregion

    #region VARIABLES

    [Header("Fighter")]
    public bool                             b_isEnemy = false;
    public bool                             b_friendlyFire = false;
    public bool                             b_initialOrientationIsRight = true;
    public float                            f_maxLife = 100f;
    public float                            f_maxSpecial = 100f;
    public float                            f_maxStun = 100f;
    /// <summary>
    /// Points the killer of this fighter gets.
    /// </summary>
    public int                              i_deahtPoints = 100;
    public PlayerAnimation                  animation_playerAnimation = null;
    public StageController                  stageController_stageController = null;

    /// <summary>
    /// Shortest wait between two actions replayed from the queue.
    /// </summary>
    [Header("Actions")]
    public float                            f_minTimeToExecuteAction = 0.075f;
    /// <summary>
    /// Level time of the last action started.
    /// </summary>
    public float                            f_timeBetweenActions = 0f;

    [Header("Audio")]
    public AudioBank.BANK_ID                enum_bankId = AudioBank.BANK_ID.NONE;
    public AudioBank                        audioBank_myBank = null;
    /// <summary>
    /// Channels: 0 hits and effects, 1 voice.
    /// </summary>
    public List<AudioSource>                list_sources = new List<AudioSource>();
    public List<float>                      list_sources_volumes = new List<float>();

    [Header("Colliders And Effects")]
    public List<PlayerColliderInfo>         list_colliders = new List<PlayerColliderInfo>();
    public List<tk2dSpriteAnimator>         list_hitSparks = new List<tk2dSpriteAnimator>();
    public List<EnergyBall>                 list_energyBalls = new List<EnergyBall>();

    [Header("Grab")]
    public GameObject                       go_grabPivo = null;
    public GameObject                       go_capturedPivo = null;
    public tk2dSpriteCollectionData         collectionData_playerSprites = null;
    public string                           str_grabPositionSpriteNameInCollection = "";
    public string                           str_capturedPositionSpriteNameInCollection = "";

    protected AttackInfo                    attackInfo_currentAttack = null;
    protected PhotonView                    pv_photonView = null;
    protected tk2dSpriteAnimationFrame      sprAnimFrame_lastFrame = null;
    protected PlayerController              controller_playerCapturedByMe = null;
    protected PlayerController              controller_playerWhoCapturedMe = null;

    private Enemy                           enemy_myConfig = null;

    private float                           f_currentLife;
    private float                           f_currentStun;
    private float                           f_currentSpecial;
    private float                           f_currentJumpPower;

    private bool                            b_attackInAction;
    private bool                            b_inWalkBack;
    private bool                            b_deadActionStartCalled;
    private bool                            b_deadActionFinishCalled;
    private bool                            b_hitConfirmation;
    private bool                            b_reciveDamageInThisFrame;
    private bool                            b_photonViewIsMine;

    private LIFE_LEVEL                      enum_lifeLevel = LIFE_LEVEL.HIGH;
    private CAPTURED_STATE                  enum_capturedState = CAPTURED_STATE.NORMAL;
    private bool                            b_thrown;

    private bool                            b_stopedUpdateProcessor;
    private bool                            b_stopedAnimationUpdate;
    private bool                            b_stopedMovimentationProcessor;
    private bool                            b_stopedAttackProcessor;

    private bool                            b_inAction;
    private bool                            b_enableMakeActions;
    private List<ActionStruct>              list_actionsForExecution = new List<ActionStruct>();
    private List<ActionStruct>              list_generatedActions = new List<ActionStruct>();

    private Vector2                         v2_groundPositionInLastFrame;
    private bool                            b_groundPositionInLastFrameSet;
    private StageController                 stageController_shakeCamRegistered = null;

    private const float                     C_f_highLifeProportion = 0.5f;
    private const float                     C_f_midLifeProportion = 0.2f;
    private const int                       C_i_hitSparkSortingBonus = 5;

    #endregion

    #region STATE PROPERTIES

    public float CurrentLife
    {
        get { return f_currentLife; }
        set { f_currentLife = value; }
    }

    public float CurrentStun
    {
        get { return f_currentStun; }
        set { f_currentStun = value; }
    }

    public float CurrentSpecial
    {
        get { return f_currentSpecial; }
        set { f_currentSpecial = value; }
    }

    /// <summary>
    /// Upward power left in the current jump; 0 once the fighter is falling.
    /// </summary>
    public float CurrentJumpPower
    {
        get { return f_currentJumpPower; }
        set { f_currentJumpPower = value; }
    }

    public bool AttackInAction
    {
        get { return b_attackInAction; }
        set { b_attackInAction = value; }
    }

    /// <summary>
    /// Set by the AI while it walks away from its target without turning.
    /// </summary>
    public bool InWalkBack
    {
        get { return b_inWalkBack; }
        set { b_inWalkBack = value; }
    }

    public bool DeadActionStartCalled
    {
        get { return b_deadActionStartCalled; }
        set { b_deadActionStartCalled = value; }
    }

    public bool DeadActionFinishCalled
    {
        get { return b_deadActionFinishCalled; }
        set { b_deadActionFinishCalled = value; }
    }

    /// <summary>
    /// A hit of this fighter landed this frame; cleared at the start of each frame.
    /// </summary>
    public bool HitConfirmation
    {
        get { return b_hitConfirmation; }
        set { b_hitConfirmation = value; }
    }

    /// <summary>
    /// This fighter took a hit this frame; cleared at the start of each frame.
    /// </summary>
    public bool ReciveDamageInThisFrame
    {
        get { return b_reciveDamageInThisFrame; }
        set { b_reciveDamageInThisFrame = value; }
    }

    /// <summary>
    /// Ownership seen last frame; the bosses compare it with GetPlayerIsOwner to call ChangeOwner.
    /// </summary>
    public bool PhotonViewIsMine
    {
        get { return b_photonViewIsMine; }
        set { b_photonViewIsMine = value; }
    }

    /// <summary>
    /// The AI config of an enemy, found on the same object.
    /// </summary>
    public Enemy enemy_config
    {
        get
        {
            if (enemy_myConfig == null)
            {
                enemy_myConfig = GetComponent<Enemy>();
            }
            return enemy_myConfig;
        }
        set { enemy_myConfig = value; }
    }

    #endregion

    #region LIFE, STUN AND SPECIAL

    public float GetMaxLife()
    {
        return f_maxLife;
    }

    public float GetMaxSpecial()
    {
        return f_maxSpecial;
    }

    public float GetMaxStun()
    {
        return f_maxStun;
    }

    public LIFE_LEVEL GetCurrentLifeLevel()
    {
        return enum_lifeLevel;
    }

    public void SetLifeLevel(LIFE_LEVEL level)
    {
        enum_lifeLevel = level;
    }

    /// <summary>
    /// Life only reaches 0 here; LifeProcessor starts the death on the owner.
    /// </summary>
    public virtual void KillPlayer()
    {
        CurrentLife = 0;
    }

    /// <summary>
    /// Default: the owner starts the death once life is gone, and the life band follows the share
    /// of life left (above half HIGH, above a fifth MID, else LOW).
    /// </summary>
    protected virtual void LifeProcessor()
    {
        if (CurrentLife <= 0 && GetPlayerIsOwner() && !DeadActionStartCalled)
        {
            DeadStart();
        }

        if (GetMaxLife() <= 0)
        {
            SetLifeLevel(LIFE_LEVEL.LOW);
            return;
        }

        float proportion = CurrentLife / GetMaxLife();
        if (proportion > C_f_highLifeProportion)
        {
            SetLifeLevel(LIFE_LEVEL.HIGH);
        }
        else if (proportion > C_f_midLifeProportion)
        {
            SetLifeLevel(LIFE_LEVEL.MID);
        }
        else
        {
            SetLifeLevel(LIFE_LEVEL.LOW);
        }
    }

    /// <summary>
    /// Runs once: stops the attack, releases any grab and raises DEAD_START.
    /// </summary>
    protected virtual void DeadStart()
    {
        if (DeadActionStartCalled)
        {
            return;
        }

        DeadActionStartCalled = true;
        CurrentLife = 0;
        CurrentStun = 0;
        AttackInAction = false;
        BreakGrab(true, true);

        if (DEAD_START != null)
        {
            DEAD_START(this, GetGroundReference());
        }
    }

    /// <summary>
    /// Runs once: silences the fighter and raises DEAD.
    /// </summary>
    protected virtual void DeadFinish()
    {
        if (DeadActionFinishCalled)
        {
            return;
        }

        DeadActionFinishCalled = true;
        ClearAllSFX();

        if (DEAD != null)
        {
            DEAD(this, GetGroundReference());
        }
    }

    #endregion

    #region HIT

    public AttackInfo GetLastAttackInfo()
    {
        return attackInfo_currentAttack;
    }

    public bool PlayerIsEnemy()
    {
        return b_isEnemy;
    }

    public bool GetFriendlyFireOn()
    {
        return b_friendlyFire;
    }

    public void SetFriendlyFireOn(bool on)
    {
        b_friendlyFire = on;
    }

    /// <summary>
    /// Compares only the vertical gap between this ground reference and the point. The bounds are
    /// exclusive unless includeLimits is set. Example: ground y 10, point y 15, lane -11..9 gives
    /// -5, inside.
    /// </summary>
    public bool CheckObjectInLane(Vector2 objectPosition, float min, float max, bool includeLimits = false)
    {
        float distance = GetGroundReference().y - objectPosition.y;

        if (includeLimits)
        {
            return distance >= min && distance <= max;
        }
        return distance > min && distance < max;
    }

    /// <summary>
    /// Whether an attack of the other side can land on this fighter: the attacker must be in the
    /// lane (-11..9 unless the attack sets its own), this fighter not dying and not already hit by
    /// this multi-hit, the sides opposed or friendly fire on; then the height rule and the armour
    /// of this fighter's own attack can still cancel it.
    /// </summary>
    public virtual bool GenericHitConfirmation(AttackInfo attackInfo, bool friendlyFire, bool isEnemy, Vector2 otherGroundReference)
    {
        float lowerLane = PlayerColliderInfo.C_f_contactLowerLane;
        float upperLane = PlayerColliderInfo.C_f_contactUpperLane;
        bool ignoreMultiHit = false;

        if (attackInfo != null)
        {
            ignoreMultiHit = attackInfo.GetIgnoreDamageForMultiHit(this);

            if (attackInfo.GetAttackConfigurations() != null && attackInfo.GetAttackConfigurations().b_enableCustomLane)
            {
                lowerLane = attackInfo.GetAttackConfigurations().f_lowerLane;
                upperLane = attackInfo.GetAttackConfigurations().f_upperLane;
            }
        }

        if (!CheckObjectInLane(otherGroundReference, lowerLane, upperLane) || ignoreMultiHit
            || DeadActionStartCalled || DeadActionFinishCalled)
        {
            return false;
        }

        bool validHit = friendlyFire || (PlayerIsEnemy() && !isEnemy) || (!PlayerIsEnemy() && isEnemy);

        if (validHit && attackInfo != null && attackInfo.GetAttackConfigurations() != null)
        {
            AttackConfigurations config = attackInfo.GetAttackConfigurations();

            // A positive height misses a fighter in the air higher than it; a negative one only
            // hits a fighter at least that high.
            if (config.b_heightDamage)
            {
                float height = Mathf.Abs(GetTransformPosition().y - GetGroundReference().y);

                if (config.f_height >= 0 && InAir && height > config.f_height)
                {
                    validHit = false;
                }
                else if (config.f_height < 0 && height < Mathf.Abs(config.f_height))
                {
                    validHit = false;
                }
            }

            if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations() != null
                && config.i_attack < GetLastAttackInfo().GetAttackConfigurations().i_defense)
            {
                validHit = false;
            }
        }

        return validHit;
    }

    /// <summary>
    /// Default hit reception: shows the spark, turns to the damage origin, raises RECEIVE_HIT,
    /// plays the hurt sound, takes the damage on the owner and the stun, and starts the death when
    /// life is gone. A second hit in the same frame is refused unless forced. blockRPC marks a hit
    /// replayed from the network; the base sends nothing itself.
    /// </summary>
    public virtual bool ReceiveHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController hitMe, AttackInfo receivedAttackInfo, Vector3 damageOrigin = default(Vector3), bool forceHitSuccess = false, bool blockRPC = false)
    {
        if (receivedAttackInfo == null || receivedAttackInfo.GetAttackConfigurations() == null)
        {
            return false;
        }

        if (DeadActionStartCalled || DeadActionFinishCalled)
        {
            return false;
        }

        if (ReciveDamageInThisFrame && !forceHitSuccess)
        {
            return false;
        }

        AttackConfigurations config = receivedAttackInfo.GetAttackConfigurations();

        tk2dSprite hitterSprite = null;
        if (hitMe != null && hitMe.GetPlayerAnimation() != null)
        {
            hitterSprite = hitMe.GetPlayerAnimation().GetSprite();
        }
        ShowHitSpark(myCollider, otherCollider, hitterSprite, config.enum_hitSpark);

        ReciveDamageInThisFrame = true;
        AttackInAction = false;
        OrientationIsRight = damageOrigin.x - transform.position.x > 0;

        receivedAttackInfo.AddTargetToCancelHits(this);

        if (RECEIVE_HIT != null)
        {
            RECEIVE_HIT(this, hitMe);
        }

        PlayReceiveHitSound();

        if (GetPlayerIsOwner())
        {
            CurrentLife -= config.f_damage;
        }
        CurrentStun = Mathf.Clamp(CurrentStun + config.f_stun, 0, GetMaxStun());

        if (GetPlayerCapturedByMe() != null || GetPlayerWhoCapturedMe() != null)
        {
            BreakGrab(true, blockRPC);
        }

        if (CurrentLife <= 0 && GetPlayerIsOwner())
        {
            DeadStart();
        }

        return true;
    }

    /// <summary>
    /// A hit of this fighter landed: raises CONFIRM_HIT and plays the attack's hit sound.
    /// </summary>
    public virtual void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound = true)
    {
        if (CONFIRM_HIT != null)
        {
            CONFIRM_HIT(this, other);
        }

        if (playSound && GetLastAttackInfo() != null)
        {
            PlayConfirmHitSound(GetLastAttackInfo());
        }

        HitConfirmation = true;
    }

    /// <summary>
    /// A refused hit (validHit false) still counts as contact and plays its sound, but raises no
    /// CONFIRM_HIT.
    /// </summary>
    public virtual void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound, bool validHit)
    {
        if (validHit)
        {
            ConfirmHit(myCollider, otherCollider, other, playSound);
            return;
        }

        if (playSound && GetLastAttackInfo() != null)
        {
            PlayConfirmHitSound(GetLastAttackInfo());
        }

        HitConfirmation = true;
    }

    /// <summary>
    /// stopMovimentation is for fighters with a push of their own to stop on a boss hit.
    /// </summary>
    public virtual void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound, bool validHit, bool stopMovimentation)
    {
        ConfirmHit(myCollider, otherCollider, other, playSound, validHit);
    }

    /// <summary>
    /// Centre of the contact between two boxes, from which corners of A lie inside B: three or more
    /// (or two opposite ones) give A's centre, two on one side the middle of that side, one that
    /// corner. Zero when no corner of A is inside B.
    /// </summary>
    public static Vector2 GetPointOfContact(BoxCollider colliderA, BoxCollider colliderB)
    {
        Vector2 centerA = colliderA.center + colliderA.transform.position;
        Vector2 centerB = colliderB.center + colliderB.transform.position;

        Vector2 upperRightA = new Vector2(centerA.x + colliderA.size.x / 2, centerA.y + colliderA.size.y / 2);
        Vector2 lowerLeftA = new Vector2(centerA.x - colliderA.size.x / 2, centerA.y - colliderA.size.y / 2);
        Vector2 upperRightB = new Vector2(centerB.x + colliderB.size.x / 2, centerB.y + colliderB.size.y / 2);
        Vector2 lowerLeftB = new Vector2(centerB.x - colliderB.size.x / 2, centerB.y - colliderB.size.y / 2);

        bool upperRight = PointInside(upperRightA, lowerLeftB, upperRightB);
        bool upperLeft = PointInside(new Vector2(lowerLeftA.x, upperRightA.y), lowerLeftB, upperRightB);
        bool lowerRight = PointInside(new Vector2(upperRightA.x, lowerLeftA.y), lowerLeftB, upperRightB);
        bool lowerLeft = PointInside(lowerLeftA, lowerLeftB, upperRightB);

        int count = (upperRight ? 1 : 0) + (upperLeft ? 1 : 0) + (lowerRight ? 1 : 0) + (lowerLeft ? 1 : 0);
        float middleX = lowerLeftA.x + (upperRightA.x - lowerLeftA.x) / 2;
        float middleY = lowerLeftA.y + (upperRightA.y - lowerLeftA.y) / 2;

        if (count >= 3 || (upperRight && lowerLeft) || (upperLeft && lowerRight))
        {
            return centerA;
        }
        if (upperRight && upperLeft)
        {
            return new Vector2(middleX, upperRightA.y);
        }
        if (upperRight && lowerRight)
        {
            return new Vector2(upperRightA.x, middleY);
        }
        if (upperLeft && lowerLeft)
        {
            return new Vector2(lowerLeftA.x, middleY);
        }
        if (lowerLeft && lowerRight)
        {
            return new Vector2(middleX, lowerLeftA.y);
        }
        if (upperRight)
        {
            return upperRightA;
        }
        if (upperLeft)
        {
            return new Vector2(lowerLeftA.x, upperRightA.y);
        }
        if (lowerLeft)
        {
            return lowerLeftA;
        }
        if (lowerRight)
        {
            return new Vector2(upperRightA.x, lowerLeftA.y);
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Strict: a point on an edge is outside.
    /// </summary>
    private static bool PointInside(Vector2 point, Vector2 lowerLeft, Vector2 upperRight)
    {
        return point.x > lowerLeft.x && point.x < upperRight.x && point.y > lowerLeft.y && point.y < upperRight.y;
    }

    #endregion

    #region HIT SPARKS

    /// <summary>
    /// Plays a spark named after the colour at the contact of the two boxes (or at the centre of
    /// the one given), 5 orders above this fighter's and the hitter's sprites. A free spark is
    /// used, else the first is restarted; it is unparented so it stays where the hit happened.
    /// Returns the spark position, zero when nothing was shown.
    /// </summary>
    protected virtual Vector2 ShowHitSpark(BoxCollider colliderA, BoxCollider colliderB, tk2dSprite spr, AttackInfo.HIT_SPARK_COLOR color)
    {
        Vector2 position = Vector2.zero;

        if (colliderA != null && colliderB != null)
        {
            position = GetPointOfContact(colliderA, colliderB);
            if (position == Vector2.zero)
            {
                position = colliderB.center + colliderB.transform.position;
            }
        }
        else if (colliderA != null)
        {
            position = colliderA.center + colliderA.transform.position;
        }
        else if (colliderB != null)
        {
            position = colliderB.center + colliderB.transform.position;
        }
        else
        {
            return position;
        }

        PlayHitSpark(position, spr, color);
        return position;
    }

    /// <summary>
    /// The spark of a hit that happened on another client, at the position it sent.
    /// </summary>
    public void ShowHitSparkFake(Vector2 position, PlayerController other, AttackInfo attack)
    {
        AttackInfo.HIT_SPARK_COLOR color = AttackInfo.HIT_SPARK_COLOR.Spark_White;
        if (attack != null && attack.GetAttackConfigurations() != null)
        {
            color = attack.GetAttackConfigurations().enum_hitSpark;
        }

        tk2dSprite otherSprite = null;
        if (other != null && other.GetPlayerAnimation() != null)
        {
            otherSprite = other.GetPlayerAnimation().GetSprite();
        }

        PlayHitSpark(position, otherSprite, color);
    }

    private void PlayHitSpark(Vector2 position, tk2dSprite otherSprite, AttackInfo.HIT_SPARK_COLOR color)
    {
        if (list_hitSparks == null || list_hitSparks.Count == 0)
        {
            return;
        }

        int sortingOrder = 0;
        if (GetPlayerAnimation() != null && GetPlayerAnimation().GetSprite() != null)
        {
            sortingOrder = GetPlayerAnimation().GetSprite().SortingOrder + C_i_hitSparkSortingBonus;
        }
        if (otherSprite != null && otherSprite.SortingOrder + C_i_hitSparkSortingBonus > sortingOrder)
        {
            sortingOrder = otherSprite.SortingOrder + C_i_hitSparkSortingBonus;
        }

        tk2dSpriteAnimator spark = null;
        foreach (tk2dSpriteAnimator candidate in list_hitSparks)
        {
            if (candidate != null && !candidate.gameObject.activeSelf)
            {
                spark = candidate;
                break;
            }
        }
        if (spark == null)
        {
            spark = list_hitSparks[0];
        }
        if (spark == null)
        {
            return;
        }

        spark.gameObject.SetActive(true);
        spark.transform.position = position;
        spark.gameObject.transform.parent = null;
        spark.Sprite.SortingOrder = sortingOrder;
        spark.PlayFromFrame(color.ToString(), 0);
    }

    /// <summary>
    /// A finished spark is hidden and put back under the fighter to be reused.
    /// </summary>
    protected virtual void HitSparkAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        animator.gameObject.SetActive(false);
        animator.gameObject.transform.parent = transform;
        animator.gameObject.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Hooks the stage's camera shake to SHAKE_CAM, once per stage.
    /// </summary>
    public void RegisterShakeCam()
    {
        if (stageController_stageController == null || stageController_shakeCamRegistered == stageController_stageController)
        {
            return;
        }

        stageController_stageController.RegisterInShakeCam(this);
        stageController_shakeCamRegistered = stageController_stageController;
    }

    #endregion

    #region GRAB

    public PlayerController GetPlayerCapturedByMe()
    {
        return controller_playerCapturedByMe;
    }

    public PlayerController GetPlayerWhoCapturedMe()
    {
        return controller_playerWhoCapturedMe;
    }

    public CAPTURED_STATE GetCapturedState()
    {
        return enum_capturedState;
    }

    public void SetCapturedState(CAPTURED_STATE state)
    {
        enum_capturedState = state;
    }

    public bool GetThrown()
    {
        return b_thrown;
    }

    public void SetThrown(bool thrown)
    {
        b_thrown = thrown;
    }

    /// <summary>
    /// Any grab of either fighter is released first; then the captured one is told and linked.
    /// </summary>
    public virtual void GrabPlayer(PlayerController capturedPlayer, bool blockRpc = false)
    {
        if (capturedPlayer == null || capturedPlayer == this)
        {
            return;
        }

        BreakGrab(true, blockRpc);
        AttackInAction = false;

        capturedPlayer.CapturedByPlayer(this);
        controller_playerCapturedByMe = capturedPlayer;
    }

    /// <summary>
    /// Held fighters lose their stun, stop attacking and keep the grabber's lane.
    /// </summary>
    public virtual void CapturedByPlayer(PlayerController playerWhoCapturedMe)
    {
        BreakGrab(true, true);

        controller_playerWhoCapturedMe = playerWhoCapturedMe;
        SetCapturedState(CAPTURED_STATE.NORMAL);
        CurrentStun = 0;
        AttackInAction = false;

        if (playerWhoCapturedMe != null)
        {
            SetYGroundReference(playerWhoCapturedMe.GetGroundReference().y);
        }
    }

    /// <summary>
    /// Clears both links; the side that starts it (selfCall) also releases its partner, which is
    /// called with selfCall false so it does not call back.
    /// </summary>
    public virtual void BreakGrab(bool selfCall = true, bool blockRpc = false)
    {
        PlayerController captured = controller_playerCapturedByMe;
        PlayerController captor = controller_playerWhoCapturedMe;

        controller_playerCapturedByMe = null;
        controller_playerWhoCapturedMe = null;
        SetCapturedState(CAPTURED_STATE.NORMAL);
        SetThrown(false);

        if (!selfCall)
        {
            return;
        }

        if (captured != null)
        {
            captured.BreakGrab(false, blockRpc);
        }
        if (captor != null)
        {
            captor.BreakGrab(false, blockRpc);
        }
    }

    #endregion

    #region NETWORK

    /// <summary>
    /// The PhotonView of this object, looked up on first use.
    /// </summary>
    public PhotonView GetPhotonView()
    {
        if (pv_photonView == null)
        {
            pv_photonView = GetComponent<PhotonView>();
        }
        return pv_photonView;
    }

    /// <summary>
    /// Offline, outside a room or without a view every fighter is this client's.
    /// </summary>
    public bool GetPlayerIsOwner()
    {
        if (!GameState.isOnline || PhotonNetwork.room == null || GetPhotonView() == null)
        {
            return true;
        }
        return GetPhotonView().isMine;
    }

    /// <summary>
    /// The new master client takes over a fighter whose owner has left the room.
    /// </summary>
    public virtual void MasterChange(PhotonPlayer newMasterClient)
    {
        if (newMasterClient == null || !GameState.isOnline || GetPhotonView() == null || PhotonNetwork.player == null)
        {
            return;
        }

        if (PhotonNetwork.player.ID == newMasterClient.ID && !GetPlayerIsOwner() && !GetPhotonView().isOwnerActive)
        {
            GetPhotonView().TransferOwnership(newMasterClient);
        }
    }

    /// <summary>
    /// Called when the ownership flips. Actions queued from the old owner's stream are dropped
    /// when this client takes over; actions not yet sent are dropped when it hands over.
    /// </summary>
    protected virtual void ChangeOwner()
    {
        if (GetPlayerIsOwner())
        {
            ClearActionsForExecutions();
        }
        else
        {
            ClearGeneratedPlayerActions();
        }
    }

    /// <summary>
    /// Hands this fighter to the first other player in the room, when this client owns it.
    /// </summary>
    public virtual void TransferOwnership()
    {
        if (!GameState.isOnline || GetPhotonView() == null || !GetPlayerIsOwner())
        {
            return;
        }

        PhotonPlayer[] otherPlayers = PhotonNetwork.otherPlayers;
        if (otherPlayers == null)
        {
            return;
        }

        foreach (PhotonPlayer player in otherPlayers)
        {
            if (player != null)
            {
                GetPhotonView().TransferOwnership(player);
                return;
            }
        }
    }

    #endregion

    #region ACTIONS

    public bool GetInAction()
    {
        return b_inAction;
    }

    public void SetInAction(bool inAction)
    {
        b_inAction = inAction;
    }

    /// <summary>
    /// True on copies driven by the actions of another client.
    /// </summary>
    public void EnableMakeActions(bool enable)
    {
        b_enableMakeActions = enable;
    }

    public bool GetEnableMakeActions()
    {
        return b_enableMakeActions;
    }

    /// <summary>
    /// Actions received from the owner, run in order by ActionProcessor.
    /// </summary>
    public List<ActionStruct> GetActionsForExecution()
    {
        return list_actionsForExecution;
    }

    public void AddActionForExecution(ActionStruct action)
    {
        if (action != null)
        {
            list_actionsForExecution.Add(action);
        }
    }

    public void ClearActionsForExecutions()
    {
        list_actionsForExecution.Clear();
    }

    /// <summary>
    /// Actions this owner made, kept only in a room, until the network sends and clears them.
    /// </summary>
    public void AddGeneratedAction(ActionStruct action)
    {
        if (action == null || PhotonNetwork.room == null)
        {
            return;
        }
        list_generatedActions.Add(action);
    }

    public List<ActionStruct> GetGeneratedPlayerActions()
    {
        return list_generatedActions;
    }

    public void ClearGeneratedPlayerActions()
    {
        list_generatedActions.Clear();
    }

    #endregion

    #region PROCESSORS

    public bool GetStopedUpdateProcessor()
    {
        return b_stopedUpdateProcessor;
    }

    public void StopUpdateProcessor(bool stop)
    {
        b_stopedUpdateProcessor = stop;
    }

    public bool GetStopedAnimationUpdate()
    {
        return b_stopedAnimationUpdate;
    }

    public void StopAnimationUpdate(bool stop)
    {
        b_stopedAnimationUpdate = stop;
    }

    public bool GetStopedMovimentationProcessor()
    {
        return b_stopedMovimentationProcessor;
    }

    public void StopMovimentationProcessor(bool stop)
    {
        b_stopedMovimentationProcessor = stop;
    }

    public bool GetStopedAttackProcessor()
    {
        return b_stopedAttackProcessor;
    }

    public void StopAttackProcessor(bool stop)
    {
        b_stopedAttackProcessor = stop;
    }

    /// <summary>
    /// Default: nothing to decide; each fighter turns its input or AI into attacks itself.
    /// </summary>
    protected virtual void AttackProcessor()
    {
    }

    /// <summary>
    /// Default: nothing to run; fighters that replay queued actions do it themselves.
    /// </summary>
    protected virtual void ActionProcessor()
    {
    }

    /// <summary>
    /// Default: keeps the animation running and the sprites sorted by depth; during a special the
    /// sprites are forced visible.
    /// </summary>
    protected virtual void AnimationProcessor()
    {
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

    /// <summary>
    /// Default: nothing; the boxes of each frame depend on the character's sprites.
    /// </summary>
    protected virtual void AdjustCollidersAndPivos()
    {
    }

    /// <summary>
    /// Default: a dying fighter on the ground finishes its death when its animation ends.
    /// </summary>
    protected virtual void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (DeadActionStartCalled && !DeadActionFinishCalled && !InAir)
        {
            DeadFinish();
        }
    }

    /// <summary>
    /// Default events of a frame ("A||B"): AttackLevelUp raises the current attack's level,
    /// PlayReceiveHit plays the hurt sound.
    /// </summary>
    protected virtual void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber)
    {
        if (clip == null)
        {
            return;
        }

        tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNumber);
        if (frame == null || string.IsNullOrEmpty(frame.eventInfo))
        {
            return;
        }

        string[] separator = { "||" };
        foreach (string frameEvent in frame.eventInfo.Replace(" ", string.Empty).Split(separator, System.StringSplitOptions.None))
        {
            if (frameEvent == "AttackLevelUp" && GetLastAttackInfo() != null)
            {
                GetLastAttackInfo().LevelUp();
            }
            else if (frameEvent == "PlayReceiveHit")
            {
                PlayReceiveHitSound();
            }
        }
    }

    #endregion

    #region SPECIAL

    /// <summary>
    /// A screen special raises StartSpecialAction with its animation; anything else ends at once.
    /// </summary>
    public virtual void SpecialStart()
    {
        AttackInfo attack = GetLastAttackInfo();

        if (attack == null || attack.GetAttackConfigurations() == null || attack.enum_attackType != AttackInfo.ATTACK_TYPE.SPECIAL_SCREEN)
        {
            SpecialEnd();
            return;
        }

        if (StartSpecialAction != null)
        {
            StartSpecialAction(this, attack.GetAttackConfigurations().str_animation, attack);
        }
    }

    public virtual void SpecialEnd()
    {
        if (EndSpecialAction != null)
        {
            EndSpecialAction(this);
        }
    }

    #endregion

    #region AUDIO

    /// <summary>
    /// Plays the attack sound from this fighter's bank on a channel of list_sources, at the local
    /// SFX volume. The base has no speaker of its own, so playOnSpeaker is for players only.
    /// </summary>
    public virtual void PlayAudio(AttackAudioSetup setup, int channel = 0, bool playOnSpeaker = false)
    {
        if (setup == null || list_sources == null || audioBank_myBank == null || enum_bankId == AudioBank.BANK_ID.NONE)
        {
            return;
        }

        if (channel < 0 || channel >= list_sources.Count || list_sources[channel] == null)
        {
            return;
        }

        AudioClip clip = audioBank_myBank.GetAudioClip(setup);
        if (clip != null)
        {
            list_sources[channel].loop = false;
            list_sources[channel].PlayOneShot(clip, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
        }
    }

    /// <summary>
    /// Hit sound of the attack on channel 0.
    /// </summary>
    public virtual void PlayConfirmHitSound(AttackInfo attack)
    {
        if (attack == null || attack.GetAttackConfigurations() == null)
        {
            return;
        }

        PlayAudio(attack.GetAttackConfigurations().audioS_hit, 0, false);
    }

    /// <summary>
    /// Default: silent; the hurt sounds are in each character's own bank.
    /// </summary>
    public virtual void PlayReceiveHitSound()
    {
    }

    public void StopAudio(int channel)
    {
        if (list_sources == null || channel < 0 || channel >= list_sources.Count || list_sources[channel] == null)
        {
            return;
        }

        list_sources[channel].Stop();
    }

    /// <summary>
    /// Stores each source's designed volume, which EnableAllSFX restores.
    /// </summary>
    public void InitializeVolumes()
    {
        list_sources_volumes = new List<float>();

        if (list_sources == null)
        {
            return;
        }

        foreach (AudioSource source in list_sources)
        {
            list_sources_volumes.Add(source != null ? source.volume : 1f);
        }
    }

    /// <summary>
    /// Mutes every source (volume 0) or gives it back its stored volume.
    /// </summary>
    public void EnableAllSFX(bool enable)
    {
        if (list_sources == null)
        {
            return;
        }

        for (int i = 0; i < list_sources.Count; i++)
        {
            if (list_sources[i] == null)
            {
                continue;
            }

            if (!enable)
            {
                list_sources[i].volume = 0;
            }
            else if (list_sources_volumes != null && i < list_sources_volumes.Count)
            {
                list_sources[i].volume = list_sources_volumes[i];
            }
        }
    }

    /// <summary>
    /// Stops every source and drops its looping clip.
    /// </summary>
    public void ClearAllSFX()
    {
        if (list_sources == null)
        {
            return;
        }

        foreach (AudioSource source in list_sources)
        {
            if (source == null)
            {
                continue;
            }

            source.Stop();
            source.loop = false;
            source.clip = null;
        }
    }

    #endregion

    #region POINTS AND ENERGY BALLS

    /// <summary>
    /// Only the owner of a player scores; enemies never do. Remote copies get the score through
    /// ForceAddPoints.
    /// </summary>
    public void AddPoints(int points)
    {
        if (PlayerIsEnemy() || !GetPlayerIsOwner())
        {
            return;
        }

        ForceAddPoints(points);
    }

    public void ForceAddPoints(int points)
    {
        if (points != 0 && POINTS != null)
        {
            POINTS(points);
        }
    }

    /// <summary>
    /// Null for an index outside the list.
    /// </summary>
    public EnergyBall GetEnergyBall(int index)
    {
        if (list_energyBalls == null || index < 0 || index >= list_energyBalls.Count)
        {
            return null;
        }
        return list_energyBalls[index];
    }

    /// <summary>
    /// -1 for a ball that is not this fighter's.
    /// </summary>
    public int GetIdFromEnergyBall(EnergyBall ball)
    {
        if (list_energyBalls == null || ball == null)
        {
            return -1;
        }
        return list_energyBalls.IndexOf(ball);
    }

    /// <summary>
    /// A spent recyclable ball comes back hidden under the fighter, kept in the list for reuse.
    /// </summary>
    public void TakeEnergyBall(EnergyBall ball)
    {
        if (ball == null)
        {
            return;
        }

        ball.DisableEnergyBall();
        ball.transform.parent = transform;
        ball.transform.localPosition = Vector3.zero;

        if (list_energyBalls == null)
        {
            list_energyBalls = new List<EnergyBall>();
        }
        if (!list_energyBalls.Contains(ball))
        {
            list_energyBalls.Add(ball);
        }
    }

    #endregion

    #region REFERENCES AND POSITION

    /// <summary>
    /// Looked up on first use among this object's children.
    /// </summary>
    public PlayerAnimation GetPlayerAnimation()
    {
        if (animation_playerAnimation == null)
        {
            animation_playerAnimation = GetComponentInChildren<PlayerAnimation>();
        }
        return animation_playerAnimation;
    }

    /// <summary>
    /// Found in the scene on first use, which also hooks the camera shake.
    /// </summary>
    public virtual StageController GetStageController()
    {
        if (stageController_stageController == null)
        {
            stageController_stageController = FindObjectOfType<StageController>();
            RegisterShakeCam();
        }
        return stageController_stageController;
    }

    public void SetStageController(StageController stageController)
    {
        stageController_stageController = stageController;
        RegisterShakeCam();
    }

    public void ForceOrientation(bool orientationIsRight)
    {
        OrientationIsRight = orientationIsRight;
    }

    /// <summary>
    /// In the air with no upward power left: the falling part of a jump.
    /// </summary>
    public bool GetInAirborneState()
    {
        return InAir && CurrentJumpPower <= 0;
    }

    /// <summary>
    /// The ground stored before this frame's move; a fighter that never stores it gives its
    /// current ground.
    /// </summary>
    public Vector2 GetGroundPositionInLastFrame()
    {
        if (!b_groundPositionInLastFrameSet)
        {
            return GetGroundReference();
        }
        return v2_groundPositionInLastFrame;
    }

    public void SetGroundPositionInLastFrame(Vector2 position)
    {
        v2_groundPositionInLastFrame = position;
        b_groundPositionInLastFrameSet = true;
    }

    #endregion
}
