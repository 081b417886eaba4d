/*
 * Runs one fighter's per-frame life cycle. Awake resets the meters and hooks hit sparks, animation
 * callbacks, colliders and energy balls to this controller. Start finds the scene services (stage,
 * audio, network, session) and fills the input sequences for the area attack and blitz moves.
 * OnDestroy unhooks the sparks and animation handlers and reports an unfinished death. Each
 * LateUpdate runs a fixed chain of processors (icons, action timeout, input, camera locks, life,
 * items, attacks, actions, online input, grab, motion, state, animation) and then clears per-frame
 * flags. MovimentationProcessor picks a motion mode by state, applies speed and displacement,
 * clamps the ground reference to the stage anchors and the lane, and lands the player when a fall
 * reaches the ground.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

public partial class NormalPlayerController : PlayerController
{
	/// <summary>
	/// Awake subscribes this to each energy ball's CONFIRM_HIT, and the hit is forwarded by RPC
	/// using the ball's id. A null ball is ignored. A fixed-destroy ball reports only when its
	/// destroy type is HIT, so such a ball that ends another way sends nothing.
	/// </summary>
	public void EnergyBallConfirmHit( EnergyBall a_ball )
	{
		if ( a_ball == null )
		{
			return;
		}
		if ( a_ball is EnergyBallFixedDestroy )
		{
			EnergyBallFixedDestroy fixedTest = (EnergyBallFixedDestroy)a_ball;
			if ( fixedTest.enum_destroyType != EnergyBallFixedDestroy.DESTROY_TYPE.HIT )
			{
				return;
			}
		}
		int id = GetIdFromEnergyBall( a_ball ); 
		RPCSendPlayerEnergyBallConfirmHit( id );
	}
	void Awake()
	{
		// Life and special start full and stun starts empty in Awake, so the values are set before
		// other objects' Start methods can read them.
		CurrentLife = GetMaxLife();
		CurrentSpecial = GetMaxSpecial();
		CurrentStun = 0;
		SetCurrentSpeed( Vector3.zero );
		
		// Hit sparks stay hidden until used; their completion callback is hooked here and removed
		// again in OnDestroy.
		if ( list_hitSparks != null )
		{
			foreach ( tk2dSpriteAnimator sparks in list_hitSparks )
			{
				if ( sparks == null )
				{
					continue;
				}
				sparks.gameObject.SetActive( false );
				sparks.AnimationCompleted += HitSparkAnimationCompleted;
			}
		}
		if ( GetPlayerAnimation() != null )
		{
			// The animation component gets this controller as owner, and its action-completed and
			// event callbacks are routed here; OnDestroy removes the same two handlers.
			NormalPlayerAnimation tempAnim = (NormalPlayerAnimation)GetPlayerAnimation();
			if ( tempAnim != null )
			{
				tempAnim.SetPlayerController( this );
			}
			GetPlayerAnimation().ActionAnimationCompleted += this.AnimationCompleted;
			GetPlayerAnimation().ActionAnimationEventTriggered += this.AnimationEventTriggered;
		}
		if ( list_colliders != null )
		{
			foreach ( NormalPlayerColliderInfo coll in list_colliders )
			{
				if ( coll == null )
				{
					continue;
				}
				coll.SetPlayerController( this );
			}
		}
		if ( GetPlayerAnimation() != null )
		{
			// This orientation lasts only until Start, which overwrites it with
			// b_initialOrientationIsRight.
			OrientationIsRight = GetPlayerAnimation().GetFirstOrientationIsRight();
		}
		if ( list_energyBalls != null )
		{
			foreach ( EnergyBall ball in list_energyBalls )
			{
				if ( ball == null )
				{
					continue;
				}
				ball.CONFIRM_HIT += EnergyBallConfirmHit;
			}
		}
	}
	// Use this for initialization
	void Start ()
	{
		// An assigned stage controller is kept; otherwise the first one in the scene is used. Only
		// when one exists does the player join the global list, register camera shake, wire
		// MY_KILLER to the stage's Playerkiller and take the stage's audio bank and references.
		if ( stageController_stageController == null )
		{
			stageController_stageController = GameObject.FindObjectOfType( typeof( StageController ) ) as StageController;
		}
		if ( stageController_stageController != null )
		{
			AddPlayerInGlobalList();
			RegisterShakeCam();
			MY_KILLER += stageController_stageController.Playerkiller;
			if ( stageController_stageController.GetMasterAudioBank() != null)
			{
				audioBank_myBank = stageController_stageController.GetMasterAudioBank().GetAudioBank( enum_bankId );
			}
			stageRef_stageReferences = stageController_stageController.stageRef_stageReferences;
		}
		// Each reference still missing after the stage controller step (stage references, special
		// content, audio bank, event manager, session) is searched in the scene, so these are
		// filled even when no stage controller was found.
		if ( stageRef_stageReferences == null )
		{
			stageRef_stageReferences = GameObject.FindObjectOfType( typeof( StageReferences ) ) as StageReferences;
		}
		if ( info_attacks != null && info_attacks.specialContent_specials == null )
		{
			info_attacks.specialContent_specials = GameObject.FindObjectOfType( typeof( SpecialContent ) ) as SpecialContent;
		}
		
		if ( audioBank_myBank == null )
		{
			MasterAudioBank tempBank = GameObject.FindObjectOfType( typeof( MasterAudioBank ) ) as MasterAudioBank;
			if ( tempBank != null )
			{
				audioBank_myBank = tempBank.GetAudioBank( enum_bankId );
			}
		}
		
		if ( nem_eventManager == null )
		{
			nem_eventManager = GameObject.FindObjectOfType( typeof( NetworkEventManager ) ) as NetworkEventManager;
		}
		if ( gs_gameSession == null )
		{
			gs_gameSession = GameObject.FindObjectOfType( typeof( GameSession ) ) as GameSession;
		}
		
		pv_photonView = GetComponent<PhotonView>();
		
		// The sequences are appended, not replaced. A list that already holds entries keeps them
		// and gets these moves added after them.
		if ( list_seqAreaAttack == null )
		{
			list_seqAreaAttack = new List<AttackInfo.ATTACK_SEQUENCE>();
		}
		/*Punch Jump*/
		list_seqAreaAttack.Add( AttackInfo.ATTACK_SEQUENCE.PUNCH );
		list_seqAreaAttack.Add( AttackInfo.ATTACK_SEQUENCE.JUMP );
		
		if ( list_seqBlitzPunch == null )
		{
			list_seqBlitzPunch = new List<AttackInfo.ATTACK_SEQUENCE>();
		}
		/*Front Front Punch*/
		list_seqBlitzPunch.Add( AttackInfo.ATTACK_SEQUENCE.FRONT );
		list_seqBlitzPunch.Add( AttackInfo.ATTACK_SEQUENCE.FRONT );
		list_seqBlitzPunch.Add( AttackInfo.ATTACK_SEQUENCE.PUNCH );
		
		if ( list_seqBlitzKick == null )
		{
			list_seqBlitzKick = new List<AttackInfo.ATTACK_SEQUENCE>();
		}
		/*Front Front Kick*/
		list_seqBlitzKick.Add( AttackInfo.ATTACK_SEQUENCE.FRONT );
		list_seqBlitzKick.Add( AttackInfo.ATTACK_SEQUENCE.FRONT );
		list_seqBlitzKick.Add( AttackInfo.ATTACK_SEQUENCE.KICK );
		
		
		// The head icon is cleared at start; this is the only call here that passes true as the
		// second argument, and LateUpdate always passes false.
		ShowHeadIcon( PLAYER_HEAD_ICON.NONE, true );
		
		ResetFidgetTime();
		// This overrides the orientation taken from the animation in Awake.
		OrientationIsRight = b_initialOrientationIsRight;
	}
	
	void OnDestroy()
	{
		if ( GetStageController() != null )
		{
			// The character is taken off the stage's list through AddRemoveCharacters with true.
			GetStageController().AddRemoveCharacters( this, true );
		}
		
		if ( list_hitSparks != null )
		{
			foreach ( tk2dSpriteAnimator sparks in list_hitSparks )
			{
				if ( sparks == null )
				{
					continue;
				}
				sparks.gameObject.SetActive( false );
				sparks.AnimationCompleted -= HitSparkAnimationCompleted;
			}
		}
		
		if ( GetPlayerAnimation() != null )
		{
			NormalPlayerAnimation tempAnim = (NormalPlayerAnimation)GetPlayerAnimation();
			if ( tempAnim != null )
			{
				tempAnim.SetPlayerController( this );
			}
			GetPlayerAnimation().ActionAnimationCompleted -= this.AnimationCompleted;
			GetPlayerAnimation().ActionAnimationEventTriggered -= this.AnimationEventTriggered;
		}
		
		// DEAD is raised on destruction unless DeadActionFinishCalled is already set, so a player
		// removed before its death sequence finished still notifies listeners with its last ground
		// reference.
		if ( DEAD != null )
		{
			if ( !DeadActionFinishCalled )
			{
				DEAD.Invoke( this, GetGroundReference() );
			}
		}
	}
	
	void LateUpdate()
	{
		// Online death watchdog: while dead or dying, f_forceDeath counts down by frame time, and
		// at zero it is reset to 5 and DeadFinish is forced. For example, from 5 with a frame time
		// of 0.02 it forces DeadFinish after 250 frames. This runs before the pause check, so it
		// keeps ticking while paused or during a special.
		if ( GetPlayerState() == PLAYER_STATE.DEAD_TIME || DeadActionStartCalled || DeadActionFinishCalled )
		{
			if ( GameState.isOnline )
			{
				f_forceDeath -= GetFrameTime();
				if ( f_forceDeath <= 0 )
				{
					f_forceDeath = 5f;
					DeadFinish();
				}
			}
		}
		
		// When processing is stopped, the game is paused or a special is playing, the frame ends
		// here. Animation still advances for a pause or special, but a stopped processor alone
		// freezes it too.
		if ( GetStopedUpdateProcessor() || StageController.IsGamePaused || StageController.SpecialInAction )
		{
			if ( StageController.IsGamePaused || StageController.SpecialInAction )
			{
				AnimationProcessor();
			}
			return;
		}
		
		/****GET PLAYER LIST***/
		if ( GetWaitingBox() )
		{
			// Icon priority is waiting box first, then item under foot, then the own-player icon
			// when the global flag is on or invincibility is active, else no icon.
			ShowHeadIcon( PLAYER_HEAD_ICON.WAITING, false );
		}
		else if ( GetItemInFoot() )
		{
			ShowHeadIcon( PLAYER_HEAD_ICON.ITEM, false );
		}
		else if ( GameState.showHeadPlayerIcon )
		{
			ShowMyPlayerIcon();
		}
		else if ( GetInvincibilityTime() > 0 )
		{
			ShowMyPlayerIcon();
		}
		else
		{
			ShowHeadIcon( PLAYER_HEAD_ICON.NONE, false );
		}
		
		// A non-enemy player cannot receive hits while in the waiting box, and hits are enabled
		// again on the first frame after it leaves.
		if ( !PlayerIsEnemy() )
		{
			if ( GetWaitingBox() )
			{
				DisableReceiveHit( true );
			}
			else
			{
				DisableReceiveHit( false );
			}
		}
		
		// These per-frame hit flags are cleared before this frame's processors run, so they
		// describe only events since this point.
		ReciveDamageInThisFrame	= false;
		HitConfirmation			= false;
		
		if ( GetInAction() )
		{
			// An action that runs too long is stopped once f_currentTimeToResetAction reaches
			// zero.
			f_currentTimeToResetAction -= GetFrameTime();
			if ( f_currentTimeToResetAction <= 0 )
			{
				StopCurrentAction();
			}
		}
		
		if ( GetPlayerInput() != null )
		{
			// Inputs are refreshed before any processor reads them; their online per-frame states
			// are cleared near the end of LateUpdate.
			GetPlayerInput().UpdatePlayerInputs();
		}
		
		// The order matters: camera lock flags are computed from the position before this frame's
		// motion, and actions only run when GetEnableMakeActions allows them.
		AdjustCollidersAndPivos();
		
		CameraProcessor();
		LifeProcessor();
		CatchItemProcessor();
		AttackProcessor();
		if ( GetEnableMakeActions() )
		{
			ActionProcessor();
		}
		
		// Fake online input runs only for online input with b_makeOnlineMove set, online update
		// not disabled and no event running. It is placed after the action processor and before
		// grab and motion processing.
		if	(
			GetPlayerInput() != null
			&& GetPlayerInput().OnlineInput()
			&&  b_makeOnlineMove
			&&  !GetDisabledOnlineUpdate()
			&&	!GetInEvent()
			)
		{
			OnlineFakeInput();
		}
		GrabProcessor();
		MovimentationProcessor();
		
		// State is updated after motion and before animation, so the animation processor sees this
		// frame's state.
		UpdateState();
		
		AnimationProcessor();
		
		// The fidget timer counts down only while idle, not attacking, not preparing a jump, not
		// in ground touch and with fidget enabled. Any other state or disabled fidget resets it.
		// Idle without an attack also ends running.
		if (	GetPlayerState() == PLAYER_STATE.IDLE
			&&	!AttackInAction
			)
		{
			InRun = false;
			if ( !GetInPrepareToJumpState() && !GetInGroundTouchState() && !GetDisabledFidget() )
			{
				f_currentTimeToFidget -= GetFrameTime();
			}
		}
		
		if ( GetDisabledFidget() )
		{
			ResetFidgetTime();
		}
		else if ( GetPlayerState() != PLAYER_STATE.IDLE || AttackInAction )
		{
			ResetFidgetTime();
		}
		
		// Outside a grab, the throw flag and grab hit count reset. Inside a grab, the throw flag
		// survives only during an attack, and a grab with no captured player drops straight to
		// IDLE.
		if ( GetPlayerState() != PLAYER_STATE.GRAB )
		{
			b_throw = false;
			i_currentGrabHits = 0;
		}
		else
		{
			if ( !AttackInAction )
			{
				b_throw = false;
			}
			if ( GetPlayerCapturedByMe() == null )
			{
				enum_playerState = PLAYER_STATE.IDLE;
			}
		}
		
		// The thrown flag is kept only while captured or stunned.
		if ( GetPlayerState() != PLAYER_STATE.CAPTURED && GetPlayerState() != PLAYER_STATE.STUN )
		{
			SetThrown( false );
		}
		
		if ( GetPlayerInput() != null )
		{
			GetPlayerInput().ClearInputOnlineFrameStates();
		}
		
		// A weapon that now belongs to another player is dropped from this player, along with the
		// item under foot.
		if ( GetCurrentWeapon() != null
			&& GetCurrentWeapon().GetPlayerOwner() != this )
		{
			weapon_curretWeapon = null;
			SetItemInFoot( null );
		}
	}
	
	#region - GAMEPLAY -
	/*GAME-PLAY SECTION*/
	
	void CameraProcessor()
	{
		// Without stage references both lock flags clear. Otherwise the left lock is set when
		// position plus the lower-left anchor offset is at or left of the stage's lower-left
		// anchor. For example, x 10 with offset -1 against a stage anchor at 9 gives 9 <= 9, so it
		// locks. The right side works the same way with the upper-right anchors, and a missing
		// stage anchor clears its side.
		if ( GetStageReferences() == null )
		{
			b_lockedLeft	= false;
			b_lockedRight	= false;
			return;
		}
		Vector3 currentPosition = transform.position;
		if ( info_anchors.go_lowerLeftAnchor != null )
		{
			currentPosition += info_anchors.go_lowerLeftAnchor.transform.localPosition;			
		}
		if ( GetStageReferences().anchor_lowerLeft != null )
		{
			if ( currentPosition.x <= GetStageReferences().anchor_lowerLeft.transform.position.x )
			{
				b_lockedLeft = true;
			}
			else
			{
				b_lockedLeft = false;
			}
		}
		else
		{
			b_lockedLeft = false;
		}
		currentPosition = transform.position;
		if ( info_anchors.go_upperRightAnchor != null )
		{
			currentPosition += info_anchors.go_upperRightAnchor.transform.localPosition;			
		}
		if ( GetStageReferences().anchor_upperRight != null )
		{
			if ( currentPosition.x >= GetStageReferences().anchor_upperRight.transform.position.x )
			{
				b_lockedRight = true;
			}
			else
			{
				b_lockedRight = false;
			}
		}
		else
		{
			b_lockedRight = false;
		}
	}
	
	protected override void LifeProcessor()
	{
		// While GetInvincibilityTime is positive, f_currentInvincibilityTime counts down;
		// otherwise it is pinned to zero.
		if ( GetInvincibilityTime() > 0 )
		{
			f_currentInvincibilityTime -= GetFrameTime();
		}
		else
		{
			f_currentInvincibilityTime = 0;
		}
		
		// Damage and stun recovery timers only tick on the ground. Damage recovery ends in IDLE
		// with forced movement stopped, and stun recovery ends in RECOVERY.
		if ( GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE && !InAir )
		{
			if ( f_currentTimeToRecoveryFromDamage > 0 )
			{
				f_currentTimeToRecoveryFromDamage -= GetFrameTime();
			}
			else
			{
				enum_playerState = PLAYER_STATE.IDLE;
				StopForcedMovimentation();
			}
		}
		if ( GetPlayerState() == PLAYER_STATE.STUN && !InAir )
		{
			if ( f_currentTimeToRecoveryFromStun > 0 )
			{
				f_currentTimeToRecoveryFromStun -= GetFrameTime();
			}
			else
			{
				enum_playerState = PLAYER_STATE.RECOVERY;
			}
		}
		
		// On the ground in DEAD_TIME, the destroy timer counts down and calls DeadFinish once it
		// drops below zero, if no finish has been called yet.
		if ( GetPlayerState() == PLAYER_STATE.DEAD_TIME && !InAir )
		{
			f_currentTimeToDeadDestroy -= GetFrameTime();
			if ( f_currentTimeToDeadDestroy < 0 && !DeadActionFinishCalled )
			{
				DeadFinish();
			}
		}
		
		// Only the owner starts a death. A start flag left set outside DEAD_TIME is cleared so the
		// death can start again. The local forced knockback and the death RPC carry the same four
		// numbers, so remote copies get the same movement arguments.
		if ( CurrentLife <= 0 && GetPlayerIsOwner() )
		{
			if ( DeadActionStartCalled && GetPlayerState() != PLAYER_STATE.DEAD_TIME )
			{
				DeadActionStartCalled = false;
			}
			if ( !DeadActionStartCalled )
			{
				DeadStart();
				SetForcedMovimentationWithGroundTouchTrigger( 150, 130, 1.0f, 150, true );
				RPCSendPlayerDeath( transform.position, GetGroundReference(), OrientationIsRight, 150, 130, 1.0f, 150 );
			}
		}
		
		// The level defaults to LOW, and a zero maximum skips the division. For example, with max
		// 100, life 80 and f_highLifeMeter 0.7, 0.8 gives HIGH. With life 50 and f_normalLifeMeter
		// 0.3 it gives MID, and any ratio at or below f_normalLifeMeter stays LOW.
		LIFE_LEVEL finalLifeLevel = LIFE_LEVEL.LOW;
		if ( GetMaxLife() == 0 )
		{
			SetLifeLevel( finalLifeLevel );
			return;
		}
		
		float currentProportionalLife = CurrentLife / GetMaxLife();
		
		if ( currentProportionalLife > f_highLifeMeter )
		{
			finalLifeLevel = LIFE_LEVEL.HIGH;
		}
		else if ( currentProportionalLife > f_normalLifeMeter )
		{
			finalLifeLevel = LIFE_LEVEL.MID;
		}
		SetLifeLevel( finalLifeLevel );
	}
	
	#endregion
	
	#region - MOTION -
	/*NORMAL MOVIMENTATION*/
	
	protected override void MovimentationProcessor()
	{
		// While stopped, neither position nor ground reference changes this frame.
		if ( GetStopedMovimentationProcessor() )
		{
			return;
		}
		
		SetGroundPositionInLastFrame( GetGroundReference() );//Store Ground Position Before MOVING
		
		// The displacement fields restart at zero each frame. Only in-air normal or forced
		// horizontal motion and in-air lane steering fill them, and they move the ground reference
		// and the body by the same amount.
		f_displacementToAddInXAxis = 0;
		f_displacementToAddInYAxis = 0;
		
		// The first matching mode wins, so forced movement overrides every state, including
		// blocking and death.
		if ( InForcedMovimentation ) /*CURRENT FORCED MOVIMENTATION*/
		{
			ForcedMovimentationXY();
		}
		else if ( GetPlayerState() == PLAYER_STATE.BLOCK ) /*BLOCKING*/
		{
			SetCurrentSpeed( Vector2.zero );
		}
		else if ( GetPlayerState() == PLAYER_STATE.GET_ITEM
				|| GetPlayerState() == PLAYER_STATE.GET_ITEM_RETURN
				)
		{
			SetCurrentXSpeed( 0 );
			SetCurrentYSpeed( 0 );
		}
		else if ( GetPlayerState() == PLAYER_STATE.IDLE
				|| GetPlayerState() == PLAYER_STATE.RUN
				|| GetPlayerState() == PLAYER_STATE.JUMP
				|| GetPlayerState() == PLAYER_STATE.WALK
				)
		{
			NormalMovimentationX();
			NormalMovimentationY();
		}
		else if ( GetPlayerState() == PLAYER_STATE.CAPTURED) /*CAPTURED MOVIMENTATION*/
		{
			CapturedMovimentationXY();
		}
		else if ( GetPlayerState() == PLAYER_STATE.GRAB && !b_throw && !AttackInAction )
		{
			// In a grab with no throw or attack, Down swaps the grab side and flips facing, and
			// Jump releases the grab; player input is assumed present here.
			ForceAdjustPivos();
			
			if ( GetPlayerInput().DownPressed )
			{
				b_frontGrab = !b_frontGrab;
				OrientationIsRight = !OrientationIsRight;
			}
			if ( GetPlayerInput().JumpPressed )
			{
				BreakGrab();
			}
		}
		else if ( GetPlayerState() == PLAYER_STATE.DEAD_TIME ) /*DEAD MOVIMENTATION*/
		{
			DeadMovimentation();
		}
		
		if ( !b_dontApplySpeed )
		{
			// Displacement shifts both the ground reference and the body. The
			// speed-times-frame-time step uses Translate, which moves only the transform in its
			// local space, so in the air the ground reference follows only the displacement.
			SetGroundReference( GetGroundReference().x + f_displacementToAddInXAxis, GetGroundReference().y + f_displacementToAddInYAxis );
			
			transform.position = new Vector3( transform.position.x + f_displacementToAddInXAxis, transform.position.y + f_displacementToAddInYAxis, transform.position.z );
			this.transform.Translate( GetCurrentSpeed() * GetFrameTime() );
		}
		
		if ( GetPlayerState() == PLAYER_STATE.CAPTURED )
		{
			// While captured, only the ground x follows the body; the ground y is left as it was.
			Vector2 xOnlyGround = new Vector2( transform.position.x, f_lastYReference );
			SetXGroundReference( xOnlyGround.x );
		}
		else if ( InAir )
		{
			// In the air, the ground point is checked with CalculateValidPoint. If that moved it,
			// this frame's displacement is taken back from both the stored ground reference and
			// the body.
			Vector2 groundReference = GetGroundReference();
			
			float currentUpperAnchorPosition = transform.position.x;
			if ( info_anchors.go_upperRightAnchor != null )
			{
				currentUpperAnchorPosition = info_anchors.go_upperRightAnchor.transform.localPosition.x;
			}
			float currentLowerAnchorPosition = transform.position.x;
			if ( info_anchors.go_lowerLeftAnchor != null )
			{
				currentLowerAnchorPosition = info_anchors.go_lowerLeftAnchor.transform.localPosition.x;
			}
			
			Vector2 lastPosition = groundReference;
			
			groundReference = CalculateValidPoint( groundReference );
			
			if ( lastPosition != groundReference )
			{
				SetGroundReference( GetGroundReference().x - f_displacementToAddInXAxis, GetGroundReference().y - f_displacementToAddInYAxis );
			
				transform.position = new Vector3( transform.position.x - f_displacementToAddInXAxis, transform.position.y - f_displacementToAddInYAxis, transform.position.z );
			}
			
			// The stage bounds default to infinite, so a missing anchor leaves that side open.
			// maxValueToStopInX is the lower clamp bound and minValueToStopInX the upper. For
			// example, a stage left anchor at 0 and a lower-left local offset of -1.5 give a
			// lowest ground x of 1.5.
			float maxValueToStopInX = Mathf.NegativeInfinity;
			float minValueToStopInX = Mathf.Infinity;
			if ( GetStageReferences() != null )
			{
				if ( GetStageReferences().anchor_lowerLeft != null )
				{
					maxValueToStopInX = GetStageReferences().anchor_lowerLeft.transform.position.x - currentLowerAnchorPosition;
				}
				if ( GetStageReferences().anchor_upperRight != null )
				{
					minValueToStopInX = GetStageReferences().anchor_upperRight.transform.position.x - currentUpperAnchorPosition;
				}
			}
			if ( b_limitPlayerInScreenBounds && !PlayerIsEnemy() )
			{
				groundReference.x = Mathf.Clamp( groundReference.x, maxValueToStopInX, minValueToStopInX );
			}
			if ( b_limitPlayerInScreenBounds && !PlayerIsEnemy() )
			{
				groundReference.x = Mathf.Clamp( groundReference.x, maxValueToStopInX, minValueToStopInX );
			}
			// The body takes the clamped ground x, but its y keeps the jump height; only the
			// ground y is clamped to the lane.
			transform.position = new Vector3( groundReference.x, transform.position.y, transform.position.z );
			if ( b_limitPlayerInGamePlayLane )
			{
				groundReference.y = Mathf.Clamp( groundReference.y, info_movimentation.f_lowerLimit, info_movimentation.f_upperLimit );
			}
			
			SetGroundReference( groundReference );
			
			if ( b_lockedYReferenceForGroundPosition )
			{
				SetYGroundReference( f_lastYReference );
			}
			
			// Landing needs the body at or below ground height and no jump power left. It ends air
			// and run, cancels any attack, plays the land sound unless captured, snaps to the
			// ground and clears speed. It also ends forced movement that waits for ground touch,
			// and shakes the camera once if flagged while hurt, stunned or dead.
			if ( transform.position.y <= GetGroundReference().y && CurrentJumpPower <= 0 )
			{
				InAir = false;
				InRun = false;
				if ( AttackInAction )
				{
					CancelAttack();
				}
				if ( GetPlayerState() != PLAYER_STATE.CAPTURED )
				{
					PlayAudio( PlayerAudioBank.PLAYERS_SFX.LAND, 0, false );
				}
				transform.position = new Vector3( transform.position.x, GetGroundReference().y, transform.position.z );
				
				if ( info_jump.b_groundTouchAnimationFromJumpEnabled )
				{
					b_groundTouchState = true;
				}
				
				SetCurrentSpeed( Vector3.zero );
				if ( InForcedMovimentation && b_stopForcedMovimentationWithGroundTouchTrigger )
				{
					StopForcedMovimentation();
				}
				if ( GetPlayerState() == PLAYER_STATE.RECEIVE_DAMAGE
					|| GetPlayerState() == PLAYER_STATE.STUN
					|| GetPlayerState() == PLAYER_STATE.DEAD_TIME
					)
				{
					if ( b_shakeCamInNextGroundTouch )
					{
						b_shakeCamInNextGroundTouch = false;
						if ( SHAKE_CAM != null )
						{
							SHAKE_CAM();
						}
					}
				}
				
			}
		}
		else // Adjust only X and Y axis
		{
			// On the ground, the body position is the ground point. It is validated, clamped in x,
			// and clamped to the lane unless captured (a captured body keeps its y); the ground
			// reference is then copied from the body.
			Vector2 groundReference = new Vector2( transform.position.x, transform.position.y );
			
			float currentUpperAnchorPosition = transform.position.x;
			if ( info_anchors.go_upperRightAnchor != null )
			{
				currentUpperAnchorPosition = info_anchors.go_upperRightAnchor.transform.localPosition.x;
			}
			float currentLowerAnchorPosition = transform.position.x;
			if ( info_anchors.go_lowerLeftAnchor != null )
			{
				currentLowerAnchorPosition = info_anchors.go_lowerLeftAnchor.transform.localPosition.x;
			}
			
			groundReference = CalculateValidPoint( groundReference );
			
			float maxValueToStopInX = Mathf.NegativeInfinity;
			float minValueToStopInX = Mathf.Infinity;
			if ( GetStageReferences() != null )
			{
				if ( GetStageReferences().anchor_lowerLeft != null )
				{
					maxValueToStopInX = GetStageReferences().anchor_lowerLeft.transform.position.x - currentLowerAnchorPosition;
				}
				if ( GetStageReferences().anchor_upperRight != null )
				{
					minValueToStopInX = GetStageReferences().anchor_upperRight.transform.position.x - currentUpperAnchorPosition;
				}
			}
			if ( b_limitPlayerInScreenBounds && !PlayerIsEnemy() )
			{
				groundReference.x = Mathf.Clamp( groundReference.x, maxValueToStopInX, minValueToStopInX );
			}
			if ( GetPlayerState() == PLAYER_STATE.CAPTURED )
			{
				groundReference.y = transform.position.y;
			}
			else if ( b_limitPlayerInGamePlayLane )
			{
				groundReference.y = Mathf.Clamp( groundReference.y, info_movimentation.f_lowerLimit, info_movimentation.f_upperLimit );
			}
			transform.position = new Vector3( groundReference.x, groundReference.y, transform.position.z );
			
			SetGroundReference( transform.position.x, transform.position.y );
			if ( b_lockedYReferenceForGroundPosition )
			{
				SetYGroundReference( f_lastYReference );
			}
		}
		
		// Facing follows x speed while walking, running or jumping, unless orientation is set
		// externally; zero speed keeps the current facing.
		if ( !b_externalOrientationUpdate )
		{
			if ( GetPlayerState() == PLAYER_STATE.WALK
				|| GetPlayerState() == PLAYER_STATE.RUN
				|| GetPlayerState() == PLAYER_STATE.JUMP
				)
			{
				if ( GetCurrentSpeed().x > 0 )
				{
					OrientationIsRight = true;
				}
				else if ( GetCurrentSpeed().x < 0 )
				{
					OrientationIsRight = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Horizontal speed is zero during ground touch or jump preparation. On the ground it is
	/// walking or running speed, negated for Left and zero without Right, so Left wins when both
	/// are held. In the air the in-air mobility is used, and the same amount also becomes this
	/// frame's x displacement.
	/// </summary>
	void NormalMovimentationX()
	{
		float maxXSpeed = 0;
		if ( GetInGroundTouchState() || GetInPrepareToJumpState() )
		{
			SetCurrentXSpeed( maxXSpeed );
			return;
		}
		// Running starts only on the ground and outside a combo, and it stays latched; it is
		// cleared by idling, landing or StopRun.
		if ( GetPlayerInput().MakeRun  && !InAir && !GetComboInAction() )
		{
			InRun = true;
		}
		if ( !InAir )// MOVIMENTATION ON GROUNDTOUCH
		{
			maxXSpeed = info_movimentation.v2_walkingSpeed.x;
			if ( InRun )
			{
				maxXSpeed = info_movimentation.v2_runningSpeed.x;
			}
			
			if ( GetPlayerInput().LeftDown )
			{
				maxXSpeed = -maxXSpeed;
			}
			else if ( !GetPlayerInput().RightDown )
			{
				maxXSpeed = 0;
			}
		}
		else // MOVIMENTATION ON AIR
		{
			maxXSpeed = info_movimentation.v2_inAirHorizontalMobility.x;
			if ( InRun )
			{
				maxXSpeed = info_movimentation.v2_inAirRunningHorizontalMobility.x;
			}
			
			if ( GetPlayerInput().LeftDown )
			{
				maxXSpeed = -maxXSpeed;
			}
			else if ( !GetPlayerInput().RightDown )
			{
				maxXSpeed = 0;
			}
			f_displacementToAddInXAxis = maxXSpeed * GetFrameTime();
		}
		
		SetCurrentXSpeed( maxXSpeed );
	}
	
	void NormalMovimentationY()
	{
		float maxYSpeed = 0;
		
		if ( GetInGroundTouchState() || GetInPrepareToJumpState() )
		{
			SetCurrentYSpeed( maxYSpeed );
			return;
		}
		
		// Jump input does not lift off directly. The owner queues a JUMP action through MakeAction
		// with f_minTimeToExecuteJumpAction, and liftoff happens on a frame where b_makeJump is
		// set.
		if ( info_jump.b_jumpEnabled && GetPlayerInput().JumpPressed && !InAir && !GetInPrepareToJumpState() && !b_makeJump && GetPlayerIsOwner() )
		{
			ActionStruct tempStruct = new ActionStruct();
			tempStruct.i_action = (int) PLAYER_ACTIONS.JUMP;
			tempStruct.f_timeToCallNextAction = f_minTimeToExecuteJumpAction;
			tempStruct.list_attackTypes = new List<AttackInfo.ATTACK_TYPE>();
			
			MakeAction( tempStruct, true, false );
		}
		
		if ( b_makeJump )
		{
			b_makeJump = false;
			InAir = true;
			CurrentJumpPower = info_jump.f_jumpPower;
			// At liftoff the ground reference is fixed at the body position, and the arc is
			// measured above it.
			SetGroundReference( transform.position );
			SetCurrentYSpeed( 0 );
			PlayAudio( PlayerAudioBank.PLAYERS_SFX.JUMP, 0, false );
		}
		
		if ( !InAir )// MOVIMENTATION ON GROUNDTOUCH
		{
			maxYSpeed = info_movimentation.v2_walkingSpeed.y;
			if ( InRun )
			{
				maxYSpeed = info_movimentation.v2_runningSpeed.y;
			}
			
			if ( GetPlayerInput().DownDown )
			{
				maxYSpeed = -maxYSpeed;
			}
			else if ( !GetPlayerInput().UpDown )
			{
				maxYSpeed = 0;
			}
		}
		else // MOVIMENTATION ON AIR
		{
			// While rising, speed is the average of jump power before and after this frame's
			// gravity. For example, power 10, gravity 30 and frame 0.1 give power 7 and speed 8.5.
			// After that the power is pinned at zero and speed drops by gravity times frame time,
			// and the absolute value makes the sign of f_gravity irrelevant.
			if ( CurrentJumpPower > 0 )
			{
				float lastJumpPowerValue = CurrentJumpPower;
				CurrentJumpPower -= Mathf.Abs( info_jump.f_gravity ) * GetFrameTime();
				maxYSpeed = ( lastJumpPowerValue + Mathf.Abs( CurrentJumpPower ) ) / 2.0f;
			}
			else
			{
				CurrentJumpPower = 0;
				maxYSpeed = GetCurrentSpeed().y - ( Mathf.Abs( info_jump.f_gravity ) * GetFrameTime() );
			}
			
			// In-air depth steering uses the y parts of the mobility vectors. It changes only the
			// displacement, and only when lane limiting is on and the ground is still inside the
			// lane limits.
			float maxInAirYMobility = info_movimentation.v2_inAirHorizontalMobility.y;
			if ( InRun )
			{
				maxInAirYMobility = info_movimentation.v2_inAirRunningHorizontalMobility.y;
			}
			
			f_displacementToAddInYAxis = 0;
			if ( GetPlayerInput().UpDown )
			{
				if ( GetGroundReference().y < info_movimentation.f_upperLimit && b_limitPlayerInGamePlayLane )
				{
					f_displacementToAddInYAxis = maxInAirYMobility * GetFrameTime();
				}
			}
			else if ( GetPlayerInput().DownDown )
			{
				if ( GetGroundReference().y > info_movimentation.f_lowerLimit && b_limitPlayerInGamePlayLane )
				{
					f_displacementToAddInYAxis = -( maxInAirYMobility * GetFrameTime() );
				}
			}
		}
		
		SetCurrentYSpeed( maxYSpeed );
	}
	
	/// <summary>
	/// Without a capturer the grab is broken. Otherwise the body is shifted so its captured pivot
	/// meets the capturer's grab pivot, kept in the air with zero speed. Only alternating Right and
	/// Left presses count toward escape, so with a total of 4, Right, Left, Right, Left frees the
	/// player, while repeating one direction counts only once.
	/// </summary>
	void CapturedMovimentationXY()
	{
		if ( controller_playerWhoCapturedMe == null )
		{
			BreakGrab();
			return;
		}
		ForceAdjustCaptured();
		Vector3 grabPosition	= controller_playerWhoCapturedMe.go_grabPivo.transform.position;
		Vector3 currentPosition	= go_capturedPivo.transform.position;
		
		Vector3 directionToMove = grabPosition - currentPosition;
		
		transform.position += directionToMove;
		
		InAir = true;
		
		SetCurrentSpeed( Vector2.zero );
		
		if ( GetPlayerInput() != null )
		{
			if ( GetPlayerInput().RightPressed && !b_lastDirectionPressedInCaptureIsRight )
			{
				i_currentMovesToBreakCapture++;
				b_lastDirectionPressedInCaptureIsRight = !b_lastDirectionPressedInCaptureIsRight;
			}
			else if ( GetPlayerInput().LeftPressed && b_lastDirectionPressedInCaptureIsRight )
			{
				i_currentMovesToBreakCapture++;
				b_lastDirectionPressedInCaptureIsRight = !b_lastDirectionPressedInCaptureIsRight;
			}
		}
		if ( i_currentMovesToBreakCapture >= info_grabInfo.i_totalMovesToBreakCapture )
		{
			BreakGrab();
		}
	}
	
	/// <summary>
	/// Forced horizontal speed decays by drag per second down to a floor; its sign follows facing
	/// and is flipped again by the invert flag. For example, 10 with drag 20 and frame 0.1 gives 8,
	/// which becomes -8 facing left and 8 again if inverted. Vertical speed follows the jump arc
	/// and is zero on the ground with no power left.
	/// </summary>
	void ForcedMovimentationXY()
	{
		StopRun();
		
		float horizontalSpeed = 0;
		
		f_forcedHorizontalSpeed -= f_forcedHorizontalDrag * GetFrameTime();
		if ( f_forcedHorizontalSpeed < f_forcedHorizontalMinSpeed )
		{
			f_forcedHorizontalSpeed = f_forcedHorizontalMinSpeed;
		}
		horizontalSpeed = f_forcedHorizontalSpeed;
		
		if ( !OrientationIsRight )
		{
			horizontalSpeed = -horizontalSpeed;
		}
		if ( b_invertSpeedInForcedMovimentation )
		{
			horizontalSpeed = -horizontalSpeed;
		}
		SetCurrentXSpeed( horizontalSpeed );
		if ( InAir )
		{
			f_displacementToAddInXAxis = horizontalSpeed * GetFrameTime();
		}
		
		float verticalSpeed = 0;
		
		if ( CurrentJumpPower > 0 )
		{
			float lastJumpPowerValue = CurrentJumpPower;
			CurrentJumpPower -= Mathf.Abs( info_jump.f_gravity ) * GetFrameTime();
			verticalSpeed		= ( lastJumpPowerValue + Mathf.Abs( CurrentJumpPower ) ) / 2.0f;
		}
		else if ( InAir )
		{
			CurrentJumpPower = 0;
			verticalSpeed = GetCurrentSpeed().y + -( Mathf.Abs( info_jump.f_gravity ) * GetFrameTime() );
		}
		SetCurrentYSpeed( verticalSpeed );
		
		if ( b_stopForcedMovimentationWithTimeTrigger )
		{
			// This stop timer counts with Time.deltaTime rather than GetFrameTime.
			f_currentTimeToStopForcedMovimentation -= Time.deltaTime;
			if ( f_currentTimeToStopForcedMovimentation <= 0 )
			{
				StopForcedMovimentation();
			}
		}
	}
	
	/// <summary>
	/// Used only when no forced movement is active. Horizontal speed is zero, and vertical speed
	/// follows the same jump-power arc, falling under gravity in the air and staying zero on the
	/// ground.
	/// </summary>
	void DeadMovimentation()
	{
		StopRun();
		
		float horizontalSpeed = 0;
		
		SetCurrentXSpeed( horizontalSpeed );
		
		float verticalSpeed = 0;
		
		if ( CurrentJumpPower > 0 )
		{
			float lastJumpPowerValue = CurrentJumpPower;
			CurrentJumpPower -= Mathf.Abs( info_jump.f_gravity ) * GetFrameTime();
			verticalSpeed		= ( lastJumpPowerValue + Mathf.Abs( CurrentJumpPower ) ) / 2.0f;
		}
		else if ( InAir )
		{
			CurrentJumpPower = 0;
			verticalSpeed = GetCurrentSpeed().y + -( Mathf.Abs( info_jump.f_gravity ) * GetFrameTime() );
		}
		SetCurrentYSpeed( verticalSpeed );
	}
	#endregion
}
