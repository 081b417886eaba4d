/*
 * Runs a boss character as a per-frame state machine on top of PlayerController. LateUpdate calls
 * the life, attack, action and movement processors in that order, and animation-completion
 * callbacks move each multi-step action forward, for example teleport start, then teleport end,
 * then an attack, or charge, then a charged shot. Tuning values come from one of twelve
 * CyberBrunoSetup assets, picked by difficulty and by the life level, which changes as life
 * crosses two thresholds set in StartBattle. The owning client chooses actions and sends them
 * through Photon RPCs so every peer runs the same Teleporting and MakeAttack calls; offline those
 * calls run directly. Other clients follow the owner's position with fake input steered by
 * SetMoveTarget and take the rest of the state from CyberBrunoVO snapshots.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Boss controller: input comes from the BossInput dummy filled by InputProcessor on the owner or
/// by OnlineFakeInput elsewhere, never from a human player.
/// </summary>
public class CyberBrunoController : PlayerController {
	/// <summary>
	/// Body state of the boss. Only IDLE and WALK allow movement and new attack choices; STUN and
	/// RECEIVE_DAMAGE run recovery timers in LifeProcessor; the two TELEPORTING states and CHARGE
	/// are ended by AnimationCompleted; DEAD_TIME ends in DeadFinish.
	/// </summary>
	public enum PLAYER_STATE {
		IDLE,
		WALK,
		STUN,
		RECEIVE_DAMAGE,
		DEAD_TIME,
		ATTACK,
		CHARGE,
		TELEPORTING_START,
		TELEPORTING_END
	}

	/// <summary>
	/// Current action. ATTACK_* values name the attack running while AttackInAction is set;
	/// TELEPORTING_* values name what AnimationCompleted does once a teleport lands, such as
	/// shooting, starting a charge or waving.
	/// </summary>
	public enum ACTION_TYPE {
		NONE,
		ATTACK_SIMPLE,
		ATTACK_CHARGE,
		ATTACK_WAVE,
		ATTACK_INVERT_CONTROLS,
		CHANGE_SIDE,
		TELEPORTING_ESCAPE,
		TELEPORTING_SHOT,
		TELEPORTING_WAVE,
		TELEPORTING_CHARGE,
		TELEPORTING_DEAD,
		TELEPORTING_INVERT_CONTROLS
	}

	/// <summary>
	/// When true and the battle has not started, the next LateUpdate calls StartBattle;
	/// RPCCyberBrunoTurnOn sets it on peers.
	/// </summary>
	[Header ("BOSS BATTLE START!")]
	public bool b_turnOn;
	
	[Header ("Boss Setup Easy")]
	public BossLife bossLife_easy;
	/// <summary>
	/// Basic is used at LIFE_LEVEL.HIGH, FirstRange at MID and SecondRange at LOW, the same pattern
	/// as the other three difficulties (see GetCurrentSetup).
	/// </summary>
	public CyberBrunoSetup setup_easyBasic;
	public CyberBrunoSetup setup_easyFirstRange;
	public CyberBrunoSetup setup_easySecondRange;

	[Header ("Boss Setup Normal")]
	public BossLife bossLife_normal;
	public CyberBrunoSetup setup_normalBasic;
	public CyberBrunoSetup setup_normalFirstRange;
	public CyberBrunoSetup setup_normalSecondRange;

	[Header ("Boss Setup Hard")]
	public BossLife bossLife_hard;
	public CyberBrunoSetup setup_hardBasic;
	public CyberBrunoSetup setup_hardFirstRange;
	public CyberBrunoSetup setup_hardSecondRange;
	
	[Header ("Boss Setup Elite")]
	public BossLife bossLife_elite;
	public CyberBrunoSetup setup_eliteBasic;
	public CyberBrunoSetup setup_eliteFirstRange;
	public CyberBrunoSetup setup_eliteSecondRange;

	[Header ("Attack Areas")]
	public GenericAABB aabb_normalAttackArea;
	
	[Header ("Attacks")]
	public AttackInfo attackInfo_simpleEnergyBall;
	public AttackInfo attackInfo_chargedEnergyBall;
	public AttackInfo attackInfo_wave;
	public AttackInfo attackInfo_invertControls;

	[Header ("Spots")]
	public GameObject go_upperRightSpotBase;
	public GameObject go_lowerLeftSpotBase;
	/// <summary>
	/// Used as the x of fallback teleports, as the death destination and as the place the boss
	/// escapes to when leaving a stun.
	/// </summary>
	public GameObject go_deadSpot;
	/// <summary>
	/// Wave attacks teleport to one of these two spots, chosen at random.
	/// </summary>
	public GameObject go_rightWaveSpot;
	public GameObject go_leftWaveSpot;

	[Header ("Energy Spots")]
	public EnergyPoint energyPoint_lightLeft;
	public EnergyPoint energyPoint_lightRight;
	public EnergyPoint energyPoint_topNeon;
	
	[Header ("Margins")]
	public float f_minXDistance;
	public float f_maxXDistance;
	/// <summary>
	/// Largest vertical gap that still counts as being in the target's lane, for steering, simple
	/// shots and the escape check.
	/// </summary>
	public float f_laneMargin;
	/// <summary>
	/// Reaching the x of this object or of go_upperRightLimit stops walking that way, can trigger
	/// an escape teleport, and makes a teleport that ends there teleport again.
	/// </summary>
	public GameObject go_lowerLeftLimit;
	public GameObject go_upperRightLimit;

	[Header ("Energy Ball Limits")]
	public GameObject go_simpleShotLeft;
	public GameObject go_simpleShotRight;
	public GameObject go_waveLeft;
	public GameObject go_waveRight;

	[Header("Boss Random Setup")]
	public BossInput input_cyberBruno;
	/// <summary>
	/// Enemy wave spawner; it is started in StartBattle, its lists are swapped on each life level
	/// change and it is finished in DeadStart.
	/// </summary>
	public Wave wave_myWave;
	public GameObject go_helmet;
	
	[Header ("Wave Setup")]
	public bool b_disableWaves;

	#region Private objects
	/// <summary>
	/// The state and action are changed directly by the processors, by animation callbacks and by
	/// the RPC handlers.
	/// </summary>
	private PLAYER_STATE enum_playerState = PLAYER_STATE.IDLE;
	private ACTION_TYPE enum_currentAction = ACTION_TYPE.NONE;

	/// <summary>
	/// Hits taken while charging; when it reaches setup.i_hitsToStun the boss is stunned and the
	/// count goes back to zero.
	/// </summary>
	private int i_stunCount;
	/// <summary>
	/// Counts flips of the walk-away direction; going past setup.i_maxChangeSidesInEscape forces an
	/// escape teleport. Both teleport callbacks reset it.
	/// </summary>
	private int i_currentChangeSidesInEscape;
	/// <summary>
	/// Shots left in the current wave or energy-ball burst; MakeAttack lowers them and
	/// AnimationCompleted starts the next gap timer while they stay above zero.
	/// </summary>
	private int i_wavesToShot;
	private int i_energyBallsToShot;
	
	/// <summary>
	/// Countdown timers, reduced by GetFrameTime; a value of zero or less means finished.
	/// </summary>
	private float f_currentTimeToRecoveryFromStun;
	private float f_currentTimeToRecoveryFromDamage;
	/// <summary>
	/// Cooldowns for each attack. An attack may be chosen once its timer reaches zero, and choosing
	/// it or finishing it sets the timer back to the setup value.
	/// </summary>
	private float f_currentTimeToAuthorizeChargeAttack;
	private float f_currentTimeToAuthorizeWaveAttack;
	private float f_currentTimeToAuthorizeCommonAttack;
	private float f_currentTimeToAuthorizeInvertControlsAttack;
	/// <summary>
	/// Gap before the next shot of a burst. While either timer is positive, InputProcessor makes no
	/// decisions and AttackProcessor only runs the burst.
	/// </summary>
	private float f_currentTimeBetweenWaves;
	private float f_currentTimeBetweenNormalShots;
	/// <summary>
	/// Life thresholds: at or above both the level is HIGH, below the first MID, below the second
	/// LOW.
	/// </summary>
	private float f_firstRangeValue;
	private float f_secondRangeValue;
	
	/// <summary>
	/// Direction the boss walks to get away from its target; it is set to the side facing away from
	/// the target.
	/// </summary>
	bool b_goRight;
	/// <summary>
	/// Set once the boss is far enough from its target; it stays set until the target comes within
	/// f_minXDistance.
	/// </summary>
	bool b_maxDistanceAchieved;
	/// <summary>
	/// Side of the target the teleport lands on; the boss then faces the opposite way, back toward
	/// the target.
	/// </summary>
	bool b_teleportingSide;
	bool b_startBattle;
	/// <summary>
	/// Set by RPCCyberBrunorReceiveHit when the owner reported a stun hit; the next ReceiveHit
	/// stuns without damage and clears it.
	/// </summary>
	bool b_forceStun;

	/// <summary>
	/// Player being fled from; dropped when that player is stunned or dead, or after an escape
	/// teleport.
	/// </summary>
	PlayerController controller_target;
	/// <summary>
	/// Light tied to the current charge; a hit during the charge turns it off and animation events
	/// fade it.
	/// </summary>
	EnergyPoint energyPoint_currentPoint;
	/// <summary>
	/// Last laser beam spawned, kept so it can be destroyed when the boss is hurt, stunned or dies.
	/// </summary>
	LaserBeam laser_laserBeam;

	/// <summary>
	/// Destination stored by Teleporting and used when the start animation finishes.
	/// </summary>
	Vector2 v2_teleportingTarget;
	
	PlayerController controller_teleportingTarget;
	bool b_teleportingWithPlayerTarget;
	bool b_attackAfterTeleporting;

	/// <summary>
	/// Steering target for non-owners, extended by ping in SetMoveTarget and reached by
	/// OnlineFakeInput.
	/// </summary>
	Vector2 v2_targetPositionForOnlineMove = Vector2.zero;
	Vector2 v2_ownerPlayerPosition = Vector2.zero;
	Vector2 v2_ownerPlayerGroundReference = Vector2.zero;
	/// <summary>
	/// Vertical range the boss is clamped to, both when moving and for online move targets.
	/// </summary>
	float f_upperLimit = 90.0f;
	float f_lowerLimit = 5.0f;
	/// <summary>
	/// Distance at which online steering counts as arrived and snaps that axis onto the target.
	/// </summary>
	float f_onlineMoveStopMargin = 2.0f;
	/// <summary>
	/// Each flag works as a held direction key in OnlineFakeInput until that axis reaches the
	/// target.
	/// </summary>
	bool b_upOnlineMoveBlock = false;
	bool b_downOnlineMoveBlock = false;
	bool b_leftOnlineMoveBlock = false;
	bool b_rightOnlineMoveBlock = false;
	/// <summary>
	/// Last snapshot from the owner; its in-air and move-input flags decide whether an idle
	/// non-owner snaps to the owner's position.
	/// </summary>
	CyberBrunoVO vo_lastVo;
	/// <summary>
	/// One snapshot object reused by every GetCyberBrunoVO call.
	/// </summary>
	CyberBrunoVO vo_recycleVo;
	#endregion

	#region PLAYER_CONTROLLER
	/// <summary>
	/// Decides whether an incoming attack may land. It fails when the hitter is outside this boss's
	/// lane, using the default contact lane or the attack's custom lane, or when the attack ignores
	/// this target for multi-hit. Otherwise it succeeds on friendly fire or opposite sides, and
	/// height and defense checks can still cancel it.
	/// </summary>
	public override bool GenericHitConfirmation(AttackInfo attackInfo, bool friendlyFire, bool isEnemy, Vector2 otherGroundReference) {
		bool returnValue = false;
		float laneDownReference = PlayerColliderInfo.C_f_contactLowerLane;
		float laneUpReference = PlayerColliderInfo.C_f_contactUpperLane;
		bool ignoreDamageRet = false;

		if (attackInfo != null) {
			ignoreDamageRet = attackInfo.GetIgnoreDamageForMultiHit(this);
			if (attackInfo.GetAttackConfigurations() != null && attackInfo.GetAttackConfigurations().b_enableCustomLane) {
				laneDownReference = attackInfo.GetAttackConfigurations().f_lowerLane;
				laneUpReference = attackInfo.GetAttackConfigurations().f_upperLane;
			}
		}

		// The lane test compares the other object's ground reference with this boss's lane widened
		// by the given bounds.
		bool insideMyLane = CheckObjectInLane(otherGroundReference, laneDownReference, laneUpReference, true);

		if (!insideMyLane || ignoreDamageRet) {
			return returnValue;
		}

		// True when friendly fire is on, or exactly one of the two is an enemy.
		if (friendlyFire || (PlayerIsEnemy() && !isEnemy) || (!PlayerIsEnemy() && isEnemy)) {
			returnValue = true;
		}

		if (attackInfo != null && attackInfo.GetAttackConfigurations() != null) {
			AttackConfigurations attackConfigs = attackInfo.GetAttackConfigurations();

			// The height is the boss's own transform y minus its ground y. A positive f_height
			// rejects the hit when the boss is in the air above it; a negative one rejects it when
			// the boss is lower than its absolute value.
			if (attackConfigs.b_heightDamage) {
				float otherHeight = Mathf.Abs(GetTransformPosition().y - GetGroundReference().y);

				if (attackConfigs.f_height >= 0.0f && InAir && otherHeight > attackConfigs.f_height) {
					returnValue = false;
				} else if (attackConfigs.f_height < 0.0f && otherHeight < Mathf.Abs(attackConfigs.f_height)) {
					returnValue = false;
				}
			}

			// During the boss's own attack, a hit whose i_attack is below that attack's i_defense
			// is rejected; for example 2 against 3 fails.
			if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations() != null) {
				if (attackConfigs.i_attack < GetLastAttackInfo().GetAttackConfigurations().i_defense) {
					returnValue = false;
				}
			}
		}
		
		return returnValue;
	}

	/// <summary>
	/// Fires CONFIRM_HIT and plays the hit sound of the boss's current attack; playSound is false
	/// when called for a hit relayed over the network.
	/// </summary>
	public override void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound = true) {
		if (CONFIRM_HIT != null) {
			CONFIRM_HIT(this, other);
		}

		if (GetLastAttackInfo() != null && playSound) {
			PlayAudio(GetLastAttackInfo().GetAttackConfigurations().audioS_hit, 0, false);
		}
	}

	/// <summary>
	/// Applies a landed hit: shows a spark, fires RECEIVE_HIT, then branches on the state. Charging
	/// builds toward a stun, attacking cancels the current burst and makes the boss teleport behind
	/// the hitter, and other states also teleport; a forced stun skips damage. Only the owner
	/// lowers CurrentLife. Returns false without damage when a hit would be lethal, leaving life at
	/// zero so LifeProcessor calls DeadStart.
	/// </summary>
	public override bool ReceiveHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController hitMe, AttackInfo receivedAttackInfo, Vector3 damageOrigin, bool forceHitSuccess, bool blockRPC = false) {  
		bool ignoreHitType = GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE ? true : false;
		
		if (receivedAttackInfo == null) {
			return false;
		}
		CyberBrunoSetup setup = GetCurrentSetup();
		if (setup == null) {
			return false;
		}
		AttackConfigurations attackInfo = receivedAttackInfo.GetAttackConfigurations();
		if (attackInfo == null) {
			return false;
		}

		bool hitFromLeft = damageOrigin.x - transform.position.x > 0.0f ? false : true;
		
		tk2dSprite otherSprite = null;
		bool targetIsOnline = false;
		// The hitter's sprite helps place the spark; targetIsOnline records whether the hitter is
		// owned by this client, which decides the relay below.
		if (hitMe != null) {
			if (hitMe is NormalPlayerController) {
				NormalPlayerController normalController = (NormalPlayerController)hitMe;
				if (normalController != null && normalController.GetPlayerAnimation() != null) {
					otherSprite = normalController.GetPlayerAnimation().GetSprite();
				}
			}
			targetIsOnline = hitMe.GetPlayerIsOwner();
		}

		Vector3 hitSparkPosi = ShowHitSpark(myCollider, otherCollider, otherSprite, attackInfo.enum_hitSpark);
		
		if (RECEIVE_HIT != null) {
			RECEIVE_HIT(this, hitMe);
		}

		// Channel 1 holds the looping stun and charge sounds, so it is left playing during a stun.
		if (GetPlayerState() != PLAYER_STATE.STUN) {
			StopAudio(1);
		}
		PlayReceiveHitSound();

		// Registers this boss with the attack so the same attack's multi-hit check can ignore it
		// later.
		receivedAttackInfo.AddTargetToCancelHits(this);

		float damageToDescount = 0.0f;

		// A stun relayed from the owner: full stun timer, stun count reset, and damageToDescount
		// stays 0.
		if (b_forceStun) {
			PlayAudio(CyberBrunoAudioBank.BOSS_SFX.STUN, 1, true);
			i_stunCount = 0;
			enum_playerState = PLAYER_STATE.STUN;
			enum_currentAction = ACTION_TYPE.NONE;
			f_currentTimeToRecoveryFromStun = setup.f_timeToRecoveryFromStun;
		} else {
			switch (GetPlayerState()) {
				case PLAYER_STATE.STUN:
					// While stunned, damage uses setup.f_damageFactor; for example 20 damage with
					// factor 1.5 takes 30.
					damageToDescount = attackInfo.f_damage * setup.f_damageFactor;
					break;
				case PLAYER_STATE.CHARGE:
					// Outside a stun the reduced factor applies. For example 20 damage, factor 0.5
					// and life 8: the owner sees 8 - 10 <= 0, sets life to 0 and returns false.
					damageToDescount = attackInfo.f_damage * setup.f_damageFactorOutOfStun;
					if ((GetPlayerIsOwner() && CurrentLife - damageToDescount <= 0.0f) || (CurrentLife <= 0.0f)) {
						CurrentLife = 0.0f;
						return false;
					}
					f_currentTimeToAuthorizeChargeAttack = setup.f_timeToAuthorizeChargeAttack;
					// With i_hitsToStun 3, the first two hits during a charge only flinch the
					// boss, and the third stuns it and resets the count.
					i_stunCount++;
					if (i_stunCount < setup.i_hitsToStun) {
						PlayAudio(CyberBrunoAudioBank.BOSS_SFX.STUN, 0, false);
						enum_playerState = PLAYER_STATE.RECEIVE_DAMAGE;
						enum_currentAction = ACTION_TYPE.NONE;
						f_currentTimeToRecoveryFromDamage = attackInfo.f_timeToRecoveryFromDamage;
					} else {
						PlayAudio(CyberBrunoAudioBank.BOSS_SFX.STUN, 1, true);
						i_stunCount = 0;
						enum_playerState = PLAYER_STATE.STUN;
						enum_currentAction = ACTION_TYPE.NONE;
						f_currentTimeToRecoveryFromStun = setup.f_timeToRecoveryFromStun;
					}
					// An interrupted charge turns its light off and gives back normal controls to
					// players owned by this client.
					if (energyPoint_currentPoint != null) {
						energyPoint_currentPoint.SetState(EnergyPoint.CURRENT_STATE.OFF);
					}
					if (stageController_stageController != null && stageController_stageController.GetPlayers() != null) {
						foreach (NormalPlayerController controller in stageController_stageController.GetPlayers()) {
							if (controller != null && controller.GetPlayerInput() != null && controller.GetPlayerIsOwner()) {
								controller.GetPlayerInput().InvertControls(false);
							}
						}
					}
					break;
				case PLAYER_STATE.ATTACK:
					damageToDescount = attackInfo.f_damage * setup.f_damageFactorOutOfStun;
					if ((GetPlayerIsOwner() && CurrentLife - damageToDescount <= 0.0f) || (CurrentLife <= 0.0f)) {
						CurrentLife = 0.0f;
						return false;
					}
					// Cancels what is left of a burst and restarts that attack's cooldown, so a
					// hit ends the sequence instead of pausing it.
					switch (GetActionType()) {
						case ACTION_TYPE.ATTACK_SIMPLE:
							f_currentTimeToAuthorizeCommonAttack = setup.f_timeToAuthorizeCommonAttack;
							f_currentTimeBetweenNormalShots = 0.0f;
							i_energyBallsToShot = 0;
							break;
						case ACTION_TYPE.ATTACK_WAVE:
							f_currentTimeToAuthorizeWaveAttack = setup.f_timeToAuthorizeWaveAttack;
							f_currentTimeBetweenWaves = 0.0f;
							i_wavesToShot = 0;
							break;
						case ACTION_TYPE.ATTACK_INVERT_CONTROLS:
							f_currentTimeToAuthorizeInvertControlsAttack = setup.f_timeToAuthorizeInvertControls;
							break;
					}
					// Attacks other than the charge are answered with a teleport shot next to the
					// hitter, on a side chosen 50/50. Setting blockRPC stops the receive-hit relay
					// below for this hit.
					if (GetActionType() != ACTION_TYPE.ATTACK_CHARGE) {
						if (GetPlayerIsOwner()) {
							RPCSendCyberBrunoTeleporting(ACTION_TYPE.TELEPORTING_SHOT, null, hitMe.GetGroundReference(), Random.Range(0.0f, 1.0f) < 0.5f ? true : false);
							blockRPC = true;
						}
					}
					break;
				// Idle, walking and teleport states use the reduced factor and also answer with a
				// teleport shot when owned here.
				default:
					damageToDescount = attackInfo.f_damage * setup.f_damageFactorOutOfStun;
					if ((GetPlayerIsOwner() && CurrentLife - damageToDescount <= 0.0f) || (CurrentLife <= 0.0f)) {
						CurrentLife = 0.0f;
						return false;
					}
					if (GetPlayerIsOwner()) {
						RPCSendCyberBrunoTeleporting(ACTION_TYPE.TELEPORTING_SHOT, null, hitMe.GetGroundReference(), Random.Range(0.0f, 1.0f) < 0.5f ? true : false);
						blockRPC = true;
					}
					break;
			}
		}
		
		// Non-owners take life from the relay or from snapshots, so only the owner subtracts.
		if (GetPlayerIsOwner()) {
			CurrentLife -= damageToDescount;
		}
		
		// Relays to peers only when the hitter is owned here, so each hit is sent by one client.
		if (!blockRPC) {
			if (targetIsOnline) {
				RPCSendCyberBrunoReceiveHit(hitMe, receivedAttackInfo, damageOrigin, CurrentLife, CurrentStun, forceHitSuccess, b_forceStun, hitSparkPosi);
			}
		}

		// A forced stun lasts for a single hit.
		b_forceStun = false;

		return true;
	}

	public override void PlayReceiveHitSound() {
		PlayAudio(CyberBrunoAudioBank.BOSS_SFX.RECEIVE_DAMAGE, 0, false);
	}
	#endregion

	/// <summary>
	/// Fills the special meter, hides pooled hit sparks and hooks their completion, subscribes to
	/// animation completion and animation events (which drive most state changes), and binds every
	/// collider to this controller.
	/// </summary>
	void Awake() {
		CurrentSpecial = GetMaxSpecial();
		CurrentStun = 0.0f;
		SetCurrentSpeed(Vector3.zero);
	
		if (list_hitSparks != null) {
			foreach (tk2dSpriteAnimator hitSpark in list_hitSparks) {
				hitSpark.gameObject.SetActive(false);
				hitSpark.AnimationCompleted += HitSparkAnimationCompleted;
			}
		}
		
		if (GetPlayerAnimation() != null) {
			GetPlayerAnimation().ActionAnimationCompleted += AnimationCompleted;
			GetPlayerAnimation().ActionAnimationEventTriggered += AnimationEventTriggered;
		}

		if (list_colliders != null) {
			foreach (CyberBrunoColliderInfo collider in list_colliders) {
				collider.SetPlayerController(this);
			}
		}
		
		if (GetPlayerAnimation() != null) {
			OrientationIsRight = GetPlayerAnimation().GetFirstOrientationIsRight();
		}
	}

	/// <summary>
	/// Finds the stage controller and audio bank if they are not assigned, puts the ground
	/// reference at the spawn position, and starts the battle at once when b_turnOn was set in the
	/// scene.
	/// </summary>
	void Start() {
		if (stageController_stageController == null) {
			stageController_stageController = FindObjectOfType<StageController>();
		}
		if (stageController_stageController != null) {
			RegisterShakeCam();
		}
		SetGroundReference(transform.position);

		if (audioBank_myBank == null) {
			MasterAudioBank bank = FindObjectOfType<MasterAudioBank>();
			if (bank != null) {
				audioBank_myBank = bank.GetAudioBank(enum_bankId);
			}
		}
		InitializeVolumes();

		OrientationIsRight = b_initialOrientationIsRight;
		AnimationProcessor();

		if (b_turnOn) {
			StartBattle();
		}
	
		PhotonManager.OnMasterClientSwitchedEvent += MasterChange;
	}

	/// <summary>
	/// Picks the BossLife for the difficulty, then life and thresholds for the player count 1 to 4;
	/// with no BossLife or another count all three stay 99999. For example two players give
	/// f_lifeForTwoPlayer as life and max life. It then sets the HIGH level, starts the wave, tells
	/// peers, and fills every cooldown.
	/// </summary>
	public void StartBattle() {
		b_turnOn = true;
		b_startBattle = true;

		BossLife life = null;
		switch (GameState.currentDifficulty) {
			case GameState.Game_Difficulty.IZZY:
				life = bossLife_easy;
				break;
			case GameState.Game_Difficulty.NORMAL:
				life = bossLife_normal;
				break;
			case GameState.Game_Difficulty.HARD:
				life = bossLife_hard;
				break;
			case GameState.Game_Difficulty.ELITE:
				life = bossLife_elite;
				break;
		}

		// 4 is only used when no stage controller is found.
		int playerCount = 4;
		float lifeCount = 99999.0f;
		float firstRange = 99999.0f;
		float secondRange = 99999.0f;

		if (life != null) {
			if (GetStageController() != null) {
				playerCount = GetStageController().GetPlayers().Count;
			}

			switch (playerCount) {
				case 1:
					lifeCount = life.f_lifeForOnePlayer;
					firstRange = life.f_firstRangeForOnePlayer;
					secondRange = life.f_secondRangeForOnePlayer;
					break;
				case 2:
					lifeCount = life.f_lifeForTwoPlayer;
					firstRange = life.f_firstRangeForTwoPlayer;
					secondRange = life.f_secondRangeForTwoPlayer;
					break;
				case 3:
					lifeCount = life.f_lifeForThreePlayer;
					firstRange = life.f_firstRangeForThreePlayer;
					secondRange = life.f_secondRangeForThreePlayer;
					break;
				case 4:
					lifeCount = life.f_lifeForFourPlayer;
					firstRange = life.f_firstRangeForFourPlayer;
					secondRange = life.f_secondRangeForFourPlayer;
					break;
				default:
					lifeCount = 99999.0f;
					firstRange = 99999.0f;
					secondRange = 99999.0f;
					break;
			}
		}
		
		CurrentLife = lifeCount;
		f_firstRangeValue = firstRange;
		f_secondRangeValue = secondRange;
		f_maxLife = CurrentLife;
		SetLifeLevel(LIFE_LEVEL.HIGH);

		// The wave takes the configuration of the setup for the current level, which is now HIGH.
		if (wave_myWave != null) {
			wave_myWave.gameObject.SetActive(true);
			wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			wave_myWave.StartWave();
		}
		if (GetPlayerIsOwner()) {
			RPCSendCyberBrunoTurnOn();
		}
		
		CyberBrunoSetup setup = GetCurrentSetup();
		if (setup == null) {
			return;
		}
		// Full cooldowns here make each attack first available after its whole wait, not at the
		// first frame.
		f_currentTimeToAuthorizeCommonAttack = setup.f_timeToAuthorizeCommonAttack;
		f_currentTimeToAuthorizeWaveAttack = setup.f_timeToAuthorizeWaveAttack;
		f_currentTimeToAuthorizeChargeAttack = setup.f_timeToAuthorizeChargeAttack;
		f_currentTimeToAuthorizeInvertControlsAttack = setup.f_timeToAuthorizeInvertControls;
	}

	/// <summary>
	/// Starts the battle once b_turnOn is set. While paused offline, during a special or when
	/// updates are stopped, sound effects are muted and only animation runs. Otherwise it runs
	/// life, attack, action and movement in order, asks the wave for enemies when owned here and
	/// alive, animates, and watches for a change of Photon ownership.
	/// </summary>
	void LateUpdate() {
		if (!b_startBattle) {
			if (b_turnOn) {
				StartBattle();
			}
			return;
		}

		// Online play ignores the pause flag, so the boss keeps running for every peer.
		if (GetStopedUpdateProcessor() || ((StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction)) {
			EnableAllSFX(false);
			
			if ((StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction) {
				AnimationProcessor();
			}
			
			return;
		}

		EnableAllSFX(true);
		
		ReciveDamageInThisFrame = false;
		HitConfirmation = false;
		AdjustCollidersAndPivos();
		
		// Life runs first, so recovery or death set this frame are seen by the attack choice and
		// the movement that follow.
		LifeProcessor();
		AttackProcessor();
		ActionProcessor();
		MovimentationProcessor();

		if (!b_disableWaves) {
			if (GetPlayerState() != PLAYER_STATE.DEAD_TIME && !DeadActionStartCalled && !DeadActionFinishCalled) {
				if (GetPlayerIsOwner() && wave_myWave != null) {
					wave_myWave.CallEnemies();
				}
			}
		}

		AnimationProcessor();
		// ChangeOwner is called only on the frame the ownership result differs from the one stored
		// last frame.
		if (PhotonViewIsMine != GetPlayerIsOwner()) {
			ChangeOwner();
		}
		PhotonViewIsMine = GetPlayerIsOwner();
	}

	#region SCRIPT FUNCTIONS
	/// <summary>
	/// Handles recovery timers, death and the life level. Any hurt, stunned or dying state destroys
	/// an active laser, and a stun turns all three lights off.
	/// </summary>
	protected override void LifeProcessor() {
		if (GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE || GetPlayerState() == PLAYER_STATE.STUN || GetPlayerState() == PLAYER_STATE.DEAD_TIME || DeadActionStartCalled || DeadActionFinishCalled) {
			if (laser_laserBeam != null && laser_laserBeam.GetActiveEnergyBall()) {
				laser_laserBeam.DestroyPower();
			}
		}

		if (GetPlayerState() == PLAYER_STATE.STUN) {
			if (energyPoint_lightLeft != null && energyPoint_lightLeft.GetState() != EnergyPoint.CURRENT_STATE.OFF) {
				energyPoint_lightLeft.SetState(EnergyPoint.CURRENT_STATE.OFF);
			}
			if (energyPoint_lightRight != null && energyPoint_lightRight.GetState() != EnergyPoint.CURRENT_STATE.OFF) {
				energyPoint_lightRight.SetState(EnergyPoint.CURRENT_STATE.OFF);
			}
			if (energyPoint_topNeon != null && energyPoint_topNeon.GetState() != EnergyPoint.CURRENT_STATE.OFF) {
				energyPoint_topNeon.SetState(EnergyPoint.CURRENT_STATE.OFF);
			}
		}

		// After the damage timer ends the boss goes to STUN if the stun timer was still running,
		// otherwise to IDLE; if the stun timer runs out first it goes to STUN.
		if (GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE && !DeadActionStartCalled) {
			f_currentTimeToRecoveryFromDamage -= GetFrameTime();
			
			bool isInStunMode = false;
			if (f_currentTimeToRecoveryFromStun > 0.0f) {
				isInStunMode = true;
				f_currentTimeToRecoveryFromStun -= GetFrameTime();
			}
			if (f_currentTimeToRecoveryFromDamage <= 0.0f) {
				f_currentTimeToRecoveryFromDamage = 0.0f;
				if (isInStunMode) {
					enum_playerState = PLAYER_STATE.STUN;
					enum_currentAction = ACTION_TYPE.NONE;
				} else {
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
				}
			} else if (f_currentTimeToRecoveryFromStun <= 0.0f && isInStunMode) {
				enum_playerState = PLAYER_STATE.STUN;
				enum_currentAction = ACTION_TYPE.NONE;
			}
		}
		
		// Only the owner counts the stun down; at zero it calls RPCSendCyberBrunoOutOfStun, which
		// ends in an escape teleport.
		if (GetPlayerState() == PLAYER_STATE.STUN && !DeadActionStartCalled) {
			if (GetPlayerIsOwner()) {
				f_currentTimeToRecoveryFromStun -= GetFrameTime();
				if (f_currentTimeToRecoveryFromStun <= 0.0f) {
					RPCSendCyberBrunoOutOfStun();
				}
			}
		}

		if (CurrentLife <= 0.0f && !DeadActionStartCalled) {
			if (GetPlayerIsOwner()) {
				DeadStart();
			}
		}
		
		// With a first threshold of 600 and a second of 300: life 700 is HIGH, 450 is MID and 200
		// is LOW. Each change swaps the setup GetCurrentSetup returns and reloads the wave lists.
		if (CurrentLife >= f_secondRangeValue && CurrentLife >= f_firstRangeValue && GetCurrentLifeLevel() != LIFE_LEVEL.HIGH) {
			SetLifeLevel(LIFE_LEVEL.HIGH);
			if (wave_myWave != null) {
				wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			}
		} else if (CurrentLife < f_firstRangeValue && CurrentLife >= f_secondRangeValue && GetCurrentLifeLevel() != LIFE_LEVEL.MID) {
			SetLifeLevel(LIFE_LEVEL.MID);
			if (wave_myWave != null) {
				wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			}
		} else if (CurrentLife < f_secondRangeValue && GetCurrentLifeLevel() != LIFE_LEVEL.LOW) {
			SetLifeLevel(LIFE_LEVEL.LOW);
			if (wave_myWave != null) {
				wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			}
		}
	}

	/// <summary>
	/// The owner fills the dummy input from AI and other peers from the online target; only IDLE
	/// and WALK turn input into speed. The y position is clamped between f_lowerLimit and
	/// f_upperLimit, and facing follows the sign of the x speed.
	/// </summary>
	protected override void MovimentationProcessor() {
		if (GetPlayerIsOwner()) {
			InputProcessor();
		} else {
			OnlineFakeInput();
		}

		if (GetPlayerState() == PLAYER_STATE.IDLE || GetPlayerState() == PLAYER_STATE.WALK) {
			NormalMovimentation();
		} else {
			SetCurrentSpeed(Vector2.zero);
		}
		
		transform.Translate(GetCurrentSpeed() * GetFrameTime());
		
		Vector3 posi = transform.position;
		posi.y = Mathf.Clamp(posi.y, f_lowerLimit, f_upperLimit);
		transform.position = posi;

		SetGroundReference(transform.position);

		if (GetPlayerState() == PLAYER_STATE.IDLE || GetPlayerState() == PLAYER_STATE.WALK) {
			if (GetCurrentSpeed().x > 0.0f) {
				OrientationIsRight = true;
			} else if (GetCurrentSpeed().x < 0.0f) {
				OrientationIsRight = false;
			}
		}
	}
	
	/// <summary>
	/// AI for the owner: picks the closest valid player and walks away from it along x, following
	/// its lane on y. It teleports when cornered or after too many direction flips. Nothing is
	/// decided during attacks, bursts, states other than idle or walk, or forced input.
	/// </summary>
	void InputProcessor() {
		if (input_cyberBruno == null) {
			return;
		}
		if (input_cyberBruno.GetDummyInput() == null) {
			return;
		}
		// All keys are cleared every frame, so only those set below stay pressed.
		input_cyberBruno.ResetAll();

		if (AttackInAction || f_currentTimeBetweenWaves > 0.0f || f_currentTimeBetweenNormalShots > 0.0f || ((GetPlayerState() != PLAYER_STATE.IDLE && GetPlayerState() != PLAYER_STATE.WALK) || input_cyberBruno.b_forceInput)) {
			return;
		}
		
		CyberBrunoSetup setup = GetCurrentSetup();
		if (setup == null) {
			return;
		}

		// A stunned or dead player is dropped, and a new one is found below.
		if (controller_target != null && controller_target is NormalPlayerController) {
			NormalPlayerController controller = (NormalPlayerController)controller_target;
			if (controller.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || controller.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME) {
				controller_target = null;
			}
		}

		bool changeAimDistance = false;

		if (controller_target == null) {
			b_maxDistanceAchieved = false;
			if (stageController_stageController != null) {
				controller_target = stageController_stageController.GetValidClosestPlayer(GetGroundReference());
				if (controller_target != null) {
					changeAimDistance = true;
				}
			}
		}

		if (controller_target == null) {
			return;
		}
		
		Vector2 distanceFromTarget = controller_target.GetGroundReference() - GetGroundReference();

		// A new target sets the walk direction away from it: a target on the right makes b_goRight
		// false.
		if (changeAimDistance) {
			b_goRight = true;
			if (distanceFromTarget.x > 0.0f) {
				b_goRight = false;
			}
		}
		
		bool isNextToLeftLimit = false;
		bool isNextToRightLimit = false;
		
		if (go_lowerLeftLimit != null) {
			if (GetTransformPosition().x <= go_lowerLeftLimit.transform.position.x) {
				isNextToLeftLimit = true;
			}
		}
		if (go_upperRightLimit != null) {
			if (GetTransformPosition().x >= go_upperRightLimit.transform.position.x) {
				isNextToRightLimit = true;
			}
		}
		
		// When the target passes to the side the boss is walking toward, the direction flips and
		// the flip is counted.
		if ((distanceFromTarget.x > 0.0f && b_goRight) || (distanceFromTarget.x < 0.0f && !b_goRight)) {
			b_goRight = !b_goRight;
			i_currentChangeSidesInEscape++;
		}

		// && binds tighter than ||, so too many flips alone is enough. Otherwise the target must
		// be within the proximity distance and in the lane while the boss is at the limit in its
		// walking direction. The landing side is !b_goRight, past the target.
		if (Mathf.Abs(distanceFromTarget.x) < setup.f_proximitTeleportingDistance && Mathf.Abs(distanceFromTarget.y) < f_laneMargin && ((b_goRight && isNextToRightLimit) || (!b_goRight && isNextToLeftLimit)) || i_currentChangeSidesInEscape > setup.i_maxChangeSidesInEscape) {
			RPCSendCyberBrunoTeleporting(ACTION_TYPE.TELEPORTING_ESCAPE, null, controller_target.GetGroundReference(), !b_goRight);
			controller_target = null;
		} else if (b_maxDistanceAchieved) {
			if (Mathf.Abs(distanceFromTarget.x) < f_minXDistance) {
				b_maxDistanceAchieved = false;
			}
		} else if (Mathf.Abs(distanceFromTarget.x) < f_maxXDistance) {
			if (b_goRight && !isNextToRightLimit) {
				input_cyberBruno.GetDummyInput().RightPressed = true;
			} else if (!b_goRight && !isNextToLeftLimit) {
				input_cyberBruno.GetDummyInput().LeftPressed = true;
			}
		} else {
			b_maxDistanceAchieved = true;
		}
		
		// While standing it faces the target, which is opposite the walking direction.
		if (!input_cyberBruno.GetDummyInput().RightPressed && !input_cyberBruno.GetDummyInput().LeftPressed) {
			OrientationIsRight = !b_goRight;
		}
		
		// Moves up or down only when more than f_laneMargin off the target's lane.
		if (Mathf.Abs(distanceFromTarget.y) > f_laneMargin) {
			if (distanceFromTarget.y > 0.0f) {
				input_cyberBruno.GetDummyInput().UpPressed = true;
			} else if (distanceFromTarget.y < 0.0f) {
				input_cyberBruno.GetDummyInput().DownPressed = true;
			}
		}
	}

	/// <summary>
	/// Turns the dummy input into speed from setup.v2_walkingSpeed; left wins over right and down
	/// over up. The state becomes WALK, or IDLE when both speeds are zero.
	/// </summary>
	void NormalMovimentation() {
		float currentSpeed = 0.0f;
		
		CyberBrunoSetup setup = GetCurrentSetup();
		
		currentSpeed = setup.v2_walkingSpeed.x;
		if (GetCyberBrunoInput().LeftDown) {
			currentSpeed = -currentSpeed;
		} else if (!GetCyberBrunoInput().RightDown) {
			currentSpeed = 0.0f;
		}
		SetCurrentXSpeed(currentSpeed);
		
		currentSpeed = 0.0f;
		currentSpeed = setup.v2_walkingSpeed.y;
		if (GetCyberBrunoInput().DownDown) {
			currentSpeed = -currentSpeed;
		} else if (!GetCyberBrunoInput().UpDown) {
			currentSpeed = 0.0f;
		}
		SetCurrentYSpeed(currentSpeed);
		
		enum_playerState = PLAYER_STATE.WALK;
		if (GetCurrentSpeed() == Vector2.zero) {
			enum_playerState = PLAYER_STATE.IDLE;
		}
	}
	
	protected override void ActionProcessor() {
	}
	
	/// <summary>
	/// Chooses and starts attacks. Waiting wave or shot bursts are handled first, on every peer.
	/// The owner then lowers the cooldowns and, from idle or walk, picks by priority charge, wave,
	/// invert controls, simple shot. Teleport attacks are sent through RPCSendCyberBrunoTeleporting
	/// and the simple shot through RPCSendCyberBrunoMakeAttack.
	/// </summary>
	protected override void AttackProcessor() {
		if (AttackInAction || GetPlayerState() == PLAYER_STATE.STUN || GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE || GetPlayerState() == PLAYER_STATE.DEAD_TIME) {
			return;
		}
		
		CyberBrunoSetup setup = GetCurrentSetup();
		if (setup == null) {
			return;
		}

		// When the gap ends the next wave fires in the current facing; the return keeps everything
		// else waiting during the gap.
		if (f_currentTimeBetweenWaves > 0.0f) {
			f_currentTimeBetweenWaves -= GetFrameTime();
			if (f_currentTimeBetweenWaves <= 0.0f) {
				f_currentTimeBetweenWaves = 0.0f;
				if (GetPlayerState() != PLAYER_STATE.IDLE && GetPlayerState() != PLAYER_STATE.WALK) {
					return;
				}
				MakeAttack(ACTION_TYPE.ATTACK_WAVE, OrientationIsRight);
			}
			return;
		}
		
		// Before each later shot the boss turns to the first non-downed player inside the attack
		// area; when none is inside it keeps its facing.
		if (f_currentTimeBetweenNormalShots > 0.0f) {
			f_currentTimeBetweenNormalShots -= GetFrameTime();
			
			if (f_currentTimeBetweenNormalShots <= 0.0f) {
				f_currentTimeBetweenNormalShots = 0.0f;
				List<PlayerController> list = null;
				if (stageController_stageController != null) {
					list = stageController_stageController.GetPlayers();
				}
				if (list == null) {
					return;
				}
				bool isInside = false;
				foreach (NormalPlayerController controller in list) {
					if (controller == null) {
						continue;
					}
					
					if (controller.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || 
					    controller.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN ||
					    controller.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY) {
						continue;
					}
					
					isInside = aabb_normalAttackArea.GetAABB().CheckPointInsideObject(controller.GetGroundReference());
					if (isInside) {
						Vector2 distanceFromTarget = controller.GetGroundReference() - GetGroundReference();
						if (GetGroundReference().x > controller.GetGroundReference().x) {
							OrientationIsRight = false;
						} else if (GetGroundReference().x < controller.GetGroundReference().x) {
							OrientationIsRight = true;
						}
						break;
					}
				}

				if (GetPlayerState() != PLAYER_STATE.IDLE && GetPlayerState() != PLAYER_STATE.WALK) {
					return;
				}

				MakeAttack(ACTION_TYPE.ATTACK_SIMPLE, OrientationIsRight);
			}
			return;
		}
		
		// Cooldowns and attack choice run only on the owner; peers get the timers from snapshots
		// and the actions from RPCs.
		if (!GetPlayerIsOwner()) {
			return;
		}

		// Each cooldown is clamped at zero; the invert-controls one only counts while the setup
		// allows it.
		f_currentTimeToAuthorizeChargeAttack -= GetFrameTime();
		if (f_currentTimeToAuthorizeChargeAttack < 0.0f) {
			f_currentTimeToAuthorizeChargeAttack = 0.0f;
		}
		f_currentTimeToAuthorizeWaveAttack -= GetFrameTime();
		if (f_currentTimeToAuthorizeWaveAttack < 0.0f) {
			f_currentTimeToAuthorizeWaveAttack = 0.0f;
		}
		f_currentTimeToAuthorizeCommonAttack -= GetFrameTime();
		if (f_currentTimeToAuthorizeCommonAttack < 0.0f) {
			f_currentTimeToAuthorizeCommonAttack = 0.0f;
		}
		if (setup.b_authorizeInvertControls) {
			f_currentTimeToAuthorizeInvertControlsAttack -= GetFrameTime();
			if (f_currentTimeToAuthorizeInvertControlsAttack < 0.0f) {
				f_currentTimeToAuthorizeInvertControlsAttack = 0.0f;
			}
		}

		if (GetPlayerState() != PLAYER_STATE.IDLE && GetPlayerState() != PLAYER_STATE.WALK) {
			return;
		}
		
		bool chargeAuthorized = false;
		bool waveAuthorized = false;
		bool invertControlsAuthorized = false;
		bool commonAttackAuthorized = false;
		
		if (f_currentTimeToAuthorizeChargeAttack <= 0.0f) {
			chargeAuthorized = true;
		}
		if (f_currentTimeToAuthorizeWaveAttack <= 0.0f) {
			waveAuthorized = true;
		}
		// Invert controls is only offered when at least one player still has normal controls;
		// otherwise its cooldown starts over.
		if (f_currentTimeToAuthorizeInvertControlsAttack <= 0.0f && setup.b_authorizeInvertControls) {
			if (stageController_stageController != null && stageController_stageController.GetPlayers() != null) {
				foreach (NormalPlayerController controller in stageController_stageController.GetPlayers()) {
					if (controller != null && controller.GetPlayerInput() != null && !controller.GetPlayerInput().GetInvertedControls()) {
						invertControlsAuthorized = true;
						break;
					}
				}
			}
			if (!invertControlsAuthorized) {
				f_currentTimeToAuthorizeInvertControlsAttack = setup.f_timeToAuthorizeInvertControls;
			}
		}
		if (f_currentTimeToAuthorizeCommonAttack <= 0.0f) {
			commonAttackAuthorized = true;
		}
		
		// The first cooldown ready in this order wins, so a ready charge blocks all other attacks.
		ACTION_TYPE actionType = ACTION_TYPE.NONE;
		bool attackRandomnessSide = false;
		
		if (chargeAuthorized) {
			actionType = ACTION_TYPE.TELEPORTING_CHARGE;
		} else if (waveAuthorized) {
			actionType = ACTION_TYPE.TELEPORTING_WAVE;
		} else if (invertControlsAuthorized) {
			actionType = ACTION_TYPE.TELEPORTING_INVERT_CONTROLS;
		} else if (commonAttackAuthorized) {
			actionType = ACTION_TYPE.ATTACK_SIMPLE;
		}
		
		// Needs a non-downed player inside the attack area, and the first one found decides the
		// side. If that player is off the lane the attack is skipped this frame and the cooldown
		// stays at zero.
		if (actionType == ACTION_TYPE.ATTACK_SIMPLE) {
			if (aabb_normalAttackArea == null) {
				return;
			}
			List<PlayerController> list = null;
			if (stageController_stageController != null) {
				list = stageController_stageController.GetPlayers();
			}
			if (list == null) {
				return;
			}
			bool isInside = false;
			foreach (NormalPlayerController controller in list) {
				if (controller == null) {
					continue;
				}
				
				if (controller.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || 
				    controller.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN ||
				    controller.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY) {
					continue;
				}
				
				isInside = aabb_normalAttackArea.GetAABB().CheckPointInsideObject(controller.GetGroundReference());
				if (isInside) {
					Vector2 distanceFromTarget = controller.GetGroundReference() - GetGroundReference();
					if (Mathf.Abs(distanceFromTarget.y) > f_laneMargin) {
						return;
					}
					if (GetGroundReference().x > controller.GetGroundReference().x) {
						attackRandomnessSide = false;
					} else if (GetGroundReference().x < controller.GetGroundReference().x) {
						attackRandomnessSide = true;
					}
					break;
				}
			}

			if (isInside) {
				// The shot count is a random value in min..max inclusive, with negatives counted
				// as 0; for example min 2 and max 4 give 2, 3 or 4, since Random.Range with ints
				// excludes the upper bound.
				if (setup.i_minNormalShots <= 0 && setup.i_maxNormalShots <= 0) {
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
				} else {
					int minShots = setup.i_minNormalShots < 0 ? 0 : setup.i_minNormalShots;
					int maxShots = setup.i_maxNormalShots < 0 ? 0 : setup.i_maxNormalShots;
					i_energyBallsToShot = Random.Range(minShots, maxShots + 1);
				}
				f_currentTimeToAuthorizeCommonAttack = setup.f_timeToAuthorizeCommonAttack;
				RPCSendCyberBrunoMakeAttack(actionType, GetGroundReference(), GetTransformPosition(), attackRandomnessSide, i_energyBallsToShot);
			}
		} else if (actionType == ACTION_TYPE.TELEPORTING_WAVE) {
			attackRandomnessSide = Random.Range(0.0f, 1.0f) < 0.5f ? true : false;
			Vector2 wavePosi = GetGroundReference();
			if (go_rightWaveSpot != null) {
				wavePosi = go_rightWaveSpot.transform.position;
			}
			if (!attackRandomnessSide && go_leftWaveSpot != null) {
				wavePosi = go_leftWaveSpot.transform.position;
			}

			int minWaves = setup.i_minWaveShots < 0 ? 0 : setup.i_minWaveShots;
			int maxWaves = setup.i_maxWaveShots < 0 ? 0 : setup.i_maxWaveShots;

			// The wave count uses the same inclusive range and is sent with the teleport so every
			// peer shoots the same number.
			i_wavesToShot = Random.Range(minWaves, maxWaves + 1);
			RPCSendCyberBrunoTeleporting(actionType, null, wavePosi, attackRandomnessSide, -1, i_wavesToShot);
			f_currentTimeToAuthorizeWaveAttack = setup.f_timeToAuthorizeWaveAttack;
		} else if (actionType == ACTION_TYPE.TELEPORTING_INVERT_CONTROLS) {
			Vector2 destiny = Vector2.zero;
			if (go_upperRightSpotBase != null && go_lowerLeftSpotBase != null) {
				destiny.x = Random.Range(go_lowerLeftSpotBase.transform.position.x, go_upperRightSpotBase.transform.position.x);
				destiny.y = Random.Range(go_lowerLeftSpotBase.transform.position.y, go_upperRightSpotBase.transform.position.y);
			}

			RPCSendCyberBrunoTeleporting(actionType, null, destiny, attackRandomnessSide);
			f_currentTimeToAuthorizeInvertControlsAttack = setup.f_timeToAuthorizeInvertControls;
		} else if (actionType == ACTION_TYPE.TELEPORTING_CHARGE) {
			bool isLeftOn = false;
			bool isRightOn = false;
			
			if (energyPoint_lightLeft != null && energyPoint_lightLeft.GetState() == EnergyPoint.CURRENT_STATE.ON) {
				isLeftOn = true;
			}
			if (energyPoint_lightRight != null && energyPoint_lightRight.GetState() == EnergyPoint.CURRENT_STATE.ON) {
				isRightOn = true;
			}
			
			Vector3 chargePosi = Vector3.zero;
			Vector2 topLimit = new Vector2(1.0f, 1.0f);
			Vector2 botLimit = new Vector2(0.0f, 0.0f);
			int actionTypeInt = -1;
			
			if (go_upperRightSpotBase != null) {
				topLimit.x = go_upperRightSpotBase.transform.position.x;
				topLimit.y = go_upperRightSpotBase.transform.position.y;
			}
			if (go_lowerLeftSpotBase != null) {
				botLimit.x = go_lowerLeftSpotBase.transform.position.x;
				botLimit.y = go_lowerLeftSpotBase.transform.position.y;
			}

			if ((isLeftOn && isRightOn) || (!isLeftOn && !isRightOn)) {
				if (Random.Range(0.0f, 1.0f) < 0.5f) {
					attackRandomnessSide = true;
					chargePosi.x = topLimit.x;
					chargePosi.y = Random.Range(botLimit.y, topLimit.y);
					energyPoint_currentPoint = energyPoint_lightRight;
					actionTypeInt = 1;
				} else {
					attackRandomnessSide = false;
					chargePosi.x = botLimit.x;
					chargePosi.y = Random.Range(botLimit.y, topLimit.y);
					energyPoint_currentPoint = energyPoint_lightLeft;
					actionTypeInt = 0;
				}
				if (!isLeftOn && !isRightOn) {
					energyPoint_currentPoint = energyPoint_topNeon;
					actionTypeInt = 2;
				}
			} else if (isRightOn) {
				attackRandomnessSide = true;
				chargePosi.x = topLimit.x;
				chargePosi.y = Random.Range(botLimit.y, topLimit.y);
				energyPoint_currentPoint = energyPoint_lightRight;
				actionTypeInt = 1;
			} else if (isLeftOn) {
				attackRandomnessSide = false;
				chargePosi.x = botLimit.x;
				chargePosi.y = Random.Range(botLimit.y, topLimit.y);
				energyPoint_currentPoint = energyPoint_lightLeft;
				actionTypeInt = 0;
			}

			// actionTypeInt is the neon index 0 left, 1 right, 2 top, so peers track the same
			// light.
			RPCSendCyberBrunoTeleporting(actionType, null, chargePosi, attackRandomnessSide, actionTypeInt);
			f_currentTimeToAuthorizeChargeAttack = setup.f_timeToAuthorizeChargeAttack;
		}
	}
	
	/// <summary>
	/// Starts an attack unless one is running or the boss is teleporting, hurt, stunned or dead. It
	/// sets the action and facing, picks the AttackInfo, lowers the matching burst count, plays the
	/// attack animation and enters ATTACK; AnimationCompleted ends it.
	/// </summary>
	void MakeAttack(ACTION_TYPE action, bool side) {
		if (AttackInAction || action == ACTION_TYPE.NONE || GetPlayerState() == PLAYER_STATE.TELEPORTING_START || GetPlayerState() == PLAYER_STATE.TELEPORTING_END || GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE || GetPlayerState() == PLAYER_STATE.STUN || GetPlayerState() == PLAYER_STATE.DEAD_TIME) {
			return;
		}
		
		enum_currentAction = action;
		OrientationIsRight = side;
		AttackInfo attack = null;

		CyberBrunoSetup setup = GetCurrentSetup();
		if (setup == null) {
			return;
		}
	
		if (GetActionType() == ACTION_TYPE.ATTACK_CHARGE) {
			attack = attackInfo_chargedEnergyBall;
		} else if (GetActionType() == ACTION_TYPE.ATTACK_SIMPLE) {
			attack = attackInfo_simpleEnergyBall;
			i_energyBallsToShot--;
		} else if (GetActionType() == ACTION_TYPE.ATTACK_WAVE) {
			attack = attackInfo_wave;
			i_wavesToShot--;
		} else if (GetActionType() == ACTION_TYPE.ATTACK_INVERT_CONTROLS) {
			attack = attackInfo_invertControls;
		} else {
			return;
		}

		if (attack == null) {
			return;
		}

		// The level is reset before each use, so every shot starts from the same attack level.
		attack.ResetLevel();

		if (attack.GetAttackConfigurations() == null) {
			return;
		}
		
		// AttackInAction blocks further decisions until AnimationCompleted clears it.
		AttackInAction = true;
		if (GetPlayerAnimation() != null && !string.IsNullOrEmpty(attack.GetAttackConfigurations().str_animation)) {
			GetPlayerAnimation().PlayAnimation(attack.GetAttackConfigurations().str_animation, false, false);
		}
		attackInfo_currentAttack = attack;
		enum_playerState = PLAYER_STATE.ATTACK;
	}

	/// <summary>
	/// During a special the sprite is forced visible even if animation updates are stopped.
	/// </summary>
	protected override void AnimationProcessor() {
		if (GetPlayerAnimation() == null) {
			return;
		}
		
		if (StageController.SpecialInAction) {
			GetPlayerAnimation().ForceSpriteAnimationExibition();
		}
		
		if (GetStopedAnimationUpdate()) {
			return;
		}
		
		GetPlayerAnimation().UpdateAnimation();
		GetPlayerAnimation().MakeLayerSorting();
	}

	/// <summary>
	/// Called when an animation clip ends, and it advances the state machine. An attack that
	/// finished restarts its cooldown and may queue the next burst shot. A finished teleport start
	/// moves the boss to its destination and enters TELEPORTING_END. A finished teleport end runs
	/// the follow-up attack. A finished charge fires the charged shot, and a finished death calls
	/// DeadFinish.
	/// </summary>
	protected override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		CyberBrunoSetup setup = GetCurrentSetup();
		if (setup == null) {
			return;
		}
		
		if (AttackInAction) {
			// A finished charged shot brings the lights back, clears the stun count and gives back
			// normal controls to players owned here.
			if (enum_currentAction == ACTION_TYPE.ATTACK_CHARGE) {
				f_currentTimeToAuthorizeChargeAttack = setup.f_timeToAuthorizeChargeAttack;

				ShowAllEnergyPoints();
				
				i_stunCount = 0;
				foreach (NormalPlayerController controller in stageController_stageController.GetPlayers()) {
					if (controller != null && controller.GetPlayerInput() != null && controller.GetPlayerIsOwner()) {
						controller.GetPlayerInput().InvertControls(false);
					}
				}
			} else if (enum_currentAction == ACTION_TYPE.ATTACK_WAVE) {
				f_currentTimeToAuthorizeWaveAttack = setup.f_timeToAuthorizeWaveAttack;
				f_currentTimeToAuthorizeCommonAttack = setup.f_timeToAuthorizeCommonAttack;

				// More waves left start the gap timer, and AttackProcessor fires the next wave
				// when it ends.
				if (i_wavesToShot > 0) {
					f_currentTimeBetweenWaves = setup.f_timeBetweenWaves;
				} else {
					f_currentTimeBetweenWaves = 0.0f;
				}
			} else if (enum_currentAction == ACTION_TYPE.ATTACK_SIMPLE) {
				f_currentTimeToAuthorizeCommonAttack = setup.f_timeToAuthorizeCommonAttack;	

				if (i_energyBallsToShot > 0) {
					f_currentTimeBetweenNormalShots = setup.f_timeBetweenNormalShots;
				} else {
					f_currentTimeBetweenNormalShots = 0.0f;
				}
			} else if (enum_currentAction == ACTION_TYPE.ATTACK_INVERT_CONTROLS) {
				// Controls are inverted only when this animation ends, and only for players owned
				// by this client.
				f_currentTimeToAuthorizeInvertControlsAttack = setup.f_timeToAuthorizeInvertControls;	
				
				if (stageController_stageController != null && stageController_stageController.GetPlayers() != null) {
					foreach (NormalPlayerController controller in stageController_stageController.GetPlayers()) {
						if (controller != null && controller.GetPlayerInput() != null && controller.GetPlayerIsOwner()) {
							controller.GetPlayerInput().InvertControls(true);
						}
					}
				}
			}
			
			enum_playerState = PLAYER_STATE.IDLE;
			enum_currentAction = ACTION_TYPE.NONE;
			AttackInAction = false;
		} else if (GetPlayerState() == PLAYER_STATE.TELEPORTING_START) {
			i_currentChangeSidesInEscape = 0;
			enum_playerState = PLAYER_STATE.TELEPORTING_END;
			
			// Escape and shot land on a side of the target at their setup distances, the attack
			// teleports land exactly on the stored point, and death lands on the dead spot facing
			// b_teleportingSide.
			switch (enum_currentAction) {
				case ACTION_TYPE.TELEPORTING_ESCAPE:
					SetGroundReference(CalculateTeleportingPoint(controller_teleportingTarget, v2_teleportingTarget, b_teleportingSide, false));
					SetTransformPosition(GetGroundReference());
					OrientationIsRight = !b_teleportingSide;
					break;
				case ACTION_TYPE.TELEPORTING_SHOT:
					SetGroundReference(CalculateTeleportingPoint(controller_teleportingTarget, v2_teleportingTarget, b_teleportingSide, true));
					SetTransformPosition(GetGroundReference());
					OrientationIsRight = !b_teleportingSide;
					break;
				case ACTION_TYPE.TELEPORTING_WAVE:
				case ACTION_TYPE.TELEPORTING_CHARGE:
				case ACTION_TYPE.TELEPORTING_INVERT_CONTROLS:
					SetGroundReference(v2_teleportingTarget);
					SetTransformPosition(GetGroundReference());
					OrientationIsRight = !b_teleportingSide;
					break;
				case ACTION_TYPE.TELEPORTING_DEAD:
					SetGroundReference(v2_teleportingTarget);
					SetTransformPosition(GetGroundReference());
					OrientationIsRight = b_teleportingSide;
					break;
			}
		} else if (GetPlayerState() == PLAYER_STATE.TELEPORTING_END) {
			// Landing at or beyond either x limit teleports again with the same action, with x
			// taken from go_deadSpot and the other side. The return skips the follow-up until that
			// second landing.
			if (go_lowerLeftLimit != null) {
				if (GetGroundReference().x <= go_lowerLeftLimit.transform.position.x) {
					Vector2 alternativePosi = v2_teleportingTarget;

					if (go_deadSpot != null) {
						alternativePosi.x = go_deadSpot.transform.position.x;
					}

					if (Teleporting(enum_currentAction, null, alternativePosi, !b_teleportingSide)) {
						return;
					}
				}
			}
			
			if (go_upperRightLimit != null) {
				if (GetGroundReference().x >= go_upperRightLimit.transform.position.x) {
					Vector2 alternativePosi = v2_teleportingTarget;

					if (go_deadSpot != null) {
						alternativePosi.x = go_deadSpot.transform.position.x;
					}

					if (Teleporting(enum_currentAction, null, alternativePosi, !b_teleportingSide)) {
						return;
					}
				}
			}

			// Each landing shortens three cooldowns; with a debit of 1.5 a charge cooldown of 4
			// becomes 2.5.
			f_currentTimeToAuthorizeChargeAttack -= setup.f_timeDebitForEachTeleporting;
			f_currentTimeToAuthorizeWaveAttack -= setup.f_timeDebitForEachTeleporting;
			f_currentTimeToAuthorizeCommonAttack -= setup.f_timeDebitForEachTeleporting;
			i_currentChangeSidesInEscape = 0;
			
			switch (enum_currentAction) {
				case ACTION_TYPE.TELEPORTING_ESCAPE:
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					break;
				case ACTION_TYPE.TELEPORTING_SHOT:
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					// The boss is set to IDLE first because MakeAttack refuses to start while
					// teleporting.
					MakeAttack(ACTION_TYPE.ATTACK_SIMPLE, OrientationIsRight);
					break;
				case ACTION_TYPE.TELEPORTING_INVERT_CONTROLS:
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					MakeAttack(ACTION_TYPE.ATTACK_INVERT_CONTROLS, OrientationIsRight);
					break;
				case ACTION_TYPE.TELEPORTING_WAVE:
					// A setup with both wave counts at zero or below lands without waving.
					if (setup.i_minWaveShots <= 0 && setup.i_maxWaveShots <= 0) {
						enum_playerState = PLAYER_STATE.IDLE;
						enum_currentAction = ACTION_TYPE.NONE;
					} else {
						enum_playerState = PLAYER_STATE.IDLE;
						enum_currentAction = ACTION_TYPE.NONE;
						MakeAttack(ACTION_TYPE.ATTACK_WAVE, OrientationIsRight);
					}
					break;
				// The charge animation plays in CHARGE; its end reaches the CHARGE branch below.
				case ACTION_TYPE.TELEPORTING_CHARGE:
					enum_playerState = PLAYER_STATE.CHARGE;
					enum_currentAction = ACTION_TYPE.NONE;
					break;
				case ACTION_TYPE.TELEPORTING_DEAD:
					enum_playerState = PLAYER_STATE.DEAD_TIME;
					enum_currentAction = ACTION_TYPE.NONE;
					break;
			}
		} else if (enum_playerState == PLAYER_STATE.CHARGE) {
			// The lights start fading and the charge loop on channel 1 stops as the charged shot
			// begins.
			ShowLagOnOffEnergyPoints();
			StopAudio(1);
			MakeAttack(ACTION_TYPE.ATTACK_CHARGE, OrientationIsRight);
		} else if (GetPlayerState() == PLAYER_STATE.DEAD_TIME) {
			DeadFinish();
		}
	}
	
	/// <summary>
	/// Runs the event text of an animation frame. Spaces are removed and the text is split on "||",
	/// so "ClipShot || CreateEnergyBall" gives two tokens, each run in order. Tokens spawn energy
	/// balls, toggle the shadow, helmet and lights, or play sounds.
	/// </summary>
	protected override void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber) {
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNumber);

		CyberBrunoSetup setup = GetCurrentSetup();
		if (setup == null) {
			return;
		}

		string[] splittedAnotations = null;
		string[] lineBreaks = new string[] { "||" };
		splittedAnotations = frame.eventInfo.Replace(" ", string.Empty).Split(lineBreaks, System.StringSplitOptions.None);

		foreach (string str in splittedAnotations) {
			// For each P_BULLET collider on the current frame, a pooled ball at the configured
			// index is reused and disabled first if active; otherwise the prefab is instantiated,
			// and the step is skipped when there is no prefab.
			if (str == "CreateEnergyBall") {
				foreach (tk2dSpriteColliderDefinition colliderDef in GetPlayerAnimation().GetSprite().CurrentSprite.customColliders) {
					switch (colliderDef.name) {
						case "P_BULLET":
							if (GetLastAttackInfo() != null) {
								if (GetLastAttackInfo().GetAttackConfigurations().EnergyBall_bullet != null || GetLastAttackInfo().GetAttackConfigurations().i_energyBallIndex > -1) {
									EnergyBall bullet = GetEnergyBall(GetLastAttackInfo().GetAttackConfigurations().i_energyBallIndex);
									bool createNewBullet = true;
									if (bullet != null) {
										createNewBullet = false;
										if (bullet.GetActiveEnergyBall()) {
											bullet.DisableEnergyBall();
										}
									}
									if (createNewBullet) {
										if (GetLastAttackInfo().GetAttackConfigurations().EnergyBall_bullet != null) {
											bullet = (EnergyBall)Instantiate(GetLastAttackInfo().GetAttackConfigurations().EnergyBall_bullet);
										} else {
											break;
										}
									}
									
									// The collider origin is mirrored when facing left; with the
									// boss at x 100 and origin x 20, right gives 120 and left
									// gives 80.
									Vector3 bulletPosi = transform.position + colliderDef.origin;
									
									if (!OrientationIsRight) {
										bulletPosi.x = transform.position.x - colliderDef.origin.x;
									}

									bullet.transform.position = bulletPosi;
									
									bool invertVelocity = false;
									// A negative event integer on the frame fires the ball in the
									// opposite direction.
									if (frame.eventInt < 0) {
										invertVelocity = true;
									}

									bullet.Setup(this, GetPlayerAnimation().GetSprite(), invertVelocity);
									bullet.EnableEnergyBall(false);
									// Shots get their destroy bounds, and a laser is stored so
									// LifeProcessor and DeadStart can destroy it.
									if (bullet is SimpleShot) {
										SimpleShot shot = (SimpleShot)bullet;
										if (shot != null) {
											shot.SetDestroyReferences(go_simpleShotLeft, go_simpleShotRight);
										}
									} else if (bullet is WaveShot) {
										WaveShot shot = (WaveShot)bullet;
										if (shot != null) {
											shot.SetDestroyReferences(go_waveLeft, go_waveRight);
										}
									} else if (bullet is LaserBeam) {
										laser_laserBeam = (LaserBeam)bullet;
									}
								}
							}
							break;
					}
				}
			} else if (str == "RemoveShadow") {
				if (GetPlayerAnimation() != null) {
					GetPlayerAnimation().ShowShadow(false);
				}
			} else if (str == "CallEnergyLagOnOff") {
				if (energyPoint_currentPoint != null) {
					energyPoint_currentPoint.SetState(EnergyPoint.CURRENT_STATE.LAG_ON_OFF);
				}
			} else if (str == "CallEnergyOff") {
				if (energyPoint_currentPoint != null) {
					energyPoint_currentPoint.SetState(EnergyPoint.CURRENT_STATE.OFF);
				}
			} else if (str == "ShowAllEnergy") {
				ShowAllEnergyPoints();
			} else if (str == "ShowHelmet") {
				if (go_helmet != null) {
					go_helmet.gameObject.SetActive(true);
				}
			} else if (str == "ClipDeath") {
				PlayAudio(CyberBrunoAudioBank.BOSS_SFX.DEATH, 0, false);
			} else if (str == "ClipHelmetDrop") {
				PlayAudio(CyberBrunoAudioBank.BOSS_SFX.HELMET_DROP, 0, false);
			} else if (str == "ClipLaser") {
				PlayAudio(CyberBrunoAudioBank.BOSS_SFX.LASER, 0, false);
			} else if (str == "ClipWave") {
				PlayAudio(CyberBrunoAudioBank.BOSS_SFX.WAVE, 0, false);
			} else if (str == "ClipScanner") {
				PlayAudio(CyberBrunoAudioBank.BOSS_SFX.SCANNER, 0, false);
			} else if (str == "ClipStun") {
				PlayAudio(CyberBrunoAudioBank.BOSS_SFX.STUN, 0, false);
			} else if (str == "ClipTeleportingStart") {
				PlayAudio(CyberBrunoAudioBank.BOSS_SFX.TELEPORTING_START, 0, false);
			} else if (str == "ClipTeleportingFinish") {
				PlayAudio(CyberBrunoAudioBank.BOSS_SFX.TELEPORTING_FINISH, 0, false);
			} else if (str == "ClipShot") {
				PlayAudio(CyberBrunoAudioBank.BOSS_SFX.SHOT, 0, false);
			} else if (str == "ClipChargeOne") {
				// The charge clips loop on channel 1, which StopAudio(1) ends when the charge
				// stops or the stun ends.
				PlayAudio(CyberBrunoAudioBank.BOSS_SFX.CHARGE_ONE, 1, true);
			} else if (str == "ClipChargeTwo") {
				PlayAudio(CyberBrunoAudioBank.BOSS_SFX.CHARGE_TWO, 1, true);
			} else if (str == "PlayReceiveHit") {
				PlayReceiveHitSound();
			}
		}
	}
		
	/// <summary>
	/// Lights not already ON get the LAG_OFF_ON state; lights that are already on are left alone.
	/// </summary>
	void ShowAllEnergyPoints() {
		if (energyPoint_lightLeft != null && energyPoint_lightLeft.GetState() != EnergyPoint.CURRENT_STATE.ON) {
			energyPoint_lightLeft.SetState(EnergyPoint.CURRENT_STATE.LAG_OFF_ON);
		}
		if (energyPoint_lightRight != null && energyPoint_lightRight.GetState() != EnergyPoint.CURRENT_STATE.ON) {
			energyPoint_lightRight.SetState(EnergyPoint.CURRENT_STATE.LAG_OFF_ON);
		}
		if (energyPoint_topNeon != null && energyPoint_topNeon.GetState() != EnergyPoint.CURRENT_STATE.ON) {
			energyPoint_topNeon.SetState(EnergyPoint.CURRENT_STATE.LAG_OFF_ON);
		}
	}
	
	/// <summary>
	/// All three lights get LAG_ON_OFF, whatever their current state.
	/// </summary>
	void ShowLagOnOffEnergyPoints() {
		if (energyPoint_lightLeft != null) {
			energyPoint_lightLeft.SetState(EnergyPoint.CURRENT_STATE.LAG_ON_OFF);
		}
		if (energyPoint_lightRight != null) {
			energyPoint_lightRight.SetState(EnergyPoint.CURRENT_STATE.LAG_ON_OFF);
		}
		if (energyPoint_topNeon != null) {
			energyPoint_topNeon.SetState(EnergyPoint.CURRENT_STATE.LAG_ON_OFF);
		}
	}

	/// <summary>
	/// Runs once. It clears attack and recovery timers, zeroes life, destroys the laser and starts
	/// the death teleport to the dead spot. It then finishes the wave, kills every listed enemy,
	/// fires DEAD_START and tells peers. DeadFinish follows when the death animation ends.
	/// </summary>
	protected override void DeadStart() {
		if (DeadActionStartCalled) {
			return;
		}
		DeadActionStartCalled = true;
		
		AttackInAction = false;
		f_currentTimeToRecoveryFromDamage = 0.0f;
		f_currentTimeToRecoveryFromStun = 0.0f;
		CurrentLife = 0.0f;
		
		Vector2 alternativePosi = GetGroundReference();
		
		if (go_deadSpot != null) {
			alternativePosi = go_deadSpot.transform.position;
		}

		if (laser_laserBeam != null && laser_laserBeam.GetActiveEnergyBall()) {
			laser_laserBeam.DestroyPower();
		}
		
		// IDLE is set first because Teleporting refuses to start from STUN, RECEIVE_DAMAGE or
		// DEAD_TIME.
		enum_playerState = PLAYER_STATE.IDLE;
		enum_currentAction = ACTION_TYPE.NONE;

		ClearAllSFX();
		Teleporting(ACTION_TYPE.TELEPORTING_DEAD, null, alternativePosi, OrientationIsRight);

		if (wave_myWave != null) {
			wave_myWave.FinishWave();
		}

		if (stageController_stageController != null) {
			foreach (PlayerController controller in stageController_stageController.GetEnemyList()) {
				controller.KillPlayer();
			}
		}

		if (DEAD_START != null) {
			DEAD_START(this, GetGroundReference());
		}

		if (GetPlayerIsOwner()) {
			RPCSendCyberBrunoDeath();
		}
	}

	/// <summary>
	/// Runs once, after the death animation: clears and mutes sound effects and fires DEAD.
	/// </summary>
	protected override void DeadFinish() {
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
	/// Mirrors the attack area to the facing side. Then, only when the animation frame changes, it
	/// rebuilds the colliders: each C_BODY or C_HIT collider definition on the sprite frame goes to
	/// the first free collider of that type, and colliders left unused are disabled. Blink-damage
	/// attacks also hide the HIT colliders.
	/// </summary>
	protected override void AdjustCollidersAndPivos() {
		CyberBrunoSetup setup = GetCurrentSetup();
		if (setup != null) {
			if (aabb_normalAttackArea != null) {
				if (OrientationIsRight) {
					if (aabb_normalAttackArea.transform.localPosition.x < 0.0f) {
						Vector3 scale = aabb_normalAttackArea.transform.localPosition;
						scale.x = -scale.x;
						aabb_normalAttackArea.transform.localPosition = scale;
					}
				} else if (!OrientationIsRight) {
					if (aabb_normalAttackArea.transform.localPosition.x > 0.0f) {
						Vector3 scale = aabb_normalAttackArea.transform.localPosition;
						scale.x = -scale.x;
						aabb_normalAttackArea.transform.localPosition = scale;
					}
				}
			}
		}

		if (GetPlayerAnimation() == null) {
			return;
		}
		if (GetPlayerAnimation().GetSpriteAnimator() == null) {
			return;
		}
		
		tk2dSprite sprite = GetPlayerAnimation().GetSprite();
		tk2dSpriteAnimator animator = GetPlayerAnimation().GetSpriteAnimator();
		// An animator frame outside the clip's range skips the rebuild.
		if (animator.CurrentFrame < 0 || animator.CurrentFrame >= animator.CurrentClip.frames.Length) {
			return;
		}
		// The same frame as last time keeps the current colliders, so the work is done once per
		// frame change.
		if (sprAnimFrame_lastFrame != null) {
			if (sprAnimFrame_lastFrame == animator.CurrentClip.GetFrame(animator.CurrentFrame)) {
				return;
			}
		}
		
		sprAnimFrame_lastFrame = animator.CurrentClip.GetFrame(animator.CurrentFrame);
		
		foreach (CyberBrunoColliderInfo colliderInfo in list_colliders) {
			colliderInfo.DisableCollider();
		}
		
		if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations() != null && GetLastAttackInfo().GetAttackConfigurations().b_blinkDamage) {
			foreach (CyberBrunoColliderInfo colliderInfo in list_colliders) {
				if (colliderInfo.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT) {
					colliderInfo.gameObject.SetActive(false);
				}
			}
		}
		
		Vector3 scaleFactor = GetPlayerAnimation().ScaleFactor;
		bool firstOrientationIsRight = GetPlayerAnimation().GetFirstOrientationIsRight();
		
		foreach (tk2dSpriteColliderDefinition colliderDef in sprite.CurrentSprite.customColliders) {
			switch (colliderDef.name) {
			case "C_BODY":
				foreach (CyberBrunoColliderInfo collider in list_colliders) {
					if (collider == null) {
						continue;
					}
					if (!collider.GetColliderInUse() && collider.GetColliderType() == CyberBrunoColliderInfo.COLLIDER_TYPE.BODY) {
						collider.ConfigureCollider(colliderDef, scaleFactor, OrientationIsRight, firstOrientationIsRight);
						break;
					}
				}
				break;
			case "C_HIT":
				foreach (CyberBrunoColliderInfo collider in list_colliders) {
					if (collider == null) {
						continue;
					}
					if (!collider.GetColliderInUse() && collider.GetColliderType() == CyberBrunoColliderInfo.COLLIDER_TYPE.HIT) {
						collider.ConfigureCollider(colliderDef, scaleFactor, OrientationIsRight, firstOrientationIsRight);
						break;
					}
				}
				break;
			// Moves the boss by the marker offset: with origin (10, 4) facing right, x goes down
			// 10 and y up 4; facing left, x goes up 10.
			case "EX_LAST_POSITION":
				Vector3 transPosi = transform.position;
				transPosi.y += colliderDef.origin.y;
				
				if (OrientationIsRight) {
					transPosi.x -= colliderDef.origin.x;
				} else {
					transPosi.x += colliderDef.origin.x;
				}
				transform.position = transPosi;
				break;
			}
		}
		
		foreach (CyberBrunoColliderInfo collider in list_colliders) {
			if (!collider.GetColliderInUse()) {
				collider.gameObject.SetActive(false);
			}
		}
	}
	#endregion

	#region OBJECT FUNCTIONS
	/// <summary>
	/// Plays a boss clip on a source channel. With loop the clip is assigned and played, so it
	/// replaces what was on that channel; without loop it is a one-shot at the SFX volume
	/// preference. Nothing plays when sources, the bank or the clip are missing, the channel is out
	/// of range, or the bank is another type.
	/// </summary>
	public void PlayAudio(CyberBrunoAudioBank.BOSS_SFX sfx, int channel, bool loop) {
		if (list_sources == null || audioBank_myBank == null || enum_bankId == AudioBank.BANK_ID.NONE) {
			return;
		}
		if (channel >= list_sources.Count) {
			return;
		}
		if (list_sources[channel] == null) {
			return;
		}
		if (!(audioBank_myBank is CyberBrunoAudioBank)) {
			return;
		}

		CyberBrunoAudioBank bank = (CyberBrunoAudioBank)audioBank_myBank;
		AudioClip clip = bank.GetAudioClip(sfx);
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
	
	public PLAYER_STATE GetPlayerState() {
		return enum_playerState;
	}

	public ACTION_TYPE GetActionType() {
		return enum_currentAction;
	}

	public BossInput GetCyberBrunoInput() {
		return input_cyberBruno;
	}
	
	/// <summary>
	/// Picks one of the twelve setups by difficulty and life level; it is null for any other
	/// difficulty, and callers then return early.
	/// </summary>
	public CyberBrunoSetup GetCurrentSetup() {
		CyberBrunoSetup setup = null;
		switch (GameState.currentDifficulty) {
			case GameState.Game_Difficulty.IZZY:
				switch (GetCurrentLifeLevel()) {
					case LIFE_LEVEL.HIGH:
						setup = setup_easyBasic;
						break;
					case LIFE_LEVEL.MID:
						setup = setup_easyFirstRange;
						break;
					case LIFE_LEVEL.LOW:
						setup = setup_easySecondRange;
						break;
				}
				break;
			case GameState.Game_Difficulty.NORMAL:
				switch (GetCurrentLifeLevel()) {
					case LIFE_LEVEL.HIGH:
						setup = setup_normalBasic;
						break;
					case LIFE_LEVEL.MID:
						setup = setup_normalFirstRange;
						break;
					case LIFE_LEVEL.LOW:
						setup = setup_normalSecondRange;
						break;
				}
				break;
			case GameState.Game_Difficulty.HARD:
				switch (GetCurrentLifeLevel()) {
					case LIFE_LEVEL.HIGH:
						setup = setup_hardBasic;
						break;
					case LIFE_LEVEL.MID:
						setup = setup_hardFirstRange;
						break;
					case LIFE_LEVEL.LOW:
						setup = setup_hardSecondRange;
						break;
				}
				break;
			case GameState.Game_Difficulty.ELITE:
				switch (GetCurrentLifeLevel()) {
					case LIFE_LEVEL.HIGH:
						setup = setup_eliteBasic;
						break;
					case LIFE_LEVEL.MID:
						setup = setup_eliteFirstRange;
						break;
					case LIFE_LEVEL.LOW:
						setup = setup_eliteSecondRange;
						break;
				}
				break;
		}
		return setup;
	}
	#endregion
	
	#region EDITOR FUNCTIONS
	/// <summary>
	/// Draws 13-unit crosses at the spots, yellow for the teleport area corners, green for the wave
	/// spots and red for the dead spot, plus a blue sphere at the last teleport target.
	/// </summary>
	public void OnDrawGizmos() {
		GameObject spot = go_upperRightSpotBase;
		if (spot != null) {
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(13.0f, 0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(-13.0f, 0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(0f, 13.0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(0f, -13.0f, 0f));
		}
		
		spot = go_lowerLeftSpotBase;
		if (spot != null) {
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(13.0f, 0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(-13.0f, 0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(0f, 13.0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(0f, -13.0f, 0f));
		}
		
		spot = go_rightWaveSpot;
		if (spot != null) {
			Gizmos.color = Color.green;
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(13.0f, 0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(-13.0f, 0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(0f, 13.0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(0f, -13.0f, 0f));
		}
		
		spot = go_leftWaveSpot;
		if (spot != null) {
			Gizmos.color = Color.green;
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(13.0f, 0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(-13.0f, 0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(0f, 13.0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(0f, -13.0f, 0f));
		}
		
		spot = go_deadSpot;
		if (spot != null) {
			Gizmos.color = Color.red;
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(13.0f, 0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(-13.0f, 0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(0f, 13.0f, 0f));
			Gizmos.DrawLine(spot.transform.position, spot.transform.position + new Vector3(0f, -13.0f, 0f));
		}
		
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(v2_teleportingTarget, 10.0f);
	}
	#endregion
	
	#region ONLINE FUNCTIONS
	/// <summary>
	/// Non-owner movement. Each held direction is released once that axis is within the stop margin
	/// or has passed the target, and that axis snaps onto the target. When no direction is held and
	/// the boss is grounded and not busy, it snaps to the owner's position unless the last snapshot
	/// showed the owner moving or in the air.
	/// </summary>
	public void OnlineFakeInput() {
		if (DeadActionStartCalled || DeadActionFinishCalled || enum_currentAction == ACTION_TYPE.TELEPORTING_DEAD) {
			return;
		}

		if (GetCyberBrunoInput() == null) {
			return;
		}
		if (GetCyberBrunoInput().GetDummyInput() == null) {
			return;
		}
		GetCyberBrunoInput().ResetAll();

		DummyPlayerInput inputBase = GetCyberBrunoInput().GetDummyInput();
		if (inputBase == null) {
			return;
		}

		Vector2 distance = GetGroundReference() - v2_targetPositionForOnlineMove;
		distance.x = Mathf.Abs(distance.x);
		distance.y = Mathf.Abs(distance.y);

		if (b_downOnlineMoveBlock) {
			// Passing the target counts as arriving, so a large step can't carry the boss back and
			// forth across it.
			if (distance.y < f_onlineMoveStopMargin || GetGroundReference().y < v2_targetPositionForOnlineMove.y) {
				b_downOnlineMoveBlock = false;
				SetYGroundReference(v2_targetPositionForOnlineMove.y);
			}
		}
		if (b_upOnlineMoveBlock) {
			if (distance.y < f_onlineMoveStopMargin || GetGroundReference().y > v2_targetPositionForOnlineMove.y) {
				b_upOnlineMoveBlock = false;
				SetYGroundReference(v2_targetPositionForOnlineMove.y);
			}
		}
		if (b_leftOnlineMoveBlock) {
			if (distance.x < f_onlineMoveStopMargin || GetGroundReference().x < v2_targetPositionForOnlineMove.x) {
				b_leftOnlineMoveBlock = false;
				SetXGroundReference(v2_targetPositionForOnlineMove.x);
			}
		}
		if (b_rightOnlineMoveBlock) {
			if (distance.x < f_onlineMoveStopMargin || GetGroundReference().x > v2_targetPositionForOnlineMove.x) {
				b_rightOnlineMoveBlock = false;
				SetXGroundReference(v2_targetPositionForOnlineMove.x);
			}
		}

		if (!b_downOnlineMoveBlock && !b_upOnlineMoveBlock && !b_leftOnlineMoveBlock && !b_rightOnlineMoveBlock && 
		    GetPlayerState() != CyberBrunoController.PLAYER_STATE.ATTACK && GetPlayerState() != CyberBrunoController.PLAYER_STATE.RECEIVE_DAMAGE && GetPlayerState() != CyberBrunoController.PLAYER_STATE.STUN &&
		    GetPlayerState() != CyberBrunoController.PLAYER_STATE.TELEPORTING_START && GetPlayerState() != CyberBrunoController.PLAYER_STATE.TELEPORTING_END && !InAir) {
			if (vo_lastVo != null) {
				if (!vo_lastVo.b_inAir && !vo_lastVo.b_moveInput) {
					ForceOnlinePositions();
				}
			} else {
				ForceOnlinePositions();
			}
		}

		inputBase.DownDown = b_downOnlineMoveBlock;
		inputBase.UpDown = b_upOnlineMoveBlock;
		inputBase.LeftDown = b_leftOnlineMoveBlock;
		inputBase.RightDown = b_rightOnlineMoveBlock;
	}

	/// <summary>
	/// Sets the direction keys toward the owner's position and pushes the target further by the
	/// ping delay. With ping 100 the factor is 1.1, so a 40-unit x gap adds 4 more units in the
	/// direction of travel. An axis already within the margin snaps at once. When both snap and
	/// ping is 0, meaning the owner was not moving, steering stops and the owner's position is
	/// forced.
	/// </summary>
	public void SetMoveTarget(Vector2 target, float ping) {
		float pingFactor = (1000.0f + ping) / 1000.0f;
		bool blockLeftEx = false;
		bool blockDownEx = false;

		if (Mathf.Abs((target - GetGroundReference()).x) < f_onlineMoveStopMargin) {
			SetXGroundReference(target.x);
			blockLeftEx = true;
		}
		if (Mathf.Abs((target - GetGroundReference()).y) < f_onlineMoveStopMargin) {
			SetYGroundReference(target.y);
			blockDownEx = true;
		}
		if (blockDownEx && blockLeftEx) {
			if (ping == 0.0f) {
				DisableMoveTarget();
				if (!InAir) {
					ForceOnlinePositions();
				}
			}
			return;
		}

		b_leftOnlineMoveBlock = false;
		b_rightOnlineMoveBlock = false;
		if (!blockLeftEx) {
			if (GetGroundReference().x > target.x) {
				b_leftOnlineMoveBlock = true;
			} else if (GetGroundReference().x < target.x) {
				b_rightOnlineMoveBlock = true;
			}
		}

		b_upOnlineMoveBlock = false;
		b_downOnlineMoveBlock = false;
		if (!blockDownEx) {
			if (GetGroundReference().y > target.y) {
				b_downOnlineMoveBlock = true;
			} else if (GetGroundReference().y < target.y) {
				b_upOnlineMoveBlock = true;
			}
		}

		v2_targetPositionForOnlineMove = target;

		if (b_leftOnlineMoveBlock || b_rightOnlineMoveBlock) {
			float distX = Mathf.Abs(GetGroundReference().x - v2_targetPositionForOnlineMove.x);
			distX = (distX * pingFactor) - distX;
			
			if (b_leftOnlineMoveBlock) {
				v2_targetPositionForOnlineMove.x -= distX;
			} else if (b_rightOnlineMoveBlock) {
				v2_targetPositionForOnlineMove.x += distX;
			}
		} else {
			SetXGroundReference(v2_targetPositionForOnlineMove.x);
			b_leftOnlineMoveBlock = false;
			b_rightOnlineMoveBlock = false;
		}
		if (b_downOnlineMoveBlock || b_upOnlineMoveBlock) {
			float distY = Mathf.Abs(GetGroundReference().y - v2_targetPositionForOnlineMove.y);
			distY = (distY * pingFactor) - distY;

			if (b_downOnlineMoveBlock) {
				v2_targetPositionForOnlineMove.y -= distY;
			} else if (b_upOnlineMoveBlock) {
				v2_targetPositionForOnlineMove.y += distY;
			}
		} else {
			SetYGroundReference(v2_targetPositionForOnlineMove.y);
			b_downOnlineMoveBlock = false;
			b_upOnlineMoveBlock = false;
		}

		v2_targetPositionForOnlineMove.y = Mathf.Clamp(v2_targetPositionForOnlineMove.y, f_lowerLimit, f_upperLimit);
	}

	/// <summary>
	/// Releases all four online direction keys.
	/// </summary>
	public void DisableMoveTarget() {
		b_leftOnlineMoveBlock = false;
		b_rightOnlineMoveBlock = false;
		b_upOnlineMoveBlock = false;
		b_downOnlineMoveBlock = false;
	}

	/// <summary>
	/// Copies the owner's transform and ground positions from the last snapshot.
	/// </summary>
	public void ForceOnlinePositions() {
		if (GetTransformPosition() != v2_ownerPlayerPosition) {
			SetTransformPosition(v2_ownerPlayerPosition);
		}
		if (GetGroundReference() != v2_ownerPlayerGroundReference) {
			SetGroundReference(v2_ownerPlayerGroundReference);
		}
	}

	/// <summary>
	/// Fills the reused snapshot with state, timers, position and speed for sending, so the object
	/// returned is overwritten by the next call. Lights are encoded 1 for ON and 0 for OFF, with -1
	/// for any other state or a missing light.
	/// </summary>
	public CyberBrunoVO GetCyberBrunoVO() {
		if (vo_recycleVo == null) {
			vo_recycleVo = new CyberBrunoVO();
		}
		vo_recycleVo.Reset();

		vo_recycleVo.i_playerState = (int)enum_playerState;
		vo_recycleVo.i_currentAction = (int)enum_currentAction;
		vo_recycleVo.i_stunCount = i_stunCount;

		vo_recycleVo.i_leftPointOn = -1;
		if (energyPoint_lightLeft != null) {
			switch (energyPoint_lightLeft.GetState()) {
				case EnergyPoint.CURRENT_STATE.ON:
					vo_recycleVo.i_leftPointOn = 1;
					break;
				case EnergyPoint.CURRENT_STATE.OFF:
					vo_recycleVo.i_leftPointOn = 0;
					break;
			}
		}

		vo_recycleVo.i_rightPointOn = -1;
		if (energyPoint_lightRight != null) {
			switch (energyPoint_lightRight.GetState()) {
				case EnergyPoint.CURRENT_STATE.ON:
					vo_recycleVo.i_rightPointOn = 1;
					break;
				case EnergyPoint.CURRENT_STATE.OFF:
					vo_recycleVo.i_rightPointOn = 0;
					break;
			}
		}

		vo_recycleVo.i_centerPointOn = -1;
		if (energyPoint_topNeon != null) {
			switch (energyPoint_topNeon.GetState()) {
				case EnergyPoint.CURRENT_STATE.ON:
					vo_recycleVo.i_centerPointOn = 1;
					break;
				case EnergyPoint.CURRENT_STATE.OFF:
					vo_recycleVo.i_centerPointOn = 0;
					break;
			}
		}
		
		vo_recycleVo.f_currentLife = CurrentLife;
		vo_recycleVo.f_currentTimeToRecoveryFromStun = f_currentTimeToRecoveryFromStun;
		vo_recycleVo.f_currentTimeToRecoveryFromDamage = f_currentTimeToRecoveryFromDamage;
		vo_recycleVo.f_currentTimeToAuthorizeChargeAttack = f_currentTimeToAuthorizeChargeAttack;
		vo_recycleVo.f_currentTimeToAuthorizeWaveAttack = f_currentTimeToAuthorizeWaveAttack;
		vo_recycleVo.f_currentTimeToAuthorizeCommonAttack = f_currentTimeToAuthorizeCommonAttack;
		vo_recycleVo.f_currentTimeToAuthorizeInvertControlsAttack = f_currentTimeToAuthorizeInvertControlsAttack;
		vo_recycleVo.b_walkBack = InWalkBack;
		vo_recycleVo.b_right = OrientationIsRight;
		vo_recycleVo.b_inAir = InAir;
		if (GetCyberBrunoInput() != null) {
			// Records whether any direction key is held, so receivers know if the owner is moving.
			vo_recycleVo.b_moveInput = (GetCyberBrunoInput().LeftDown || GetCyberBrunoInput().RightDown || GetCyberBrunoInput().UpDown || GetCyberBrunoInput().DownDown);
		}
		vo_recycleVo.v2_position = GetTransformPosition();
		vo_recycleVo.v2_currentSpeed = GetCurrentSpeed();
		vo_recycleVo.v2_groundReference = GetGroundReference();

		return vo_recycleVo;
	}

	/// <summary>
	/// Applies an owner snapshot on a peer, ignored once death has started. Position follows by
	/// steering, or by a snap when grounded, free and more than 70 units off. Stun and damage
	/// states are taken from and released with the owner. Lights, life, stun count and cooldowns
	/// are copied, and recovery timers are only raised.
	/// </summary>
	public void FillFromCyberBrunoVO(CyberBrunoVO vo) {
		if (DeadActionStartCalled || DeadActionFinishCalled || enum_currentAction == ACTION_TYPE.TELEPORTING_DEAD) {
			return;
		}

		if (vo == null) {
			return;
		}
		
		vo_lastVo = vo;
		v2_ownerPlayerPosition = vo.v2_position;
		v2_ownerPlayerGroundReference = vo.v2_groundReference;

		CyberBrunoController.PLAYER_STATE pState = (CyberBrunoController.PLAYER_STATE)vo.i_playerState;
		CyberBrunoController.ACTION_TYPE pAction = (CyberBrunoController.ACTION_TYPE)vo.i_currentAction;

		if (GetPlayerState() != CyberBrunoController.PLAYER_STATE.TELEPORTING_START && GetPlayerState() != CyberBrunoController.PLAYER_STATE.TELEPORTING_END && GetPlayerState() != CyberBrunoController.PLAYER_STATE.DEAD_TIME && GetPlayerState() != CyberBrunoController.PLAYER_STATE.STUN && GetPlayerState() != CyberBrunoController.PLAYER_STATE.RECEIVE_DAMAGE && !InAir && !vo.b_inAir) {
			if ((GetGroundReference() - vo.v2_groundReference).magnitude > 70.0f) {
				ForceOnlinePositions();
			} else {
				if (GetPlayerState() != CyberBrunoController.PLAYER_STATE.TELEPORTING_START && GetPlayerState() != CyberBrunoController.PLAYER_STATE.TELEPORTING_END && GetPlayerState() != CyberBrunoController.PLAYER_STATE.DEAD_TIME) {
					float ping = PhotonNetwork.GetPing();
					// Ping is zeroed when the owner was not moving, so SetMoveTarget stops exactly
					// on the reported point.
					if (!vo.b_moveInput) {
						ping = 0.0f;
					}
					SetMoveTarget(vo.v2_groundReference, ping);
				}
			}
		} else {
			if (GetPlayerState() != CyberBrunoController.PLAYER_STATE.TELEPORTING_START && GetPlayerState() != CyberBrunoController.PLAYER_STATE.TELEPORTING_END && GetPlayerState() != CyberBrunoController.PLAYER_STATE.DEAD_TIME) {
				float ping = PhotonNetwork.GetPing();
				if (!vo.b_moveInput) {
					ping = 0.0f;
				}
				SetMoveTarget(vo.v2_groundReference, ping);
			}
		}

		// Both sides at teleport end but at different places: the snapshot's place wins.
		if (pState == CyberBrunoController.PLAYER_STATE.TELEPORTING_END && GetPlayerState() == CyberBrunoController.PLAYER_STATE.TELEPORTING_END && GetGroundReference() != vo.v2_groundReference) {
			SetGroundReference(vo.v2_groundReference);
			SetTransformPosition(vo.v2_position);
		}

		// Taking the owner's stun or damage cancels any local attack and snaps to the owner's
		// position.
		if (pState == CyberBrunoController.PLAYER_STATE.STUN && GetPlayerState() != CyberBrunoController.PLAYER_STATE.STUN) {
			enum_playerState = CyberBrunoController.PLAYER_STATE.STUN;
			enum_currentAction = pAction;
			AttackInAction = false;
			ClearActionsForExecutions();
			ForceOnlinePositions();
		} else if (pState == CyberBrunoController.PLAYER_STATE.RECEIVE_DAMAGE && GetPlayerState() != CyberBrunoController.PLAYER_STATE.RECEIVE_DAMAGE) {
			enum_playerState = CyberBrunoController.PLAYER_STATE.RECEIVE_DAMAGE;
			enum_currentAction = pAction;
			AttackInAction = false;
			ClearActionsForExecutions();
			ForceOnlinePositions();
		}
		// The owner left stun or damage, so this peer takes its state, unless the owner is already
		// teleporting, since the teleport RPC starts that itself.
		if (GetPlayerState() == CyberBrunoController.PLAYER_STATE.STUN && pState != CyberBrunoController.PLAYER_STATE.STUN && pState != CyberBrunoController.PLAYER_STATE.TELEPORTING_START && pState != CyberBrunoController.PLAYER_STATE.TELEPORTING_END) {
			enum_playerState = pState;
		} else if (GetPlayerState() == CyberBrunoController.PLAYER_STATE.RECEIVE_DAMAGE && pState != CyberBrunoController.PLAYER_STATE.RECEIVE_DAMAGE && pState != CyberBrunoController.PLAYER_STATE.TELEPORTING_START && pState != CyberBrunoController.PLAYER_STATE.TELEPORTING_END) {
			enum_playerState = pState;
		}

		if (!AttackInAction && GetPlayerState() != CyberBrunoController.PLAYER_STATE.TELEPORTING_START && GetPlayerState() != CyberBrunoController.PLAYER_STATE.TELEPORTING_END) {
			ForceOrientation(vo.b_right);
		}

		// Only a definite 1 or 0 changes a light; -1 leaves it in whatever fade state it is in.
		if (energyPoint_lightLeft != null) {
			if (vo.i_leftPointOn == 1 && energyPoint_lightLeft.GetState() != EnergyPoint.CURRENT_STATE.ON) {
				energyPoint_lightLeft.SetState(EnergyPoint.CURRENT_STATE.ON);
			} else if (vo.i_leftPointOn == 0 && energyPoint_lightLeft.GetState() != EnergyPoint.CURRENT_STATE.OFF) {
				energyPoint_lightLeft.SetState(EnergyPoint.CURRENT_STATE.OFF);
			}
		}
		if (energyPoint_lightRight != null) {
			if (vo.i_rightPointOn == 1 && energyPoint_lightRight.GetState() != EnergyPoint.CURRENT_STATE.ON) {
				energyPoint_lightRight.SetState(EnergyPoint.CURRENT_STATE.ON);
			} else if (vo.i_rightPointOn == 0 && energyPoint_lightRight.GetState() != EnergyPoint.CURRENT_STATE.OFF) {
				energyPoint_lightRight.SetState(EnergyPoint.CURRENT_STATE.OFF);
			}
		}
		if (energyPoint_topNeon != null) {
			if (vo.i_centerPointOn == 1 && energyPoint_topNeon.GetState() != EnergyPoint.CURRENT_STATE.ON) {
				energyPoint_topNeon.SetState(EnergyPoint.CURRENT_STATE.ON);
			} else if (vo.i_centerPointOn == 0 && energyPoint_topNeon.GetState() != EnergyPoint.CURRENT_STATE.OFF) {
				energyPoint_topNeon.SetState(EnergyPoint.CURRENT_STATE.OFF);
			}
		}

		CurrentLife = vo.f_currentLife;
		i_stunCount = vo.i_stunCount;
		// Recovery timers only move up, so a late snapshot can't cut a local stun or flinch short.
		if (vo.f_currentTimeToRecoveryFromStun > f_currentTimeToRecoveryFromStun) {
			f_currentTimeToRecoveryFromStun = vo.f_currentTimeToRecoveryFromStun;
		}
		if (vo.f_currentTimeToRecoveryFromDamage > f_currentTimeToRecoveryFromDamage) {
			f_currentTimeToRecoveryFromDamage = vo.f_currentTimeToRecoveryFromDamage;
		}
		f_currentTimeToAuthorizeChargeAttack = vo.f_currentTimeToAuthorizeChargeAttack;
		f_currentTimeToAuthorizeWaveAttack = vo.f_currentTimeToAuthorizeWaveAttack;
		f_currentTimeToAuthorizeCommonAttack = vo.f_currentTimeToAuthorizeCommonAttack;
		f_currentTimeToAuthorizeInvertControlsAttack = vo.f_currentTimeToAuthorizeInvertControlsAttack;
		InWalkBack = vo.b_walkBack;
	}

	/// <summary>
	/// Starts a teleport and returns true, but only for teleport actions and not while stunned,
	/// hurt or in DEAD_TIME. It clears recovery timers, burst gaps and any attack, enters
	/// TELEPORTING_START and stores the destination, side and target for AnimationCompleted.
	/// </summary>
	bool Teleporting(ACTION_TYPE teleportingType, PlayerController controllerTarget, Vector2 target, bool side) {
		if (teleportingType != ACTION_TYPE.TELEPORTING_ESCAPE && 
		    teleportingType != ACTION_TYPE.TELEPORTING_SHOT && 
		    teleportingType != ACTION_TYPE.TELEPORTING_WAVE && 
		    teleportingType != ACTION_TYPE.TELEPORTING_CHARGE && 
		    teleportingType != ACTION_TYPE.TELEPORTING_DEAD &&
		    teleportingType != ACTION_TYPE.TELEPORTING_INVERT_CONTROLS || 
		    (GetPlayerState() == PLAYER_STATE.STUN || GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE || GetPlayerState() == PLAYER_STATE.DEAD_TIME)) {
			return false;
		}
		
		f_currentTimeToRecoveryFromDamage = 0.0f;
		f_currentTimeToRecoveryFromStun = 0.0f;
		f_currentTimeBetweenWaves = 0.0f;
		f_currentTimeBetweenNormalShots = 0.0f;
		AttackInAction = false;
		enum_playerState = PLAYER_STATE.TELEPORTING_START;
		
		enum_currentAction = teleportingType;
		v2_teleportingTarget = target;
		b_teleportingSide = side;
		controller_teleportingTarget = controllerTarget;

		return true;
	}

	/// <summary>
	/// Starts from the target's ground position, or the given point without a target, and adds the
	/// attack or escape distance toward the chosen side. For example target x 200, attack distance
	/// 60, left side: 140.
	/// </summary>
	Vector2 CalculateTeleportingPoint(PlayerController controllerTarget, Vector2 defaultPosition, bool rightSide, bool attack) {
		Vector2 position = defaultPosition;

		if (controllerTarget != null) {
			position = controllerTarget.GetGroundReference();
		}

		CyberBrunoSetup setup = GetCurrentSetup();
		if (setup == null) {
			return position;
		}

		float dist = setup.f_escapeTeleportingDistance;
		if (attack) {
			dist = setup.f_attackTeleportingDistance;
		}

		if (!rightSide) {
			dist = -dist;
		}
		
		position.x += dist;

		return position;
	}

	public override void MasterChange(PhotonPlayer newMasterClient) {
		if (PhotonNetwork.player.ID == newMasterClient.ID && !GetPlayerIsOwner()) {
			return;
		}
	}
	
	protected override void ChangeOwner() {
		if (!GetPlayerIsOwner()) {
			return;
		}
	}
	
	/// <summary>
	/// Passes the Photon view to the first non-null other player; only the online owner can do
	/// this.
	/// </summary>
	public override void TransferOwnership() {
		if (!GameState.isOnline || GetPhotonView() == null || !GetPlayerIsOwner()) {
			return;
		}

		PhotonPlayer[] otherPlayers = PhotonNetwork.otherPlayers;
		if (otherPlayers == null) {
			return;
		}
		
		PhotonPlayer targetPlayer = null;
		foreach (PhotonPlayer player in otherPlayers) {
			if (player != null) {
				targetPlayer = player;
				break;
			}
		}
		
		if (targetPlayer != null) {
			GetPhotonView().TransferOwnership(targetPlayer);
		}
	}
	
	public void RPCSendCyberBrunoTurnOn() {
		if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}

		// Sent to Others, since the sender has already turned the battle on.
		GetPhotonView().RPC("RPCCyberBrunoTurnOn", PhotonTargets.Others, null);
	}

	[PunRPC]
	public void RPCCyberBrunoTurnOn() {
		b_turnOn = true;
	}

	public void RPCSendCyberBrunoDeath() {
		if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}

		// Sent to Others, since the sender has already run DeadStart.
		GetPhotonView().RPC("RPCCyberBrunoDeath", PhotonTargets.Others, null);
	}

	[PunRPC]
	public void RPCCyberBrunoDeath() {
		DeadStart();
	}

	/// <summary>
	/// Offline it teleports at once. Online only the owner sends, through AllViaServer, so the
	/// owner also runs the teleport when the RPC comes back, in the same order as everyone else.
	/// The target is sent as its view ID, -1 for none.
	/// </summary>
	public void RPCSendCyberBrunoTeleporting(ACTION_TYPE teleportingType, PlayerController controllerTarget, Vector2 target, bool side, int neonIndex = -1, int wavesCount = -1) {
		if (DeadActionStartCalled || DeadActionFinishCalled || enum_currentAction == ACTION_TYPE.TELEPORTING_DEAD) {
			return;
		}

		if (!GameState.isOnline) {
			Teleporting(teleportingType, controllerTarget, target, side);
			return;
		}

		if (GetPhotonView() == null || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}

		int targetID = -1;
		if (controllerTarget != null && controllerTarget.GetPhotonView() != null) {
			targetID = controllerTarget.GetPhotonView().viewID;
		}
		GetPhotonView().RPC("RPCCyberBrunoTeleporting", PhotonTargets.AllViaServer, (int)teleportingType, targetID, target, side, neonIndex, wavesCount);
	}

	[PunRPC]
	public void RPCCyberBrunoTeleporting(int teleportingType, int controllerTargetId, Vector2 target, bool side, int neonIndex, int wavesCount) {
		if (DeadActionStartCalled || DeadActionFinishCalled || enum_currentAction == ACTION_TYPE.TELEPORTING_DEAD) {
			return;
		}

		if (GetStageController() == null) {
			return;
		}

		PlayerController targetController = null;
		if (controllerTargetId >= 0) {
			targetController = GetStageController().GetControllerByViewID(controllerTargetId);
		}

		if (GetPlayerState() == PLAYER_STATE.TELEPORTING_START || GetPlayerState() == PLAYER_STATE.TELEPORTING_END) {
			if (enum_currentAction == ACTION_TYPE.TELEPORTING_DEAD) {
				return;
			}
		}

		if (neonIndex >= 0) {
			switch (neonIndex) {
				case 0:
					energyPoint_currentPoint = energyPoint_lightLeft;
					break;
				case 1:
					energyPoint_currentPoint = energyPoint_lightRight;
					break;
				case 2:
					energyPoint_currentPoint = energyPoint_topNeon;
					break;
			}
		}

		if (wavesCount > 0) {
			i_wavesToShot = wavesCount;
		}

		Teleporting((ACTION_TYPE)teleportingType, targetController, target, side);
	}

	/// <summary>
	/// Offline it attacks at once. Online the owner sends the ground and transform positions and
	/// burst counts, so every peer fires from the same place with the same count.
	/// </summary>
	public void RPCSendCyberBrunoMakeAttack(ACTION_TYPE attack, Vector2 groundPosition, Vector2 transPosition, bool side, int simpleShotsCount = -1, int wavesCount = -1) {
		if (DeadActionStartCalled || DeadActionFinishCalled || enum_currentAction == ACTION_TYPE.TELEPORTING_DEAD) {
			return;
		}

		if (!GameState.isOnline) {
			MakeAttack(attack, side);
			return;
		}

		if (GetPhotonView() == null || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}

		GetPhotonView().RPC("RPCCyberBrunoMakeAttack", PhotonTargets.AllViaServer, (int)attack, groundPosition, transPosition, side, simpleShotsCount, wavesCount);
	}

	[PunRPC]
	public void RPCCyberBrunoMakeAttack(int attack, Vector2 groundPosition, Vector2 transPosition, bool side, int simpleShotsCount, int wavesCount) {
		if (DeadActionStartCalled || DeadActionFinishCalled || enum_currentAction == ACTION_TYPE.TELEPORTING_DEAD) {
			return;
		}

		if (GetStageController() == null) {
			return;
		}
		
		if (wavesCount > 0) {
			i_wavesToShot = wavesCount;
		}
		
		if (simpleShotsCount > 0) {
			i_energyBallsToShot = simpleShotsCount;
		}
		
		SetGroundReference(groundPosition);
		SetTransformPosition(transPosition);
		
		MakeAttack((ACTION_TYPE)attack, side);
	}

	/// <summary>
	/// Ends a stun: lights come back, timers and stun count clear, the charge loop stops, and the
	/// boss escapes by teleport toward the dead spot. IDLE is set first because Teleporting refuses
	/// STUN. Online the owner sends it to everyone, itself included.
	/// </summary>
	public void RPCSendCyberBrunoOutOfStun() {
		if (DeadActionStartCalled || DeadActionFinishCalled || enum_currentAction == ACTION_TYPE.TELEPORTING_DEAD) {
			return;
		}

		if (!GameState.isOnline) {
			ShowAllEnergyPoints();

			f_currentTimeToRecoveryFromDamage = 0.0f;
			f_currentTimeToRecoveryFromStun = 0.0f;

			Vector2 alternativePosi = GetGroundReference();
			if (go_deadSpot != null) {
				alternativePosi = go_deadSpot.transform.position;
			}
			enum_playerState = PLAYER_STATE.IDLE;
			enum_currentAction = ACTION_TYPE.NONE;
			StopAudio(1);
			i_stunCount = 0;
			Teleporting(ACTION_TYPE.TELEPORTING_ESCAPE, null, alternativePosi, OrientationIsRight);
			return;
		}

		if (GetPhotonView() == null || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}

		GetPhotonView().RPC("RPCCyberBrunoOutOfStun", PhotonTargets.AllViaServer, null);
	}

	[PunRPC]
	public void RPCCyberBrunoOutOfStun() {
		if (DeadActionStartCalled || DeadActionFinishCalled || enum_currentAction == ACTION_TYPE.TELEPORTING_DEAD) {
			return;
		}

		ShowAllEnergyPoints();

		f_currentTimeToRecoveryFromDamage = 0.0f;
		f_currentTimeToRecoveryFromStun = 0.0f;

		Vector2 alternativePosi = GetGroundReference();
		if (go_deadSpot != null) {
			alternativePosi = go_deadSpot.transform.position;
		}
		enum_playerState = PLAYER_STATE.IDLE;
		enum_currentAction = ACTION_TYPE.NONE;
		StopAudio(1);
		i_stunCount = 0;
		Teleporting(ACTION_TYPE.TELEPORTING_ESCAPE, null, alternativePosi, OrientationIsRight);
	}

	/// <summary>
	/// Relays a hit to other peers with the resulting life and stun, the hitter's view ID and the
	/// attack configuration. With a hitter it is sent only when the hitter is owned here; with
	/// none, when the boss is an enemy or is owned here.
	/// </summary>
	public void RPCSendCyberBrunoReceiveHit(PlayerController badPlayer, AttackInfo receiveHit, Vector3 damageOrigin, float life, float stun, bool forceHitSuccess, bool stunHit, Vector2 hitSparkPosi) {
		if (DeadActionStartCalled || DeadActionFinishCalled || enum_currentAction == ACTION_TYPE.TELEPORTING_DEAD) {
			return;
		}

		if (GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null) {
			return;
		}

		AttackConfigurations config = receiveHit.GetAttackConfigurations();
		
		bool badPlayerCondition = PlayerIsEnemy() || (!PlayerIsEnemy() && GetPlayerIsOwner());
		int badPlayerId = -1;
		if (badPlayer != null) {
			badPlayerCondition = badPlayer.GetPlayerIsOwner();
			if (badPlayer.GetPhotonView() != null) {
				badPlayerId = badPlayer.GetPhotonView().viewID;
			}
		}
		if (badPlayerCondition) {
			GetPhotonView().RPC("RPCCyberBrunorReceiveHit", PhotonTargets.Others, GetGroundReference(), transform.position, life, stun, badPlayerId, damageOrigin, OrientationIsRight, forceHitSuccess, stunHit, config, hitSparkPosi);
		}
	}

	/// <summary>
	/// Replays a relayed hit. Life is only lowered, never raised, and the single configuration is
	/// wrapped in a new AttackInfo. A stun hit sets b_forceStun. ReceiveHit runs with blockRPC true
	/// so it sends nothing back, then a spark is shown at the sent position and the hitter gets a
	/// silent hit confirmation and its own confirm sound.
	/// </summary>
	[PunRPC]
	public void RPCCyberBrunorReceiveHit(Vector2 myGroundPosition, Vector3 myTransformPosition, float currentLife, float currentStun, int badPlayerId, Vector3 damageOrigin, bool myOrientation, bool forceHitSuccess, bool stunHit, AttackConfigurations config, Vector2 hitSparkPosi) {
		if (DeadActionStartCalled || DeadActionFinishCalled || enum_currentAction == ACTION_TYPE.TELEPORTING_DEAD) {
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
		
		AttackInfo info = new AttackInfo();
		info.list_configurations = new List<AttackConfigurations>();
		info.list_configurations.Add(config);
		
		if (stunHit) {
			b_forceStun = true;
		}
		ReceiveHit(null, null, badPlayer, info, damageOrigin, forceHitSuccess, true);

		ShowHitSparkFake(hitSparkPosi, badPlayer, info);

		if (badPlayer != null) {
			badPlayer.ConfirmHit(null, null, this, false);
			badPlayer.PlayConfirmHitSound(info);
		}
	}
	#endregion
}
