/*
 * Runs a boss that fights the players, either as the master instance or as a ghost copy, through a
 * per-frame state machine in LateUpdate. Each frame it adjusts colliders, then handles life,
 * attack choice, movement and animation, in that order. State is held in three enums (player
 * state, action, spot) and a set of countdown timers, and animation clip completions and frame
 * events drive most state changes. The owning client makes the decisions (attacks, searches, tiger
 * runs) and broadcasts them through Photon RPCs, while other clients replay its movement from
 * EspirroVO snapshots through a dummy input. Difficulty and remaining life pick one of twelve
 * EspirroSetup assets, which supply the speeds, timers and chances.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One component serves both the master boss and each ghost; with b_isGhost set, the IsGhost checks
/// below skip damage, waves and cloning and route stun endings to KillCloneGhost.
/// </summary>
public class EspirroController : PlayerController {
	//--------------------------------
	// Variables
	//--------------------------------
	#region Public Variables
	//Public
	[Header("BOSS BATTLE START!")]
	public bool b_turnOn = false;
	
	/// <summary>
	/// Each difficulty has one BossLife, which gives life and thresholds per player count, and
	/// three setups that GetCurrentSetup maps to LIFE_LEVEL HIGH, MID and LOW.
	/// </summary>
	[Header("Boss Setup Easy")]
	public BossLife bossLife_easy;
	public EspirroSetup setup_easyBasic;
	public EspirroSetup setup_easyFirstRange;
	public EspirroSetup setup_easySecondRange;

	[Header("Boss Setup Normal")]
	public BossLife bossLife_normal;
	public EspirroSetup setup_normalBasic;
	public EspirroSetup setup_normalFirstRange;
	public EspirroSetup setup_normalSecondRange;
	
	[Header("Boss Setup Hard")]
	public BossLife bossLife_hard;
	public EspirroSetup setup_hardBasic;
	public EspirroSetup setup_hardFirstRange;
	public EspirroSetup setup_hardSecondRange;
	
	[Header("Boss Setup Elite")]
	public BossLife bossLife_elite;
	public EspirroSetup setup_eliteBasic;
	public EspirroSetup setup_eliteFirstRange;
	public EspirroSetup setup_eliteSecondRange;
	
	/// <summary>
	/// AttackProcessor tests player ground points against the punch, fire and throw boxes and tests
	/// aabb_areaAttack for the area attack; aabb_areaTigers must contain the boss itself before a
	/// tiger run is sent.
	/// </summary>
	[Header("Attack Margin")]
	public GenericAABB aabb_areaPunch;
	public GenericAABB aabb_areaFire;
	public GenericAABB aabb_areaAttack;
	public GenericAABB aabb_areaTigers;
	public GenericAABB aabb_throwArea;
	
	[Header("Attacks")]
	public AttackInfo attackInfo_areaAttack;
	public AttackInfo attackInfo_punch;
	public AttackInfo attackInfo_fire;
	public AttackInfo attackInfo_blitz;
	public AttackInfo attackInfo_throw;
	
	/// <summary>
	/// A ghost instance has b_isGhost set and uses espirroGhost_myGhost for its own ghost
	/// controller; the master uses espirroGhost_ghost1 and espirroGhost_ghost2 for the two clones
	/// it can spawn.
	/// </summary>
	[Header("Ghost")]
	public bool b_isGhost;
	public EspirroGhostController espirroGhost_myGhost;
	public EspirroGhostController espirroGhost_ghost1;
	public EspirroGhostController espirroGhost_ghost2;

	[Header("References")]
	public GameObject go_center;
	public GameObject go_tigersLimitLeft;
	public GameObject go_tigersLimitRight;
	
	/// <summary>
	/// Boxes 1 and 2 on each side are the attack spots for lane level 1 and lane level 2; when the
	/// boss holds a spot, its x is snapped to the box point plus f_rightMargin or minus
	/// f_leftMargin.
	/// </summary>
	[Header("Spots")]
	public float f_rightMargin;
	public float f_leftMargin;
	public GenericAABB aabb_right1;
	public GenericAABB aabb_right2;
	public GenericAABB aabb_left1;
	public GenericAABB aabb_left2;
	
	[Header("Control")]
	public tk2dSpriteAnimator sprAnim_remoteControl;
	public string str_dropControl;

	[Header("Boss Random Setup")]
	public GameObject go_myContent;
	public GameObject go_deathParticle;
	public string str_hit;
	public EvandrinhoController controller_evandrinho;
	public BossInput input_espirro;
	/// <summary>
	/// Indexed by player position in the stage player list, so tiger i is sent after player i;
	/// indexes past the end are ignored by MakeTigerRun.
	/// </summary>
	public List<TigradaInfinityBlitz> list_tigers = new List<TigradaInfinityBlitz>();
	public GameObject go_cryTarget;
	/// <summary>
	/// Used by DeathMovimentation: the boss moves on y at f_deathVelocity until its ground y
	/// reaches f_deathLimit.
	/// </summary>
	public float f_deathVelocity;
	public float f_deathLimit;
	/// <summary>
	/// Largest vertical gap to the target that InputProcessor tolerates before pressing up or down.
	/// </summary>
	public float f_alignMargin;
	public Wave wave_myWave;
	
	[Header("Wave Setup")]
	public bool b_disableWaves;
	#endregion
	
	#region Private Variables
	//Privado
	private PLAYER_STATE enum_playerState = PLAYER_STATE.IDLE;
	/// <summary>
	/// Together with enum_playerState these form the state machine; every path that changes the
	/// player state also resets or sets the action.
	/// </summary>
	private ACTION_TYPE enum_currentAction = ACTION_TYPE.NONE;
	/// <summary>
	/// Spot progress: GO_TO_* while walking toward a side, IN_SPOT_* once arrived, NONE to make
	/// InputProcessor select a new side.
	/// </summary>
	private ACTION_SPOT enum_currentSpot = ACTION_SPOT.NONE;

	/// <summary>
	/// Decremented by SpecialReceiveHit; reaching zero forces DROP_EVANDRINHO. It is refilled from
	/// i_maxHitsToStun whenever recovery or clone animations end.
	/// </summary>
	private int i_currentHitsToStun = 0;
	private float f_currentTimeToAuthorizeThrowEvandrinho = 0;
	private float f_currentTimeToRecoveryFromStun = 0;
	private float f_currentTimeToRecoveryFromDamage = 0;
	private float f_currentTimeBetweenFireAttacks = 0;
	private float f_currentTimeBetweenPunchAttacks = 0;
	private float f_currentTimeToAling = 0;
	private float f_currentTimeToSearchEvandrinho = 0;
	private float f_currentTimeToChangeSide = 0;

	//Estado
	private float f_firstRangeValue = 0f;
	/// <summary>
	/// Life thresholds from StartBattle for the current player count; LifeProcessor compares
	/// CurrentLife with f_firstRangeValue and this value to choose HIGH, MID or LOW.
	/// </summary>
	private float f_secondRangeValue = 0f;
	
	/// <summary>
	/// Counts up while a search request is pending; after 5 seconds AttackProcessor drops the
	/// pending flag so another request can be sent.
	/// </summary>
	private float f_currentTimeToSendNewStartEvandrinhoSearch = 0f;

	/// <summary>
	/// Set by StartEvandrinhoSearch on the axes where the target lies;
	/// SearchEvandrinhoMovimentation clears each one once the boss passes the target on that axis,
	/// and movement stops when all four are clear.
	/// </summary>
	private bool b_lockedUp = false;
	private bool b_lockedDown = false;
	private bool b_lockedLeft = false;
	private bool b_lockedRight = false;
	private bool b_setAlingTime = false;
	private bool b_callTigersRun = false;
	private bool b_hitInStun = false;
	private bool b_makeStun = false;
	private bool b_firstGhost = false;
	private bool b_secondGhost = false;
	private bool b_laneLevel1 = false;
	private bool b_startBattle = false;
	private bool b_moveInDeath = false;
	private bool b_withEvandrinho = true;
	/// <summary>
	/// True between sending a search request and StartEvandrinhoSearch running; while set,
	/// AttackProcessor does no attack checks.
	/// </summary>
	private bool b_starEvandrinhoSearch = false;
	/// <summary>
	/// Set from an incoming hit RPC and consumed by the next ReceiveHit, which kills this
	/// instance's ghost and resets its stun timer.
	/// </summary>
	private bool b_killGhost = false;
	
	private PlayerController controller_target;
	
	/// <summary>
	/// Vertical walk range; MovimentationProcessor clamps y to it and SetMoveTarget clamps the
	/// online target to it.
	/// </summary>
	private float f_upperLimit = 90;
	private float f_lowerLimit = 5;
	
	/// <summary>
	/// Ground point where the current search run started; blitz begins once the boss is farther
	/// than f_startBlitzMargin from it.
	/// </summary>
	private Vector2 v2_runOrigin = Vector2.zero;
	private Vector2 v2_startPosition = Vector2.zero;
	
	//Online
	private Vector2 v2_targetPositionForOnlineMove = Vector2.zero;
	/// <summary>
	/// Owner's transform and ground positions from the latest snapshot, applied by
	/// ForceOnlinePositions.
	/// </summary>
	private Vector2 v2_ownerPlayerPosition = Vector2.zero;
	private Vector2 v2_ownerPlayerGroundReference = Vector2.zero;
	
	/// <summary>
	/// Dummy-input directions held on a remote client until the online move target is reached on
	/// that axis.
	/// </summary>
	private bool b_upOnlineMoveBlock = false;
	private bool b_downOnlineMoveBlock = false;
	private bool b_leftOnlineMoveBlock = false;
	private bool b_rightOnlineMoveBlock = false;
	
	/// <summary>
	/// Distance on one axis within which an online move counts as done and the axis snaps to its
	/// target.
	/// </summary>
	private float f_onlineMoveStopMargin = 2f;

	/// <summary>
	/// Latest applied snapshot; OnlineFakeInput reads its air and move flags before snapping
	/// positions.
	/// </summary>
	private EspirroVO vo_lastVo = null;
	/// <summary>
	/// Single instance reused by GetEspirroVO; each call overwrites it, so a caller must use the
	/// result before calling again.
	/// </summary>
	private EspirroVO vo_recycleVo = null;
	
	/// <summary>
	/// Count of consecutive snapshots whose ghost flags disagree with local ghost state; at 10,
	/// FillFromEspirroVO spawns or kills that ghost.
	/// </summary>
	private int i_ghost1CheckVo = 0;
	private int i_ghost2CheckVo = 0;
	#endregion
	
	#region Public Enums
	/// <summary>
	/// Boss states; STUN, STUN_FINISH, RECOVERY, CLONE, DROP_EVANDRINHO and the two death states
	/// are left mostly through AnimationCompleted or LifeProcessor timers.
	/// </summary>
	public enum PLAYER_STATE {
		IDLE = 0,
		WALK,
		SEARCH,
		STUN,
		STUN_FINISH,
		RECEIVE_DAMAGE,
		RECOVERY,
		ATTACK,
		DEATH_WALK,
		DEATH_FALLING,
		DROP_EVANDRINHO,
		CLONE
	};
	
	/// <summary>
	/// ATTACK_AREA and ATTACK_AREA_RECOVERY are only allowed without controller_evandrinho held;
	/// punch, fire and throw only with it, and RUN and BLITZ are movement kinds that MakeAttack
	/// refuses.
	/// </summary>
	public enum ACTION_TYPE {
		NONE = 0,
		RUN,
		BLITZ,
		ATTACK_PUNCH,
		ATTACK_FIRE,
		ATTACK_AREA,
		ATTACK_AREA_RECOVERY,
		THROW
	};
	
	public enum ACTION_SPOT {
		NONE = 0,
		GO_TO_RIGHT,
		GO_TO_LEFT,
		IN_SPOT_RIGHT,
		IN_SPOT_LEFT
	};
	#endregion

	//--------------------------------
	// Heranšas e ImplementašŲes
	//--------------------------------
	#region Heranšas
	public override bool GenericHitConfirmation(AttackInfo attackInfo, bool friendlyFire, bool isEnemy, Vector2 otherGroundReference) {
		// Decides whether an attack can hit this boss: the lane test comes first, then team sides,
		// then height and attack-versus-defence rules, each of which can only turn a hit into a
		// miss.
		bool b_return = false;
		// Default lane band, replaced by the attack's own lanes when its configuration enables
		// custom lanes.
		float f_laneLower = PlayerColliderInfo.C_f_contactLowerLane;
		float f_laneUpper = PlayerColliderInfo.C_f_contactUpperLane;
		
		bool b_ignoreDamageForMultiHit = false;
		
		if(attackInfo != null) {
			b_ignoreDamageForMultiHit = attackInfo.GetIgnoreDamageForMultiHit(this);
			
			if (attackInfo.GetAttackConfigurations() != null && attackInfo.GetAttackConfigurations().b_enableCustomLane) {
				f_laneLower = attackInfo.GetAttackConfigurations().f_lowerLane; 
				f_laneUpper = attackInfo.GetAttackConfigurations().f_upperLane; 
			}
		}
		
		bool b_lane = CheckObjectInLane(otherGroundReference, f_laneLower, f_laneUpper);

		// Out of lane, or already hit by this multi-hit attack: miss, whatever the sides are.
		if(!b_lane || b_ignoreDamageForMultiHit) {
			return b_return;
		}
		
		// Hits when friendly fire is on or the two sides differ; two enemies or two non-enemies
		// miss.
		if(friendlyFire || (PlayerIsEnemy() && !isEnemy) || (!PlayerIsEnemy() && isEnemy)) {
			b_return = true;
		}
		
		//Verificašš do AttackConfigurations
		if (attackInfo != null && attackInfo.GetAttackConfigurations() != null) {
			AttackConfigurations attackConfig = attackInfo.GetAttackConfigurations();
			
			//Trata Heigth do Attack Config
			if(attackConfig.b_heightDamage) {
				// Height of the boss above its own ground reference, compared with f_height below.
				float distance = Mathf.Abs(GetTransformPosition().y - GetGroundReference().y);
				
				// A positive or zero f_height limits airborne targets: for example, with f_height
				// 30 a boss 40 above ground misses. A negative f_height needs at least that
				// height: with -20, a boss 10 above ground misses.
				if(attackConfig.f_height >= 0) {
					//Se estiver No Air, Height šĩ Heigth do Attack Config
					if(InAir && distance > attackConfig.f_height) {
						b_return = false;
					}
				} else {
					//Height do Attack Config é negativo
					if(distance < Mathf.Abs(attackConfig.f_height)) {
						b_return = false;
					}
				}
			}
			
			//Trata os Porcentos
			if (AttackInAction && GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations() != null) {
				// While the boss is in its own attack, an incoming attack weaker than that
				// attack's defence misses; for example, i_attack 2 against i_defense 3 misses.
				if(attackConfig.i_attack < GetLastAttackInfo().GetAttackConfigurations().i_defense) {
					b_return = false;
				}
			}
		}

		return b_return;
	}
	
	/// <summary>
	/// Called when an attack by this boss lands; raises CONFIRM_HIT and plays the hit sound of the
	/// attack in use.
	/// </summary>
	public override void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound) {
		//Call Custom Events
		if(CONFIRM_HIT != null){
			CONFIRM_HIT(this, other);
		}
		
		if (GetLastAttackInfo() != null && playSound){
			PlayAudio(GetLastAttackInfo().GetAttackConfigurations().audioS_hit, 0, false);
		}
	}
	
	/// <summary>
	/// Standard hit entry: shows the spark, applies damage by state, and when the hitter is local
	/// forwards the hit to other clients. It never changes state or the hit-to-stun count; those
	/// belong to SpecialReceiveHit.
	/// </summary>
	public override bool ReceiveHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController hitMe, AttackInfo receivedAttackInfo, Vector3 damageOrigin, bool forceHitSuccess = false, bool blockRPC = false) {
		bool b_myHit = (GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE) ? true : false;
		
		if(receivedAttackInfo == null){
			return false;
		}
		
		AttackConfigurations hitConfig = receivedAttackInfo.GetAttackConfigurations();
		
		if(hitConfig == null){
			return false;
		}
		
		//Faísca
		tk2dSprite opponentSprite = null;
		bool opponetIsMine = false;
		
		if(hitMe != null) {
			// The spark only uses the attacker's sprite when the attacker is a
			// NormalPlayerController.
			if(hitMe as NormalPlayerController) {
				NormalPlayerController badPlayer = (NormalPlayerController)hitMe;
				
				if(badPlayer != null && badPlayer.GetPlayerAnimation() != null) {
					opponentSprite = badPlayer.GetPlayerAnimation().GetSprite();
				}
			}
			
			opponetIsMine = hitMe.GetPlayerIsOwner();
		}
		
		Vector2 hitSparkPosi = ShowHitSpark(myCollider, otherCollider, opponentSprite, hitConfig.enum_hitSpark);
		
		//Call Custom Events
		if(RECEIVE_HIT != null){
			RECEIVE_HIT(this, hitMe);
		}
		
		//Cancela golpes deste input
		receivedAttackInfo.AddTargetToCancelHits(this);
		
		float damageMake = 0f;
		
		bool b_reflectGhostHit = false;
		
		// A ghost-kill flag carried by an incoming RPC ends this instance's ghost before damage is
		// worked out, whatever the state.
		if(b_killGhost && espirroGhost_myGhost != null && !espirroGhost_myGhost.GetGhostInDeath()) {
			espirroGhost_myGhost.StartDeath();
			f_currentTimeToRecoveryFromStun = 0f;
		}
		
		//Trata Stun do Espirro e a reduš§ļo de vida do mesmo
		switch(GetPlayerState()) {
			// Damage while stunned uses f_damageFactor, other states use f_damageFactorOutOfStun;
			// for example, 10 damage with factor 1.5 gives 15. Ghosts take no damage: a stunned
			// ghost hit always dies, and an unstunned one dies only when the master setup has
			// b_killGhostInAnyHit.
			case PLAYER_STATE.STUN:
				if(!IsGhost) {
					damageMake = (hitConfig.f_damage * GetCurrentSetup().f_damageFactor) * 1f;
				}else if(espirroGhost_myGhost != null && !espirroGhost_myGhost.GetGhostInDeath()) {
					espirroGhost_myGhost.StartDeath();
					f_currentTimeToRecoveryFromStun = 0f;
					
					b_reflectGhostHit = true;
				}
				PlayReceiveHitSound();
				b_hitInStun = true;
				break;
				
			// Hits during the clone animation deal no damage.
			case PLAYER_STATE.CLONE:
				break;
			default:
				if(!IsGhost) {
					damageMake = (hitConfig.f_damage * GetCurrentSetup().f_damageFactorOutOfStun) * 1f;
				}else if(espirroGhost_myGhost != null && espirroGhost_myGhost.GetMasterController() != null && espirroGhost_myGhost.GetMasterController().GetCurrentSetup() != null) {
					if(espirroGhost_myGhost.GetMasterController().GetCurrentSetup().b_killGhostInAnyHit){
						if(!espirroGhost_myGhost.GetGhostInDeath()) {
							espirroGhost_myGhost.StartDeath();
							f_currentTimeToRecoveryFromStun = 0f;
							b_reflectGhostHit = true;
						}
					}
				}
				break;
		}
		
		// Clear the RPC-carried flag so it acts on one hit only.
		b_killGhost = false;
		
		//So ImplementašŲes para o Dono
		if(GetPlayerIsOwner()) {
			// Only the owner lowers life; other clients take the life value from the RPC or
			// snapshot.
			CurrentLife -= damageMake;
		}
		
		//See ImplementašŲes Online
		if(!blockRPC && opponetIsMine) {
			RPCSendEspirroReceiveHit(hitMe, receivedAttackInfo, damageOrigin, CurrentLife, CurrentStun, forceHitSuccess, b_reflectGhostHit, hitSparkPosi);
		}
		
		return true;
	}
	
	/// <summary>
	/// Hit path that staggers the boss: it faces the damage origin, cancels its attack, plays
	/// str_hit and enters RECEIVE_DAMAGE. Each hit outside RECEIVE_DAMAGE costs one hit-to-stun,
	/// and hits during RECEIVE_DAMAGE are ignored beyond the spark.
	/// </summary>
	public bool SpecialReceiveHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController hitMe, AttackInfo receivedAttackInfo, Vector3 damageOrigin) {
		bool b_myHit = (GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE) ? true : false;
		
		if(receivedAttackInfo == null){
			return false;
		}
		
		AttackConfigurations hitConfig = receivedAttackInfo.GetAttackConfigurations();
		
		if(hitConfig == null){
			return false;
		}
		
		/*ShowHitSpark*/
		tk2dSprite opponentSprite = null;
		if(hitMe != null) {
			if(hitMe as NormalPlayerController) {
				NormalPlayerController badPlayer = (NormalPlayerController)hitMe;
				
				if(badPlayer != null && badPlayer.GetPlayerAnimation() != null) {
					opponentSprite = badPlayer.GetPlayerAnimation().GetSprite();
				}
			}
		}
		
		ShowHitSpark(myCollider, otherCollider, opponentSprite, hitConfig.enum_hitSpark);
		
		//Trata Stun do Espirro e a reduš§ļo de vida do mesmo
		bool b_leftSide = damageOrigin.x - transform.position.x > 0 ? false : true;
		
		//Trata se estį No Stun ou Not.
		if(!b_myHit) {
			OrientationIsRight = !b_leftSide;
			AttackInAction = false;
			
			GetPlayerAnimation().PlayAnimation(str_hit, false);
			
			f_currentTimeToRecoveryFromDamage = GetCurrentSetup().f_timeToRecoveryFromDamage;
			
			// Ghosts lose no life here either.
			if(!IsGhost) {
				CurrentLife -= hitConfig.f_damage * GetCurrentSetup().f_damageFactorOutOfStun;
			}
			
			enum_playerState = PLAYER_STATE.RECEIVE_DAMAGE;
			enum_currentAction = ACTION_TYPE.NONE;
			enum_currentSpot = ACTION_SPOT.NONE;
			
			// For example, with i_maxHitsToStun 3 the third stagger reaches zero and switches to
			// DROP_EVANDRINHO, which replaces the RECEIVE_DAMAGE set just above.
			i_currentHitsToStun--;
			if(i_currentHitsToStun <= 0) {
				i_currentHitsToStun = 0;
				enum_playerState = PLAYER_STATE.DROP_EVANDRINHO;
				enum_currentAction = ACTION_TYPE.NONE;
			}
		}

		return true;
	}
	
	public override void PlayReceiveHitSound() {
		PlayAudio(EspirroAudioBank.BOSS_SFX.RECEIVE_DAMAGE, 0, false);
	}
	#endregion
	
	#region Unity Functions
	/// <summary>
	/// Ghost instances never start the battle by themselves; a ghost only starts when b_turnOn is
	/// set and LateUpdate calls StartBattle.
	/// </summary>
	void Awake() {
		if(b_isGhost) {
			b_startBattle = false;
		}
		
		// Special starts full and stun empty; the start position is stored for Reset.
		CurrentSpecial = GetMaxSpecial();
		CurrentStun = 0f;
		
		SetCurrentSpeed(Vector2.zero);
		v2_startPosition = transform.position;

		//Esconde Faiscas
		if(list_hitSparks != null) {
			// Sparks start hidden and hide themselves again through HitSparkAnimationCompleted
			// after each use.
			foreach(tk2dSpriteAnimator hitSpark in list_hitSparks){
				hitSpark.gameObject.SetActive(false);
				hitSpark.AnimationCompleted += HitSparkAnimationCompleted;
			}
		}
		
		//Eventos
		if(GetPlayerAnimation() != null){
			// Clip completions and frame events drive most state changes, so these handlers must
			// be attached before any animation plays.
			GetPlayerAnimation().ActionAnimationCompleted += AnimationCompleted;
			GetPlayerAnimation().ActionAnimationEventTriggered += AnimationEventTriggered;
		}

		//Coloca Referencia Nas Colisões
		if(list_colliders != null) {
			foreach(EspirroColliderInfo info in list_colliders){
				// Colliders need this back-reference to pass hits to this controller.
				info.SetPlayerController(this);
			}
		}

		//Coloca Orientašŋo Inicial
		if(GetPlayerAnimation() != null) {
			OrientationIsRight = GetPlayerAnimation().GetFirstOrientationIsRight();
		}
	}
	
	/// <summary>
	/// Finds the stage and audio bank when not set in the scene, attaches controller_evandrinho to
	/// the boss, and starts the battle at once if b_turnOn is already set.
	/// </summary>
	void Start() {
		//Get Stage Controller
		if(stageController_stageController == null) {
			stageController_stageController = FindObjectOfType<StageController>();
		}
		
		if(stageController_stageController != null) {
			RegisterShakeCam();
		}
		
		SetGroundReference(transform.position);
		
		if(controller_evandrinho != null) {
			// Parents controller_evandrinho to this transform before the battle; StartBattle later
			// reattaches it through GetEvandrinho, which prefers go_myContent.
			controller_evandrinho.GetEvandrinho(transform);
		}
		
		//Set Audio Bank To Player
		if(audioBank_myBank == null) {
			MasterAudioBank masterAudio = FindObjectOfType<MasterAudioBank>();
			
			if(masterAudio != null) {
				audioBank_myBank = masterAudio.GetAudioBank(enum_bankId);

				if(controller_evandrinho != null) {
					// controller_evandrinho shares the boss audio bank.
					controller_evandrinho.SetAudioBank(audioBank_myBank);
				}
			}
		}
		
		OrientationIsRight = b_initialOrientationIsRight;
		
		AnimationProcessor();
		
		if(b_turnOn) {
			StartBattle();
		}

		if(controller_evandrinho != null) {
			controller_evandrinho.SetEspirroController(this);
		}
		
		// Subscribes to Photon master-client switches.
		PhotonManager.OnMasterClientSwitchedEvent += MasterChange;
	}
	
	/// <summary>
	/// Sets life and thresholds from difficulty and player count, resets the state machine, starts
	/// waves, and on the owner tells other clients to start.
	/// </summary>
	public void StartBattle() {
		b_turnOn = true;
		b_startBattle = true;
		
		// The first side is chosen here; SelectSpot(false) only looks at ghost positions.
		enum_currentSpot = SelectSpot(false);
		
		BossLife currentBossLife = null;

		switch(GameState.currentDifficulty) {
			case GameState.Game_Difficulty.IZZY:
				currentBossLife = bossLife_easy;
				break;
			case GameState.Game_Difficulty.NORMAL:
				currentBossLife = bossLife_normal;
				break;
			case GameState.Game_Difficulty.HARD:
				currentBossLife = bossLife_hard;
				break;
			case GameState.Game_Difficulty.ELITE:
				currentBossLife = bossLife_elite;
				break;
		}
		
		// Values used when nothing else applies: 4 players if no stage controller is found, and
		// 99999 life and thresholds when there is no BossLife for the difficulty or the count is
		// outside 1 to 4. For example, NORMAL with two players reads f_lifeForTwoPlayer from
		// bossLife_normal.
		int i_players = 4;
		float f_lifes = 99999f;
		float f_firstRange = 99999f;
		float f_secondRange = 99999f;
		
		if(currentBossLife != null){
			if(GetStageController() != null) {
				i_players = GetStageController().GetPlayers().Count;
			}
			
			switch(i_players) {
				case 1:
					f_lifes = currentBossLife.f_lifeForOnePlayer;
					f_firstRange = currentBossLife.f_firstRangeForOnePlayer;
					f_secondRange = currentBossLife.f_secondRangeForOnePlayer;
					break;
				case 2:
					f_lifes = currentBossLife.f_lifeForTwoPlayer;
					f_firstRange = currentBossLife.f_firstRangeForTwoPlayer;
					f_secondRange = currentBossLife.f_secondRangeForTwoPlayer;
					break;
				case 3:
					f_lifes = currentBossLife.f_lifeForThreePlayer;
					f_firstRange = currentBossLife.f_firstRangeForThreePlayer;
					f_secondRange = currentBossLife.f_secondRangeForThreePlayer;
					break;
				case 4:
					f_lifes = currentBossLife.f_lifeForFourPlayer;
					f_firstRange = currentBossLife.f_firstRangeForFourPlayer;
					f_secondRange = currentBossLife.f_secondRangeForFourPlayer;
					break;
				default:
					f_lifes = 99999f;
					f_firstRange = 99999f;
					f_secondRange = 99999f;
					break;
			}
		}
		
		CurrentLife = f_lifes;
		
		f_firstRangeValue = f_firstRange;
		f_secondRangeValue = f_secondRange;
		
		// Max life is the starting life, so the life bar starts full.
		f_maxLife = CurrentLife;
		
		// The level must be HIGH before GetCurrentSetup is read below, since the setup depends on
		// the level.
		SetLifeLevel(LIFE_LEVEL.HIGH);
		
		i_currentHitsToStun = GetCurrentSetup().i_maxHitsToStun;
		
		GetEvandrinho();
		
		enum_playerState = PLAYER_STATE.IDLE;
		enum_currentAction = ACTION_TYPE.NONE;
		
		if(wave_myWave != null) {
			wave_myWave.gameObject.SetActive(true);
			// The wave lists come from the HIGH setup, and LifeProcessor replaces them at each
			// level change.
			wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			wave_myWave.StartWave();
		}
		
		//Authoriza o Online
		if(GetPlayerIsOwner()){
			RPCSendEspirroTurnOn();
		}
	}
	
	/// <summary>
	/// Each frame, in order: the battle-start gate, pause and special gates, per-frame flag resets,
	/// then colliders, life, attacks, movement, waves and animation.
	/// </summary>
	void LateUpdate() {
		#region Verificações bŦsicas
		// Before the battle, keep polling b_turnOn; remote clients receive it through
		// RPCEspirroTurnOn and start here.
		if(!b_startBattle) {
			if(b_turnOn) {
				StartBattle();
			}
			return;
		}

		if(GetStopedUpdateProcessor() || (StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction) {
			// While paused offline or during a special, only animation keeps updating; other stops
			// freeze everything.
			if((StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction){
				AnimationProcessor();
			}
			return;
		}
		#endregion
		
		// Per-frame flags are cleared before the processors run; friendly fire is set again each
		// frame that a blitz is in progress.
		ReciveDamageInThisFrame = false;
		HitConfirmation = false;
		
		b_friendlyFire = false;
		
		// A hit-in-stun only counts during the current STUN; any other state clears it.
		if(GetPlayerState() != PLAYER_STATE.STUN) {
			b_hitInStun = false;
		}

		AdjustCollidersAndPivos();
		
		LifeProcessor();
		AttackProcessor();
		MovimentationProcessor();
		
		//Verifica Waves
		if(!b_disableWaves && GetPlayerState() != PLAYER_STATE.DEATH_FALLING && GetPlayerState() != PLAYER_STATE.DEATH_WALK && !DeadActionStartCalled && !DeadActionFinishCalled && GetPlayerIsOwner() && !IsGhost && wave_myWave != null){
			wave_myWave.CallEnemies();
		}
		
		AnimationProcessor();
		
		//Online
		if(PhotonViewIsMine != GetPlayerIsOwner()) {
			ChangeOwner();
		}
		
		PhotonViewIsMine = GetPlayerIsOwner();
	}
	#endregion
	
	#region Processors LateUpdate
	/// <summary>
	/// Runs stun and damage-recovery timers, starts death on the owner, switches life level and
	/// wave lists, and kills ghosts while the master dies.
	/// </summary>
	protected override void LifeProcessor() {
		//Se estiver no Stun, recupera o estado do boss depois de um tempo
		if (GetPlayerState() == PLAYER_STATE.STUN) {
			f_currentTimeToRecoveryFromStun -= GetFrameTime();
			if(f_currentTimeToRecoveryFromStun <= 0) {
				f_currentTimeToRecoveryFromStun = 0;
				
				// A stun that took a hit ends through STUN_FINISH, where AnimationCompleted may
				// answer with the area attack; an untouched stun goes straight to RECOVERY.
				if(b_hitInStun) {
					enum_playerState = PLAYER_STATE.STUN_FINISH;
					enum_currentAction = ACTION_TYPE.NONE;
				}else {
					enum_playerState = PLAYER_STATE.RECOVERY;
					enum_currentAction = ACTION_TYPE.NONE;
				}
			}
		}
		
		//Se esta tomando dano, recupera o estado
		if(GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE) {
			f_currentTimeToRecoveryFromDamage -= GetFrameTime();
			
			if(f_currentTimeToRecoveryFromDamage <= 0) {
				f_currentTimeToRecoveryFromDamage = 0;
				
				enum_playerState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
			}
		}

		//Verifica se morreu e inicia o evento
		if(!IsGhost && CurrentLife <= 0 && GetPlayerIsOwner()) {
			// A death already started is restarted when the state has since moved away from
			// DEATH_WALK, DEATH_FALLING or DROP_EVANDRINHO, for example after an incoming VO.
			if(DeadActionStartCalled && GetPlayerState() != PLAYER_STATE.DEATH_WALK && GetPlayerState() != PLAYER_STATE.DEATH_FALLING && GetPlayerState() != PLAYER_STATE.DROP_EVANDRINHO) {
				DeadActionStartCalled = false;
			}
			
			if(!DeadActionStartCalled) {
				DeadStart();
			}
		}

		//Trata a configurašŋo dos levels de vida
		if(CurrentLife >= f_secondRangeValue && CurrentLife >= f_firstRangeValue) {
			if(GetCurrentLifeLevel() != LIFE_LEVEL.HIGH) {
				SetLifeLevel(LIFE_LEVEL.HIGH);
				
				//Muda Wave
				if(wave_myWave != null) {
					wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
				}
			}
		} else if(CurrentLife < f_firstRangeValue && CurrentLife >= f_secondRangeValue) {
			if(GetCurrentLifeLevel() != LIFE_LEVEL.MID) {
				SetLifeLevel(LIFE_LEVEL.MID);
				
				//Muda Wave
				if(wave_myWave != null) {
					wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
				}
			}
		} else if(CurrentLife < f_secondRangeValue) {
			if(GetCurrentLifeLevel() != LIFE_LEVEL.LOW) {
				SetLifeLevel(LIFE_LEVEL.LOW);
				
				//Muda Wave
				if(wave_myWave != null) {
					wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
				}
			}
		}

		//Mata os Ghost se tiver morrendo o Espirro
		if(enum_playerState == PLAYER_STATE.DEATH_WALK || enum_playerState == PLAYER_STATE.DEATH_FALLING) {
			// Also done in DeadStart; repeating it here each frame of the death states covers a
			// ghost that is still in action.
			if(espirroGhost_ghost1 != null && espirroGhost_ghost1.GetGhostInAction()) {
				espirroGhost_ghost1.StartDeath();
			}
			
			if(espirroGhost_ghost2 != null && espirroGhost_ghost2.GetGhostInAction()) {
				espirroGhost_ghost2.StartDeath();
			}
		}
	}
	
	/// <summary>
	/// Gets input (AI on the owner, replay on others), picks the movement mode from state, moves
	/// the transform, clamps y and sets the facing.
	/// </summary>
	protected override void MovimentationProcessor() {
		Vector3 currentPosition = transform.position;
		
		// Without all four spot boxes the boss does not move at all.
		if(aabb_right1 == null || aabb_right2 == null || aabb_left1 == null || aabb_left2 == null) {
			return;
		}
		
		if(GetPlayerIsOwner()) {
			InputProcessor();
		}else {
			OnlineFakeInput();
		}

		// Death walk comes first; otherwise holding controller_evandrinho allows walking in IDLE
		// or WALK, and without it only the search run moves.
		if(GetPlayerState() == PLAYER_STATE.DEATH_WALK) {
			DeathMovimentation();
		} else if(GetEspirroWithEvandrinho()) {
			if(GetPlayerState() == PLAYER_STATE.IDLE || GetPlayerState() == PLAYER_STATE.WALK) {
				NormalMovimentation();
			} else {
				SetCurrentSpeed(Vector2.zero);
			}
		} else {
			if(GetPlayerState() == PLAYER_STATE.SEARCH) {
				SearchEvandrinhoMovimentation();
			} else {
				SetCurrentSpeed(Vector2.zero);
			}
		}
		
		//Translada player
		transform.Translate(GetCurrentSpeed() * GetFrameTime());
		
		//Limitador Y
		currentPosition = transform.position;
		// For example, with limits 5 and 90 a y of 95 becomes 90; the ground reference follows the
		// clamped position.
		currentPosition.y = Mathf.Clamp(currentPosition.y, f_lowerLimit, f_upperLimit);
		transform.position = currentPosition;
		
		SetGroundReference(transform.position);
		
		//Trata Orientaš§es
		if(GetPlayerState() == PLAYER_STATE.DEATH_WALK || GetPlayerState() == PLAYER_STATE.DEATH_FALLING) {
			return;
		}
		
		// At a spot the boss faces inward (at the left spot it faces right) unless an attack has
		// set its own facing; elsewhere it faces the way it walks.
		if(GetCurrentActionSpot() == ACTION_SPOT.IN_SPOT_LEFT && !AttackInAction) {
			OrientationIsRight = true;
		}else if(GetCurrentActionSpot() == ACTION_SPOT.IN_SPOT_RIGHT && !AttackInAction) {
			OrientationIsRight = false;
		}else {
			//Segue a orientašŋo do movimento
			if(GetPlayerState() == PLAYER_STATE.IDLE || GetPlayerState() == PLAYER_STATE.WALK) {
				if(GetCurrentSpeed().x > 0) {
					OrientationIsRight = true;
				}else if(GetCurrentSpeed().x < 0) {
					OrientationIsRight = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Owner-side AI that writes the dummy input: walks to the chosen side, marks arrival, lines up
	/// vertically with the closest player, snaps x to the spot, and changes side when its side is
	/// blocked for long enough.
	/// </summary>
	private void InputProcessor() {
		if(input_espirro == null)
			return;
		
		if(input_espirro.GetDummyInput() == null)
			return;
		
		if(aabb_right1 == null || aabb_right2 == null || aabb_left1 == null || aabb_left2 == null) 
			return;
		
		// No AI while attacking, without controller_evandrinho, when input is forced, while dying
		// or while cloning.
		if(AttackInAction || !GetEspirroWithEvandrinho() || input_espirro.b_forceInput || GetPlayerState() == PLAYER_STATE.DEATH_FALLING || GetPlayerState() == PLAYER_STATE.DEATH_WALK || GetPlayerState() == PLAYER_STATE.CLONE) {
			return;
		}

		// Clear all dummy buttons; the branches below set only the ones needed this frame.
		input_espirro.ResetAll();

		// Passing beyond the outer edge also counts as inside; see CheckEspirroInSpotArea.
		bool b_checkAABBPosition1Right = CheckEspirroInSpotArea(aabb_right1, GetGroundReference(), ACTION_SPOT.GO_TO_RIGHT);
		bool b_checkAABBPosition2Right = CheckEspirroInSpotArea(aabb_right2, GetGroundReference(), ACTION_SPOT.GO_TO_RIGHT);
		bool b_checkAABBPosition1Left = CheckEspirroInSpotArea(aabb_left1, GetGroundReference(), ACTION_SPOT.GO_TO_LEFT);
		bool b_checkAABBPosition2Left = CheckEspirroInSpotArea(aabb_left2, GetGroundReference(), ACTION_SPOT.GO_TO_LEFT);

		bool b_right = b_checkAABBPosition1Right || b_checkAABBPosition2Right;
		bool b_left = b_checkAABBPosition1Left || b_checkAABBPosition2Left;
		
		// A side is blocked when any standing player is inside either of its boxes.
		bool b_blockLeft = CheckPlayersInAABBArea(aabb_left1.GetAABB()) || CheckPlayersInAABBArea(aabb_left2.GetAABB());																									
		bool b_blockRight = CheckPlayersInAABBArea(aabb_right1.GetAABB()) || CheckPlayersInAABBArea(aabb_right2.GetAABB());																									
																											
		// Arrival needs the box of the current lane: box 1 on lane level 1 and box 2 otherwise.
		if((b_checkAABBPosition1Right && GetLaneLevel1() && GetCurrentActionSpot() == ACTION_SPOT.GO_TO_RIGHT) || 																															
			(b_checkAABBPosition2Right && !GetLaneLevel1() && GetCurrentActionSpot() == ACTION_SPOT.GO_TO_RIGHT) ||
			(b_checkAABBPosition1Left && GetLaneLevel1() && GetCurrentActionSpot() == ACTION_SPOT.GO_TO_LEFT) || 
			(b_checkAABBPosition2Left && !GetLaneLevel1() && GetCurrentActionSpot() == ACTION_SPOT.GO_TO_LEFT)) {
			//Se chegou no lugar pra atacar, ative a flag de estado.
			
			if(GetCurrentActionSpot() == ACTION_SPOT.GO_TO_RIGHT) {
				enum_currentSpot = ACTION_SPOT.IN_SPOT_RIGHT;
			}else {
				enum_currentSpot = ACTION_SPOT.IN_SPOT_LEFT;
			}
			
			// Arrival restarts the side-change, align and throw-authorize timers.
			f_currentTimeToChangeSide = GetCurrentSetup().f_timeToChangeSide;
			
			f_currentTimeToAling = GetCurrentSetup().f_timeToAlign;
			
			f_currentTimeToAuthorizeThrowEvandrinho = GetCurrentSetup().f_timeToAuthorizeThrowEvandrinho;
			
			f_currentTimeToAling = GetCurrentSetup().f_timeToChangeSide;
			b_setAlingTime = false;
		}
		
		//Se estiver em um spot, tente mirar em alguem e ficar o mais proximo dele possivel
		if(GetCurrentActionSpot() == ACTION_SPOT.IN_SPOT_RIGHT || GetCurrentActionSpot() == ACTION_SPOT.IN_SPOT_LEFT) {
			b_callTigersRun = true;
			
			// Stay while the boss is on a side that has no players in its boxes; otherwise count
			// down toward a side change.
			if((b_right && !b_blockRight) || (b_left && !b_blockLeft)) {
				f_currentTimeToAling -= GetFrameTime();
				if(f_currentTimeToAling <= 0) {
					f_currentTimeToAling = 0;
					
					if(controller_target != null) {
						// A target standing in the spot boxes is dropped, and a new closest player
						// is chosen.
						if((b_checkAABBPosition1Right && aabb_right1.GetAABB().CheckPointInsideObject(controller_target.GetGroundReference())) ||
							(b_checkAABBPosition2Right && aabb_right2.GetAABB().CheckPointInsideObject(controller_target.GetGroundReference())) ||
							(b_left && aabb_left1.GetAABB().CheckPointInsideObject(controller_target.GetGroundReference())) ||
							(b_left && aabb_left2.GetAABB().CheckPointInsideObject(controller_target.GetGroundReference()))
							) {
							controller_target = null;
						}
					}
					
					if(controller_target == null && stageController_stageController != null) {
						controller_target = stageController_stageController.GetClosestPlayer(GetGroundReference());
					}
					
					if(controller_target != null) {
						Vector2 v2_alignPosition = controller_target.GetGroundReference() - GetGroundReference();
						float f_alignMargin = Mathf.Abs(v2_alignPosition.y);
						
						// For example, with f_alignMargin 8 and a target 12 units higher, Up is
						// pressed; a 5-unit gap presses nothing.
						if(f_alignMargin > this.f_alignMargin) {
							if(v2_alignPosition.y > 0) {
								input_espirro.GetDummyInput().UpPressed = true;
							}else if(v2_alignPosition.y < 0) {
								input_espirro.GetDummyInput().DownPressed = true;
							}
						}
					}
				}
				
				if(b_right) {
					if(b_checkAABBPosition1Right) {
						// Keep x fixed at the spot edge while only the y alignment moves the boss.
						transform.position = new Vector3(aabb_right1.GetAABB().GetPointInsideObject(GetGroundReference()).x + f_rightMargin, transform.position.y, transform.position.z);
					}else {
						transform.position = new Vector3(aabb_right2.GetAABB().GetPointInsideObject(GetGroundReference()).x + f_rightMargin, transform.position.y, transform.position.z);
					}
				}else if(b_left) {
					if(b_checkAABBPosition1Left) {
						transform.position = new Vector3(aabb_left1.GetAABB().GetPointInsideObject(GetGroundReference()).x - f_leftMargin, transform.position.y, transform.position.z);
					}else {
						transform.position = new Vector3(aabb_left2.GetAABB().GetPointInsideObject(GetGroundReference()).x - f_leftMargin, transform.position.y, transform.position.z);
					}
				}
			}else {
				f_currentTimeToChangeSide -= GetFrameTime();
				if(f_currentTimeToChangeSide <= 0) {
					f_currentTimeToChangeSide = 0;
				}
				
				//Seleciona se deve ir para o Lado Esquerdo ou direito
				if(f_currentTimeToChangeSide <= 0) {
					enum_currentSpot = SelectSpot(true);
				}
			}

		} else if(GetCurrentActionSpot() == ACTION_SPOT.GO_TO_LEFT) {
			// While heading to a side, hold that direction; NormalMovimentation turns it into
			// speed.
			input_espirro.GetDummyInput().LeftPressed = true;		
		} else if(GetCurrentActionSpot() == ACTION_SPOT.GO_TO_RIGHT) {
			input_espirro.GetDummyInput().RightPressed = true;
		} else {
			// With no spot, choose one now; this is how a NONE set elsewhere turns into a new
			// target.
			enum_currentSpot = SelectSpot(false);
		}
	}
	
	/// <summary>
	/// Turns the held dummy directions into walking speed; left wins over right and down wins over
	/// up. For example, with v2_walkingVelocity (60,30) and Left+Up held, the speed is (-60,30).
	/// The state becomes WALK, or IDLE when the speed is zero.
	/// </summary>
	private void NormalMovimentation() {
		float f_velocityX = 0f;

		EspirroSetup currentSetup = GetCurrentSetup();
		
		//Testo X
		f_velocityX = currentSetup.v2_walkingVelocity.x;
		
		if(GetEspirroInput().LeftDown) {
			f_velocityX = -f_velocityX;
		}else if(!GetEspirroInput().RightDown) {
			f_velocityX = 0;
		}
		
		SetCurrentXSpeed(f_velocityX);
		
		//Testo Y
		float f_velocityY = 0f;
		f_velocityY = currentSetup.v2_walkingVelocity.y;
		
		if(GetEspirroInput().DownDown) {
			f_velocityY = -f_velocityY;
		}else if(!GetEspirroInput().UpDown) {
			f_velocityY = 0;
		}

		SetCurrentYSpeed(f_velocityY);
		
		enum_playerState = PLAYER_STATE.WALK;
		
		if(GetCurrentSpeed() == Vector2.zero) {
			enum_playerState = PLAYER_STATE.IDLE;
		}
	}
	
	/// <summary>
	/// Runs from the cry target (or the ground point) toward controller_evandrinho at running
	/// speed, switches to blitz after running far enough, and stops when every axis lock has been
	/// passed.
	/// </summary>
	private void SearchEvandrinhoMovimentation() {
		if(controller_evandrinho == null){
			return;
		}
		
		EspirroSetup currentSetup = GetCurrentSetup();
		
		Vector2 v2_pointA = controller_evandrinho.GetGroundReference();
		Vector2 v2_pointB = GetGroundReference();
		
		if(go_cryTarget != null) {
			v2_pointB = go_cryTarget.transform.position;
		}

		float f_velocity = currentSetup.f_runningVelocity;
		
		if(GetCurrentAction() == ACTION_TYPE.BLITZ) {
			// Blitz makes the run itself an attack, using attackInfo_blitz and friendly fire for
			// this frame.
			attackInfo_currentAttack = attackInfo_blitz;
			
			f_velocity = currentSetup.f_blitzVelocity;
			b_friendlyFire = true;
		}
		
		Vector3 v3_speed = (Vector3)((v2_pointA - v2_pointB).normalized.normalized * f_velocity);
		
		SetCurrentSpeed(v3_speed);
		
		enum_playerState = PLAYER_STATE.SEARCH;
		enum_currentAction = ACTION_TYPE.RUN;
		
		//Ativa Blitz
		if((v2_runOrigin - v2_pointB).magnitude > currentSetup.f_startBlitzMargin) {
			enum_currentAction = ACTION_TYPE.BLITZ;
		}
		
		//Check If Passed In Evandrinho
		if(v2_pointB.x <= v2_pointA.x) {
			b_lockedLeft = false;
		}
		
		if(v2_pointB.x >= v2_pointA.x) {
			b_lockedRight = false;
		}
		
		if(v2_pointB.y <= v2_pointA.y) {
			b_lockedDown = false;
		}
		
		if(v2_pointB.y >= v2_pointA.y) {
			b_lockedUp = false;
		}
		
		bool b_canMove = (b_lockedLeft || b_lockedRight || b_lockedUp || b_lockedDown);
		
		// All locks clear: stop, and enter STUN (with the setup's recovery time) if the throw or
		// drop chose it, else RECOVERY. b_makeStun is consumed here.
		if(!b_canMove) {
			SetCurrentSpeed(Vector2.zero);
			
			if(b_makeStun) {
				enum_playerState = PLAYER_STATE.STUN;
				enum_currentAction = ACTION_TYPE.NONE;

				f_currentTimeToRecoveryFromStun = currentSetup.f_timeToRecoveryFromStun;
			}else{
				enum_playerState = PLAYER_STATE.RECOVERY;
				enum_currentAction = ACTION_TYPE.NONE;
			}
			
			b_makeStun = false;
		}
	}
	
	/// <summary>
	/// While below f_deathLimit the boss moves on y at f_deathVelocity only while the animation has
	/// enabled it; at the limit it stops and enters DEATH_FALLING, whose clip end calls DeadFinish.
	/// </summary>
	private void DeathMovimentation() {
		if(GetGroundReference().y < f_deathLimit) {
			if(b_moveInDeath) {
				SetCurrentXSpeed(0);
				SetCurrentYSpeed(f_deathVelocity);
			}else {
				SetCurrentXSpeed(0);
				SetCurrentYSpeed(0);
			}
		}else {
			SetCurrentSpeed(Vector2.zero);
			
			enum_playerState = PLAYER_STATE.DEATH_FALLING;
		}
	}
	
	/// <summary>
	/// Picks a side from the positions of the other instances: the master counts its active ghosts,
	/// and a ghost counts its master and the other ghost. It also sets b_laneLevel1 so that two
	/// bosses on one side use different lanes.
	/// </summary>
	private ACTION_SPOT SelectSpot(bool invertSide) {
		ACTION_SPOT ret = ACTION_SPOT.NONE;

		//Verifica distancia percorrida e decisŋo prevista do boss
		int i_right = 0;
		int i_left = 0;

		EspirroController myGhost1 = null;
		EspirroController myGhost2 = null;
		
		if(!IsGhost) {
			if(espirroGhost_ghost1 != null && b_firstGhost) {
				myGhost1 = espirroGhost_ghost1.GetMyController();
			}
			
			if(espirroGhost_ghost2 != null && b_secondGhost) {
				myGhost2 = espirroGhost_ghost2.GetMyController();
			}
		}else {
			if(espirroGhost_myGhost != null) {
				myGhost1 = espirroGhost_myGhost.GetMasterController();

				if(espirroGhost_myGhost.GetOtherGhostController() != null && espirroGhost_myGhost.GetOtherGhostController().gameObject.activeSelf) {
					myGhost2 = espirroGhost_myGhost.GetOtherGhostController();
				}
			}
		}

		//Verifica spots
		ACTION_SPOT spot1 = ACTION_SPOT.NONE;
		ACTION_SPOT spot2 = ACTION_SPOT.NONE;
		
		if(myGhost1 != null) {
			spot1 = myGhost1.GetCurrentActionSpot();
		}
		
		// Any GO_TO or IN_SPOT on the right counts for the right, and any other non-NONE spot for
		// the left.
		if(spot1 != ACTION_SPOT.NONE) {
			if(spot1 == ACTION_SPOT.GO_TO_RIGHT || spot1 == ACTION_SPOT.IN_SPOT_RIGHT) {
				i_right++;
			}else {
				i_left++;
			}
		}
		
		if(myGhost2 != null) {
			spot2 = myGhost2.GetCurrentActionSpot();
		}
		
		if(spot2 != ACTION_SPOT.NONE) {
			if(spot2 == ACTION_SPOT.GO_TO_RIGHT || spot2 == ACTION_SPOT.IN_SPOT_RIGHT) {
				i_right++;
			}else {
				i_left++;
			}
		}
		
		//Sorteia Sides
		if(invertSide) {
			if(GetCurrentActionSpot() == ACTION_SPOT.IN_SPOT_LEFT) {
				if(i_right == 0) {
					ret = ACTION_SPOT.GO_TO_RIGHT;
					b_laneLevel1 = true;
				}else if(i_right == 1) {
					ret = ACTION_SPOT.GO_TO_RIGHT;
					b_laneLevel1 = false;
				}else {
					f_currentTimeToChangeSide = GetCurrentSetup().f_timeToChangeSide;
				}
			}
		} else if(i_left == 0 && i_right == 0) {
			ret = UnityEngine.Random.Range(0f,1f) > 0.5f ? ACTION_SPOT.GO_TO_LEFT : ACTION_SPOT.GO_TO_RIGHT;
			b_laneLevel1 = true;
		} else if(i_left == 0) {
			ret = ACTION_SPOT.GO_TO_LEFT;
			b_laneLevel1 = true;
		} else if(i_right == 0) {
			ret = ACTION_SPOT.GO_TO_RIGHT;
			b_laneLevel1 = true;
		} else {
			// Both sides taken: random side, on the lane opposite to the one already there.
			ret = UnityEngine.Random.Range(0f,1f) > 0.5f ? ACTION_SPOT.GO_TO_LEFT : ACTION_SPOT.GO_TO_RIGHT;
			
			if(ret == ACTION_SPOT.GO_TO_LEFT) {
				if(spot1 == ACTION_SPOT.GO_TO_LEFT || spot1 == ACTION_SPOT.IN_SPOT_LEFT) {
					b_laneLevel1 = !myGhost1.GetLaneLevel1();
				}else if(spot2 == ACTION_SPOT.GO_TO_LEFT || spot2 == ACTION_SPOT.IN_SPOT_LEFT){
					b_laneLevel1 = !myGhost2.GetLaneLevel1();
				}
			}else {
				if(spot1 == ACTION_SPOT.GO_TO_RIGHT || spot1 == ACTION_SPOT.IN_SPOT_RIGHT) {
					b_laneLevel1 = !myGhost1.GetLaneLevel1();
				}else if(spot2 == ACTION_SPOT.GO_TO_RIGHT || spot2 == ACTION_SPOT.IN_SPOT_RIGHT){
					b_laneLevel1 = !myGhost2.GetLaneLevel1();
				}
			}
		}

		return ret;
	}
	
	/// <summary>
	/// True when the point is inside the box or past its outer edge for the given direction; for
	/// example, going right with the box's lower-right x at 500, a point at x 520 counts. IN_SPOT
	/// and NONE directions always give false.
	/// </summary>
	private bool CheckEspirroInSpotArea(GenericAABB aabb, Vector2 point, ACTION_SPOT spotDirection) {
		bool ret = false;
		
		if(aabb == null || spotDirection == ACTION_SPOT.NONE || spotDirection == ACTION_SPOT.IN_SPOT_LEFT || spotDirection == ACTION_SPOT.IN_SPOT_RIGHT) {
			return ret;
		}

		if(aabb.GetAABB() == null) {
			return ret;
		}
		
		ret = aabb.GetAABB().CheckPointInsideObject(point);
		
		if(!ret) {
			if(spotDirection == ACTION_SPOT.GO_TO_RIGHT) {
				if(point.x > aabb.GetAABB().GetLowerRightPoint().x) {
					ret = true;
				}
			}else if(spotDirection == ACTION_SPOT.GO_TO_LEFT) {
				if(point.x < aabb.GetAABB().GetLowerLeftPoint().x) {
					ret = true;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Starts the run toward controller_evandrinho on every client that receives it: it clears the
	/// pending-request flag, locks each axis toward the target, faces the target side and records
	/// the run origin.
	/// </summary>
	private void StartEvandrinhoSearch() {
		b_starEvandrinhoSearch = false;
		f_currentTimeToSendNewStartEvandrinhoSearch = 0;
		
		// A second request during a run is ignored, so the origin and locks of the run in progress
		// stay.
		if(GetPlayerState() == PLAYER_STATE.SEARCH) {
			return ;
		}
		
		Vector2 v2_pointA = controller_evandrinho.GetGroundReference();
		Vector2 v2_pointB = GetGroundReference();
		
		if(go_cryTarget != null) {
			v2_pointB = go_cryTarget.transform.position;
		}
		
		//Lock no Lado do Evandrinho
		if(v2_pointB.x > v2_pointA.x) {
			b_lockedLeft = true;
		}else if(v2_pointB.x < v2_pointA.x) {
			b_lockedRight = true;
		}
		
		if(v2_pointB.y > v2_pointA.y) {
			b_lockedDown = true;
		}else if(v2_pointB.y < v2_pointA.y) {
			b_lockedUp = true;
		}
		
		//Troca Orientašŋo Praa direšŋo
		if(b_lockedLeft) {
			OrientationIsRight = false;
		}
		
		if(b_lockedRight) {
			OrientationIsRight = true;
		}

		//Inicia Movimento
		enum_playerState = PLAYER_STATE.SEARCH;
		enum_currentAction = ACTION_TYPE.RUN;
		
		v2_runOrigin = GetGroundReference();
		controller_target = null;
	}
	
	/// <summary>
	/// Owner-side attack choice. With controller_evandrinho held it scans players for fire, punch
	/// and throw and sends the chosen action; without it, it area-attacks and then requests a
	/// search. While heading to a spot it may also send the tigers.
	/// </summary>
	protected override void AttackProcessor() {
		// Only the owner decides; remote clients act on the RPCs it sends.
		if(GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE || GetPlayerState() == PLAYER_STATE.RECOVERY || GetPlayerState() == PLAYER_STATE.DROP_EVANDRINHO || GetPlayerState() == PLAYER_STATE.DEATH_FALLING || GetPlayerState() == PLAYER_STATE.DEATH_WALK || GetPlayerState() == PLAYER_STATE.CLONE || !GetPlayerIsOwner() || AttackInAction) {
			return;
		}
		
		if(b_starEvandrinhoSearch) {
			f_currentTimeToSendNewStartEvandrinhoSearch += GetFrameTime();
			if(f_currentTimeToSendNewStartEvandrinhoSearch >= 5f) {
				f_currentTimeToSendNewStartEvandrinhoSearch = 0;
				b_starEvandrinhoSearch = false;
			}
		}
		
		if(aabb_right1 == null || aabb_right2 == null || aabb_left1 == null || aabb_left2 == null || b_starEvandrinhoSearch) {
			return;
		}

		//Verifica se o player estį na ārea de attack
		bool b_AttackRight = false;
		bool b_AttackLeft = false;
		
		// The throw depends on being at the spot box of the current lane; the blocking test uses
		// both lanes.
		if(GetLaneLevel1()) {
			b_AttackRight = CheckEspirroInSpotArea(aabb_right1, GetGroundReference(), ACTION_SPOT.GO_TO_RIGHT);
			b_AttackLeft = CheckEspirroInSpotArea(aabb_left1, GetGroundReference(), ACTION_SPOT.GO_TO_LEFT);
		}else {
			b_AttackRight = CheckEspirroInSpotArea(aabb_right2, GetGroundReference(), ACTION_SPOT.GO_TO_RIGHT);
			b_AttackLeft = CheckEspirroInSpotArea(aabb_left2, GetGroundReference(), ACTION_SPOT.GO_TO_LEFT);
		}

		//Verifica se tem alguem na ārea de attack
		bool b_BlockAttackLeft = false;
		bool b_BlockAttackRight = false;
		
		b_BlockAttackLeft = CheckPlayersInAABBArea(aabb_left1.GetAABB()) || CheckPlayersInAABBArea(aabb_left2.GetAABB());
		b_BlockAttackRight = CheckPlayersInAABBArea(aabb_right1.GetAABB()) || CheckPlayersInAABBArea(aabb_right2.GetAABB());
		

		EspirroSetup currentSetup = GetCurrentSetup();
		
		if(GetEspirroWithEvandrinho()) {
			// Cooldowns count down only while holding controller_evandrinho, and stop at zero.
			f_currentTimeToAuthorizeThrowEvandrinho -= GetFrameTime();
			if(f_currentTimeToAuthorizeThrowEvandrinho < 0) {
				f_currentTimeToAuthorizeThrowEvandrinho = 0;
			}

			f_currentTimeBetweenFireAttacks -= GetFrameTime();
			if(f_currentTimeBetweenFireAttacks < 0) {
				f_currentTimeBetweenFireAttacks = 0;
			}
			
			f_currentTimeBetweenPunchAttacks -= GetFrameTime();
			if(f_currentTimeBetweenPunchAttacks < 0) {
				f_currentTimeBetweenPunchAttacks = 0;
			}
			
			List<PlayerController> list_players = null;
			
			if(stageController_stageController != null) {
				list_players = stageController_stageController.GetPlayers();
			}
			
			if(list_players == null) {
				return;
			}
			
			bool b_canOpenFire = false;
			bool b_canOpenPunch = false;
			
			bool b_canCheckThrowAttack = false;
			
			bool nextOrientation = false;
			
			AABBObject AABBArea_attackPunch = null;
			if(aabb_areaPunch != null) {
				AABBArea_attackPunch = aabb_areaPunch.GetAABB();
			}
				
			AABBObject AABBArea_attackFire = null;
			if(aabb_areaFire != null) {
				AABBArea_attackFire = aabb_areaFire.GetAABB();
			}
			
			AABBObject AABBArea_attackThrow = null;
			if(aabb_throwArea != null) {
				AABBArea_attackThrow = aabb_throwArea.GetAABB();
			}
			
			// Fire scan takes the first standing player in the fire box; a player found there in
			// the air selects the punch instead and restarts the fire cooldown.
			if(AABBArea_attackFire != null && f_currentTimeBetweenFireAttacks <= 0) {
				foreach(NormalPlayerController player in list_players) {
					if(player == null) {
						continue;
					}
					
					if( !(player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || 
						player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || 
						player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)) {
						b_canOpenFire = AABBArea_attackFire.CheckPointInsideObject(player.GetGroundReference());
						
						if(b_canOpenFire) {
							if(player.InAir) {
								b_canOpenPunch = true;
								f_currentTimeBetweenFireAttacks = currentSetup.f_timeBetweenFireAttacks;
							}
							
							// Face the player that caused the attack; an equal x keeps the facing
							// chosen so far.
							if(GetGroundReference().x > player.GetGroundReference().x) {
								nextOrientation = false;
							}else if(GetGroundReference().x < player.GetGroundReference().x){
								nextOrientation = true;
							}
							
							break;
						}
					}
				}
			}
			
			if(AABBArea_attackPunch != null && f_currentTimeBetweenPunchAttacks <= 0) {
				foreach(NormalPlayerController player in list_players) {
					if(player == null) {
						continue;
					}
						
					if(!(player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || 
						player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || 
						player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)) {
						b_canOpenPunch = AABBArea_attackPunch.CheckPointInsideObject(player.GetGroundReference());
						
						if(b_canOpenPunch) {
							if(GetGroundReference().x > player.GetGroundReference().x) {
								nextOrientation = false;
							}else if(GetGroundReference().x < player.GetGroundReference().x){
								nextOrientation = true;
							}
						
							break;
						}
					}
				}
			}
			
			// Throw is only checked after its authorize timer runs out and while the boss stands
			// at a spot facing inward (at the left spot facing right, or at the right spot facing
			// left).
			if(f_currentTimeToAuthorizeThrowEvandrinho <= 0) {
				if((b_AttackLeft && OrientationIsRight) || 
					(b_AttackRight && !OrientationIsRight)) {
						
					foreach(NormalPlayerController player in list_players) {
						if(player == null) {
							continue;
						}
						
						if(!(player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || 
							player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || 
							player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)) {
							b_canCheckThrowAttack = AABBArea_attackThrow.CheckPointInsideObject(player.GetGroundReference());
							
							if(b_canCheckThrowAttack) {
								if(GetGroundReference().x > player.GetGroundReference().x) {
									nextOrientation = false;
								}else if(GetGroundReference().x < player.GetGroundReference().x){
									nextOrientation = true;
								}

								break;
							}
						}
					}
				}
			}

			// Priority when several apply: punch, then fire, then throw. Each choice restarts its
			// own cooldown.
			if(b_canOpenPunch || b_canOpenFire || b_canCheckThrowAttack) {
				ACTION_TYPE attackConfig = ACTION_TYPE.THROW;
				
				if(b_canOpenFire) {
					attackConfig = ACTION_TYPE.ATTACK_FIRE;
				}
				
				if(b_canOpenPunch) {
					attackConfig = ACTION_TYPE.ATTACK_PUNCH;
				}
				
				if(attackConfig == ACTION_TYPE.THROW) {
					// For example, with f_stunChance 0.3 about three throws in ten end in stun
					// after the search run.
					b_makeStun = UnityEngine.Random.Range(0f,1f) <= GetCurrentSetup().f_stunChance ? true : false;
					f_currentTimeToAuthorizeThrowEvandrinho = currentSetup.f_timeToAuthorizeThrowEvandrinho;
				} else if(attackConfig == ACTION_TYPE.ATTACK_FIRE) {
					f_currentTimeBetweenFireAttacks = currentSetup.f_timeBetweenFireAttacks;
				} else if(attackConfig == ACTION_TYPE.ATTACK_PUNCH) {
					f_currentTimeBetweenPunchAttacks = currentSetup.f_timeBetweenPunchAttacks;
				}
				
				//Se quem for atacar for o donoo player, chama RPC
				RPCSendEspirroAction(attackConfig, nextOrientation, GetGroundReference(), GetTransformPosition(), b_makeStun);
			}
		} else {
			// While controller_evandrinho cries, the search timer counts down; until it runs out,
			// players near the boss get the area attack, and once it runs out with the boss IDLE a
			// search is requested.
			if(controller_evandrinho.GetPlayerState() == EvandrinhoController.PLAYER_STATE.CRY) {
				f_currentTimeToSearchEvandrinho -= GetFrameTime();
				if(f_currentTimeToSearchEvandrinho <= 0) {
					f_currentTimeToSearchEvandrinho = 0;
				}else if(CheckPlayersInAABBArea(aabb_areaAttack.GetAABB())) {
					RPCSendEspirroAction(ACTION_TYPE.ATTACK_AREA, OrientationIsRight, GetGroundReference(), GetTransformPosition());
				}

				if(GetPlayerState() == PLAYER_STATE.IDLE && f_currentTimeToSearchEvandrinho <= 0) {
					b_starEvandrinhoSearch = true;
					f_currentTimeToSendNewStartEvandrinhoSearch = 0;
					
					RPCSendEspirroStartSearch();
				}
			}
		}
		
		// The tigers are sent once per stay at a spot: b_callTigersRun is set while at a spot and
		// cleared here, while heading to a side inside the tiger box with a player in any spot
		// box.
		if(GetCurrentActionSpot() == ACTION_SPOT.GO_TO_LEFT || GetCurrentActionSpot() == ACTION_SPOT.GO_TO_RIGHT) {
			if(aabb_areaTigers != null && b_callTigersRun) {
				if(!IsGhost && aabb_areaTigers.GetAABB().CheckPointInsideObject(GetGroundReference())) {
					if(b_BlockAttackLeft || b_BlockAttackRight) {
						b_callTigersRun = false;
						
						List<PlayerController> list_players = null;
						
						if(stageController_stageController != null) {
							list_players = stageController_stageController.GetPlayers();
						}
						
						if(list_players != null) {
							// Limits are 500 units each side of the boss unless limit objects are
							// set, and the center is the boss x unless go_center is set.
							float f_leftLimit = GetGroundReference().x - 500f;
							float f_rightLimit = GetGroundReference().x + 500f;
							float f_center = GetGroundReference().x;
							
							if(go_tigersLimitLeft != null) {
								f_leftLimit = go_tigersLimitLeft.transform.position.x;
							}
							
							if(go_tigersLimitRight != null) {
								f_rightLimit = go_tigersLimitRight.transform.position.x; 
							}
							
							if(go_center != null) {
								f_center = go_center.transform.position.x;
							}
							
							// One RPC per player index, so tiger i runs at player i's current
							// ground point.
							for(int i = 0; i < list_players.Count; i++) {
								RPCSendEspirroTigerRun(i, list_players[i].GetGroundReference(), f_center, f_leftLimit, f_rightLimit);
							}
						}
					}
				}
			}
		}
	}
	
	private void MakeTigerRun(int tigerId, Vector2 target, float center, float leftLimit, float rightLimit) {
		if(tigerId < list_tigers.Count && list_tigers[tigerId] != null) {
			list_tigers[tigerId].MakeRun(target, center, leftLimit, rightLimit);
		}
	}
	
	/// <summary>
	/// Forces the sprite to show during specials, skips updates while animation is stopped, and
	/// sorts layers except while falling, whose Falling event moves the sprite to the background.
	/// </summary>
	protected override void AnimationProcessor() {
		if(GetPlayerAnimation() == null) {
			return;
		}

		if(StageController.SpecialInAction) {
			GetPlayerAnimation().ForceSpriteAnimationExibition();
		} 
		
		if(GetStopedAnimationUpdate())
			return;
		
		GetPlayerAnimation().UpdateAnimation();
		
		if(GetPlayerState() != PLAYER_STATE.DEATH_FALLING) {
			GetPlayerAnimation().MakeLayerSorting();
		}
	}
	
	/// <summary>
	/// Clip-end transitions. An attack end returns to IDLE (RECOVERY after the area-recovery
	/// attack), STUN_FINISH leads to the area-recovery attack or RECOVERY, RECOVERY and CLONE may
	/// chain into cloning, a drop leads to IDLE or the death walk, and the fall end finishes death.
	/// </summary>
	protected override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		if(AttackInAction){
			if(enum_currentAction == ACTION_TYPE.ATTACK_AREA_RECOVERY) {
				enum_playerState = PLAYER_STATE.RECOVERY;
				enum_currentAction = ACTION_TYPE.NONE;
			} else if(enum_currentAction == ACTION_TYPE.ATTACK_FIRE) {
				// The fire cooldown restarts at the end of the clip as well as at its start.
				f_currentTimeBetweenFireAttacks = GetCurrentSetup().f_timeBetweenFireAttacks;
				enum_playerState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
			}else {
				enum_playerState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
			}
			
			AttackInAction = false;
		}else if(GetPlayerState() == PLAYER_STATE.STUN_FINISH) {
			if(!IsGhost) {
				// Online the area-recovery attack always plays, whether or not a player is in the
				// box.
				if(CheckPlayersInAABBArea(aabb_areaAttack.GetAABB()) || GameState.isOnline) {
					MakeAttack(ACTION_TYPE.ATTACK_AREA_RECOVERY, OrientationIsRight);
				}else {
					enum_playerState = PLAYER_STATE.RECOVERY;
					enum_currentAction = ACTION_TYPE.NONE;
				}
			}else {
				KillCloneGhost();
			}
		}else if(GetPlayerState() == PLAYER_STATE.RECOVERY) {
			// A clone is due at MID without the first ghost, or at LOW with either ghost missing;
			// ghosts never clone and go to IDLE. The hit-to-stun count is refilled in every
			// branch.
			if(((GetCurrentLifeLevel() == LIFE_LEVEL.MID) && !b_firstGhost) 
				|| ((GetCurrentLifeLevel() == LIFE_LEVEL.LOW) && (!b_secondGhost || !b_firstGhost))) {
				
				if(!IsGhost) {
					enum_playerState = PLAYER_STATE.CLONE;
					enum_currentAction = ACTION_TYPE.NONE;
					i_currentHitsToStun = GetCurrentSetup().i_maxHitsToStun;
				}else {
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					i_currentHitsToStun = GetCurrentSetup().i_maxHitsToStun;
				}
			}else {
				enum_playerState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
				i_currentHitsToStun = GetCurrentSetup().i_maxHitsToStun;
			}
		}else if(GetPlayerState() == PLAYER_STATE.DROP_EVANDRINHO) {
			if(!DeadActionStartCalled) {
				enum_playerState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
			}else {
				// DeadStart uses DROP_EVANDRINHO while controller_evandrinho is held, so death
				// continues here after the drop clip.
				enum_playerState = PLAYER_STATE.DEATH_WALK;
				enum_currentAction = ACTION_TYPE.NONE;
			}
		}else if(GetPlayerState() == PLAYER_STATE.CLONE) {
			// The same test after a clone allows a second one in a row: reaching LOW with no
			// ghosts plays CLONE twice, the Clone event creating ghost1 and then ghost2, before
			// IDLE.
			if(((GetCurrentLifeLevel() == LIFE_LEVEL.MID) && !b_firstGhost) 
				|| ((GetCurrentLifeLevel() == LIFE_LEVEL.LOW) && (!b_secondGhost || !b_firstGhost))) {
		
				if(!IsGhost) {
					enum_playerState = PLAYER_STATE.CLONE;
					enum_currentAction = ACTION_TYPE.NONE;
					i_currentHitsToStun = GetCurrentSetup().i_maxHitsToStun;
				}else {
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.NONE;
					i_currentHitsToStun = GetCurrentSetup().i_maxHitsToStun;
				}
			}else {
				enum_playerState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
				i_currentHitsToStun = GetCurrentSetup().i_maxHitsToStun;
			}
		}else if(GetPlayerState() == PLAYER_STATE.DEATH_FALLING) {
			DeadFinish();
		}
	}
	
	/// <summary>
	/// Runs the named events of an animation frame. Names are split on "||" after removing spaces,
	/// so "ClipFire || CreateEnergyBall" gives ClipFire and CreateEnergyBall, handled in that
	/// order.
	/// </summary>
	protected override void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber) {
		EspirroSetup eeConfig = GetCurrentSetup();
		
		if(eeConfig == null){ 
			return;
		}
		
		tk2dSpriteAnimationFrame currentFrame = clip.GetFrame(frameNumber);
		
		string[] strFrameCommand = new string[1];
		strFrameCommand[0] = "||";

		string[] strFrameEvents = currentFrame.eventInfo.Replace(" ", string.Empty).Split(strFrameCommand, System.StringSplitOptions.None);
		
		foreach(string strEvent in strFrameEvents) {
			//Verifica evento do Player
			if(strEvent == "CreateEnergyBall") {
				tk2dSpriteDefinition sprColCurrent = GetPlayerAnimation().GetSprite().CurrentSprite;
				
				foreach(tk2dSpriteColliderDefinition colDef in sprColCurrent.customColliders) {
					switch(colDef.name){
						case "P_BULLET":
							if(GetLastAttackInfo().GetAttackConfigurations().EnergyBall_bullet != null) {
								EnergyBall bullet = Instantiate(GetLastAttackInfo().GetAttackConfigurations().EnergyBall_bullet) as EnergyBall;
								// Collider origins are authored facing right; facing left mirrors
								// the x offset around the boss.
								Vector3 bulletPosition = transform.position + colDef.origin;
								
								if(!OrientationIsRight) {
									bulletPosition.x = transform.position.x - colDef.origin.x;
								}
								
								bullet.transform.position = bulletPosition;
								
								bullet.Setup(this, GetPlayerAnimation().GetSprite());
								bullet.EnableEnergyBall(false);
							}
							
							break;
					}
				}
			} else if(strEvent == "ThrowEvandrinho") {
				if(controller_evandrinho != null) {
						tk2dSpriteDefinition sprColCurrent = GetPlayerAnimation().GetSprite().CurrentSprite;
						
						foreach(tk2dSpriteColliderDefinition colDef in sprColCurrent.customColliders){
							switch(colDef.name){
								case "P_BULLET":
									Vector3 colPosition = transform.position + colDef.origin;
									
									if(!OrientationIsRight) {
										colPosition.x = transform.position.x - colDef.origin.x;
									}
									
									controller_evandrinho.ThrowEvandrinho(
										colPosition, 
										GetGroundReference(), 
										OrientationIsRight,
										eeConfig.f_noGravityTime,
										eeConfig.f_throwForce,
										eeConfig.f_throwMinForce,
										eeConfig.f_throwDrag
									);
									
									// After the throw the boss no longer holds
									// controller_evandrinho, the search wait starts, and the spot
									// is cleared so a new side is picked once it holds it again.
									b_withEvandrinho = false;
									f_currentTimeToSearchEvandrinho = GetCurrentSetup().f_stayTimeToSearchEvandrinho;
									enum_currentSpot = ACTION_SPOT.NONE;
									
									break;
							}
						}
				}
			} else if(strEvent == "DropEvandrinho") {
					if(controller_evandrinho != null) {
							tk2dSpriteDefinition sprColCurrent = GetPlayerAnimation().GetSprite().CurrentSprite;
							
							foreach(tk2dSpriteColliderDefinition colDef in sprColCurrent.customColliders){
								switch(colDef.name){
									case "P_BULLET":
										Vector3 colPosition = transform.position + colDef.origin;
										
										if(!OrientationIsRight) {
											colPosition.x = transform.position.x - colDef.origin.x;
										}
										
										controller_evandrinho.DropEvandrinho(
											colPosition, 
											GetGroundReference(), 
											!OrientationIsRight
										);
										
										b_withEvandrinho = false;
										f_currentTimeToSearchEvandrinho = GetCurrentSetup().f_stayTimeToSearchEvandrinho;
										
										// Unlike the throw, the stun chance for a drop is rolled
										// here at the frame event.
										b_makeStun = UnityEngine.Random.Range(0f,1f) <= GetCurrentSetup().f_stunChance ? true : false;
										enum_currentSpot = ACTION_SPOT.NONE;
										
										break;
								}
							}
					}
			} else if(strEvent == "GetEvandrinho") {
				GetEvandrinho();
			} else if(strEvent == "Clone") {
				Clone(false, false);
			} else if(strEvent == "Falling") {
				if(GetPlayerAnimation() != null) {
					GetPlayerAnimation().ShowShadow(false);

					EspirroAnimation espirroAnim = (EspirroAnimation)GetPlayerAnimation();
					
					if(espirroAnim != null) {
						espirroAnim.ForceBackGround();
					}
				}
			} else if(strEvent == "StopMoveInDeath") {
				b_moveInDeath = false;
			} else if(strEvent == "MakeMoveInDeath") {
				b_moveInDeath = true;
			} else if(strEvent == "ClipAreaAttack") {
				PlayAudio(EspirroAudioBank.BOSS_SFX.AREA_ATTACK, 0, false);
			} else if(strEvent == "ClipClaw") {
				PlayAudio(EspirroAudioBank.BOSS_SFX.CLAW, 0, false);
			} else if(strEvent == "ClipClone") {
				PlayAudio(EspirroAudioBank.BOSS_SFX.CLONE, 0, false);
			} else if(strEvent == "ClipDeath") {
				PlayAudio(EspirroAudioBank.BOSS_SFX.DEATH, 0, false);
			} else if(strEvent == "ClipCry") {
				PlayAudio(EspirroAudioBank.BOSS_SFX.CRY, 0, false);
			} else if(strEvent == "ClipAffection") {
				PlayAudio(EspirroAudioBank.BOSS_SFX.AFFECTION, 0, false);
			} else if(strEvent == "ClipThrown") {
				PlayAudio(EspirroAudioBank.BOSS_SFX.THROWN, 0, false);
			} else if(strEvent == "ClipFire") {
				PlayAudio(EspirroAudioBank.BOSS_SFX.FIRE, 0, false);
			} else if(strEvent == "ClipClimb") {
				PlayAudio(EspirroAudioBank.BOSS_SFX.CLIMB, 0, false);
			} else if(strEvent == "PlayReceiveHit") {
				PlayReceiveHitSound();
			}
		}
	}
	
	/// <summary>
	/// Starts death once: clears all timers, sets life to 0, drops controller_evandrinho first if
	/// held, drops the control, ends waves, kills enemies and ghosts, raises DEAD_START and tells
	/// other clients.
	/// </summary>
	protected override void DeadStart() {
		if(DeadActionStartCalled) {
			return;
		}
		
		DeadActionStartCalled = true;
		AttackInAction = false;

		f_currentTimeToRecoveryFromDamage = 0;
		f_currentTimeToRecoveryFromStun = 0;
		f_currentTimeBetweenFireAttacks = 0;
		f_currentTimeBetweenPunchAttacks = 0;
		f_currentTimeToAuthorizeThrowEvandrinho = 0;
		f_currentTimeToChangeSide = 0;
		f_currentTimeToSearchEvandrinho = 0;
		f_currentTimeToAling = 0;
		
		CurrentLife = 0;
		
		ClearAllSFX();
		
		// While holding controller_evandrinho, death goes through the drop clip, and
		// AnimationCompleted moves on to DEATH_WALK.
		if(GetEspirroWithEvandrinho()) {
			i_currentHitsToStun = 0;
			enum_playerState = PLAYER_STATE.DROP_EVANDRINHO;
			enum_currentAction = ACTION_TYPE.NONE;
		}else {
			enum_currentAction = ACTION_TYPE.NONE;
			enum_playerState = PLAYER_STATE.DEATH_WALK;
		}
		
		DropControl();
		
		//Destroi as Waves
		if(wave_myWave != null) {
			wave_myWave.FinishWave();
		}
		
		//Mata tudo que for inimigo
		if(stageController_stageController != null) {
			foreach(PlayerController player in stageController_stageController.GetEnemyList()) {
				player.KillPlayer();
			}
		}
		
		//Mata os Ghost
		if(espirroGhost_ghost1 != null && espirroGhost_ghost1.GetGhostInAction()) {
			espirroGhost_ghost1.StartDeath();
		}
		
		if(espirroGhost_ghost2 != null && espirroGhost_ghost2.GetGhostInAction()) {
			espirroGhost_ghost2.StartDeath();
		}
		
		if(DEAD_START != null) {
			DEAD_START(this, GetGroundReference());
		}

		if(GetPlayerIsOwner()) {
			RPCSendEspirroDeath();
		}
	}
	
	/// <summary>
	/// Finishes death once: silences and disables effects, raises DEAD, shows the death particle
	/// and plays the final sound.
	/// </summary>
	protected override void DeadFinish() {
		if(DeadActionFinishCalled) {
			return;
		}
		
		ClearAllSFX();
		EnableAllSFX(false);
		DeadActionFinishCalled = true;
		
		if(DEAD != null) {
			DEAD(this, GetGroundReference());
		}
		
		//Particula de Morte
		if(go_deathParticle != null) {
			// Unparented first, so the particle keeps its world place and is not deactivated with
			// the boss hierarchy.
			go_deathParticle.transform.parent = null;
			go_deathParticle.gameObject.SetActive(true);
		}

		if(controller_evandrinho != null) {
			controller_evandrinho.StopAudio(0);
		}
		
		PlayAudio(EspirroAudioBank.BOSS_SFX.WATER, 0, false);
	}
	
	/// <summary>
	/// Mirrors the throw box and cry target to the facing side, then, only when the animation frame
	/// changes, rebuilds the colliders from the frame's named collider definitions and applies the
	/// frame's position offset.
	/// </summary>
	protected override void AdjustCollidersAndPivos() {
		//Desvira Colliders
		EspirroSetup espirroSetup = GetCurrentSetup();
		
		if(espirroSetup != null && aabb_throwArea != null) {
			if(OrientationIsRight) {
				// For example, facing right with the throw box at local x -40 moves it to 40; it
				// is left alone if already on the right side.
				if(aabb_throwArea.transform.localPosition.x < 0) {
					Vector3 v3_newThrowAreaPosition = aabb_throwArea.transform.localPosition;
					v3_newThrowAreaPosition.x = -1 * v3_newThrowAreaPosition.x;
					aabb_throwArea.transform.localPosition = v3_newThrowAreaPosition;
				}
			} else if(!OrientationIsRight) {
				if(aabb_throwArea.transform.localPosition.x > 0) {
					Vector3 v3_newThrowAreaPosition = aabb_throwArea.transform.localPosition;
					v3_newThrowAreaPosition.x = -1 * v3_newThrowAreaPosition.x;
					aabb_throwArea.transform.localPosition = v3_newThrowAreaPosition;
				}
			}
		}

		if(go_cryTarget != null) {
			if(OrientationIsRight) {
				if(go_cryTarget.transform.localPosition.x < 0) {
					Vector3 v3_newThrowAreaPosition = go_cryTarget.transform.localPosition;
					v3_newThrowAreaPosition.x = -1 * v3_newThrowAreaPosition.x;
					go_cryTarget.transform.localPosition = v3_newThrowAreaPosition;
				}
			} else if(!OrientationIsRight) {
				if(go_cryTarget.transform.localPosition.x > 0) {
					Vector3 v3_newThrowAreaPosition = go_cryTarget.transform.localPosition;
					v3_newThrowAreaPosition.x = -1 * v3_newThrowAreaPosition.x;
					go_cryTarget.transform.localPosition = v3_newThrowAreaPosition;
				}
			}
		}
		
		if(GetPlayerAnimation() == null) {
			return;
		}
		
		if(GetPlayerAnimation().GetSpriteAnimator() == null) {
			return;
		}
		
		tk2dSprite sprPlayer = GetPlayerAnimation().GetSprite();
		tk2dSpriteAnimator sprAnim = GetPlayerAnimation().GetSpriteAnimator();
		
		if(sprAnim.CurrentFrame < 0 || sprAnim.CurrentFrame >= sprAnim.CurrentClip.frames.Length) {
			return;
		}
		
		//Move Player Pela Animašŋo
		if(sprAnimFrame_lastFrame != null && sprAnimFrame_lastFrame == sprAnim.CurrentClip.GetFrame(sprAnim.CurrentFrame)) {
			return;
		}
		
		sprAnimFrame_lastFrame = sprAnim.CurrentClip.GetFrame(sprAnim.CurrentFrame);
		
		//Desliga Colliders Default
		foreach(EspirroColliderInfo info in list_colliders){
			info.DisableCollider();
		}
		
		//Desligas Hits Caso tenha Attack
		if(AttackInAction && GetLastAttackInfo() != null){
			// Attacks with b_blinkDamage turn off the boss's hit colliders while they run.
			if(GetLastAttackInfo().GetAttackConfigurations().b_blinkDamage) {
				foreach(EspirroColliderInfo receiveColliderDisable in list_colliders) {
					if(receiveColliderDisable.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT) {
						receiveColliderDisable.gameObject.SetActive(false);
					}
				}
			}
		}
		
		//Escala do Player pra manter os collider de acordo com escala de inimigo
		Vector3 v3_localScale = GetPlayerAnimation().ScaleFactor;
		bool b_currentFlipHorizontal = GetPlayerAnimation().GetFirstOrientationIsRight();
		
		//Set colliders
		foreach(tk2dSpriteColliderDefinition playerColDef in sprPlayer.CurrentSprite.customColliders) {
			//Verifica os 2 colliders possiveis do player
			switch(playerColDef.name){
				//Verifica Se existe Collider de Corpo
				case "C_BODY":
					// Each named definition takes the first free collider of the matching type;
					// body colliders are split by b_evandrinho so each body shape gets its own
					// collider.
					foreach(EspirroColliderInfo bodyCollider in list_colliders) {
						if(bodyCollider == null){
							continue;
						}
						
						if(!bodyCollider.GetColliderInUse() && bodyCollider.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.BODY && !bodyCollider.b_evandrinho){
							bodyCollider.ConfigureCollider(playerColDef, v3_localScale, OrientationIsRight, b_currentFlipHorizontal);
							break;
						}
					}
					break;
				case "C_BODY_EVANDRINHO":
					foreach(EspirroColliderInfo bodyCollider in list_colliders) {
						if(bodyCollider == null){
							continue;
						}
						
						if(!bodyCollider.GetColliderInUse() && bodyCollider.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.BODY && bodyCollider.b_evandrinho){
							bodyCollider.ConfigureCollider(playerColDef, v3_localScale, OrientationIsRight, b_currentFlipHorizontal);
							break;
						}
					}
					break;
				//Verifica se tem Collider de Hit
				case "C_HIT":
					foreach(EspirroColliderInfo hitColltider in list_colliders) {
						if(hitColltider == null){
							continue;
						}
						
						if(!hitColltider.GetColliderInUse() && hitColltider.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT){
							hitColltider.ConfigureCollider(playerColDef, v3_localScale, OrientationIsRight, b_currentFlipHorizontal);
							break;
						}
					}
					break;
				//Posišŋo final do player de acordo com animašŋo.
				case "EX_LAST_POSITION":
					// Moves the boss by the frame offset, with x opposite to the facing; for
					// example, origin (10,5) facing right moves the boss by (-10,5).
					Vector3 lastposition = transform.position;
					lastposition.y += playerColDef.origin.y;
					
					if(OrientationIsRight) {
						lastposition.x -= playerColDef.origin.x;
					}else{
						lastposition.x +=playerColDef.origin.x;
					}
					
					transform.position = lastposition;
					break;
			}
		}
		
		//Desativa collider defaults restando
		foreach(EspirroColliderInfo espirroDefaultCollider in list_colliders){
			// Colliders that no frame definition took this frame are turned off.
			if(!espirroDefaultCollider.GetColliderInUse()){
				espirroDefaultCollider.gameObject.SetActive(false);
			}
		}
	}
	#endregion
	
	#region Public Functions
	/// <summary>
	/// Returns the boss to its pre-battle state at its start position: takes back
	/// controller_evandrinho, kills enemies and ghosts, clears state, timers and flags, and turns
	/// the battle off so LateUpdate waits for b_turnOn. The owner tells other clients to do the
	/// same.
	/// </summary>
	public void Reset(){
		GetEvandrinho();

		SetTransformPosition(v2_startPosition);
		SetGroundReference(v2_startPosition);
		
		if(stageController_stageController != null) {
			foreach(PlayerController player in stageController_stageController.GetEnemyList()) {
				player.KillPlayer();
			}
		}
		
		if(espirroGhost_ghost1 != null && espirroGhost_ghost1.GetGhostInAction()) {
			espirroGhost_ghost1.StartDeath();
		}
		
		if(espirroGhost_ghost2 != null && espirroGhost_ghost2.GetGhostInAction()) {
			espirroGhost_ghost2.StartDeath();
		}
		
		enum_playerState = PLAYER_STATE.IDLE;
		enum_currentAction = ACTION_TYPE.NONE;
		enum_currentSpot = ACTION_SPOT.NONE;
		
		i_currentHitsToStun = 0;
		f_currentTimeToRecoveryFromStun = 0;
		f_currentTimeToRecoveryFromDamage = 0;
		f_currentTimeBetweenFireAttacks = 0;
		f_currentTimeToAling = 0;
		f_currentTimeToSearchEvandrinho = 0;
		f_currentTimeToChangeSide = 0;
		f_currentTimeToAuthorizeThrowEvandrinho = 0;
		f_firstRangeValue = 0;
		f_secondRangeValue = 0;
		
		b_turnOn = false;
		b_startBattle = false;
		
		b_lockedUp = false;
		b_lockedDown = false;
		b_lockedLeft = false;
		b_lockedRight = false;
		b_setAlingTime = false;
		b_callTigersRun = false;
		b_hitInStun = false;
		b_makeStun = false;
		b_firstGhost = false;
		b_secondGhost = false;
		b_laneLevel1 = false;
		b_moveInDeath = false;
		AttackInAction = false;
		
		controller_target = null;
		
		v2_runOrigin = Vector2.zero;
		
		ResetControl();
		
		if(GetPlayerAnimation() != null && GetPlayerAnimation() as EspirroAnimation) {
			EspirroAnimation espirroAnim = (EspirroAnimation)GetPlayerAnimation();
			espirroAnim.PlayIdle();
		}
		
		if(GetPlayerIsOwner()){
			RPCSendEspirroReset();
		}
	}
	
	/// <summary>
	/// Detaches the control sprite at the boss position, turns it to the facing (y 0 or 180
	/// degrees) and plays the drop clip from frame 0, if the animation is allowed.
	/// </summary>
	public void DropControl() {
		if(sprAnim_remoteControl == null || string.IsNullOrEmpty(str_dropControl)) {
			return;
		}
		
		if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_remoteControl, str_dropControl, false)) {
			sprAnim_remoteControl.transform.parent = null;
			sprAnim_remoteControl.transform.position = GetTransformPosition();
			
			float f_currentRotation = (OrientationIsRight) ? 0f : 180f;
			
			sprAnim_remoteControl.transform.localRotation = Quaternion.Euler(sprAnim_remoteControl.transform.localRotation.eulerAngles.x, f_currentRotation, sprAnim_remoteControl.transform.localRotation.eulerAngles.z);
			sprAnim_remoteControl.gameObject.SetActive(true);
		
			//E drop
			sprAnim_remoteControl.PlayFromFrame(sprAnim_remoteControl.GetClipByName(str_dropControl), 0);
		}
	}
	
	/// <summary>
	/// Puts the control sprite back beside the boss under the boss's parent, hidden.
	/// </summary>
	public void ResetControl() {
		if(sprAnim_remoteControl == null){
			return;
		}
		
		sprAnim_remoteControl.transform.parent = transform.parent;
		sprAnim_remoteControl.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Difficulty chooses the group and life level the asset: HIGH gives Basic, MID gives
	/// FirstRange, LOW gives SecondRange. Any other difficulty or level returns null.
	/// </summary>
	public EspirroSetup GetCurrentSetup() {
		EspirroSetup setup = null;

		switch(GameState.currentDifficulty) {
			case GameState.Game_Difficulty.IZZY:
				switch(GetCurrentLifeLevel()) {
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
				switch(GetCurrentLifeLevel()) {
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
				switch(GetCurrentLifeLevel()) {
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
				switch(GetCurrentLifeLevel()) {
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
	
	public PLAYER_STATE GetPlayerState() {
		return enum_playerState;
	}
	
	public ACTION_TYPE GetCurrentAction() {
		return enum_currentAction;
	}
	
	public ACTION_SPOT GetCurrentActionSpot() {
		return enum_currentSpot;
	}
	
	public bool GetLaneLevel1() {
		return b_laneLevel1;
	}
	
	public BossInput GetEspirroInput() {
		return input_espirro;
	}
	
	public bool GetEspirroWithEvandrinho() {
		return b_withEvandrinho;
	}
	
	/// <summary>
	/// A null target is ignored, so this cannot clear the target.
	/// </summary>
	public void SetTarget(PlayerController target) {
		if(target != null) {
			controller_target = target;
		}
	}
	
	public PlayerController GetTarget() {
		return controller_target;
	}
	
	/// <summary>
	/// True when any player not in DEAD_TIME, STUN or RECOVERY stands inside the area; null area or
	/// no player list gives false.
	/// </summary>
	public bool CheckPlayersInAABBArea(AABBObject area) {
		bool returnChecker = false;
		
		if(area == null) {
			return returnChecker;
		}
		
		List<PlayerController> list_myController = null;
		
		if(stageController_stageController != null) {
			list_myController = stageController_stageController.GetPlayers();
		}
		
		if(list_myController == null) {
			return returnChecker;
		}
		
		foreach(NormalPlayerController player in list_myController) {
			if(player == null) {
				continue;
			}
			
			if((player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || 
				player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || 
				player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)) {
				continue;
			}
			
			returnChecker = area.CheckPointInsideObject(player.GetGroundReference());

			if(returnChecker) {
				break;
			}
		}
		
		return returnChecker;
	}
	
	/// <summary>
	/// Parents controller_evandrinho to go_myContent when set, else to this transform, and marks it
	/// held, which again allows walking and the held-state attacks.
	/// </summary>
	private void GetEvandrinho() {
		if(controller_evandrinho != null) {
			if(go_myContent != null) {
				controller_evandrinho.GetEvandrinho(go_myContent.transform);
			}else {
				controller_evandrinho.GetEvandrinho(transform);
			}
		}
		
		b_withEvandrinho = true;
	}
	
	public bool IsGhost {
		get {
			return b_isGhost;
		}
		set {
			b_isGhost = value;
		}
	}
	
	/// <summary>
	/// Starts a ghost at the P_BULLET point of the current frame, or at the boss position without
	/// one. The forced flags start a chosen ghost to match a snapshot; otherwise MID starts the
	/// first ghost and LOW starts whichever is missing.
	/// </summary>
	public void Clone(bool forceFirst = false, bool forceSecond = false) {
		Vector2 throwPosi = GetTransformPosition();
		
		//Verifica evento do Player
		tk2dSpriteDefinition sprCol = GetPlayerAnimation().GetSprite().CurrentSprite;
		
		foreach(tk2dSpriteColliderDefinition colDef in sprCol.customColliders) {
			switch(colDef.name){
				case "P_BULLET":
					throwPosi = transform.position + colDef.origin;
					if(!OrientationIsRight) {
						throwPosi.x = transform.position.x - colDef.origin.x;
					}
					
					break;
			}
		}
		
		
		if(forceFirst || forceSecond) {
			if(!b_firstGhost && forceFirst) {
				b_firstGhost = true;
				
				if(espirroGhost_ghost1 != null) {
					espirroGhost_ghost1.StartAction(throwPosi);
				}
			}else if(!b_secondGhost && forceSecond) {
				b_secondGhost = true;
				
				if(espirroGhost_ghost1.GetMyController() != null) {
					espirroGhost_ghost2.StartAction(throwPosi);
				}
			}
		}else {
			if(GetCurrentLifeLevel() == LIFE_LEVEL.LOW) {
				if(!b_firstGhost) {
					b_firstGhost = true;
					
					if(espirroGhost_ghost1 != null) {
						espirroGhost_ghost1.StartAction(throwPosi);
					}
				}else if(!b_secondGhost) {
					b_secondGhost = true;
					
					if(espirroGhost_ghost1.GetMyController() != null) {
						espirroGhost_ghost2.StartAction(throwPosi);
					}
				}
			}else if(GetCurrentLifeLevel() == LIFE_LEVEL.MID && !b_firstGhost) {
				b_firstGhost = true;
				espirroGhost_ghost1.StartAction(throwPosi);
			}
		}
	}
	
	/// <summary>
	/// A ghost instance ending its stun: takes controller_evandrinho back, clears state and timers
	/// and turns its battle off until b_turnOn is set again.
	/// </summary>
	public void KillCloneGhost() {
		GetEvandrinho();
		
		enum_playerState = PLAYER_STATE.IDLE;
		enum_currentAction = ACTION_TYPE.NONE;
		f_currentTimeToRecoveryFromDamage = 0;
		f_currentTimeToRecoveryFromStun = 0;
		f_currentTimeBetweenFireAttacks = 0;
		f_currentTimeBetweenPunchAttacks = 0;
		f_currentTimeToAuthorizeThrowEvandrinho = 0;
		f_currentTimeToChangeSide = 0;
		f_currentTimeToSearchEvandrinho = 0;
		f_currentTimeToAling = 0;
		AttackInAction = false;
		
		b_startBattle = false;
		b_turnOn = false;
	}

	/// <summary>
	/// Called with a ghost that ended; clears its flag so a later clone can start it again.
	/// </summary>
	public void KillCloneMaster(EspirroGhostController ghost) {
		if(ghost != null) {
			if(ghost == espirroGhost_ghost1) {
				b_firstGhost = false;
			}else if(ghost == espirroGhost_ghost2) {
				b_secondGhost = false;
			}
		}
	}
	
	/// <summary>
	/// Plays a boss sound on a channel; looped sounds set the source clip, one-shots use the saved
	/// SFX volume. A missing bank, bank id, channel or clip plays nothing.
	/// </summary>
	public void PlayAudio(EspirroAudioBank.BOSS_SFX sfx, int channel, bool loop) {
		if(list_sources == null || audioBank_myBank == null || enum_bankId == AudioBank.BANK_ID.NONE) {
			return;
		}
		
		if(channel >= list_sources.Count) {
			return;
		}
		
		if(list_sources[channel] == null) {
			return;
		}
		
		if(!(audioBank_myBank is EspirroAudioBank)) {
			return;
		}
		
		EspirroAudioBank masterAudioBank = (EspirroAudioBank)audioBank_myBank;
		
		AudioClip currentClip = masterAudioBank.GetAudioClip(sfx);
		
		if(currentClip != null) {
			list_sources[channel].loop = loop;
			
			if(loop) {
				list_sources[channel].clip = currentClip;
				list_sources[channel].Play();
			}else {
				list_sources[channel].PlayOneShot(currentClip, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
			}
		}
	}
	
	/// <summary>
	/// Hides the spark and puts it back under go_myContent or the boss, ready for reuse.
	/// </summary>
	protected override void HitSparkAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		animator.gameObject.SetActive(false);
		
		if(go_myContent != null) {
			animator.gameObject.transform.parent = go_myContent.transform;
		}else {
			animator.gameObject.transform.parent = transform;
		}
	}
	#endregion

	#region Functions to Network-Multiplayer
	//Verifica se o boss foi instanciado
	public override void MasterChange(PhotonPlayer newMasterClient) {
		if(PhotonNetwork.player.ID == newMasterClient.ID) {
			if(!GetPlayerIsOwner()) {
				return;
			}
		}
	}

	//Transfere ownership geral
	protected override void ChangeOwner() {
		if(GetPlayerIsOwner() == false) {
			return;
		}
	}
	
	//Transfere a ownership do player entre players
	public override void TransferOwnership() {
		// Hands the view to the first non-null other player, if any; only the owner can.
		if(!GameState.isOnline || GetPhotonView() == null || !GetPlayerIsOwner()) {
			return;
		}
		
		PhotonPlayer[] players = PhotonNetwork.otherPlayers;
		
		if(players == null) {
			return;
		}
		
		PhotonPlayer selectedPlayer = null;
		
		foreach(PhotonPlayer player in players) {
			if(player != null) {
				selectedPlayer = player;
				break;
			}
		}
		
		if(selectedPlayer != null) {
			GetPhotonView().TransferOwnership(selectedPlayer);
		}
	}
	
	//Authoriza Espirro a se mexer
	public void RPCSendEspirroTurnOn() {
		// The RPC senders below share one guard pattern: a Photon view and room are needed, and
		// most require ownership. Action, search and tiger senders also run locally when offline.
		if(GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}
		
		GetPhotonView().RPC("RPCEspirroTurnOn", PhotonTargets.Others);
	}
	
	[PunRPC]
	public void RPCEspirroTurnOn() {
		// Only sets the flag; LateUpdate starts the battle on its next frame.
		b_turnOn = true;
	}
		
	//Espirro Morre
	public void RPCSendEspirroDeath() {
		if(GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}
		
		GetPhotonView().RPC("RPCEspirroDeath", PhotonTargets.Others);
	}

	[PunRPC]
	public void RPCEspirroDeath() {
		DeadStart();
	}
	
	//Reseta a Batalha
	public void RPCSendEspirroReset() {
		if(GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}
		
		GetPhotonView().RPC("RPCEspirroReset", PhotonTargets.Others);
	}

	[PunRPC]
	public void RPCEspirroReset() {
		// Reset on a non-owner does not broadcast again, since its send needs ownership.
		Reset();
	}
	
	//Boss faz um movimento
	public void RPCSendEspirroAction(ACTION_TYPE action, bool side, Vector2 groundPosition, Vector2 transPosition, bool makeStun = false) {
		// Actions stop once death has started.
		if(DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		if(!GameState.isOnline) {
			MakeAttack(action, side);
			return;
		}

		if(GetPhotonView() == null || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}
		
		// AllViaServer also delivers to the sender, so the owner runs the action through the same
		// RPC as everyone else.
		GetPhotonView().RPC("RPCEspirroAction", PhotonTargets.AllViaServer, (int)action, side, groundPosition, transPosition, makeStun);
	}
	
	[PunRPC]
	public void RPCEspirroAction(int action, bool side, Vector2 groundPosition, Vector2 transPosition, bool makeStun) {
		if(DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		ACTION_TYPE actionType = (ACTION_TYPE)action;
		
		// Remote boss is moved to the owner's position when more than 70 units off, for example
		// local (100,20) against owner (180,20), or for every throw so it starts from the same
		// point.
		if((GetGroundReference() - groundPosition).magnitude > 70 || actionType == ACTION_TYPE.THROW) {
			SetGroundReference(groundPosition);
			SetTransformPosition(transPosition);
		}
		
		if(actionType == ACTION_TYPE.THROW) {
			b_makeStun = makeStun;
		}
		
		MakeAttack(actionType, side);
	}
	
	//Espirro Recebe dano
	public void RPCSendEspirroReceiveHit(PlayerController badPlayer, AttackInfo receiveHit, Vector3 damageOrigin, float life, float stun, bool forceHitSuccess, bool killGhost, Vector2 hitSparkPosi) {
		if(DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		if(GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null) {
			return;
		}
		
		AttackConfigurations atkConfig = receiveHit.GetAttackConfigurations();

		// With a known attacker, only the attacker's owner sends, so a hit is sent once; the view
		// id lets receivers find the attacker.
		bool sendRPC = PlayerIsEnemy() || (!PlayerIsEnemy() && GetPlayerIsOwner());
		int playerViewId = -1;
		
		if(badPlayer != null){
			sendRPC = badPlayer.GetPlayerIsOwner();
			
			if(badPlayer.GetPhotonView() != null) {
				playerViewId = badPlayer.GetPhotonView().viewID;
			}
		}
		
		if(sendRPC) {
			GetPhotonView().RPC("RPCEspirroReceiveHit", PhotonTargets.Others, GetGroundReference(), transform.position, life, stun, playerViewId, damageOrigin, OrientationIsRight, forceHitSuccess, killGhost, atkConfig, hitSparkPosi);
		}
	}

	[PunRPC]
	public void RPCEspirroReceiveHit(Vector2 myGroundPosition, Vector3 myTransformPosition, float currentLife, float currentStun, int badPlayerId, Vector3 damageOrigin, bool myOrientation, bool forceHitSuccess, bool killGhost, AttackConfigurations config, Vector2 hitSparkPosi) {
		if(DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		if(GetStageController() == null) {
			return;
		}
		
		if(config == null) {
			return;
		}
		
		// Life only goes down here, so an older, higher value cannot undo damage already applied.
		if(currentLife < CurrentLife) {
			CurrentLife = currentLife;
		}
		
		CurrentStun = currentStun;
		
		PlayerController badPlayer = GetStageController().GetControllerByViewID(badPlayerId);
		// Rebuilds an AttackInfo holding only the received configuration, so ReceiveHit can read
		// damage and spark type.
		AttackInfo receiveHit = new AttackInfo();
		receiveHit.list_configurations = new List<AttackConfigurations>();
		receiveHit.list_configurations.Add(config);
		
		b_killGhost = killGhost;
		// blockRPC true keeps the replayed hit from being sent again.
		ReceiveHit(null, null, badPlayer, receiveHit, damageOrigin, forceHitSuccess, true);

		ShowHitSparkFake(hitSparkPosi, badPlayer, receiveHit);
		
		if(badPlayer != null) {
			// The attacker's hit confirm plays without its own sound; the sound is played next
			// through PlayConfirmHitSound.
			badPlayer.ConfirmHit(null, null, this, false);
			badPlayer.PlayConfirmHitSound(receiveHit);
		}
	}
	
	//Espirro Inicia a Busca por Evandrinho
	public void RPCSendEspirroStartSearch() {
		if(DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		if(!GameState.isOnline) {
			RPCEspirroStartSearch();
			return;
		}
		
		if(GetPhotonView() == null || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}
		
		GetPhotonView().RPC("RPCEspirroStartSearch", PhotonTargets.AllViaServer);
	}

	[PunRPC]
	public void RPCEspirroStartSearch() {
		if(DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		StartEvandrinhoSearch();
	}
	
	//Espirro faz os tigres correrem
	public void RPCSendEspirroTigerRun(int tigerId, Vector2 target, float center, float leftLimit, float rightLimit) {
		if(DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		if(!GameState.isOnline) {
			MakeTigerRun(tigerId, target, center, leftLimit, rightLimit);
			return;
		}
		
		if(GetPhotonView() == null || PhotonNetwork.room == null || !GetPlayerIsOwner()) {
			return;
		}
		
		GetPhotonView().RPC("RPCEspirroTigerRun", PhotonTargets.AllViaServer, tigerId, target, center, leftLimit, rightLimit);
	}

	[PunRPC]
	public void RPCEspirroTigerRun(int tigerId, Vector2 target, float center, float leftLimit, float rightLimit) {
		if(DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		MakeTigerRun(tigerId, target, center, leftLimit, rightLimit);
	}
	#endregion

	#region FuncŲes Para Online
	//----------------------//
	//  FuncŲes Para Online //
	//----------------------//
	
	//Online Controller
	public void OnlineFakeInput() {
		// Remote-side movement replay: keeps each direction pressed until the target from
		// SetMoveTarget is reached or passed on that axis, snaps that axis, and snaps the whole
		// position to the owner's when the boss stands still on the ground.
		if(DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		if(GetEspirroInput() == null) {
			return;
		}
		
		if(GetEspirroInput().GetDummyInput() == null) {
			return;
		}
		
		if(!GetEspirroWithEvandrinho()) {
			return;
		}
		
		GetEspirroInput().ResetAll();

		DummyPlayerInput dummyInput = GetEspirroInput().GetDummyInput();
		
		if(dummyInput == null) {
			return;
		}
		
		Vector2 v2_Diference = GetGroundReference() - v2_targetPositionForOnlineMove;
		
		v2_Diference.x = Mathf.Abs(v2_Diference.x);
		v2_Diference.y = Mathf.Abs(v2_Diference.y);
		
		//Handler Vertical
		if(b_downOnlineMoveBlock) {
			// For example, moving down toward y 40 from 45 with margin 2: at y 41.5 the flag
			// clears and y is set to 40.
			if(v2_Diference.y < f_onlineMoveStopMargin || GetGroundReference().y < v2_targetPositionForOnlineMove.y) {
				b_downOnlineMoveBlock = false;
				SetYGroundReference(v2_targetPositionForOnlineMove.y);
			}
		}
		
		if(b_upOnlineMoveBlock) {
			if(v2_Diference.y < f_onlineMoveStopMargin || GetGroundReference().y > v2_targetPositionForOnlineMove.y) {
				b_upOnlineMoveBlock = false;
				SetYGroundReference(v2_targetPositionForOnlineMove.y);
			}
		}

		//Handler Horizontal
		if(b_leftOnlineMoveBlock) {
			if(v2_Diference.x < f_onlineMoveStopMargin || GetGroundReference().x < v2_targetPositionForOnlineMove.x) {
				b_leftOnlineMoveBlock = false;
				SetXGroundReference(v2_targetPositionForOnlineMove.x);
			}
		}
		
		if(b_rightOnlineMoveBlock) {
			if(v2_Diference.x < f_onlineMoveStopMargin || GetGroundReference().x > v2_targetPositionForOnlineMove.x) {
				b_rightOnlineMoveBlock = false;
				SetXGroundReference(v2_targetPositionForOnlineMove.x);
			}
		}
		
		//Forša Objeto nos Lugares
		if(!b_downOnlineMoveBlock && !b_upOnlineMoveBlock && !b_leftOnlineMoveBlock && !b_rightOnlineMoveBlock
			&& GetPlayerState() != PLAYER_STATE.ATTACK && 
			GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && 
			GetPlayerState() != PLAYER_STATE.STUN && 
			GetPlayerState() != PLAYER_STATE.STUN_FINISH && 
			GetPlayerState() != PLAYER_STATE.RECOVERY &&
			!InAir
		) {
			// No snap while the last snapshot shows the owner in the air or moving, which would
			// fight the replay.
			if(vo_lastVo != null) {
				if(!vo_lastVo.b_inAir && !vo_lastVo.b_moveInput){
					ForceOnlinePositions();
				}
			}else {
				ForceOnlinePositions();
			}
		}

		dummyInput.DownDown = b_downOnlineMoveBlock;
		dummyInput.UpDown = b_upOnlineMoveBlock;
		dummyInput.LeftDown = b_leftOnlineMoveBlock;
		dummyInput.RightDown = b_rightOnlineMoveBlock;
	}
	
	/// <summary>
	/// Sets which directions to hold toward target and pushes the target further by the ping share.
	/// For example, ping 100 gives 1.1; with the target 40 units to the left it is moved 4 more
	/// units left.
	/// </summary>
	public void SetMoveTarget(Vector2 target, float ping) {
		float f_pingReducer = (1000f + ping) / 1000f;
		
		bool b_xDone = false;
		bool b_yDone = false;
		
		// Axes already within the stop margin snap now and are not moved.
		if(Mathf.Abs((target - GetGroundReference()).x) < f_onlineMoveStopMargin) {
			SetXGroundReference(target.x);
			b_xDone = true;
		}
		
		if(Mathf.Abs((target - GetGroundReference()).y) < f_onlineMoveStopMargin) {
			SetYGroundReference(target.y);
			b_yDone = true;
		}
		
		if(b_yDone && b_xDone) {
			// Both axes done and the owner not moving (ping passed as 0): stop and, on the ground,
			// snap to the owner.
			if(ping == 0) {
				DisableMoveTarget();
				
				if(!InAir){
					ForceOnlinePositions();
				}
			}
			return;
		}
		
		//Horizontal
		b_leftOnlineMoveBlock = false;
		b_rightOnlineMoveBlock = false;
		
		if(!b_xDone) {
			if(GetGroundReference().x > target.x) {
				b_leftOnlineMoveBlock = true;
			}else if(GetGroundReference().x < target.x) {
				b_rightOnlineMoveBlock = true;
			}
		}
		
		//Vertical
		b_upOnlineMoveBlock = false;
		b_downOnlineMoveBlock = false;
		
		if(!b_yDone) {
			if(GetGroundReference().y > target.y) {
				b_downOnlineMoveBlock = true;
			}else if(GetGroundReference().y < target.y) {
				b_upOnlineMoveBlock = true;
			}
		}
		
		v2_targetPositionForOnlineMove = target;
		
		//Change Position If Ping High
		if(b_leftOnlineMoveBlock || b_rightOnlineMoveBlock) {
			float f_pixelForverify = Mathf.Abs(GetGroundReference().x - v2_targetPositionForOnlineMove.x);
			f_pixelForverify = (f_pixelForverify * f_pingReducer) - f_pixelForverify;
			
			if(b_leftOnlineMoveBlock) {
				v2_targetPositionForOnlineMove.x -= f_pixelForverify;
			}else if(b_rightOnlineMoveBlock) {
				v2_targetPositionForOnlineMove.x += f_pixelForverify;
			}
		}else {
			SetXGroundReference(v2_targetPositionForOnlineMove.x);
			b_leftOnlineMoveBlock = false;
			b_rightOnlineMoveBlock = false;
		}
		
		if(b_downOnlineMoveBlock || b_upOnlineMoveBlock) {
			float f_pixelForverify = Mathf.Abs(GetGroundReference().y - v2_targetPositionForOnlineMove.y);
			f_pixelForverify = (f_pixelForverify * f_pingReducer) - f_pixelForverify;
			
			if(b_downOnlineMoveBlock) {
				v2_targetPositionForOnlineMove.y -= f_pixelForverify;
			}else if(b_upOnlineMoveBlock) {
				v2_targetPositionForOnlineMove.y += f_pixelForverify;
			}
		}else {
			SetYGroundReference(v2_targetPositionForOnlineMove.y);
			b_downOnlineMoveBlock = false;
			b_upOnlineMoveBlock = false;
		}
		
		v2_targetPositionForOnlineMove.y = Mathf.Clamp(v2_targetPositionForOnlineMove.y, f_lowerLimit, f_upperLimit);
	}
	
	public void DisableMoveTarget() {
		b_leftOnlineMoveBlock = false;
		b_rightOnlineMoveBlock = false;
		b_upOnlineMoveBlock = false;
		b_downOnlineMoveBlock = false;
	}
	
	/// <summary>
	/// Sets the transform and ground reference to the owner's last values, only where they differ.
	/// </summary>
	public void ForceOnlinePositions() {
		if(GetTransformPosition() != v2_ownerPlayerPosition) {
			SetTransformPosition(v2_ownerPlayerPosition);
		}
		
		if(GetGroundReference() != v2_ownerPlayerGroundReference) {
			SetGroundReference(v2_ownerPlayerGroundReference);
		}
	}
	
	//-------------------//
	//     Single VO     //
	//-------------------//
	public EspirroVO GetEspirroVO() {
		if(vo_recycleVo == null) {
			vo_recycleVo = new EspirroVO();
		}
		
		vo_recycleVo.Reset();
		
		vo_recycleVo.i_playerState = (int)enum_playerState;
		vo_recycleVo.i_currentAction = (int)enum_currentAction;
		vo_recycleVo.i_currentSpot = (int)enum_currentSpot;
		vo_recycleVo.i_currentHitsToStun = i_currentHitsToStun;
		vo_recycleVo.f_currentLife = CurrentLife;
		vo_recycleVo.f_currentTimeToRecoveryFromStun = f_currentTimeToRecoveryFromStun;
		vo_recycleVo.f_currentTimeToRecoveryFromDamage = f_currentTimeToRecoveryFromDamage;
		vo_recycleVo.f_currentTimeToChangeSide = f_currentTimeToChangeSide;
		vo_recycleVo.f_currentTimeBetweenFireAttacks = f_currentTimeBetweenFireAttacks;
		vo_recycleVo.f_currentTimeToAuthorizeThrowEvandrinho = f_currentTimeToAuthorizeThrowEvandrinho;
		vo_recycleVo.f_currentTimeToSearchEvandrinho = f_currentTimeToSearchEvandrinho;
		vo_recycleVo.f_currentTimeToAling = f_currentTimeToAling;
		vo_recycleVo.f_currentTimeToSendNewStartEvandrinhoSearch = f_currentTimeToSendNewStartEvandrinhoSearch;
		vo_recycleVo.b_withEvandrinho = b_withEvandrinho;
		vo_recycleVo.b_callTigersRun = b_callTigersRun;
		vo_recycleVo.b_firstGhost = b_firstGhost;
		vo_recycleVo.b_secondGhost = b_secondGhost;
		vo_recycleVo.b_walkBack = InWalkBack;
		vo_recycleVo.b_right = OrientationIsRight;
		vo_recycleVo.b_inAir = InAir;
		
		if(GetEspirroInput() != null) {
			// Left unchanged from Reset when there is no input.
			vo_recycleVo.b_moveInput = GetEspirroInput().LeftDown || GetEspirroInput().RightDown || GetEspirroInput().UpDown || GetEspirroInput().DownDown;
		}
		
		vo_recycleVo.v2_position = GetTransformPosition();
		vo_recycleVo.v2_currentSpeed = GetCurrentSpeed();
		vo_recycleVo.v2_groundReference = GetGroundReference();
	
		return vo_recycleVo;
	}
	
	/// <summary>
	/// Applies an owner snapshot on a remote client: corrects position, sets the move target,
	/// starts searches and throws that the snapshot shows, syncs ghosts after repeated
	/// disagreement, and copies life and timers.
	/// </summary>
	public void FillFromEspirroVO(EspirroVO vo) {
		//Espirro bloqueado para Atualizaš§es
		if(DeadActionStartCalled || DeadActionFinishCalled) {
			return;
		}
		
		if(vo == null) {
			return;
		}
		
		// An inactive ghost ignores snapshots and takes its own position as the owner position.
		if(espirroGhost_myGhost != null && !espirroGhost_myGhost.GetGhostInAction()) {
			v2_ownerPlayerPosition = GetTransformPosition();
			v2_ownerPlayerGroundReference = GetGroundReference();
			return;
		}
		
		vo_lastVo = vo;
		
		v2_ownerPlayerPosition = vo.v2_position;
		v2_ownerPlayerGroundReference = vo.v2_groundReference;
		
		PLAYER_STATE f_VoPlayerState = (PLAYER_STATE)vo.i_playerState;
		ACTION_TYPE f_VoCurrentAction = (ACTION_TYPE)vo.i_currentAction;
		ACTION_SPOT f_VoActionSpot = (ACTION_SPOT)vo.i_currentSpot;
		
		bool b_forcedPosition = false;
		
		// Outside runs, stun, recovery, clone and air, more than 70 units of drift snaps the boss
		// to the owner at once.
		if(GetPlayerState() != PLAYER_STATE.SEARCH && GetPlayerState() != PLAYER_STATE.STUN && 
			GetPlayerState() != PLAYER_STATE.STUN_FINISH && 
			GetPlayerState() != PLAYER_STATE.RECOVERY &&
			GetPlayerState() != PLAYER_STATE.CLONE && enum_currentAction != ACTION_TYPE.BLITZ && 
			enum_currentAction != ACTION_TYPE.RUN && !InAir && !vo.b_inAir) {
			if((GetGroundReference() - vo.v2_groundReference).magnitude > 70f) {
				ForceOnlinePositions();
				b_forcedPosition = true;
			}
		}
		
		if(!b_forcedPosition && GetPlayerState() != PLAYER_STATE.RECEIVE_DAMAGE && GetPlayerState() != PLAYER_STATE.SEARCH && 
			GetPlayerState() != PLAYER_STATE.STUN && GetPlayerState() != PLAYER_STATE.STUN_FINISH  && 
			enum_currentAction != ACTION_TYPE.BLITZ && enum_currentAction != ACTION_TYPE.RUN) {
				
			float f_ping = PhotonNetwork.GetPing();
			
			// With the owner not moving, the target is used as is, so the boss stops exactly on
			// it.
			if(!vo.b_moveInput) {
				f_ping = 0;
			}
			
			SetMoveTarget(vo.v2_groundReference, f_ping);
		}

		if(GetPlayerState() == PLAYER_STATE.IDLE || GetPlayerState() == PLAYER_STATE.WALK) {
			ForceOrientation(vo.b_right);
		}
		
		//Inicia a Busca por Evandrinho
		if(f_VoPlayerState == PLAYER_STATE.SEARCH && GetPlayerState() != PLAYER_STATE.SEARCH && 
			GetPlayerState() != PLAYER_STATE.STUN && 
			GetPlayerState() != PLAYER_STATE.STUN_FINISH && 
			GetPlayerState() != PLAYER_STATE.RECOVERY) {
			StartEvandrinhoSearch();
		}
		
		//Ataca
		if(f_VoPlayerState == PLAYER_STATE.ATTACK && f_VoCurrentAction == ACTION_TYPE.THROW && GetPlayerState() != PLAYER_STATE.ATTACK && GetCurrentAction() != ACTION_TYPE.THROW) {
			MakeAttack(ACTION_TYPE.THROW, vo.b_right);
		}
		
		//Chama Evandrinho
		if(!GetEspirroWithEvandrinho()) {
			// The owner fires or punches only while holding controller_evandrinho, so seeing those
			// actions takes it back here.
			if(f_VoCurrentAction == ACTION_TYPE.ATTACK_FIRE || f_VoCurrentAction == ACTION_TYPE.ATTACK_PUNCH) {
				GetEvandrinho();
			}
		}
		
		//Ghosts
		if(vo.b_firstGhost && !b_firstGhost || !vo.b_firstGhost && b_firstGhost) {
			i_ghost1CheckVo++;
		}else {
			i_ghost1CheckVo = 0;
		}
		
		if(vo.b_secondGhost && !b_secondGhost || !vo.b_secondGhost && b_secondGhost) {
			i_ghost2CheckVo++;
		}else {
			i_ghost2CheckVo = 0;
		}
		
		if(i_ghost1CheckVo >= 10) {
			i_ghost1CheckVo = 0;
			
			if(vo.b_firstGhost && !b_firstGhost) {
				Clone(true, false);
			}else if(!vo.b_firstGhost && b_firstGhost) {
				if(espirroGhost_ghost1 != null && !espirroGhost_ghost1.GetGhostInDeath()) {
					espirroGhost_ghost1.KillGhost();
				}
			}
		}
		
		if(i_ghost2CheckVo >= 10) {
			i_ghost2CheckVo = 0;
			
			if(vo.b_secondGhost && !b_secondGhost) {
				Clone(false, true);
			}else if(!vo.b_secondGhost && b_secondGhost) {
				if(espirroGhost_ghost2 != null && !espirroGhost_ghost2.GetGhostInDeath()) {
					espirroGhost_ghost2.KillGhost();
				}
			}
		}
		
		InWalkBack = vo.b_walkBack;
		CurrentLife = vo.f_currentLife;
		enum_currentSpot = f_VoActionSpot;
		
		// Recovery timers only go up from a snapshot, so a late snapshot cannot shorten a local
		// stun or stagger.
		if(vo.f_currentTimeToRecoveryFromStun > f_currentTimeToRecoveryFromStun) {
			f_currentTimeToRecoveryFromStun = vo.f_currentTimeToRecoveryFromStun;
		}
		
		if(vo.f_currentTimeToRecoveryFromDamage > f_currentTimeToRecoveryFromDamage) {
			f_currentTimeToRecoveryFromDamage = vo.f_currentTimeToRecoveryFromDamage;
		}
		
		f_currentTimeToChangeSide = vo.f_currentTimeToChangeSide;
		f_currentTimeBetweenFireAttacks = vo.f_currentTimeBetweenFireAttacks;
		f_currentTimeToAuthorizeThrowEvandrinho = vo.f_currentTimeToAuthorizeThrowEvandrinho;
		f_currentTimeToSearchEvandrinho = vo.f_currentTimeToSearchEvandrinho;
		f_currentTimeToAling = vo.f_currentTimeToAling;
	}
	
	//Attacks
	private void MakeAttack(ACTION_TYPE action, bool side) {
		if(GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE || GetPlayerState() == PLAYER_STATE.DROP_EVANDRINHO || GetPlayerState() == PLAYER_STATE.DEATH_FALLING || GetPlayerState() == PLAYER_STATE.DEATH_WALK || action == ACTION_TYPE.NONE || action == ACTION_TYPE.RUN || action == ACTION_TYPE.BLITZ || AttackInAction) {
			return;
		}
		
		enum_currentAction = action;
		// The action and facing are set before the checks below, and stay set even when no attack
		// starts.
		OrientationIsRight = side;
		
		AttackInfo currentAttack = null;
		
		// Without controller_evandrinho only the area attacks exist; with it only fire, punch and
		// throw.
		if(!GetEspirroWithEvandrinho()) {
			if(GetCurrentAction() == ACTION_TYPE.ATTACK_AREA) {
				currentAttack = attackInfo_areaAttack;
			} else if(GetCurrentAction() == ACTION_TYPE.ATTACK_AREA_RECOVERY) {
				currentAttack = attackInfo_areaAttack;
			} else {
				return ;
			}
		}else {
			if(GetCurrentAction() == ACTION_TYPE.ATTACK_FIRE) {
				currentAttack = attackInfo_fire;
			} else if(GetCurrentAction() == ACTION_TYPE.ATTACK_PUNCH) {
				currentAttack = attackInfo_punch;
			} else if(GetCurrentAction() == ACTION_TYPE.THROW) {
				currentAttack = attackInfo_throw;
			} else {
				return;
			}
		}
		
		if(currentAttack == null) {
			return;
		}
		
		// ResetLevel runs before the configuration is read, so the configuration is taken for the
		// current level.
		currentAttack.ResetLevel();
		
		if(currentAttack.GetAttackConfigurations() == null) {
			return;
		}
		
		AttackInAction = true;
		
		//Roda animašŋo de Ataque
		if(GetPlayerAnimation() != null && !string.IsNullOrEmpty(currentAttack.GetAttackConfigurations().str_animation)) {
			GetPlayerAnimation().PlayAnimation(currentAttack.GetAttackConfigurations().str_animation, false);
		}
		
		attackInfo_currentAttack = currentAttack;
		
		enum_playerState = PLAYER_STATE.ATTACK;
	}
	#endregion
}
