using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Overrides the PlayerController hooks (hit confirmation, processors, animation callbacks, grab
/// and death) for a boss whose parts are driven by BigBossAnimation. Nothing but the turn-on check
/// runs until StartBattle has set b_startBattle.
/// </summary>
public class BigBossController : PlayerController {

	#region ENUMS

	/// <summary>
	/// Stored in enum_currentState and written as an int into BigBossVO, so reordering members
	/// changes the numbers other code reads.
	/// </summary>
	public enum PLAYER_STATE {
		IDLE = 0,
		WALK,
		DEAD_START,
		DEAD_LOOP,
		HIDE,
		INTRO,
		JOKENPO,
		ATTACK,
		GRAB,
		GRAB_RECOVERY,
		PUNCH_SIMPLE_LOOP,
		PUNCH_SIMPLE_RECOVERY,
		PUNCH_DOUBLE_LOOP,
		PUNCH_DOUBLE_RECOVERY,
		SPECIAL,
		LOCOMOTION,
		INVULNERABLE,
	}

	/// <summary>
	/// Sent as an int through RPCBigBossMakeAction and BigBossVO and cast back on arrival, so every
	/// client must build with the same member order.
	/// </summary>
	public enum ACTION_TYPE {
		NONE = 0,
		GRAB_SEARCH,
		GRAB_START,
		GRAB_HIT,
		JOKENPO_IN_ACTION,
		JOKENPO_PAPER,
		JOKENPO_ROCK,
		JOKENPO_SCISSORS,
		PUNCH_SIMPLE,
		PUNCH_DOUBLE,
		SPAWN,
		SPECIAL_START,
		SPECIAL_LOOP,
		SPECIAL_EXECUTE,
	}

	#endregion ENUMS
	#region FIELDS & PROPERTIES

	/// <summary>
	/// Pool of walls for the left hand. Each new left-hand frame deactivates all of them, then
	/// activates one per EX_WALL definition in that frame. A frame with more EX_WALL definitions
	/// than free walls leaves the extras unplaced.
	/// </summary>
	[Header("LeftHand")]
	public List<Wall> list_leftHandWalls = new List<Wall>();
	/// <summary>
	/// Awake points each entry back to this controller. AdjustCollidersAndPivosLeftArm matches them
	/// by collider type to the C_BODY, C_HIT, C_GRAB_HIT and C_GRAB_HAND definitions of the current
	/// frame.
	/// </summary>
	public List<BigBossColliderInfo> list_leftHandColliders = new List<BigBossColliderInfo>();
	[Header("RightHand")]
	public List<Wall> list_rightHandWalls = new List<Wall>();
	public List<BigBossColliderInfo> list_rightHandColliders = new List<BigBossColliderInfo>();
	[Header("Hands")]
	public List<PlayableCharacter> list_elementalHands = new List<PlayableCharacter>();
	/// <summary>
	/// Only the Count of this list is read. JOKENPO_IN_ACTION stores a random index below Count in
	/// i_specialSelected, or -1 when the list is empty, and that index later selects the special
	/// from specialContent_specials.
	/// </summary>
	public List<int> list_special = new List<int>();

	[Header("BOSS BATTLE START!")]
	public bool b_turnOn = false;

	/// <summary>
	/// Each difficulty has one BossLife, read once by StartBattle, and three setups.
	/// GetCurrentSetup switches between the three as life falls through the first and second
	/// ranges.
	/// </summary>
	[Header("Boss Setup Easy")]
	public BossLife bossLife_easy;
	public BigBossSetup setup_easyBasic;
	public BigBossSetup setup_easyFirstRange;
	public BigBossSetup setup_easySecondRange;
	[Header("Boss Setup Normal")]
	public BossLife bossLife_normal;
	public BigBossSetup setup_normalBasic;
	public BigBossSetup setup_normalFirstRange;
	public BigBossSetup setup_normalSecondRange;
	[Header("Boss Setup Hard")]
	public BossLife bossLife_hard;
	public BigBossSetup setup_hardBasic;
	public BigBossSetup setup_hardFirstRange;
	public BigBossSetup setup_hardSecondRange;
	[Header("Boss Setup Elite")]
	public BossLife bossLife_elite;
	public BigBossSetup setup_eliteBasic;
	public BigBossSetup setup_eliteFirstRange;
	public BigBossSetup setup_eliteSecondRange;

	[Header("Parts Layers")]
	public GameObject go_leftHandGroundRef = null;
	public GameObject go_rightHandGroundRef = null;
	/// <summary>
	/// Sorting layer names that the HeadPlayer/HeadBackground and similar frame events assign to
	/// the part renderers, to move a part in front of or behind players.
	/// </summary>
	public string str_playerLayer;
	public string str_backgroundLayer;

	[Header("Attacks")]
	public GroundDamage groundDamage_simplePunch = null;
	public GroundDamage groundDamage_doublePunch = null;
	/// <summary>
	/// Attack definitions that MakeAttackLaga assigns for the simple punch, the double punch, each
	/// grab hit and each spawn.
	/// </summary>
	public AttackInfo attackInfo_punchSimple;
	public AttackInfo attackInfo_punchDouble;
	public AttackInfo attackInfo_grabHit;
	public AttackInfo attackInfo_spawn;

	[Header("Parts Control")]
	public string str_deadSpritePivoBase = null;
	public string str_hideSpritePivoBase = null;
	public string str_introSpritePivoBase = null;
	/// <summary>
	/// Lowest y either hand may sit at, enforced at the end of AdjustParts. During DEAD_LOOP it is
	/// translated along with the body, so the clamp follows the fall.
	/// </summary>
	public GameObject go_minHandLimit = null;
	public float f_headDisplacement = 0f;

	[Header("Special Setup")]
	public SpecialContent specialContent_specials;
	
	[Header("Dead Setup")]
	public Vector2 v2_deadVelocity = new Vector2();
	public float f_timeToInvertSideInDeath;
	public GameObject go_deadLimit = null;

	[Header("Random")]
	public BigBossColliderInfo colliderInfo_alignLeftHand = null;
	public BigBossColliderInfo colliderInfo_alignRightHand = null;
	public BigBossColliderInfo colliderInfo_alignGem = null;
	/// <summary>
	/// When set, its x replaces the computed grab search target in MakeAction. AttackProcessor also
	/// only chooses a grab when the computed target lies to the right of it.
	/// </summary>
	public GameObject go_grabSearchLimit = null;
	public GameObject go_center = null;
	/// <summary>
	/// Horizontal dead zone around the target. The owner walks only while the target is more than
	/// this far away on x.
	/// </summary>
	public float f_xMargin = 0f;
	public InGameGUI gui_inGameGui = null;
	public Wave wave_myWave = null;
	public ChangeHitColor hitColor_leftArm;
	public ChangeHitColor hitColor_rightArm;
	public ChangeHitColor hitColor_headArm;

	/// <summary>
	/// Authoritative on the owner and mirrored elsewhere through actions and BigBossVO. Most
	/// transitions write these two fields directly instead of going through MakeAction.
	/// </summary>
	private ACTION_TYPE enum_currentAction = ACTION_TYPE.NONE;
	private PLAYER_STATE enum_currentState = PLAYER_STATE.IDLE;
	/// <summary>
	/// Chosen by the owner when JOKENPO_IN_ACTION starts. AnimationCompleted copies it into the
	/// current action, and AttackProcessor executes it when f_currentTimeToExecuteJokenpoAction
	/// runs out.
	/// </summary>
	private ACTION_TYPE enum_jokenpoAction = ACTION_TYPE.NONE;
	/// <summary>
	/// Set by RandomHandsNumber and decremented by each SPAWN in MakeAttackLaga. AnimationCompleted
	/// keeps chaining SPAWN while it stays above zero.
	/// </summary>
	private int i_spiritualHandsToCreate = 0;
	private int i_currentHitsInGrab = 0;
	private int i_specialSelected = 0;
	/// <summary>
	/// Damage that counts toward a forced counterattack. ReceiveHit adds to it only for SPECIAL
	/// hits and for JOKENPO hits outside the left arm. AttackProcessor compares it with a threshold
	/// that depends on player count.
	/// </summary>
	private float f_currentDamageToPunchCancel = 0f;
	private float f_currentTimeToStopSimpleShake = 0f;
	private float f_currentTimeToStopDoubleShake = 0f;
	/// <summary>
	/// Countdown that runs while the boss is IDLE or WALK. When it drops below zero, the owner
	/// broadcasts JOKENPO_IN_ACTION. Recoveries reset it to the full setup value, and a cancel sets
	/// it to half.
	/// </summary>
	private float f_currentTimeToAuthorizeJokenpo = 0f;
	private float f_currentTimeToExecuteJokenpoAction = 0f;
	private float f_currentTimeToGrab = 0f;
	private float f_currentTimeToRecoveryFromPunch = 0f;
	private float f_currentTimeToRecoveryFromDoublePunch = 0f;
	private float f_currentTimeToMakeSpecial = 0f;
	private float f_currentTimeToInvertSideInDeath = 0f;
	/// <summary>
	/// Life thresholds taken from BossLife in StartBattle. They only work as bands when the second
	/// value is at or below the first.
	/// </summary>
	private float f_firstRangeValue = 0f;
	private float f_secondRangeValue = 0f;
	/// <summary>
	/// World x the ground reference must pass leftward during GRAB_SEARCH before the search gives
	/// up without a captive.
	/// </summary>
	private float f_grabSearch;
	/// <summary>
	/// Drive GetCurrentSetup, where the second range wins over the first. LifeProcessor sets them
	/// and clears both when life returns to the HIGH band.
	/// </summary>
	private bool b_inFirstRange = false;
	private bool b_inSecondRange = false;
	private bool b_shakePunch = false;
	private bool b_shakePunchDouble = false;
	/// <summary>
	/// Set and cleared by the StepOn and StepOff frame events, so walking only moves the boss
	/// during the frames of the walk clip that carry a step. It is also cleared every frame in any
	/// state other than IDLE, GRAB, WALK and DEAD_LOOP.
	/// </summary>
	private bool b_stepOn = false;
	/// <summary>
	/// Set through HitLeftArm before a hit is applied. It chooses between the arm and finger damage
	/// factors, which tint flashes and the hit spark sorting.
	/// </summary>
	private bool b_hitInLeftArm = false;
	private bool b_startBattle = false;
	/// <summary>
	/// The owner recomputes these every frame from the target's position. Non-owners receive them
	/// through FillFromBigBossVO and use them alone to decide walk direction.
	/// </summary>
	private bool b_goToLeft = false;
	private bool b_goToRight = false;
	/// <summary>
	/// Set just before a jokenpo result or special execution is broadcast, and cleared when
	/// JOKENPO_IN_ACTION or SPECIAL_START begins, so built-up damage cannot interrupt a move that
	/// is already committed.
	/// </summary>
	private bool b_blockPunchCancel = false;
	private Vector2 v2_currentDeadSpeed = new Vector2();

	/// <summary>
	/// Last frame each part's colliders were built for. Each Adjust method returns early while its
	/// animator still shows the same frame object.
	/// </summary>
	private tk2dSpriteAnimationFrame sprAnimFrame_lastFrameLeft = null;
	private tk2dSpriteAnimationFrame sprAnimFrame_lastFrameRight = null;
	private tk2dSpriteAnimationFrame sprAnimFrame_lastFrameHead = null;

	/// <summary>
	/// Player the owner walks toward. AttackProcessor drops it when that player is in DEAD_TIME,
	/// STUN or RECOVERY and asks the stage for the closest player again.
	/// </summary>
	private PlayerController controller_target = null;

	private BigBossVO vo_lastVo = null;
	/// <summary>
	/// Reused by GetBigBossVO, which returns this same instance on every call. A caller that keeps
	/// the result will see later overwrites.
	/// </summary>
	private BigBossVO vo_recycleVO = null;

	#endregion FIELDS & PROPERTIES
	#region METHODS AND FUNCTIONS

	#region HIT AND RECEPTION

	/// <summary>
	/// Decides whether an incoming attack may touch the boss body. The lane starts as an offset of
	/// -15, or the attack's f_lowerLane when its custom lane is enabled. The offset is added to the
	/// active left-hand ground reference, else the active right-hand one, else the boss ground
	/// reference. Example: left reference at y=100 gives a lane of 85, so an attacker standing at
	/// y=90 passes and one at y=80 is rejected.
	/// </summary>
	public override bool GenericHitConfirmation (AttackInfo attackInfo, bool friendlyFire, bool isEnemy, Vector2 otherGroundReference) {
		bool hit = false;
		float lowerLane = -15f;
		bool ignoreForMultiHit = false;
		if (attackInfo != null) {
			ignoreForMultiHit = attackInfo.GetIgnoreDamageForMultiHit(this);
			if (attackInfo.GetAttackConfigurations() != null && attackInfo.GetAttackConfigurations().b_enableCustomLane) {
				lowerLane = attackInfo.GetAttackConfigurations().f_lowerLane;
			}
		}

		bool customHitConfirmationArea = false;
		if (go_leftHandGroundRef != null && (go_leftHandGroundRef.activeSelf)) {
			lowerLane = go_leftHandGroundRef.transform.position.y + lowerLane;
			customHitConfirmationArea = true;
		}
		if (go_rightHandGroundRef != null && !customHitConfirmationArea && (go_rightHandGroundRef.activeSelf)) {
			lowerLane = go_rightHandGroundRef.transform.position.y + lowerLane;
			customHitConfirmationArea = true;
		}
		if (!customHitConfirmationArea) {
			lowerLane = GetGroundReference().y + lowerLane;
		}

		// The attacker's ground y must be strictly above the lane. Standing exactly on it misses.
		bool russianLane = (otherGroundReference.y > lowerLane) ? true : false;
		if (!russianLane || GetPlayerState() == PLAYER_STATE.DEAD_START || GetPlayerState() == PLAYER_STATE.DEAD_LOOP || ignoreForMultiHit) {
			return hit;
		}
		
		// Because && binds tighter than ||, this reads as friendly fire, or (boss is enemy and
		// attacker is not), or (boss is not enemy and attacker is).
		if (friendlyFire || (PlayerIsEnemy() && !isEnemy || !PlayerIsEnemy() && isEnemy)) {
			hit = true;
		}
		
		if (attackInfo != null && attackInfo.GetAttackConfigurations() != null) {
			AttackConfigurations config = attackInfo.GetAttackConfigurations();
			// A non-negative f_height rejects the hit when the boss is airborne more than f_height
			// above its ground. A negative f_height rejects it unless the boss is at least
			// |f_height| off the ground. Example: f_height -20 with the boss 10 up misses.
			if (config.b_heightDamage) {
				float diff = Mathf.Abs(GetTransformPosition().y - GetGroundReference().y);
				if (config.f_height >= 0f && InAir && diff > config.f_height) {
					hit = false;
				} else if (config.f_height < 0f && diff < Mathf.Abs(config.f_height)) {
					hit = false;
				}
			}

			// Attack priority: while the boss is performing an attack, an incoming i_attack lower
			// than that attack's i_defense is ignored. Example: 2 against 3 misses, 3 against 3
			// lands.
			if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations() != null && config.i_attack < GetLastAttackInfo().GetAttackConfigurations().i_defense) {
				hit = false;
			}
		}
		
		return hit;
	}

	/// <summary>
	/// Same rules as GenericHitConfirmation, but only the left-hand ground reference can shift the
	/// lane. Hit colliders on the left hand presumably route here.
	/// </summary>
	public bool CheckLeftHandConfirmation (AttackInfo attackInfo, bool friendlyFire, bool isEnemy, Vector2 otherGroundReference) {
		bool hit = false;
		float lowerLane = -15f;
		bool ignoreForMultiHit = false;
		if (attackInfo != null) {
			ignoreForMultiHit = attackInfo.GetIgnoreDamageForMultiHit(this);
			if (attackInfo.GetAttackConfigurations() != null && attackInfo.GetAttackConfigurations().b_enableCustomLane) {
				lowerLane = attackInfo.GetAttackConfigurations().f_lowerLane;
			}
		}
		
		bool customHitConfirmationArea = false;
		if (go_leftHandGroundRef != null && (go_leftHandGroundRef.activeSelf)) {
			lowerLane = go_leftHandGroundRef.transform.position.y + lowerLane;
			customHitConfirmationArea = true;
		}
		if (!customHitConfirmationArea) {
			lowerLane = GetGroundReference().y + lowerLane;
		}
		bool russianLane = (otherGroundReference.y > lowerLane) ? true : false;
		if (!russianLane || GetPlayerState() == PLAYER_STATE.DEAD_START || GetPlayerState() == PLAYER_STATE.DEAD_LOOP || ignoreForMultiHit) {
			return hit;
		}
		
		if (friendlyFire || (PlayerIsEnemy() && !isEnemy || !PlayerIsEnemy() && isEnemy)) {
			hit = true;
		}
		
		if (attackInfo != null && attackInfo.GetAttackConfigurations() != null) {
			AttackConfigurations config = attackInfo.GetAttackConfigurations();
			if (config.b_heightDamage) {
				float diff = Mathf.Abs(GetTransformPosition().y - GetGroundReference().y);
				if (config.f_height >= 0f && InAir && diff > config.f_height) {
					hit = false;
				} else if (config.f_height < 0f && diff < Mathf.Abs(config.f_height)) {
					hit = false;
				}
			}
			
			if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations() != null && config.i_attack < GetLastAttackInfo().GetAttackConfigurations().i_defense) {
				hit = false;
			}
		}
		
		return hit;
	}

	/// <summary>
	/// Same rules again, but only the right-hand ground reference can shift the lane, so a grounded
	/// left hand does not move this lane.
	/// </summary>
	public bool CheckRightHandConfirmation (AttackInfo attackInfo, bool friendlyFire, bool isEnemy, Vector2 otherGroundReference) {
		bool hit = false;
		float lowerLane = -15f;
		bool ignoreForMultiHit = false;
		if (attackInfo != null) {
			ignoreForMultiHit = attackInfo.GetIgnoreDamageForMultiHit(this);
			if (attackInfo.GetAttackConfigurations() != null && attackInfo.GetAttackConfigurations().b_enableCustomLane) {
				lowerLane = attackInfo.GetAttackConfigurations().f_lowerLane;
			}
		}
		
		bool customHitConfirmationArea = false;
		if (go_rightHandGroundRef != null && !customHitConfirmationArea && (go_rightHandGroundRef.activeSelf)) {
			lowerLane = go_rightHandGroundRef.transform.position.y + lowerLane;
			customHitConfirmationArea = true;
		}
		if (!customHitConfirmationArea) {
			lowerLane = GetGroundReference().y + lowerLane;
		}
		bool russianLane = (otherGroundReference.y > lowerLane) ? true : false;
		if (!russianLane || GetPlayerState() == PLAYER_STATE.DEAD_START || GetPlayerState() == PLAYER_STATE.DEAD_LOOP || ignoreForMultiHit) {
			return hit;
		}
		
		if (friendlyFire || (PlayerIsEnemy() && !isEnemy || !PlayerIsEnemy() && isEnemy)) {
			hit = true;
		}
		
		if (attackInfo != null && attackInfo.GetAttackConfigurations() != null) {
			AttackConfigurations config = attackInfo.GetAttackConfigurations();
			if (config.b_heightDamage) {
				float diff = Mathf.Abs(GetTransformPosition().y - GetGroundReference().y);
				if (config.f_height >= 0f && InAir && diff > config.f_height) {
					hit = false;
				} else if (config.f_height < 0f && diff < Mathf.Abs(config.f_height)) {
					hit = false;
				}
			}
			
			if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations() != null && config.i_attack < GetLastAttackInfo().GetAttackConfigurations().i_defense) {
				hit = false;
			}
		}
		
		return hit;
	}

	/// <summary>
	/// Head hits always measure the fixed -15 lane from the boss ground reference. They ignore both
	/// the attack's custom lane and the hand references.
	/// </summary>
	public bool CheckHeadConfirmation (AttackInfo attackInfo, bool friendlyFire, bool isEnemy, Vector2 otherGroundReference) {
		bool hit = false;
		float lowerLane = -15f;
		lowerLane = GetGroundReference().y + lowerLane;
		bool russianLane = (otherGroundReference.y > lowerLane) ? true : false;
		bool ignoreForMultiHit = false;

		if (attackInfo != null) {
			ignoreForMultiHit = attackInfo.GetIgnoreDamageForMultiHit(this);
		}
		if (!russianLane || GetPlayerState() == PLAYER_STATE.DEAD_START || GetPlayerState() == PLAYER_STATE.DEAD_LOOP || ignoreForMultiHit) {
			return hit;
		}
		
		if (friendlyFire || (PlayerIsEnemy() && !isEnemy || !PlayerIsEnemy() && isEnemy)) {
			hit = true;
		}
		
		if (attackInfo != null && attackInfo.GetAttackConfigurations() != null) {
			AttackConfigurations config = attackInfo.GetAttackConfigurations();
			if (config.b_heightDamage) {
				float diff = Mathf.Abs(GetTransformPosition().y - GetGroundReference().y);
				if (config.f_height >= 0f && InAir && diff > config.f_height) {
					hit = false;
				} else if (config.f_height < 0f && diff < Mathf.Abs(config.f_height)) {
					hit = false;
				}
			}
			
			if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations() != null && config.i_attack < GetLastAttackInfo().GetAttackConfigurations().i_defense) {
				hit = false;
			}
		}
		
		return hit;
	}

	/// <summary>
	/// Only raises CONFIRM_HIT. The colliders and playSound argument are unused, so confirming a
	/// hit on the boss plays no sound from here.
	/// </summary>
	public override void ConfirmHit (BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound) {
		if (CONFIRM_HIT != null) {
			CONFIRM_HIT(this, other);
		}
	}

	/// <summary>
	/// Applies a hit scaled only by the finger factor, whatever the state. It adds nothing to the
	/// counterattack damage and flashes the head tint instead of an arm when head is true. It
	/// returns false when the attack, setup or configuration is missing, and true otherwise.
	/// </summary>
	public bool ReceiveHitFake (BoxCollider myCollider, BoxCollider otherCollider, PlayerController hitMe, AttackInfo receivedAttackInfo, Vector3 damageOrigin, bool head, bool blockRPC = false) {
		if (receivedAttackInfo == null) {
			return false;
		}
		
		BigBossSetup currentSetup = GetCurrentSetup();
		if (currentSetup == null) {
			return false;
		}

		AttackConfigurations config = receivedAttackInfo.GetAttackConfigurations();
		if (config == null) {
			return false;
		}
		
		tk2dSprite spriteSender = null;
		bool irMy = false;
		if (hitMe != null) {
			if (hitMe is NormalPlayerController) {
				NormalPlayerController npc = (NormalPlayerController)hitMe;
				if (npc != null && npc.GetPlayerAnimation() != null) {
					spriteSender = npc.GetPlayerAnimation().GetSprite();
				}
			}
			
			irMy = hitMe.GetPlayerIsOwner();			
		}
		
		// The spark is drawn before damage so its position can travel in the RPC. With null
		// colliders, as in the RPC replay, no spark appears here and the returned position is
		// zero.
		Vector2 hitSparkPosi = ShowHitSpark(myCollider, otherCollider, spriteSender, config.enum_hitSpark);
		receivedAttackInfo.AddTargetToCancelHits(this);
		if (head) {
			if (hitColor_headArm != null) {
				hitColor_headArm.ReceiveHit(null, null);
			}
			
			PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_HARD, 0, false);
		} else {
			// The arm tint follows the side recorded by HitLeftArm. A side whose tint is not
			// assigned gets neither flash nor sound.
			if (!LastHitInLeftArm() && hitColor_rightArm != null) {
				hitColor_rightArm.ReceiveHit(null, null);
				PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
			} else if (LastHitInLeftArm() && hitColor_leftArm != null) {
				hitColor_leftArm.ReceiveHit(null, null);
				PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
			}
		}
		
		// Only the owning client changes life. Other clients get the resulting value through
		// RPCBigBossReceiveHit.
		if (GetPlayerIsOwner()) {
			CurrentLife -= config.f_damage * currentSetup.f_damageFactorInFingers;
		}
		
		// Only the client that owns the attacker reports the hit. When a remote client replays the
		// RPC, the attacker is not owned there, so irMy is false and nothing is echoed back.
		if (!blockRPC && irMy) {
			RPCSendBigBossReceiveHit(hitMe, receivedAttackInfo, damageOrigin, CurrentLife, CurrentStun, false, LastHitInLeftArm(), head, true, hitSparkPosi);
		}

		return true;
	}

	/// <summary>
	/// Applies a body or hand hit whose damage factor depends on the boss state and the hit side.
	/// Example with f_damage 10, finger factor 2 and arm factor 0.5: PUNCH_DOUBLE_LOOP takes 5, and
	/// SPECIAL takes 20 with 20 added to the counterattack damage. States not listed (IDLE, WALK,
	/// INTRO, HIDE, dying) deal 0 damage but still spark, flash and return true.
	/// </summary>
	public override bool ReceiveHit (BoxCollider myCollider, BoxCollider otherCollider, PlayerController hitMe, AttackInfo receivedAttackInfo, Vector3 damageOrigin, bool forceHitSuccess, bool blockRPC = false) {
		if (receivedAttackInfo == null) {
			return false;
		}

		BigBossSetup currentSetup = GetCurrentSetup();
		if (currentSetup == null) {
			return false;
		}

		AttackConfigurations config = receivedAttackInfo.GetAttackConfigurations();
		if (config == null) {
			return false;
		}

		tk2dSprite spriteSender = null;
		bool irMy = false;
		if (hitMe != null) {
			if (hitMe is NormalPlayerController) {
				NormalPlayerController npc = (NormalPlayerController)hitMe;
				if (npc != null && npc.GetPlayerAnimation() != null) {
					spriteSender = npc.GetPlayerAnimation().GetSprite();
				}
			}
			
			irMy = hitMe.GetPlayerIsOwner();			
		}

		Vector2 hitSparkPosi = ShowHitSpark(myCollider, otherCollider, spriteSender, config.enum_hitSpark);
		
		if (!LastHitInLeftArm() && hitColor_rightArm != null) {
			hitColor_rightArm.ReceiveHit(null, null);
		} else if (LastHitInLeftArm() && hitColor_leftArm != null) {
			hitColor_leftArm.ReceiveHit(null, null);
		}
		receivedAttackInfo.AddTargetToCancelHits(this);

		// damageToBlockCancel stays 0 except in SPECIAL and in JOKENPO hits outside the left arm.
		// Only those hits push the boss toward a forced counterattack.
		float damageFinal = 0f;
		float damageToBlockCancel = 0f;
		switch (GetPlayerState()) {
		case PLAYER_STATE.ATTACK :
			// In ATTACK the running action decides the factor. A double punch always uses the arm
			// factor, while other attacks use fingers or arm by hit side.
			if (GetCurrentAction() == ACTION_TYPE.PUNCH_SIMPLE) {
				if (!LastHitInLeftArm()) {
					damageFinal = config.f_damage * currentSetup.f_damageFactorInFingers;
					PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
				} else {
					damageFinal = config.f_damage * currentSetup.f_damageFactorInArm;
					PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
				}
			} else if (GetCurrentAction() == ACTION_TYPE.PUNCH_DOUBLE) {
				damageFinal = config.f_damage * currentSetup.f_damageFactorInArm;
				PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
			} else {
				if (!LastHitInLeftArm()) {
					damageFinal = config.f_damage * currentSetup.f_damageFactorInFingers;
					PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
				} else {
					damageFinal = config.f_damage * currentSetup.f_damageFactorInArm;
					PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
				}
			}
			break;
		case PLAYER_STATE.PUNCH_SIMPLE_LOOP :
		case PLAYER_STATE.PUNCH_SIMPLE_RECOVERY :
			if (!LastHitInLeftArm()) {
				damageFinal = config.f_damage * currentSetup.f_damageFactorInFingers;
				PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
			} else {
				damageFinal = config.f_damage * currentSetup.f_damageFactorInArm;
				PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
			}
			break;
		case PLAYER_STATE.PUNCH_DOUBLE_LOOP :
		case PLAYER_STATE.PUNCH_DOUBLE_RECOVERY :
			damageFinal = config.f_damage * currentSetup.f_damageFactorInArm;
			PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
			break;
		case PLAYER_STATE.SPECIAL :
			damageToBlockCancel = config.f_damage * currentSetup.f_damageFactorInFingers;
			damageFinal = config.f_damage * currentSetup.f_damageFactorInFingers;
			PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
			break;
		case PLAYER_STATE.JOKENPO :
			if (!LastHitInLeftArm()) {
				damageToBlockCancel = config.f_damage * currentSetup.f_damageFactorInFingers;
				damageFinal = config.f_damage * currentSetup.f_damageFactorInFingers;
				PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
			} else {
				damageFinal = config.f_damage * currentSetup.f_damageFactorInArm;
				PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_FINGERS, 0, false);
			}
			break;
		// Grab states take finger damage without playing a hit sound.
		case PLAYER_STATE.GRAB :
		case PLAYER_STATE.GRAB_RECOVERY :
			damageFinal = config.f_damage * currentSetup.f_damageFactorInFingers;
			break;
		}
		
		// Damage and counterattack damage change only on the owner, which then drives the cancel
		// logic in AttackProcessor.
		if (GetPlayerIsOwner()) {
			CurrentLife -= damageFinal;
			f_currentDamageToPunchCancel += damageToBlockCancel;
		}
		
		// The head flag is always false and the fake flag false, so remote clients replay this
		// through ReceiveHit with blockRPC set.
		if (!blockRPC && irMy) {
			RPCSendBigBossReceiveHit(hitMe, receivedAttackInfo, damageOrigin, CurrentLife, CurrentStun, forceHitSuccess, LastHitInLeftArm(), false, false, hitSparkPosi);
		}

		return true;
	}

	/// <summary>
	/// Places a pooled spark at the contact point and sorts it above the struck part and the
	/// attacker. Example: left hand order 10, right hand 20, attacker 30; a right-side hit starts
	/// at 25 and is raised to 35. Returns the world point used, or zero when no spark list or
	/// colliders exist.
	/// </summary>
	protected override Vector2 ShowHitSpark (BoxCollider colliderA, BoxCollider colliderB, tk2dSprite spr, AttackInfo.HIT_SPARK_COLOR color) {
		Vector2 hitSparkPosi = new Vector2(0f, 0f);

		if (list_hitSparks == null) {
			return hitSparkPosi;
		}
		
		if (list_hitSparks.Count == 0) {
			return hitSparkPosi;
		}
		
		#region MAKE SORTING
		int sortingOrder = 0;
		int additionalSortOrder = 5;
		if (GetPlayerAnimation() != null && GetPlayerAnimation() is BigBossAnimation) {
			BigBossAnimation sprBoss = (BigBossAnimation)GetPlayerAnimation();
			if (sprBoss.spr_leftHand != null) {
				sortingOrder = sprBoss.spr_leftHand.SortingOrder + additionalSortOrder;
			}
			
			// The right hand replaces the left-hand base order unless the last hit was recorded on
			// the left arm.
			if (sprBoss.spr_rightHand != null && !LastHitInLeftArm()) {
				sortingOrder = sprBoss.spr_rightHand.SortingOrder + additionalSortOrder;
			}
		}
		
		if (spr != null) {
			int outSortOrder = spr.SortingOrder + additionalSortOrder;
			if (outSortOrder > sortingOrder) {
				sortingOrder = outSortOrder;
			}
		}
		#endregion MAKE SORTING

		#region CALCULATE POSITION
		// Prefers the contact point between the two colliders. When that is exactly zero, it uses
		// the center of colliderB in world space. With only one collider, that collider's center
		// is used.
		Vector2 middle = Vector2.zero;
		if (colliderA != null && colliderB != null) {
			middle = PlayerController.GetPointOfContact(colliderA, colliderB);
			if (middle == Vector2.zero) {
				if (colliderB != null) {
					middle = colliderB.center + colliderB.transform.position;
				} else if (colliderA != null) {
					middle = colliderA.center + colliderA.transform.position;
				} else {
					return hitSparkPosi;
				}
			}
		} else if (colliderA != null) {
			middle = colliderA.center + colliderA.transform.position;
		} else if (colliderB != null) {
			middle = colliderB.center + colliderB.transform.position;
		} else {
			return hitSparkPosi;
		}
		#endregion CALCULATE POSITION
		
		bool overrideDefinition = false;
		tk2dSpriteAnimator spark = null;
		
		// Inactive sparks are only searched when the attacker's sprite is known. Otherwise, or
		// when every spark is busy, the first spark is restarted at the new point.
		if (spr != null) {
			foreach (tk2dSpriteAnimator spa in list_hitSparks) {
				if (!spa.gameObject.activeSelf) {
					spark = spa;
					overrideDefinition = true;
					break;
				}
			}
		}
		
		if (!overrideDefinition && list_hitSparks.Count > 0) {
			spark = list_hitSparks[0];
		}
		
		if (spark != null) {
			spark.gameObject.SetActive(true);
			spark.transform.position = middle;
			
			// Detached from its parent so it stays where it was placed while the boss parts move.
			spark.gameObject.transform.parent = null;
			spark.Sprite.SortingOrder = sortingOrder;
			// The clip is played by the color enum's name, so the spark library needs one clip
			// named after each HIT_SPARK_COLOR member.
			spark.PlayFromFrame(color.ToString(), 0);
		}
		hitSparkPosi = middle;
		return hitSparkPosi;
	}

	#endregion HIT AND RECEPTION
	#region INTERNAL PROCESSORS

	/// <summary>
	/// Sets the starting special and stun and hides the sparks. It subscribes the completion and
	/// frame-event handlers that drive the state machine, and points every collider list back to
	/// this controller so their hits reach the confirmation and receive methods.
	/// </summary>
	private void Awake () {
		CurrentSpecial = GetMaxSpecial();
		CurrentStun = 0f;
		SetCurrentSpeed(Vector3.zero);
		
		if (list_hitSparks != null) {
			foreach (tk2dSpriteAnimator hitSpark in list_hitSparks) {
				hitSpark.gameObject.SetActive(false);
				hitSpark.AnimationCompleted += new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(this.HitSparkAnimationCompleted);
			}
		}
		
		if (GetPlayerAnimation() != null) {
			GetPlayerAnimation().ActionAnimationCompleted += new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(this.AnimationCompleted);
			GetPlayerAnimation().ActionAnimationEventTriggered += new Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>(this.AnimationEventTriggered);
		}
		
		if (list_colliders != null) {
			foreach (BigBossColliderInfo bbci in list_colliders) {
				bbci.SetPlayerController(this);
			}
		}
		
		if (list_leftHandColliders != null) {
			foreach (BigBossColliderInfo bbci in list_leftHandColliders) {
				bbci.SetPlayerController(this);
			}
		}
		
		if (list_rightHandColliders != null) {
			foreach (BigBossColliderInfo bbci in list_rightHandColliders) {
				bbci.SetPlayerController(this);
			}
		}
		
		if (GetPlayerAnimation() != null) {
			// Initial facing comes from the animation's configured first orientation.
			OrientationIsRight = GetPlayerAnimation().GetFirstOrientationIsRight();
		}
	}

	/// <summary>
	/// Puts the boss in INTRO and looks up scene objects that were not assigned. It registers
	/// FlashFinish so the GUI flash started by a special execution leads into SpecialStart.
	/// </summary>
	private void Start () {
		enum_currentState = PLAYER_STATE.INTRO;
		SetGroundReference(transform.position);
		
		if (stageController_stageController == null) {
			stageController_stageController = FindObjectOfType<StageController>();
		}
		
		if (gui_inGameGui == null) {
			gui_inGameGui = FindObjectOfType<InGameGUI>();
		}
		
		if (gui_inGameGui != null) {
			gui_inGameGui.FLASH_FINISH += new Action(this.FlashFinish);
			gui_inGameGui.RegisterSpecial(this);
		}
		
		if (stageController_stageController != null) {
			RegisterShakeCam();
		}
		
		if (specialContent_specials == null) {
			specialContent_specials = FindObjectOfType<SpecialContent>();
		}
		
		SetGroundReference(transform.position);
		
		if (audioBank_myBank == null) {
			MasterAudioBank mb = FindObjectOfType<MasterAudioBank>();
			if (mb != null) {
				audioBank_myBank = mb.GetAudioBank(enum_bankId);
			}
		}
		
		InitializeVolumes();

		// Subscribes to master-client switches, which reach MasterChange.
		PhotonManager.OnMasterClientSwitchedEvent += this.MasterChange;
	}

	/// <summary>
	/// Arms the fight: picks the BossLife for the difficulty, then life and range thresholds for
	/// the player count. Example: NORMAL with 3 players uses f_lifeForThreePlayer,
	/// f_firstRangeForThreePlayer and f_secondRangeForThreePlayer. Without a BossLife, or with a
	/// count outside 1–4, all three stay 99999. Without a stage controller the count is taken as 4.
	/// </summary>
	public void StartBattle () {
		b_turnOn = true;
		b_startBattle = true;

		BossLife bossLife = null;
		switch (GameState.currentDifficulty) {
		case GameState.Game_Difficulty.IZZY :
			bossLife = bossLife_easy;
			break;
		case GameState.Game_Difficulty.NORMAL :
			bossLife = bossLife_normal;
			break;
		case GameState.Game_Difficulty.HARD :
			bossLife = bossLife_hard;
			break;
		case GameState.Game_Difficulty.ELITE :
			bossLife = bossLife_elite;
			break;
		}

		int playersCount = 4;
		float life = 99999f;
		float firstRange = 99999f;
		float secondRange = 99999f;
		if (bossLife != null) {
			if (GetStageController() != null) {
				playersCount = GetStageController().GetPlayers().Count;
			}

			switch (playersCount) {
			case 1 :
				life = bossLife.f_lifeForOnePlayer;
				firstRange = bossLife.f_firstRangeForOnePlayer;
				secondRange = bossLife.f_secondRangeForOnePlayer;
				break;
			case 2 :
				life = bossLife.f_lifeForTwoPlayer;
				firstRange = bossLife.f_firstRangeForTwoPlayer;
				secondRange = bossLife.f_secondRangeForTwoPlayer;
				break;
			case 3 :
				life = bossLife.f_lifeForThreePlayer;
				firstRange = bossLife.f_firstRangeForThreePlayer;
				secondRange = bossLife.f_secondRangeForThreePlayer;
				break;
			case 4 :
				life = bossLife.f_lifeForFourPlayer;
				firstRange = bossLife.f_firstRangeForFourPlayer;
				secondRange = bossLife.f_secondRangeForFourPlayer;
				break;
			default :
				life = 99999f;
				firstRange = 99999f;
				secondRange = 99999f;
				break;
			}
		}

		CurrentLife = life;
		f_firstRangeValue = firstRange;
		f_secondRangeValue = secondRange;
		// Max life equals the starting life, and the level is forced to HIGH, so LifeProcessor
		// only reacts once life crosses a range.
		f_maxLife = CurrentLife;
		SetLifeLevel(LIFE_LEVEL.HIGH);

		if (wave_myWave != null) {
			wave_myWave.gameObject.SetActive(true);
			// Both range flags are still false here, so the wave starts from the Basic setup of
			// the difficulty.
			wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			wave_myWave.StartWave();
		}

		BigBossSetup currentSetup = GetCurrentSetup();
		if (currentSetup == null) {
			return;
		}

		// The first jokenpo can only start after a full authorize delay.
		f_currentTimeToAuthorizeJokenpo = currentSetup.f_timeToAuthorizeJokenpo;

		// Only the owner broadcasts, and receivers set b_turnOn so their own LateUpdate calls
		// StartBattle on the next frame.
		if (GetPlayerIsOwner()) {
			RPCSendBigBossTurnOn();
		}
	}

	/// <summary>
	/// Main loop, run in LateUpdate. It returns at once until the battle starts. While frozen,
	/// paused offline or during a special, it only keeps animating (when paused or in a special)
	/// and mutes SFX except during SPECIAL_EXECUTE. Otherwise it runs life, attack, grab, action
	/// and movement before animation, so the Adjust methods read the frame picked this update.
	/// </summary>
	private void LateUpdate () {
		if (!b_startBattle) {
			if (b_turnOn) {
				StartBattle();
			}
			return;
		}

		// Channel 2 carries the looping charge sound started by ClipCharge, so it is silenced
		// whenever the boss is not in SPECIAL_LOOP.
		if (GetCurrentAction() != ACTION_TYPE.SPECIAL_LOOP) {
			StopAudio(2);
		}
		
		if (GetStopedUpdateProcessor() || ((StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction)) {
			if (GetCurrentAction() == ACTION_TYPE.SPECIAL_EXECUTE) {
				EnableAllSFX(true);
			} else {
				EnableAllSFX(false);
			}
			
			if ((StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction) {
				AnimationProcessor();
			}
			return;
		} else {
			EnableAllSFX(true);
		}
		
		// Per-frame hit flags are cleared before this frame's processors run.
		ReciveDamageInThisFrame = false;
		HitConfirmation = false;
		b_friendlyFire = false;
		LifeProcessor();
		AttackProcessor();
		GrabProcessor();
		ActionProcessor();
		MovimentationProcessor();
		// Enemy waves keep spawning only while the boss is alive and not dying, and only the owner
		// calls them.
		if (GetPlayerState() != PLAYER_STATE.DEAD_START && GetPlayerState() != PLAYER_STATE.DEAD_LOOP && !DeadActionStartCalled && !DeadActionFinishCalled) {
			if (GetPlayerIsOwner() && wave_myWave != null) {
				wave_myWave.CallEnemies();
			}
		}
		AnimationProcessor();
		AdjustParts();
		AdjustCollidersAndPivos();
		
		// Shake areas blink each frame until their timers reach zero, then are disabled once and
		// the flag cleared.
		if (b_shakePunch) {
			f_currentTimeToStopSimpleShake -= GetFrameTime();
			if (f_currentTimeToStopSimpleShake <= 0f) {
				f_currentTimeToStopSimpleShake = 0f;
				groundDamage_simplePunch.DisableArea();
				b_shakePunch = false;
			} else {
				groundDamage_simplePunch.Blink();
			}
		}
		
		if (b_shakePunchDouble) {
			f_currentTimeToStopDoubleShake -= GetFrameTime();
			if (f_currentTimeToStopDoubleShake <= 0f) {
				f_currentTimeToStopDoubleShake = 0f;
				groundDamage_doublePunch.DisableArea();
				b_shakePunchDouble = false;
			} else {
				groundDamage_doublePunch.Blink();
			}
		}
		
		// Outside IDLE, GRAB, WALK and DEAD_LOOP the step flag is dropped, so an interrupted walk
		// clip cannot leave the boss sliding.
		if (GetPlayerState() != PLAYER_STATE.IDLE && GetPlayerState() != PLAYER_STATE.GRAB && GetPlayerState() != PLAYER_STATE.WALK && GetPlayerState() != PLAYER_STATE.DEAD_LOOP) {
			b_stepOn = false;
		}

		// The charge effect only stays visible in SPECIAL. MakeAction turns it on for
		// SPECIAL_LOOP.
		if (GetPlayerState() != PLAYER_STATE.SPECIAL) {
			ShowCharge(false);
		}

		// PhotonViewIsMine holds last frame's ownership, so ChangeOwner runs once on the frame
		// ownership changes.
		if (PhotonViewIsMine != GetPlayerIsOwner()) {
			ChangeOwner();
		}

		PhotonViewIsMine = GetPlayerIsOwner();
	}

	/// <summary>
	/// Starts death on the owner when life reaches zero, then keeps the life level in step with the
	/// two ranges. Example with ranges 600 and 300: life 700 is HIGH, 500 is MID and sets
	/// b_inFirstRange, 200 is LOW and sets b_inSecondRange. From then on GetCurrentSetup returns
	/// the SecondRange setup. Wave lists are reloaded only when the level actually changes.
	/// </summary>
	protected override void LifeProcessor () {
		if (CurrentLife <= 0f && !DeadActionStartCalled) {
			if (GetPlayerIsOwner()) {
				DeadStart();
			}
		}
		
		if (CurrentLife >= f_secondRangeValue && CurrentLife >= f_firstRangeValue && GetCurrentLifeLevel() != LIFE_LEVEL.HIGH) {
			SetLifeLevel(LIFE_LEVEL.HIGH);
			b_inFirstRange = false; b_inSecondRange = false;
			if (wave_myWave != null) {
				wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			}
		} else if (CurrentLife < f_firstRangeValue && CurrentLife >= f_secondRangeValue && GetCurrentLifeLevel() != LIFE_LEVEL.MID) {
			SetLifeLevel(LIFE_LEVEL.MID);
			b_inFirstRange = true; b_inSecondRange = false;
			if (wave_myWave != null) {
				wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			}
		} else if (CurrentLife < f_secondRangeValue && GetCurrentLifeLevel() != LIFE_LEVEL.LOW) {
			SetLifeLevel(LIFE_LEVEL.LOW);
			b_inSecondRange = true;
			if (wave_myWave != null) {
				wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			}
		}
	}

	/// <summary>
	/// Computes this frame's speed, translates the boss and re-syncs its ground reference.
	/// Non-owners steer only from b_goToLeft/b_goToRight and stand still during attacks. The owner
	/// steers toward controller_target and recomputes those flags. Both sides share the grab
	/// search, grab hold and death sway rules.
	/// </summary>
	protected override void MovimentationProcessor () {
		BigBossSetup currentSetup = GetCurrentSetup();
		if (currentSetup == null) {
			return;
		}

		if (!GetPlayerIsOwner()) {
			if (AttackInAction) {
				SetCurrentSpeed(Vector2.zero);
			} else {
				// With neither direction flag set, a non-owner stands still unless it is dying,
				// which lets the death sway run without direction flags.
				if (!b_goToRight && !b_goToLeft && !DeadActionStartCalled) {
					SetCurrentSpeed(Vector2.zero);
				} else {
					Vector2 speedOut = currentSetup.v2_speed;
					speedOut.y = 0f;
					
					if (b_goToLeft) {
						speedOut.x = -speedOut.x;
					}
					
					// A non-owner walks the setup speed toward the received direction, but only
					// during stepping frames. Outside a step the speed is zeroed and the state
					// falls back to IDLE.
					if (GetPlayerState() == PLAYER_STATE.IDLE) {
						if (!b_stepOn) {
							enum_currentState = PLAYER_STATE.IDLE;
							speedOut.x = 0f;
						} else if (Mathf.Abs(speedOut.x) > 0f) {
							enum_currentState = PLAYER_STATE.WALK;
						}
					} else if (GetPlayerState() == PLAYER_STATE.WALK) {
						if (speedOut.x == 0f && !b_stepOn) {
							enum_currentState = PLAYER_STATE.IDLE;
							speedOut.x = 0f;
						} else if (Mathf.Abs(speedOut.x) > 0f) {
							enum_currentState = PLAYER_STATE.WALK;
						}
						
						if (!b_stepOn) {
							speedOut.x = 0f;
						}
					} else if (GetPlayerState() == PLAYER_STATE.GRAB && GetCurrentAction() == ACTION_TYPE.GRAB_SEARCH) {
						bool mustStop = false;
						if (GetGroundReference().x < f_grabSearch && GetPlayerCapturedByMe() == null) {
							mustStop = true;
						}
						
						if (mustStop) {
							AttackInAction = false;
							enum_currentState = PLAYER_STATE.GRAB_RECOVERY;
							enum_currentAction = ACTION_TYPE.NONE;
							i_currentHitsInGrab = 0;
							speedOut.x = 0f;
						} else {
							b_goToRight = false;
							b_goToLeft = true;
							speedOut.x = -currentSetup.v2_grabSpeed.x;
						}
					} else if (GetPlayerState() == PLAYER_STATE.GRAB) {
						// While holding a player the body stays still and the grab pivot follows
						// the hand every frame.
						ForceAdjustPivos();
						speedOut.x = 0f;
					} else if (GetPlayerState() == PLAYER_STATE.DEAD_LOOP && !DeadActionFinishCalled) {
						f_currentTimeToInvertSideInDeath -= GetFrameTime();
						if (f_currentTimeToInvertSideInDeath <= 0f) {
							f_currentTimeToInvertSideInDeath = f_timeToInvertSideInDeath;
							
							// The leftward swing uses -|x| so it heads left whatever sign was
							// configured. The rightward swing uses the configured x as is.
							if (v2_currentDeadSpeed.x > 0f) {
								v2_currentDeadSpeed.x = -Mathf.Abs(v2_deadVelocity.x);
							} else {
								v2_currentDeadSpeed.x = v2_deadVelocity.x;
							}
							
							v2_currentDeadSpeed.y = v2_deadVelocity.y;
						}
						
						if (transform.position.y < go_deadLimit.transform.position.y) {
							DeadFinish();
							v2_currentDeadSpeed = Vector2.zero;
						}
						
						speedOut = v2_currentDeadSpeed;
					} else {
						speedOut = Vector2.zero;
					}
					
					SetCurrentSpeed(speedOut);
				}
			}
		} else {
			// The owner clears both flags each frame and sets at most one. These are the values
			// GetBigBossVO sends out.
			b_goToLeft = false;
			b_goToRight = false;

			if (GetPlayerState() == PLAYER_STATE.IDLE && controller_target != null) {
				Vector2 diff = controller_target.GetGroundReference() - GetGroundReference();
				float finalSpeed = 0f;
				// Example with f_xMargin 10: a target 25 units to the left gives -speed and
				// b_goToLeft. A target 5 units away gives zero speed and no direction.
				if (Mathf.Abs(diff.x) > f_xMargin) {
					finalSpeed = currentSetup.v2_speed.x;
					b_goToRight = true;
					b_goToLeft = false;
					if (diff.x < 0f) {
						finalSpeed = -finalSpeed;
						b_goToRight = false;
						b_goToLeft = true;
					}
					
				}
				
				// In IDLE, movement only begins on a stepping frame. A non-zero speed then
				// switches the state to WALK so the walk clip plays.
				if (!b_stepOn) {
					enum_currentState = PLAYER_STATE.IDLE;
					finalSpeed = 0f;
				} else if (Mathf.Abs(finalSpeed) > 0f) {
					enum_currentState = PLAYER_STATE.WALK;
				}
				
				SetCurrentXSpeed(finalSpeed);
			} else if (GetPlayerState() == PLAYER_STATE.WALK && controller_target != null) {
				Vector2 diff = controller_target.GetGroundReference() - GetGroundReference();
				float finalSpeed = 0f;
				if (Mathf.Abs(diff.x) > f_xMargin) {
					finalSpeed = currentSetup.v2_speed.x;
					b_goToRight = true;
					b_goToLeft = false;
					if (diff.x < 0f) {
						finalSpeed = -finalSpeed;
						b_goToRight = false;
						b_goToLeft = true;
					}
				}

				// A walk only returns to IDLE when the target is within the margin and no step is
				// active. Between steps the state stays WALK but the speed is zeroed.
				if (Mathf.Abs(finalSpeed) == 0f && !b_stepOn) {
					enum_currentState = PLAYER_STATE.IDLE;
					finalSpeed = 0f;
				} else if (Mathf.Abs(finalSpeed) > 0f) {
					enum_currentState = PLAYER_STATE.WALK;
				}
				
				if (!b_stepOn) {
					finalSpeed = 0f;
				}

				SetCurrentXSpeed(finalSpeed);
			} else if (GetPlayerState() == PLAYER_STATE.GRAB && GetCurrentAction() == ACTION_TYPE.GRAB_SEARCH) {
				bool mustStop = false;
				if (GetGroundReference().x < f_grabSearch && GetPlayerCapturedByMe() == null) {
					mustStop = true;
				}

				if (mustStop) {
					AttackInAction = false;
					enum_currentState = PLAYER_STATE.GRAB_RECOVERY;
					enum_currentAction = ACTION_TYPE.NONE;
					i_currentHitsInGrab = 0;
					SetCurrentSpeed(Vector2.zero);
				} else {
					float newSpeed = -currentSetup.v2_grabSpeed.x;
					b_goToRight = false;
					b_goToLeft = true;
					SetCurrentXSpeed(newSpeed);
				}
			} else if (GetPlayerState() == PLAYER_STATE.GRAB) {
				ForceAdjustPivos();
				SetCurrentSpeed(Vector2.zero);
			} else if (GetPlayerState() == PLAYER_STATE.DEAD_LOOP && !DeadActionFinishCalled) {
				f_currentTimeToInvertSideInDeath -= GetFrameTime();
				if (f_currentTimeToInvertSideInDeath <= 0f) {
					f_currentTimeToInvertSideInDeath = f_timeToInvertSideInDeath;

					if (v2_currentDeadSpeed.x > 0f) {
						v2_currentDeadSpeed.x = -Mathf.Abs(v2_deadVelocity.x);
					} else {
						v2_currentDeadSpeed.x = v2_deadVelocity.x;
					}

					v2_currentDeadSpeed.y = v2_deadVelocity.y;
				}
							
				if (transform.position.y < go_deadLimit.transform.position.y) {
					DeadFinish();
					v2_currentDeadSpeed = Vector2.zero;
				}
				
				SetCurrentSpeed(v2_currentDeadSpeed);
			} else {
				SetCurrentSpeed(Vector2.zero);
			}
		}
		
		// Movement is applied as speed times frame time. The hand floor limit is translated too
		// while dying, so the clamp in AdjustParts sinks with the body.
		transform.Translate(GetCurrentSpeed() * GetFrameTime());
		if (GetPlayerState() == PLAYER_STATE.DEAD_LOOP && go_minHandLimit != null) {
			go_minHandLimit.transform.Translate(GetCurrentSpeed() * GetFrameTime());
		}
		SetGroundReference(transform.position);
	}

	/// <summary>
	/// Runs the timers that lead to attacks, and nothing while an attack is running or the boss is
	/// dying. Non-owners only count down punch recoveries and leave HIDE. The owner also retargets,
	/// checks the forced counterattack and counts down jokenpo and special timers, broadcasting
	/// each decision.
	/// </summary>
	protected override void AttackProcessor () {
		if (AttackInAction || GetPlayerState() == PLAYER_STATE.DEAD_START || GetPlayerState() == PLAYER_STATE.DEAD_LOOP) {
			return;
		}

		BigBossSetup currentSetup = GetCurrentSetup();
		if (currentSetup == null) {
			return;
		}

		if (!GetPlayerIsOwner()) {
			#region ATACAR AGIL

			switch (GetPlayerState()) {
			case PLAYER_STATE.PUNCH_SIMPLE_LOOP :
				f_currentTimeToRecoveryFromPunch -= GetFrameTime();
				
				if (f_currentTimeToRecoveryFromPunch < 0f) {
					f_currentTimeToRecoveryFromPunch = 0f;
					enum_currentState = PLAYER_STATE.PUNCH_SIMPLE_RECOVERY;
					enum_currentAction = ACTION_TYPE.NONE;
				}
				break;
			case PLAYER_STATE.PUNCH_DOUBLE_LOOP :
				f_currentTimeToRecoveryFromDoublePunch -= GetFrameTime();
				
				if (f_currentTimeToRecoveryFromDoublePunch < 0f) {
					f_currentTimeToRecoveryFromDoublePunch = 0f;
					enum_currentState = PLAYER_STATE.PUNCH_DOUBLE_RECOVERY;
					enum_currentAction = ACTION_TYPE.NONE;
				}
				break;
			// HIDE ends once the stage has no enemy list or an empty one, and the boss reappears
			// at go_center in INTRO. Without a stage controller it ends at once.
			case PLAYER_STATE.HIDE :
				if (stageController_stageController != null) {
					if (stageController_stageController.GetEnemyList() == null) {
						enum_currentState = PLAYER_STATE.INTRO;
						enum_currentAction = ACTION_TYPE.NONE;
						if (go_center != null) {
							transform.position = go_center.transform.position;
						}
					} else if (stageController_stageController.GetEnemyList().Count == 0) {
						enum_currentState = PLAYER_STATE.INTRO;
						enum_currentAction = ACTION_TYPE.NONE;
						if (go_center != null) {
							transform.position = go_center.transform.position;
						}
					}
				} else {
					enum_currentState = PLAYER_STATE.INTRO;
					enum_currentAction = ACTION_TYPE.NONE;
					if (go_center != null) {
						transform.position = go_center.transform.position;
					}
				}
				break;
			}

			#endregion ATACAR AGIL
			return;
		}

		if (stageController_stageController != null) {
			if (controller_target != null) {
				NormalPlayerController npc = (NormalPlayerController)controller_target;
				if (npc != null) {
					if (npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || npc.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY) {
						controller_target = null;
					}
				}
			}

			if (controller_target == null) {
				controller_target = stageController_stageController.GetClosestPlayer(GetGroundReference());
			}
		}

		// The counterattack threshold starts as the four-player value and is replaced per player
		// count from 1 to 4. Other counts keep the four-player value. In SPECIAL the
		// cancel-special thresholds are used instead.
		float damageToCancel = currentSetup.f_maxDamageToExecutePunchForFourPlayer;
		if (GetPlayerState() == PLAYER_STATE.SPECIAL) {
			damageToCancel = currentSetup.f_maxDamageToCancelSpecialForFourPlayer;
		}

		if (stageController_stageController != null) {
			switch (stageController_stageController.GetPlayers().Count) {
			case 1 :
				damageToCancel = currentSetup.f_maxDamageToExecutePunchForOnePlayer;
				if (GetPlayerState() == PLAYER_STATE.SPECIAL) {
					damageToCancel = currentSetup.f_maxDamageToCancelSpecialForOnePlayer;
				}
				break;
			case 2 :
				damageToCancel = currentSetup.f_maxDamageToExecutePunchForTwoPlayer;
				if (GetPlayerState() == PLAYER_STATE.SPECIAL) {
					damageToCancel = currentSetup.f_maxDamageToCancelSpecialForTwoPlayer;
				}
				break;
			case 3 :
				damageToCancel = currentSetup.f_maxDamageToExecutePunchForThreePlayer;
				if (GetPlayerState() == PLAYER_STATE.SPECIAL) {
					damageToCancel = currentSetup.f_maxDamageToCancelSpecialForThreePlayer;
				}
				break;
			case 4 :
				damageToCancel = currentSetup.f_maxDamageToExecutePunchForFourPlayer;
				if (GetPlayerState() == PLAYER_STATE.SPECIAL) {
					damageToCancel = currentSetup.f_maxDamageToCancelSpecialForFourPlayer;
				}
				break;
			}
		}

		// A counterattack needs accumulated damage strictly above the threshold, no block, and the
		// boss outside grab or punch recovery and punch loops. It resets the damage, drops any
		// pending jokenpo execution and halves the wait before the next jokenpo.
		if (f_currentDamageToPunchCancel > damageToCancel && !b_blockPunchCancel &&
			GetPlayerState() != PLAYER_STATE.GRAB_RECOVERY 	&& 
			GetPlayerState() != PLAYER_STATE.PUNCH_DOUBLE_RECOVERY 	&&
			GetPlayerState() != PLAYER_STATE.PUNCH_SIMPLE_RECOVERY  &&
		    GetPlayerState() != PLAYER_STATE.PUNCH_DOUBLE_LOOP &&
			GetPlayerState() != PLAYER_STATE.PUNCH_SIMPLE_LOOP
			) {
			f_currentDamageToPunchCancel = 0f;
			f_currentTimeToExecuteJokenpoAction = 0f;
			f_currentTimeToAuthorizeJokenpo = currentSetup.f_timeToAuthorizeJokenpo / 2f;
			
			// During grab start, grab search or a simple punch, the counters are still reset but
			// no new action is started.
			if (GetCurrentAction() == ACTION_TYPE.GRAB_START || GetCurrentAction() == ACTION_TYPE.GRAB_SEARCH || GetCurrentAction() == ACTION_TYPE.PUNCH_SIMPLE) {
				return;
			}
			
			// Half the time a grab is tried, never from SPECIAL. The search target is the right
			// hand's x minus f_grabMargin, and with a limit set it must lie right of the limit.
			// Example: hand 400, margin 50 gives 350, which passes a limit at 300. A failed grab
			// falls through to a broadcast simple punch.
			bool moveOut = UnityEngine.Random.Range(0f, 1f) < 0.5f ? true : false;
			if (GetPlayerState() == PLAYER_STATE.SPECIAL) {
				moveOut = false;
			}
			
			if (moveOut) {
				moveOut = false;
				if (GetPlayerAnimation() != null && GetPlayerAnimation() is BigBossAnimation) {
					BigBossAnimation sprBoss = (BigBossAnimation)GetPlayerAnimation();
					if (sprBoss.spr_rightHand != null) {
						f_grabSearch = sprBoss.spr_rightHand.transform.position.x;
						f_grabSearch -= currentSetup.f_grabMargin;
						moveOut = true;
						
						if (go_grabSearchLimit != null) {
							moveOut = false;
							if (f_grabSearch > go_grabSearchLimit.transform.position.x) {
								moveOut = true;
							}
						}
					}
				}
				
				if (moveOut) {
					// GRAB_START runs locally on the owner. Other clients join at GRAB_SEARCH,
					// which AnimationCompleted broadcasts when the grab start clip ends.
					MakeAction(ACTION_TYPE.GRAB_START);
					moveOut = false;
				} else {
					moveOut = true;
				}
			} else {
				moveOut = true;
			}
			
			if (moveOut) {
				RPCSendBigBossMakeAction(ACTION_TYPE.PUNCH_SIMPLE, GetGroundPositionInLastFrame(), GetTransformPosition());
			}
		} else {
			if (GetCurrentAction() == ACTION_TYPE.GRAB_SEARCH || GetCurrentAction() == ACTION_TYPE.GRAB_START) {
				return;
			}
			
			// While charging in SPECIAL_LOOP, the special is broadcast for execution once
			// f_currentTimeToMakeSpecial drops below zero, and the cancel block is set first.
			if (GetPlayerState() == PLAYER_STATE.SPECIAL) {
				if (GetCurrentAction() == ACTION_TYPE.SPECIAL_LOOP) {
					if (f_currentTimeToMakeSpecial >= 0f) {
						f_currentTimeToMakeSpecial -= GetFrameTime();
						if (f_currentTimeToMakeSpecial < 0f) {
							f_currentTimeToMakeSpecial = 0f;
							b_blockPunchCancel = true;
							RPCSendBigBossMakeAction(ACTION_TYPE.SPECIAL_EXECUTE, GetGroundPositionInLastFrame(), GetTransformPosition());
						}
					}
				}
			} else {
				// A pending jokenpo result runs when its timer expires. Any stored value that is
				// not paper, rock or scissors is replaced by rock before it is broadcast.
				if (f_currentTimeToExecuteJokenpoAction > 0f) {
					f_currentTimeToExecuteJokenpoAction -= GetFrameTime();
					if (f_currentTimeToExecuteJokenpoAction <= 0f) {
						f_currentTimeToExecuteJokenpoAction = 0f;
						
						if (enum_jokenpoAction != ACTION_TYPE.JOKENPO_PAPER && enum_jokenpoAction != ACTION_TYPE.JOKENPO_ROCK && enum_jokenpoAction != ACTION_TYPE.JOKENPO_SCISSORS) {
							enum_jokenpoAction = ACTION_TYPE.JOKENPO_ROCK;
						}

						b_blockPunchCancel = true;
						RPCSendBigBossMakeAction(enum_jokenpoAction, GetGroundReference(), GetTransformPosition());
					}
				} else {
					#region ATTACK PROCESSOR
					switch (GetPlayerState()) {
					case PLAYER_STATE.PUNCH_SIMPLE_RECOVERY :
						break;
					case PLAYER_STATE.PUNCH_SIMPLE_LOOP :
						f_currentTimeToRecoveryFromPunch -= GetFrameTime();
						
						if (f_currentTimeToRecoveryFromPunch < 0f) {
							f_currentTimeToRecoveryFromPunch = 0f;
							enum_currentState = PLAYER_STATE.PUNCH_SIMPLE_RECOVERY;
							enum_currentAction = ACTION_TYPE.NONE;
						}
						break;
					case PLAYER_STATE.PUNCH_DOUBLE_LOOP :
						f_currentTimeToRecoveryFromDoublePunch -= GetFrameTime();
						
						if (f_currentTimeToRecoveryFromDoublePunch < 0f) {
							f_currentTimeToRecoveryFromDoublePunch = 0f;
							enum_currentState = PLAYER_STATE.PUNCH_DOUBLE_RECOVERY;
							enum_currentAction = ACTION_TYPE.NONE;
						}
						break;
					// While idle or walking, the jokenpo wait counts down and JOKENPO_IN_ACTION is
					// broadcast once it goes negative.
					case PLAYER_STATE.IDLE :
					case PLAYER_STATE.WALK :
						f_currentTimeToAuthorizeJokenpo -= GetFrameTime();
						if (f_currentTimeToAuthorizeJokenpo < 0f) {
							f_currentTimeToAuthorizeJokenpo = 0f;
							RPCSendBigBossMakeAction(ACTION_TYPE.JOKENPO_IN_ACTION, GetGroundReference(), GetTransformPosition());
						}
						break;
					case PLAYER_STATE.HIDE :
						if (stageController_stageController != null) {
							if (stageController_stageController.GetEnemyList() == null) {
								enum_currentState = PLAYER_STATE.INTRO;
								enum_currentAction = ACTION_TYPE.NONE;
								if (go_center != null) {
									transform.position = go_center.transform.position;
								}
							} else if (stageController_stageController.GetEnemyList().Count == 0) {
								enum_currentState = PLAYER_STATE.INTRO;
								enum_currentAction = ACTION_TYPE.NONE;
								if (go_center != null) {
									transform.position = go_center.transform.position;
								}
							}
						} else {
							enum_currentState = PLAYER_STATE.INTRO;
							enum_currentAction = ACTION_TYPE.NONE;
							if (go_center != null) {
								transform.position = go_center.transform.position;
							}
						}
						break;
					}
					#endregion ATTACK PROCESSOR
				}
			}
		}
	}

	/// <summary>
	/// Advances part animations and layer sorting, and runs even while paused or during a special.
	/// While a player is held, that player's sprites are sorted just under the left hand. Example:
	/// left hand order 20 puts the player's base at 16 and front at 17.
	/// </summary>
	protected override void AnimationProcessor () {
		if (GetPlayerAnimation() == null) {
			return;
		}

		if (StageController.SpecialInAction) {
			GetPlayerAnimation().ForceSpriteAnimationExibition();
		}

		if (GetStopedAnimationUpdate()) {
			return;
		}
		
		BigBossAnimation sprBoss = (BigBossAnimation)GetPlayerAnimation();
		if (sprBoss == null) {
			return;
		}
		
		#region GRAB HAND CONTROL
		GetPlayerAnimation().UpdateAnimation();
		GetPlayerAnimation().MakeLayerSorting();
		if (GetPlayerState() == PLAYER_STATE.GRAB && GetPlayerCapturedByMe() != null && sprBoss.spr_leftHand != null && GetPlayerCapturedByMe().GetPlayerAnimation() != null) {
			int sortedOrder = sprBoss.spr_leftHand.SortingOrder;
			GetPlayerCapturedByMe().GetPlayerAnimation().ForceSpriteBaseLayer(sortedOrder - 4);
			GetPlayerCapturedByMe().GetPlayerAnimation().ForceSpriteFrontLayer(sortedOrder - 3);
		}
		#endregion GRAB HAND CONTROL
	}
	
	/// <summary>
	/// Releases any held player as soon as the boss leaves GRAB by any path, without a self-called
	/// grab break.
	/// </summary>
	private void GrabProcessor () {
		if (GetPlayerState() != PLAYER_STATE.GRAB && GetPlayerCapturedByMe() != null) {
			BreakGrab(true, false);
		}
	}

	#endregion INTERNAL PROCESSORS
	#region ADJUST

	/// <summary>
	/// Rebuilds part colliders in a fixed order: left arm, right arm, head. Each returns early when
	/// its part shows the same frame as last time.
	/// </summary>
	protected override void AdjustCollidersAndPivos () {
		AdjustCollidersAndPivosLeftArm();
		AdjustCollidersAndPivosRightArm();
		AdjustCollidersAndPivosHead();
	}
	
	/// <summary>
	/// Rebuilds left-hand colliders, walls, ground reference and pivots from the current frame's
	/// collider definitions. First it resets every collider, hiding grab-hand ones, plus walls and
	/// the ground reference. Each definition then takes the first free collider of its type, and
	/// colliders left unused are deactivated.
	/// </summary>
	private void AdjustCollidersAndPivosLeftArm () {
		if (GetPlayerAnimation() == null) {
			return;
		}
		
		BigBossAnimation sprBoss = (BigBossAnimation)GetPlayerAnimation();
		if (sprBoss == null) {
			return;
		}
		
		tk2dSprite tk2dSpr = sprBoss.spr_leftHand;
		tk2dSpriteAnimator sprAnim = sprBoss.animator_sprAnimatorLeftHand;
		
		// Skips frames whose index lies outside the current clip, leaving the previous setup in
		// place.
		if (sprAnim.CurrentFrame < 0 || sprAnim.CurrentFrame >= sprAnim.CurrentClip.frames.Length) {
			return;
		}
		
		if (sprAnimFrame_lastFrameLeft != null) {
			if (sprAnimFrame_lastFrameLeft == sprAnim.CurrentClip.GetFrame(sprAnim.CurrentFrame)) {
				return;
			}
		}
		
		sprAnimFrame_lastFrameLeft = sprAnim.CurrentClip.GetFrame(sprAnim.CurrentFrame);
		
		#region DEFINIR BOXES PADROES
		foreach (BigBossColliderInfo bcs in list_leftHandColliders) {
			bcs.DisableCollider();
			if (bcs.enum_colliderType == PlayerColliderInfo.COLLIDER_TYPE.GRAB_HAND) {
				bcs.gameObject.SetActive(false);
			}
		}
		#endregion DEFINIR BOXES PADROES
		#region DEFINIR WALLS PADROES
		foreach (Wall wall in list_leftHandWalls) {
			wall.gameObject.SetActive(false);
		}
		if (go_leftHandGroundRef) {
			go_leftHandGroundRef.SetActive(false);
		}
		#endregion DEFINIR WALLS PADROES
		// For blink-damage attacks the HIT colliders are hidden before the frame's definitions are
		// applied.
		if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations().b_blinkDamage) {
			foreach (BigBossColliderInfo bcs in list_leftHandColliders) {
				if (bcs.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT) {
					bcs.gameObject.SetActive(false);
				}
			}
		}
		Vector3 scale = GetPlayerAnimation().ScaleFactor;
		bool firstOriented = GetPlayerAnimation().GetFirstOrientationIsRight();
		
		// Definitions are matched by exact name. Names not listed here are ignored, and a type
		// with more definitions than colliders drops the extras.
		foreach (tk2dSpriteColliderDefinition colDef in tk2dSpr.CurrentSprite.customColliders) {
			switch (colDef.name) {
			case "C_BODY" :
				foreach (BigBossColliderInfo bcs in list_leftHandColliders) {
					if (bcs == null) {
						continue;
					}
					if (!bcs.GetColliderInUse() && bcs.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.BODY) {
						bcs.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
						break;
					}
				}
				break;
			case "C_HIT" :
				foreach (BigBossColliderInfo bcs in list_leftHandColliders) {
					if (bcs == null) {
						continue;
					}
					if (!bcs.GetColliderInUse() && bcs.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT) {
						bcs.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
						break;
					}
				}
				break;
			case "C_GRAB_HIT" :
				foreach (BigBossColliderInfo bcs in list_leftHandColliders) {
					if (bcs == null) {
						continue;
					}
					if (!bcs.GetColliderInUse() && bcs.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.GRAB_HIT) {
						bcs.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
						break;
					}
				}
				break;
			case "C_GRAB_HAND" :
				foreach (BigBossColliderInfo bcs in list_leftHandColliders) {
					if (bcs == null) {
						continue;
					}
					if (!bcs.GetColliderInUse() && bcs.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.GRAB_HAND) {
						bcs.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
						break;
					}
				}
				break;
			// The grab pivot is placed by configuring the left align collider on the P_GRAB
			// definition and copying its position.
			case "P_GRAB" :
				if (go_grabPivo != null && colliderInfo_alignLeftHand != null) {
					colliderInfo_alignLeftHand.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
					go_grabPivo.transform.position = colliderInfo_alignLeftHand.transform.position;
				}
				break;
			case "EX_WALL" :
				foreach (Wall wall in list_leftHandWalls) {
					if (!wall.gameObject.activeSelf) {
						if (wall.collider_area != null) {
							wall.gameObject.SetActive(true);
							// Each EX_WALL takes one inactive wall, positioned at the hand sprite
							// plus the definition origin and sized to the definition.
							Vector3 transPos = tk2dSpr.transform.position + colDef.origin;
							wall.collider_area.size = colDef.Size;
							wall.collider_area.transform.position = transPos;
							break;
						}
					}
				}
				break;
			case "EX_GROUND_REF" :
				if (go_leftHandGroundRef != null) {
					go_leftHandGroundRef.gameObject.SetActive(true);
					Vector3 transPos = tk2dSpr.transform.position + colDef.origin;
					go_leftHandGroundRef.transform.position = transPos;
				}
				break;
			// Smoke effects are moved to their pivot and restarted on every new frame that carries
			// the pivot.
			case "P_SMOKE_FRONT" :
				if (sprBoss.animator_leftSmokeFront != null && colliderInfo_alignLeftHand != null) {
					colliderInfo_alignLeftHand.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
					sprBoss.animator_leftSmokeFront.transform.position = colliderInfo_alignLeftHand.transform.position;
					sprBoss.animator_leftSmokeFront.Play(sprBoss.str_smokeFront);
				}
				break;
			case "P_SMOKE_BACK" :
				if (sprBoss.animator_leftSmokeBack != null && colliderInfo_alignLeftHand != null) {
					colliderInfo_alignLeftHand.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
					sprBoss.animator_leftSmokeBack.transform.position = colliderInfo_alignLeftHand.transform.position;
					sprBoss.animator_leftSmokeBack.Play(sprBoss.str_smokeBack);
				}
				break;
			}
		}
		
		#region DISABLE COLLIDERS INDEFINIDOS
		// Colliders that no definition claimed this frame are switched off, so only the frame's
		// boxes can hit or be hit.
		foreach (BigBossColliderInfo bcs in list_leftHandColliders) {
			if (!bcs.GetColliderInUse()) {
				bcs.gameObject.SetActive(false);
			}
		}
		#endregion DISABLE COLLIDERS INDEFINIDOS
	}

	/// <summary>
	/// Right-hand counterpart of the left-arm rebuild. Its reset pass does not deactivate grab-hand
	/// colliders, and its smoke pivots use the right align collider.
	/// </summary>
	private void AdjustCollidersAndPivosRightArm () {
		if (GetPlayerAnimation() == null) {
			return;
		}

		BigBossAnimation sprBoss = (BigBossAnimation)GetPlayerAnimation();
		if (sprBoss == null) {
			return;
		}
		
		tk2dSprite tk2dSpr = sprBoss.spr_rightHand;
		tk2dSpriteAnimator sprAnim = sprBoss.animator_sprAnimatorRightHand;
		
		if (sprAnim.CurrentFrame < 0 || sprAnim.CurrentFrame >= sprAnim.CurrentClip.frames.Length) {
			return;
		}
		
		if (sprAnimFrame_lastFrameRight != null) {
			if (sprAnimFrame_lastFrameRight == sprAnim.CurrentClip.GetFrame(sprAnim.CurrentFrame)) {
				return;
			}
		}
		
		sprAnimFrame_lastFrameRight = sprAnim.CurrentClip.GetFrame(sprAnim.CurrentFrame);

		#region DEFINIR BOXES PADROES
		foreach (BigBossColliderInfo bcs in list_rightHandColliders) {
			bcs.DisableCollider();
		}
		#endregion DEFINIR BOXES PADROES
		#region DEFINIR WALLS PADROES
		foreach (Wall wall in list_rightHandWalls) {
			wall.gameObject.SetActive(false);
		}
		if (go_rightHandGroundRef) {
			go_rightHandGroundRef.SetActive(false);
		}
		#endregion DEFINIR WALLS PADROES
		if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations().b_blinkDamage) {
			foreach (BigBossColliderInfo bcs in list_rightHandColliders) {
				if (bcs.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT) {
					bcs.gameObject.SetActive(false);
				}
			}
		}
		Vector3 scale = GetPlayerAnimation().ScaleFactor;
		bool firstOriented = GetPlayerAnimation().GetFirstOrientationIsRight();
		
		foreach (tk2dSpriteColliderDefinition colDef in tk2dSpr.CurrentSprite.customColliders) {
			switch (colDef.name) {
			case "C_BODY" :
				foreach (BigBossColliderInfo bcs in list_rightHandColliders) {
					if (bcs == null) {
						continue;
					}
					if (!bcs.GetColliderInUse() && bcs.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.BODY) {
						bcs.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
						break;
					}
				}
				break;
			case "C_HIT" :
				foreach (BigBossColliderInfo bcs in list_rightHandColliders) {
					if (bcs == null) {
						continue;
					}
					if (!bcs.GetColliderInUse() && bcs.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT) {
						bcs.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
						break;
					}
				}
				break;
			case "C_GRAB_HIT" :
				foreach (BigBossColliderInfo bcs in list_rightHandColliders) {
					if (bcs == null) {
						continue;
					}
					if (!bcs.GetColliderInUse() && bcs.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.GRAB_HIT) {
						bcs.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
						break;
					}
				}
				break;
			case "C_GRAB_HAND" :
				foreach (BigBossColliderInfo bcs in list_rightHandColliders) {
					if (bcs == null) {
						continue;
					}
					if (!bcs.GetColliderInUse() && bcs.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.GRAB_HAND) {
						bcs.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
						break;
					}
				}
				break;
			case "P_GRAB" :
				if (go_grabPivo != null && colliderInfo_alignLeftHand != null) {
					colliderInfo_alignLeftHand.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
					go_grabPivo.transform.position = colliderInfo_alignLeftHand.transform.position;
				}
				break;
			case "EX_WALL" :
				foreach (Wall wall in list_rightHandWalls) {
					if (!wall.gameObject.activeSelf) {
						if (wall.collider_area != null) {
							wall.gameObject.SetActive(true);
							Vector3 transPos = tk2dSpr.transform.position + colDef.origin;
							wall.collider_area.size = colDef.Size;
							wall.collider_area.transform.position = transPos;
							break;
						}
					}
				}
				break;
			case "EX_GROUND_REF" :
				if (go_rightHandGroundRef != null) {
					go_rightHandGroundRef.gameObject.SetActive(true);
					Vector3 transPos = tk2dSpr.transform.position + colDef.origin;
					go_rightHandGroundRef.transform.position = transPos;
				}
				break;
			case "P_SMOKE_FRONT" :
				if (sprBoss.animator_rightSmokeFront != null && colliderInfo_alignRightHand != null) {
					colliderInfo_alignRightHand.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
					sprBoss.animator_rightSmokeFront.transform.position = colliderInfo_alignRightHand.transform.position;
					sprBoss.animator_rightSmokeFront.Play(sprBoss.str_smokeFront);
				}
				break;
			case "P_SMOKE_BACK" :
				if (sprBoss.animator_rightSmokeBack != null && colliderInfo_alignRightHand != null) {
					colliderInfo_alignRightHand.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);
					sprBoss.animator_rightSmokeBack.transform.position = colliderInfo_alignRightHand.transform.position;
					sprBoss.animator_rightSmokeBack.Play(sprBoss.str_smokeBack);
				}
				break;
			}
		}
		
		#region DISABLE COLLIDERS INDEFINIDOS
		foreach (BigBossColliderInfo bcs in list_rightHandColliders) {
			if (!bcs.GetColliderInUse()) {
				bcs.gameObject.SetActive(false);
			}
		}
		#endregion DISABLE COLLIDERS INDEFINIDOS
	}

	/// <summary>
	/// Only handles P_SPECIAL_GEM. It moves the gem and charge sprites onto the head's gem pivot
	/// and leaves head colliders untouched.
	/// </summary>
	private void AdjustCollidersAndPivosHead () {
		if (GetPlayerAnimation() == null) {
			return;
		}

		BigBossAnimation sprBoss = (BigBossAnimation)GetPlayerAnimation();
		if (sprBoss == null) {
			return;
		}
		
		tk2dSprite tk2dSpr = sprBoss.spr_head;
		tk2dSpriteAnimator sprAnim = sprBoss.animator_sprAnimatorHead;
		
		if (sprAnim.CurrentFrame < 0 || sprAnim.CurrentFrame >= sprAnim.CurrentClip.frames.Length) {
			return;
		}
		
		if (sprAnimFrame_lastFrameHead != null) {
			if (sprAnimFrame_lastFrameHead == sprAnim.CurrentClip.GetFrame(sprAnim.CurrentFrame)) {
				return;
			}
		}
		
		sprAnimFrame_lastFrameHead = sprAnim.CurrentClip.GetFrame(sprAnim.CurrentFrame);
		Vector3 scale = GetPlayerAnimation().ScaleFactor;
		bool firstOriented = GetPlayerAnimation().GetFirstOrientationIsRight();
		
		foreach (tk2dSpriteColliderDefinition colDef in tk2dSpr.CurrentSprite.customColliders) {
			switch (colDef.name) {
			case "P_SPECIAL_GEM" :
				if (colliderInfo_alignGem != null) {
					colliderInfo_alignGem.ConfigureCollider(colDef, scale, OrientationIsRight, firstOriented);

					if (GetPlayerAnimation() == null) {
						break;
					}
					if (!(GetPlayerAnimation() is BigBossAnimation)) {
						break;
					}
					
					BigBossAnimation bda = (BigBossAnimation)GetPlayerAnimation();
					if (bda.spr_charge != null && bda.spr_gem != null) {
						bda.spr_gem.transform.position = colliderInfo_alignGem.transform.position;
						bda.spr_charge.transform.position = colliderInfo_alignGem.transform.position;
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Positions the hands and head from the P_LEFT_ARM, P_RIGHT_ARM and P_HEAD pivots of the base
	/// sprite's current frame, relative to the base sprite. The head gets an extra
	/// f_headDisplacement on x. The method then clamps both hands above go_minHandLimit.
	/// </summary>
	private void AdjustParts () {
		if (GetPlayerAnimation() == null) {
			return;
		}
		
		if (GetPlayerAnimation().GetSpriteAnimator() == null) {
			return;
		}
		
		tk2dSprite tk2dSpr = GetPlayerAnimation().GetSprite();
		tk2dSpriteAnimator sprAnim = GetPlayerAnimation().GetSpriteAnimator();
		if (sprAnim.CurrentFrame < 0 || sprAnim.CurrentFrame >= sprAnim.CurrentClip.frames.Length) {
			return;
		}
		
		bool leftHandHeight = false;
		bool rightHandHeight = false;
		bool headHeight = false;

		BigBossAnimation sprBoss = (BigBossAnimation)GetPlayerAnimation();
		if (sprBoss == null) {
			return;
		}
		GameObject goLeftHand = sprBoss.spr_leftHand.gameObject;
		GameObject goRightHand = sprBoss.spr_rightHand.gameObject;
		GameObject goHead = sprBoss.spr_head.gameObject;
		if (goLeftHand == null || goRightHand == null || goHead == null) {
			return;
		}
		
		foreach (tk2dSpriteColliderDefinition colDef in tk2dSpr.CurrentSprite.customColliders) {
			switch (colDef.name) {
			case "P_LEFT_ARM" :
				leftHandHeight = true;
				Vector3 transPositionLeft = sprBoss.spr_base.transform.position + colDef.origin;
				goLeftHand.transform.position = transPositionLeft;
				break;
			case "P_RIGHT_ARM" :
				rightHandHeight = true;
				Vector3 transPositionRight = sprBoss.spr_base.transform.position + colDef.origin;
				goRightHand.transform.position = transPositionRight;
				break;
			case "P_HEAD" :
				headHeight = true;
				Vector3 transPositionHead = sprBoss.spr_base.transform.position + colDef.origin;
				transPositionHead.x = transPositionHead.x + f_headDisplacement;
				goHead.transform.position = transPositionHead;
				break;
			}
		}
		
		// If the base frame lacks any of the three pivots, they are read from the intro sprite,
		// from the dead sprite while dying, or from the hide sprite in HIDE. Only the pivots that
		// sprite defines are moved.
		if (!leftHandHeight || !rightHandHeight || !headHeight) {
			#region P_HEIGHT
			if (!string.IsNullOrEmpty(str_deadSpritePivoBase) && !string.IsNullOrEmpty(str_hideSpritePivoBase) && !string.IsNullOrEmpty(str_introSpritePivoBase) && sprBoss.data_collectionData != null) {
				tk2dSpriteDefinition sprDef = AuthorizeAnimation.GetSpriteDefinition(sprBoss.data_collectionData, str_introSpritePivoBase);
				if (GetPlayerState() == PLAYER_STATE.DEAD_START || GetPlayerState() == PLAYER_STATE.DEAD_LOOP) {
					sprDef = AuthorizeAnimation.GetSpriteDefinition(sprBoss.data_collectionData, str_deadSpritePivoBase);
				} else if (GetPlayerState() == PLAYER_STATE.HIDE) {
					sprDef = AuthorizeAnimation.GetSpriteDefinition(sprBoss.data_collectionData, str_hideSpritePivoBase);
				}
				
				foreach (tk2dSpriteColliderDefinition colDef in sprDef.customColliders) {
					switch (colDef.name) {
					case "P_LEFT_ARM" :
						leftHandHeight = true;
						Vector3 transPositionLeft = sprBoss.spr_base.transform.position + colDef.origin;
						goLeftHand.transform.position = transPositionLeft;
						break;
					case "P_RIGHT_ARM" :
						rightHandHeight = true;
						Vector3 transPositionRight = sprBoss.spr_base.transform.position + colDef.origin;
						goRightHand.transform.position = transPositionRight;
						break;
					case "P_HEAD" :
						headHeight = true;
						Vector3 transPositionHead = sprBoss.spr_base.transform.position + colDef.origin;
						transPositionHead.x = transPositionHead.x + f_headDisplacement;
						goHead.transform.position = transPositionHead;
						break;
					}
				}
			}
			#endregion P_HEIGHT
		}
		
		#region ADJUST MIN AVAILABLE HEIGHT IN HAND
		// Example: with the limit at y=-50, a hand computed at y=-70 is lifted to -50 and keeps
		// its x.
		if (go_minHandLimit != null) {
			if (goLeftHand.transform.position.y < go_minHandLimit.transform.position.y) {
				Vector3 outPosition = goLeftHand.transform.position;
				outPosition.y = go_minHandLimit.transform.position.y;
				goLeftHand.transform.position = outPosition;
			}
			
			if (goRightHand.transform.position.y < go_minHandLimit.transform.position.y) {
				Vector3 outPosition = goRightHand.transform.position;
				outPosition.y = go_minHandLimit.transform.position.y;
				goRightHand.transform.position = outPosition;
			}
		}
		#endregion ADJUST MIN AVAILABLE HEIGHT IN HAND
	}
	
	#endregion ADJUST
	#region CALLBACKS

	/// <summary>
	/// Moves the state machine on when a clip ends. With an attack running it closes that attack:
	/// punches enter their loop with a recovery timer, grab hits and spawns chain until their
	/// counts run out, and anything else returns to IDLE. Otherwise it ends recoveries, intro,
	/// jokenpo, grab start, special start and death start.
	/// </summary>
	protected override void AnimationCompleted (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		BigBossSetup currentSetup = GetCurrentSetup();
		if (currentSetup == null) {
			return;
		}

		if (AttackInAction) {
			switch (GetCurrentAction()) {
			case ACTION_TYPE.PUNCH_SIMPLE :
				AttackInAction = false;
				enum_currentState = PLAYER_STATE.PUNCH_SIMPLE_LOOP;
				enum_currentAction = ACTION_TYPE.NONE;
				
				f_currentTimeToRecoveryFromPunch = currentSetup.f_timeToRecoveryFromPunch;
				break;
			case ACTION_TYPE.PUNCH_DOUBLE :
				AttackInAction = false;
				enum_currentState = PLAYER_STATE.PUNCH_DOUBLE_LOOP;
				enum_currentAction = ACTION_TYPE.NONE;

				f_currentTimeToRecoveryFromDoublePunch = currentSetup.f_timeToRecoveryFromDoublePunch;
				break;
			case ACTION_TYPE.GRAB_HIT :
				// Example with i_maxHitsInGrab 3: GrabPlayer starts hit 1, and completions start
				// hits 2 and 3. The third is levelled up in MakeAttackLaga, and its completion
				// moves to GRAB_RECOVERY. AttackInAction is cleared first because MakeAttackLaga
				// refuses to start while it is set.
				if (i_currentHitsInGrab < currentSetup.i_maxHitsInGrab) {
					AttackInAction = false;
					MakeAction(ACTION_TYPE.GRAB_HIT);
				} else {
					AttackInAction = false;
					enum_currentState = PLAYER_STATE.GRAB_RECOVERY;
					enum_currentAction = ACTION_TYPE.NONE;
					i_currentHitsInGrab = 0;
				}
				break;
			case ACTION_TYPE.SPAWN :
				// Example: 3 hands gives spawns that leave the count at 2, 1 and 0, then IDLE. A
				// count of 0 still spawns once, leaving -1 before IDLE.
				if (i_spiritualHandsToCreate <= 0) {
					AttackInAction = false;
					enum_currentState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					i_spiritualHandsToCreate = 0;
				} else {
					AttackInAction = false;
					MakeAction(ACTION_TYPE.SPAWN);
				}
				break;
			default :
				AttackInAction = false;
				enum_currentState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
				break;
			}
		} else {
			switch (GetPlayerState()) {
			case PLAYER_STATE.GRAB_RECOVERY :
				enum_currentState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
				// Each recovery end restarts the full jokenpo wait, so the boss cannot chain
				// straight into another jokenpo.
				f_currentTimeToAuthorizeJokenpo = currentSetup.f_timeToAuthorizeJokenpo;
				break;
			case PLAYER_STATE.PUNCH_SIMPLE_RECOVERY :
				enum_currentState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
				f_currentTimeToAuthorizeJokenpo = currentSetup.f_timeToAuthorizeJokenpo;
				break;
			case PLAYER_STATE.PUNCH_DOUBLE_RECOVERY :
				enum_currentState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
				f_currentTimeToAuthorizeJokenpo = currentSetup.f_timeToAuthorizeJokenpo;
				break;
			// The jokenpo clip hands over to the stored choice and arms its execution timer.
			// AttackProcessor broadcasts the choice when that timer expires.
			case PLAYER_STATE.JOKENPO :
				if (GetCurrentAction() == ACTION_TYPE.JOKENPO_IN_ACTION) {
					enum_currentAction = enum_jokenpoAction;
					f_currentTimeToExecuteJokenpoAction = currentSetup.f_timeToExecuteJokenpoAction;
				}
				break;
			case PLAYER_STATE.GRAB :
				if (GetCurrentAction() == ACTION_TYPE.GRAB_START) {
					// Only the owner's broadcast gets through, since RPCSendBigBossMakeAction
					// drops calls from non-owners while online.
					RPCSendBigBossMakeAction(ACTION_TYPE.GRAB_SEARCH, GetGroundReference(), GetTransformPosition());
				}
				break;
			case PLAYER_STATE.INTRO :
				enum_currentState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
				break;
			case PLAYER_STATE.SPECIAL :
				// The special's start clip leads into the charging loop. MakeAction sets the loop
				// timer and shows the charge.
				if (enum_currentAction == ACTION_TYPE.SPECIAL_START) {
					enum_currentState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					MakeAction(ACTION_TYPE.SPECIAL_LOOP);
				}
				break;
			case PLAYER_STATE.DEAD_START :
				// Seeds the sway with the configured velocity and a full flip timer before the
				// state becomes DEAD_LOOP.
				v2_currentDeadSpeed = v2_deadVelocity;
				f_currentTimeToInvertSideInDeath = f_timeToInvertSideInDeath;
				enum_currentState = PLAYER_STATE.DEAD_LOOP;
				enum_currentAction = ACTION_TYPE.NONE;
				break;
			}
		}
	}

	/// <summary>
	/// Runs the commands attached to an animation frame. Spaces are stripped and the text is split
	/// on "||", so "StepOn || ClipPunch" runs StepOn then ClipPunch. Commands must match exactly,
	/// and unknown ones are ignored.
	/// </summary>
	protected override void AnimationEventTriggered (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber) {
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNumber);

		BigBossSetup currentSetup = GetCurrentSetup();
		if (currentSetup == null) {
			return;
		}
		
		BigBossAnimation sprAnim = (BigBossAnimation)GetPlayerAnimation();
		if (sprAnim == null) {
			return;
		}

		string[] separator = new string[] {"||"};
		var funcs = frame.eventInfo.Replace(" ", string.Empty).Split(separator, StringSplitOptions.None);
		foreach (var comando in funcs) {
			if (comando == "RightHandPlayer") {
				if (sprAnim.meshR_rightHand != null) {
					sprAnim.meshR_rightHand.sortingLayerName = str_playerLayer;
				}
			} else if (comando == "RightHandBackground") {
				if (sprAnim.meshR_rightHand != null) {
					sprAnim.meshR_rightHand.sortingLayerName = str_backgroundLayer;
				}
			} else if (comando == "LeftHandPlayer") {
				if (sprAnim.meshR_leftHand != null) {
					sprAnim.meshR_leftHand.sortingLayerName = str_playerLayer;
				}
			} else if (comando == "LeftHandBackground") {
				if (sprAnim.meshR_leftHand != null) {
					sprAnim.meshR_leftHand.sortingLayerName = str_backgroundLayer;
				}
			} else if (comando == "HeadPlayer") {
				if (sprAnim.meshR_head != null) {
					sprAnim.meshR_head.sortingLayerName = str_playerLayer;
				}
			} else if (comando == "HeadBackground") {
				if (sprAnim.meshR_head != null) {
					sprAnim.meshR_head.sortingLayerName = str_backgroundLayer;
				}
			} else if (comando == "CreateEnergyBall") {
				// Only the owner spawns. It places a random hand from list_elementalHands at each
				// P_BULLET pivot in the frame of the animator that raised the event.
				foreach (tk2dSpriteColliderDefinition colDef in animator.Sprite.CurrentSprite.customColliders) {
					switch (colDef.name) {
					case "P_BULLET" :
						if (GetPlayerIsOwner() && GetStageController() != null) {
							PlayableCharacter pc = list_elementalHands[UnityEngine.Random.Range(0, list_elementalHands.Count)];
							if (pc != null) {
								colliderInfo_alignLeftHand.ConfigureCollider(colDef, new Vector3(1f, 1f, 1f), OrientationIsRight, OrientationIsRight);
								GetStageController().InstantiateEnemy(pc, colliderInfo_alignLeftHand.transform.position);
							}
						}
						break;
					}
				}
			} else if (comando == "ShakeSimplePunch") {
				if (SHAKE_CAM != null) {
					SHAKE_CAM();
				}

				// Besides shaking the camera, the punch events arm the ground damage blink for the
				// setup's shake time.
				b_shakePunch = true;
				f_currentTimeToStopSimpleShake = currentSetup.f_timeToStopSimpleShake;
			} else if (comando == "ShakeDoublePunch") {
				if (SHAKE_CAM != null) {
					SHAKE_CAM();
				}

				b_shakePunchDouble = true;
				f_currentTimeToStopDoubleShake = currentSetup.f_timeToStopDoubleShake;
			} else if (comando == "ShakeIntro") {
				if (SHAKE_CAM != null) {
					SHAKE_CAM();
				}
			} else if (comando == "StepOn") {
				b_stepOn = true;
			} else if (comando == "StepOff") {
				b_stepOn = false;
			} else if (comando == "ClipGrab") {
				PlayAudio(BigBossAudioBank.BOSS_SFX.GRAB, 1, false);
			} else if (comando == "ClipWarCry") {
				PlayAudio(BigBossAudioBank.BOSS_SFX.WAR_CRY, 1, false);
			} else if (comando == "ClipFalling") {
				PlayAudio(BigBossAudioBank.BOSS_SFX.FALLING, 0, false);
			} else if (comando == "ClipCreateHand") {
				PlayAudio(BigBossAudioBank.BOSS_SFX.CREATE_HAND, 0, false);
			} else if (comando == "ClipJokenpo") {
				PlayAudio(BigBossAudioBank.BOSS_SFX.JOKENPO, 0, false);
			} else if (comando == "ClipDeath") {
				PlayAudio(BigBossAudioBank.BOSS_SFX.DEATH, 1, false);
			} else if (comando == "ClipPunch") {
				PlayAudio(BigBossAudioBank.BOSS_SFX.PUNCH, 1, false);
			} else if (comando == "ClipNuclear") {
				PlayAudio(BigBossAudioBank.BOSS_SFX.NUCLEAR, 1, false);
			} else if (comando == "ClipCharge") {
				// The charge sound is the only looping one. It plays on channel 2, which
				// LateUpdate stops outside SPECIAL_LOOP.
				PlayAudio(BigBossAudioBank.BOSS_SFX.CHARGE, 2, true);
			} else if (comando == "PlayReceiveHit") {
				PlayAudio(BigBossAudioBank.BOSS_SFX.RECEIVE_DAMAGE_HARD, 0, false);
			}
		}
	}
	
	#endregion CALLBACKS
	#region EXTERNAL ACTIONS

	/// <summary>
	/// Ends a grab. The state becomes GRAB_RECOVERY, except on a self call while dying. Any held
	/// player is released, and other clients are told unless blockRpc is set. In every case it
	/// clears the grab hit count, the attack flag and the captive.
	/// </summary>
	public override void BreakGrab (bool selfCall, bool blockRpc = false) {
		if (selfCall) {
			if (GetPlayerState() == PLAYER_STATE.GRAB) {
				enum_currentState = PLAYER_STATE.GRAB_RECOVERY;
				
				if (GetPlayerCapturedByMe() != null) {
					GetPlayerCapturedByMe().BreakGrab(false);
					if (!blockRpc) {
						RPCSendBigBossBreakGrab();
					}
				}
			} else {
				if (GetPlayerState() != PLAYER_STATE.DEAD_START && GetPlayerState() != PLAYER_STATE.DEAD_LOOP) {
					enum_currentState = PLAYER_STATE.GRAB_RECOVERY;
				}
				
				if (GetPlayerCapturedByMe() != null) {
					GetPlayerCapturedByMe().BreakGrab(false);
					if (!blockRpc) {
						RPCSendBigBossBreakGrab();
					}
				}
			}
		} else {
			enum_currentState = PLAYER_STATE.GRAB_RECOVERY;
			
			if (GetPlayerCapturedByMe() != null) {
				GetPlayerCapturedByMe().BreakGrab(false);
				if (!blockRpc) {
					RPCSendBigBossBreakGrab();
				}
			}
		}

		i_currentHitsInGrab = 0;
		AttackInAction = false;
		controller_playerCapturedByMe = null;
	}

	/// <summary>
	/// Takes hold of a player. The state is set to GRAB only long enough to place the pivot and
	/// capture the player. It is then set to IDLE because MakeAttackLaga only starts from IDLE, and
	/// the first GRAB_HIT sets GRAB again.
	/// </summary>
	public override void GrabPlayer (PlayerController capturedPlayer, bool blockRpc = false) {
		if (capturedPlayer == null) {
			return;
		}
		
		// Any earlier captive is released silently before the new one is taken.
		BreakGrab(true, true);
		
		enum_currentState = PLAYER_STATE.GRAB;
		ForceAdjustPivos();
		capturedPlayer.CapturedByPlayer(this);
		controller_playerCapturedByMe = capturedPlayer;
		
		enum_currentState = PLAYER_STATE.IDLE;
		
		MakeAction(ACTION_TYPE.GRAB_HIT);

		if (!blockRpc) {
			RPCSendBigBossGrabPlayer();
		}
	}
	
	/// <summary>
	/// Places the grab pivot at once from the left hand's current frame, without waiting for the
	/// frame-change check in the arm rebuild. The definition is applied at unit scale.
	/// </summary>
	private void ForceAdjustPivos () {
		if (GetPlayerAnimation() == null) {
			return;
		}
		
		BigBossAnimation sprBoss = (BigBossAnimation)GetPlayerAnimation();
		if (sprBoss == null) {
			return;
		}
		
		tk2dSprite tk2dSpr = sprBoss.spr_leftHand;
		tk2dSpriteAnimator sprAnim = sprBoss.animator_sprAnimatorLeftHand;
		if (sprAnim.CurrentFrame < 0 || sprAnim.CurrentFrame >= sprAnim.CurrentClip.frames.Length) {
			return;
		}
		
		foreach (tk2dSpriteColliderDefinition colDef in tk2dSpr.CurrentSprite.customColliders) {
			if (colDef.name == "P_GRAB") {
				if (go_grabPivo != null && colliderInfo_alignLeftHand != null) {
					colliderInfo_alignLeftHand.ConfigureCollider(colDef, new Vector3(1f, 1f, 1f), OrientationIsRight, OrientationIsRight);
					go_grabPivo.transform.position = colliderInfo_alignLeftHand.transform.position;
				}
			}
		}
	}

	/// <summary>
	/// Called by the GUI when the flash started by a special execution finishes.
	/// </summary>
	public void FlashFinish () {
		SpecialStart();
	}

	/// <summary>
	/// Starts the full-screen special set up by MakeAttackLaga. It plays the special's sound and
	/// raises StartSpecialAction with the attack's animation. Without a current attack it goes
	/// straight to SpecialEnd.
	/// </summary>
	public override void SpecialStart () {
		BigBossSetup currentSetup = GetCurrentSetup();
		if (currentSetup == null) {
			return;
		}

		AttackInfo atk = GetLastAttackInfo();
		if (atk == null) {
			SpecialEnd();
			return;
		}
		
		// A non-screen special is ended at once and not started.
		if (atk.enum_attackType != AttackInfo.ATTACK_TYPE.SPECIAL_SCREEN) {
			SpecialEnd();
			return;
		}
		
		PlayAudio(specialContent_specials.GetAudioClip(GetLastAttackInfo()), 0);
		if (StartSpecialAction != null) {
			StartSpecialAction(this, atk.GetAttackConfigurations().str_animation, atk);
		}
	}
	
	/// <summary>
	/// Finishes a special. It hits every player with the current attack through HIT_ALL_PLAYERS,
	/// returns to IDLE with a full jokenpo wait and clears the attack flag before raising
	/// EndSpecialAction.
	/// </summary>
	public override void SpecialEnd () {
		BigBossSetup currentSetup = GetCurrentSetup();
		if (currentSetup == null) {
			return;
		}
		
		if (HIT_ALL_PLAYERS != null) {
			HIT_ALL_PLAYERS(this, GetLastAttackInfo(), true);
		}
		
		enum_currentState = PLAYER_STATE.IDLE;
		enum_currentAction = ACTION_TYPE.NONE;
		
		f_currentTimeToAuthorizeJokenpo = currentSetup.f_timeToAuthorizeJokenpo;
		AttackInAction = false;
		
		if (EndSpecialAction != null) {
			EndSpecialAction(this);
		}
	}

	/// <summary>
	/// Shows and plays, or stops and hides, the head's charge effect. It is only stopped when it
	/// was active.
	/// </summary>
	public void ShowCharge (bool show) {
		if (GetPlayerAnimation() == null) {
			return;
		}
		
		if (!(GetPlayerAnimation() is BigBossAnimation)) {
			return;
		}
		
		BigBossAnimation bda = (BigBossAnimation)GetPlayerAnimation();
		if (bda.animator_charge == null) {
			return;
		}
		
		if (show) {
			bda.animator_charge.gameObject.SetActive(true);
			bda.animator_charge.Play();
		} else {
			if (bda.animator_charge.gameObject.activeSelf) {
				bda.animator_charge.Stop();
			}
			
			bda.animator_charge.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Starts death once, guarded by DeadActionStartCalled. It zeroes life and sets DEAD_START,
	/// clears sounds, ends the wave and kills every enemy in the stage list. The owner then tells
	/// other clients, whose DeadStart returns early if it already ran.
	/// </summary>
	protected override void DeadStart () {
		if (DeadActionStartCalled) {
			return;
		}

		DeadActionStartCalled = true;
		AttackInAction = false;
		CurrentLife = 0f;
		enum_currentState = PLAYER_STATE.DEAD_START;
		enum_currentAction = ACTION_TYPE.NONE;
		
		ClearAllSFX();
		
		if (wave_myWave != null) {
			wave_myWave.FinishWave();
		}
		
		if (stageController_stageController != null) {
			foreach (PlayerController pc in stageController_stageController.GetEnemyList()) {
				pc.KillPlayer();
			}
		}
		
		if (DEAD_START != null) {
			DEAD_START(this, GetGroundReference());
		}
		
		if (GetPlayerIsOwner()) {
			RPCSendBigBossDeath(GetGroundReference(), GetTransformPosition());
		}
	}

	/// <summary>
	/// Runs once when the death fall crosses go_deadLimit. It silences all sound and raises DEAD.
	/// </summary>
	protected override void DeadFinish () {
		if (DeadActionFinishCalled) {
			return;
		}

		ClearAllSFX();
		EnableAllSFX(false);
		
		DeadActionFinishCalled = true;
		if (DEAD != null) {
			DEAD(this, GetGroundReference());
		}
	}
	
	/// <summary>
	/// Plays a boss sound on the given channel, an index into list_sources. Looping sounds replace
	/// the source clip and play continuously. One-shots use the player's SFX volume preference.
	/// Missing sources, channels, bank or clip make it do nothing.
	/// </summary>
	public void PlayAudio (BigBossAudioBank.BOSS_SFX sfx, int channel, bool loop) {
		if (list_sources == null || audioBank_myBank == null || enum_bankId == AudioBank.BANK_ID.NONE) {
			return;
		}
		
		if (channel >= list_sources.Count) {
			return;
		}
		
		if (list_sources[channel] == null) {
			return;
		}
		
		if (!(audioBank_myBank is BigBossAudioBank)) {
			return;
		}
		
		BigBossAudioBank aBank = (BigBossAudioBank)audioBank_myBank;
		AudioClip clip = aBank.GetAudioClip(sfx);
		if (clip != null) {
			list_sources[channel].loop = loop;
			if (loop) {
				list_sources[channel].clip = clip;
				list_sources[channel].Play();
			} else {
				list_sources[channel].PlayOneShot(clip, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
			}
		}
	}

	/// <summary>
	/// Plays a given clip as a one-shot, such as a special's sound, without going through the boss
	/// audio bank.
	/// </summary>
	public void PlayAudio (AudioClip clip, int channel) {
		if (list_sources == null || enum_bankId == AudioBank.BANK_ID.NONE || clip == null) {
			return;
		}
		
		if (channel >= list_sources.Count) {
			return;
		}
		
		if (list_sources[channel] == null) {
			return;
		}

		if (clip != null) {
			list_sources[channel].PlayOneShot(clip, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
		}
	}

	#endregion EXTERNAL ACTIONS
	#region GETTERS AND SETTERS

	public PLAYER_STATE GetPlayerState () {
		return enum_currentState;
	}

	public ACTION_TYPE GetCurrentAction () {
		return enum_currentAction;
	}

	/// <summary>
	/// Picks the setup for the difficulty and the current life band, with the second range taking
	/// priority over the first. Any other difficulty returns null, and most callers return early on
	/// null.
	/// </summary>
	public BigBossSetup GetCurrentSetup () {
		BigBossSetup result = null;
		switch (GameState.currentDifficulty) {
		case GameState.Game_Difficulty.IZZY :
			if (b_inSecondRange) {
				result = setup_easySecondRange;
			} else if (b_inFirstRange) {
				result = setup_easyFirstRange;
			} else {
				result = setup_easyBasic;
			}
			break;
		case GameState.Game_Difficulty.NORMAL :
			if (b_inSecondRange) {
				result = setup_normalSecondRange;
			} else if (b_inFirstRange) {
				result = setup_normalFirstRange;
			} else {
				result = setup_normalBasic;
			}
			break;
		case GameState.Game_Difficulty.HARD :
			if (b_inSecondRange) {
				result = setup_hardSecondRange;
			} else if (b_inFirstRange) {
				result = setup_hardFirstRange;
			} else {
				result = setup_hardBasic;
			}
			break;
		case GameState.Game_Difficulty.ELITE :
			if (b_inSecondRange) {
				result = setup_eliteSecondRange;
			} else if (b_inFirstRange) {
				result = setup_eliteFirstRange;
			} else {
				result = setup_eliteBasic;
			}
			break;
		}

		return result;
	}

	public void HitLeftArm (bool hit) {
		b_hitInLeftArm = hit;
	}

	public bool LastHitInLeftArm () {
		return b_hitInLeftArm;
	}
	
	#endregion GETTERS AND SETTERS
	#region GUIZMOS DRAW

	/// <summary>
	/// Draws editor guides 400 units either way: horizontal lines for the hand floor (green) and
	/// death limit (red), and a vertical line for the grab search limit (blue).
	/// </summary>
	private void OnDrawGizmos () {
		Gizmos.color = Color.white;
		
		Vector3 posi = Vector3.zero;
		Vector3 posiTwo = Vector3.zero;
		
		if (go_minHandLimit != null) {
			Gizmos.color = Color.green;
			posi = go_minHandLimit.transform.position;
			posiTwo = new Vector3(posi.x - 400f, posi.y, posi.z);
			Gizmos.DrawLine(posi, posiTwo);
			
			posiTwo = new Vector3(posi.x + 400f, posi.y, posi.z);
			Gizmos.DrawLine(posi, posiTwo);
		}
		
		if (go_deadLimit != null) {
			Gizmos.color = Color.red;
			posi = go_deadLimit.transform.position;
			posiTwo = new Vector3(posi.x - 400f, posi.y, posi.z);
			Gizmos.DrawLine(posi, posiTwo);
			
			posiTwo = new Vector3(posi.x + 400f, posi.y, posi.z);
			Gizmos.DrawLine(posi, posiTwo);
		}
		
		if (go_grabSearchLimit != null) {
			Gizmos.color = Color.blue;
			posi = go_grabSearchLimit.transform.position;
			posiTwo = new Vector3(posi.x, posi.y - 400f, posi.z);
			Gizmos.DrawLine(posi, posiTwo);
			
			posiTwo = new Vector3(posi.x, posi.y + 400f, posi.z);
			Gizmos.DrawLine(posi, posiTwo);
		}
	}
	
	#endregion GUIZMOS DRAW
	#region REAL TIME VALUES SAVE AND SET

	/// <summary>
	/// Packs the state, action, jokenpo choice, hand count, special index, life and direction flags
	/// into the shared instance after resetting it.
	/// </summary>
	public BigBossVO GetBigBossVO () {
		if (vo_recycleVO == null) {
			vo_recycleVO = new BigBossVO();
		}
		
		vo_recycleVO.Reset();
		vo_recycleVO.i_playerState = (int)GetPlayerState();
		vo_recycleVO.i_currentAction = (int)GetCurrentAction();
		vo_recycleVO.i_jokenpoAction = (int)enum_jokenpoAction;
		vo_recycleVO.i_spiritualHandsToCreate = i_spiritualHandsToCreate;
		vo_recycleVO.i_specialSelected = i_specialSelected;
		vo_recycleVO.f_currentLife = CurrentLife;
		vo_recycleVO.b_goToLeft = b_goToLeft;
		vo_recycleVO.b_goToRight = b_goToRight;
		
		return vo_recycleVO;
	}

	/// <summary>
	/// Applies a received snapshot. It takes the random choices, life and direction flags, but not
	/// state or action, which arrive through the action RPCs. Life is overwritten here even when it
	/// rises.
	/// </summary>
	public void FillFromBigBossVO (BigBossVO vo) {
		if (vo == null) {
			return;
		}
		
		vo_lastVo = vo;
		
		enum_jokenpoAction = (ACTION_TYPE)vo.i_jokenpoAction;
		i_spiritualHandsToCreate = vo.i_spiritualHandsToCreate;
		i_specialSelected = vo.i_specialSelected;
		CurrentLife = vo.f_currentLife;
		b_goToLeft = vo.b_goToLeft;
		b_goToRight = vo.b_goToRight;
	}
	
	#endregion REAL TIME VALUES SAVE AND SET
	#region BIG BOSS CORE FUNCTIONS

	/// <summary>
	/// Central dispatcher, reached on every client through RPCBigBossMakeAction or locally when
	/// offline. Dying bosses ignore it. Jokenpo results turn into other actions, and every attack
	/// first resets to IDLE so MakeAttackLaga's precondition holds.
	/// </summary>
	private void MakeAction (ACTION_TYPE action) {
		if (GetPlayerState() == PLAYER_STATE.DEAD_START || GetPlayerState() == PLAYER_STATE.DEAD_LOOP) {
			return;
		}
		
		BigBossSetup currentSetup = GetCurrentSetup();
		if (currentSetup == null) {
			return;
		}

		switch (action) {
		case ACTION_TYPE.SPECIAL_LOOP :
			enum_currentState = PLAYER_STATE.SPECIAL;
			enum_currentAction = ACTION_TYPE.SPECIAL_LOOP;
			f_currentTimeToMakeSpecial = currentSetup.f_timeToMakeSpecial;
			f_currentDamageToPunchCancel = 0f;
			ShowCharge(true);
			break;
		case ACTION_TYPE.SPECIAL_START :
			enum_currentState = PLAYER_STATE.SPECIAL;
			enum_currentAction = ACTION_TYPE.SPECIAL_START;
			f_currentTimeToMakeSpecial = 0f;
			b_blockPunchCancel = false;
			break;
		// A grab only starts when the right hand sprite exists. The search target is the hand x
		// minus f_grabMargin, replaced by the limit's x when a limit is set.
		case ACTION_TYPE.GRAB_START :
			if (GetPlayerAnimation() != null && (GetPlayerAnimation() is BigBossAnimation)) {
				BigBossAnimation bba = (BigBossAnimation)GetPlayerAnimation();
				if (bba.spr_rightHand != null) {
					f_grabSearch = bba.spr_rightHand.transform.position.x;
					f_grabSearch -= currentSetup.f_grabMargin;
					if (go_grabSearchLimit != null) {
						f_grabSearch = go_grabSearchLimit.transform.position.x;
					}
					enum_currentState = PLAYER_STATE.GRAB;
					enum_currentAction = ACTION_TYPE.GRAB_START;
					i_currentHitsInGrab = 0;
				}
			}
			break;
		case ACTION_TYPE.GRAB_SEARCH :
			// Only non-owners recompute the search target here. The owner already set it when
			// choosing the grab.
			if (!GetPlayerIsOwner() && GetPlayerAnimation() != null && (GetPlayerAnimation() is BigBossAnimation)) {
				BigBossAnimation bbaSearch = (BigBossAnimation)GetPlayerAnimation();
				if (bbaSearch.spr_rightHand != null) {
					f_grabSearch = bbaSearch.spr_rightHand.transform.position.x - currentSetup.f_grabMargin;
				}
				if (go_grabSearchLimit != null) {
					f_grabSearch = go_grabSearchLimit.transform.position.x;
				}
			}
			enum_currentState = PLAYER_STATE.GRAB;
			enum_currentAction = ACTION_TYPE.GRAB_SEARCH;
			i_currentHitsInGrab = 0;
			break;
		case ACTION_TYPE.JOKENPO_IN_ACTION :
			enum_currentState = PLAYER_STATE.JOKENPO;
			enum_currentAction = ACTION_TYPE.JOKENPO_IN_ACTION;
			b_blockPunchCancel = false;
			// Random picks are made only on the owner, and FillFromBigBossVO carries them to
			// others. Model 0 gives scissors when no enemies remain, otherwise rock. So with
			// enemies alive it is rock 2/3 and paper 1/3, and with none it is one third each.
			if (GetPlayerIsOwner()) {
				i_spiritualHandsToCreate = RandomHandsNumber();
				
				i_specialSelected = -1;
				if (list_special != null && list_special.Count > 0) {
					i_specialSelected = UnityEngine.Random.Range(0, list_special.Count);
				}
				
				int jokenpoModel = UnityEngine.Random.Range(0, 3);
				if (jokenpoModel == 0) {
					if (stageController_stageController.GetEnemyList().Count == 0) {
						enum_jokenpoAction = ACTION_TYPE.JOKENPO_SCISSORS;
					} else {
						enum_jokenpoAction = ACTION_TYPE.JOKENPO_ROCK;
					}
				} else if (jokenpoModel == 1) {
					enum_jokenpoAction = ACTION_TYPE.JOKENPO_ROCK;
				} else {
					enum_jokenpoAction = ACTION_TYPE.JOKENPO_PAPER;
				}
			}
			break;
		// Paper leads to a special, rock to a double punch and scissors to a hand spawn. Rock and
		// scissors restart the jokenpo wait.
		case ACTION_TYPE.JOKENPO_PAPER :
			MakeAction(ACTION_TYPE.SPECIAL_START);
			break;
		case ACTION_TYPE.JOKENPO_ROCK :
			enum_currentState = PLAYER_STATE.IDLE;
			enum_currentAction = ACTION_TYPE.NONE;
			MakeAction(ACTION_TYPE.PUNCH_DOUBLE);
			f_currentTimeToAuthorizeJokenpo = currentSetup.f_timeToAuthorizeJokenpo;
			break;
		case ACTION_TYPE.JOKENPO_SCISSORS :
			enum_currentState = PLAYER_STATE.IDLE;
			enum_currentAction = ACTION_TYPE.NONE;
			MakeAction(ACTION_TYPE.SPAWN);
			f_currentTimeToAuthorizeJokenpo = currentSetup.f_timeToAuthorizeJokenpo;
			break;
		case ACTION_TYPE.GRAB_HIT :
		case ACTION_TYPE.PUNCH_SIMPLE :
		case ACTION_TYPE.PUNCH_DOUBLE :
		case ACTION_TYPE.SPAWN :
		case ACTION_TYPE.SPECIAL_EXECUTE :
			enum_currentState = PLAYER_STATE.IDLE;
			enum_currentAction = ACTION_TYPE.NONE;
			MakeAttackLaga(action);
			break;
		}
	}
	
	/// <summary>
	/// Starts an attack from IDLE: it picks the attack info, records the action, resets the
	/// attack's level and makes it current. The last grab hit is levelled up. A special execution
	/// goes through the GUI flash, then FlashFinish and SpecialStart, or straight to SpecialStart
	/// without a GUI. Other attacks play their configured animation.
	/// </summary>
	private void MakeAttackLaga (ACTION_TYPE type) {
		if (GetPlayerState() != PLAYER_STATE.IDLE || AttackInAction || GetPlayerState() == PLAYER_STATE.DEAD_START || GetPlayerState() == PLAYER_STATE.DEAD_LOOP) {
			return;
		}
		
		AttackInfo attackInfo = null;

		BigBossSetup currentSetup = GetCurrentSetup();
		if (currentSetup == null) {
			return;
		}

		bool simpleReverse = false;
		if (type == ACTION_TYPE.PUNCH_SIMPLE) {
			enum_currentState = PLAYER_STATE.ATTACK;
			attackInfo = attackInfo_punchSimple;
		} else if (type == ACTION_TYPE.PUNCH_DOUBLE) {
			enum_currentState = PLAYER_STATE.ATTACK;
			attackInfo = attackInfo_punchDouble;
		} else if (type == ACTION_TYPE.GRAB_HIT) {
			enum_currentState = PLAYER_STATE.GRAB;
			attackInfo = attackInfo_grabHit;
			// Example with max 3: the third grab hit reaches 3 and is marked for a level up.
			i_currentHitsInGrab++;
			if (i_currentHitsInGrab >= currentSetup.i_maxHitsInGrab) {
				simpleReverse = true;
			}
		} else if (type == ACTION_TYPE.SPAWN) {
			enum_currentState = PLAYER_STATE.ATTACK;
			attackInfo = attackInfo_spawn;
			i_spiritualHandsToCreate--;
		} else if (type == ACTION_TYPE.SPECIAL_EXECUTE) {
			// A special needs a selected index of 0 or more, which JOKENPO_IN_ACTION only gives
			// when list_special has entries.
			if (i_specialSelected < 0 || specialContent_specials == null) {
				return;
			}
			
			attackInfo = specialContent_specials.GetSpecialLevel2FromID(i_specialSelected);
		} else {
			return;
		}
		
		enum_currentAction = type;
		if (attackInfo == null) {
			return;
		}

		attackInfo.ResetLevel();
		if (simpleReverse) {
			attackInfo.LevelUp();
		}
		if (attackInfo.GetAttackConfigurations() == null) {
			return;
		}

		AttackInAction = true;
		attackInfo_currentAttack = attackInfo;
		if (type == ACTION_TYPE.SPECIAL_EXECUTE) {
			f_currentDamageToPunchCancel = 0f;
			ShowCharge(false);
			if (gui_inGameGui != null) {
				gui_inGameGui.MakeFlash();
			} else {
				SpecialStart();
			}
		} else {
			if (GetPlayerAnimation() != null && !string.IsNullOrEmpty(attackInfo.GetAttackConfigurations().str_animation)) {
				GetPlayerAnimation().PlayAnimation(attackInfo.GetAttackConfigurations().str_animation, false);
			}
		}
	}
	
	/// <summary>
	/// Draws the hand count for the player count, with both bounds inclusive. Example: min 2 and
	/// max 4 can give 2, 3 or 4. Without a stage controller, or with a count outside 1–4, both
	/// bounds stay 0 and the result is 0.
	/// </summary>
	private int RandomHandsNumber () {
		BigBossSetup currentSetup = GetCurrentSetup();
		if (currentSetup == null) {
			return 0;
		}

		int minHands = 0;
		int maxHands = 0;

		if (stageController_stageController != null) {
			switch (stageController_stageController.GetPlayers().Count) {
			case 1 :
				minHands = currentSetup.i_minSpiritualHandsForOnePlayer;
				maxHands = currentSetup.i_maxSpiritualHandsForOnePlayer;
				break;
			case 2 :
				minHands = currentSetup.i_minSpiritualHandsForTwoPlayer;
				maxHands = currentSetup.i_maxSpiritualHandsForTwoPlayer;
				break;
			case 3 :
				minHands = currentSetup.i_minSpiritualHandsForThreePlayer;
				maxHands = currentSetup.i_maxSpiritualHandsForThreePlayer;
				break;
			case 4 :
				minHands = currentSetup.i_minSpiritualHandsForFourPlayer;
				maxHands = currentSetup.i_maxSpiritualHandsForFourPlayer;
				break;
			}
		}
		
		return UnityEngine.Random.Range(minHands, maxHands + 1);
	}

	public override void MasterChange (PhotonPlayer newMasterClient) {
		if (PhotonNetwork.player.ID == newMasterClient.ID && !GetPlayerIsOwner()) {
			return;
		}
	}
	
	protected override void ChangeOwner () {
		if (!GetPlayerIsOwner()) {
			return;
		}
	}
	
	/// <summary>
	/// Online owners hand the boss's view to the first non-null other player. Nothing happens when
	/// there is none.
	/// </summary>
	public override void TransferOwnership () {
		if (!GameState.isOnline || GetPhotonView() == null || !GetPlayerIsOwner()) {
			return;
		}
		
		PhotonPlayer[] otherPlayers = PhotonNetwork.otherPlayers;
		if (otherPlayers == null) {
			return;
		}
		
		PhotonPlayer selectedNewOwner = null;
		foreach (PhotonPlayer player in otherPlayers) {
			if (player == null) {
				continue;
			}
			
			selectedNewOwner = player;
			break;
		}
		
		if (selectedNewOwner != null) {
			GetPhotonView().TransferOwnership(selectedNewOwner);
		}
	}

	#endregion BIG BOSS CORE FUNCTIONS
	#region RPC FUNCTIONS

	/// <summary>
	/// Only the owner announces the start. Receivers set b_turnOn and start on their next
	/// LateUpdate.
	/// </summary>
	public void RPCSendBigBossTurnOn () {
		if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}
		
		GetPhotonView().RPC("RPCBigBossTurnOn", PhotonTargets.Others);
	}
	
	[PunRPC]
	public void RPCBigBossTurnOn () {
		b_turnOn = true;
	}

	/// <summary>
	/// Relays a hit, unless the boss is dying or offline. The sender must own the attacker, or with
	/// no attacker, be the owner or be an enemy boss. It sends life, stun, side, head and fake
	/// flags, the configuration and the spark point. The attacker travels as its view id, or -1
	/// when unknown.
	/// </summary>
	public void RPCSendBigBossReceiveHit (PlayerController badPlayer, AttackInfo receiveHit, Vector3 damageOrigin, float life, float stun, bool forceHitSuccess, bool lastHiInLeftArm, bool headHit, bool fakeHit, Vector2 hitSparkPosi) {
		if (DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null) {
			return;
		}
		
		AttackConfigurations config = receiveHit.GetAttackConfigurations();
		bool irMy = PlayerIsEnemy() || (!PlayerIsEnemy() && GetPlayerIsOwner());
		int badPlayerId = -1;
		if (badPlayer != null) {
			irMy = badPlayer.GetPlayerIsOwner();
			if (badPlayer.GetPhotonView() != null) {
				badPlayerId = badPlayer.GetPhotonView().viewID;
			}
		}
		if (irMy) {
			GetPhotonView().RPC("RPCBigBossReceiveHit", PhotonTargets.Others, GetGroundReference(), transform.position, life, stun, badPlayerId, damageOrigin, forceHitSuccess, lastHiInLeftArm, headHit, fakeHit, config, hitSparkPosi);
		}
	}
	
	/// <summary>
	/// Replays a hit on another client. Life only ever moves down, so an older message cannot raise
	/// it (local 400 ignores 450). The arm side is set first so the replay picks the same factor
	/// and tint. Then a one-configuration AttackInfo is fed through the fake or normal receive
	/// path, and the attacker is shown the confirmation.
	/// </summary>
	[PunRPC]
	public void RPCBigBossReceiveHit (Vector2 myGroundPosition, Vector3 myTransformPosition, float currentLife, float currentStun, int badPlayerId, Vector3 damageOrigin, bool forceHitSuccess, bool lastHiInLeftArm, bool headHit, bool fakeHit, AttackConfigurations config, Vector2 hitSparkPosi) {
		if (DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		if (GetStageController() == null) {
			return;
		}
		
		if (config == null) {
			return;
		}

		if (currentLife < CurrentLife) {
			CurrentLife = currentLife;
		}
		
		CurrentStun = currentStun;

		PlayerController badPlayer = GetStageController().GetControllerByViewID(badPlayerId);
		AttackInfo fakeAttackInfo = new AttackInfo();
		fakeAttackInfo.list_configurations = new List<AttackConfigurations>();
		fakeAttackInfo.list_configurations.Add(config);
		HitLeftArm(lastHiInLeftArm);

		if (fakeHit) {
			ReceiveHitFake(null, null, badPlayer, fakeAttackInfo, damageOrigin, headHit, false);
		} else {
			// Non-owners apply no damage in this replay, because both receive paths only subtract
			// life on the owner.
			ReceiveHit(null, null, badPlayer, fakeAttackInfo, damageOrigin, forceHitSuccess, true);
		}
		
		ShowHitSparkFake(hitSparkPosi, badPlayer, fakeAttackInfo);
		if (badPlayer != null) {
			badPlayer.ConfirmHit(null, null, this, false);
			badPlayer.PlayConfirmHitSound(fakeAttackInfo);
		}
	}

	/// <summary>
	/// The owner sends its positions along with the death, so receivers start the fall from the
	/// same place.
	/// </summary>
	public void RPCSendBigBossDeath (Vector2 groundPosition, Vector2 transPosition) {
		if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}
		
		GetPhotonView().RPC("RPCBigBossDeath", PhotonTargets.Others, groundPosition, transPosition);
	}

	/// <summary>
	/// Snaps to the owner's positions before starting death.
	/// </summary>
	[PunRPC]
	public void RPCBigBossDeath (Vector2 groundPosition, Vector2 transPosition) {
		SetGroundReference(groundPosition);
		SetTransformPosition(transPosition);
		DeadStart();
	}
	
	/// <summary>
	/// Offline, the action runs locally at once. Online, only the owner sends it, to all clients
	/// including itself, so every client runs MakeAction through the same RPC.
	/// </summary>
	public void RPCSendBigBossMakeAction (ACTION_TYPE action, Vector2 groundPosition, Vector2 transPosition) {
		if (DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		if (!GameState.isOnline) {
			MakeAction(action);
			return;
		}
		
		if (GetPhotonView() == null || PhotonNetwork.room == null || !GetPlayerIsOwner()) { 
			return;
		}
		
		GetPhotonView().RPC("RPCBigBossMakeAction", PhotonTargets.All, (int)action, groundPosition, transPosition);
	}
	
	/// <summary>
	/// Snaps position before acting so every client starts the action from the owner's spot.
	/// </summary>
	[PunRPC]
	public void RPCBigBossMakeAction (int action, Vector2 groundPosition, Vector2 transPosition) {
		if (DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		ACTION_TYPE received = (ACTION_TYPE)action;
		SetTransformPosition(transPosition);
		SetGroundReference(groundPosition);
		MakeAction(received);
	}
	
	/// <summary>
	/// Sends the held player's view id and facing so receivers can grab the same player. It does
	/// nothing when nobody is held.
	/// </summary>
	public void RPCSendBigBossGrabPlayer () {
		if (DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null) {
			return;
		}

		NormalPlayerController npc = (NormalPlayerController)GetPlayerCapturedByMe();
		if (npc == null) {
			return;
		}
		
		GetPhotonView().RPC("RPCBigBossGrabPlayer", PhotonTargets.Others, GetGroundReference(), transform.position, npc.GetPhotonView().viewID, npc.OrientationIsRight);
	}
	
	/// <summary>
	/// Looks up the held player, snaps the boss to the sender's position and forces the player's
	/// facing. It grabs with blockRpc set so the grab is not sent back.
	/// </summary>
	[PunRPC]
	public void RPCBigBossGrabPlayer (Vector2 myGroundPosition, Vector3 myTransformPosition, int capturedViewId, bool capturedOrientationIsRight) {
		if (DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}

		if (GetStageController() == null) {
			return;
		}

		PlayerController captured = GetStageController().GetControllerByViewID(capturedViewId);
		if (captured == null) {
			return;
		}

		SetGroundReference(myGroundPosition);
		SetTransformPosition((Vector2)myTransformPosition);
		captured.ForceOrientation(capturedOrientationIsRight);

		GrabPlayer(captured, true);
	}
	
	/// <summary>
	/// Tells other clients a grab ended. It is skipped while dying or offline.
	/// </summary>
	public void RPCSendBigBossBreakGrab () {
		if (DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null) { 
			return;
		}
		
		GetPhotonView().RPC("RPCBigBossBreakGrab", PhotonTargets.Others);
	}
	
	/// <summary>
	/// Ends the local grab with blockRpc set, so the break is not broadcast again.
	/// </summary>
	[PunRPC]
	public void RPCBigBossBreakGrab () {
		if (DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		BreakGrab(true, true);
	}
	
	#endregion RPC FUNCTIONS

	#endregion METHODS AND FUNCTIONS
}
