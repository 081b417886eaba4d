/*
 * Drives a computer-controlled fighter each frame by writing button presses into its IAUserInput,
 * and only does so on the instance whose controller reports ownership. Update refreshes the
 * target, facing, stay and dodge timers, then tries the handlers StayAction, DodgeAction,
 * TargetStunAction, TargetDeadAction, AttackAction and GenericAction in turn, stopping at the
 * first that returns true. GenericAction moves toward the target and switches to ATTACK once the
 * chosen attack's range is reached, while AttackAction presses buttons on timers and falls back to
 * HUNT when the target leaves range. SelectAttack picks the next attack by weighted chance
 * whenever b_selectAttack is raised.
 */
using UnityEngine;

public class Sadiv66IA : Enemy {

	#region Atributos
	/// <summary>
	/// Attack plans the fighter can follow; the numeric values follow the order in which
	/// SelectAttack accumulates their chances.
	/// </summary>
	public enum ATTACK_TYPE{
		PUNCH = 0,
		KICK = 1,
		GRAB = 2,
		AIR_KICK = 3,
		BLITZ_KICK = 4,
		CHANGE_SIDE = 5
	}
	
	[Header("Punch Attack")]
	[Header("Sadiv66 IA Setup")]
	public float f_punchMinDistance;
	public float f_punchMaxDistance;
	public float f_timeToPunchAttack;
	[Header("Kick Attack")]
	public float f_kickMinDistance;
	public float f_kickMaxDistance;
	public float f_timeToKickAttack;
	[Header("Blitz Attack")]
	public float f_startBlitzDistance;
	public float f_blitzRunDistance;
	public float f_blitzAttackDistance;
	[Header("Grab Attack")]
	public float f_timeToGrabAttack;
	[Header("Jump Attack")]
	public float f_distanceToJump;
	public float f_distaceToKick;
	[Header("Attack Perc")]
	[Range(0,100)]
	public int i_punchChance;
	[Range(0,100)]
	public int i_kickChance;
	[Range(0,100)]
	public int i_grabChance;
	[Range(0,100)]
	public int i_airKickChance;
	[Range(0,100)]
	public int i_blitzChance;
	[Range(0,100)]
	public int i_changeSideChance;

	/// <summary>
	/// The attack plan currently being pursued, shared by Update, GenericAction and AttackAction
	/// until b_selectAttack asks for a new roll.
	/// </summary>
	private ATTACK_TYPE enum_attack = ATTACK_TYPE.PUNCH;
	/// <summary>
	/// Horizontal direction recorded while grounded and held for the whole jump, so an air kick
	/// keeps drifting the way it took off.
	/// </summary>
	private bool b_rightOrientation = false;
	/// <summary>
	/// False while the blitz kick is still backing away, true once it turns and charges.
	/// </summary>
	private bool b_blitzAvance = false;
	/// <summary>
	/// When true, the next Update rolls a new attack; it is raised after a stay ends, after a blitz
	/// kick fires, after a side change ends, and while the fighter is disabled.
	/// </summary>
	private bool b_selectAttack = true;
	#endregion

	#region Metodos

	/// <summary>
	/// Inputs are reset every frame, so a button only counts as pressed for the frame a handler
	/// sets it.
	/// </summary>
	public override void Update(){
		base.Update();

		IAUserInput inputMng = GetIAUserInput();
		NormalPlayerController thisPlayerController = null;

		NormalPlayerController targetController = GetCurrentTarget();

		if(GetPlayerController() != null && GetPlayerController() is NormalPlayerController){
			thisPlayerController = (NormalPlayerController) GetPlayerController();
		}

		if(inputMng == null || thisPlayerController == null){
			return;
		}

		if(!thisPlayerController.GetPlayerIsOwner()){
			return;
		}

		inputMng.ResetAll();
		v2_directionSelected = Vector2.zero;

		// With no target, all timers and plans are dropped and a new target is requested; nothing
		// else runs this frame.
		if(targetController == null){
			SetCurrentAction(IA_ACTION.NONE);
			f_currentStayTime = 0.0f;
			GetNewTarget();
			return;
		}
		else if(GetCurrentAction() == IA_ACTION.NONE){
			GetNewTarget();
		}

		// While captured, stunned, recovering or in dead time, the plan is cleared and a fresh
		// dodge test and attack roll are armed for when control returns; PEEKING is allowed to
		// continue.
		if(thisPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED ||
		   thisPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME ||
		   thisPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN ||
		   thisPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY){

			if(GetCurrentAction() != IA_ACTION.PEEKING){
				SetCurrentAction(IA_ACTION.NONE);
				b_authorizeDodgeTest = true;
				b_selectAttack = true;
				return;
			}
		}
		else if(GetCurrentAction() == IA_ACTION.NONE){
			return;
		}

		// Distance is self minus target, so a positive x means the target sits at smaller x; the
		// sign tests below all rely on this.
		Vector2 v2_distance = thisPlayerController.GetGroundReference() - targetController.GetGroundReference();
		Vector2 v2_absDistance = new Vector2(Mathf.Abs(v2_distance.x),Mathf.Abs(v2_distance.y));

		bool b_alignInHeight = (Mathf.Abs(v2_distance.y) <= v2_alignLaneMargin.y)?true:false;
		
		AABBObject c_aabb = thisPlayerController.GenerateWalkArea();

		if(c_aabb == null){
			return;
		}
		
		float f_refYLowLeft = c_aabb.GetLowerLeftPoint().y;
		float f_refYUpRigth = c_aabb.GetUpperRightPoint().y;

		// Facing is forced toward the target only in free ground states, so attacks, grabs, jumps
		// and reactions keep their own orientation.
		if(!thisPlayerController.InAir && 
		   !thisPlayerController.InForcedMovimentation &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED){

			if(v2_distance.x > 0.0f){
				thisPlayerController.ForceOrientation(false);
			}
			else if(v2_distance.x < 0.0f){
				thisPlayerController.ForceOrientation(true);
			}
		}

		// If this fighter is holding a captured fighter, the plan becomes GRAB and the captured
		// fighter becomes the target, overriding any earlier choice.
		if(thisPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB && 
		   thisPlayerController.GetPlayerCapturedByMe() != null && 
		   thisPlayerController.GetPlayerCapturedByMe() is NormalPlayerController){

			enum_attack = ATTACK_TYPE.GRAB;
			SetTarget((NormalPlayerController) thisPlayerController.GetPlayerCapturedByMe());
		}

		// Peeking takes the whole frame; otherwise its timer is reset so the next peek starts from
		// zero.
		if(PeekingAction()){
			return;
		}
		else{
			f_peekingTime = 0.0f;
		}

		// Stay counts down by frame time; when it runs out the fighter peeks and a fresh dodge
		// test and attack roll are armed.
		if(f_currentStayTime > 0.0f){
			SetCurrentAction(IA_ACTION.STAY);

			f_currentStayTime -= Time.deltaTime;

			if(f_currentStayTime <= 0.0f){
				b_authorizeDodgeTest = true;
				b_selectAttack = true;
				f_currentStayTime = 0.0f;
				SetCurrentAction(IA_ACTION.PEEKING);
			}
		}

		if(f_currentStayTime <= 0.0f && GetCurrentAction() == IA_ACTION.STAY){
			SetCurrentAction(IA_ACTION.PEEKING);
		}

		// A dodge roll happens at most once per arming of b_authorizeDodgeTest, and only when no
		// dodge is already timing out.
		if(thisPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE && f_currentDodgeTime == 0.0f){
			f_currentStayTime = 0.0f;
			if(b_authorizeDodgeTest){
				b_authorizeDodgeTest = false;
				if(RandomTest(i_dodgePercentage)){
					SetCurrentAction(IA_ACTION.DODGE);
					f_currentDodgeTime = f_maxDodgeTime;
					b_upDirectionInDodge = RandomTest(50);
					f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
				}
			}
		}
		// A second dodge chance: the target is attacking, on the same lane, within
		// f_checkDodgeMinDistance, and the two fighters face each other.
		if(targetController.AttackInAction && b_alignInHeight && GetCurrentAction() != IA_ACTION.DODGE && v2_absDistance.x <= f_checkDodgeMinDistance
		   && !thisPlayerController.InAir){

			if((targetController.OrientationIsRight && !thisPlayerController.OrientationIsRight) || 
			   (!targetController.OrientationIsRight && thisPlayerController.OrientationIsRight)){

				f_currentStayTime = 0.0f;

				if(b_authorizeDodgeTest){
					b_authorizeDodgeTest = false;
					if(RandomTest(i_dodgePercentage)){
						thisPlayerController.StopRun();
						SetCurrentAction(IA_ACTION.DODGE);
						f_currentDodgeTime = f_maxDodgeTime;
						b_upDirectionInDodge = RandomTest(50);
						f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
					}
				}
			}
		}
		// Any remaining dodge time keeps the DODGE action and blocks new dodge tests until it
		// ends.
		if(f_currentDodgeTime > 0.0f){
			SetCurrentAction(IA_ACTION.DODGE);
			b_authorizeDodgeTest = false;
		}

		if(b_selectAttack){
			enum_attack = SelectAttack();
			b_selectAttack = false;
		}

		// A target at exactly the same x counts as being on the right side.
		bool b_enemyInRightSide = (v2_distance.x > 0)?false:true;

		// Crossing sides with the target ends the approach part of a side change and starts the
		// retreat timer; a blitz that runs past the target stops running and is turned into a
		// side-change retreat with the after-attack time limit.
		if(b_enemyInRightSide != b_enemyInRightSideInLastFrame){
			if(enum_attack == ATTACK_TYPE.CHANGE_SIDE && b_changeSide){
				b_changeSide = false;
				f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSide;
			}
			else if(enum_attack == ATTACK_TYPE.BLITZ_KICK){
				thisPlayerController.StopRun();
				enum_attack = ATTACK_TYPE.CHANGE_SIDE;
				b_changeSide = false;
				f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSideAfterAttack;
			}
		}

		b_enemyInRightSideInLastFrame = b_enemyInRightSide;

		if(targetController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && targetController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY){
			b_selectVerticalDirectionInWalkBackAction = true;
		}

		// Handler order sets priority: staying and dodging beat reacting to a stunned or dead
		// target, which beat attacking and approaching.
		if(StayAction()){
			return;
		}

		if(DodgeAction()){
			return;
		}

		if(TargetStunAction()){
			return;
		}

		if(TargetDeadAction()){
			return;
		}

		if(AttackAction()){
			MakeMove();
			return;
		}

		if(GenericAction()){
			MakeMove();
			return;
		}
	
	}

	/// <summary>
	/// Re-applies the same facing rule as Update when an animation ends, so the fighter turns
	/// toward the target after an attack animation.
	/// </summary>
	protected override void AnimationCompleted (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip){
		IAUserInput inputMng = GetIAUserInput();
		NormalPlayerController thisPlayerController = null;
		
		NormalPlayerController targetController = GetCurrentTarget();

		if(targetController == null){
			return;
		}

		if(GetPlayerController() != null && GetPlayerController() is NormalPlayerController){
			thisPlayerController = (NormalPlayerController) GetPlayerController();
		}
		
		if(inputMng == null || thisPlayerController == null){
			return;
		}

		Vector2 v2_distance = thisPlayerController.GetGroundReference() - targetController.GetGroundReference();

		if(!thisPlayerController.InAir && 
		   !thisPlayerController.InForcedMovimentation &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB &&
		   thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED){
			
			if(v2_distance.x > 0.0f){
				thisPlayerController.ForceOrientation(false);
			}
			else if(v2_distance.x < 0.0f){
				thisPlayerController.ForceOrientation(true);
			}
		}
	}
	
	/// <summary>
	/// Runs only in the ATTACK action; it returns true for every plan once the checks pass, even if
	/// the plan falls back to HUNT this frame.
	/// </summary>
	protected override bool AttackAction(){
		if(GetCurrentAction() != Enemy.IA_ACTION.ATTACK){
			return false;
		}
		
		IAUserInput inputMng = GetIAUserInput();
		NormalPlayerController thisPlayerController = null;
		
		NormalPlayerController targetController = GetCurrentTarget();

		if(GetCurrentTarget() == null){
			return false;
		}
		
		if(GetPlayerController() != null && GetPlayerController() is NormalPlayerController){
			thisPlayerController = (NormalPlayerController) GetPlayerController();
		}
		
		if(inputMng == null || thisPlayerController == null){
			return false;
		}
		
		Vector2 v2_distance = thisPlayerController.GetGroundReference() - targetController.GetGroundReference();
		Vector2 v2_absDistance = new Vector2(Mathf.Abs(v2_distance.x),Mathf.Abs(v2_distance.y));
		
		bool b_alignInHeight = (Mathf.Abs(v2_distance.y) <= v2_alignLaneMargin.y)?true:false;
		
		AABBObject c_aabb = thisPlayerController.GenerateWalkArea();

		if(c_aabb == null){
			return false;
		}
		
		float f_refYLowLeft = c_aabb.GetLowerLeftPoint().y;
		float f_refYUpRigth = c_aabb.GetUpperRightPoint().y;

		// Entering a grab in any plan aborts the current one, including a blitz charge, and
		// switches to pressing punch on the grab timer.
		if(thisPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB && enum_attack != ATTACK_TYPE.GRAB){
			b_blitzAvance = false;
			thisPlayerController.StopRun();
			enum_attack = ATTACK_TYPE.GRAB;
		}

		// Cleared every frame; only the blitz back-off phase sets it again.
		thisPlayerController.InWalkBack = false;

		switch (enum_attack) {
		case ATTACK_TYPE.PUNCH:
			// Punch keeps firing every f_timeToPunchAttack seconds while the target is within
			// f_punchMaxDistance and on the lane; leaving range resets the timer so the next
			// approach attacks at once.
			if(v2_absDistance.x >= f_punchMaxDistance || !b_alignInHeight){
				SetCurrentAction(IA_ACTION.HUNT);
				f_currentTimeToAttack = 0.0f;
			} 
			else{
				f_currentTimeToAttack -= Time.deltaTime;
				if(f_currentTimeToAttack <= 0.0f){
					inputMng.PunchPressed = true;
					f_currentTimeToAttack = f_timeToPunchAttack;
				}
			}
			break;
		case ATTACK_TYPE.KICK:
			// Same cycle as punch, using kick ranges and f_timeToKickAttack.
			if(v2_absDistance.x >= f_kickMaxDistance || !b_alignInHeight){
				SetCurrentAction(IA_ACTION.HUNT);
				f_currentTimeToAttack = 0.0f;
			} 
			else{
				f_currentTimeToAttack -= Time.deltaTime;
				if(f_currentTimeToAttack <= 0.0f){
					inputMng.KickPressed = true;
					f_currentTimeToAttack = f_timeToKickAttack;
				}
			}
			break;
		case ATTACK_TYPE.GRAB:
			// Grab presses punch every f_timeToGrabAttack seconds for as long as a captured
			// fighter is held.
			if(thisPlayerController.GetPlayerCapturedByMe() == null || thisPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB){
				SetCurrentAction(IA_ACTION.HUNT);
				f_currentTimeToAttack = 0.0f;
			} 
			else{
				f_currentTimeToAttack -= Time.deltaTime;
				if(f_currentTimeToAttack <= 0.0f){
					inputMng.PunchPressed = true;
					f_currentTimeToAttack = f_timeToGrabAttack;
				}
			}
			break;
		case ATTACK_TYPE.AIR_KICK:
			// On the ground the fighter jumps once within f_distanceToJump on the same lane; in
			// the air it kicks within f_distaceToKick and keeps the direction stored in
			// b_rightOrientation.
			if(!thisPlayerController.InAir){
				if(v2_absDistance.x >= f_distanceToJump || !b_alignInHeight){
					SetCurrentAction(IA_ACTION.HUNT);
				}
				else if(v2_absDistance.x <= f_distanceToJump && b_alignInHeight){
					inputMng.JumpPressed = true;
				}
			}else{
				if(v2_absDistance.x <= f_distaceToKick && b_alignInHeight){
					inputMng.KickPressed = true;
				}
				if(b_rightOrientation){
					SetRight();
				}else{
					SetLeft();
				}
			}
			break;
		case ATTACK_TYPE.BLITZ_KICK:
			// While off the lane, moves up or down toward the target without leaving the walk
			// area's vertical bounds.
			if(!b_alignInHeight){
				if(v2_distance.y < 0.0f){
					if(thisPlayerController.GetGroundReference().y < f_refYUpRigth){
						SetUp();
					}
				}
				else if(v2_distance.y > 0.0f){
					if(thisPlayerController.GetGroundReference().y > f_refYLowLeft){
						SetDown();
					}
				}
			}

			// Back-off phase: walks away from the target, flagged as walking back, until the gap
			// reaches f_startBlitzDistance.
			if(!b_blitzAvance){
				thisPlayerController.InWalkBack = true;
				if(v2_distance.x > 0.0f){
					SetRight();
				}
				else{
					SetLeft();
				}

				if(v2_absDistance.x >= f_startBlitzDistance){
					b_blitzAvance = true;
				}
			}
			else{
				// Charge phase: walks toward the target, starts running once within
				// f_blitzRunDistance, and kicks within f_blitzAttackDistance on the lane, which
				// ends the blitz and asks for a new attack.
				if(v2_distance.x > 0.0f){
					SetLeft();
				}
				else{
					SetRight();
				}
				if(!thisPlayerController.InRun){
					if(v2_absDistance.x <= f_blitzRunDistance){
						thisPlayerController.ForceRun();
					}
				}
				else if(v2_absDistance.x <= f_blitzAttackDistance && b_alignInHeight){
					inputMng.KickPressed = true;
					b_selectAttack = true;
					b_blitzAvance = false;
				}
			}
		
			break;
		case ATTACK_TYPE.CHANGE_SIDE:
			// Approach phase: no running, moves toward the target to pass it, shifting up or down
			// per the coin flip made when the side change started.
			if(b_changeSide){
				thisPlayerController.StopRun();

				if(b_upDirectionInDodge && v2_distance.y < f_changeSideLane){
					if(thisPlayerController.GetGroundReference().y < f_refYUpRigth){
						SetUp();
					}
				}
				else if(!b_upDirectionInDodge && Mathf.Abs(v2_distance.y) < f_changeSideLane){
					if(thisPlayerController.GetGroundReference().y > f_refYLowLeft){
						SetDown();
					}
				}
				
				if(v2_distance.x > 0.0f){
					SetLeft();
				}
				else{
					SetRight();
				}

			}else{
				// Retreat phase: walks away from the target and only re-aligns to the lane once
				// past f_distanceAfterChangeSide.
				if(v2_distance.x > 0.0f){
					SetRight();
				}
				else{
					SetLeft();
				}
				
				if(v2_absDistance.x > f_distanceAfterChangeSide && !b_alignInHeight){
					if(v2_distance.y < 0.0f){
						if(thisPlayerController.GetGroundReference().y < f_refYUpRigth){
							SetUp();
						}
					}
					else if(v2_distance.y > 0.0f){
						if(thisPlayerController.GetGroundReference().y > f_refYLowLeft){
							SetDown();
						}
					}
				}
				f_currentLimitTimeToStopChangeSide -= Time.deltaTime;
				// The retreat ends once the gap exceeds f_finalDistanceAfterChangeSide or the time
				// limit runs out, then a new attack is rolled and the fighter hunts again.
				if(v2_absDistance.x > f_finalDistanceAfterChangeSide || f_currentLimitTimeToStopChangeSide <= 0.0){
					f_currentLimitTimeToStopChangeSide = 0.0f;
					b_selectAttack = true;
					SetCurrentAction(IA_ACTION.HUNT);
				}

			}
			
			break;
		default:
			break;
		}

		return true;
	}

	/// <summary>
	/// Approaches the target and hands over to AttackAction once the current plan's start condition
	/// is met; it returns true whenever the target, input, controller and walk area exist.
	/// </summary>
	protected override bool GenericAction(){
		IAUserInput inputMng = GetIAUserInput();
		NormalPlayerController thisPlayerController = null;
		
		NormalPlayerController targetController = GetCurrentTarget();

		if(GetCurrentTarget() == null){
			return false;
		}
		
		if(GetPlayerController() != null && GetPlayerController() is NormalPlayerController){
			thisPlayerController = (NormalPlayerController) GetPlayerController();
		}
		
		if(inputMng == null || thisPlayerController == null){
			return false;
		}
		
		Vector2 v2_distance = thisPlayerController.GetGroundReference() - targetController.GetGroundReference();
		Vector2 v2_absDistance = new Vector2(Mathf.Abs(v2_distance.x),Mathf.Abs(v2_distance.y));
		
		bool b_alignInHeight = (Mathf.Abs(v2_distance.y) <= v2_alignLaneMargin.y)?true:false;
		
		AABBObject c_aabb = thisPlayerController.GenerateWalkArea();

		if(c_aabb == null){
			return false;
		}
		
		float f_refYLowLeft = c_aabb.GetLowerLeftPoint().y;
		float f_refYUpRigth = c_aabb.GetUpperRightPoint().y;

		thisPlayerController.InWalkBack = false;

		// Vertical alignment is capped by the walk area so the fighter does not push past its top
		// or bottom edge.
		if(!b_alignInHeight){

			if(v2_distance.y < 0.0f){
				if(thisPlayerController.GetGroundReference().y < f_refYUpRigth){
					SetUp();
				}
			}
			else if(v2_distance.y > 0.0f){
				if(thisPlayerController.GetGroundReference().y > f_refYLowLeft){
					SetDown();
				}
			}

		}

		if(!thisPlayerController.InAir){
			// Horizontal approach stops inside v2_alignLaneMargin.x, but a GRAB plan keeps closing
			// until within f_grabDistance.
			if(v2_absDistance.x > v2_alignLaneMargin.x || (enum_attack == ATTACK_TYPE.GRAB && v2_absDistance.x > f_grabDistance)){
				if(v2_distance.x > 0.0f){
					SetLeft();
				}else{
					SetRight();
				}
			}
			// Direction is stored only while grounded, so a jump keeps the heading it had at
			// takeoff.
			b_rightOrientation = (v2_distance.x < 0.0f)?true:false;
		}else{
			if(b_rightOrientation){
				SetRight();
			}else{
				SetLeft();
			}
		}

		switch (enum_attack) {
		case ATTACK_TYPE.PUNCH:
			// The start range here is the min distance while AttackAction drops back at the max
			// distance, giving a band where the fighter keeps attacking without re-approaching.
			if(v2_absDistance.x <= f_punchMinDistance && b_alignInHeight){
				SetCurrentAction(IA_ACTION.ATTACK);
				f_currentTimeToAttack = f_timeToPunchAttack;
			}
			break;
		case ATTACK_TYPE.KICK:
			if(v2_absDistance.x <= f_kickMinDistance && b_alignInHeight){
				SetCurrentAction(IA_ACTION.ATTACK);
				f_currentTimeToAttack = f_timeToKickAttack;
			}
			break;
		case ATTACK_TYPE.AIR_KICK:
			if(v2_absDistance.x <= f_distanceToJump && b_alignInHeight){
				SetCurrentAction(IA_ACTION.ATTACK);
			}
			break;
		case ATTACK_TYPE.GRAB:
			if(thisPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB){
				SetCurrentAction(IA_ACTION.ATTACK);
				f_currentTimeToAttack = f_timeToGrabAttack;
			}
			break;
		case ATTACK_TYPE.BLITZ_KICK:
			// A blitz enters ATTACK at once, at any distance, and always starts with the back-off
			// phase.
			SetCurrentAction(IA_ACTION.ATTACK);
			b_blitzAvance = false;
			break;
		case ATTACK_TYPE.CHANGE_SIDE:
			// A side change starts within f_startChangeSideDistance, with a 50 percent coin flip
			// for passing above or below.
			if(v2_absDistance.x <= f_startChangeSideDistance){
				b_upDirectionInDodge = RandomTest(50);
				SetCurrentAction(IA_ACTION.ATTACK);
				b_changeSide = true;
			}
			break;
		default:
			break;
		}

		return true;
	}

	/// <summary>
	/// Rolls 0 to 99 and walks the chances as cumulative bands in enum order; with punch 30 and
	/// kick 20, a roll of 35 fails 35 &lt; 30, passes 35 &lt; 50 and returns KICK. If the chances
	/// add up to less than 100 and the roll lands beyond them, PUNCH is returned; if they exceed
	/// 100, the later attacks get smaller bands than their setting.
	/// </summary>
	private ATTACK_TYPE SelectAttack(){
		ATTACK_TYPE enum_retAttack = ATTACK_TYPE.PUNCH;

		int i_rate = Random.Range(0,100);
		int i_percent = i_punchChance;

		// Once a band matches, this flag stops later bands from overwriting the result, even
		// though their totals still accumulate.
		bool b_exitWhile = false;

		if(i_rate < i_percent){
			enum_retAttack = ATTACK_TYPE.PUNCH;
			b_exitWhile = true;
		}

		i_percent += i_kickChance;

		if(!b_exitWhile && i_rate < i_percent){
			enum_retAttack = ATTACK_TYPE.KICK;
			b_exitWhile = true;
		}

		i_percent += i_grabChance;

		if(!b_exitWhile && i_rate < i_percent){
			enum_retAttack = ATTACK_TYPE.GRAB;
			b_exitWhile = true;
		}

		i_percent += i_airKickChance;

		if(!b_exitWhile && i_rate < i_percent){
			enum_retAttack = ATTACK_TYPE.AIR_KICK;
			b_exitWhile = true;
		}

		i_percent += i_blitzChance;

		if(!b_exitWhile && i_rate < i_percent){
			enum_retAttack = ATTACK_TYPE.BLITZ_KICK;
			b_exitWhile = true;
		}

		i_percent += i_changeSideChance;

		if(!b_exitWhile && i_rate < i_percent){
			enum_retAttack = ATTACK_TYPE.CHANGE_SIDE;
			b_exitWhile = true;
		}

		return enum_retAttack;
	}
	#endregion
}
