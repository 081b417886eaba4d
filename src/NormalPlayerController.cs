/*
 * Turns requested player actions (jump, block, punch, kick, grab moves, blitz and special attacks)
 * into state changes, animations and life/special costs, and steers a networked copy of the player
 * toward positions received online. MakeAction accepts an action only when none is in progress and
 * runs CoroutineMakeAction. The coroutine picks an AttackInfo from the current state, held weapon,
 * air state and combo history, charges its cost, and keeps the in-action flag raised for a wait
 * time. SpecialScreen checks locally that the owner can afford a special before asking the master
 * client for it by RPC. For online movement, SetMoveTarget turns a target and ping into four
 * direction flags and a slightly overshot target. OnlineFakeInput then reads those flags, clears
 * each one on arrival, and writes them into a dummy input as held directions, so SetMoveTarget
 * must run before it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class NormalPlayerController : PlayerController {
	[Header("Supporting")]
	public PlayerInput input_playerInput = null;
        
    #region Action Events
    public System.Action<NormalPlayerController, NormalPlayerController> MY_KILLER;
	public System.Action<NormalPlayerController, Item.ITEM_TYPE> GET_ITEM;
    #endregion

    //Default States
    #region Default_States

    [Header("Basic Setup")]
    public int								i_characterID = -1;
    public bool                             b_externalOrientationUpdate = false;

    /// <summary>
    /// Written directly in this file for BLOCK, IDLE and SPECIAL_START, bypassing any state
    /// transitions held elsewhere.
    /// </summary>
    private PLAYER_STATE                    enum_playerState = PLAYER_STATE.IDLE;

    #endregion

    //Animation
    #region Animations
    [Header("Anchors")]
    public PlayerAnchorsInfo                info_anchors = new PlayerAnchorsInfo();

    [Header("Animations")]
    public PlayerAnimationsInfo             info_animations = new PlayerAnimationsInfo();

    public GameObject                       go_waiting = null;
    public tk2dSpriteAnimator               sprAnim_anim = null;
    public tk2dSprite                       spr_headIcon = null;

    #endregion

    #region Movimentation
    [Header("Movimentation")]
    public PlayerMovimentationInfo          info_movimentation = new PlayerMovimentationInfo();

    private bool                            b_inRun = false;

    	//Screen Walk Bounds
    private bool                            b_lockedLeft = false;
    private bool                            b_lockedRight = false;
    private bool                            b_limitPlayerInScreenBounds = true;
    private bool                            b_limitPlayerInGamePlayLane = true;

    	//States To Order The Character External Movimentation
    private float                           f_displacementToAddInXAxis = 0f;
    private float                           f_displacementToAddInYAxis = 0f;
    private Vector2                         v2_lastAnchorPosition = Vector2.zero;
    private bool                            b_dontApplySpeed = false;
    #endregion

    #region Jump
    [Header("Jump")]
    public PlayerJumpInfo                   info_jump = new PlayerJumpInfo();

    private bool                            b_makeJump;
    private bool                            b_prepareJumpState = false;
    private bool                            b_groundTouchState = false;
    #endregion

    #region Damage
    [Header("Damage")]
    public PlayerDamageInfo                 info_damage = new PlayerDamageInfo();

    private NormalPlayerController          controller_hitMe = null;

    /// <summary>
    /// Not read or written by the methods in this file.
    /// </summary>
    private float                           f_currentTimeToRecoveryFromDamage;
	private float                           f_currentTimeToRecoveryFromStun;
	private float                           f_currentInvincibilityTime;

    private float                           f_currentTimeToDeadDestroy;

    private bool                            b_shakeCamInNextGroundTouch = false;

    private AttackInfo.ATTACK_EFFECT        attackEffect_currentDamageType;

    private bool                            b_stunAirDamage = false;
    #endregion

    #region Grab
    [Header("Grab")]
    public PlayerGrabInfo                   info_grabInfo = new PlayerGrabInfo();

    /// <summary>
    /// Compared against info_grabInfo.i_maxGrabHits to choose between the common front-grab hit and
    /// the finisher; this file does not increment it.
    /// </summary>
    private int                             i_currentGrabHits = 0;
    
    private float                           f_currentTimeToBreakGrab;

    private int                             i_currentMovesToBreakCapture;

    /// <summary>
    /// Chooses the grab branch for GRAB_ATTACK: true uses common/finisher hits, false uses the
    /// suplex throw.
    /// </summary>
    private bool                            b_frontGrab;
    /// <summary>
    /// Set true for the finisher, suplex and both throw actions.
    /// </summary>
    private bool                            b_throw = false;

    private bool                            b_lastDirectionPressedInCaptureIsRight = false;
    private bool                            b_lockedYReferenceForGroundPosition = false;

    private float                           f_lastYReference = 0f;
    private int                             i_capturedPlayerLayerBonus = 0;
    #endregion

    #region Attack
    [Header("Player Attack")]
    public PlayerAttacksInfo                info_attacks = new PlayerAttacksInfo();

    public float                            f_timeToClearHitCounts = 2f;

    public int                              i_blitzPunchLevel = 0;
    public int                              i_blitzKickLevel = 0;

    /// <summary>
    /// Reset to false at the start of every validated attack.
    /// </summary>
    private bool                            b_hitConfirmationForCombo = false;

    /// <summary>
    /// Every validated attack starts with this true, and with both the miss sound and the voice
    /// sound allowed.
    /// </summary>
    private bool                            b_missAttack;
    private bool                            b_authorizePlayMissAttackSound;
    private bool							b_authorizePlayVoiceAttackSound;

    private int                             i_hitCount = 0;
    private float                           f_currentTimeToClearHits;
    /// <summary>
    /// Loaded from the chosen combo attack's configuration whenever a punch or kick continues a
    /// combo.
    /// </summary>
    private float                           f_currentTimeToDisableCombo = 0f;
    private float                           f_currentTimeToEnableNextComboAttack = 0f;
    /// <summary>
    /// Combo history of attack types: cleared by any non-combo attack and appended for every
    /// validated attack, so it only grows across consecutive valid combo steps.
    /// </summary>
    private List<AttackInfo.ATTACK_TYPE>    list_lastAttacks = new List<AttackInfo.ATTACK_TYPE>();

    private int                             i_combosUnlocked = 0;
    #endregion

    [Header("Debug")]
    public bool                             b_blockGizmos = false;
    public float                            f_gizmosSize = 1f;

    #region Forced Movimentation
    //Forced Movimentation
    private bool                            b_inForcedMovimentation;

    private bool                            b_stopForcedMovimentationWithAnimationEndTrigger;
    private bool                            b_stopForcedMovimentationWithGroundTouchTrigger;
	private bool                            b_stopForcedMovimentationWithTimeTrigger;

    private float                           f_currentTimeToStopForcedMovimentation;

    private float                           f_forcedHorizontalSpeed;
    private float                           f_forcedHorizontalMinSpeed;
    private float                           f_forcedHorizontalDrag;
    private bool                            b_invertSpeedInForcedMovimentation;
    #endregion

    private bool                            b_inEvent;
    private StageReferences                 stageRef_stageReferences;
    
    private float                           f_minTimeToExecuteJumpAction = 0.075f;

    /// <summary>
    /// Mirrors the wait time of the most recent action coroutine.
    /// </summary>
    private float                           f_currentTimeToResetAction;

    private bool                            b_addPlayerInList = false;

    private Item                            item_inBase = null;
    private ItemWeapon                      weapon_curretWeapon = null;

    private bool                            b_touchInItem = false;

    private bool                            b_authorizeCatchItem = false;

    private bool                            b_registerShakeCam = false;

    private bool                            b_stunAnim = false;

    private bool                            b_waitingBox = false;
    
    private int                             i_myPlayerIndex = -1;

    private PLAYER_HEAD_ICON                enum_currentIcon = PLAYER_HEAD_ICON.NONE;

    /// <summary>
    /// Raised only by a BLOCK action accepted from idle, walk or run, and lowered unconditionally
    /// by CANCEL_BLOCK.
    /// </summary>
    private bool                            b_block = false;
    
    /// <summary>
    /// Destination for online movement, which SetMoveTarget may push beyond the received target to
    /// make up for ping; y is clamped to the lane limits.
    /// </summary>
    private Vector2                         v2_targetPositionForOnlineMove;
	private Vector2							v2_ownerPlayerPosition;
	private Vector2							v2_ownerPlayerGroundReference;
    /// <summary>
    /// Direction flags for online movement; OnlineFakeInput copies them into the dummy input as
    /// held keys.
    /// </summary>
    private bool                            b_upOnlineMoveBlock = false;
	private bool                            b_downOnlineMoveBlock = false;
	private bool                            b_leftOnlineMoveBlock = false;
	private bool                            b_rightOnlineMoveBlock = false;

	private bool                            b_makeOnlineMove = true;
    /// <summary>
    /// Distance in world units under which an axis counts as arrived and is snapped straight to the
    /// target.
    /// </summary>
    private float                           f_onlineMoveStopMargin = 2f;

    /// <summary>
    /// Last received online state; its in-air and move-input flags can block ForceOnlinePositions.
    /// </summary>
    private NormalPlayerVO                  vo_lastVo = null;
    private CollisionStruct                 collisionStruct_lastCollision = new CollisionStruct();
    private bool                            b_disableOnlineUpdate;
    private bool                            b_disableVOAndRPCs;

    private float                           f_highLifeMeter = 0.5f;
    private float                           f_normalLifeMeter = 0.2f;

    /// <summary>
    /// Copied from each incoming ActionStruct and then cleared by most attack branches; continuing
    /// combo and break attacks keep the copied value.
    /// </summary>
    private bool                            b_lastHitBoss = false;

    private int                             i_comboPunchLevel = 0;
    private int                             i_comboKickLevel = 0;

    private List<AttackInfo.ATTACK_SEQUENCE> list_seqAreaAttack = new List<AttackInfo.ATTACK_SEQUENCE>();
    private List<AttackInfo.ATTACK_SEQUENCE> list_seqBlitzPunch = new List<AttackInfo.ATTACK_SEQUENCE>();
    private List<AttackInfo.ATTACK_SEQUENCE> list_seqBlitzKick = new List<AttackInfo.ATTACK_SEQUENCE>();

    private NetworkEventManager             nem_eventManager = null;
    private GameSession                     gs_gameSession = null;

    private float                           f_currentTimeToFidget;
    private float                           f_fidgetTime = 3f;

    private bool                            b_disableFidget;

    private AABBObject                      aabb_area = new AABBObject();
    
    private bool						    b_disableWallCollision = false;

	private bool							b_disableReceiveHit = false;

    private float                           f_forceDeath = 2f;

    private PlayerAudioBank                 pab_playerAudioBank = null;

    private bool                            b_invincible = false;

    private NormalPlayerVO                  vo_onlineSend = new NormalPlayerVO();

    /// <summary>
    /// Returns true as soon as the coroutine starts, even if the coroutine later rejects the
    /// action. The coroutine raises the in-action flag before its first yield, so an accepted
    /// action blocks the next call. Paths that exit early never raise it, so another action can be
    /// accepted at once.
    /// </summary>
    public bool MakeAction(ActionStruct action, bool addItemInGeneratedActionList, bool callingByActionProcessors)
    {
        if (!GetInAction())
        {
            // Records when the last action was accepted.
            f_timeBetweenActions = Time.timeSinceLevelLoad;

            StartCoroutine(CoroutineMakeAction(action, addItemInGeneratedActionList, callingByActionProcessors));

            return true;
        }

        return false;
    }

    public void SpecialScreen()
    {
		if (GetPhotonView() == null)
		{
			return;
		}

		if (!GetPlayerIsOwner())
		{
			return;
		}

        if (GetSpecialContent() == null)
        {
            return;
        }

		bool isBigSpecial = false;

		int specialID = GetSpecial2ID();

		AttackInfo attackInfo = GetSpecialContent().GetSpecialLevel2FromID(specialID);

		if (attackInfo == null)
		{
			return;
		}

		if (attackInfo.GetAttackConfigurations() == null)
		{
			return;
		}
        
		if (CurrentSpecial < attackInfo.GetAttackConfigurations().f_special)
		{
			isBigSpecial = true;
		}

		if (isBigSpecial)
		{
			specialID = GetSpecial1ID();

			attackInfo = GetSpecialContent().GetSpecialLevel1FromID(specialID);

			if (attackInfo == null || attackInfo.GetAttackConfigurations() == null)
			{
				return;
			}
            
			if (CurrentSpecial < attackInfo.GetAttackConfigurations().f_special)
			{
				return;
			}
		}

        attackInfo.ResetLevel();

        if(attackInfo.GetAttackConfigurations().b_consumeResourcesInAction || attackInfo.GetAttackConfigurations().b_consumeResourcesInHit)
        {
            if (GetPlayerIsOwner())
            {
                if (CurrentLife - attackInfo.GetAttackConfigurations().f_life <= 0f)
                {
                    return;
                }

                if (CurrentSpecial - attackInfo.GetAttackConfigurations().f_special < 0f)
                {
                    return;
                }
            }
        }

        GetPhotonView().RPC("RequestSpecial", PhotonTargets.MasterClient, isBigSpecial, specialID);
    }

    IEnumerator CoroutineMakeAction(ActionStruct actionStruct, bool addItemInGeneratedActionList, bool callingByActionProcessors)
    {
        PLAYER_ACTIONS action = (PLAYER_ACTIONS)actionStruct.i_action;

        // The wait is never shorter than f_minTimeToExecuteAction. For example, a requested 0.02
        // with a minimum of 0.05 waits 0.05.
        float time = Mathf.Clamp(actionStruct.f_timeToCallNextAction, f_minTimeToExecuteAction, float.PositiveInfinity);

        // Calls that do not come from the action processors skip the wait entirely.
        if(!callingByActionProcessors)
        {
            time = 0f;
        }

        if (action == PLAYER_ACTIONS.NONE)
        {
            yield break;
        }

        // Jump only sets a flag, choosing the prepare-to-jump state when that animation is
        // enabled; the flag is not acted on in this method.
        if (action == PLAYER_ACTIONS.JUMP)
        {
            if (info_jump.b_prepareToJumpAnimationEnabled)
            {
                b_prepareJumpState = true;
            }
            else
            {
                b_makeJump = true;
            }

            // Actions are added to the generated list only when requested and outside an event, so
            // replayed or event-driven actions are not recorded again.
            if (addItemInGeneratedActionList && !GetInEvent())
            {
                AddGeneratedAction(actionStruct);
            }
            SetInAction(true);
            
            f_currentTimeToResetAction = time;
            yield return new WaitForSeconds(time);
            
            SetInAction(false);

            yield break;
        }

        // Block is granted only on the ground, not attacking, not in jump preparation or
        // ground-touch recovery, and only from idle, walk or run. Even a refused block is still
        // recorded and still holds the in-action flag.
        if (action == PLAYER_ACTIONS.BLOCK)
        {
            if (!GetInGroundTouchState() && !GetInPrepareToJumpState() && !AttackInAction && !InAir)
            {
                if (GetPlayerState() == PLAYER_STATE.IDLE || GetPlayerState() == PLAYER_STATE.WALK || GetPlayerState() == PLAYER_STATE.RUN)
                {
                    b_block = true;
                    enum_playerState = PLAYER_STATE.BLOCK;
                }
            }

            if (addItemInGeneratedActionList && !GetInEvent())
            {
                AddGeneratedAction(actionStruct);
            }
            SetInAction(true);

            f_currentTimeToResetAction = time;
            yield return new WaitForSeconds(time);
            
            SetInAction(false);

            yield break;
        }

        // Cancelling always returns to IDLE, whatever state the player was in.
        if (action == PLAYER_ACTIONS.CANCEL_BLOCK)
        {
            b_block = false;
            enum_playerState = PLAYER_STATE.IDLE;

            if (addItemInGeneratedActionList && !GetInEvent())
            {
                AddGeneratedAction(actionStruct);
            }
            SetInAction(true);

            f_currentTimeToResetAction = time;
            yield return new WaitForSeconds(time);
            
            SetInAction(false);

            yield break;
        }

        if (GetStopedAttackProcessor())
        {
            yield break;
        }

        // These are stored before the state check, so even actions that are then refused update
        // the last attack types and the boss-hit flag.
        SetLastAttackTypes(actionStruct.list_attackTypes);
        b_lastHitBoss = actionStruct.b_lastHitBoss;

        #region STATE CHECK
        // Attacks are refused while dead, stunned, recovering, picking up items, in any special
        // phase, or jumping or landing. A captured player may only use the special area attack,
        // which lets it break free.
        if (GetPlayerState() == PLAYER_STATE.DEAD_TIME || GetPlayerState() == PLAYER_STATE.STUN || GetPlayerState() == PLAYER_STATE.RECOVERY || GetPlayerState() == PLAYER_STATE.GET_ITEM
            || GetPlayerState() == PLAYER_STATE.GET_ITEM_RETURN || (GetPlayerState() == PLAYER_STATE.CAPTURED && action != PLAYER_ACTIONS.SPECIAL_AREA_ATTACK)
            || GetPlayerState() == PLAYER_STATE.SPECIAL_START || GetPlayerState() == PLAYER_STATE.SPECIAL_END || GetPlayerState() == PLAYER_STATE.SPECIAL_ACTION
            || GetInPrepareToJumpState() || GetInGroundTouchState())
        {
			yield break;
        }

        // Grab moves need an active GRAB state; without one they end here and never hold the
        // in-action flag.
        if (action == PLAYER_ACTIONS.GRAB_ATTACK || action == PLAYER_ACTIONS.GRAB_THROW_BACK || action == PLAYER_ACTIONS.GRAB_THROW_FRONT)
        {
            if (GetPlayerState() != PLAYER_STATE.GRAB)
            {
                yield break;
            }
        }
        #endregion
        
        // If no branch below picks an attack, attack stays null, validation is skipped and the
        // coroutine just ends.
        bool validAttack = false;
        bool clearAttackList = false;
        AttackInfo attack = null;
        
        if (action == PLAYER_ACTIONS.SPECIAL_AREA_ATTACK)
        {
            // The special area attack first releases any grab and then snaps the player to ground
            // height so it always fires from the floor.
            BreakGrab(true, false);

            validAttack = true;
            clearAttackList = true;
            attack = info_attacks.attackInfo_areaSpecialAttack;

            InAir = false;
            transform.position = new Vector3(transform.position.x, GetGroundReference().y, transform.position.z);

            b_lastHitBoss = false;
        }
        else if(action == PLAYER_ACTIONS.GRAB_ATTACK)
		{
            if (GetPlayerState() == PLAYER_STATE.GRAB)
            {
                if (GetPlayerCapturedByMe() != null)
                {
                    // With i_maxGrabHits of 3, hits 0 to 2 use the common grab attack and hit 3 or
                    // more uses the finisher, which also throws.
                    if (b_frontGrab)
                    {
                        if (i_currentGrabHits >= info_grabInfo.i_maxGrabHits)
                        {
                            validAttack = true;
                            clearAttackList = true;
                            attack = info_attacks.attackInfo_grabFinisherAttack;
                            b_throw = true;
                        }
                        else
                        {
                            validAttack = true;
                            clearAttackList = true;
                            attack = info_attacks.attackInfo_grabCommonAttack;
                        }
                    }
                    else//Back
                    {
                        validAttack = true;
                        clearAttackList = true;
                        attack = info_attacks.attackInfo_grabSuplexThrow;
                        b_throw = true;

                        // A back grab always goes straight into the suplex and marks the captured
                        // player as thrown.
                        GetPlayerCapturedByMe().SetThrown(true);
                    }
                }
            }

            b_lastHitBoss = false;
        }
		else if(action == PLAYER_ACTIONS.GRAB_THROW_BACK)
		{
			if (GetPlayerState() == PLAYER_STATE.GRAB)
			{
				if (GetPlayerCapturedByMe() != null)
				{
					validAttack = true;
					clearAttackList = true;
					attack = info_attacks.attackInfo_grabBackThrow;
					b_throw = true;

					GetPlayerCapturedByMe().SetThrown(true);
				}
			}

            b_lastHitBoss = false;
        }
		else if(action == PLAYER_ACTIONS.GRAB_THROW_FRONT)
		{
			if (GetPlayerState() == PLAYER_STATE.GRAB)
			{
				if (GetPlayerCapturedByMe() != null)
				{
					validAttack = true;
					clearAttackList = true;
					attack = info_attacks.attackInfo_grabForwardThrow;
					b_throw = true;

					GetPlayerCapturedByMe().SetThrown(true);
				}
			}

            b_lastHitBoss = false;
        }
        else if (action == PLAYER_ACTIONS.BLITZ_PUNCH)
        {
            // With a weapon, the item blitz is used, and a heavy weapon overrides it with the
            // heavy version; without a weapon the level-based blitz punch is used.
            validAttack = true;
            clearAttackList = true;

            if (GetCurrentWeapon() != null)
            {
                attack = info_attacks.attackInfo_itemBlitzPunch;

                if (GetCurrentWeapon().IsHeavy())
                {
                    attack = info_attacks.attackInfo_heavyItemBlitzPunch;
                }
            }
            else
            {
                attack = GetCurrentBlitzPunchAttackInfo(false);
            }

            b_lastHitBoss = false;
        }
        else if (action == PLAYER_ACTIONS.BLITZ_KICK)
        {
            validAttack = true;
            clearAttackList = true;

            if (GetCurrentWeapon() != null)
            {
                attack = info_attacks.attackInfo_itemBlitzKick;

                if (GetCurrentWeapon().IsHeavy())
                {
                    attack = info_attacks.attackInfo_heavyItemBlitzKick;
                }
            }
            else
            {
                attack = GetCurrentBlitzKickAttackInfo(false);
            }

            b_lastHitBoss = false;
        }
        else if (action == PLAYER_ACTIONS.BLITZ_PUNCH_COMBO)
        {
            validAttack = true;
            clearAttackList = true;
            // The combo variants always use the level-based blitz (argument true) and ignore any
            // held weapon.
            attack = GetCurrentBlitzPunchAttackInfo(true);

            b_lastHitBoss = false;
        }
        else if (action == PLAYER_ACTIONS.BLITZ_KICK_COMBO)
        {
            validAttack = true;
            clearAttackList = true;
            attack = GetCurrentBlitzKickAttackInfo(true);

            b_lastHitBoss = false;
        }
        else if (action == PLAYER_ACTIONS.PUNCH)
		{
			// Punch priority: air attack first (a weapon replaces it with the item air attack,
			// heavy over light), then the ground weapon attack, then a combo step, then a plain
			// punch.
			if (InAir)
			{
				validAttack = true;
                clearAttackList = true;
                attack = info_attacks.attackInfo_jumpPunch;
                
                if (GetCurrentWeapon() != null)
                {
                    attack = info_attacks.attackInfo_itemAirAttack;
					if(GetCurrentWeapon().IsHeavy())
					{
						attack = info_attacks.attackInfo_heavyItemAirAttack;
					}
                }

                b_lastHitBoss = false;
            }
			else if(GetCurrentWeapon() != null)
			{
				validAttack = true;
                clearAttackList = true;
                attack = info_attacks.attackInfo_itemPunch;

                if (GetCurrentWeapon().IsHeavy())
                {
                    attack = info_attacks.attackInfo_heavyItemPunch;
                }

                b_lastHitBoss = false;
            }
			else if(list_lastAttacks.Count > 0)
			{
				// A non-empty history means a combo is running. A valid next step keeps the
				// history, and an invalid one plays the break attack and clears it.
				AttackInfo atkInfo = null;
                atkInfo = CheckValidComboAttack(AttackInfo.ATTACK_TYPE.PUNCH);

                if (atkInfo != null)
                {
                    validAttack = true;
                    clearAttackList = false;
                    attack = atkInfo;

                    // A continuing combo loads its own timers for ending the combo and allowing
                    // the next step.
                    f_currentTimeToDisableCombo = attack.GetAttackConfigurations().f_timeToDisableCombo;
                    f_currentTimeToEnableNextComboAttack = attack.GetAttackConfigurations().f_timeToEnableNextComboAttack;
                }
                else
                {
                    validAttack = true;
                    clearAttackList = true;
                    attack = info_attacks.attackInfo_punchBreak;
                }
            }
            else if (!AttackInAction)
            {
                // A plain punch needs no attack in progress. When an attack is running and the
                // history is empty, nothing is chosen.
                validAttack = true;
                clearAttackList = true;
                attack = info_attacks.attackInfo_commonPunch;

                b_lastHitBoss = false;
            }
		}
		else if(action == PLAYER_ACTIONS.KICK)
		{
			if (InAir)
			{
				validAttack = true;
                clearAttackList = true;
                attack = info_attacks.attackInfo_jumpKick;
                
                if (GetCurrentWeapon() != null)
                {
                    attack = info_attacks.attackInfo_itemAirAttack;
					if(GetCurrentWeapon().IsHeavy())
					{
						attack = info_attacks.attackInfo_heavyItemAirAttack;
					}
                }

                b_lastHitBoss = false;
            }
			else if(GetCurrentWeapon() != null)
			{
				validAttack = true;
                clearAttackList = true;
                // Kicking on the ground with a weapon uses the item thrown attack (heavy version
                // for heavy weapons) instead of a kick.
                attack = info_attacks.attackInfo_itemThrown;

                if (GetCurrentWeapon().IsHeavy())
                {
                    attack = info_attacks.attackInfo_heavyItemThrown;
                }

                b_lastHitBoss = false;
            }
			else if(list_lastAttacks.Count > 0)
			{
                AttackInfo atkInfo = null;
                atkInfo = CheckValidComboAttack(AttackInfo.ATTACK_TYPE.KICK);

                if (atkInfo != null)
                {
                    validAttack = true;
                    clearAttackList = false;
                    attack = atkInfo;

                    f_currentTimeToDisableCombo = attack.GetAttackConfigurations().f_timeToDisableCombo;
                    f_currentTimeToEnableNextComboAttack = attack.GetAttackConfigurations().f_timeToEnableNextComboAttack;
                }
                else
                {
                    validAttack = true;
                    clearAttackList = true;
                    attack = info_attacks.attackInfo_kickBreak;
                }
            }
            else if (!AttackInAction)
            {
                validAttack = true;
                clearAttackList = true;
                attack = info_attacks.attackInfo_commonKick;

                b_lastHitBoss = false;
            }
        }

        #region VALIDATE AN ATTACK

        // Validation applies to every selected attack whatever branch chose it; an attack without
        // configurations is dropped.
        if (validAttack && attack != null)
        {
            if(attack.GetAttackConfigurations() == null)
            {
                yield break;
            }

            attack.ResetLevel();

            //Avoid The Player To Be Invincible In A Hit And Dead After Action
            if (attack.GetAttackConfigurations().b_consumeResourcesInAction || attack.GetAttackConfigurations().b_consumeResourcesInHit)
            {
                // Only the owner checks cost: remaining life must stay above zero and special must
                // not go below zero. For example, life 10 with cost 10 is refused, while special
                // 20 with cost 20 is allowed.
                if (GetPlayerIsOwner())
                {
                    if (CurrentLife - attack.GetAttackConfigurations().f_life <= 0f)
                    {
                        yield break;
                    }

                    if (CurrentSpecial - attack.GetAttackConfigurations().f_special < 0f)
                    {
                        yield break;
                    }
                }
            }

            // The special area attack cancels the current state and any forced movement, such as a
            // knockback or capture slide.
            if (attack.enum_attackType == AttackInfo.ATTACK_TYPE.SPECIAL_AREA)
            {
                enum_playerState = PLAYER_STATE.IDLE;
                StopForcedMovimentation();
            }

            AttackInAction = true;

            // Screen specials enter SPECIAL_START and play the big-special start animation instead
            // of the attack's own animation.
            if (attack.enum_attackType == AttackInfo.ATTACK_TYPE.SPECIAL_SCREEN)
            {
                enum_playerState = PLAYER_STATE.SPECIAL_START;

                if (GetPlayerAnimation() != null && !string.IsNullOrEmpty(info_animations.str_bigSpecialStart))
                {
                    GetPlayerAnimation().PlayAnimation(info_animations.str_bigSpecialStart, false, false);
                }
            }
            else
            {
                if(GetCurrentWeapon() != null)
                {
                    // With a weapon, the animation name is the item base name followed by the
                    // attack's animation name, so each item type needs its own set of attack
                    // animations.
                    string itemType = GetCurrentItemBaseName();

                    if(GetPlayerAnimation() != null && !string.IsNullOrEmpty(itemType + attack.GetAttackConfigurations().str_animation))
                    {
                        GetPlayerAnimation().PlayAnimation(itemType + attack.GetAttackConfigurations().str_animation, false, false);
                    }
                }
                else
                {
                    if(GetPlayerAnimation() != null && !string.IsNullOrEmpty(attack.GetAttackConfigurations().str_animation))
                    {
                        GetPlayerAnimation().PlayAnimation(attack.GetAttackConfigurations().str_animation, false, false);
                    }
                }
            }

            b_missAttack = true;
            b_authorizePlayMissAttackSound = true;
			b_authorizePlayVoiceAttackSound = true;

			// A forced voice plays at once, on the speaker for blitz attacks, and stops a second
			// voice line from playing for this attack.
			if(attack.GetAttackConfigurations().b_forceVoice)
			{
				bool playOnSpecker = false;

				if(attack.enum_attackType == AttackInfo.ATTACK_TYPE.BLITZ_KICK || attack.enum_attackType == AttackInfo.ATTACK_TYPE.BLITZ_PUNCH)
				{
					playOnSpecker = true;
				}

				PlayAudio(attack.GetAttackConfigurations().audioS_voice, 1, playOnSpecker);
				b_authorizePlayVoiceAttackSound = false;
			}

            // Only action-time costs are charged here; b_consumeResourcesInHit alone passes the
            // cost check but deducts nothing in this method.
            if (attack.GetAttackConfigurations().b_consumeResourcesInAction)
            {
                CurrentLife -= attack.GetAttackConfigurations().f_life;
                CurrentSpecial -= attack.GetAttackConfigurations().f_special;
            }

            b_hitConfirmationForCombo = false;

            //For Combo System
            if (clearAttackList)
            {
                list_lastAttacks.Clear();
            }

            // For example, a plain punch clears the history to [PUNCH], and a valid combo step
            // then appends its own type.
            list_lastAttacks.Add(attack.enum_attackType);

            attackInfo_currentAttack = attack;

            if (attack.b_attackDisplacementEnabled)
            {
                // The forced move uses the attack's displacement, minimum and drag, and stops when
                // the animation ends.
                SetForcedMovimentationWithAnimationEndTrigger(
                    attack.GetAttackConfigurations().f_attackDisplacementInX,
                    attack.GetAttackConfigurations().f_attackMinDisplacementInX,
                    attack.GetAttackConfigurations().f_attackDisplacementDrag,
                    0f, 
                    false);

                if (b_lastHitBoss)
                {
                    // Against a boss the displacement values are cancelled right after being set,
                    // so the attacker does not slide.
                    StopForcedMovimentationValues();
                }
            }

            if (GetPlayerInput() != null)
            {
                // Clears buffered input so presses made before this attack do not trigger the next
                // one.
                GetPlayerInput().ClearAllInputCash();
            }

            // Any THROW-type attack while grabbing marks the captured player as thrown, which
            // covers throws not already flagged above.
            if (GetPlayerState() == PLAYER_STATE.GRAB && GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.THROW)
            {
                GetPlayerCapturedByMe().SetThrown(true);
            }

            if (addItemInGeneratedActionList && !GetInEvent())
            {
                AddGeneratedAction(actionStruct);
            }

            // Facing is taken from the action struct, so recorded or remote actions face the side
            // they were made on.
            OrientationIsRight = actionStruct.b_side;
            SetInAction(true);

            f_currentTimeToResetAction = time;
            // The in-action flag stays up for the wait, which blocks MakeAction until it drops.
            yield return new WaitForSeconds(time);

            SetInAction(false);
        }
        #endregion

        yield return null;
    }

    /// <summary>
    /// Lets callers switch online move steering on or off by setting the flag.
    /// </summary>
    public void MakeOnlineMove(bool enable)
    {
        b_makeOnlineMove = enable;
    }

    /// <summary>
    /// Converts the direction flags into fake held keys on the online dummy input and ends each
    /// flag when its axis arrives. Does nothing when there is no dummy input.
    /// </summary>
    public void OnlineFakeInput()
    {
		DummyPlayerInput input = GetPlayerInput().GetOnlineInputs();

		if (input == null)
		{
			return;
		}
        
		// Distances are absolute per axis. For example, with a margin of 2, ground x 13.5 and
		// target 15 gives 1.5, which counts as arrived.
		Vector2 difToTarget = GetGroundReference() - v2_targetPositionForOnlineMove;
		difToTarget.x = Mathf.Abs(difToTarget.x);
		difToTarget.y = Mathf.Abs(difToTarget.y);

		if (b_downOnlineMoveBlock)
		{
            // A downward move also ends once the player has passed below the target, so
            // overshooting never reverses direction; the axis is then snapped to the target.
            if (difToTarget.y < f_onlineMoveStopMargin || GetGroundReference().y < v2_targetPositionForOnlineMove.y)
			{
				b_downOnlineMoveBlock = false;
				SetYGroundReference(v2_targetPositionForOnlineMove.y);
			}
		}

		if (b_upOnlineMoveBlock)
		{
			if (difToTarget.y < f_onlineMoveStopMargin || GetGroundReference().y > v2_targetPositionForOnlineMove.y)
			{
				b_upOnlineMoveBlock = false;
				SetYGroundReference(v2_targetPositionForOnlineMove.y);
			}
		}

		if (b_leftOnlineMoveBlock)
		{
			// Horizontal moves also end when the screen bound on that side is locked.
			if (difToTarget.x < f_onlineMoveStopMargin || GetGroundReference().x < v2_targetPositionForOnlineMove.x || b_lockedLeft)
			{
				b_leftOnlineMoveBlock = false;
				SetXGroundReference(v2_targetPositionForOnlineMove.x);
			}
		}

		if (b_rightOnlineMoveBlock)
		{
			if (difToTarget.x < f_onlineMoveStopMargin || GetGroundReference().x > v2_targetPositionForOnlineMove.x || b_lockedRight)
			{
				b_rightOnlineMoveBlock = false;
				SetXGroundReference(v2_targetPositionForOnlineMove.x);
			}
		}

		// With no move pending, the position is forced to the online values, but only on the
		// ground and outside damage states. If a last state exists, it must show neither in-air
		// nor move input.
		if (!b_downOnlineMoveBlock && !b_upOnlineMoveBlock && !b_leftOnlineMoveBlock && !b_rightOnlineMoveBlock)
		{
			if (GetPlayerState() != PLAYER_STATE.DEAD_TIME && GetPlayerState() != PLAYER_STATE.RECOVERY
                && GetPlayerState() != PLAYER_STATE.STUN && GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && !InAir)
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

		// Writing all four flags every call also releases any direction that just finished.
		input.DownDown = b_downOnlineMoveBlock;
		input.UpDown = b_upOnlineMoveBlock;
		input.LeftDown = b_leftOnlineMoveBlock;
		input.RightDown = b_rightOnlineMoveBlock;
    }

	/// <summary>
	/// Prepares online movement toward target. An axis already within the stop margin is snapped;
	/// every other axis gets a direction flag and a target pushed further by the ping.
	/// </summary>
	public void SetMoveTarget(Vector2 target, float ping)
    {
		// The ping scale factor: a ping of 100 gives 1.1, and a ping of 0 gives 1.
		float mod = (1000f + ping) / 1000f;

		bool xInPlace = false;
		bool yInPlace = false;

		if (Mathf.Abs((target - GetGroundReference()).x) < f_onlineMoveStopMargin)
		{
			SetXGroundReference(target.x);
			xInPlace = true;
		}

		if (Mathf.Abs((target - GetGroundReference()).y) < f_onlineMoveStopMargin)
		{
			SetYGroundReference(target.y);
			yInPlace = true;
		}

		if (xInPlace && yInPlace)
		{
			// When both axes are already in place, the method always returns here. Only a zero
			// ping also clears the flags and forces online positions; that check skips
			// RECEIVE_DAMAGE and ignores move input, unlike OnlineFakeInput.
			if (ping == 0f)
			{
				DisableMoveTarget();
                
				if (GetPlayerState() != PLAYER_STATE.DEAD_TIME && GetPlayerState() != PLAYER_STATE.RECOVERY && GetPlayerState() != PLAYER_STATE.STUN && !InAir)
				{
					if (vo_lastVo != null)
					{
						if (!vo_lastVo.b_inAir)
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

			return;
		}

		// Flags from any earlier target are cleared before the direction is chosen again.
		b_leftOnlineMoveBlock = false;
		b_rightOnlineMoveBlock = false;
		if (!xInPlace)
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
		if (!yInPlace)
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

		// The target is pushed past the received point by the distance times (scale - 1). For
		// example, ground x 10, target 20 and ping 100 give dif 10 and 1, so the target becomes
		// 21.
		if (b_leftOnlineMoveBlock || b_rightOnlineMoveBlock)
		{
			float dif = Mathf.Abs(GetGroundReference().x - v2_targetPositionForOnlineMove.x);

			dif = dif * mod - dif;
            
			if (b_leftOnlineMoveBlock)
			{
				v2_targetPositionForOnlineMove.x -= dif;
			}
			else if (b_rightOnlineMoveBlock)
			{
				v2_targetPositionForOnlineMove.x += dif;
			}
		}
		else
		{
			// An axis with no pending move is snapped to the target straight away.
			SetXGroundReference(v2_targetPositionForOnlineMove.x);
			b_leftOnlineMoveBlock = false;
			b_rightOnlineMoveBlock = false;
		}

		if (b_downOnlineMoveBlock || b_upOnlineMoveBlock)
		{
			float dif = Mathf.Abs(GetGroundReference().y - v2_targetPositionForOnlineMove.y);

			dif = dif * mod - dif;

			if (b_downOnlineMoveBlock)
			{
				v2_targetPositionForOnlineMove.y -= dif;
			}
			else if (b_upOnlineMoveBlock)
			{
				v2_targetPositionForOnlineMove.y += dif;
			}
		}
		else
		{
			SetYGroundReference(v2_targetPositionForOnlineMove.y);
			b_downOnlineMoveBlock = false;
			b_upOnlineMoveBlock = false;
		}
		
		// Only y is clamped, to the lane limits; x keeps any ping extension.
		v2_targetPositionForOnlineMove.y = Mathf.Clamp(v2_targetPositionForOnlineMove.y, info_movimentation.f_lowerLimit, info_movimentation.f_upperLimit);

		// Locked screen bounds cancel the horizontal flag after the target has been stored, so the
		// target keeps its x while no left or right key is held.
		if (b_leftOnlineMoveBlock && b_lockedLeft)
		{
			b_leftOnlineMoveBlock = false;
		}
		if (b_rightOnlineMoveBlock && b_lockedRight)
		{
			b_rightOnlineMoveBlock = false;
		}
	}

	/// <summary>
	/// Stops all online steering on the next OnlineFakeInput call, leaving the stored target as it
	/// is.
	/// </summary>
	public void DisableMoveTarget()
	{
		b_leftOnlineMoveBlock = false;
		b_rightOnlineMoveBlock = false;
		b_upOnlineMoveBlock = false;
		b_downOnlineMoveBlock = false;
	}
    
	/// <summary>
	/// Takes a snapshot of the current transform position and ground reference as the owner
	/// positions.
	/// </summary>
	public void ResetOwnerPositions()
	{
		v2_ownerPlayerPosition = GetTransformPosition();
		v2_ownerPlayerGroundReference = GetGroundReference();
	}
}
