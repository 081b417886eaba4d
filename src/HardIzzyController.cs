/*
 * Runs a boss enemy as a state machine over PLAYER_STATE and ACTION_TYPE. Each LateUpdate adjusts
 * colliders from the current sprite frame, then runs life and timer handling, the countdown to the
 * next action, and walking along a random sequence of spots. Animation-complete callbacks move the
 * boss to its next state after each clip. Tuning comes from a HardIzzySetup picked by difficulty
 * and current life level, so the same getter returns different values as life drops. Only the
 * owning client decides actions; it broadcasts them through Photon RPCs, and the VO methods pack
 * and merge state, including up to five barrel targets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Boss controller built on PlayerController. The public fields are assigned in the inspector; the
/// private fields hold the running state that the per-frame processors, animation callbacks and RPC
/// handlers read and change between them.
/// </summary>
public class HardIzzyController : PlayerController
{
	//Enums
	public enum ACTION_TYPE
	{
		/// <summary>
		/// MakeAction ignores NONE and MakeAreaAttack rejects it, so it only marks that no action
		/// is running.
		/// </summary>
		NONE,
		/// <summary>
		/// Area attack using attackInfo_areaAttackWithGlasses, fired when the boss is hit while
		/// idle or when a non-stunned damage flinch ends; its completion returns to IDLE with a
		/// stay time.
		/// </summary>
		ATTACK_AREA_FROM_BARRELS,
		/// <summary>
		/// Area attack using attackInfo_areaAttack, fired when stun time runs out; MakeAction also
		/// stops the looping stun sound on channel 1, and completion moves to RECOVERY.
		/// </summary>
		ATTACK_AREA_FROM_STUN,
		/// <summary>
		/// Fired when the RECOVERY animation completes; reuses the glasses area attack, and its
		/// completion moves to BATHING_FULL.
		/// </summary>
		ATTACK_AREA_FROM_RECOVERY,
		/// <summary>
		/// One throw per MakeAction call; i_currentBarrels counts the throws still to come, and
		/// each completed throw animation asks for the next until it reaches zero.
		/// </summary>
		ATTACK_BARRELS,
		/// <summary>
		/// Set at the end of a walk once i_currentHitsToStun has reached zero, so ActionProcessor
		/// starts bath preparation instead of a barrel volley.
		/// </summary>
		BATHING,
	}

	public enum PLAYER_STATE
	{
		IDLE,
		WALK,
		/// <summary>
		/// Entered when the boss is hit during BATHING_PREPARING; timers are held at zero until its
		/// animation completes and sets the stun time.
		/// </summary>
		STUN_INITIAL,
		STUN,
		RECEIVE_DAMAGE,
		/// <summary>
		/// Set by DeadStart; the animation completing in this state calls DeadFinish.
		/// </summary>
		DEAD_TIME,
		/// <summary>
		/// Bath sequence: PREPARING completes into RAINBOW, which completes back to IDLE with the
		/// hits-to-stun count refilled.
		/// </summary>
		BATHING_PREPARING,
		BATHING_RAINBOW,
		/// <summary>
		/// GenericHitConfirmation rejects every hit while in this state.
		/// </summary>
		BATHING_FULL,
		ATTACK,
		/// <summary>
		/// Entered when the area attack after stun completes; the animation completing here fires
		/// ATTACK_AREA_FROM_RECOVERY.
		/// </summary>
		RECOVERY
	}

	/// <summary>
	/// Setting this true, in the inspector or through RPCHardIzzyTurnOn, makes Start or the next
	/// LateUpdate call StartBattle.
	/// </summary>
	[Header("BOSS BATTLE START!")]
	public bool b_turnOn;

	/// <summary>
	/// Each difficulty has a BossLife, read by StartBattle for life and thresholds per player
	/// count, and three setups that GetCurrentSetup returns: Basic for LIFE_LEVEL.HIGH, FirstRange
	/// for MID, SecondRange for LOW.
	/// </summary>
	[Header("Boss Setup Easy")]
	public BossLife bossLife_easy;
	public HardIzzySetup setup_easyBasic;
	public HardIzzySetup setup_easyFirstRange;
	public HardIzzySetup setup_easySecondRange;

	[Header("Boss Setup Normal")]
	public BossLife bossLife_normal;
	public HardIzzySetup setup_normalBasic;
	public HardIzzySetup setup_normalFirstRange;
	public HardIzzySetup setup_normalSecondRange;

	[Header("Boss Setup Hard")]
	public BossLife bossLife_hard;
	public HardIzzySetup setup_hardBasic;
	public HardIzzySetup setup_hardFirstRange;
	public HardIzzySetup setup_hardSecondRange;

	/// <summary>
	/// These are chosen for Game_Difficulty.ELITE; the easy group above is chosen for
	/// Game_Difficulty.IZZY.
	/// </summary>
	[Header("Boss Setup Expert")]
	public BossLife bossLife_elite;
	public HardIzzySetup setup_eliteBasic;
	public HardIzzySetup setup_eliteFirstRange;
	public HardIzzySetup setup_eliteSecondRange;

	/// <summary>
	/// Both boxes are passed to every barrel that ThrownBarrel hands out; the big area is also
	/// drawn as an editor gizmo.
	/// </summary>
	[Header("Area falling")]
	public BoxCollider collider_bigBarrelArea;
	public BoxCollider collider_playerBarrelArea;

	/// <summary>
	/// Hit animation names picked at random per flinch: the glasses list while a barrel volley is
	/// interrupted, the plain list during stun. Each list must hold an entry when its branch runs,
	/// because the index comes from Random.Range(0, Count).
	/// </summary>
	[Header("Hits")]
	public List<string> list_hitWithGlasses = new List<string>();
	public List<string> list_hit = new List<string>();

	/// <summary>
	/// The star attack becomes the current attack while walking; the glasses area attack serves the
	/// from-barrels and from-recovery actions, the plain one serves the from-stun action, and the
	/// first throw of a volley uses a different info from the rest.
	/// </summary>
	[Header("Attacks")]
	public AttackInfo attackInfo_starAttack;
	public AttackInfo attackInfo_areaAttackWithGlasses;
	public AttackInfo attackInfo_areaAttack;
	public AttackInfo attackInfo_throwBarrelsFirst;
	public AttackInfo attackInfo_throwBarrelsOthers;

	[Header("Boss Random Setup")]
	public string str_stunInitial;

	/// <summary>
	/// Enabled and started by StartBattle, its lists replaced on every life-level change, polled
	/// each frame by the owner while the boss lives, and finished by DeadStart.
	/// </summary>
	public Wave wave_myWave;
	[Header("Wave Setup")]
	public bool b_disableWaves;

	/// <summary>
	/// Used as the first spot of the very first walk only, guarded by b_firstAttack.
	/// </summary>
	public GameObject go_startSpot;
	/// <summary>
	/// Spots travel over the network as indices into this list, so its order must be the same on
	/// every client. GetHardIzzyVO syncs only the first five pooled barrels.
	/// </summary>
	[Header("Barrel Spots")]
	public List<GameObject> list_spots = new List<GameObject>();
	public List<ExplosiveBarrel> list_explosiveBarrels = new List<ExplosiveBarrel>();

	private ACTION_TYPE enum_currentAction;
	private PLAYER_STATE enum_playerState;

	/// <summary>
	/// True once MakeColor has finished and false once MakeBlackWhite has finished; ScreenColor
	/// uses it to skip a fade toward the colour already shown.
	/// </summary>
	private bool b_colorScreen = true;

	/// <summary>
	/// Throws left in the current volley. RPCHardIzzyMakeAction overwrites it with the sent count,
	/// or with -1 for non-barrel actions; MakeAction decrements it and an interrupting hit zeroes
	/// it.
	/// </summary>
	private int i_currentBarrels;
	/// <summary>
	/// Counts down once per interrupted barrel volley; when it is zero at the end of a walk the
	/// boss bathes instead of throwing, and a finished bath refills it from the setup.
	/// </summary>
	private int i_currentHitsToStun;

	/// <summary>
	/// When the action countdown expires, true means start the bath or a volley, and false means
	/// pick a new walk.
	/// </summary>
	private bool b_startDelay;
	/// <summary>
	/// Makes the next throw use attackInfo_throwBarrelsFirst; set at the end of a walk and cleared
	/// by that throw.
	/// </summary>
	private bool b_firstBarrel;
	private bool b_startBarrel;

	/// <summary>
	/// Becomes true after the first spot sequence is built, so go_startSpot is only prepended once.
	/// </summary>
	private bool b_firstAttack;

	/// <summary>
	/// Gate for LateUpdate; nothing but the turn-on check runs until StartBattle sets it.
	/// </summary>
	private bool b_startBattle;

	//Movements
	private bool b_lockedUp;
	/// <summary>
	/// With b_lockedUp, these flags mark the directions still to travel toward the current target.
	/// SelectNewSpots and RPCHardIzzyStartWalk set them, MovimentationProcessor clears each once
	/// that axis reaches or passes the target, and arrival means all four are false.
	/// </summary>
	private bool b_lockedDown;
	private bool b_lockedLeft;
	private bool b_lockedRight;

	/// <summary>
	/// True while the matching fade coroutine runs, so ScreenColor and LateUpdate do not restart a
	/// fade already in progress.
	/// </summary>
	private bool b_makeBWInAction;
	private bool b_makeColorInAction;
	/// <summary>
	/// Length of each colour fade in frame-time units; zero makes both fades jump straight to their
	/// end value.
	/// </summary>
	public float f_pbTime;
	/// <summary>
	/// Lets only the first hit that interrupts a volley count toward stun; cleared whenever a new
	/// volley is sent.
	/// </summary>
	private bool b_validHitForStun;

	/// <summary>
	/// Vertical bounds that CalculateValidPoint passes to the collision map, keeping the walk
	/// between these y values.
	/// </summary>
	private float f_lowerLimit = 5f;
	private float f_upperLimit = 90f;

	//Times
	private float f_currentBossActionTime;
	/// <summary>
	/// f_currentBossActionTime above counts down to the next action and is parked at -1 once fired,
	/// which ActionProcessor treats as nothing pending; this field holds the stun time left.
	/// </summary>
	private float f_currentTimeToRecoveryFromStun;
	/// <summary>
	/// Time left in the current flinch; only counted down in RECEIVE_DAMAGE and zeroed in every
	/// other state.
	/// </summary>
	private float f_currentTimeToRecoveryFromDamage;

	//Spots
	private float f_firstRangeValue;
	/// <summary>
	/// Life thresholds from StartBattle: life below the first gives MID, below the second gives
	/// LOW, which assumes the first is not smaller than the second.
	/// </summary>
	private float f_secondRangeValue;
	/// <summary>
	/// Current walk target; when null, the next walking frame asks SelectNewSpots for a new
	/// sequence.
	/// </summary>
	private GameObject go_targetPosition;
	private Vector2 v2_direction;

	//Spot List
	private List<GameObject> list_spotsSequence = new List<GameObject>();

	//VO
	private HardIzzyVO vo_recycleVo;
	/// <summary>
	/// vo_recycleVo is the single VO instance reused by GetHardIzzyVO; this list is scratch space
	/// reused by FillFromHardIzzyVO to track barrels not yet matched to a remote target.
	/// </summary>
	private List<ExplosiveBarrel> list_voTest = new List<ExplosiveBarrel>();

	/// <summary>
	/// Decides whether an attack may hit the boss. The attacker's ground point must sit inside a
	/// lane band, either the default contact lanes or the attack's custom lanes. BATHING_FULL and
	/// an attack already marked as having hit this target reject at once. After that, friendly fire
	/// or opposite sides allow the hit, and the height and defense checks can still veto it.
	/// </summary>
	public override bool GenericHitConfirmation (AttackInfo attackInfo, bool friendlyFire, bool isEnemy, Vector2 otherGroundReference)
	{
		bool b_returnValue = false;

		//Get attack level, specifications of attacks (y float value to hit detection)
		float f_lowerLane = PlayerColliderInfo.C_f_contactLowerLane;
		float f_upperLane = PlayerColliderInfo.C_f_contactUpperLane;

		bool ignoreDamageForMultiHit = false;

		if (attackInfo != null)
		{
			ignoreDamageForMultiHit = attackInfo.GetIgnoreDamageForMultiHit(this);

			if (attackInfo.GetAttackConfigurations() != null &&
				attackInfo.GetAttackConfigurations().b_enableCustomLane)
			{
				f_lowerLane = attackInfo.GetAttackConfigurations().f_lowerLane;
				f_upperLane = attackInfo.GetAttackConfigurations().f_upperLane;
			}
		}

		bool b_objectInLaner = CheckObjectInLane(otherGroundReference, f_lowerLane, f_upperLane);

		if (!b_objectInLaner || 
			GetPlayerState() == PLAYER_STATE.BATHING_FULL ||
			ignoreDamageForMultiHit)
		{
			return b_returnValue;
		}

		//Check if both players are enemies
		//or if this attack ignores friendly fire
		if (friendlyFire ||
			((PlayerIsEnemy() && !isEnemy) ||
			(!PlayerIsEnemy() && isEnemy)))
		{
			// Opposite sides: exactly one of the boss and the attacker counts as an enemy.
			b_returnValue = true;
		}

        if(attackInfo != null &&
            attackInfo.GetAttackConfigurations() != null)
        {
            AttackConfigurations attackConfigurations = attackInfo.GetAttackConfigurations();

            //Check height damage
            if (attackConfigurations.b_heightDamage)
            {
                // A positive f_height misses an airborne boss above that height, for example
                // f_height 2 with the boss 3 units up. A negative f_height demands at least its
                // absolute height, so -1.5 misses a boss under 1.5 units up.
                float f_height = Mathf.Abs(GetTransformPosition().y - GetGroundReference().y);

                if (attackConfigurations.f_height >= 0 &&
                    InAir &&
                    f_height > attackConfigurations.f_height)
                {
                    b_returnValue = false;
                }
                else if (attackConfigurations.f_height < 0 &&
                    f_height < Mathf.Abs(attackConfigurations.f_height))
                {
                    b_returnValue = false;
                }
            }

            //Check attack defense
            if (AttackInAction &&
                GetLastAttackInfo() != null &&
                GetLastAttackInfo().GetAttackConfigurations() != null)
            {
                // While the boss is attacking, its own attack's defense beats any incoming attack
                // value lower than it; an equal value still hits.
                if (attackConfigurations.i_attack < GetLastAttackInfo().GetAttackConfigurations().i_defense)
                {
                    b_returnValue = false;
                }
            }
        }

		return b_returnValue;
	}

	/// <summary>
	/// Raises CONFIRM_HIT, then plays the hit sound of the boss's last attack when asked; that
	/// attack info must have configurations for the sound lookup.
	/// </summary>
	public override void ConfirmHit (BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound)
	{
		if (CONFIRM_HIT != null)
		{
			CONFIRM_HIT(this, other);
		}

		//Sound
		if (GetLastAttackInfo() != null &&
			playSound)
		{
			PlayAudio(GetLastAttackInfo().GetAttackConfigurations().audioS_hit, 0, false);
		}
	}

	/// <summary>
	/// Applies a hit that has already passed the checks above. It shows a spark, raises
	/// RECEIVE_HIT, plays the hurt sound and registers the boss on the attack info. It then picks a
	/// reaction and damage factor by state. Only the owner subtracts life; unless blockRPC is set
	/// and when the attacker is owned locally, the hit is forwarded to the other clients.
	/// </summary>
	public override bool ReceiveHit (BoxCollider myCollider, BoxCollider otherCollider, PlayerController hitMe, AttackInfo receivedAttackInfo, Vector3 damageOrigin, bool forceHitSuccess, bool blockRPC = false)
	{
		bool b_receiveNow = GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE ? true : false;

		// No receive hit
		if (receivedAttackInfo == null)
		{
			return false;
		}

		AttackConfigurations attackConfig = receivedAttackInfo.GetAttackConfigurations();

		if (attackConfig == null)
		{
			return false;
		}

		tk2dSprite attackerSprite = null;
		bool b_owner = false;

		if (hitMe != null)
		{
			if (hitMe is NormalPlayerController)
			{
				NormalPlayerController normalController = (NormalPlayerController) hitMe;
			
				if(normalController != null &&
					normalController.GetPlayerAnimation() != null)
				{
					attackerSprite = normalController.GetPlayerAnimation().GetSprite();
				}
			}
			
			b_owner = hitMe.GetPlayerIsOwner();
		}

		//Spark hit
		Vector2 hitSparkPosition = ShowHitSpark(myCollider, otherCollider, attackerSprite, attackConfig.enum_hitSpark);
		// False when the damage origin lies to the right of the boss; each branch below assigns
		// its negation to OrientationIsRight so the boss turns toward the attacker.
		bool orientation = damageOrigin.x - transform.position.x > 0 ? false : true;

		if (RECEIVE_HIT != null)
		{
			RECEIVE_HIT(this, hitMe);
		}
		PlayReceiveHitSound();

		float f_damageValue = 0f;

		receivedAttackInfo.AddTargetToCancelHits(this);

		switch (GetPlayerState ()) 
		{
		case PLAYER_STATE.ATTACK:
			{
				// Only a barrel volley reacts: the boss flinches, the remaining throws are dropped
				// and, on the owner, the first hit of the volley counts toward stun. During an
				// area attack f_damageValue stays 0, so those hits take no life.
				if (enum_currentAction == ACTION_TYPE.ATTACK_BARRELS)
				{
					OrientationIsRight = !orientation;

					AttackInAction = false;

					string str_hitAnimation = list_hitWithGlasses [Random.Range (0, list_hitWithGlasses.Count)];
					GetPlayerAnimation ().PlayAnimation (str_hitAnimation, false, false);
					f_currentTimeToRecoveryFromDamage = attackConfig.f_timeToRecoveryFromDamage;
					i_currentBarrels = 0;
					f_damageValue = attackConfig.f_damage * GetCurrentSetup().f_damageFactorOutOfStun;

					if (GetPlayerIsOwner() &&
						!b_validHitForStun)
					{
						b_validHitForStun = true;
						i_currentHitsToStun--;
					}

					enum_currentAction = ACTION_TYPE.NONE;
					enum_playerState = PLAYER_STATE.RECEIVE_DAMAGE;
				}

				break;
			}
		// A hit while preparing the bath breaks it into STUN_INITIAL with the in-stun damage
		// factor, and the other clients are told.
		case PLAYER_STATE.BATHING_PREPARING:
			{
				enum_playerState = PLAYER_STATE.STUN_INITIAL;
				f_damageValue = attackConfig.f_damage * GetCurrentSetup().f_damageFactor;

				RPCSendHardIzzyStunStart();

				break;
			}
		case PLAYER_STATE.STUN:
			{
				// While stun time remains, a hit flinches into RECEIVE_DAMAGE; LifeProcessor keeps
				// the stun timer running there and returns to STUN when the flinch ends. With no
				// stun left, the hit only deals damage.
				if (f_currentTimeToRecoveryFromStun > 0)
				{
					OrientationIsRight = !orientation;

					string str_hitAnimation = list_hit [Random.Range (0, list_hit.Count)];
					GetPlayerAnimation ().PlayAnimation (str_hitAnimation, false, false);
					f_currentTimeToRecoveryFromDamage = attackConfig.f_timeToRecoveryFromDamage;
					f_damageValue = attackConfig.f_damage * GetCurrentSetup().f_damageFactor;

					enum_currentAction = ACTION_TYPE.NONE;
					enum_playerState = PLAYER_STATE.RECEIVE_DAMAGE;
				}
				else
				{
					f_damageValue = attackConfig.f_damage * GetCurrentSetup().f_damageFactor;
				}

				break;
			}
		case PLAYER_STATE.RECEIVE_DAMAGE: 
			{
				// A hit during a stunned flinch restarts the flinch; a hit during a plain flinch
				// only deals out-of-stun damage without restarting it.
				if (f_currentTimeToRecoveryFromStun > 0) 
				{
					OrientationIsRight = !orientation;

					string str_hitAnimation = list_hit [Random.Range (0, list_hit.Count)];
					GetPlayerAnimation ().PlayAnimation (str_hitAnimation, false, false);
					f_currentTimeToRecoveryFromDamage = attackConfig.f_timeToRecoveryFromDamage;
					f_damageValue = attackConfig.f_damage * GetCurrentSetup().f_damageFactor;

					enum_currentAction = ACTION_TYPE.NONE;
					enum_playerState = PLAYER_STATE.RECEIVE_DAMAGE;
				}
				else
				{
					f_damageValue = attackConfig.f_damage * GetCurrentSetup().f_damageFactorOutOfStun;
				}

				break;
			}
        // A hit while idle makes the boss answer at once with the glasses area attack. For
        // example, f_damage 10 with f_damageFactorOutOfStun 0.5 deals 5.
        case PLAYER_STATE.IDLE:
            {
                OrientationIsRight = !orientation;
                f_damageValue = attackConfig.f_damage * GetCurrentSetup().f_damageFactorOutOfStun;
                RPCSendHardIzzyMakeAction(ACTION_TYPE.ATTACK_AREA_FROM_BARRELS);
                break;
            }
		// Walking, the stun intro, the bath rainbow, recovery and death take damage with no state
		// change.
		default: 
			{
				f_damageValue = attackConfig.f_damage * GetCurrentSetup().f_damageFactorOutOfStun;
				break;
			}
		}

		if (GetPlayerIsOwner())
		{
			// Other clients receive the new life through RPCHardIzzyReceiveHit instead of
			// subtracting it themselves.
			CurrentLife -= f_damageValue;
		}

		if (!blockRPC && b_owner)
		{
			// blockRPC is true when this method is replayed from RPCHardIzzyReceiveHit, which
			// stops the hit from echoing back.
			RPCSendHardIzzyReceiveHit(hitMe, receivedAttackInfo, damageOrigin, CurrentLife, CurrentStun, forceHitSuccess, hitSparkPosition);
		}

		return true;
	}

	public override void PlayReceiveHitSound ()
	{
		PlayAudio(HardIzzyAudioBank.BOSS_SFX.RECEIVE_HIT, 0, false);
	}

	/// <summary>
	/// Prepares the boss before any Start: full special, no stun, no speed, hidden hit sparks, and
	/// the animation event handlers that drive the state machine. Each collider info is pointed
	/// back at this controller so its contacts reach it.
	/// </summary>
	private void Awake()
	{
		CurrentSpecial = GetMaxSpecial();
		CurrentStun = 0f;

		SetCurrentSpeed(Vector3.zero);

		//List
		if (list_hitSparks != null)
		{
			foreach (tk2dSpriteAnimator anim in list_hitSparks)
			{
				anim.gameObject.SetActive(false);
				anim.AnimationCompleted += HitSparkAnimationCompleted;
			}
		}

		if (GetPlayerAnimation() != null)
		{
			GetPlayerAnimation().ActionAnimationCompleted += this.AnimationCompleted;
			GetPlayerAnimation().ActionAnimationEventTriggered += this.AnimationEventTriggered;
		}

		if (list_colliders != null)
		{
			foreach (HardIzzyColliderInfo colliderInfo in list_colliders)
			{
				colliderInfo.SetPlayerController(this);
			}
		}

		//Orientation
		if (GetPlayerAnimation() != null)
		{
			OrientationIsRight = GetPlayerAnimation().GetFirstOrientationIsRight();
		}
	}

	/// <summary>
	/// Finds the stage controller and audio bank when they are not assigned, sets the ground
	/// reference to the spawn point, and starts the battle if it is already switched on. It also
	/// subscribes to master-client changes.
	/// </summary>
	private void Start()
	{
		if (stageController_stageController == null)
		{
			stageController_stageController = GameObject.FindObjectOfType<StageController>();
		}
		
		if (stageController_stageController != null)
		{
			RegisterShakeCam();
		}
		
		SetGroundReference(transform.position);

		if (audioBank_myBank == null)
		{
			MasterAudioBank masterBank = GameObject.FindObjectOfType<MasterAudioBank>();
			
			if (masterBank != null)
			{
				audioBank_myBank = masterBank.GetAudioBank(enum_bankId);
			}
		}
		
		InitializeVolumes();
		
		OrientationIsRight = b_initialOrientationIsRight;
		AnimationProcessor();

        if (b_turnOn)
        {
            StartBattle();
        }

        PhotonManager.OnMasterClientSwitchedEvent += MasterChange;
	}

    /// <summary>
    /// Sets the boss up for a fight. Difficulty picks the BossLife and the player count picks life
    /// and thresholds; four players are assumed without a stage controller. A count outside 1–4, or
    /// a difficulty with no match, keeps the 99999 defaults. The owner then starts walking and
    /// tells the other clients, which stay idle until the owner's walk RPC.
    /// </summary>
    public void StartBattle()
    {
        b_turnOn = true;
        b_startBattle = true;

        //Get life configuration
        BossLife configBossLife = null;

        switch (GameState.currentDifficulty)
        {
            case GameState.Game_Difficulty.IZZY:
                {
                    configBossLife = bossLife_easy;
                    break;
                }
            case GameState.Game_Difficulty.NORMAL:
                {
                    configBossLife = bossLife_normal;
                    break;
                }
            case GameState.Game_Difficulty.HARD:
                {
                    configBossLife = bossLife_hard;
                    break;
                }
            case GameState.Game_Difficulty.ELITE:
                {
                    configBossLife = bossLife_elite;
                    break;
                }
        }

        //Players count
        int i_countPlayers = 4;

        //Life values
        float f_lifeValue = 99999;
        float f_rangeFirstValue = 99999;
        float f_rangeSecondValue = 99999;

        if (configBossLife != null)
        {
            if (GetStageController() != null)
            {
                i_countPlayers = GetStageController().GetPlayers().Count;
            }

            switch (i_countPlayers)
            {
                case 1:
                    {
                        f_lifeValue = configBossLife.f_lifeForOnePlayer;
                        f_rangeFirstValue = configBossLife.f_firstRangeForOnePlayer;
                        f_rangeSecondValue = configBossLife.f_secondRangeForOnePlayer;
                        break;
                    }
                case 2:
                    {
                        f_lifeValue = configBossLife.f_lifeForTwoPlayer;
                        f_rangeFirstValue = configBossLife.f_firstRangeForTwoPlayer;
                        f_rangeSecondValue = configBossLife.f_secondRangeForTwoPlayer;
                        break;
                    }
                case 3:
                    {
                        f_lifeValue = configBossLife.f_lifeForThreePlayer;
                        f_rangeFirstValue = configBossLife.f_firstRangeForThreePlayer;
                        f_rangeSecondValue = configBossLife.f_secondRangeForThreePlayer;
                        break;
                    }
                case 4:
                    {
                        f_lifeValue = configBossLife.f_lifeForFourPlayer;
                        f_rangeFirstValue = configBossLife.f_firstRangeForFourPlayer;
                        f_rangeSecondValue = configBossLife.f_secondRangeForFourPlayer;
                        break;
                    }
                default:
                    {
                        f_lifeValue = 99999;
                        f_rangeFirstValue = 99999;
                        f_rangeSecondValue = 99999;
                        break;
                    }
            }
        }

        CurrentLife = f_lifeValue;
        f_firstRangeValue = f_rangeFirstValue;
        f_secondRangeValue = f_rangeSecondValue;
        f_maxLife = CurrentLife;
        // Must come before GetCurrentSetup below, which returns the Basic setup only while the
        // level is HIGH.
        SetLifeLevel(LIFE_LEVEL.HIGH);

        i_currentHitsToStun = GetCurrentSetup().i_maxHitsToStun;

        //Start wave setup
        if (wave_myWave != null)
        {
            wave_myWave.gameObject.SetActive(true);
            wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
            wave_myWave.StartWave();
        }

        if (GetPlayerIsOwner())
        {
            enum_playerState = PLAYER_STATE.WALK;
            RPCSendHardIzzyTurnOn();
        }

        // Records ownership so that LateUpdate can detect a change later.
        PhotonViewIsMine = GetPlayerIsOwner();
    }

	/// <summary>
	/// Per-frame driver. Collider adjustment runs before life, action and movement so hits use the
	/// current frame's boxes. It also spawns wave enemies, forces a facing, drives the screen
	/// colour and notices ownership changes.
	/// </summary>
	private void LateUpdate()
	{
        if (!b_startBattle)
        {
            if (b_turnOn)
            {
                StartBattle();
            }
            return;
        }

		// A pause freezes the boss only offline; a special in action freezes it in either mode
		// while the animation keeps updating.
		if (GetStopedUpdateProcessor() ||
		    ((StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction))          
		{
			EnableAllSFX(false);
			
			if ((StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction)
			{
				AnimationProcessor();
			}
			
			return;
		}
		
		EnableAllSFX(true);

		// Per-frame hit flags are cleared before this frame's processing.
		ReciveDamageInThisFrame = false;
		HitConfirmation = false;

		AdjustCollidersAndPivos();
		LifeProcessor();
		ActionProcessor();
		MovimentationProcessor();

        //Wave
        if (!b_disableWaves && GetPlayerState() != PLAYER_STATE.DEAD_TIME &&
            !DeadActionStartCalled && !DeadActionFinishCalled && GetPlayerIsOwner() && wave_myWave != null)
        {
            // Only the owner calls wave enemies, and only while the boss is alive.
            wave_myWave.CallEnemies();
        }

		//Orientation fixed on platform
		if (enum_playerState != PLAYER_STATE.WALK &&
			enum_playerState != PLAYER_STATE.STUN &&
			enum_playerState != PLAYER_STATE.RECEIVE_DAMAGE &&
			enum_playerState != PLAYER_STATE.DEAD_TIME)
		{
			// In every state except these four the boss is forced to face left, whatever facing a
			// hit or walk set earlier.
			OrientationIsRight = false;
		}

		AnimationProcessor();

		// Stun drains the screen toward black-and-white; colour returns only when death starts.
		// Because this is an else-if, colour cannot come back while the boss is still stunned.
		if ((GetPlayerState() == PLAYER_STATE.STUN ||
		    GetPlayerState() == PLAYER_STATE.STUN_INITIAL) &&
		    !b_makeBWInAction)
		{
		    ScreenColor(false);
		}
		else if (DeadActionStartCalled || DeadActionFinishCalled)
		{
		    if (!b_makeColorInAction)
		    {
		        ScreenColor(true);
		    }
		}

		// If you stop being the owner
		if (PhotonViewIsMine != GetPlayerIsOwner())
		{
			// ChangeOwner runs on any ownership flip but only acts on the client that became
			// owner.
			ChangeOwner();
		}
		
		PhotonViewIsMine = GetPlayerIsOwner();
	}

	/// <summary>
	/// Shows stun stars on non-owners from the synced state and timers, then runs the flinch and
	/// stun timers by state. It starts death once life is gone and moves the life level between
	/// HIGH, MID and LOW against the two thresholds, refreshing the wave lists whenever the level
	/// changes.
	/// </summary>
	protected override void LifeProcessor ()
	{
		if (!GetPlayerIsOwner() &&
		    GetPlayerAnimation() != null &&
		    GetPlayerAnimation() is HardIzzyAnimation)
		{
			if (GetPlayerState() != PLAYER_STATE.STUN &&
			    f_currentTimeToRecoveryFromStun <= 0)
			{
				HardIzzyAnimation hardAnim = (HardIzzyAnimation) GetPlayerAnimation();
				hardAnim.EnableStarsParticle(false);
			}
			else
			{
				HardIzzyAnimation hardAnim = (HardIzzyAnimation) GetPlayerAnimation();
				hardAnim.EnableStarsParticle(true);
			}
		}

		//Times
		if (GetPlayerState() == PLAYER_STATE.STUN_INITIAL)
		{
			// Timers stay at zero until the STUN_INITIAL animation completes and sets the stun
			// time.
			f_currentTimeToRecoveryFromDamage = 0f;
			f_currentTimeToRecoveryFromStun = 0f;
		}
		else if (GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE)
		{
			// Both timers run during a stunned flinch. For example, a 0.4 flinch with 1.0 stun
			// left returns to STUN with about 0.6 left; a flinch without stun ends in the owner's
			// counter area attack.
			f_currentTimeToRecoveryFromDamage -= GetFrameTime();

			bool stunned = false;

			//Stun time
			if (f_currentTimeToRecoveryFromStun > 0)
			{
				stunned = true;
				f_currentTimeToRecoveryFromStun -= GetFrameTime();
			}

			//Damage animation time
			if (f_currentTimeToRecoveryFromDamage <= 0)
			{
				f_currentTimeToRecoveryFromDamage = 0;

				if (GetPlayerIsOwner())
				{
					if (stunned)
					{
						enum_playerState = PLAYER_STATE.STUN;
					}
					else
					{
						RPCSendHardIzzyMakeAction(ACTION_TYPE.ATTACK_AREA_FROM_BARRELS);
					}
				}
			}
			else if (f_currentTimeToRecoveryFromStun <= 0 &&
				stunned)
			{
				// The stun ran out before the flinch ended, so the flinch is dropped and STUN's
				// own branch fires the from-stun area attack on the next frame.
				f_currentTimeToRecoveryFromDamage = 0;
				enum_playerState = PLAYER_STATE.STUN;
			}
		}
		else if (GetPlayerState() == PLAYER_STATE.STUN)
		{
			f_currentTimeToRecoveryFromDamage = 0f;

			f_currentTimeToRecoveryFromStun -= GetFrameTime();
			if (f_currentTimeToRecoveryFromStun <= 0)
			{
				f_currentTimeToRecoveryFromStun = 0;

				if (GetPlayerIsOwner())
				{
					// Sent every frame while the state stays STUN, until the action arrives and
					// MakeAction switches the state to ATTACK.
					RPCSendHardIzzyMakeAction(ACTION_TYPE.ATTACK_AREA_FROM_STUN);
				}
			}
		}
		else
		{
			f_currentTimeToRecoveryFromDamage = 0;
			f_currentTimeToRecoveryFromStun = 0;
		}

		//Dead!
		if (CurrentLife <= 0 && GetPlayerIsOwner())
		{
			// A start flag left over from a state other than DEAD_TIME is cleared so that
			// DeadStart can run again.
			if (DeadActionStartCalled && 
				GetPlayerState() != PLAYER_STATE.DEAD_TIME)
			{
				DeadActionStartCalled = false;
			}

			if (!DeadActionStartCalled)
			{
				DeadStart();
			}
		}

		//Life
		if (CurrentLife >= f_secondRangeValue &&
			CurrentLife >= f_firstRangeValue &&
			GetCurrentLifeLevel() != LIFE_LEVEL.HIGH)
		{
			SetLifeLevel(LIFE_LEVEL.HIGH);

			if (wave_myWave != null)
			{
				wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			}
		}
		else if (CurrentLife < f_firstRangeValue &&
			CurrentLife >= f_secondRangeValue &&
			GetCurrentLifeLevel() != LIFE_LEVEL.MID)
		{
			SetLifeLevel(LIFE_LEVEL.MID);

			if (wave_myWave != null)
			{
				wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			}
		}
		else if (CurrentLife < f_secondRangeValue &&
			GetCurrentLifeLevel() != LIFE_LEVEL.LOW)
		{
			SetLifeLevel(LIFE_LEVEL.LOW);

			if (wave_myWave != null)
			{
				wave_myWave.ForceLists(GetCurrentSetup().waveConfig_Config);
			}
		}
	}
	
	/// <summary>
	/// Moves the boss toward the current target at the setup speed, clamps it to the collision map
	/// and tests arrival through the lock flags. On arrival it snaps to the spot, then either takes
	/// the next spot or goes idle with a stay time before a bath or a barrel volley.
	/// </summary>
	protected override void MovimentationProcessor ()
	{
		if (GetPlayerState() != PLAYER_STATE.WALK ||
			AttackInAction)
		{
			return;
		}

		//Target
		if (go_targetPosition == null)
		{
			// On the owner this builds and broadcasts a new sequence; a non-owner returns without
			// change and waits for RPCHardIzzyStartWalk.
			SelectNewSpots(true);
			return;
		}
		
		Vector2 v2_targetPosition = go_targetPosition.transform.position;
		// This step uses Time.deltaTime, while the action and recovery timers use GetFrameTime.
		Vector3 v3_currentVelocity = (v2_targetPosition - GetGroundReference()).normalized * GetCurrentSetup().f_velocity;
		transform.Translate(v3_currentVelocity * Time.deltaTime);

		//Colision
		Vector2 v2_validPoint = CalculateValidPoint(transform.position);
		transform.position = v2_validPoint;
		SetGroundReference(transform.position);

		//Perfect position verify
		Vector2 v2_currentPosition = GetGroundReference();
		// While walking, the star attack is the current attack info.
		attackInfo_currentAttack = attackInfo_starAttack;

		//Bounce verify
		if (v2_currentPosition.x <= v2_targetPosition.x)
		{
			// A lock clears once its axis reaches or passes the target, so overshooting counts as
			// arrival; a boss that started left of the target clears b_lockedRight at any x at or
			// beyond the target's x.
			b_lockedLeft = false;
		}
		if (v2_currentPosition.x >= v2_targetPosition.x)
		{
			b_lockedRight = false;
		}
		
		if (v2_currentPosition.y <= v2_targetPosition.y)
		{
			b_lockedDown = false;
		}
		if (v2_currentPosition.y >= v2_targetPosition.y)
		{
			b_lockedUp = false;
		}

		bool b_sinalized = b_lockedLeft || b_lockedRight || b_lockedUp || b_lockedDown;

		if (!b_sinalized)
		{
			// Snapping removes any overshoot before the next leg or the idle stay.
			transform.position = v2_targetPosition;
			SetGroundReference(transform.position);

			if (list_spotsSequence.Count <= 0)
			{
				// With no stun hits left the boss waits f_stayTimeToStartBath and then bathes;
				// otherwise it waits f_stayTimeToStartThrowBarrels and then starts a volley.
				if (i_currentHitsToStun <= 0)
				{
					b_startDelay = true;
					enum_playerState = PLAYER_STATE.IDLE;
					enum_currentAction = ACTION_TYPE.BATHING;
					f_currentBossActionTime = GetCurrentSetup().f_stayTimeToStartBath;
				}
				else
				{
					b_startDelay = true;
					enum_playerState = PLAYER_STATE.IDLE;
					b_firstBarrel = true;
					f_currentBossActionTime = GetCurrentSetup().f_stayTimeToStartThrowBarrels;
				}
			}
			else
			{
				SelectNewSpots(false);
				enum_playerState = PLAYER_STATE.WALK;
			}
		}
	}
	
	/// <summary>
	/// On the owner only, counts down f_currentBossActionTime while the boss is not hurt, stunned
	/// or attacking. On expiry it parks the timer at -1 and, depending on b_startDelay, starts bath
	/// preparation, starts a barrel volley or starts a new walk.
	/// </summary>
	protected override void ActionProcessor ()
	{
		if (GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE ||
			GetPlayerState() == PLAYER_STATE.STUN ||
            GetPlayerState() == PLAYER_STATE.STUN_INITIAL ||
			!GetPlayerIsOwner() ||
			AttackInAction)
		{
			return;
		}

		//Countdown to start new action
		if (f_currentBossActionTime < 0)
		{
			return;
		}
		
		f_currentBossActionTime -= GetFrameTime();
		if (f_currentBossActionTime <= 0)
		{
			f_currentBossActionTime = -1;
			
			if (b_startDelay)
			{
				if (enum_currentAction == ACTION_TYPE.BATHING)
				{
                    RPCSendHardIzzyBathingPreparing(GetGroundReference(), GetTransformPosition());
				}
				else
				{
					// Random.Range on ints excludes its upper bound, so i_maxBarrels 3 gives 4 and
					// a count from the minimum to 3; a maximum of 0 or less gives an upper bound
					// of 1.
					int i_maxCount = GetCurrentSetup().i_maxBarrels > 0 ? GetCurrentSetup().i_maxBarrels + 1 : 1;
					i_currentBarrels = Random.Range (GetCurrentSetup().i_minBarrels, i_maxCount);
					// The count travels with the action, and RPCHardIzzyMakeAction writes it into
					// i_currentBarrels on every client before MakeAction decrements it.
					RPCSendHardIzzyMakeAction(ACTION_TYPE.ATTACK_BARRELS, i_currentBarrels);
					// A new volley allows one more hit toward stun.
					b_validHitForStun = false;
				}
			}
			else
			{
				SelectNewSpots(true);
				enum_playerState = PLAYER_STATE.WALK;
			}
		}
	}

	/// <summary>
	/// Draws the sprite even while a special is running, then updates and layer-sorts the animation
	/// unless animation updates are stopped.
	/// </summary>
	protected override void AnimationProcessor ()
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
	/// Asks the stage collision map for the nearest valid point inside a box 1000 units to either
	/// side of the boss, between the y limits. Without a stage controller or map, the point comes
	/// back unchanged.
	/// </summary>
	private Vector2 CalculateValidPoint (Vector2 point)
	{
		//Create the struct
		CollisionStruct collision = new CollisionStruct();
		
		//Get x and y axys input
		collision.v2_point = point;

		if (GetStageController() != null &&
			GetStageController().GetCollisionMap() != null)
		{
			//AABB limits
			AABBObject limits = new AABBObject(new Vector2(transform.position.x - 1000, f_lowerLimit),
			                                   new Vector2(transform.position.x + 1000, f_upperLimit));

			//Colision case
			collision = GetStageController().GetCollisionMap().GetValidPoint(collision.v2_point, limits);
		}
		
		return collision.v2_point;
	}
	
	/// <summary>
	/// Advances the state machine when a clip ends. Throws repeat until none remain, then the boss
	/// idles with b_startDelay false so the next countdown starts a walk. The stun chain runs from
	/// the area attack to RECOVERY, then to the recovery area attack, then to BATHING_FULL, and
	/// back to IDLE with stun hits refilled. Bath preparation goes to the rainbow and then to IDLE,
	/// and the death clip finishes death.
	/// </summary>
	protected override void AnimationCompleted (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		//Logica de ataque

		if (AttackInAction)
		{
			if (enum_currentAction == ACTION_TYPE.ATTACK_BARRELS)
			{
				AttackInAction = false;

				//Logica que verifica se para ataque ou continua
				if (i_currentBarrels <= 0)
				{
					b_startDelay = false;
					enum_currentAction = ACTION_TYPE.NONE;
					enum_playerState = PLAYER_STATE.IDLE;
					f_currentBossActionTime = GetCurrentSetup().f_stayTimeAfterThrowBarrels;
				}
				else
				{
					// Non-owners wait idle for the owner's next throw RPC.
					enum_currentAction = ACTION_TYPE.NONE;
					enum_playerState = PLAYER_STATE.IDLE;

					//Envia novamente
					if (GetPlayerIsOwner())
					{
						RPCSendHardIzzyMakeAction(ACTION_TYPE.ATTACK_BARRELS, i_currentBarrels);
					}
				}
			}
			else if (enum_currentAction == ACTION_TYPE.ATTACK_AREA_FROM_BARRELS)
			{
				AttackInAction = false;
				b_startDelay = false;
				enum_playerState = PLAYER_STATE.IDLE;

				f_currentBossActionTime = GetCurrentSetup().f_stayTimeAfterAreaAttackInNomalHits;

				enum_currentAction = ACTION_TYPE.NONE;
			}
			else if (enum_currentAction == ACTION_TYPE.ATTACK_AREA_FROM_STUN)
			{
				enum_playerState = PLAYER_STATE.RECOVERY;
				enum_currentAction = ACTION_TYPE.NONE;
				AttackInAction = false;
			}
			else if (enum_currentAction == ACTION_TYPE.ATTACK_AREA_FROM_RECOVERY)
			{
				enum_playerState = PLAYER_STATE.BATHING_FULL;
				enum_currentAction = ACTION_TYPE.NONE;
				AttackInAction = false;
			}
		}
		else
		{
			if (GetPlayerState() == PLAYER_STATE.BATHING_PREPARING)
			{
				enum_playerState = PLAYER_STATE.BATHING_RAINBOW;
				enum_currentAction = ACTION_TYPE.NONE;
			}
			else if (GetPlayerState() == PLAYER_STATE.BATHING_RAINBOW)
			{
				i_currentHitsToStun = GetCurrentSetup().i_maxHitsToStun;
				b_startDelay = false;
				enum_playerState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
				f_currentBossActionTime = GetCurrentSetup().f_stayTimeAfterBath;
			}
			else if (GetPlayerState() == PLAYER_STATE.STUN_INITIAL)
			{
				enum_playerState = PLAYER_STATE.STUN;
				f_currentTimeToRecoveryFromStun = GetCurrentSetup().f_timeToRecoveryFromStun;
				// The stun sound loops on channel 1 until MakeAction stops it for the from-stun
				// area attack.
				PlayAudio(HardIzzyAudioBank.BOSS_SFX.STUN, 1, true);

				//Stun stars
				if (GetPlayerAnimation() != null &&
					GetPlayerAnimation() is HardIzzyAnimation)
				{
					HardIzzyAnimation hardAnim = (HardIzzyAnimation) GetPlayerAnimation();
					hardAnim.EnableStarsParticle(true);
				}
			}
			else if (GetPlayerState() == PLAYER_STATE.RECOVERY)
			{
				// This goes through MakeAreaAttack, which clears AttackInAction first so the
				// following MakeAction is not ignored.
				MakeAreaAttack(ACTION_TYPE.ATTACK_AREA_FROM_RECOVERY);
			}
			else if (GetPlayerState() == PLAYER_STATE.BATHING_FULL)
			{
				i_currentHitsToStun = GetCurrentSetup().i_maxHitsToStun;
				b_startDelay = false;
				enum_playerState = PLAYER_STATE.IDLE;
				enum_currentAction = ACTION_TYPE.NONE;
				f_currentBossActionTime = GetCurrentSetup().f_stayTimeAfterBath;
			}
			else if (GetPlayerState() == PLAYER_STATE.DEAD_TIME)
			{
				DeadFinish();
			}
		}
	}
	
	/// <summary>
	/// Reads the event string of the triggered frame. Spaces are removed and the text is split on
	/// "||", so "MakeColor || ClipSpin" fades to colour and plays the spin sound from one frame.
	/// </summary>
	protected override void AnimationEventTriggered (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber)
	{
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNumber);
		
		string[] seperator = new string[] {"||"};
		string[] parts = frame.eventInfo.Replace(" ", string.Empty).Split(seperator, System.StringSplitOptions.None);
		
		foreach (string eventName in parts)
		{
			if (eventName == "MakeColor")
			{
				ScreenColor(true);
			}
			else if (eventName == "MakeBlackWhite")
			{
				ScreenColor(false);
			}
			else if (eventName == "CreateEnergyBall")
			{
				// Every P_BULLET custom collider on the current sprite frame takes one free barrel
				// from the pool and places it at that collider's origin, mirrored when the boss
				// faces left; with no free barrel nothing is thrown.
				foreach (tk2dSpriteColliderDefinition colliderDef in GetPlayerAnimation().GetSprite().CurrentSprite.customColliders)
				{
					switch (colliderDef.name)
					{
					case "P_BULLET":
					{
						ExplosiveBarrel newBarrel = ThrownBarrel();
						
						if (newBarrel != null)
						{
							newBarrel.SetGroundReference(GetGroundReference());
							Vector3 v3_posi = transform.position + colliderDef.origin;
							
							if (!OrientationIsRight)
							{
								// Mirroring: an origin of x 2 puts the barrel at boss x + 2 facing
								// right and at boss x − 2 facing left.
								v3_posi.x = transform.position.x - colliderDef.origin.x;
							}
							
							newBarrel.transform.position = v3_posi;
							newBarrel.ForceOrientation(OrientationIsRight);
							newBarrel.SetHardIzzyController(this);
							newBarrel.EnableBarrel();
						}
						
						break;
					}
						
					default: break;
					}
				}
			}
			else if (eventName == "ClipAreaAttack")
			{
				PlayAudio(HardIzzyAudioBank.BOSS_SFX.AREA_ATTACK, 0, false);
			}
			else if (eventName == "ClipBarrelThrown")
			{
				PlayAudio(HardIzzyAudioBank.BOSS_SFX.BARREL_THROWN, 0, false);
			}
			else if (eventName == "ClipDeath")
			{
				PlayAudio(HardIzzyAudioBank.BOSS_SFX.DEATH, 0, false);
			}
			else if (eventName == "ClipBathComplete")
			{
				PlayAudio(HardIzzyAudioBank.BOSS_SFX.BATH_COMPLETE, 0, false);
			}
			else if (eventName == "ClipSpin")
			{
				PlayAudio(HardIzzyAudioBank.BOSS_SFX.SPIN, 0, false);
			}
			else if (eventName == "ClipWarCry")
			{
				PlayAudio(HardIzzyAudioBank.BOSS_SFX.WAR_CRY, 0, false);
			}
			else if (eventName == "PlayReceiveHit")
			{
				PlayReceiveHitSound();
			}
		}
	}

	/// <summary>
	/// Starts death once; later calls return until the flag is cleared. It zeroes life and timers,
	/// enters DEAD_TIME, finishes the wave, kills every listed enemy, clears sounds and stars,
	/// raises DEAD_START and lets the owner broadcast the death.
	/// </summary>
	protected override void DeadStart ()
	{
		if (DeadActionStartCalled)
		{
			return;
		}

		f_currentTimeToRecoveryFromDamage = 0;
		f_currentTimeToRecoveryFromStun = 0;
		CurrentLife = 0;
		enum_currentAction = ACTION_TYPE.NONE;
		enum_playerState = PLAYER_STATE.DEAD_TIME;
		DeadActionStartCalled = true;
		AttackInAction = false;

        //Finish all process of boss
        if (wave_myWave != null)
        {
            wave_myWave.FinishWave();
        }

        if (stageController_stageController != null)
        {
            foreach (PlayerController enemyController in stageController_stageController.GetEnemyList())
            {
                enemyController.KillPlayer();
            }
        }

		ClearAllSFX ();

		//Stun stars
		if (GetPlayerAnimation() != null &&
		    GetPlayerAnimation() is HardIzzyAnimation)
		{
			HardIzzyAnimation hardAnim = (HardIzzyAnimation) GetPlayerAnimation();
			hardAnim.EnableStarsParticle(false);
		}

		if (DEAD_START != null)
		{
			DEAD_START(this, GetGroundReference());
		}
		
		if (GetPlayerIsOwner())
		{
			RPCSendHardIzzyDeath(GetGroundReference(), GetTransformPosition());
		}
	}
	
	/// <summary>
	/// Runs once, when the death clip ends: silences all sound, raises DEAD and turns on the death
	/// particles.
	/// </summary>
	protected override void DeadFinish ()
	{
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
		
		//Especial effect
		if (GetPlayerAnimation() != null &&
		    GetPlayerAnimation() is HardIzzyAnimation)
		{
			HardIzzyAnimation hardAnim = (HardIzzyAnimation) GetPlayerAnimation();
			hardAnim.EnableDeathParticle(true);
		}		
	}
	
	/// <summary>
	/// Rebuilds hurt and hit boxes only when the sprite frame changes. Every collider is disabled
	/// first. Each C_BODY or C_HIT definition on the frame then goes to the first unused collider
	/// of that type, and EX_LAST_POSITION moves the transform. Colliders left unused are
	/// deactivated.
	/// </summary>
	protected override void AdjustCollidersAndPivos ()
	{
		if (GetPlayerAnimation() == null)
		{
			return;
		}
		
		if (GetPlayerAnimation().GetSpriteAnimator() == null)
		{
			return;
		}
		
		tk2dSprite animSprite = GetPlayerAnimation().GetSprite();
		tk2dSpriteAnimator animSpriteAnim = GetPlayerAnimation().GetSpriteAnimator();
		
		if (animSpriteAnim.CurrentFrame < 0 ||
		    animSpriteAnim.CurrentFrame >= animSpriteAnim.CurrentClip.frames.Length)
		{
			return;
		}
		
		// Frames are compared by reference, so a clip that holds one frame does not reconfigure
		// every update.
		if (sprAnimFrame_lastFrame != null &&
			sprAnimFrame_lastFrame == animSpriteAnim.CurrentClip.GetFrame(animSpriteAnim.CurrentFrame))
		{
			return;
		}
		
		sprAnimFrame_lastFrame = animSpriteAnim.CurrentClip.GetFrame(animSpriteAnim.CurrentFrame);
		foreach (HardIzzyColliderInfo colliderInfo2 in list_colliders)
		{
			colliderInfo2.DisableCollider();
		}

		//If has multi hit, disable hit colliders
		if (AttackInAction &&
		    GetLastAttackInfo() != null &&
		    GetLastAttackInfo().GetAttackConfigurations().b_blinkDamage)
		{
			// Attacks with blink damage keep their hit colliders inactive.
			foreach (HardIzzyColliderInfo hitCollider in list_colliders)
			{
				if (hitCollider.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT)
				{
					hitCollider.gameObject.SetActive(false);
				}
			}
		}
		
		Vector3 v3_animScale = GetPlayerAnimation().ScaleFactor;
		bool b_defaultOrientation = GetPlayerAnimation().GetFirstOrientationIsRight();
		
		foreach (tk2dSpriteColliderDefinition colliderDefinition in animSprite.CurrentSprite.customColliders)
		{
			switch (colliderDefinition.name)
			{
			case "C_BODY":
			{
				foreach (HardIzzyColliderInfo colliderInfo3 in list_colliders)
				{
					if (colliderInfo3 == null)
					{
						continue;
					}
					
					if (!colliderInfo3.GetColliderInUse() &&
					    colliderInfo3.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.BODY)
					{
						colliderInfo3.ConfigureCollider(colliderDefinition,v3_animScale, OrientationIsRight, b_defaultOrientation);
						
						break;
					}
				}
				
				break;
			}
			case "C_HIT":
			{
				foreach (HardIzzyColliderInfo colliderInfo4 in list_colliders)
				{
					if (colliderInfo4 == null)
					{
						continue;
					}
					
					if (!colliderInfo4.GetColliderInUse() &&
					    colliderInfo4.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT)
					{
						colliderInfo4.ConfigureCollider(colliderDefinition,v3_animScale, OrientationIsRight, b_defaultOrientation);
						break;
					}
				}
				
				break;
			}
			case "EX_LAST_POSITION":
			{
				// The x offset is applied with opposite sign: origin (2, 1) facing right moves the
				// boss 2 left and 1 up, and facing left moves it 2 right and 1 up.
				Vector3 newPosition = transform.position;
				newPosition.y += colliderDefinition.origin.y;
				
				if (OrientationIsRight)
				{
					newPosition.x -= colliderDefinition.origin.x;
				}
				else
				{
					newPosition.x += colliderDefinition.origin.x;
				}
				
				transform.position = newPosition;
				break;
			}
			default: break;
            }
        }

        foreach (HardIzzyColliderInfo colliderInfo1 in list_colliders)
        {
            if (!colliderInfo1.GetColliderInUse())
            {
                colliderInfo1.gameObject.SetActive(false);
            }
        }
	}

	/// <summary>
	/// With setSpots true, the owner builds a random sequence, broadcasts it and pops the first
	/// target; with false, the next spot of the current sequence is popped. Either way the lock
	/// flags are then set for the new target and the facing follows the horizontal direction.
	/// </summary>
	private void SelectNewSpots(bool setSpots)
	{
		if (!GetPlayerIsOwner() &&
		    setSpots)
		{
			return;
		}

		if (list_spotsSequence == null)
		{
			list_spotsSequence = new List<GameObject>();
		}
		
		if (setSpots)
		{
			//Determine spots count
			int i_maxCount = GetCurrentSetup().i_maxSpots > 0 ? GetCurrentSetup().i_maxSpots + 1 : 1;
			int i_spotsCount = Random.Range(GetCurrentSetup().i_minSpots, i_maxCount);
			
			//Reset last sequence
			list_spotsSequence.Clear();
			
			//Get random spots
			GameObject lastSpot = go_targetPosition;
			
			//Filter start
			if (!b_firstAttack)
			{
				// The start spot counts toward the total, so a count of 3 gives the start spot
				// plus two random spots.
				b_firstAttack = true;
				
				if (go_startSpot != null)
				{
					list_spotsSequence.Add(go_startSpot);
					i_spotsCount--;
				}
			}
			
			//Performe select random spot
			while (i_spotsCount > 0)
			{
				i_spotsCount--;
				
				//Change seed while selecting spots
				Random.seed += 137;
				
				int i_currentId = Random.Range(0, list_spots.Count);
				
				// Avoids visiting the same spot twice in a row by taking the next index, wrapping
				// around: with 4 spots and index 3 just used, index 0 is taken. The first
				// comparison is against the current target.
				if (lastSpot == list_spots[i_currentId])
				{
					i_currentId++;
					
					if (i_currentId >= list_spots.Count)
					{
						i_currentId = 0;
					}
				}
				
				lastSpot = list_spots[i_currentId];

				// Null entries are skipped but still become lastSpot, so the sequence can come out
				// shorter than the count.
				if (lastSpot != null)
				{
					//Saved spot
					list_spotsSequence.Add(list_spots[i_currentId]);
				}
			}

			if (list_spotsSequence.Count > 0 &&
				GetPlayerIsOwner())
			{
				// Only the first five spots are sent to other clients.
				RPCSendHardIzzyStartWalk(list_spotsSequence);
			}
		}
		
		// Also reached with false at the end of a walk once the sequence is empty, leaving the
		// target unchanged.
		if (list_spotsSequence.Count == 0)
		{
			return;
		}

		go_targetPosition = list_spotsSequence[0];
		list_spotsSequence.RemoveAt(0);
		
		//Locks
		Vector2 v2_newTarget = go_targetPosition.transform.position;
		Vector2 v2_currentGroundPosition = GetGroundReference();
		
		//Bounce verify
		// X
		if (v2_currentGroundPosition.x > v2_newTarget.x)
		{
			// An equal coordinate sets no lock on that axis, and locks are only ever set here;
			// MovimentationProcessor clears them.
			b_lockedLeft = true;
		}
		else if (v2_currentGroundPosition.x < v2_newTarget.x)
		{
			b_lockedRight = true;
		}
		
		// Y
		if (v2_currentGroundPosition.y > v2_newTarget.y)
		{
			b_lockedDown = true;
		}
		else if (v2_currentGroundPosition.y < v2_newTarget.y)
		{
			b_lockedUp = true;
		}
		
		//Orientation
		if (b_lockedLeft)
		{
			OrientationIsRight = false;
		}
		
		if (b_lockedRight)
		{
			OrientationIsRight = true;
		}
	}

	/// <summary>
	/// Maps an index back to a spot, returning null for -1 or an index past the list;
	/// RPCHardIzzyStartWalk treats that null as the end of the sequence.
	/// </summary>
	private GameObject GetSpotFromId(int id)
	{
		GameObject returnSpot = null;

		if (list_spots == null)
		{
			return returnSpot;
		}

		if (list_spots.Count == 0 ||
			id == -1 ||
			id >= list_spots.Count)
		{
			return returnSpot;
		}

		returnSpot = list_spots[id];

		return returnSpot;
	}

	/// <summary>
	/// Index of the first matching spot, or -1 when the spot is null or absent; the send RPC uses
	/// this value.
	/// </summary>
	private int GetIdFromSpot(GameObject spot)
	{
		int returnValue = -1;

		if (spot == null ||
			list_spots == null)
		{
			return returnValue;
		}

		if (list_spots.Count == 0)
		{
			return returnValue;
		}

		for (int i = 0; i < list_spots.Count; i++)
		{
			if (list_spots[i] == null)
			{
				continue;
			}

			if (list_spots[i] == spot)
			{
				returnValue = i;
				break;
			}
		}

		return returnValue;
	}

	/// <summary>
	/// Takes the first pooled barrel that is not active and aims it at a random player, with both
	/// barrel areas as bounds. It returns null when no barrel is free; the target stays null when
	/// there are no players.
	/// </summary>
	private ExplosiveBarrel ThrownBarrel()
	{
		if (stageController_stageController == null ||
		    list_explosiveBarrels == null)
		{
			return null;
		}
		
		if (stageController_stageController.GetPlayers() == null)
		{
			return null;
		}

		ExplosiveBarrel validBarrel = null;

		foreach (ExplosiveBarrel barrel in list_explosiveBarrels)
		{
			if (barrel == null)
			{
				continue;
			}

			if (barrel.GetActiveBarrel())
			{
				continue;
			}

			validBarrel = barrel;
			break;
		}

		if (validBarrel == null)
		{
			return null;
		}
		
		//Choice a player
		PlayerController playerController = null;
		
		if (stageController_stageController.GetPlayers().Count > 0)
		{
			playerController = stageController_stageController.GetPlayers()[Random.Range(0, stageController_stageController.GetPlayers().Count)];
		}
		
		validBarrel.SetTarget(playerController, collider_playerBarrelArea, collider_bigBarrelArea);

		return validBarrel;
	}

	/// <summary>
	/// Disables the barrel and parks it at the boss's origin as a child, which is how live barrels
	/// return to the boss's hand when syncing.
	/// </summary>
	public void TakeBarrel(ExplosiveBarrel barrel)
	{
		if (barrel == null)
		{
			return;
		}

		barrel.DisableBarrel();
		barrel.transform.parent = transform;
		barrel.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Starts one of the three area attacks. It clears the action countdown, AttackInAction and the
	/// barrel count first so that MakeAction, which ignores calls during an attack, accepts it.
	/// </summary>
	private void MakeAreaAttack(ACTION_TYPE areaAttackType)
	{
		if (areaAttackType == ACTION_TYPE.ATTACK_BARRELS ||
			areaAttackType == ACTION_TYPE.BATHING ||
			areaAttackType == ACTION_TYPE.NONE)
		{
			return;
		}

		f_currentBossActionTime = -1f;
		AttackInAction = false;
		i_currentBarrels = 0;

		RPCSendHardIzzyMakeAction(areaAttackType);
	}

	public PLAYER_STATE GetPlayerState()
	{
		return enum_playerState;
	}

	/// <summary>
	/// Returns early when the screen already shows the requested mode and no opposite fade is
	/// running. Otherwise it stops every coroutine on this behaviour, clears the flag of the fade
	/// that was cut off and starts the requested one.
	/// </summary>
	private void ScreenColor(bool makeColor)
	{
		if ((makeColor && b_colorScreen && !b_makeBWInAction) ||
		    (!makeColor && !b_colorScreen && !b_makeColorInAction))
		{
			return;
		}

		if(makeColor && !b_makeColorInAction)
		{
		    StopAllCoroutines ();
		    b_makeBWInAction = false;
		    StartCoroutine (MakeColor());
		}
		else if (!makeColor && !b_makeBWInAction)
		{
            StopAllCoroutines();
            b_makeColorInAction = false;
            StartCoroutine(MakeBlackWhite());
		}
	}

	/// <summary>
	/// Ramps the colour effect's BlendAmount from 0 to 1 over f_pbTime, holding while updates are
	/// stopped, the game is paused or a special is running. With f_pbTime 2, the blend is 0.5 after
	/// one second. It finishes with b_colorScreen set to true.
	/// </summary>
	private IEnumerator MakeColor ()
    {
        float f_localPbTime = 0;
        AmplifyColorEffect amplifyEffect = null;

        if (stageController_stageController != null && 
            stageController_stageController.stageRef_stageReferences != null)
        {
            amplifyEffect = stageController_stageController.stageRef_stageReferences.amplifyC_pbEffect;
        }

        if (amplifyEffect == null)
        {
            yield break;
        }

        if (f_pbTime == 0f ||
            (amplifyEffect.BlendAmount >= 1f))
        {
            amplifyEffect.BlendAmount = 1f;
            yield break;
        }

        b_makeColorInAction = true;

        while (true)
        {
          while (GetStopedUpdateProcessor() ||
                (StageController.IsGamePaused || StageController.SpecialInAction))
          {
              yield return null;
          }

            // The ramp starts at 0 whatever the current blend is; a blend already at 1 or more
            // exits early above.
            float f_factor = f_localPbTime / f_pbTime;
            amplifyEffect.BlendAmount = f_factor;

            f_localPbTime += GetFrameTime();

            // The factor is tested before it is clamped, so the last frame writes exactly 1.
            if (f_factor >= 1f)
            {
                amplifyEffect.BlendAmount = 1f;
                break;
            }

            yield return null;
        } 

        b_makeColorInAction = false;
        b_colorScreen = true;
        yield return null;
    }

    /// <summary>
    /// Mirror of MakeColor: ramps BlendAmount from 1 down to 0 over f_pbTime and finishes with
    /// b_colorScreen set to false.
    /// </summary>
    private IEnumerator MakeBlackWhite()
    {
        float f_localPbTime = f_pbTime;
        AmplifyColorEffect amplifyEffect = null;

        if (stageController_stageController != null && 
            stageController_stageController.stageRef_stageReferences != null)
        {
            amplifyEffect = stageController_stageController.stageRef_stageReferences.amplifyC_pbEffect;
        }

        if (amplifyEffect == null)
        {
            yield break;
        }

        if (f_pbTime == 0f ||
            (amplifyEffect.BlendAmount <= 0f))
        {
            amplifyEffect.BlendAmount = 0f;
            yield break;
        }

        b_makeBWInAction = true;

        while (true)
        {
            while (GetStopedUpdateProcessor() ||
                (StageController.IsGamePaused || StageController.SpecialInAction))
            {
                yield return null;
            }

            float f_factor = f_localPbTime / f_pbTime;
            amplifyEffect.BlendAmount = f_factor;

            f_localPbTime -= GetFrameTime();

            if (f_factor <= 0f)
            {
                amplifyEffect.BlendAmount = 0f;
                break;
            }

            yield return null;
        } 

        b_makeBWInAction = false;
        b_colorScreen = false;
        yield return null;
    }

	/// <summary>
	/// Plays a boss sound on a source picked by index. It returns silently when the sources, the
	/// bank or the index are missing, or when the bank is not a HardIzzyAudioBank. Looping sounds
	/// replace the source's clip; one-shots play at the saved SFX volume.
	/// </summary>
	public void PlayAudio(HardIzzyAudioBank.BOSS_SFX sfx, int channel, bool loop)
	{
		if (list_sources == null ||
		    audioBank_myBank == null ||
		    enum_bankId == AudioBank.BANK_ID.NONE)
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
		
		//Check if is correct banl
		if (!(audioBank_myBank is HardIzzyAudioBank))
		{
			return;
		}
		
		HardIzzyAudioBank audioBank = (HardIzzyAudioBank) audioBank_myBank;
		
		AudioClip clip = audioBank.GetAudioClip(sfx);
		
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

	/// <summary>
	/// Picks a setup by difficulty and then by life level, so it changes when LifeProcessor moves
	/// the life level. It returns null for an unmatched difficulty or level, and most callers read
	/// its fields without a null check.
	/// </summary>
	public HardIzzySetup GetCurrentSetup()
	{
		HardIzzySetup returnHardIzzySetup = null;

		switch (GameState.currentDifficulty)
		{
		case GameState.Game_Difficulty.IZZY:
		{
			switch (GetCurrentLifeLevel())
			{
			case PlayerController.LIFE_LEVEL.HIGH:
			{
				returnHardIzzySetup = setup_easyBasic;
				break;
			}
			case PlayerController.LIFE_LEVEL.MID:
			{
				returnHardIzzySetup = setup_easyFirstRange;
				break;
			}
			case PlayerController.LIFE_LEVEL.LOW:
			{
				returnHardIzzySetup = setup_easySecondRange;
				break;
			}
			default: break;
			}
			
			break;
		}
		case GameState.Game_Difficulty.NORMAL:
		{
			switch (GetCurrentLifeLevel())
			{
			case PlayerController.LIFE_LEVEL.HIGH:
			{
				returnHardIzzySetup = setup_normalBasic;
				break;
			}
			case PlayerController.LIFE_LEVEL.MID:
			{
				returnHardIzzySetup = setup_normalFirstRange;
				break;
			}
			case PlayerController.LIFE_LEVEL.LOW:
			{
				returnHardIzzySetup = setup_normalSecondRange;
				break;
			}
			default: break;
			}
			
			break;
		}
		case GameState.Game_Difficulty.HARD:
		{
			switch (GetCurrentLifeLevel())
			{
			case PlayerController.LIFE_LEVEL.HIGH:
			{
				returnHardIzzySetup = setup_hardBasic;
				break;
			}
			case PlayerController.LIFE_LEVEL.MID:
			{
				returnHardIzzySetup = setup_hardFirstRange;
				break;
			}
			case PlayerController.LIFE_LEVEL.LOW:
			{
				returnHardIzzySetup = setup_hardSecondRange;
				break;
			}
			default: break;
			}
			
			break;
		}
		case GameState.Game_Difficulty.ELITE:
		{
			switch (GetCurrentLifeLevel())
			{
			case PlayerController.LIFE_LEVEL.HIGH:
			{
				returnHardIzzySetup = setup_eliteBasic;
				break;
			}
			case PlayerController.LIFE_LEVEL.MID:
			{
				returnHardIzzySetup = setup_eliteFirstRange;
				break;
			}
			case PlayerController.LIFE_LEVEL.LOW:
			{
				returnHardIzzySetup = setup_eliteSecondRange;
				break;
			}
			default: break;
			}
			
			break;
		}
		default: break;
		}

		return returnHardIzzySetup;
	}

	/// <summary>
	/// Draws the big barrel area as a wire box with a translucent fill in the editor.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (collider_bigBarrelArea == null)
		{
			return;
		}

		Gizmos.color = new Color(0, 0.6f, 0.6f, 1);
		Gizmos.DrawWireCube(collider_bigBarrelArea.transform.position + collider_bigBarrelArea.center, collider_bigBarrelArea.size);
		Gizmos.color = new Color(0, 0.6f, 0.6f, 0.4f);
		Gizmos.DrawCube(collider_bigBarrelArea.transform.position + collider_bigBarrelArea.center, collider_bigBarrelArea.size);
	}

	/// <summary>
	/// Fills and returns the same reused VO on every call, so its contents must be read before the
	/// next call. Each of the first five barrels is packed as its target, with z set to 1 when the
	/// barrel is active and 0 when it is not.
	/// </summary>
	public HardIzzyVO GetHardIzzyVO()
	{
		if (vo_recycleVo == null)
		{
			vo_recycleVo = new HardIzzyVO();
		}

		vo_recycleVo.Reset();
		vo_recycleVo.i_playerState = (int) GetPlayerState();
		vo_recycleVo.i_currentAction = (int) enum_currentAction;
		vo_recycleVo.i_currentHitsToStun = i_currentHitsToStun;

		vo_recycleVo.f_currentLife = CurrentLife;
		vo_recycleVo.f_currentBossActionTime = f_currentBossActionTime;
		vo_recycleVo.f_currentTimeToRecoveryFromDamage = f_currentTimeToRecoveryFromDamage;
		vo_recycleVo.f_currentTimeToRecoveryFromStun = f_currentTimeToRecoveryFromStun;
		
		vo_recycleVo.v2_position = GetTransformPosition();
		vo_recycleVo.v2_currentSpeed = GetCurrentSpeed();
		vo_recycleVo.v2_groundReference = GetGroundReference();

        for (int i = 0; i < list_explosiveBarrels.Count; i++)
        {
            if (list_explosiveBarrels[i] == null)
            {
                continue;
            }

            Vector3 v3_targetPos = list_explosiveBarrels[i].GetTarget();
            v3_targetPos.z = list_explosiveBarrels[i].GetActiveBarrel() ? 1 : 0;

            switch (i)
            {
                case 0:
                    {
                        vo_recycleVo.v3_barrel1 = v3_targetPos;
                        break;
                    }
                case 1:
                    {
                        vo_recycleVo.v3_barrel2 = v3_targetPos;
                        break;
                    }
                case 2:
                    {
                        vo_recycleVo.v3_barrel3 = v3_targetPos;
                        break;
                    }
                case 3:
                    {
                        vo_recycleVo.v3_barrel4 = v3_targetPos;
                        break;
                    }
                case 4:
                    {
                        vo_recycleVo.v3_barrel5 = v3_targetPos;
                        break;
                    }
            }
        }

        return vo_recycleVo;
    }

	/// <summary>
	/// Merges the owner's snapshot into local state. Only some transitions are adopted: idle to
	/// walk, the bath action, and entering hurt, stun or death. Life, hits-to-stun and the action
	/// timer are copied, while the recovery timers can only grow. Barrels are then matched to the
	/// five sent targets.
	/// </summary>
	public void FillFromHardIzzyVO(HardIzzyVO vo)
	{
		if (vo == null)
		{
			return;
		}

		PLAYER_STATE remoteState = (PLAYER_STATE) vo.i_playerState;
		ACTION_TYPE remoteAction = (ACTION_TYPE) vo.i_currentAction;

		if (remoteState == PLAYER_STATE.WALK &&
			(GetPlayerState() == PLAYER_STATE.IDLE))
		{
			enum_playerState = PLAYER_STATE.WALK;
		}

		if (remoteAction == ACTION_TYPE.BATHING &&
			enum_currentAction != ACTION_TYPE.BATHING)
		{
			enum_currentAction = ACTION_TYPE.BATHING;
		}

		if (vo.f_currentTimeToRecoveryFromDamage > 0 &&
			remoteState == PLAYER_STATE.RECEIVE_DAMAGE &&
			enum_playerState != PLAYER_STATE.RECEIVE_DAMAGE)
		{
			enum_playerState = PLAYER_STATE.RECEIVE_DAMAGE;
		}

		if (vo.f_currentTimeToRecoveryFromStun > 0 &&
			remoteState == PLAYER_STATE.STUN &&
			enum_playerState != PLAYER_STATE.STUN &&
			enum_playerState != PLAYER_STATE.STUN_INITIAL)
		{
			enum_playerState = PLAYER_STATE.STUN;
		}

		// Death is started here only when the local state is already DEAD_TIME but DeadStart has
		// not run.
		if (remoteState == PLAYER_STATE.DEAD_TIME &&
		    enum_playerState == PLAYER_STATE.DEAD_TIME &&
		    !DeadActionStartCalled)
		{
			DeadStart();
		}

		CurrentLife = vo.f_currentLife;
		i_currentHitsToStun = vo.i_currentHitsToStun;
		f_currentBossActionTime = vo.f_currentBossActionTime;

		if (vo.f_currentTimeToRecoveryFromDamage > f_currentTimeToRecoveryFromDamage)
		{
			f_currentTimeToRecoveryFromDamage = vo.f_currentTimeToRecoveryFromDamage;
		}

		if (vo.f_currentTimeToRecoveryFromStun > f_currentTimeToRecoveryFromStun)
		{
			f_currentTimeToRecoveryFromStun = vo.f_currentTimeToRecoveryFromStun;
		}

		if (list_voTest == null)
		{
			list_voTest = new List<ExplosiveBarrel>();
		}

		list_voTest.Clear();
		foreach (ExplosiveBarrel barrel in list_explosiveBarrels)
		{
			if (barrel == null)
			{
				continue;
			}

			list_voTest.Add(barrel);
		}

		// The counter reads slots 1 to 5; the sixth pass hits the default case, which sets z to -1
		// and ends the loop, so the hand-return pass below runs six times.
		Vector3 v3_barrel = vo.v3_barrel1;
		int i_counter = 0;

		do
		{
			i_counter++;
			
			switch (i_counter)
			{
				case 1:
				{
					v3_barrel = vo.v3_barrel1;
					break;
				}
				case 2:
				{
					v3_barrel = vo.v3_barrel2;
					break;
				}
				case 3:
				{
					v3_barrel = vo.v3_barrel3;
					break;
				}
				case 4:
				{
					v3_barrel = vo.v3_barrel4;
					break;
				}
				case 5:
				{
					v3_barrel = vo.v3_barrel5;
					break;
				}
				default: 
				{
					v3_barrel.z = -1;
					break;	
				}
			}

			// Only active remote barrels are matched. A local barrel already at that target is
			// kept; otherwise the first remaining barrel not in an attack is forced to attack it.
			if (v3_barrel.z == 1)
			{
				//Verify if active barrel has equal position
				bool b_equal = false;

				foreach (ExplosiveBarrel barrel in list_voTest)
				{
					if (barrel == null)
					{
						continue;
					}

					if (barrel.InTarget(v3_barrel))
					{
						// Removing and then breaking at once keeps the foreach from going on over
						// the changed list.
						list_voTest.Remove(barrel);
						b_equal = true;
						break;
					}
				}

				//if non equal active barrel, select other inactive barrel to active
				if (!b_equal)
				{
					foreach (ExplosiveBarrel barrel in list_voTest)
					{
						if (!barrel.CheckInAttack())
						{
							barrel.ForceAttack(v3_barrel);
							list_voTest.Remove(barrel);
							break;
						}
					}
				}
			}

			//Put all living barrels inactive in boss hand
			foreach (ExplosiveBarrel barrel in list_voTest) 
			{
				if (barrel == null)
				{
					continue;
				}

				// Unmatched barrels in the STAY state go back to the boss's hand.
				if (barrel.GetBarrelState() == ExplosiveBarrel.BARREL_STATE.STAY)
				{
					TakeBarrel(barrel);
				}
			}
		} while (v3_barrel.z != -1 && i_counter <= 5);
	}

	/// <summary>
	/// Starts the animation and state for an action on every client. It is ignored while an attack
	/// runs. An exhausted volley only sets the stay time, with b_startDelay false so a walk
	/// follows. On success it sets ATTACK, the current attack info and the action.
	/// </summary>
	private void MakeAction(ACTION_TYPE action)
	{
		if (action == ACTION_TYPE.NONE ||
		    AttackInAction)
		{
			return;
		}

		//Throw barrel
		AttackInfo selectedAttackInfo = null;

		if (action == ACTION_TYPE.ATTACK_BARRELS)
		{
			//Exausted
			if (i_currentBarrels <= 0)
			{
				AttackInAction = false;
				b_startDelay = false;
				f_currentBossActionTime = GetCurrentSetup().f_stayTimeAfterThrowBarrels;
				enum_currentAction = ACTION_TYPE.NONE;
				return;
			}
			else
			{
				if (b_firstBarrel)
				{
					selectedAttackInfo = attackInfo_throwBarrelsFirst;
					b_firstBarrel = false;
				}
				else
				{
					selectedAttackInfo = attackInfo_throwBarrelsOthers;
				}
				
				// Decrementing after the throw is chosen means a volley of 3 throws at counts 3, 2
				// and 1, and the completion at 0 ends it.
				i_currentBarrels--;
			}
		}

		//Create area damage thrown barrel
		//Or create initial area damage thrown barrel
		else if (action == ACTION_TYPE.ATTACK_AREA_FROM_STUN)
		{
			selectedAttackInfo = attackInfo_areaAttack;

			StopAudio(1);

			//Stun stars
			if (GetPlayerAnimation() != null &&
				GetPlayerAnimation() is HardIzzyAnimation)
			{
				HardIzzyAnimation hardAnim = (HardIzzyAnimation) GetPlayerAnimation();
				hardAnim.EnableStarsParticle(false);
			}
		}

		//Create area damage with glasses thrown barrel
		else if (action == ACTION_TYPE.ATTACK_AREA_FROM_BARRELS ||
			action == ACTION_TYPE.ATTACK_AREA_FROM_RECOVERY)
		{
			selectedAttackInfo = attackInfo_areaAttackWithGlasses;
		}

		if (selectedAttackInfo == null)
		{
			return;
		}

        selectedAttackInfo.ResetLevel();

        if (selectedAttackInfo.GetAttackConfigurations() == null)
        {
            return;
        }

		// This blocks ActionProcessor, MovimentationProcessor and any further MakeAction until
		// AnimationCompleted clears it.
		AttackInAction = true;

		//Play animation
		if (GetPlayerAnimation() != null &&
			!string.IsNullOrEmpty(selectedAttackInfo.GetAttackConfigurations().str_animation))
		{
			GetPlayerAnimation().PlayAnimation(selectedAttackInfo.GetAttackConfigurations().str_animation, false, false);
		}

		//Set state
		attackInfo_currentAttack = selectedAttackInfo;
		enum_playerState = PLAYER_STATE.ATTACK;
		enum_currentAction = action;
	}
	
	#region Multiplayer Functions
	
	/// <summary>
	/// On the client that becomes master and owns the boss, this revives a stalled loop. An idle
	/// boss with no action gets a zero countdown so ActionProcessor fires on the next frame; a boss
	/// in RECOVERY that is not attacking reissues the recovery area attack.
	/// </summary>
	public override void MasterChange (PhotonPlayer newMasterClient)
	{
		//Pass throug of change
		if (PhotonNetwork.player.ID == newMasterClient.ID)
		{
			if (!GetPlayerIsOwner())
			{
				return;
			}

			if (enum_currentAction == ACTION_TYPE.NONE &&
			    GetPlayerState() == PLAYER_STATE.IDLE)
			{
				// i_currentBarrels is -1 after an area action arrives with the default barrel
				// count, so the hits-to-stun refill can be reached.
				if (i_currentBarrels >= 0)
				{
					f_currentBossActionTime = 0f;
				}
				else if (i_currentHitsToStun == 0)
				{
					HardIzzySetup backupSetup = GetCurrentSetup();

					if (backupSetup != null)
					{
						i_currentHitsToStun = backupSetup.i_maxHitsToStun;
						f_currentBossActionTime = 0f;
					}
				}
			}
			else if (GetPlayerState() == PLAYER_STATE.RECOVERY &&
			         !AttackInAction)
			{
				MakeAreaAttack(ACTION_TYPE.ATTACK_AREA_FROM_RECOVERY);
			}
		}
	}
	
	/// <summary>
	/// Runs the same revival as MasterChange, for any ownership change noticed in LateUpdate.
	/// </summary>
	protected override void ChangeOwner ()
	{
		if (!GetPlayerIsOwner())
		{
			return;
		}
		
		if (enum_currentAction == ACTION_TYPE.NONE &&
		    GetPlayerState() == PLAYER_STATE.IDLE)
		{
			if (i_currentBarrels >= 0)
			{
				f_currentBossActionTime = 0f;
			}
			else if (i_currentHitsToStun == 0)
			{
				HardIzzySetup backupSetup = GetCurrentSetup();

				if (backupSetup != null)
				{
					i_currentHitsToStun = backupSetup.i_maxHitsToStun;
					f_currentBossActionTime = 0f;
				}
			}
		}
		else if (GetPlayerState() == PLAYER_STATE.RECOVERY &&
		         !AttackInAction)
		{
			MakeAreaAttack(ACTION_TYPE.ATTACK_AREA_FROM_RECOVERY);
		}
	}
	
	/// <summary>
	/// Online only, an owner hands the boss's view to the first non-null other player.
	/// </summary>
	public override void TransferOwnership()
	{
		if (!GameState.isOnline ||
		    GetPhotonView() == null ||
		    !GetPlayerIsOwner())
		{
			return;
		}
		
		PhotonPlayer[] otherPlayers = PhotonNetwork.otherPlayers;
		
		if (otherPlayers == null)
		{
			return;
		}
		
		PhotonPlayer choice = null;
		
		foreach (PhotonPlayer s_player in otherPlayers)
		{
			if (s_player == null)
			{
				continue;
			}
			
			choice = s_player;
			break;
		}
		
		if (choice != null)
		{
			GetPhotonView().TransferOwnership(choice);
		}
	}

    /// <summary>
    /// The other clients only set b_turnOn; their own LateUpdate then calls StartBattle.
    /// </summary>
    public void RPCSendHardIzzyTurnOn()
    {
        if (GetPhotonView() == null ||
            !GameState.isOnline ||
            PhotonNetwork.room == null ||
            !GetPlayerIsOwner())
        {
            return;
        }

        GetPhotonView().RPC("RPCHardIzzyTurnOn", PhotonTargets.Others);
    }

    [PunRPC]
    public void RPCHardIzzyTurnOn()
    {
        b_turnOn = true;
    }

    /// <summary>
    /// Sends up to five spot indices to the other clients, filling missing slots with -1. Nothing
    /// is sent once death has started.
    /// </summary>
    public void RPCSendHardIzzyStartWalk(List<GameObject> spots)
    {
        if (DeadActionStartCalled ||
            DeadActionFinishCalled)
        {
            return;
        }

        if (GetPhotonView() == null ||
            !GameState.isOnline ||
            PhotonNetwork.room == null ||
            !GetPlayerIsOwner())
        {
            return;
        }

        int spot1 = -1;
        int spot2 = -1;
        int spot3 = -1;
        int spot4 = -1;
        int spot5 = -1;

        if (spots.Count > 0)
        {
            spot1 = GetIdFromSpot(spots[0]);
        }

        if (spots.Count > 1)
        {
            spot2 = GetIdFromSpot(spots[1]);
        }

        if (spots.Count > 2)
        {
            spot3 = GetIdFromSpot(spots[2]);
        }

        if (spots.Count > 3)
        {
            spot4 = GetIdFromSpot(spots[3]);
        }

        if (spots.Count > 4)
        {
            spot5 = GetIdFromSpot(spots[4]);
        }

        GetPhotonView().RPC("RPCHardIzzyStartWalk", PhotonTargets.Others, spot1, spot2, spot3, spot4, spot5);
    }

    /// <summary>
    /// Rebuilds the walk sequence on a non-owner from the indices, stopping at the first index with
    /// no spot. It pops the first target and sets locks and facing as SelectNewSpots does, and
    /// enters WALK unless an attack is running.
    /// </summary>
    [PunRPC]
    public void RPCHardIzzyStartWalk(int spot1, int spot2, int spot3, int spot4, int spot5)
    {
        if (DeadActionStartCalled ||
            DeadActionFinishCalled)
        {
            return;
        }

        if (list_spotsSequence == null)
        {
            list_spotsSequence = new List<GameObject>();
        }

        list_spotsSequence.Clear();

        GameObject recipientSpot = null;

        // A missing spot ends the sequence, so a valid index after a gap is dropped.
        for (int i  = 0; i < 5; i++)
        {
            int desiredSpotId = spot1;

            switch (i)
            {
                case 0:
                    {
                        desiredSpotId = spot1;
                        break;
                    }
                case 1:
                    {
                        desiredSpotId = spot2;
                        break;
                    }
                case 2:
                    {
                        desiredSpotId = spot3;
                        break;
                    }
                case 3:
                    {
                        desiredSpotId = spot4;
                        break;
                    }
                case 4:
                    {
                        desiredSpotId = spot5;
                        break;
                    }
            }
                  

            recipientSpot = GetSpotFromId(desiredSpotId);

            if (recipientSpot == null)
            {
                break;
            }

            list_spotsSequence.Add(recipientSpot);
        }

        if (list_spotsSequence.Count == 0)
        {
            return;
        }

        go_targetPosition = list_spotsSequence[0];
        list_spotsSequence.RemoveAt(0);

        //Locks
        Vector2 v2_newTarget = go_targetPosition.transform.position;
        Vector2 v2_currentGroundPosition = GetGroundReference();
            
        //Bounce verify
        // X
        if (v2_currentGroundPosition.x > v2_newTarget.x)
        {
            b_lockedLeft = true;
        }
        else if (v2_currentGroundPosition.x < v2_newTarget.x)
        {
            b_lockedRight = true;
        }

        // Y
        if (v2_currentGroundPosition.y > v2_newTarget.y)
        {
            b_lockedDown = true;
        }
        else if (v2_currentGroundPosition.y < v2_newTarget.y)
        {
            b_lockedUp = true;
        }
                            
        //Orientation
        if (b_lockedLeft)
        {
            OrientationIsRight = false;
        }
                        
        if (b_lockedRight)
        {
            OrientationIsRight = true;
        }

		if (!AttackInAction)
		{
			enum_playerState = PLAYER_STATE.WALK;
		}
    }

	/// <summary>
	/// Offline the action runs directly. Online only the owner sends it, via the server to all
	/// clients including itself, so the action starts everywhere from the same RPC.
	/// </summary>
	public void RPCSendHardIzzyMakeAction(ACTION_TYPE action, int barrels = -1)
	{
        if (DeadActionStartCalled ||
            DeadActionFinishCalled)
        {
            return;
        }

        if (!GameState.isOnline)
        {
            MakeAction(action);
            return;
        }

		if (GetPhotonView() == null ||
		    PhotonNetwork.room == null ||
		    !GetPlayerIsOwner())
		{
			return;
		}

		GetPhotonView().RPC("RPCHardIzzyMakeAction", PhotonTargets.AllViaServer, (int) action, barrels, GetTransformPosition());
	}

	/// <summary>
	/// Snaps to the owner's position and writes the barrel count before MakeAction, so every client
	/// throws from the same place with the same remaining count.
	/// </summary>
	[PunRPC]
	public void RPCHardIzzyMakeAction(int action, int barrels, Vector2 posi)
	{
        if (DeadActionStartCalled ||
            DeadActionFinishCalled)
        {
            return;
        }

		i_currentBarrels = barrels;
		ACTION_TYPE currectAction = (ACTION_TYPE) action;
		transform.position = posi;
		MakeAction(currectAction);
	}

	/// <summary>
	/// Unlike most senders here it has no ownership check, so whichever client processed the hit
	/// during bath preparation sends it.
	/// </summary>
	public void RPCSendHardIzzyStunStart()
	{
        if (DeadActionStartCalled ||
            DeadActionFinishCalled)
        {
            return;
        }

		if (GetPhotonView() == null ||
		    !GameState.isOnline ||
		    PhotonNetwork.room == null)
		{
			return;
		}

		GetPhotonView().RPC("RPCHardIzzyStunStart", PhotonTargets.Others, GetTransformPosition());
	}

	/// <summary>
	/// Enters STUN_INITIAL unless the boss is already stunned, starts the black-and-white fade and
	/// snaps to the sender's position.
	/// </summary>
	[PunRPC]
	public void RPCHardIzzyStunStart(Vector2 position)
	{
        if (DeadActionStartCalled ||
            DeadActionFinishCalled)
        {
            return;
        }

		if (GetPlayerState() != PLAYER_STATE.STUN_INITIAL &&
			GetPlayerState() != PLAYER_STATE.STUN)
		{
			enum_playerState = PLAYER_STATE.STUN_INITIAL;
		}

		ScreenColor(false);
        transform.position = position;
	}

	/// <summary>
	/// The attacker's ownership decides whether anything is sent, so only the client that owns the
	/// attacking player forwards the hit. The attacker's view id is sent, or -1 without an
	/// attacker.
	/// </summary>
	public void RPCSendHardIzzyReceiveHit(PlayerController badPlayer, AttackInfo receiveHit, Vector3 damageOrigin, float life, float stun, bool forceHitSuccess, Vector2 hitSparkPosi)
	{
        if (DeadActionStartCalled ||
            DeadActionFinishCalled)
        {
            return;
        }

		if (GetPhotonView() == null ||
		    !GameState.isOnline ||
		    PhotonNetwork.room == null)
		{
			return;
		}

		AttackConfigurations attackConfig = receiveHit.GetAttackConfigurations();
		// Reduces to "this boss is an enemy or is owned here"; only used when no attacker is
		// given.
		bool b_owner = PlayerIsEnemy() || (!PlayerIsEnemy() && GetPlayerIsOwner());
		int i_badId = -1;
		
		if (badPlayer != null)
		{
			b_owner = badPlayer.GetPlayerIsOwner();
			
			if (badPlayer.GetPhotonView() != null)
			{
				i_badId = badPlayer.GetPhotonView().viewID;
			}
		}
		
		if (b_owner)
		{
			GetPhotonView().RPC("RPCHardIzzyReceiveHit", PhotonTargets.Others, GetGroundReference(), transform.position, life, stun, i_badId, 
			                    damageOrigin, OrientationIsRight, forceHitSuccess, attackConfig, hitSparkPosi);
		}
	}

	/// <summary>
	/// Replays a remote hit. Life is only ever lowered, so a late packet cannot heal the boss. The
	/// configuration is wrapped in a new AttackInfo and sent through ReceiveHit with blockRPC set,
	/// and then the attacker confirms the hit and plays its sound.
	/// </summary>
	[PunRPC]
	public void RPCHardIzzyReceiveHit (Vector2 myGroundPosition, Vector3 myTransformPosition, float currentLife, float currentStun, 
	                                   int badPlayerId, Vector3 damageOrigin, bool myOrientation, bool forceHitSuccess, AttackConfigurations config, Vector2 hitSparkPosi)
	{
        if (DeadActionStartCalled ||
            DeadActionFinishCalled)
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

		if (currentLife < CurrentLife)
		{
			CurrentLife = currentLife;
		}

		CurrentStun = currentStun;
		PlayerController badPlayerController = GetStageController().GetControllerByViewID(badPlayerId);
		
		AttackInfo receiveAttack = new AttackInfo();
		receiveAttack.list_configurations = new List<AttackConfigurations>();
		receiveAttack.list_configurations.Add(config);
		ReceiveHit(null, null, badPlayerController, receiveAttack, damageOrigin, forceHitSuccess, true);
		ShowHitSparkFake(hitSparkPosi, badPlayerController, receiveAttack);
		
		if (badPlayerController != null)
		{
			badPlayerController.ConfirmHit(null, null, this, false);
			badPlayerController.PlayConfirmHitSound(receiveAttack);
		}
	}

	public void RPCSendHardIzzyDeath(Vector2 groundPosition, Vector2 transPosition)
	{
		if (GetPhotonView() == null ||
		    !GameState.isOnline ||
		    PhotonNetwork.room == null ||
		    !GetPlayerIsOwner())
		{
			return;
		}

		GetPhotonView().RPC("RPCHardIzzyDeath", PhotonTargets.Others, groundPosition, transPosition);
	}

	/// <summary>
	/// Snaps to the sender's positions before DeadStart, which returns early if death already
	/// started here.
	/// </summary>
	[PunRPC]
	public void RPCHardIzzyDeath(Vector2 groundPosition, Vector2 transPosition)
	{
		SetGroundReference(groundPosition);
		SetTransformPosition(transPosition);
		DeadStart();
	}

	/// <summary>
	/// Offline it switches state directly; online only the owner sends it, via the server to all
	/// clients including itself.
	/// </summary>
	public void RPCSendHardIzzyBathingPreparing(Vector2 groundPosition, Vector2 transPosition)
	{
        if (DeadActionStartCalled ||
            DeadActionFinishCalled)
        {
            return;
        }

        if (!GameState.isOnline)
        {
            enum_playerState = PLAYER_STATE.BATHING_PREPARING;
            return;
        }

		if (GetPhotonView() == null ||
		    PhotonNetwork.room == null ||
		    !GetPlayerIsOwner())
		{
			return;
		}
		
		GetPhotonView().RPC("RPCHardIzzyBathingPreparing", PhotonTargets.AllViaServer, groundPosition, transPosition);
	}

	/// <summary>
	/// The state change alone is enough: the preparation clip completing in AnimationCompleted
	/// moves to the rainbow stage.
	/// </summary>
	[PunRPC]
	public void RPCHardIzzyBathingPreparing(Vector2 groundPosition, Vector2 transPosition)
	{
        if (DeadActionStartCalled ||
            DeadActionFinishCalled)
        {
            return;
        }

		enum_playerState = PLAYER_STATE.BATHING_PREPARING;
	}

	#endregion
}
