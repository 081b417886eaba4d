/*
 * Runs a boss fighter as a per-frame state machine on top of PlayerController, where an
 * enum_playerState and enum_currentAction pair gates what every processor may do. LateUpdate runs
 * the processors in a fixed order: colliders, life, attack choice, grab check, movement (which
 * also builds the AI or network input), then animation. The owning client picks actions from
 * cooldown timers and area checks, applies them through MakeAction and mirrors them to others by
 * Photon RPC. Other clients replay those RPCs and steer toward snapshots applied in
 * FillFromBossVO. Difficulty and the current life phase choose which BossSetup supplies every
 * tuning value. Falling to the setup's minimum life sends the boss onto the table to recharge and
 * call enemy waves; animation-complete callbacks step through that sequence and end attacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Members used here but not declared, such as CurrentLife, InAir, AttackInAction,
/// OrientationIsRight and list_colliders, come from the PlayerController base class.
/// </summary>
public class BossController : PlayerController {

	#region INTERNALENUMS

	/// <summary>
	/// Move the boss is performing; MakeAction maps each value to an attack, a table step or a
	/// state change. It is cast to int for RPCs and BossVO snapshots, so every client must share
	/// the same value order.
	/// </summary>
	public enum ACTION_TYPE{
		NONE,
		PUNCH_1,
		PUNCH_2,
		AREA_ATTACK,
		AIR_COUNTER,
		GRAB_THROW,
		GRAB_ATTACK,
		JUMP_ON_THE_TABLE_START,
		JUMP_ON_THE_TABLE_FINISH,
		JUMP_ATTACK,
		SMILE,
		RECHARGE_START,
		RECHARGE_LOOP,
		RECHARGE_END,
		CALL_ENEMIES,
		AXE_FIRE,
		AXE_ICE,
		AXE_EARTH,
		AXE_THUNDER,
		BLOCK
	}

	/// <summary>
	/// Coarse state that decides which processors act in a frame; it is also sent as an int in
	/// BossVO snapshots.
	/// </summary>
	public enum PLAYER_STATE{
		IDLE,
		WALK,
		JUMP,
		GRAB,
		RECEIVE_DAMAGE,
		ATTACK,
		ON_TABLE,
		BLOCK
	}

	#endregion

	#region PUBLICVARIABLES

	/// <summary>
	/// Set in the inspector or by RPCBossTurnOn; LateUpdate calls StartBattle on the first frame it
	/// finds this true.
	/// </summary>
	[Header("BOSS BATTLE START!")]
	public bool b_turnOn;

	/// <summary>
	/// Each difficulty has one BossLife holding the starting life per player count, read once in
	/// StartBattle.
	/// </summary>
	[Header("Boss Setup Easy")]
	public BossLife bossLife_easy;
	/// <summary>
	/// Three setups per difficulty: GetCurrentSetup returns Basic until the first recharge,
	/// FirstRange after it and SecondRange after the second one.
	/// </summary>
	public BossSetup setup_easyBasic;
	public BossSetup setup_easyFirstRange;
	public BossSetup setup_easySecondRange;

	[Header("Boss Setup Normal")]
	public BossLife bossLife_normal;
	public BossSetup setup_normalBasic;
	public BossSetup setup_normalFirstRange;
	public BossSetup setup_normalSecondRange;

	[Header("Boss Setup Hard")]
	public BossLife bossLife_hard;
	public BossSetup setup_hardBasic;
	public BossSetup setup_hardFirstRange;
	public BossSetup setup_hardSecondRange;

	[Header("Boss Setup Elite")]
	public BossLife bossLife_elite;
	public BossSetup setup_eliteBasic;
	public BossSetup setup_eliteFirstRange;
	public BossSetup setup_eliteSecondRange;

	/// <summary>
	/// Zones whose AABBs AttackProcessor tests against players' ground references;
	/// AdjustCollidersAndPivos mirrors their local x to match facing.
	/// </summary>
	[Header("Areas")]
	public GenericAABB aabb_punch;
	public GenericAABB aabb_airCounter;
	public GenericAABB aabb_areaAttack;
	public GenericAABB aabb_throwAxe;

	/// <summary>
	/// AttackInfo assets that MakeAttack starts for each ACTION_TYPE; the one started last is what
	/// GetLastAttackInfo reads back for miss sounds and energy balls.
	/// </summary>
	[Header("Attacks")]
	public AttackInfo attackInfo_punch1;
	public AttackInfo attackInfo_punch2;
	public AttackInfo attackInfo_areaAttack;
	public AttackInfo attackInfo_grabAttack;
	public AttackInfo attackInfo_grabThrow;
	public AttackInfo attackInfo_jumpAttack;
	public AttackInfo attackInfo_throwFireAxe;
	public AttackInfo attackInfo_throwIceAxe;
	public AttackInfo attackInfo_throwEarthAxe;
	public AttackInfo attackInfo_throwThunderAxe;

	/// <summary>
	/// go_table is where the boss lands and stays during the table sequence.
	/// </summary>
	[Header("Jump")]
	public GameObject go_table;
	/// <summary>
	/// Once the rising boss passes go_airLimit's y, MovimentationProcessor moves it to go_airSpot
	/// and lets it fall onto go_table.
	/// </summary>
	public GameObject go_airSpot;
	public GameObject go_airLimit;
	/// <summary>
	/// Its x is used negated, so the table jump always drifts left; its y is the launch jump power.
	/// </summary>
	public Vector2 v2_jumpOnTheTableVelocity;
	/// <summary>
	/// Only its y is read, as the floor the jump power cannot fall below while rising toward the
	/// table.
	/// </summary>
	public Vector2 v2_minJumpOnTheTableVelocity;
	/// <summary>
	/// Only its absolute value is used, so the sign set in the inspector does not matter.
	/// </summary>
	public float f_gravity;

	[Header("Boss Random Setup")]
	public BossInput input_boss;
	public GameObject go_areas;
	public Wave wave_myWave;
	/// <summary>
	/// Distance under which the AI stops closing in on its target, and the largest y gap at which
	/// punch, axe and counter checks accept a player.
	/// </summary>
	public Vector2 v2_alignMargin;
	/// <summary>
	/// Used only while retreating: x is the distance inside which the boss backs away, y the lane
	/// gap inside which it also moves off the target's lane.
	/// </summary>
	public Vector2 v2_walkBackMargin;
	/// <summary>
	/// Life added per frame while in RECHARGE_LOOP; it is not scaled by frame time.
	/// </summary>
	public float f_rechargeVelocity;
	/// <summary>
	/// Number of counted actions after which InputProcessor picks a target again.
	/// </summary>
	int i_totalActionsToChange = 3;

	/// <summary>
	/// When set, CALL_ENEMIES still moves to the next life lane but does not ask the wave to spawn.
	/// </summary>
	[Header("Wave Setup")]
	public bool b_disableWaves;

	#endregion

	#region PRIVATEVARIABLES

	/// <summary>
	/// Bounds for the y of the ground reference, used for clamping in movement, in the walk area
	/// and in online targets.
	/// </summary>
	float f_upperLimit = 90f;
	float f_lowerLimit = 5f;
	/// <summary>
	/// These two enums are written directly throughout the class; the getters below only read them.
	/// </summary>
	PLAYER_STATE enum_playerState;
	ACTION_TYPE enum_currentAction;
	int i_currentGrabHits;
	/// <summary>
	/// Zero means the captured player is drawn one and two sorting layers above the boss; any other
	/// value replaces that offset.
	/// </summary>
	int i_capturedPlayerLayerBonus;

	//HEALTH
	int i_recharges;

	//MOVIMENT
	int i_currentBounceJumps;
	/// <summary>
	/// Follow-up hits the boss can take while in RECEIVE_DAMAGE before the next qualifying hit
	/// turns into a block; rerolled on every CancelBlock.
	/// </summary>
	int i_currentHitsToBlock;
	/// <summary>
	/// Hits absorbed while blocking before the boss answers with AREA_ATTACK; rerolled in
	/// MakeBlock.
	/// </summary>
	int i_currentHitsInBlockToMakeAreaAttack;
	/// <summary>
	/// Index into setup.list_enemiesLanes of the threshold now in use; set to -1 on a phase change
	/// so the next CALL_ENEMIES scan starts from index 0.
	/// </summary>
	int i_currentLifeLaneToCallEnemies;
	/// <summary>
	/// Counts down on PUNCH_1, AREA_ATTACK, AIR_COUNTER and axe actions; at zero or below,
	/// InputProcessor retargets and refills it.
	/// </summary>
	int i_currentActionsToChange;
	/// <summary>
	/// Grab attacks done in the current grab; compared against setup.i_maxHitsInGrab to decide when
	/// to throw.
	/// </summary>
	int i_currentHitsInGrab;

	float f_firstRangeValue;
	float f_secondRangeValue;
	/// <summary>
	/// Extra offset added to both the ground reference and the transform in one frame; cleared at
	/// the start of each MovimentationProcessor.
	/// </summary>
	float f_displacementToAddInXAxis;
	float f_displacementToAddInYAxis;
	float f_currentTimeToBreakGrab;
	/// <summary>
	/// Jump power used when the next jump starts; each jump-attack bounce multiplies it by the
	/// setup's coefficient of restitution.
	/// </summary>
	float f_lastJumpValue;
	/// <summary>
	/// The f_currentTimeToAuthorize timers are cooldowns that AttackProcessor counts down and
	/// clamps at zero; an attack is only checked once its timer is zero.
	/// </summary>
	float f_currentTimeToAuthorizePunch;
	float f_currentTimeToAuthorizePunchInArea;
	float f_currentTimeToAuthorizeAirCounterAttack;
	float f_currentTimeToAuthorizeAreaAttack;
	float f_currentTimeToAuthorizeAxeAttack;
	/// <summary>
	/// Time left before a ground block ends on its own; every blocked hit resets it to the setup
	/// value.
	/// </summary>
	float f_currentTimeToCancelBlock;
	/// <summary>
	/// Time left in RECEIVE_DAMAGE before LifeProcessor lets the boss return to IDLE.
	/// </summary>
	float f_currentTimeToRecoveryFromDamage;
	/// <summary>
	/// Life fraction at which the boss next goes to the table to call enemies; -1 turns the check
	/// off.
	/// </summary>
	float f_nextLaneForCallEnemies;

	/// <summary>
	/// Life phases: the first recharge sets b_inFirstRange, the second sets b_inSecondRange, and
	/// GetCurrentSetup chooses its setup from them.
	/// </summary>
	bool b_inFirstRange;
	bool b_inSecondRange;
	/// <summary>
	/// One-frame request to start a jump; NormalMovimentationY or JumpOnTheTableMovimentation
	/// clears it and launches.
	/// </summary>
	bool b_makeJump;
	/// <summary>
	/// True from JUMP_ON_THE_TABLE_START until the next animation completes, which turns it into
	/// b_makeJump; movement is frozen meanwhile.
	/// </summary>
	bool b_prepareJumpState;
	bool b_shakeCamInNextGroundTouch;
	/// <summary>
	/// False when boss and captive face the same way; a DownPressed while grabbing flips it
	/// together with the facing.
	/// </summary>
	bool b_frontGrab;
	/// <summary>
	/// Set when PUNCH_1 connects, so the next punch AttackProcessor picks is PUNCH_2; MakeAttack
	/// clears it on each punch.
	/// </summary>
	bool b_firstPunchHit;
	/// <summary>
	/// Makes sure the miss sound plays at most once per attack, whether from the MissAttack event
	/// or from animation end.
	/// </summary>
	bool b_authorizePlayMissAttackSound = true;
	/// <summary>
	/// True from the start of an attack until ConfirmHit reports contact; while true, the attack
	/// counts as a miss.
	/// </summary>
	bool b_missAttack;
	/// <summary>
	/// Direction held for the whole jump attack; InputProcessor keeps pressing that side until it
	/// ends.
	/// </summary>
	bool b_jumpToRight;
	bool b_block;
	/// <summary>
	/// Opened by the AuthorizeDamage animation event; while it is set, a hit can interrupt an
	/// attack in progress.
	/// </summary>
	bool b_authorizeHit;
	/// <summary>
	/// True when the current table visit should recharge life before calling enemies, false when it
	/// only calls enemies.
	/// </summary>
	bool b_recharge;
	bool b_dead;
	/// <summary>
	/// True from JUMP_ON_THE_TABLE_START until the boss lands on the table; hits are ignored and
	/// facing is forced left meanwhile.
	/// </summary>
	bool b_onTableAction;
	/// <summary>
	/// One-shot flag that makes the jump-attack launch lower the landing ground reference by 30
	/// units.
	/// </summary>
	bool b_jumpAttack;
	/// <summary>
	/// Set once StartBattle has run; until then LateUpdate does nothing else.
	/// </summary>
	bool b_startBattle;

	//AREA PLAYER
	float f_highLifeMeter = 0.6f;
	/// <summary>
	/// LifeProcessor shows HIGH above 0.6 of max life, MID above 0.3, LOW otherwise.
	/// </summary>
	float f_normalLifeMeter = 0.3f;
	/// <summary>
	/// Player the AI walks toward; kept between frames and replaced when it is down or the action
	/// counter runs out.
	/// </summary>
	PlayerController controller_target;
	StageReferences stageRef_stageReferences;

	//FORCE MOVIMENT
	bool b_inForcedMovimentation;
	/// <summary>
	/// Forced movement replaces normal movement with a drag-slowed horizontal push; exactly one of
	/// the three flags below chooses what ends it.
	/// </summary>
	bool b_stopForcedMovimentationWithAnimationEndTrigger;
	bool b_stopForcedMovimentationWithGroundTouchTrigger;
	bool b_stopForcedMovimentationWithTimeTrigger;
	bool b_invertSpeedInForcedMovimentation;
	float f_currentTimeToStopForcedMovimentation;
	float f_forcedHorizontalSpeed;
	float f_forcedHorizontalMinSpeed;
	float f_forcedHorizontalDrag;

	//ONLINE MOVIMENT
	Vector2 v2_targetPositionForOnlineMove;
	/// <summary>
	/// Last position and ground reference reported by the owner, used by ForceOnlinePositions to
	/// snap into place.
	/// </summary>
	Vector2 v2_ownerPlayerPosition;
	Vector2 v2_ownerPlayerGroundReference;
	/// <summary>
	/// Per-axis distance under which a non-owner snaps to the online target instead of walking to
	/// it.
	/// </summary>
	float f_onlineMoveStopMargin = 2f;
	/// <summary>
	/// Direction flags set by SetMoveTarget; OnlineFakeInput copies them into the dummy input as
	/// held keys.
	/// </summary>
	bool b_upOnlineMoveBlock;
	bool b_downOnlineMoveBlock;
	bool b_leftOnlineMoveBlock;
	bool b_rightOnlineMoveBlock;
	/// <summary>
	/// Last snapshot received, kept so OnlineFakeInput knows whether the owner was moving or
	/// airborne.
	/// </summary>
	BossVO vo_lastVo;
	/// <summary>
	/// Single BossVO that GetBossVO reuses and overwrites on each call.
	/// </summary>
	BossVO vo_recycleVo;

	#endregion

	#region COLLIDERSRESPONSES

	//REGION CONFIRM HIT

	public override bool GenericHitConfirmation(AttackInfo attackInfo, bool friendlyFire, bool isEnemy, Vector2 otherGroundReference){
		// The lane band defaults to -11 to 9 and is replaced by the attack's custom lane when
		// enabled; a hit outside it, on a dead boss or refused by the multi-hit rule fails before
		// any other check.
		bool hitSuccess = false;
		float lower = -11f;
		float upper = 9f;
		bool ignoreMultHit = false;
		if(attackInfo != null){
			ignoreMultHit = attackInfo.GetIgnoreDamageForMultiHit(this);
			if(attackInfo.GetAttackConfigurations() != null){
				if(attackInfo.GetAttackConfigurations().b_enableCustomLane){
					lower = attackInfo.GetAttackConfigurations().f_lowerLane;
					upper = attackInfo.GetAttackConfigurations().f_upperLane;
				}
			}
		}
		bool inLaneRange = CheckObjectInLane(otherGroundReference, lower, upper, true);
		if(!inLaneRange || GetBossDead() || ignoreMultHit)
			return hitSuccess;
		// A hit lands only across sides: with friendly fire, or when exactly one of the boss and
		// the attacker is flagged as enemy.
		if(friendlyFire || (PlayerIsEnemy() && !isEnemy) || (!PlayerIsEnemy() && isEnemy)){
			hitSuccess = true;
		}
		if(attackInfo != null && attackInfo.GetAttackConfigurations() != null){
			AttackConfigurations configs = attackInfo.GetAttackConfigurations();
			// A positive f_height rejects hits on an airborne boss higher than that above its
			// ground; a negative one needs at least that much height, e.g. -10 fails at height 4.
			if(configs.b_heightDamage){
				float currentHeight = Mathf.Abs(this.GetTransformPosition().y - this.GetGroundReference().y);
				if(configs.f_height >= 0f && InAir && currentHeight > configs.f_height){
					hitSuccess = false;
				}else if(configs.f_height < 0f && currentHeight < Mathf.Abs(configs.f_height)){
					hitSuccess = false;
				}
			}
			// While the boss attacks, an attack whose i_attack is below the current attack's
			// i_defense is shrugged off, e.g. attack 2 against defence 3.
			if(AttackInAction){
				if(GetLastAttackInfo() != null){
					if(GetLastAttackInfo().GetAttackConfigurations() != null){
						if(configs.i_attack < GetLastAttackInfo().GetAttackConfigurations().i_defense){
							hitSuccess = false;
						}
					}
				}
			}
		}
		return hitSuccess;
	}

	/// <summary>
	/// Called when one of the boss's attacks connects; it tells subscribers and plays the hit
	/// sound.
	/// </summary>
	public override void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound){
		//Aqui a animação do player é acertada e foi realizado contato com o outro player
		if(CONFIRM_HIT != null)
			CONFIRM_HIT(this, other);
		// Recording that PUNCH_1 connected lets AttackProcessor choose PUNCH_2 next.
		if(GetCurrentAction() == ACTION_TYPE.PUNCH_1){
			b_firstPunchHit = true;
		}
		PlayConfirmHitSound(GetLastAttackInfo());
		// Clearing the miss flag stops both the MissAttack event and AnimationCompleted from
		// playing the miss sound for this attack.
		b_missAttack = false;
	}

	/// <summary>
	/// Handles a hit in one of three ways: absorbed in block with reduced damage, ignored during
	/// the table sequence, or taken as damage. Only the owner lowers CurrentLife; the result goes
	/// out by RPC unless blockRPC is set, as when replaying a networked hit. Returns true only when
	/// the hit was taken as damage.
	/// </summary>
	public override bool ReceiveHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController hitMe, 
		AttackInfo receivedAttackInfo, Vector3 damageOrigin, bool forceHitSuccess, bool blockRPC = false){
		//Aqui a animação do player é recebida e foi recebido contato com outro player
		if(receivedAttackInfo == null)
			return false;
		if(DeadActionStartCalled || DeadActionFinishCalled)
			return false;
		// Without a setup for the current difficulty and phase, the hit is refused outright.
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return false;
		AttackConfigurations enemyAttackConfigs = receivedAttackInfo.GetAttackConfigurations();
		if(enemyAttackConfigs == null)
			return false;
		tk2dSprite enemySprite = null;
		bool enemyOwner = false;
		if(hitMe != null){
			if(hitMe is NormalPlayerController){
				NormalPlayerController enemyController = (NormalPlayerController)hitMe;
				if(enemyController != null){
					if(enemyController.GetPlayerAnimation() != null){
						enemySprite = enemyController.GetPlayerAnimation().GetSprite();
					}
				}
			}
			enemyOwner = hitMe.GetPlayerIsOwner();
		}
		// True when the damage origin is at or left of the boss; the boss then faces
		// !receiveFromRight, which turns it toward the origin.
		bool receiveFromRight = damageOrigin.x - this.transform.position.x > 0 ? false : true;
		if(RECEIVE_HIT != null){
			RECEIVE_HIT(this, hitMe);
		}
		receivedAttackInfo.AddTargetToCancelHits(this);
		bool receiveInBlock = false;
		bool changeAction = true;
		float currentDamage = 0f;
		// Already blocking: face the attacker, restart the block timer and count this hit toward
		// the area counterattack.
		if(GetPlayerState() == PLAYER_STATE.BLOCK){
			receiveInBlock = true;
			if(!b_onTableAction){
				OrientationIsRight = !receiveFromRight;
				f_currentTimeToCancelBlock = setup.f_timeToCancelBlock;
				// Only the owner counts. When the count reaches zero the hit does no damage and no
				// knockback, and a grounded boss drops the block and answers with AREA_ATTACK.
				if(GetPlayerIsOwner()){
					i_currentHitsInBlockToMakeAreaAttack--;
					if(i_currentHitsInBlockToMakeAreaAttack <= 0){
						changeAction = false;
						if(!InAir){
							BreakGrab(true);
							CancelBlock();
							if(MakeAction(ACTION_TYPE.AREA_ATTACK,OrientationIsRight)){
								RPCSendBossMakeAction(ACTION_TYPE.AREA_ATTACK, OrientationIsRight, GetGroundReference(), GetTransformPosition());
							}
						}
					}else{
						// Blocked damage is scaled by the defence factor, e.g. 20 damage with a
						// factor of 0.25 costs 5 life.
						currentDamage = enemyAttackConfigs.f_damage * setup.f_damageFactorInDefence;
					}
				}
			}
		}else if(i_currentHitsToBlock <= 0 && GetPlayerState() != PLAYER_STATE.JUMP 
			&& GetPlayerState() != PLAYER_STATE.ON_TABLE && !b_onTableAction && !AttackInAction){
			// Reached once the follow-up hits allowed in RECEIVE_DAMAGE have run out and the boss
			// is not jumping, on the table or attacking; this first blocked hit already takes
			// reduced damage and counts toward the counterattack.
			BreakGrab(true);
			receiveInBlock = true;
			MakeBlock();
			currentDamage = enemyAttackConfigs.f_damage * setup.f_damageFactorInDefence;
			f_currentTimeToCancelBlock = setup.f_timeToCancelBlock;
			if(GetPlayerIsOwner()){
				i_currentHitsInBlockToMakeAreaAttack--;
			}
		}
		// Blocked hits always show the purple spark, whatever spark the attack asked for.
		AttackInfo.HIT_SPARK_COLOR sparkColor = enemyAttackConfigs.enum_hitSpark;
		if(receiveInBlock){
			sparkColor = AttackInfo.HIT_SPARK_COLOR.Spark_Dark_Purple;
		}
		Vector2 posiForHitSpark = ShowHitSpark(myCollider, otherCollider, enemySprite, sparkColor);
		if(receiveInBlock){
			if(GetPlayerIsOwner()){
				CurrentLife -= currentDamage;
			}
			// Before the second phase, life cannot fall below setup.f_minLife of max, e.g. 0.2 of
			// 1000 keeps 200; LifeProcessor then sends the boss to the table.
			if(GetLifePercentage() <= setup.f_minLife && !b_inSecondRange){
				if(GetPlayerIsOwner()){
					CurrentLife = setup.f_minLife * GetMaxLife();
				}
			}
			if(changeAction){
				// Knockback at 30% of the attacker's speeds; the boss faces the attacker and the
				// speed is inverted, so it slides away until it touches ground.
				float curRecoveryInStun = 0.3f;
				SetForcedMovimentationWithGroundTouchTrigger(enemyAttackConfigs.f_enemyHorizontalSpeed * curRecoveryInStun, 
					enemyAttackConfigs.f_enemyHorizontalMinSpeed * curRecoveryInStun, 
					enemyAttackConfigs.f_enemyHorizontalDrag, enemyAttackConfigs.f_enemyVerticalSpeed * curRecoveryInStun, true);
			}
			PlayAudio(BossAudioBank.BOSS_SFX.BLOCK, 0, false);
			// blockRPC is set when replaying a hit from the network, so a replayed block is not
			// sent again.
			if(!blockRPC){
				RPCSendBossReceiveHit(hitMe, receivedAttackInfo, damageOrigin, CurrentLife, CurrentStun,
					forceHitSuccess, true, posiForHitSpark);
			}
			// A blocked hit reports false so the attacker does not count it as landed.
			return false;
		}else if(GetPlayerState() == PLAYER_STATE.ON_TABLE || b_onTableAction){
			//DO NOTHING IN FIGHT, JUST IN DIALOG
			return false;
		}else{
			// Hits taken as damage push the boss back at half the attacker's speeds.
			float velocityRecoveryWhenDamaging = 0.5f;
			bool damageStarted = false;
			// A fresh hit only starts the damage state on a grounded boss that is not already hurt
			// or preparing the table jump, and only when it is not attacking or the
			// AuthorizeDamage window is open.
			if(GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && !InAir && !GetInPrepareToJumpState()){
				if(!AttackInAction || b_authorizeHit){
					// Air punches and air kicks cannot start the damage state; they fall through
					// to the attack-scaled damage below.
					if((receivedAttackInfo.enum_attackType != AttackInfo.ATTACK_TYPE.AIR_KICK &&
						receivedAttackInfo.enum_attackType != AttackInfo.ATTACK_TYPE.AIR_PUNCH)){
						BreakGrab(true);
						PlayReceiveHitSound();
						currentDamage = enemyAttackConfigs.f_damage * setup.f_damageFactor;
						f_currentTimeToRecoveryFromDamage = enemyAttackConfigs.f_timeToRecoveryFromDamage;
						enum_playerState = PLAYER_STATE.RECEIVE_DAMAGE;
						OrientationIsRight = !receiveFromRight;
						//CONFIRM RECEIVE HIT
						AttackInAction = false;
						if(GetPlayerAnimation() != null){
							GetPlayerAnimation().SetChangeHitSprite(true);
						}
						SetForcedMovimentationWithGroundTouchTrigger(enemyAttackConfigs.f_enemyHorizontalSpeed * velocityRecoveryWhenDamaging, 
							enemyAttackConfigs.f_enemyHorizontalMinSpeed * velocityRecoveryWhenDamaging, 
							enemyAttackConfigs.f_enemyHorizontalDrag, enemyAttackConfigs.f_enemyVerticalSpeed * velocityRecoveryWhenDamaging, true);
						damageStarted = true;
					}
				}
			}
			// Follow-up hits during RECEIVE_DAMAGE restart recovery and count down
			// i_currentHitsToBlock; the hit that started the damage does not count, so with 3
			// allowed the fourth hit in the combo is the one that blocks.
			if(GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE && !AttackInAction && !damageStarted){
				//CONFIRM RECEIVE HIT
				BreakGrab(true);
				PlayReceiveHitSound();
				currentDamage = enemyAttackConfigs.f_damage * setup.f_damageFactor;
				f_currentTimeToRecoveryFromDamage = enemyAttackConfigs.f_timeToRecoveryFromDamage;
				OrientationIsRight = !receiveFromRight;
				AttackInAction = false;
				if(GetPlayerIsOwner()){
					i_currentHitsToBlock--;
				}
				if(GetPlayerAnimation() != null){
					GetPlayerAnimation().SetChangeHitSprite(true);
				}
				SetForcedMovimentationWithGroundTouchTrigger(enemyAttackConfigs.f_enemyHorizontalSpeed * velocityRecoveryWhenDamaging, 
					enemyAttackConfigs.f_enemyHorizontalMinSpeed * velocityRecoveryWhenDamaging, 
					enemyAttackConfigs.f_enemyHorizontalDrag, enemyAttackConfigs.f_enemyVerticalSpeed * velocityRecoveryWhenDamaging, true);
			}else if(!damageStarted){
				// Any other hit, such as one landing during an attack, only costs life scaled by
				// f_damageFactorInAttack, with no state change or knockback.
				currentDamage = enemyAttackConfigs.f_damage * setup.f_damageFactorInAttack;
			}
			if(GetPlayerIsOwner()){
				CurrentLife -= currentDamage;
			}
			// The same minimum-life floor as in the block branch, here applied on every client
			// rather than only the owner.
			if(GetLifePercentage() <= setup.f_minLife && !b_inSecondRange){
				CurrentLife = setup.f_minLife * GetMaxLife();
			}
			bool validHit = true;
			// A killing hit on the owner is not broadcast; LifeProcessor calls DeadStart on the
			// next frame and RPCSendBossDeath shares the death instead.
			if(CurrentLife <= 0 && GetPlayerIsOwner() && !DeadActionStartCalled){
				validHit = false;
			}
			// Only the client that owns the attacker broadcasts, so each hit goes out once; with
			// no attacker, enemyOwner stays false and nothing is sent.
			if(!blockRPC && validHit && enemyOwner){
				RPCSendBossReceiveHit(hitMe, receivedAttackInfo, damageOrigin, CurrentLife, CurrentStun,
					forceHitSuccess, false, posiForHitSpark);
			}
			return true;
		}
	}

	/// <summary>
	/// Plays the attack's own hit clip, used both when the boss lands a hit and when a remote
	/// player's hit is replayed.
	/// </summary>
	public override void PlayConfirmHitSound(AttackInfo attack){
		if(attack == null)
			return;
		if(attack.GetAttackConfigurations() == null)
			return;
		PlayAudio(attack.GetAttackConfigurations().audioS_hit, 0, false);
	}

	public override void PlayReceiveHitSound(){
		PlayAudio(BossAudioBank.BOSS_SFX.RECEIVE_DAMAGE, 0, false);
	}

	#endregion

	#region BASE

	/// <summary>
	/// Hides the pooled hit sparks, subscribes to sprite and animation callbacks, and binds each
	/// collider to this controller before Start runs.
	/// </summary>
	void Awake(){
		if(list_hitSparks != null){
			foreach(tk2dSpriteAnimator spr in list_hitSparks){
				spr.gameObject.SetActive(false);
				spr.AnimationCompleted += this.HitSparkAnimationCompleted;
			}
		}
		if(GetPlayerAnimation() != null){
			GetPlayerAnimation().ActionAnimationCompleted += this.AnimationCompleted;
			GetPlayerAnimation().ActionAnimationEventTriggered += this.AnimationEventTriggered;
		}
		if(list_colliders != null){
			foreach(BossColliderInfo collider in list_colliders){
				collider.SetPlayerController(this);
			}
		}
		if(GetPlayerAnimation() != null){
			// Start later replaces this facing with b_initialOrientationIsRight.
			OrientationIsRight = GetPlayerAnimation().GetFirstOrientationIsRight();
		}
	}

	/// <summary>
	/// Finds scene singletons that were not assigned, seeds the ground reference from the spawn
	/// position and loads this boss's audio bank.
	/// </summary>
	void Start () {
		if(stageRef_stageReferences == null){
			stageRef_stageReferences = GameObject.FindObjectOfType<StageReferences>();
		}
		if(stageController_stageController == null){
			stageController_stageController = GameObject.FindObjectOfType<StageController>();
		}
		if(stageController_stageController != null){
			RegisterShakeCam();
		}
		SetGroundReference(this.transform.position);
		if(audioBank_myBank == null){
			MasterAudioBank masterBank = GameObject.FindObjectOfType<MasterAudioBank>();
			if(masterBank != null){
				audioBank_myBank = masterBank.GetAudioBank(enum_bankId);
			}
		}
		InitializeVolumes();
		OrientationIsRight = b_initialOrientationIsRight;
		AnimationProcessor();
		// A boss already switched on in the scene starts the fight here; otherwise LateUpdate
		// waits for b_turnOn.
		if(b_turnOn){
			StartBattle();
		}
		// Subscribed here and never removed in this class.
		PhotonManager.OnMasterClientSwitchedEvent += this.MasterChange;
	}

	/// <summary>
	/// Sets starting life from the difficulty and the number of players, primes every cooldown from
	/// the basic setup and starts the wave.
	/// </summary>
	public void StartBattle(){
		b_turnOn = true;
		b_startBattle = true;
		//SET BASIC VALUES
		BossLife curLife = null;
		// A difficulty not listed here leaves curLife null, so life stays at 99999.
		switch(GameState.currentDifficulty){
			case GameState.Game_Difficulty.IZZY:
				curLife = bossLife_easy;
				break;
			case GameState.Game_Difficulty.NORMAL:
				curLife = bossLife_normal;
				break;
			case GameState.Game_Difficulty.HARD:
				curLife = bossLife_hard;
				break;
			case GameState.Game_Difficulty.ELITE:
				curLife = bossLife_elite;
				break;
		}
		//CHECK HOW MANY PLAYERS WILL PLAY THIS BATTLE
		int playersInBoss = 4;
		float life = 99999f;
		float firstRange = 99999f;
		float secondRange = 99999f;
		// The player count defaults to 4 without a stage controller; a count outside 1 to 4 keeps
		// 99999. For example, two players on NORMAL take bossLife_normal.f_lifeForTwoPlayer.
		if(curLife != null){
			if(GetStageController() != null){
				playersInBoss = GetStageController().GetPlayers().Count;
			}
			switch(playersInBoss){
				case 1:
					life = curLife.f_lifeForOnePlayer;
					firstRange = curLife.f_firstRangeForOnePlayer;
					secondRange = curLife.f_secondRangeForOnePlayer;
					break;
				case 2:
					life = curLife.f_lifeForTwoPlayer;
					firstRange = curLife.f_firstRangeForTwoPlayer;
					secondRange = curLife.f_secondRangeForTwoPlayer;
					break;
				case 3:
					life = curLife.f_lifeForThreePlayer;
					firstRange = curLife.f_firstRangeForThreePlayer;
					secondRange = curLife.f_secondRangeForThreePlayer;
					break;
				case 4:
					life = curLife.f_lifeForFourPlayer;
					firstRange = curLife.f_firstRangeForFourPlayer;
					secondRange = curLife.f_secondRangeForFourPlayer;
					break;
				default:
					break;
			}
		}
		//STARTING VALUE
		CurrentLife = life;
		f_firstRangeValue = firstRange;
		f_secondRangeValue = secondRange;
		// Max life is fixed to the starting life, so every later life fraction is measured against
		// it.
		f_maxLife = CurrentLife;
		SetLifeLevel(LIFE_LEVEL.HIGH);
		if(wave_myWave != null){
			wave_myWave.gameObject.SetActive(true);
			// No range flag is set yet, so this is always the Basic setup's wave configuration.
			wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			wave_myWave.StartWave();
		}
		//SETUP FIRST HIT
		BossSetup setup = GetCurrentSetup();
		// Returning here leaves the battle running but with every cooldown at zero.
		if(setup == null)
			return;
		f_currentTimeToAuthorizePunch = setup.f_timeToAuthorizePunch;
		f_currentTimeToAuthorizePunchInArea = setup.f_timeToAuthorizePunchInArea;
		f_currentTimeToAuthorizeAirCounterAttack = setup.f_timeToAuthorizeAirCounterAttack;
		f_currentTimeToAuthorizeAxeAttack = setup.f_timeToAuthorizeAxeAttack;
		f_currentTimeToAuthorizeAreaAttack = setup.f_timeToAuthorizeAreaAttack;
		f_currentTimeToCancelBlock = setup.f_timeToCancelBlock;
		// Unity's integer Random.Range excludes the max, so a min of 2 and a max of 5 gives 2, 3
		// or 4.
		i_currentHitsToBlock = UnityEngine.Random.Range(setup.i_minHitsToBlock, setup.i_maxHitsToBlock);
		//SETUP LIFE LANE TO CALL ENEMIES
		if(setup.list_enemiesLanes != null){
			// The first life lane is element 0; an empty or missing list turns enemy calls off
			// until a recharge.
			if(setup.list_enemiesLanes.Count > 0){
				i_currentLifeLaneToCallEnemies = 0;
				f_nextLaneForCallEnemies = setup.list_enemiesLanes[i_currentLifeLaneToCallEnemies];
			}else{
				f_nextLaneForCallEnemies = -1f;
			}
		}else{
			f_nextLaneForCallEnemies = -1f;
		}
		// Every client starts the battle, but only the owner broadcasts it.
		i_currentActionsToChange = i_totalActionsToChange;
		RPCSendBossTurnOn();
	}

	/// <summary>
	/// Runs in LateUpdate; the call order below matters, since each processor reads the state the
	/// previous ones left.
	/// </summary>
	void LateUpdate () {
		// Until the battle starts, this only checks b_turnOn, which an RPC can set on remote
		// clients.
		if(!b_startBattle){
			if(b_turnOn){
				StartBattle();
			}
			return;
		}
		// When paused offline or while a special plays, sounds are muted and logic is frozen, but
		// animation still updates so the sprite keeps showing.
		if(GetStopedUpdateProcessor() || (StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction){
			EnableAllSFX(false);
			if((StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction)
				AnimationProcessor();
			return;
		}
		EnableAllSFX(true);
		//CHECAR HITREACT E ACERTO NO INICIO DO FRAME
		ReciveDamageInThisFrame = false;
		// These per-frame flags are cleared before any processing so they describe only the
		// current frame.
		HitConfirmation = false;
		// Colliders are matched to the current animation frame first, then life rules run, then
		// attack and grab decisions, then movement with its input, then animation.
		AdjustCollidersAndPivos();
		LifeProcessor();
		//PROCESSAR INPUT DO FRAME
		AttackProcessor();
		GrabProcessor();
		ActionProcessor();
		//PROCESSAR ESTADO DA ACTION FRAME E INPUTS(MOVIMENTAÇÃO E ESPECIAL)
		MovimentationProcessor();
		//ANIMAR EDEFINIR ESTados dos sprites
		AnimationProcessor();
		// The area zones move with the ground reference, not the transform, so a jumping boss
		// still checks at ground level.
		if(go_areas != null){
			go_areas.transform.position = GetGroundReference();
		}
		//TRATAMENTO DO ERROR DE AGARRAR INIMIGO (PARA FIQUE ALOUCADO)
		if(GetPlayerState() != PLAYER_STATE.GRAB){
			i_currentGrabHits = 0;
		}else{
			// Being in GRAB with no captive falls back to IDLE.
			if(GetPlayerCapturedByMe() == null){
				enum_playerState = PLAYER_STATE.IDLE;
			}
		}
		//RESETAR AUTORIZAÇÃO DE GOLPE SE USAR GOLPE ESPECIAL DO TIPO AREA
		if(AttackInAction){
			// While attacking, the hit window is closed again every frame unless the action is
			// AXE_EARTH, so an AuthorizeDamage event stays open only until the next LateUpdate.
			if(GetCurrentAction() != ACTION_TYPE.AXE_EARTH && GetCurrentAction() != ACTION_TYPE.AXE_EARTH
				&& GetCurrentAction() != ACTION_TYPE.AXE_EARTH && GetCurrentAction() != ACTION_TYPE.AXE_EARTH){
				b_authorizeHit = false;
			}
		}
		//CONFIGURAR AREAS AUTORIZANDO O BLOCO
		if(GetPlayerState() == PLAYER_STATE.JUMP || GetPlayerState() == PLAYER_STATE.ON_TABLE){
			if(b_block)
				b_block = false;
		}
		// ChangeOwner runs only on frames where ownership differs from what the photon view last
		// recorded.
		if(this.PhotonViewIsMine != GetPlayerIsOwner()){
			ChangeOwner();
		}
		this.PhotonViewIsMine = GetPlayerIsOwner();
	}

	/// <summary>
	/// Counts down damage recovery, refills life while recharging, and sends the boss to the table
	/// at the minimum life or a call-enemies lane.
	/// </summary>
	protected override void LifeProcessor(){
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return;

		//TRATAR DRAG EM DAMAGE
		if(GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE){
			// When recovery runs out, only the owner returns a grounded boss to IDLE; other
			// clients wait for the owner's snapshot.
			f_currentTimeToRecoveryFromDamage -= GetFrameTime();
			if(f_currentTimeToRecoveryFromDamage <= 0f){
				f_currentTimeToRecoveryFromDamage = 0f;
				if(GetPlayerIsOwner() && !InAir){
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
				}
			}
		}

		//RECHARGE KI 
		if(GetPlayerState() == PLAYER_STATE.ON_TABLE && GetCurrentAction() == ACTION_TYPE.RECHARGE_LOOP){
			// For example, with max life 1000 and a recharge percentage of 0.5, life climbs until
			// it reaches 500, then RECHARGE_END starts.
			CurrentLife += f_rechargeVelocity;
			if(GetLifePercentage() >= setup.f_rechargePercentage){
				CurrentLife = GetMaxLife() * setup.f_rechargePercentage;
				MakeAction(ACTION_TYPE.RECHARGE_END, OrientationIsRight);
			}
		}

		//LETAL BLOW
		if(GetLifePercentage() <= setup.f_minLife && GetPlayerIsOwner()){
			// Life is held at the minimum; in the first two phases a grounded boss jumps to the
			// table with b_recharge set, and an airborne one waits here.
			CurrentLife = setup.f_minLife * GetMaxLife();
			if(!InAir && !b_onTableAction && GetPlayerState() != PLAYER_STATE.ON_TABLE && !b_inSecondRange){
				f_nextLaneForCallEnemies = -1f;
				b_recharge = true;
				if(MakeAction(ACTION_TYPE.JUMP_ON_THE_TABLE_START, OrientationIsRight)){
					RPCSendBossMakeAction(ACTION_TYPE.JUMP_ON_THE_TABLE_START, OrientationIsRight, GetGroundReference(), 
						GetTransformPosition(), true);
				}
			}else if(b_inSecondRange && !b_recharge){
				// In the second range, the minimum is the last stop: life drops to zero and
				// DeadStart follows below.
				CurrentLife = 0;
			}
		}

		//CHECAR CHAMADA POR VIDA DE INIMIGOS
		if(GetLifePercentage() <= f_nextLaneForCallEnemies && GetPlayerIsOwner()
			&& !InAir && !b_onTableAction && GetPlayerState() != PLAYER_STATE.ON_TABLE){
			// Crossing a lane sends the boss to the table just to call enemies; for example, a
			// lane of 0.75 triggers at 740 of 1000 life. Setting -1 stops it from firing again
			// until CALL_ENEMIES picks the next lane.
			f_nextLaneForCallEnemies = -1f;
			b_recharge = false;
			if(MakeAction(ACTION_TYPE.JUMP_ON_THE_TABLE_START, OrientationIsRight)){
				RPCSendBossMakeAction(ACTION_TYPE.JUMP_ON_THE_TABLE_START, OrientationIsRight, GetGroundReference(), 
					GetTransformPosition());
			}
		}
		
		//EXECUTAR MORTE
		if(CurrentLife <= 0f && !DeadActionStartCalled && GetPlayerIsOwner()){
			// Only the owner starts death; other clients receive it through RPCBossDeath.
			DeadStart();
		}

		//TRATAR ANIMAÇÕES DE HP BAIXANDO
		LIFE_LEVEL life_curLife = LIFE_LEVEL.LOW;
		// A max life of zero shows LOW instead of dividing by zero.
		if(GetMaxLife() == 0){
			SetLifeLevel(life_curLife);	
		}else{
			// For example, half life gives 0.5, which is above 0.3 and so shows MID.
			float fCurLifePercent = CurrentLife / GetMaxLife();
			if(fCurLifePercent > f_highLifeMeter){
				life_curLife = LIFE_LEVEL.HIGH;
			}else if(fCurLifePercent > f_normalLifeMeter){
				life_curLife = LIFE_LEVEL.MID;
			}
			SetLifeLevel(life_curLife);
		}
	}

	/// <summary>
	/// Owner-side AI: turns the distance to a chosen target into held directions on the dummy
	/// input, either closing in or backing away.
	/// </summary>
	void InputProcessor(){
		if(GetBossInput() == null)
			return;
		if(GetBossInput().GetDummyInput() == null)
			return;
		// When b_forceInput is set, the dummy input is left as it is, so the fields are not
		// cleared.
		if(GetBossInput().b_forceInput)
			return;
		// Cleared every frame, so only the directions pressed below count.
		GetBossInput().ResetAll();
		// During a jump attack the boss keeps pressing toward the side it jumped to and faces that
		// way.
		if(AttackInAction && GetCurrentAction() == ACTION_TYPE.JUMP_ATTACK){
			if(b_jumpToRight){
				GetBossInput().GetDummyInput().RightPressed = true;
			}else{
				GetBossInput().GetDummyInput().LeftPressed = true;
			}
			OrientationIsRight = b_jumpToRight;
			return;
		}
		if(AttackInAction){
			return;
		}
		if(GetPlayerState() == PLAYER_STATE.ON_TABLE){
			return;
		}
		//PLAYER IDLE DETERMINA ALVO
		InWalkBack = false;
		// The target changes when it is stunned, in dead time or recovering, or after
		// i_totalActionsToChange counted actions; if no other valid player is closer, the boss
		// walks back this frame instead.
		if(controller_target != null){
			//ALVO DE INIMIGO ATUAL - DE GRAÇA
			if(controller_target is NormalPlayerController){
				NormalPlayerController playerController = (NormalPlayerController)controller_target;
				if(playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN 
					|| playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME
					|| playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY
					|| i_currentActionsToChange <= 0){
					i_currentActionsToChange = i_totalActionsToChange;
					PlayerController potentialTarget = stageController_stageController.GetValidClosestPlayer(GetGroundReference());
					if(potentialTarget != null && potentialTarget != controller_target){
						controller_target = potentialTarget;
					}else{
						InWalkBack = true;
					}
				}
			}
		}
		// With no target yet, the closest valid player is taken.
		if(controller_target == null && stageController_stageController != null){
			controller_target = stageController_stageController.GetValidClosestPlayer(GetGroundReference());
		}
		if(controller_target == null)
			return;
		
		// If the target is using a special area or blitz attack, the boss retreats instead of
		// closing in.
		bool killPlayer = false;
		if(controller_target is NormalPlayerController){
			NormalPlayerController playerController = (NormalPlayerController)controller_target;
			if(playerController.AttackInAction && playerController.GetLastAttackInfo() != null){
				if(playerController.GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.SPECIAL_AREA
					|| playerController.GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.BLITZ_KICK
					|| playerController.GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.BLITZ_PUNCH){
					killPlayer = true;
					InWalkBack = true;
				}
			}
		}

		//DISTANCIA
		Vector2 distance = this.controller_target.GetGroundReference() - this.GetGroundReference();
		//PLAYER INPUT
		if(!InWalkBack){
			// Press toward the target only on axes beyond the align margin; for example, with a
			// margin x of 20, a gap of 35 to the right presses Right.
			if(Mathf.Abs(distance.x) > v2_alignMargin.x){
				if(distance.x > 0){
					GetBossInput().GetDummyInput().RightPressed = true;
				}else if(distance.x < 0){
					GetBossInput().GetDummyInput().LeftPressed = true;
				}
			}
			if(Mathf.Abs(distance.y) > v2_alignMargin.y){
				if(distance.y > 0){
					GetBossInput().GetDummyInput().UpPressed = true;
				}else if(distance.y < 0){
					GetBossInput().GetDummyInput().DownPressed = true;
				}
			}
		}else{
			// Fleeing a special: within the lane margin, move away on both axes while still facing
			// the target; outside it, only turn to face the target.
			if(killPlayer){
				if(Mathf.Abs(distance.y) < v2_walkBackMargin.y){
					if(distance.x > 0){
						GetBossInput().GetDummyInput().LeftPressed = true;
						OrientationIsRight = true;
					}else if(distance.x < 0){
						GetBossInput().GetDummyInput().RightPressed = true;
						OrientationIsRight = false;
					}
					if(distance.y > 0){
						GetBossInput().GetDummyInput().DownPressed = true;
					}else if(distance.y < 0){
						GetBossInput().GetDummyInput().UpPressed = true;
					}
				}else{
					if(distance.x > 0){
						OrientationIsRight = true;
					}else if(distance.x < 0){
						OrientationIsRight = false;
					}
				}
			}else{
				// Normal walk back: step away only while closer than v2_walkBackMargin.x, keeping
				// the target in front.
				if(Mathf.Abs(distance.x) < v2_walkBackMargin.x){
					if(distance.x > 0){
						GetBossInput().GetDummyInput().LeftPressed = true;
						OrientationIsRight = true;
					}else if(distance.x < 0){
						GetBossInput().GetDummyInput().RightPressed = true;
						OrientationIsRight = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Applies one frame of movement: builds input, picks a movement mode by priority, moves the
	/// ground reference and the transform, then lands, bounces or clamps to the stage.
	/// </summary>
	protected override void MovimentationProcessor(){
		if(GetBossInput() == null)
			return;
		if(GetBossInput().GetDummyInput() == null)
			return;
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return;
		if(GetStopedMovimentationProcessor())
			return;
		// The owner drives itself with the AI; other clients replay movement toward the owner's
		// reported position.
		if(GetPlayerIsOwner()){
			InputProcessor();
		}else{
			OnlineFakeInput();
		}

		// Displacement is rebuilt every frame by the movement mode chosen below.
		f_displacementToAddInXAxis = 0f;
		f_displacementToAddInYAxis = 0f;
		// Checked in order: forced movement comes first, then preparing the jump, table states,
		// death and block, which all stand still, then normal walking or jumping, then the grab.
		if(InForcedMovimentation){
			ForcedMovimentationXY();
		}else if(GetInPrepareToJumpState()){
			SetCurrentSpeed(Vector2.zero);
		}else if(GetPlayerState() == PLAYER_STATE.ON_TABLE){
			SetCurrentSpeed(Vector2.zero);
		}else if(GetCurrentAction() == ACTION_TYPE.JUMP_ON_THE_TABLE_FINISH || GetCurrentAction() == ACTION_TYPE.JUMP_ON_THE_TABLE_START){
			JumpOnTheTableMovimentation();
		}else if(GetBossDead()){
			SetCurrentSpeed(Vector2.zero);
		}else if(GetPlayerState() == PLAYER_STATE.BLOCK){
			SetCurrentSpeed(Vector2.zero);
		}else if(GetPlayerState() == PLAYER_STATE.IDLE || GetPlayerState() == PLAYER_STATE.JUMP 
			|| GetPlayerState() == PLAYER_STATE.WALK){
			NormalMovimentationX();
			NormalMovimentationY();
		}else if(GetPlayerState() == PLAYER_STATE.GRAB){
			ForceAdjustPivos();
			// A held Down while grabbing swaps front and back grab and turns the boss around.
			if(GetBossInput().GetDummyInput().DownPressed){
				b_frontGrab = !b_frontGrab;
				OrientationIsRight = !OrientationIsRight;
			}
			SetCurrentSpeed(Vector2.zero);
		}else{
			SetCurrentSpeed(Vector2.zero);
		}
		// Displacement moves the ground reference and the transform together, while Translate
		// applies the speed to the transform only, which gives height while airborne.
		SetGroundReference(GetGroundReference().x + f_displacementToAddInXAxis, 
			GetGroundReference().y + f_displacementToAddInYAxis);
		transform.position = new Vector3(transform.position.x + f_displacementToAddInXAxis, 
			transform.position.y + f_displacementToAddInYAxis, transform.position.z);
		transform.Translate(GetCurrentSpeed() * GetFrameTime());

		//TRATA ZONA DE COLISAO QUANDO PLAYER ESTA NO AR,
		//MANDA ATERRISSAR QUANDO ENCONTRA BARREIRA E EMPURA PRA TRAS
		if(InAir){
			// In the air the ground point is clamped to the walkable area; if clamping changed it,
			// this frame's displacement is undone.
			Vector2 curPosi = GetGroundReference();
			Vector2 curPosiWithoutMod = curPosi;
			curPosi = CalculateValidPoint(curPosi);
			if(curPosiWithoutMod != curPosi){
				SetGroundReference(GetGroundReference().x - f_displacementToAddInXAxis, 
					GetGroundReference().y - f_displacementToAddInYAxis);
				transform.position = new Vector3(transform.position.x - f_displacementToAddInXAxis, 
					transform.position.y - f_displacementToAddInYAxis, transform.position.z);
			}
			// The transform's x is forced onto the ground x, so in the air the ground reference
			// sets the horizontal position.
			transform.position = new Vector3(curPosi.x, this.transform.position.y, 
				this.transform.position.z);
			curPosi.y = Mathf.Clamp(curPosi.y, f_lowerLimit, f_upperLimit);
			SetGroundReference(curPosi);
		
			// Above go_airLimit the boss is moved to go_airSpot with its ground set to the table's
			// y, then falls in the FINISH action; without a limit it switches at once.
			if(GetCurrentAction() == ACTION_TYPE.JUMP_ON_THE_TABLE_START){
				if(go_airLimit != null){
					if(GetTransformPosition().y > go_airLimit.transform.position.y){
						transform.position = go_airSpot.transform.position;
						SetXGroundReference(transform.position.x);
						SetYGroundReference(go_table.transform.position.y);
						enum_playerState = PLAYER_STATE.JUMP;
						enum_currentAction = ACTION_TYPE.JUMP_ON_THE_TABLE_FINISH;
						SetCurrentYSpeed(0f);
					}
				}else{
					enum_playerState = PLAYER_STATE.JUMP;
					enum_currentAction = ACTION_TYPE.JUMP_ON_THE_TABLE_FINISH;
				}
			}
			// Landing happens once the transform is down to the ground y and the jump power is
			// spent.
			if(this.transform.position.y <= GetGroundReference().y && CurrentJumpPower <= 0){
				InAir = false;
				this.transform.position = new Vector3(this.transform.position.x,
					GetGroundReference().y, this.transform.position.z);
				SetCurrentSpeed(Vector3.zero);
				PlayAudio(BossAudioBank.BOSS_SFX.LANDS, 0, false);
				if(InForcedMovimentation){
					if(b_stopForcedMovimentationWithGroundTouchTrigger){
						StopForcedMovimentation();
					}
				}else{
					if(GetPlayerState() != PLAYER_STATE.BLOCK){
						//POUSAR DO LEVANTADO
						if(GetCurrentAction() == ACTION_TYPE.JUMP_ON_THE_TABLE_FINISH){
							// Touching down from the table jump starts the table sequence with
							// SMILE, and completes death when the boss was dying.
							b_onTableAction = false;
							OrientationIsRight = true;
							CancelBlock();
							enum_playerState = PLAYER_STATE.ON_TABLE;
							enum_currentAction = ACTION_TYPE.SMILE;
							if(go_table != null){
								transform.position = go_table.transform.position;
							}
							if(b_dead && !DeadActionFinishCalled){
								DeadFinish();
							}
						}else if(AttackInAction){
							//Check bounces at stage
							if(i_currentBounceJumps > 0){
								// Each remaining bounce relaunches with less power; for example,
								// power 100, restitution 0.6 and 2 bounces give 60 and then 36
								// before the boss returns to IDLE.
								i_currentBounceJumps--;
								b_makeJump = true;
								f_lastJumpValue = f_lastJumpValue * setup.f_coefficientOfRestitution;
								InAir = true;
								if(SHAKE_CAM != null){
									SHAKE_CAM();
								}
							}else{
								AttackInAction = false;
								enum_playerState = PLAYER_STATE.IDLE;
								enum_currentAction = ACTION_TYPE.NONE;
							}
						}
					}
				}
				// A camera shake saved for the next landing fires only once, and only when hurt or
				// dead.
				if(GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE || GetBossDead()){
					if(b_shakeCamInNextGroundTouch){
						b_shakeCamInNextGroundTouch = false;
						if(SHAKE_CAM != null){
							SHAKE_CAM();
						}
					}
				}
			}
		}else{
			//TEST LIMIT OF THE SCREEN
			Vector2 posi = new Vector2(transform.position.x, transform.position.y);
			// On the ground the position itself is clamped to the walkable area and the lane
			// limits, then copied into the ground reference.
			posi = CalculateValidPoint(posi);
			posi.y = Mathf.Clamp(posi.y, f_lowerLimit, f_upperLimit);
			transform.position = new Vector3(posi.x, posi.y, transform.position.z);
			SetGroundReference(transform.position.x, transform.position.y);
		}
		//TRATA ESTADO NO AR PARA VOLTAR PARA IDLE OU WALK
		if(InAir){
			// A dead boss in the air is kept in JUMP.
			if(GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE){
				if(GetPlayerState() != PLAYER_STATE.BLOCK){
					if(GetBossDead()){
						enum_playerState = PLAYER_STATE.JUMP;
					}
				}
			}
		}
		//TRATA STARTPOSITION LOCK
		if(GetPlayerState() == PLAYER_STATE.WALK || GetPlayerState() == PLAYER_STATE.JUMP){
			// Walking or jumping turns the boss toward its horizontal speed, except while walking
			// back, preparing the table jump or during the table action.
			if(!InWalkBack && !GetInPrepareToJumpState() && !b_onTableAction){
				if(GetCurrentSpeed().x > 0){
					OrientationIsRight = true;
				}else if(GetCurrentSpeed().x < 0){
					OrientationIsRight = false;
				}
			}
		}
		// The table action always faces left, overriding everything above.
		if(b_onTableAction){
			OrientationIsRight = false;
		}
	}

	#region MOVIMENTATION

	/// <summary>
	/// Horizontal speed from the dummy input: the walking speed on the ground and the air speed
	/// while jumping, where it moves the ground reference.
	/// </summary>
	void NormalMovimentationX(){
		if(GetBossInput() == null)
			return;
		if(GetBossInput().GetDummyInput() == null)
			return;
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return;
		// Left wins when both Left and Right are held; neither held gives zero on the ground.
		float curXSpeed = 0f;
		if(GetInPrepareToJumpState()){
			SetCurrentXSpeed(curXSpeed);
			return;
		}
		if(!InAir){
			//ANDA NO CHAO
			curXSpeed = setup.v2_walkingSpeed.x;
			if(GetBossInput().GetDummyInput().LeftDown){
				curXSpeed = -curXSpeed;
			}else if(GetBossInput().GetDummyInput().RightDown){
			}else{
				curXSpeed = 0;
			}
		}else{
			//ANDA NO AR
			curXSpeed = setup.v2_inAirSpeed.x;
			if(AttackInAction){
				//BLOQUEIA MOVIMENTO HORIZONTAL DO AR NESSE AR COM BASE EM QUANTOS JUMPS
				if(i_currentBounceJumps <= setup.i_stopMovimentationWithXBounces){
					// In a jump attack, horizontal drift stops once the remaining bounces fall to
					// i_stopMovimentationWithXBounces; for example, with a limit of 1 the last
					// bounce lands straight down.
					curXSpeed = 0f;
				}
				if(GetBossInput().GetDummyInput().LeftDown){
					curXSpeed = -curXSpeed;
				}
				// Without Left held the jump attack drifts right; InputProcessor always presses
				// one side during it.
				f_displacementToAddInXAxis = curXSpeed * GetFrameTime();
			}else{
				if(GetBossInput().GetDummyInput().LeftDown){
					curXSpeed = -curXSpeed;
				}else if(GetBossInput().GetDummyInput().RightDown){
				}else{
					curXSpeed = 0;
				}
				f_displacementToAddInXAxis = curXSpeed * GetFrameTime();
			}
		}
		SetCurrentXSpeed(curXSpeed);
		//PLAYER STATE
		if(!InAir && GetPlayerState() != PLAYER_STATE.JUMP){
			// The y part of the speed is still last frame's, since NormalMovimentationY runs after
			// this.
			enum_playerState = PLAYER_STATE.WALK;
			if(GetCurrentSpeed() == Vector2.zero){
				enum_playerState = PLAYER_STATE.IDLE;
			}
		}
	}

	/// <summary>
	/// Vertical motion: lane walking on the ground; while airborne, it integrates jump power into a
	/// rising or falling speed and lets the input shift the lane.
	/// </summary>
	void NormalMovimentationY(){
		if(GetBossInput() == null)
			return;
		if(GetBossInput().GetDummyInput() == null)
			return;
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return;
		float curYSpeed = 0f;
		if(GetInPrepareToJumpState()){
			SetCurrentXSpeed(curYSpeed);
			return;
		}
		// A pending jump starts from the current position with power f_lastJumpValue, which is
		// also how jump-attack bounces relaunch.
		if(b_makeJump){
			b_makeJump = false;
			this.InAir = true;
			CurrentJumpPower = this.f_lastJumpValue;
			SetGroundReference(transform.position);
			SetCurrentYSpeed(0);
			PlayAudio(BossAudioBank.BOSS_SFX.JUMP, 0, false);
			// Only the jump-attack launch lowers the landing ground by 30 units.
			if(b_jumpAttack){
				b_jumpAttack = false;
				SetYGroundReference(GetGroundReference().y - 30f);
			}
		}
		if(!InAir){
			//ANDA NO CHAO
			curYSpeed = setup.v2_walkingSpeed.y;
			if(GetBossInput().GetDummyInput().DownDown){
				curYSpeed = -curYSpeed;
			}else if(GetBossInput().GetDummyInput().UpDown){
			}else{
				curYSpeed = 0;
			}
		}else{
			//ANDA NO AR
			if(CurrentJumpPower > 0f){
				// While rising, power falls by gravity times frame time and the speed is the
				// average of before and after; for example, power 100, gravity 200 and 0.1 s give
				// 80 and a speed of 90.
				float lastJump = CurrentJumpPower;
				CurrentJumpPower -= (Mathf.Abs(f_gravity) * GetFrameTime());
				curYSpeed = (lastJump + Mathf.Abs(CurrentJumpPower)) / 2;
			}else{
				CurrentJumpPower = 0f;
				curYSpeed = GetCurrentSpeed().y - (Mathf.Abs(f_gravity) * GetFrameTime());
			}
			float curAirSpeed = setup.v2_inAirSpeed.y;
			f_displacementToAddInYAxis = 0f;
			// Up and Down shift the lane while airborne, staying inside f_lowerLimit and
			// f_upperLimit.
			if(GetBossInput().GetDummyInput().UpDown){
				if(GetGroundReference().y < f_upperLimit){
					f_displacementToAddInYAxis = curAirSpeed * GetFrameTime();
				}
			}else if(GetBossInput().GetDummyInput().DownDown){
				if(GetGroundReference().y > f_lowerLimit){
					f_displacementToAddInYAxis = -(curAirSpeed * GetFrameTime());
				}
			}
			// While a jump attack is in the air, the current attack is kept as the jump attack.
			if(AttackInAction){
				this.attackInfo_currentAttack = this.attackInfo_jumpAttack;
			}
		}
		SetCurrentYSpeed(curYSpeed);
	}

	/// <summary>
	/// Forced movement: a horizontal push that drag slows down to a floor, plus the same jump and
	/// fall physics as normal movement.
	/// </summary>
	void ForcedMovimentationXY(){
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return;
		float curXSpeed = 0f;
		// For example, speed 50, drag 100 and 0.1 s leave 40; speed never goes below the minimum.
		f_forcedHorizontalSpeed -= f_forcedHorizontalDrag * GetFrameTime();
		if(f_forcedHorizontalSpeed < f_forcedHorizontalMinSpeed){
			f_forcedHorizontalSpeed = f_forcedHorizontalMinSpeed;
		}
		curXSpeed = f_forcedHorizontalSpeed;
		// The push follows facing, and the invert flag sends it backward, as knockback does.
		if(!OrientationIsRight){
			curXSpeed = -curXSpeed;
		}
		if(b_invertSpeedInForcedMovimentation){
			curXSpeed = -curXSpeed;
		}
		SetCurrentXSpeed(curXSpeed);
		// In the air the push also moves the ground reference, since the transform's x follows it.
		if(InAir){
			f_displacementToAddInXAxis = curXSpeed * GetFrameTime();
		}
		float curYSpeed = 0f;
		if(CurrentJumpPower > 0f){
			float lastJump = CurrentJumpPower;
			CurrentJumpPower -= (Mathf.Abs(f_gravity) * GetFrameTime());
			curYSpeed = (lastJump + Mathf.Abs(CurrentJumpPower)) / 2;
		}else if(InAir){
			CurrentJumpPower = 0f;
			curYSpeed = GetCurrentSpeed().y + (-Mathf.Abs(f_gravity) * GetFrameTime());
		}
		SetCurrentYSpeed(curYSpeed);
		// The time trigger counts down with Time.deltaTime rather than GetFrameTime.
		if(b_stopForcedMovimentationWithTimeTrigger){
			f_currentTimeToStopForcedMovimentation -= Time.deltaTime;
			if(f_currentTimeToStopForcedMovimentation <= 0){
				StopForcedMovimentation();
			}
		}
	}

	/// <summary>
	/// Leap from the floor onto the table: a constant drift left, a rise with a power floor, and
	/// lane steering toward go_airSpot until MovimentationProcessor hands over to the fall.
	/// </summary>
	void JumpOnTheTableMovimentation(){
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return;
		//MOVIMENTO X
		float curXSpeed = 0f;
		// Negated, so the boss always drifts left whatever v2_jumpOnTheTableVelocity.x holds.
		curXSpeed = -v2_jumpOnTheTableVelocity.x;
		SetCurrentXSpeed(curXSpeed);
		if(InAir){
			f_displacementToAddInXAxis = curXSpeed * GetFrameTime();
		}		
		//MOVIMENTO Y
		float curYSpeed = 0f;
		// While preparing there is no jump yet; completing the animation sets b_makeJump.
		if(GetInPrepareToJumpState()){
			SetCurrentXSpeed(curYSpeed);
			return;
		}
		// The launch uses the table-jump power instead of f_lastJumpValue.
		if(b_makeJump){
			b_makeJump = false;
			this.InAir = true;
			CurrentJumpPower = v2_jumpOnTheTableVelocity.y;
			SetGroundReference(transform.position);
			SetCurrentYSpeed(0);
		}
		if(GetCurrentAction() == ACTION_TYPE.JUMP_ON_THE_TABLE_START){
			if(InAir){
				float lastJump = CurrentJumpPower;
				CurrentJumpPower -= (Mathf.Abs(f_gravity) * GetFrameTime());
				curYSpeed = (lastJump + Mathf.Abs(CurrentJumpPower)) / 2;
				// The power cannot fall below the floor, so a positive floor keeps the boss
				// climbing until it passes go_airLimit.
				if(CurrentJumpPower < v2_minJumpOnTheTableVelocity.y){
					CurrentJumpPower = v2_minJumpOnTheTableVelocity.y;
				}
				if(go_airSpot != null){
					Vector3 distance = GetGroundReference() 
					- new Vector2(go_airSpot.transform.position.x, go_airSpot.transform.position.y);
					// The lane is steered toward go_airSpot only while more than 5 units away,
					// which stops it wobbling around the spot.
					if(Mathf.Abs(distance.y) > 5f){
						float curAirSpeed = setup.v2_inAirSpeed.y;
						f_displacementToAddInYAxis = 0f;
						if(distance.y < 0f){
							if(GetGroundReference().y < f_upperLimit){
								f_displacementToAddInYAxis = curAirSpeed * GetFrameTime();
							}
						}else if(distance.y > 0f){
							if(GetGroundReference().y > go_airSpot.transform.position.y){
								f_displacementToAddInYAxis = -(curAirSpeed * GetFrameTime());
							}
						}
					}
				}
			}
		}else if(GetCurrentAction() == ACTION_TYPE.JUMP_ON_THE_TABLE_FINISH && InAir){
			// After passing the limit, the boss just falls onto the table under gravity.
			CurrentJumpPower = 0f;
			curYSpeed = GetCurrentSpeed().y - (Mathf.Abs(f_gravity) * GetFrameTime());
		}
		SetCurrentYSpeed(curYSpeed);
	}

	#endregion

	/// <summary>
	/// Owner-side attack choice: counts down cooldowns, scans the players against each area and
	/// starts the single attack with highest priority.
	/// </summary>
	protected override void AttackProcessor(){
		if(GetPlayerState() != PLAYER_STATE.IDLE && GetPlayerState() != PLAYER_STATE.WALK 
			&& GetPlayerState() != PLAYER_STATE.JUMP
			&& GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE
			&& GetPlayerState() != PLAYER_STATE.BLOCK)
			return;
		// No new attack starts mid-attack, before a pending jump or during the table jump.
		if(AttackInAction || GetInPrepareToJumpState() || b_makeJump || GetCurrentAction() == ACTION_TYPE.JUMP_ON_THE_TABLE_START
			|| GetCurrentAction() == ACTION_TYPE.JUMP_ON_THE_TABLE_FINISH)
			return;
		List<PlayerController> list_players = null;
		if(stageController_stageController != null){
			list_players = stageController_stageController.GetPlayers();
		}
		if(list_players == null)
			return;
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return;
		// While blocking, only the block timer runs; a grounded owner leaves the block when it
		// expires, and no attack starts this frame.
		if(GetPlayerState() == PLAYER_STATE.BLOCK){
			f_currentTimeToCancelBlock -= GetFrameTime();
			if(f_currentTimeToCancelBlock <= 0f){
				f_currentTimeToCancelBlock = 0f;
				if(!InAir && GetPlayerIsOwner()){
					CancelBlock();
				}
			}
			return;
		}
		// Remote clients stop here; they get attacks through RPCBossMakeAction.
		if(!GetPlayerIsOwner())
			return;
		f_currentTimeToAuthorizeAreaAttack -= GetFrameTime();
		if(f_currentTimeToAuthorizeAreaAttack <= 0f){
			f_currentTimeToAuthorizeAreaAttack = 0f;
		}
		f_currentTimeToAuthorizeAirCounterAttack -= GetFrameTime();
		if(f_currentTimeToAuthorizeAirCounterAttack <= 0f){
			f_currentTimeToAuthorizeAirCounterAttack = 0f;
		}
		f_currentTimeToAuthorizePunch -= GetFrameTime();
		if(f_currentTimeToAuthorizePunch <= 0f){
			f_currentTimeToAuthorizePunch = 0f;
		}
		f_currentTimeToAuthorizeAxeAttack -= GetFrameTime();
		if(f_currentTimeToAuthorizeAxeAttack <= 0f){
			f_currentTimeToAuthorizeAxeAttack = 0f;
		}
		//LOOK FOR ONE PLAYER IN ANY AREA
		bool lookInPlayerRight = false;
		//PUNCH
		bool authorizeHit = false;
		// Punch: the first active player inside the punch zone and within the lane margin is
		// taken, and the loop stops there.
		if(f_currentTimeToAuthorizePunch <= 0f && !InAir && aabb_punch != null){
			foreach(NormalPlayerController npc in list_players){
				if(npc == null)
					continue;
				if(npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME
					|| npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN
					|| npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
					continue;
				authorizeHit = aabb_punch.GetAABB().CheckPointInsideObject(npc.GetGroundReference());
				if(authorizeHit){
					Vector2 dist = npc.GetGroundReference() - GetGroundReference();
					// Too far off-lane keeps scanning the remaining players.
					if(Mathf.Abs(dist.y) > v2_alignMargin.y){
						authorizeHit = false;
					}else{
						if(GetGroundReference().x > npc.GetGroundReference().x){
							lookInPlayerRight = false;
						}else if(GetGroundReference().x < npc.GetGroundReference().x){
							lookInPlayerRight = true;
						}
						break;
					}
				}
			}
		}
		// The player must stay in range until the in-area delay runs out, counted with
		// Time.deltaTime; after each punch the delay is refilled or zeroed by a coin flip.
		if(authorizeHit){
			f_currentTimeToAuthorizePunchInArea -= Time.deltaTime;
			if(f_currentTimeToAuthorizePunchInArea <= 0f){
				f_currentTimeToAuthorizePunchInArea = 0f;
			}else{
				authorizeHit = false;
			}
		}
		//AXES
		bool authorizeAxeAttack = false;
		// Axes use the same scan with the throw zone and their own cooldown.
		if(f_currentTimeToAuthorizeAxeAttack <= 0f && !InAir && aabb_throwAxe != null){
			foreach(NormalPlayerController npc in list_players){
				if(npc == null)
					continue;
				if(npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME
					|| npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN
					|| npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
					continue;
				authorizeAxeAttack = aabb_throwAxe.GetAABB().CheckPointInsideObject(npc.GetGroundReference());
				if(authorizeAxeAttack){
					Vector2 dist = npc.GetGroundReference() - GetGroundReference();
					if(Mathf.Abs(dist.y) > v2_alignMargin.y){
						authorizeAxeAttack = false;
					}else{
						if(GetGroundReference().x > npc.GetGroundReference().x){
							lookInPlayerRight = false;
						}else if(GetGroundReference().x < npc.GetGroundReference().x){
							lookInPlayerRight = true;
						}
						break;
					}
				}
			}
		}
		//COUNTER
		bool authorizeCounter = false;
		// The counter looks only for airborne players who are not being hurt, and unlike the punch
		// and axe checks it also runs while the boss is in the air.
		if(f_currentTimeToAuthorizeAirCounterAttack <= 0f && aabb_airCounter != null){
			foreach(NormalPlayerController npc in list_players){
				if(npc == null)
					continue;
				if(npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME
					|| npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN
					|| npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY
					|| npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE
					|| npc.InAir == false)
					continue;
				authorizeCounter = aabb_airCounter.GetAABB().CheckPointInsideObject(npc.GetGroundReference());
				if(authorizeCounter){
					Vector2 dist = npc.GetGroundReference() - GetGroundReference();
					if(Mathf.Abs(dist.y) > v2_alignMargin.y){
						authorizeCounter = false;
					}else{
						if(GetGroundReference().x > npc.GetGroundReference().x){
							lookInPlayerRight = false;
						}else if(GetGroundReference().x < npc.GetGroundReference().x){
							lookInPlayerRight = true;
						}
						break;
					}
				}
			}
		}
		//CROSS SIDES ATTACK
		bool authorizeCross = false;
		// The area attack needs two players in the zone on opposite sides; for example, one on the
		// left then one on the right reaches 2, while two on the same side never do.
		int numberOfPlayersInCross = 0;
		bool lastSideValue = false;
		if(f_currentTimeToAuthorizeAreaAttack <= 0f && aabb_areaAttack != null){
			foreach(NormalPlayerController npc in list_players){
				if(npc == null)
					continue;
				if(npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME
					|| npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN
					|| npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
					continue;
				authorizeCross = aabb_areaAttack.GetAABB().CheckPointInsideObject(npc.GetGroundReference());
				if(authorizeCross){
					if(GetGroundReference().x > npc.GetGroundReference().x){
						lookInPlayerRight = false;
					}else if(GetGroundReference().x < npc.GetGroundReference().x){
						lookInPlayerRight = true;
					}
					// Only the first player's side is remembered, and a third player does not
					// change the outcome.
					if(numberOfPlayersInCross == 0){
						numberOfPlayersInCross++;
						lastSideValue = lookInPlayerRight;
					}else if(numberOfPlayersInCross == 1 && lookInPlayerRight != lastSideValue){
						numberOfPlayersInCross++;
					}
					if(numberOfPlayersInCross >= 2){
						break;
					}else{
						authorizeCross = false;
					}
				}
			}
		}
		// Later assignments win, so the priority is area attack, then punch, then axe, then
		// counter. The facing comes from the last scan that found a player in its zone.
		if(authorizeHit || authorizeCross || authorizeCounter || authorizeAxeAttack){
			ACTION_TYPE attached = ACTION_TYPE.NONE;
			if(authorizeCounter){
				attached = ACTION_TYPE.AIR_COUNTER;
			}
			if(authorizeAxeAttack){
				// The integer Random.Range excludes 4, giving each axe a one-in-four chance.
				int randomized = UnityEngine.Random.Range(0, 4);
				switch(randomized){
					case 0:
						attached = ACTION_TYPE.AXE_FIRE;
						break;
					case 1:
						attached = ACTION_TYPE.AXE_ICE;
						break;
					case 2:
						attached = ACTION_TYPE.AXE_THUNDER;
						break;
					default:
						attached = ACTION_TYPE.AXE_EARTH;
						break;
				}
			}
			if(authorizeHit){
				attached = ACTION_TYPE.PUNCH_1;
				if(b_firstPunchHit){
					attached = ACTION_TYPE.PUNCH_2;
				}
			}
			if(authorizeCross){
				attached = ACTION_TYPE.AREA_ATTACK;
			}
			OrientationIsRight = lookInPlayerRight;
			// MakeAction returns true whenever a setup exists, so the RPC goes out even if
			// MakeAttack refused the attack.
			if(MakeAction(attached,OrientationIsRight)){
				RPCSendBossMakeAction(attached, OrientationIsRight, GetGroundReference(), GetTransformPosition());
			}
		}
	}

	/// <summary>
	/// Starts one attack: sets state and action, picks its AttackInfo, starts any attack
	/// displacement and plays its animation.
	/// </summary>
	void MakeAttack(ACTION_TYPE action, bool side){
		if(GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE || AttackInAction || GetInPrepareToJumpState() 
			|| b_makeJump)
			return;
		if(action == ACTION_TYPE.NONE)
			return;
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return;
		// Action and facing are written before the checks below.
		enum_currentAction = action;
		OrientationIsRight = side;
		AttackInfo curAttackInAction = null;
		switch (GetCurrentAction()) {
			// Both punches clear b_firstPunchHit, so after PUNCH_2 the chain starts over at
			// PUNCH_1.
			case ACTION_TYPE.PUNCH_1:
				enum_playerState = PLAYER_STATE.ATTACK;
				curAttackInAction = this.attackInfo_punch1;
				b_firstPunchHit = false;
				break;
			case ACTION_TYPE.PUNCH_2:
				enum_playerState = PLAYER_STATE.ATTACK;
				curAttackInAction = this.attackInfo_punch2;
				b_firstPunchHit = false;
				break;
			case ACTION_TYPE.AREA_ATTACK:
				enum_playerState = PLAYER_STATE.ATTACK;
				curAttackInAction = this.attackInfo_areaAttack;
				break;
			case ACTION_TYPE.AIR_COUNTER:
				enum_playerState = PLAYER_STATE.ATTACK;
				curAttackInAction = this.attackInfo_areaAttack;
				f_currentTimeToAuthorizeAirCounterAttack = setup.f_timeToAuthorizeAirCounterAttack;
				break;
			// Each grab attack counts toward i_maxHitsInGrab, and the throw resets the count.
			case ACTION_TYPE.GRAB_ATTACK:
				enum_playerState = PLAYER_STATE.GRAB;
				curAttackInAction = this.attackInfo_grabAttack;
				i_currentHitsInGrab++;
				break;
			case ACTION_TYPE.GRAB_THROW:
				enum_playerState = PLAYER_STATE.GRAB;
				curAttackInAction = this.attackInfo_grabThrow;
				i_currentHitsInGrab = 0;
				break;
			// Each axe throw closes the hit window until AuthorizeDamage opens it again.
			case ACTION_TYPE.AXE_FIRE:
				enum_playerState = PLAYER_STATE.ATTACK;
				curAttackInAction = this.attackInfo_throwFireAxe;
				b_authorizeHit = false;
				break;
			case ACTION_TYPE.AXE_ICE:
				enum_playerState = PLAYER_STATE.ATTACK;
				curAttackInAction = this.attackInfo_throwIceAxe;
				b_authorizeHit = false;
				break;
			case ACTION_TYPE.AXE_THUNDER:
				enum_playerState = PLAYER_STATE.ATTACK;
				curAttackInAction = this.attackInfo_throwThunderAxe;
				b_authorizeHit = false;
				break;
			case ACTION_TYPE.AXE_EARTH:
				enum_playerState = PLAYER_STATE.ATTACK;
				curAttackInAction = this.attackInfo_throwEarthAxe;
				b_authorizeHit = false;
				break;
			// The jump attack needs no animation or displacement here: it stores the jump power
			// and bounce count and leaves the launch to b_makeJump.
			case ACTION_TYPE.JUMP_ATTACK:
				enum_playerState = PLAYER_STATE.JUMP;
				b_makeJump = true;
				this.AttackInAction = true;
				this.b_jumpToRight = OrientationIsRight;
				this.f_lastJumpValue = setup.f_jumpPower;
				this.i_currentBounceJumps = setup.i_bounceJumps;
				attackInfo_currentAttack = this.attackInfo_jumpAttack;
				b_jumpAttack = true;
				return;
			default:
				return;
		}
		if(curAttackInAction == null)
			return;
		// Every attack starts as a miss until ConfirmHit reports contact.
		curAttackInAction.ResetLevel();
		b_authorizePlayMissAttackSound = true;
		b_missAttack = true;
		if(curAttackInAction.GetAttackConfigurations() == null)
			return;
		AttackInAction = true;
		// Attack displacement ends when the animation ends and is not inverted, so the boss lunges
		// the way it faces.
		if(curAttackInAction.b_attackDisplacementEnabled){
			SetForcedMovimentationWithAnimationEndTrigger(curAttackInAction.GetAttackConfigurations().f_attackDisplacementInX, 
				curAttackInAction.GetAttackConfigurations().f_attackMinDisplacementInX, 
				curAttackInAction.GetAttackConfigurations().f_attackDisplacementDrag, 0f, false);
		}
		if(GetPlayerAnimation() != null){
			if(!string.IsNullOrEmpty(curAttackInAction.GetAttackConfigurations().str_animation)){
				GetPlayerAnimation().PlayAnimation(curAttackInAction.GetAttackConfigurations().str_animation);
			}
		}
		attackInfo_currentAttack = curAttackInAction;
	}

	/// <summary>
	/// Updates the sprite and sorting layers, drawing a grabbed player in front of the boss.
	/// </summary>
	protected override void AnimationProcessor(){
		if(GetPlayerAnimation() == null)
			return;
		// During a special the sprite is forced to show, even when animation updates are stopped.
		if(StageController.SpecialInAction){
			GetPlayerAnimation().ForceSpriteAnimationExibition();
		}
		if(GetStopedAnimationUpdate())
			return;
		GetPlayerAnimation().UpdateAnimation();
		if(GetPlayerState() == PLAYER_STATE.GRAB 
			&& GetPlayerCapturedByMe() != null 
			&& GetPlayerCapturedByMe().GetPlayerAnimation() != null){
			GetPlayerAnimation().MakeLayerSorting();
			int curMyLayer = GetPlayerAnimation().GetPlayerSortingOrder();
			// For example, with the boss on sorting order 10, the captive's base and front layers
			// go to 11 and 12.
			if(i_capturedPlayerLayerBonus == 0){
				GetPlayerCapturedByMe().GetPlayerAnimation().ForceSpriteBaseLayer(curMyLayer + 1);
				GetPlayerCapturedByMe().GetPlayerAnimation().ForceSpriteFrontLayer(curMyLayer + 2);
			}else{
				GetPlayerCapturedByMe().GetPlayerAnimation().ForceSpriteBaseLayer(curMyLayer + i_capturedPlayerLayerBonus);
				GetPlayerCapturedByMe().GetPlayerAnimation().ForceSpriteFrontLayer(curMyLayer + i_capturedPlayerLayerBonus + 1);
			}
		}else{
			GetPlayerAnimation().MakeLayerSorting();
		}
	}

	/// <summary>
	/// Animation-end hook: ends animation-bound forced movement, starts a pending table jump, wraps
	/// up attacks with their cooldowns, and steps through the table sequence.
	/// </summary>
	protected override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip){
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return;
		if(InForcedMovimentation && this.b_stopForcedMovimentationWithAnimationEndTrigger){
			StopForcedMovimentation();
		}
		// Completing the preparation animation launches the jump on the next movement frame.
		if(GetInPrepareToJumpState()){
			b_prepareJumpState = false;
			b_makeJump = true;
		}else if(AttackInAction){
			switch (GetCurrentAction()) {
				// Finishing a punch restarts the punch cooldown and, with even odds, either
				// refills the in-area delay or clears it.
				case ACTION_TYPE.PUNCH_1:
					AttackInAction = false;
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					f_currentTimeToAuthorizePunch = setup.f_timeToAuthorizePunch;
					if(UnityEngine.Random.Range(0f, 1f) < 0.5){
						f_currentTimeToAuthorizePunchInArea = setup.f_timeToAuthorizePunchInArea;
					}else{
						f_currentTimeToAuthorizePunchInArea = 0f;
					}
					//AUTHORIZE PUNCH2
					if(GetPlayerIsOwner() && controller_target != null && controller_target is NormalPlayerController){
						// The owner chains PUNCH_2 at once unless the target is stunned or in dead
						// time.
						NormalPlayerController playerController = (NormalPlayerController)controller_target;
						if(playerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN 
							&& playerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME){
							if(MakeAction(ACTION_TYPE.PUNCH_2, this.OrientationIsRight)){
								RPCSendBossMakeAction(ACTION_TYPE.PUNCH_2, OrientationIsRight, GetGroundReference(), GetTransformPosition());
							}
						}
					}
					break;
				case ACTION_TYPE.PUNCH_2:
					AttackInAction = false;
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					f_currentTimeToAuthorizePunch = setup.f_timeToAuthorizePunch;
					if(UnityEngine.Random.Range(0f, 1f) < 0.5){
						f_currentTimeToAuthorizePunchInArea = setup.f_timeToAuthorizePunchInArea;
					}else{
						f_currentTimeToAuthorizePunchInArea = 0f;
					}
					break;
				// Grab loop: with a max of 3, GrabPlayer's attack counts 1, two more follow, and
				// the third completion throws. Losing the captive ends the grab.
				case ACTION_TYPE.GRAB_ATTACK:
					if(GetPlayerCapturedByMe() == null){
						AttackInAction = false;
						enum_playerState = PLAYER_STATE.IDLE;
						enum_currentAction = ACTION_TYPE.NONE;
						i_currentGrabHits = 0;
						f_currentTimeToAuthorizePunch = setup.f_timeToAuthorizePunch;
						if(UnityEngine.Random.Range(0f, 1f) < 0.5){
							f_currentTimeToAuthorizePunchInArea = setup.f_timeToAuthorizePunchInArea;
						}else{
							f_currentTimeToAuthorizePunchInArea = 0f;
						}
					}else{
						if(i_currentHitsInGrab < setup.i_maxHitsInGrab){
							AttackInAction = false;
							enum_playerState = PLAYER_STATE.GRAB;
							MakeAction(ACTION_TYPE.GRAB_ATTACK, OrientationIsRight);
						}else{
							AttackInAction = false;
							enum_playerState = PLAYER_STATE.GRAB;
							MakeAction(ACTION_TYPE.GRAB_THROW, OrientationIsRight);
						}
					}
					break;
				case ACTION_TYPE.GRAB_THROW:
					AttackInAction = false;
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					f_currentTimeToAuthorizeAreaAttack = setup.f_timeToAuthorizeAreaAttack;
					break;
				case ACTION_TYPE.AREA_ATTACK:
					AttackInAction = false;
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					f_currentTimeToAuthorizeAreaAttack = setup.f_timeToAuthorizeAreaAttack;
					break;
				case ACTION_TYPE.AIR_COUNTER:
					AttackInAction = false;
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					f_currentTimeToAuthorizeAreaAttack = setup.f_timeToAuthorizeAirCounterAttack;
					break;
				case ACTION_TYPE.AXE_FIRE:
				case ACTION_TYPE.AXE_ICE:
				case ACTION_TYPE.AXE_EARTH:
				case ACTION_TYPE.AXE_THUNDER:
					AttackInAction = false;
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					f_currentTimeToAuthorizeAxeAttack = setup.f_timeToAuthorizeAxeAttack;
					break;
			}
			// If no hit was confirmed and the MissAttack event did not already play it, the miss
			// sound plays now.
			if(b_missAttack){
				if(b_authorizePlayMissAttackSound){
					PlayAudio(GetLastAttackInfo().GetAttackConfigurations().audioS_miss, 0, false);
					b_authorizePlayMissAttackSound = false;
				}
			}
			b_authorizePlayMissAttackSound = false;
		}else if(GetPlayerState() == PLAYER_STATE.ON_TABLE){
			// Table sequence: SMILE leads to RECHARGE_START or CALL_ENEMIES; RECHARGE_START leads
			// to a looping RECHARGE_LOOP; RECHARGE_END leads to CALL_ENEMIES; CALL_ENEMIES leaves
			// with a JUMP_ATTACK.
			if(!GetBossDead()){
				if(GetCurrentAction() == ACTION_TYPE.SMILE){
					if(b_recharge){
						MakeAction(ACTION_TYPE.RECHARGE_START, OrientationIsRight);
					}else{
						MakeAction(ACTION_TYPE.CALL_ENEMIES, OrientationIsRight);
					}
				}else if(GetCurrentAction() == ACTION_TYPE.RECHARGE_START){
					// RECHARGE_LOOP ends only when LifeProcessor reaches the recharge percentage,
					// so the recovery sound loops on channel 1 until RECHARGE_END stops it.
					MakeAction(ACTION_TYPE.RECHARGE_LOOP, OrientationIsRight);
					PlayAudio(BossAudioBank.BOSS_SFX.RECOVERY, 1, true);
				}else if(GetCurrentAction() == ACTION_TYPE.RECHARGE_END){
					// Life is set exactly to the recharge percentage, which covers any overshoot
					// from the loop.
					CurrentLife = GetMaxLife() * setup.f_rechargePercentage;
					StopAudio(1);
					MakeAction(ACTION_TYPE.CALL_ENEMIES, OrientationIsRight);
				}else if(GetCurrentAction() == ACTION_TYPE.CALL_ENEMIES){
					MakeAction(ACTION_TYPE.JUMP_ATTACK, OrientationIsRight);
				}
			}
		}
	}

	/// <summary>
	/// Runs the commands in a frame's event text. Spaces are removed and the text split on "||", so
	/// "ClipJump || AuthorizeDamage" runs two commands in order.
	/// </summary>
	protected override void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber){
		//COLLECT NOTICES AT CLIP
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return;
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNumber);
		string[] curNotificationCompleteString = new string[] { "||" };
		string[] curNotification = frame.eventInfo.Replace(" ", string.Empty).Split(curNotificationCompleteString
			, System.StringSplitOptions.None);
		foreach(string curCommand in curNotification){
			// Ignored unless forced movement is active.
			if(curCommand == "ForceMovimentationXSpeed"){
				//ACRESCENTA OU INVERTE A FORCE MOVENDO UMA FORÇA ADENTRO DA ANIMACAO
				if(InForcedMovimentation){
					// Setting the speed and its floor to the same value keeps the push constant,
					// since drag never takes it below the floor.
					f_forcedHorizontalSpeed = frame.eventFloat;
					this.f_forcedHorizontalMinSpeed = frame.eventFloat;
				}
			}else if(curCommand == "CreateEnergyBall"){
				//MOSTRAR PROJETIL PELO NOME DO COLIDER
				if(GetLastAttackInfo() == null)
					continue;
				if(GetLastAttackInfo().GetAttackConfigurations() == null)
					continue;
				// Energy balls come from each P_BULLET collider of the current sprite frame: a
				// pooled ball by index is reused (disabled first if active), otherwise the prefab
				// is instantiated.
				tk2dSpriteDefinition def = GetPlayerAnimation().GetSprite().CurrentSprite;
				foreach(tk2dSpriteColliderDefinition col in def.customColliders){
					switch(col.name){
						case "P_BULLET":
							if(GetLastAttackInfo().GetAttackConfigurations().EnergyBall_bullet != null 
								|| GetLastAttackInfo().GetAttackConfigurations().i_energyBallIndex > -1){
								EnergyBall curEnergyBall = GetEnergyBall(GetLastAttackInfo().GetAttackConfigurations().i_energyBallIndex);
								bool createNew = true;
								if(curEnergyBall != null){
									createNew = false;
									if(curEnergyBall.GetActiveEnergyBall()){
										curEnergyBall.DisableEnergyBall();
									}
								}
								if(createNew){
									if(GetLastAttackInfo().GetAttackConfigurations().EnergyBall_bullet != null){
										curEnergyBall = GameObject.Instantiate<EnergyBall>(GetLastAttackInfo().GetAttackConfigurations().EnergyBall_bullet);
									}else{
										// This break leaves only the switch; the collider loop
										// carries on.
										break;
									}
								}
								// The collider offset is mirrored on x when facing left.
								Vector3 curPosi = this.transform.position + col.origin;
							if(!OrientationIsRight){
									curPosi.x = this.transform.position.x - col.origin.x;
								}
								curEnergyBall.transform.position = curPosi;
								bool iniRight = false;
								// A negative event int starts the ball moving right.
								if(frame.eventInt < 0)
									iniRight = true;
								curEnergyBall.Setup(this, GetPlayerAnimation().GetSprite(), iniRight);
								curEnergyBall.EnableEnergyBall(!createNew);
							}
							break;
						default:
							break;
					}
				}
			}else if(curCommand == "AuthorizeDamage"){
				//AUTORIZAR ACERTO XUXU
				this.b_authorizeHit = true;
			}else if(curCommand == "MissAttack"){
				//PEDIR PARA NAO PROCESSAR ACERTOS NA ANIMAÇÃO ATUAL
				//NÃO PROCESSA COLISÃO NA ANIMAÇÃO ATUAL
				if(b_missAttack){
					// Only plays the miss sound early; nothing else is affected.
					if(b_authorizePlayMissAttackSound){
						PlayAudio(GetLastAttackInfo().GetAttackConfigurations().audioS_miss, 0, false);
						b_authorizePlayMissAttackSound = false;
					}
				}
			}else if(curCommand == "ClipThrown"){
				// The remaining commands only play sounds from the boss bank on channel 0.
				PlayAudio(BossAudioBank.BOSS_SFX.THROWN, 0, false);
			}else if(curCommand == "ClipAreaAttack"){
				PlayAudio(BossAudioBank.BOSS_SFX.AREA_ATTACK, 0, false);
			}else if(curCommand == "ClipWhistle"){
				PlayAudio(BossAudioBank.BOSS_SFX.WHISTLE, 0, false);
			}else if(curCommand == "ClipThrownAxe"){
				PlayAudio(BossAudioBank.BOSS_SFX.THROWN_AXE, 0, false);
			}else if(curCommand == "ClipCreateAxe"){
				PlayAudio(BossAudioBank.BOSS_SFX.CREATE_AXE, 0, false);
			}else if(curCommand == "ClipJump"){
				PlayAudio(BossAudioBank.BOSS_SFX.JUMP, 0, false);
			}else if(curCommand == "ClipAxeHit"){
				PlayAudio(BossAudioBank.BOSS_SFX.AXE_HIT, 0, false);
			}else if(curCommand == "ClipAxeHide"){
				PlayAudio(BossAudioBank.BOSS_SFX.AXE_HIDE, 0, false);
			}else if(curCommand == "ClipRecovery"){
				PlayAudio(BossAudioBank.BOSS_SFX.RECOVERY, 0, false);
			}else if(curCommand == "ClipSmile"){
				PlayAudio(BossAudioBank.BOSS_SFX.SMILE, 0, false);
			}else if(curCommand == "PlayReceiveHit"){
				PlayReceiveHitSound();
			}
		}
	}

	#endregion

	#region ACTIONTRIGGERS

	/// <summary>
	/// Begins death once: clears timers and jump requests, ends the wave, kills the spawned enemies
	/// and jumps to the table, where landing calls DeadFinish.
	/// </summary>
	protected override void DeadStart(){
		if(DeadActionStartCalled)
			return;
		f_currentTimeToAuthorizePunch = 0;
		f_currentTimeToAuthorizePunchInArea = 0;
		f_currentTimeToAuthorizeAirCounterAttack = 0;
		f_currentTimeToAuthorizeAreaAttack = 0;
		f_currentTimeToCancelBlock = 0;
		f_currentTimeToAuthorizeAxeAttack = 0;
		f_currentTimeToRecoveryFromDamage = 0;
		b_prepareJumpState = false;
		b_makeJump = false;
		// Set before the RPC and callbacks, so RPC senders and ReceiveHit stop acting from now on.
		DeadActionStartCalled = true;
		AttackInAction = false;
		b_dead = true;
		BreakGrab(true);
		ClearAllSFX();
		if(wave_myWave != null){
			wave_myWave.FinishWave();
		}
		if(stageController_stageController != null){
			List<PlayerController> controllers = stageController_stageController.GetEnemyList();
			foreach(PlayerController player in controllers){
				player.KillPlayer();	
			}
		}
		// Death reuses the table jump; the landing branch in MovimentationProcessor sees b_dead
		// and finishes it.
		MakeAction(ACTION_TYPE.JUMP_ON_THE_TABLE_START, OrientationIsRight);
		if(DEAD_START != null)
			DEAD_START(this, GetGroundReference());
		// Only the owner broadcasts, and the receiving RPC calls DeadStart again on the others.
		if(GetPlayerIsOwner()){
			RPCSendBossDeath(GetGroundReference(), GetTransformPosition());
		}
	}

	/// <summary>
	/// Runs once on landing after death: silences all sound and raises DEAD.
	/// </summary>
	protected override void DeadFinish(){
		if(DeadActionFinishCalled)
			return;
		ClearAllSFX();
		EnableAllSFX(false);
		DeadActionFinishCalled = true;
		if(DEAD != null)
			DEAD(this, GetGroundReference());
	}

	#endregion
	
	#region GRABBING

	/// <summary>
	/// Keeps the grab consistent: a GRAB state with no captive, or a captive outside GRAB, breaks
	/// the grab.
	/// </summary>
	void GrabProcessor(){
		if((GetPlayerState() == PLAYER_STATE.GRAB && GetPlayerCapturedByMe() == null)
			|| (GetPlayerState() != PLAYER_STATE.GRAB && GetPlayerCapturedByMe() != null)){
			BreakGrab(true);
		}
	}

	/// <summary>
	/// Releases any captive and leaves the boss IDLE. Outside GRAB it also ends any running attack,
	/// which is why ReceiveHit and the table jump call it to cancel moves.
	/// </summary>
	public override void BreakGrab(bool selfCall, bool blockRpc = false){
		if(GetPlayerState() != PLAYER_STATE.GRAB){
			AttackInAction = false;
		}
		// Each branch below ends in IDLE with the captive told to break free, and sends the RPC
		// unless blockRpc is set.
		f_currentTimeToBreakGrab = 0;
		if(selfCall){
			if(GetPlayerState() == PLAYER_STATE.GRAB){
				enum_playerState = PLAYER_STATE.IDLE;
				if(GetPlayerCapturedByMe() != null){
					GetPlayerCapturedByMe().BreakGrab(false);
					if(!blockRpc){
						RPCSendBossBreakGrab();
					}
				}
			}else{
				if(GetPlayerCapturedByMe() != null){
					GetPlayerCapturedByMe().BreakGrab(false);
					if(!blockRpc){
						RPCSendBossBreakGrab();
					}
				}
				enum_playerState = PLAYER_STATE.IDLE;
			}
		}else{
			if(GetPlayerCapturedByMe() != null){
				GetPlayerCapturedByMe().BreakGrab(false);
				if(!blockRpc){
					RPCSendBossBreakGrab();
				}
			}
			enum_playerState = PLAYER_STATE.IDLE;
		}
		// Grab counters and the captive reference are cleared in every case.
		i_currentHitsInGrab = 0;
		controller_playerCapturedByMe = null;
	}

	/// <summary>
	/// Takes hold of a player and starts the first grab attack; blockRpc is set when replaying a
	/// remote grab so it is not sent again.
	/// </summary>
	public override void GrabPlayer(PlayerController capturedPlayer, bool blockRpc = false){
		if(capturedPlayer == null){
			return;
		}
		// Breaking any old grab first clears AttackInAction, so the GRAB_ATTACK below is not
		// refused.
		BreakGrab(true);
		ForceAdjustPivos();
		capturedPlayer.CapturedByPlayer(this);
		controller_playerCapturedByMe = capturedPlayer;
		// A front grab is when the two face each other; facing the same way means the captive was
		// caught from behind.
		b_frontGrab = true;
		if(this.OrientationIsRight && capturedPlayer.OrientationIsRight
			|| !this.OrientationIsRight && !capturedPlayer.OrientationIsRight){
			b_frontGrab = false;
		}
		enum_playerState = PLAYER_STATE.GRAB;
		i_capturedPlayerLayerBonus = 0;
		MakeAction(ACTION_TYPE.GRAB_ATTACK, OrientationIsRight);
		PlayAudio(BossAudioBank.BOSS_SFX.GRAB, 0, false);
		if(!blockRpc){
			RPCSendBossGrabPlayer();
		}
	}

	/// <summary>
	/// Places the grab pivot from the P_GRAB collider of a fixed sprite, so the captive lines up
	/// before the grab animation's own frames arrive.
	/// </summary>
	void ForceAdjustPivos(){
		if(collectionData_playerSprites == null)
			return;
		
		//PEGAR DE UM SPRITE DE RESTART E SETAR O PIVO PARA ELE
		//GRABPIVO
		if(!string.IsNullOrEmpty(str_grabPositionSpriteNameInCollection)){
			tk2dSpriteDefinition spriteDef = AuthorizeAnimation.GetSpriteDefinition(this.collectionData_playerSprites, 
				str_grabPositionSpriteNameInCollection);
			if(spriteDef != null){
				foreach(tk2dSpriteColliderDefinition colliderDef in spriteDef.customColliders){
					if(colliderDef.name == "P_GRAB"){
						if(go_grabPivo != null){
							// The collider offset is added to the boss position, mirrored on x
							// when facing left.
							Vector3 altPosi = this.transform.position;
							altPosi.y += colliderDef.origin.y;
							if(OrientationIsRight){
								altPosi.x += colliderDef.origin.x;
							}else{
								altPosi.x -= colliderDef.origin.x;
							}
							go_grabPivo.transform.position = altPosi;
						}
					}
				}
			}
		}
	}

	#endregion
	
	#region OTHERS

	//FOR X AXIS
	void StopForcedMovimentation(){
		// Ends forced movement and clears every trigger and speed, so the next one starts clean.
		InForcedMovimentation = false;
		b_stopForcedMovimentationWithAnimationEndTrigger = false;
		b_stopForcedMovimentationWithGroundTouchTrigger = false;
		b_stopForcedMovimentationWithTimeTrigger = false;
		f_currentTimeToStopForcedMovimentation = 0f;
		f_forcedHorizontalSpeed = 0f;
		f_forcedHorizontalMinSpeed = 0f;
		f_forcedHorizontalDrag = 0f;
		b_invertSpeedInForcedMovimentation = false;
	}
	
	/// <summary>
	/// The three setters differ only in what ends the push: the animation end here, landing, or a
	/// timer. A positive yPower also launches the boss from its current ground position.
	/// </summary>
	void SetForcedMovimentationWithAnimationEndTrigger(float xSpeed, float xMinSpeed, float xDrag, float yPower, bool invertVelocity){
		InForcedMovimentation = true;
		b_stopForcedMovimentationWithAnimationEndTrigger = true;
		b_stopForcedMovimentationWithGroundTouchTrigger = false;
		b_stopForcedMovimentationWithTimeTrigger = false;
		f_currentTimeToStopForcedMovimentation = 0f;
		f_forcedHorizontalSpeed = xSpeed;
		f_forcedHorizontalMinSpeed = xMinSpeed;
		f_forcedHorizontalDrag = xDrag;
		CurrentJumpPower = yPower;
		b_invertSpeedInForcedMovimentation = invertVelocity;
		// A grounded boss takes its current position as the ground to land on again.
		if(CurrentJumpPower > 0f){
			SetCurrentYSpeed(0f);
			if(!InAir){
				SetGroundReference(this.transform.position);
			}
			InAir = true;
		}
	}
	
	/// <summary>
	/// Used for hit knockback: the push lasts until the boss touches ground.
	/// </summary>
	void SetForcedMovimentationWithGroundTouchTrigger(float xSpeed, float xMinSpeed, float xDrag, float yPower, bool invertVelocity){
		InForcedMovimentation = true;
		b_stopForcedMovimentationWithAnimationEndTrigger = false;
		b_stopForcedMovimentationWithGroundTouchTrigger = true;
		b_stopForcedMovimentationWithTimeTrigger = false;
		f_currentTimeToStopForcedMovimentation = 0f;
		f_forcedHorizontalSpeed = xSpeed;
		f_forcedHorizontalMinSpeed = xMinSpeed;
		f_forcedHorizontalDrag = xDrag;
		CurrentJumpPower = yPower;
		b_invertSpeedInForcedMovimentation = invertVelocity;
		if(CurrentJumpPower > 0f){
			SetCurrentYSpeed(0f);
			if(!InAir){
				SetGroundReference(this.transform.position);
			}
			InAir = true;
		}
	}
	
	/// <summary>
	/// Ends after timeToStop seconds, counted in ForcedMovimentationXY.
	/// </summary>
	void SetForcedMovimentationWithTimeTrigger(float xSpeed, float xMinSpeed, float xDrag, float yPower, bool invertVelocity, float timeToStop){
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
		if(CurrentJumpPower > 0f){
			SetCurrentYSpeed(0f);
			if(!InAir){
				SetGroundReference(this.transform.position);
			}
			InAir = true;
		}
	}
	
	/// <summary>
	/// Setting is limited to this class and subclasses; reading is open.
	/// </summary>
	public bool InForcedMovimentation{
		get{
			return b_inForcedMovimentation;
		}
		protected set{
			b_inForcedMovimentation = value;
		}
	}

	#endregion

	#region POLISH TOOLS

	//CALCULATE LIMITS ON STAGE
	Vector2 CalculateValidPoint(Vector2 point){
		// Clamps a point to the stage's walkable area, except on the table, mid-jump or during a
		// jump attack, where any point is allowed.
		CollisionStruct var = new CollisionStruct();
		var.v2_point = point;
		if(GetPlayerState() == PLAYER_STATE.ON_TABLE 
			|| GetPlayerState() == PLAYER_STATE.JUMP || GetCurrentAction() == ACTION_TYPE.JUMP_ATTACK)
			return var.v2_point;
		// Without the collision map or the stage anchors, the point is returned unchanged.
		if(GetStageController() != null && stageRef_stageReferences != null
			&& GetStageController().GetCollisionMap() != null && stageRef_stageReferences.anchor_lowerLeft != null 
			&& stageRef_stageReferences.anchor_upperRight != null){
			var = GetStageController().GetCollisionMap().GetValidPoint(var.v2_point,
			GenerateWalkArea());
		}
		return var.v2_point;
	}
	
	//WALK AREA OF PLAYER
	public AABBObject GenerateWalkArea(){
		// Walk area: y runs between the lane limits and x spans 1000 units each side of the boss,
		// so only the collision map limits x. It stays empty when the anchors are missing.
		AABBObject area = new AABBObject();
		if(stageRef_stageReferences != null && stageRef_stageReferences.anchor_lowerLeft != null 
			&& stageRef_stageReferences.anchor_upperRight != null){
			Vector2 lowerLeft = ((Vector2)(stageRef_stageReferences.anchor_lowerLeft.transform.position));
			Vector2 upperRight = ((Vector2)(stageRef_stageReferences.anchor_upperRight.transform.position));
			lowerLeft.y = f_lowerLimit;
			upperRight.y = f_upperLimit;
			lowerLeft.x = GetTransformPosition().x - 1000f;
			upperRight.x = GetTransformPosition().x + 1000f;
			area.SetArea(lowerLeft, upperRight);
		}
		return area;
	}

	protected override void AdjustCollidersAndPivos(){
		//INVERT COLLIDERS POSITIONS BASED ON ORIENTATION
		if(GetCurrentSetup() != null){
			// Keeps each zone's local x on the side the boss faces; for example, a punch zone at
			// -30 becomes 30 when the boss turns right.
			if(aabb_punch != null){
				if(OrientationIsRight){
					if(aabb_punch.transform.localPosition.x < 0){
						Vector3 curLocalPosi = aabb_punch.transform.localPosition;
						curLocalPosi.x = -curLocalPosi.x;
						aabb_punch.transform.localPosition = curLocalPosi;
					}
				}else if(!OrientationIsRight){
					if(aabb_punch.transform.localPosition.x > 0){
						Vector3 curLocalPosi = aabb_punch.transform.localPosition;
						curLocalPosi.x = -curLocalPosi.x;
						aabb_punch.transform.localPosition = curLocalPosi;
					}
				}
			}
			if(aabb_areaAttack != null){
				if(OrientationIsRight){
					if(aabb_areaAttack.transform.localPosition.x < 0){
						Vector3 curLocalPosi = aabb_areaAttack.transform.localPosition;
						curLocalPosi.x = -curLocalPosi.x;
						aabb_areaAttack.transform.localPosition = curLocalPosi;
					}
				}else if(!OrientationIsRight){
					if(aabb_areaAttack.transform.localPosition.x > 0){
						Vector3 curLocalPosi = aabb_areaAttack.transform.localPosition;
						curLocalPosi.x = -curLocalPosi.x;
						aabb_areaAttack.transform.localPosition = curLocalPosi;
					}
				}
			}
			if(aabb_airCounter != null){
				if(OrientationIsRight){
					if(aabb_airCounter.transform.localPosition.x < 0){
						Vector3 curLocalPosi = aabb_airCounter.transform.localPosition;
						curLocalPosi.x = -curLocalPosi.x;
						aabb_airCounter.transform.localPosition = curLocalPosi;
					}
				}else if(!OrientationIsRight){
					if(aabb_airCounter.transform.localPosition.x > 0){
						Vector3 curLocalPosi = aabb_airCounter.transform.localPosition;
						curLocalPosi.x = -curLocalPosi.x;
						aabb_airCounter.transform.localPosition = curLocalPosi;
					}
				}
			}
			if(aabb_throwAxe != null){
				if(OrientationIsRight){
					if(aabb_throwAxe.transform.localPosition.x < 0){
						Vector3 curLocalPosi = aabb_throwAxe.transform.localPosition;
						curLocalPosi.x = -curLocalPosi.x;
						aabb_throwAxe.transform.localPosition = curLocalPosi;
					}
				}else if(!OrientationIsRight){
					if(aabb_throwAxe.transform.localPosition.x > 0){
						Vector3 curLocalPosi = aabb_throwAxe.transform.localPosition;
						curLocalPosi.x = -curLocalPosi.x;
						aabb_throwAxe.transform.localPosition = curLocalPosi;
					}
				}
			}
		}
		//INVERT COLLIDERS POSITIONS AND SIZES
		if(GetPlayerAnimation() == null)
			return;
		if(GetPlayerAnimation().GetSpriteAnimator() == null)
			return;
		tk2dBaseSprite sprite = GetPlayerAnimation().GetSprite();
		tk2dSpriteAnimator animator = GetPlayerAnimation().GetSpriteAnimator();
		// Runs only when the animation moves to a new valid frame, since the colliders depend only
		// on the frame.
		if(animator.CurrentFrame < 0 || animator.CurrentFrame >= animator.CurrentClip.frames.Length)
			return;
		if(sprAnimFrame_lastFrame != null 
			&& sprAnimFrame_lastFrame == animator.CurrentClip.GetFrame(animator.CurrentFrame))
			return;
		sprAnimFrame_lastFrame = animator.CurrentClip.GetFrame(animator.CurrentFrame);
		// All colliders are reset, then hit colliders are hidden for blinking attacks and grab
		// hands are hidden, before the frame's definitions enable what they need.
		foreach(BossColliderInfo info in this.list_colliders){
			info.DisableCollider();
		}
		if(AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations().b_blinkDamage){
			foreach(BossColliderInfo info in this.list_colliders){
				if(info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT){
					info.gameObject.SetActive(false);
				}
			}
		}
		foreach(BossColliderInfo info in this.list_colliders){
			if(info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.GRAB_HAND){
				info.gameObject.SetActive(false);
			}
		}
		// Each sprite collider takes the first free pool collider of its type; C_GRAB_HIT also
		// draws from the HIT pool.
		Vector3 GROUNDscaleFactor = GetPlayerAnimation().ScaleFactor;
		bool originalOrientation = GetPlayerAnimation().GetFirstOrientationIsRight();
		foreach(tk2dSpriteColliderDefinition colliderDef in sprite.CurrentSprite.customColliders){
			switch(colliderDef.name){
				case "C_BODY":
					foreach(BossColliderInfo info in this.list_colliders){
						if(info == null)
							continue;
						if(!info.GetColliderInUse() && info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.BODY){
							info.ConfigureCollider(colliderDef, GROUNDscaleFactor, OrientationIsRight, originalOrientation);
							break;
						}
					}
					break;
				case "C_HIT":
					foreach(BossColliderInfo info in this.list_colliders){
						if(info == null)
							continue;
						if(!info.GetColliderInUse() && info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT){
							info.ConfigureCollider(colliderDef, GROUNDscaleFactor, OrientationIsRight, originalOrientation);
							break;
						}
					}
					break;
				case "C_GRAB_HAND":
					foreach(BossColliderInfo info in this.list_colliders){
						if(info == null)
							continue;
						if(!info.GetColliderInUse() && info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.GRAB_HAND){
							info.ConfigureCollider(colliderDef, GROUNDscaleFactor, OrientationIsRight, originalOrientation);
							break;
						}
					}
					break;
				case "C_GRAB_HIT":
					foreach(BossColliderInfo info in this.list_colliders){
						if(info == null)
							continue;
						if(!info.GetColliderInUse() && info.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT){
							info.ConfigureCollider(colliderDef, GROUNDscaleFactor, OrientationIsRight, originalOrientation);
							break;
						}
					}
					break;
				case "P_GRAB":
					if(go_grabPivo != null){
						Vector3 altPosi = this.transform.position;
						altPosi.y += colliderDef.origin.y;
						if(OrientationIsRight){
							altPosi.x += colliderDef.origin.x;
						}else{
							altPosi.x -= colliderDef.origin.x;
						}
						go_grabPivo.transform.position = altPosi;
					}
					break;
				// EX_LAST_POSITION moves the boss itself by the offset, against its facing on x.
				case "EX_LAST_POSITION":
					Vector3 curPosi = this.transform.position;
					curPosi.y += colliderDef.origin.y;
					if(OrientationIsRight){
						curPosi.x -= colliderDef.origin.x;
					}else{
						curPosi.x += colliderDef.origin.x;
					}
					this.transform.position = curPosi;
					break;
			}
		}
		//CheckColliders
		foreach(BossColliderInfo info in this.list_colliders){
			// Pool colliders this frame did not claim are switched off.
			if(info.GetColliderInUse() == false){
				info.gameObject.SetActive(false);
			}
		}
	}

	//CANCEL BLOCK MODE
	public void CancelBlock(){
		// Leaves block for IDLE and rerolls how many damage follow-ups it takes before the next
		// block.
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return;
		b_block = false;
		enum_playerState = PLAYER_STATE.IDLE;
		enum_currentAction = ACTION_TYPE.NONE;
		// As in StartBattle, the max is exclusive.
		i_currentHitsToBlock = UnityEngine.Random.Range(setup.i_minHitsToBlock, setup.i_maxHitsToBlock);
	}
	
	//CHANGE SOUNDS OF CHARACTER
	public void PlayAudio(BossAudioBank.BOSS_SFX sfx, int channel, bool loop){
		// Plays on one audio source chosen by channel; a missing source, bank or clip plays
		// nothing.
		if(list_sources == null || audioBank_myBank == null || enum_bankId == AudioBank.BANK_ID.NONE)
			return;
		if(channel >= list_sources.Count)
			return;
		if(list_sources[channel] == null)
			return;
		if(!(audioBank_myBank is BossAudioBank))
			return;
		BossAudioBank curBank = (BossAudioBank)audioBank_myBank;
		AudioClip curClip = curBank.GetAudioClip(sfx);
		if(curClip != null){
			// Looping sounds replace the source's clip, so StopAudio on that channel ends them;
			// one-shots layer at the player's SFX volume.
			list_sources[channel].loop = loop;
			if(loop){
				list_sources[channel].clip = curClip;
				list_sources[channel].Play();
			}else{
				list_sources[channel].PlayOneShot(curClip, 
					PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
			}
		}
	}

	#endregion

	#region EXTENAMLACCESSTOOLS

	public bool GetBossDead(){
		return b_dead;
	}

	public BossInput GetBossInput(){
		return input_boss;
	}

	public PLAYER_STATE GetPlayerState(){
		return enum_playerState;
	}
	
	public ACTION_TYPE GetCurrentAction(){
		return enum_currentAction;
	}

	public bool GetInPrepareToJumpState(){
		return b_prepareJumpState;
	}

	public int GetCurrentBounces(){
		return i_currentBounceJumps;
	}

	/// <summary>
	/// Picks the setup from difficulty and phase, with the second range checked first. An unlisted
	/// difficulty returns null, which makes most processors return early.
	/// </summary>
	public BossSetup GetCurrentSetup(){
		BossSetup curSetup = null;
		switch(GameState.currentDifficulty){
			case GameState.Game_Difficulty.IZZY:
				if(b_inSecondRange){
					curSetup = setup_easySecondRange;
				}else if(b_inFirstRange){
					curSetup = setup_easyFirstRange;
				}else{
					curSetup = setup_easyBasic;
				}
				break;
			case GameState.Game_Difficulty.NORMAL:
				if(b_inSecondRange){
					curSetup = setup_normalSecondRange;
				}else if(b_inFirstRange){
					curSetup = setup_normalFirstRange;
				}else{
					curSetup = setup_normalBasic;
				}
				break;
			case GameState.Game_Difficulty.HARD:
				if(b_inSecondRange){
					curSetup = setup_hardSecondRange;
				}else if(b_inFirstRange){
					curSetup = setup_hardFirstRange;
				}else{
					curSetup = setup_hardBasic;
				}
				break;
			case GameState.Game_Difficulty.ELITE:
				if(b_inSecondRange){
					curSetup = setup_eliteSecondRange;
				}else if(b_inFirstRange){
					curSetup = setup_eliteFirstRange;
				}else{
					curSetup = setup_eliteBasic;
				}
				break;
		}
		return curSetup;
	}

	/// <summary>
	/// True when any player who is not down stands in the area; unlike AttackProcessor it ignores
	/// the lane margin.
	/// </summary>
	public bool CheckPlayersInAABBArea(AABBObject area){
		bool authorizeHit = false;
		if(area == null)
			return authorizeHit;
		List<PlayerController> list_players = null;
		if(stageController_stageController != null){
			 list_players = stageController_stageController.GetPlayers();
		}
		if(list_players == null)
			return authorizeHit;
		//PUNCH
		foreach(NormalPlayerController npc in list_players){
			if(npc == null)
				continue;
			if(npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME
				|| npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN
				|| npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
				continue;
			authorizeHit = area.CheckPointInsideObject(npc.GetGroundReference());
			if(authorizeHit){
				break;
			}
		}
		return authorizeHit;
	}
	
	/// <summary>
	/// Enters block, ends any attack and damage recovery, and rolls how many blocked hits trigger
	/// the area counterattack.
	/// </summary>
	public void MakeBlock(){
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return;
		b_block = true;
		enum_playerState = PLAYER_STATE.BLOCK;
		enum_currentAction = ACTION_TYPE.NONE;
		AttackInAction = false;
		f_currentTimeToRecoveryFromDamage = 0f;
		i_currentHitsInBlockToMakeAreaAttack = UnityEngine.Random.Range(setup.i_minHitsInBlockToMakeAreaAttack, 
			setup.i_maxHitsInBlockToMakeAreaAttack);
	}

	/// <summary>
	/// Life as a fraction of max, rounded to 3 decimals away from zero; for example, 333.5 of 1000
	/// gives 0.334.
	/// </summary>
	public float GetLifePercentage(){
		float value = (float)Math.Round((decimal)(CurrentLife / GetMaxLife()), 3, MidpointRounding.AwayFromZero);
		return value;
	}

	//GIZMO
	void OnDrawGizmos(){
		// Editor gizmos: a green line for go_airLimit, and red and blue spheres for go_airSpot and
		// go_table.
		Gizmos.color = Color.white;
		float radius = 8f;
		Vector3 center = Vector2.zero;
		Vector3 tip = Vector3.zero;
		if(go_airLimit != null){
			Gizmos.color = Color.green;
			center = go_airLimit.transform.position;
			tip = new Vector3(center.x - 400f, center.y, center.z);
			Gizmos.DrawLine(center, tip);
			tip = new Vector3(center.x + 400f, center.y, center.z);
			Gizmos.DrawLine(center, tip);
		}

		if(go_airSpot != null){
			center = go_airSpot.transform.position;
			Gizmos.color = new Color(1f, 0f, 0f, 0.3f);
			Gizmos.DrawSphere(center,radius);
			Gizmos.color = new Color(1f, 0f, 0f, 1f);
			Gizmos.DrawWireSphere(center,radius);
		}
		if(go_table != null){
			center = go_table.transform.position;
			Gizmos.color = new Color(0f, 0f, 1f, 0.3f);
			Gizmos.DrawSphere(center,radius);
			Gizmos.color = new Color(0f, 0f, 1f, 1f);
			Gizmos.DrawWireSphere(center,radius);
		}
	}

	#endregion

	#region ONLINE

	/// <summary>
	/// Non-owner movement: turns the direction flags from SetMoveTarget into held keys and drops
	/// each one once that axis is within the margin or past the target.
	/// </summary>
	public void OnlineFakeInput(){
		if(GetBossInput() == null)
			return;
		if(GetBossInput().GetDummyInput() == null)
			return;
		GetBossInput().ResetAll();
		//LOAD DUMMY INPUT
		DummyPlayerInput input = GetBossInput().GetDummyInput();
		if(input == null)
			return;
		// Absolute gaps per axis, so one margin test covers both directions.
		Vector2 distanceToTarget = GetGroundReference() - v2_targetPositionForOnlineMove;
		distanceToTarget.x = Mathf.Abs(distanceToTarget.x);
		distanceToTarget.y = Mathf.Abs(distanceToTarget.y);
		if(b_downOnlineMoveBlock){
			if(distanceToTarget.y < f_onlineMoveStopMargin || GetGroundReference().y < v2_targetPositionForOnlineMove.y){
				b_downOnlineMoveBlock = false;
				SetYGroundReference(v2_targetPositionForOnlineMove.y);
			}
		}
		if(b_upOnlineMoveBlock){
			if(distanceToTarget.y < f_onlineMoveStopMargin || GetGroundReference().y > v2_targetPositionForOnlineMove.y){
				b_upOnlineMoveBlock = false;
				SetYGroundReference(v2_targetPositionForOnlineMove.y);
			}
		}
		if(b_leftOnlineMoveBlock){
			if(distanceToTarget.x < f_onlineMoveStopMargin || GetGroundReference().x < v2_targetPositionForOnlineMove.x){
				b_leftOnlineMoveBlock = false;
				SetXGroundReference(v2_targetPositionForOnlineMove.x);
			}
		}
		if(b_rightOnlineMoveBlock){
			if(distanceToTarget.x < f_onlineMoveStopMargin || GetGroundReference().x > v2_targetPositionForOnlineMove.x){
				b_rightOnlineMoveBlock = false;
				SetXGroundReference(v2_targetPositionForOnlineMove.x);
			}
		}

		//AUTOCORRECAO DE POSIÇÃO
		if(!b_downOnlineMoveBlock && !b_upOnlineMoveBlock && !b_leftOnlineMoveBlock && !b_rightOnlineMoveBlock
			&& GetPlayerState() != PLAYER_STATE.GRAB && GetPlayerState() != PLAYER_STATE.JUMP 
			&& GetPlayerState() != PLAYER_STATE.BLOCK
			&& GetPlayerState() != PLAYER_STATE.ATTACK && GetPlayerState() != PLAYER_STATE.ON_TABLE
			&& GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && !InAir){
			// When nothing moves and the boss is idle on the ground, it snaps to the owner's
			// position unless the last snapshot said the owner was moving or airborne.
			if(vo_lastVo != null){
				if(!vo_lastVo.b_inAir && !vo_lastVo.b_moveInput){
					ForceOnlinePositions();
				}
			}else{
				ForceOnlinePositions();
			}
		}
		
		//SEND INPUT DATA
		input.DownDown = this.b_downOnlineMoveBlock;
		// These held flags feed NormalMovimentationX and Y like real input.
		input.UpDown = this.b_upOnlineMoveBlock;
		input.LeftDown = this.b_leftOnlineMoveBlock;
		input.RightDown = this.b_rightOnlineMoveBlock;
	}

	/// <summary>
	/// Aims non-owner movement at the owner's ground position and pushes the target further by a
	/// ping share of the distance to make up for lag.
	/// </summary>
	public void SetMoveTarget(Vector2 target, float ping){
		// For example, a ping of 100 gives 1.1, so a 50-unit gap gets 5 extra units.
		float ownTimeDif = (1000f + ping) / 1000f;
		bool xAuthorization = false;
		bool yAuthorization = false;
		// An axis already within the margin snaps and needs no movement.
		if(Mathf.Abs((target - GetGroundReference()).x) < f_onlineMoveStopMargin){
			this.SetXGroundReference(target.x);
			xAuthorization = true;
		}
		if(Mathf.Abs((target - GetGroundReference()).y) < f_onlineMoveStopMargin){
			this.SetYGroundReference(target.y);
			yAuthorization = true;
		}
		// With both axes close and the owner idle (ping 0), movement stops and a grounded boss
		// snaps to the owner.
		if(yAuthorization && xAuthorization){
			if(ping == 0f){
				DisableMoveTarget();
				if(!InAir){
					ForceOnlinePositions();
				}
			}
			return;
		}
		//X MOVE
		b_leftOnlineMoveBlock = false;
		// Flags are rebuilt from scratch, so a stale direction from an older target is dropped.
		b_rightOnlineMoveBlock = false;
		if(!xAuthorization){
			if(GetGroundReference().x > target.x){
				b_leftOnlineMoveBlock = true;
			}else if(GetGroundReference().x < target.x){
				b_rightOnlineMoveBlock = true;
			}
		}
		//Y MOVE
		b_upOnlineMoveBlock = false;
		b_downOnlineMoveBlock = false;
		if(!yAuthorization){
			if(GetGroundReference().y > target.y){
				b_downOnlineMoveBlock = true;
			}else if(GetGroundReference().y < target.y){
				b_upOnlineMoveBlock = true;
			}
		}
		// The lag extension below lengthens only the axes still moving; the y is then clamped to
		// the lane limits.
		v2_targetPositionForOnlineMove = target;
		//AUTOCORRECAO
		//X MOVE
		if(b_leftOnlineMoveBlock || b_rightOnlineMoveBlock){
			float timeCorrected = Mathf.Abs(GetGroundReference().x - v2_targetPositionForOnlineMove.x);
			timeCorrected = (timeCorrected * ownTimeDif) - timeCorrected;
			if(b_leftOnlineMoveBlock){
				v2_targetPositionForOnlineMove.x -= timeCorrected;
			}else if(b_rightOnlineMoveBlock){
				v2_targetPositionForOnlineMove.x += timeCorrected;
			}
		}else{
			SetXGroundReference(v2_targetPositionForOnlineMove.x);
			b_leftOnlineMoveBlock = false;
			b_rightOnlineMoveBlock = false;
		}
		//Y MOVE
		if(b_downOnlineMoveBlock || b_upOnlineMoveBlock){
			float timeCorrected = Mathf.Abs(GetGroundReference().y - v2_targetPositionForOnlineMove.y);
			timeCorrected = (timeCorrected * ownTimeDif) - timeCorrected;
			if(b_downOnlineMoveBlock){
				v2_targetPositionForOnlineMove.y -= timeCorrected;
			}else if(b_upOnlineMoveBlock){
				v2_targetPositionForOnlineMove.y += timeCorrected;
			}
		}else{
			SetYGroundReference(v2_targetPositionForOnlineMove.y);
			b_downOnlineMoveBlock = false;
			b_upOnlineMoveBlock = false;
		}
		//Y LIMIT CORRECTION
		v2_targetPositionForOnlineMove.y = Mathf.Clamp(v2_targetPositionForOnlineMove.y, f_lowerLimit, f_upperLimit);
	}

	/// <summary>
	/// Stops all online-driven movement.
	/// </summary>
	public void DisableMoveTarget(){
		b_leftOnlineMoveBlock = false;
		b_rightOnlineMoveBlock = false;
		b_upOnlineMoveBlock = false;
		b_downOnlineMoveBlock = false;
	}

	/// <summary>
	/// Moves to the owner's last reported position and ground reference, and writes only what
	/// differs.
	/// </summary>
	public void ForceOnlinePositions(){
		if(GetTransformPosition() != v2_ownerPlayerPosition){
			SetTransformPosition(v2_ownerPlayerPosition);
		}
		if(GetGroundReference() != v2_ownerPlayerGroundReference){
			SetGroundReference(v2_ownerPlayerGroundReference);
		}
	}

	/// <summary>
	/// Builds the owner's snapshot into one reused object, so each call overwrites the previous
	/// result.
	/// </summary>
	public BossVO GetBossVO(){
		if(vo_recycleVo == null){
			vo_recycleVo = new BossVO();
		}
		vo_recycleVo.Reset();
		vo_recycleVo.i_playerState = (int)GetPlayerState();
		vo_recycleVo.i_currentAction = (int)GetCurrentAction();
		vo_recycleVo.i_currentActionsToChange = i_currentActionsToChange;
		vo_recycleVo.i_currentLifeLaneToCallEnemies = i_currentLifeLaneToCallEnemies;
		vo_recycleVo.i_currentHitsToBlock = i_currentHitsToBlock;
		vo_recycleVo.b_walkBack = InWalkBack;
		vo_recycleVo.b_right = OrientationIsRight;
		vo_recycleVo.b_inAir = InAir;
		if(GetBossInput() != null){
			vo_recycleVo.b_moveInput = GetBossInput().LeftDown || GetBossInput().RightDown || GetBossInput().UpDown 
				|| GetBossInput().DownDown;
		}
		vo_recycleVo.f_currentLife  = CurrentLife;
		vo_recycleVo.f_currentTimeToAuthorizePunch = f_currentTimeToAuthorizePunch;
		vo_recycleVo.f_currentTimeToAuthorizePunchInArea = f_currentTimeToAuthorizePunchInArea;
		vo_recycleVo.f_currentTimeToAuthorizeAirCounterAttack = f_currentTimeToAuthorizeAirCounterAttack;
		vo_recycleVo.f_currentTimeToAuthorizeAreaAttack = f_currentTimeToAuthorizeAreaAttack;
		vo_recycleVo.f_currentTimeToAuthorizeAxeAttack = f_currentTimeToAuthorizeAxeAttack;
		vo_recycleVo.f_currentTimeToCancelBlock = f_currentTimeToCancelBlock;
		vo_recycleVo.f_currentTimeToRecoveryFromDamage = f_currentTimeToRecoveryFromDamage;
		vo_recycleVo.f_nextLaneForCallEnemies = f_nextLaneForCallEnemies;
		vo_recycleVo.v2_position = GetTransformPosition();
		vo_recycleVo.v2_currentSpeed = GetCurrentSpeed();
		vo_recycleVo.v2_groundReference = GetGroundReference();
		return vo_recycleVo;
	}

	/// <summary>
	/// Applies the owner's snapshot on a non-owner: corrects position, takes on damage or block
	/// changes and copies timers and counters.
	/// </summary>
	public void FillFromBossVO(BossVO vo){
		if(vo == null)
			return;
		// Stored before anything else so OnlineFakeInput can read whether the owner was moving or
		// airborne.
		vo_lastVo = vo;
		v2_ownerPlayerPosition = vo.v2_position;
		v2_ownerPlayerGroundReference = vo.v2_groundReference;
		PLAYER_STATE copyPlayerState = (PLAYER_STATE)vo.i_playerState;
		ACTION_TYPE copyActionType = (ACTION_TYPE)vo.i_currentAction;
		bool positionForced = false;
		if(GetPlayerState() != PLAYER_STATE.JUMP
			&& GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE
			&& GetPlayerState() != PLAYER_STATE.ON_TABLE
			&& GetPlayerState() != PLAYER_STATE.BLOCK
			&& !InAir
			&& !vo.b_inAir){
			// A gap over 70 units between two grounded copies is closed by teleporting instead of
			// walking.
			if((GetGroundReference() - vo.v2_groundReference).magnitude > 70f){
				ForceOnlinePositions();
				positionForced = true;
			}
		}
		if(!positionForced){
			if(GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && GetPlayerState() != PLAYER_STATE.BLOCK
				&& GetPlayerState() != PLAYER_STATE.ON_TABLE
				&& GetPlayerState() != PLAYER_STATE.JUMP){
				// When the owner is not pressing any direction, ping 0 makes SetMoveTarget snap
				// and stop rather than lead the target.
				float usePing = PhotonNetwork.GetPing();
				if(!vo.b_moveInput){
					usePing = 0f;
				}
				SetMoveTarget(vo.v2_groundReference, usePing);
			}
		}
		// The local facing stays while hurt, blocking or attacking.
		if(GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && GetPlayerState() != PLAYER_STATE.BLOCK 
			&& !AttackInAction){
			ForceOrientation(vo.b_right);
		}
		// The owner entering damage or block interrupts whatever this copy was doing.
		if(copyPlayerState == PLAYER_STATE.RECEIVE_DAMAGE && GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE){
			enum_playerState = PLAYER_STATE.RECEIVE_DAMAGE;
			enum_currentAction = copyActionType;
			AttackInAction = false;
			this.b_makeJump = false;
			CancelBlock();
			StopForcedMovimentation();
			ClearActionsForExecutions();
		}else if(copyPlayerState == PLAYER_STATE.BLOCK && GetPlayerState() != PLAYER_STATE.BLOCK){
			enum_playerState = PLAYER_STATE.BLOCK;
			enum_currentAction = copyActionType;
			AttackInAction = false;
			enum_currentAction = copyActionType;
			AttackInAction = false;
			this.b_makeJump = false;
			StopForcedMovimentation();
			ClearActionsForExecutions();
		}
		// This copy leaves damage or block only once the owner has, and its own timer has run out
		// on the ground.
		if((GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE && copyPlayerState != PLAYER_STATE.RECEIVE_DAMAGE && !InAir
			&& f_currentTimeToRecoveryFromDamage <= 0f && !AttackInAction)
			|| (GetPlayerState() == PLAYER_STATE.BLOCK && copyPlayerState != PLAYER_STATE.BLOCK && !InAir
			&& f_currentTimeToCancelBlock <= 0f && !AttackInAction)){
			CancelBlock();
			enum_playerState = copyPlayerState;
		}
		// Counters, life and cooldowns are copied from the owner as they are, so both sides make
		// decisions from the same values.
		InWalkBack = vo.b_walkBack;
		this.i_currentActionsToChange = vo.i_currentActionsToChange;
		i_currentLifeLaneToCallEnemies = vo.i_currentLifeLaneToCallEnemies;
		i_currentHitsToBlock = vo.i_currentHitsToBlock;
		CurrentLife = vo.f_currentLife;
		f_currentTimeToAuthorizePunch = vo.f_currentTimeToAuthorizePunch;
		f_currentTimeToAuthorizePunchInArea = vo.f_currentTimeToAuthorizePunchInArea;
		f_currentTimeToAuthorizeAirCounterAttack = vo.f_currentTimeToAuthorizeAirCounterAttack;
		f_currentTimeToAuthorizeAreaAttack = vo.f_currentTimeToAuthorizeAreaAttack;
		f_currentTimeToAuthorizeAxeAttack = vo.f_currentTimeToAuthorizeAxeAttack;
		f_currentTimeToCancelBlock = vo.f_currentTimeToCancelBlock;
		// Recovery only grows, so a local hit's longer recovery is not shortened.
		if(vo.f_currentTimeToRecoveryFromDamage > f_currentTimeToRecoveryFromDamage){
			f_currentTimeToRecoveryFromDamage = vo.f_currentTimeToRecoveryFromDamage;
		}
		f_nextLaneForCallEnemies = vo.f_nextLaneForCallEnemies;
	}

	#endregion

	#region EXTERNAL ACTIONS

	/// <summary>
	/// Central dispatcher used by the AI, animation callbacks and RPCs. Returns true whenever a
	/// setup exists, even when MakeAttack refuses.
	/// </summary>
	public bool MakeAction(ACTION_TYPE action, bool orientation){
		BossSetup setup = GetCurrentSetup();
		if(setup == null)
			return false;
		switch(action){
			case ACTION_TYPE.PUNCH_1:
				MakeAttack(ACTION_TYPE.PUNCH_1, orientation);
				// Only PUNCH_1, area, counter and axe actions count toward retargeting; follow-ups
				// like PUNCH_2, grabs and the jump attack do not.
				i_currentActionsToChange--;
				break;
			case ACTION_TYPE.PUNCH_2:
				MakeAttack(ACTION_TYPE.PUNCH_2, orientation);
				break;
			case ACTION_TYPE.AREA_ATTACK:
				MakeAttack(ACTION_TYPE.AREA_ATTACK, orientation);
				i_currentActionsToChange--;
				break;
			case ACTION_TYPE.AIR_COUNTER:
				MakeAttack(ACTION_TYPE.AIR_COUNTER, orientation);
				i_currentActionsToChange--;
				break;
			case ACTION_TYPE.GRAB_ATTACK:
				MakeAttack(ACTION_TYPE.GRAB_ATTACK, orientation);
				break;
			case ACTION_TYPE.GRAB_THROW:
				MakeAttack(ACTION_TYPE.GRAB_THROW, orientation);
				break;
			case ACTION_TYPE.AXE_FIRE:
				MakeAttack(ACTION_TYPE.AXE_FIRE, orientation);
				i_currentActionsToChange--;
				break;
			case ACTION_TYPE.AXE_ICE:
				MakeAttack(ACTION_TYPE.AXE_ICE, orientation);
				i_currentActionsToChange--;
				break;
			case ACTION_TYPE.AXE_THUNDER:
				MakeAttack(ACTION_TYPE.AXE_THUNDER, orientation);
				i_currentActionsToChange--;
				break;
			case ACTION_TYPE.AXE_EARTH:
				MakeAttack(ACTION_TYPE.AXE_EARTH, orientation);
				i_currentActionsToChange--;
				break;
			case ACTION_TYPE.JUMP_ATTACK:
				MakeAttack(ACTION_TYPE.JUMP_ATTACK, orientation);
				break;
			// Starts the table jump from any state: it cancels grab, push, attack and block, and
			// waits in preparation for the animation to end.
			case ACTION_TYPE.JUMP_ON_THE_TABLE_START:
				BreakGrab(true);
				StopForcedMovimentation();
				AttackInAction = false;
				OrientationIsRight = false;
				b_prepareJumpState = true;
				b_onTableAction = true;
				CancelBlock();
				enum_playerState = PLAYER_STATE.JUMP;
				enum_currentAction = ACTION_TYPE.JUMP_ON_THE_TABLE_START;
				break;
			case ACTION_TYPE.RECHARGE_START:
				enum_playerState = PLAYER_STATE.ON_TABLE;
				enum_currentAction = ACTION_TYPE.RECHARGE_START;
				// The first recharge enters the first range and the second the second range;
				// GetCurrentSetup then returns the new phase setup and the wave reloads its lists.
				// Later recharges only turn lanes off.
				if(!b_inFirstRange && !b_inSecondRange){
					b_inFirstRange = true;
					if(wave_myWave != null){
						wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
					}
					i_currentLifeLaneToCallEnemies = -1;
				}else if(b_inFirstRange && !b_inSecondRange){
					b_inSecondRange = true;
					if(wave_myWave != null){
						wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
					}
					i_currentLifeLaneToCallEnemies = -1;
				}else{
					f_nextLaneForCallEnemies = -1f;
				}
				break;
			case ACTION_TYPE.RECHARGE_LOOP:
				enum_playerState = PLAYER_STATE.ON_TABLE;
				enum_currentAction = ACTION_TYPE.RECHARGE_LOOP;
				break;
			case ACTION_TYPE.RECHARGE_END:
				enum_playerState = PLAYER_STATE.ON_TABLE;
				enum_currentAction = ACTION_TYPE.RECHARGE_END;
				break;
			case ACTION_TYPE.CALL_ENEMIES:
				// Only the owner picks lanes and spawns the wave; other clients just clear
				// b_recharge.
				if(GetPlayerIsOwner()){
					bool findNext = false;
					// Skips lanes already at or above current life. For example, lanes of 0.8, 0.6
					// and 0.4 at 0.5 life select 0.4, and running out of lanes turns calls off.
					while(!findNext){
						i_currentLifeLaneToCallEnemies++;
						if(setup.list_enemiesLanes != null){
							if(i_currentLifeLaneToCallEnemies < setup.list_enemiesLanes.Count){
								f_nextLaneForCallEnemies = setup.list_enemiesLanes[i_currentLifeLaneToCallEnemies];
								if(GetLifePercentage() > f_nextLaneForCallEnemies){
									findNext = true;
								}
							}else{
								findNext = true;
								f_nextLaneForCallEnemies = -1f;
							}
						}else{
							findNext = true;
							f_nextLaneForCallEnemies = -1f;
						}

					}
					if(wave_myWave != null && !b_disableWaves){
						wave_myWave.CallEnemies();
					}
				}else{
					b_recharge = false;
				}
				enum_playerState = PLAYER_STATE.ON_TABLE;
				enum_currentAction = ACTION_TYPE.CALL_ENEMIES;
				break;
		}
		return true;
	}

	#endregion

	#region RPC_CALLS

	//CHANGE OWNER LOGIC
	public override void MasterChange(PhotonPlayer newMasterClient){
		if(PhotonNetwork.player.ID == newMasterClient.ID){
			if(!this.GetPlayerIsOwner()){
				return;
			}
		}
	}
	
	protected override void ChangeOwner(){
		if(!GetPlayerIsOwner())
			return;
	}

	/// <summary>
	/// Hands the photon view to the first non-null other player, and only when this client owns it
	/// online.
	/// </summary>
	public override void TransferOwnership(){
		if(!GameState.isOnline || GetPhotonView() == null || !GetPlayerIsOwner())
			return;
		PhotonPlayer[] others = PhotonNetwork.otherPlayers;
		if(others == null)
			return;
		PhotonPlayer newOwner = null;
		foreach(PhotonPlayer player in others){
			if(player != null){
				newOwner = player;
				break;
			}
		}
		if(newOwner != null){
			GetPhotonView().TransferOwnership(newOwner);
		}
	}
	
	public void RPCSendBossTurnOn(){
		if(GetPhotonView() == null 
			|| !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner())
			return;
		// PhotonTargets.Others runs the RPC on every other client, not this one.
		GetPhotonView().RPC("RPCBossTurnOn", PhotonTargets.Others);
	}
	[PunRPC]
	public void RPCBossTurnOn(){
		// Only sets the flag; the receiving client's LateUpdate then calls StartBattle.
		b_turnOn = true;
	}
	
	public void RPCSendBossDeath(Vector2 groundPosition, Vector2 transPosition){
		if(GetPhotonView() == null 
			|| !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner())
			return;
		GetPhotonView().RPC("RPCBossDeath", PhotonTargets.Others, groundPosition, transPosition);
	}
	[PunRPC]
	public void RPCBossDeath(Vector2 groundPosition, Vector2 transPosition){
		// The owner's position at death is applied before DeadStart runs the death sequence
		// locally.
		SetGroundReference(groundPosition);
		SetTransformPosition(transPosition);
		DeadStart();
	}
	
	public void RPCSendBossMakeAction(ACTION_TYPE action, bool orientation, Vector2 groundPosition, Vector2 transPosition, 
		bool minLife = false){
		// Nothing is sent after death starts, so a dying boss does not broadcast new actions.
		if(DeadActionStartCalled || DeadActionFinishCalled)
			return;
		if(GetPhotonView() == null 
			|| !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner())
			return;
		GetPhotonView().RPC("RPCBossMakeAction", PhotonTargets.Others, (int)action, orientation, groundPosition, transPosition, minLife);
	}
	[PunRPC]
	public void RPCBossMakeAction(int action, bool orientation, Vector2 groundPosition, Vector2 transPosition, bool minLife){
		// Replays an action from the owner on this client.
		if(DeadActionStartCalled || DeadActionFinishCalled)
			return;
		ACTION_TYPE castedAction = (ACTION_TYPE)action;
		// Everything except punches resets this copy to a clean grounded idle first, teleporting
		// if over 70 units off, so the action starts from the owner's footing.
		if(!b_onTableAction && castedAction != ACTION_TYPE.PUNCH_1 && castedAction != ACTION_TYPE.PUNCH_2){
			enum_playerState = PLAYER_STATE.IDLE;
			enum_currentAction = ACTION_TYPE.NONE;
			if((GetGroundReference() - groundPosition).magnitude > 70f){
				SetGroundReference(groundPosition);
				SetTransformPosition(transPosition);
			}
			InAir = false;
			AttackInAction = false;
			b_makeJump = false;
			CancelBlock();
			StopForcedMovimentation();
			f_currentTimeToRecoveryFromDamage = 0f;
		}
		// minLife repeats the owner's lethal-blow setup: the same life floor, calls off and
		// recharge on.
		if(minLife){
			if(GetCurrentSetup() != null){
				CurrentLife = GetCurrentSetup().f_minLife * GetMaxLife();
			}
			f_nextLaneForCallEnemies = -1f;
			b_recharge = true;
		}
		MakeAction(castedAction, orientation);
	}

	public void RPCSendBossReceiveHit(PlayerController badPlayer, AttackInfo receiveHit, Vector3 damageOrigin, 
		float life, float stun, bool forceHitSuccess, bool blockedHit, Vector2 hitSparkPosi){
		if(DeadActionStartCalled || DeadActionFinishCalled)
			return;
		if(GetPhotonView() == null 
			|| !GameState.isOnline ||PhotonNetwork.room == null)
			return;
		AttackConfigurations configs = receiveHit.GetAttackConfigurations();
		// With no attacker, the sender is the enemy boss or its owner; with one, only the client
		// that owns the attacker sends.
		bool isBadCallerTheOwner = PlayerIsEnemy() || (!PlayerIsEnemy() && GetPlayerIsOwner());
		int badPlayerID = -1;
		if(badPlayer != null){
			isBadCallerTheOwner = badPlayer.GetPlayerIsOwner();
			if(badPlayer.GetPhotonView() != null){
				badPlayerID = badPlayer.GetPhotonView().viewID;
			}
		}
		if(isBadCallerTheOwner){
			GetPhotonView().RPC("RPCBossReceiveHit", PhotonTargets.Others, GetGroundReference(), this.transform.position,
				life, stun, badPlayerID, damageOrigin, OrientationIsRight, forceHitSuccess, blockedHit, configs, hitSparkPosi);
		}
	}
	[PunRPC]
	public void RPCBossReceiveHit(Vector2 myGroundPosition, Vector3 myTransformPosition, float currentLife, float currentStun, int badPlayerId, 
		Vector3 damageOrigin, bool myOrientation, bool forceHitSuccess, bool blockedHit, AttackConfigurations config, Vector2 hitSparkPosi){
		if(DeadActionStartCalled || DeadActionFinishCalled)
			return;
		if(GetPlayerState() == PLAYER_STATE.ON_TABLE || b_onTableAction)
			return;
		if(GetStageController() == null)
			return;
		if(config == null)
			return;
		// Life from the network only lowers local life, so a stale packet cannot heal the boss.
		if(currentLife < CurrentLife){
			CurrentLife = currentLife;
		}
		CurrentStun = currentStun;
		PlayerController badPlayer = GetStageController().GetControllerByViewID(badPlayerId);
		// A throwaway AttackInfo built around the received configuration so ReceiveHit can run as
		// usual.
		AttackInfo badPlayerAttack = new AttackInfo();
		badPlayerAttack.list_configurations = new List<AttackConfigurations>();
		badPlayerAttack.list_configurations.Add(config);
		// A copy that is not busy is snapped to the owner's position and facing before the hit is
		// applied.
		if(!AttackInAction && GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE 
			&& GetPlayerState() != PLAYER_STATE.BLOCK){
			SetTransformPosition(myTransformPosition);
			SetGroundReference(myGroundPosition);
			ForceOrientation(myOrientation);
		}
		//CORRECTION OF TRANSFORM 
		if((GetGroundReference() - myGroundPosition).magnitude > 70f){
			// Even while hurt or blocking, a gap over 70 units is corrected.
			if(GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE || GetPlayerState() == PLAYER_STATE.BLOCK){
				SetTransformPosition(myTransformPosition);
				SetGroundReference(myGroundPosition);
			}
		}
		// A blocked hit zeroes the remaining follow-ups and turns the spark purple, so the local
		// ReceiveHit also lands in the block branch when the state allows it.
		if(blockedHit){
			i_currentHitsToBlock = 0;
			badPlayerAttack.GetAttackConfigurations().enum_hitSpark = AttackInfo.HIT_SPARK_COLOR.Spark_Dark_Purple;
		}
		// blockRPC is true so this replay is not sent back out.
		ReceiveHit(null, null, badPlayer, badPlayerAttack, damageOrigin, forceHitSuccess, true);
		ShowHitSparkFake(hitSparkPosi, badPlayer, badPlayerAttack);
		// The attacker's copy is told about the contact so it plays its hit reaction and sound on
		// this client.
		if(badPlayer != null){
			badPlayer.ConfirmHit(null, null, this, false);
			badPlayer.PlayConfirmHitSound(badPlayerAttack);
		}
	}

	public void RPCSendBossGrabPlayer(){
		if(DeadActionStartCalled || DeadActionFinishCalled)
			return;
		if(GetPhotonView() == null 
			|| !GameState.isOnline || PhotonNetwork.room == null)
			return;
		// The captive's view id and facing go with the RPC so the others can rebuild the same
		// grab.
		NormalPlayerController npc = (NormalPlayerController)GetPlayerCapturedByMe();
		if(npc == null)
			return;
		GetPhotonView().RPC("RPCBossGrabPlayer", PhotonTargets.Others, GetGroundReference(), this.transform.position,
			OrientationIsRight, npc.GetPhotonView().viewID, npc.OrientationIsRight);
	}
	[PunRPC]
	public void RPCBossGrabPlayer(Vector2 myGroundPosition, Vector3 myTransformPosition, bool myOrientationIsRight,
		int capturedViewId, bool capturedOrientationIsRight){
		if(DeadActionStartCalled || DeadActionFinishCalled)
			return;
		// A copy that is already grabbing ignores the grab.
		if(GetPlayerState() == PLAYER_STATE.GRAB)
			return;
		if(GetStageController() == null)
			return;
		PlayerController capturedController = GetStageController().GetControllerByViewID(capturedViewId);
		if(capturedController == null)
			return;
		SetGroundReference(myGroundPosition);
		SetTransformPosition(myTransformPosition);
		ForceOrientation(myOrientationIsRight);
		capturedController.ForceOrientation(capturedOrientationIsRight);
		GrabPlayer(capturedController, true);
	}
	public void RPCSendBossBreakGrab(){
		if(DeadActionStartCalled || DeadActionFinishCalled)
			return;
		if(GetPhotonView() == null 
			|| !GameState.isOnline || PhotonNetwork.room == null)
			return;
		// Sent from whichever client breaks the grab; receivers pass blockRpc so it is not echoed.
		GetPhotonView().RPC("RPCBossBreakGrab", PhotonTargets.Others, null);
	}
	[PunRPC]
	public void RPCBossBreakGrab(){
		if(DeadActionStartCalled || DeadActionFinishCalled)
			return;
		// selfCall is true, so the receiving copy also releases its captive locally.
		BreakGrab(true, true);
	}

	#endregion
}
