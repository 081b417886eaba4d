/*
 * Drives one computer-controlled fighter each frame by writing simulated button presses and
 * directions for its own character, based on where its current target stands. Update clears input,
 * handles targeting, incapacitation, stay timers, dodging and blocking, then gives the frame to
 * the first action handler in a fixed priority chain that accepts it. GenericAction closes the
 * distance and switches to ATTACK once the planned attack's range is reached; AttackAction then
 * carries out a punch, a jump kick or a two-phase run past the target. SelectAttack picks the plan
 * by weighted roll, but only when b_selectAttack has been set, so one plan lasts a whole cycle.
 * Animation events and incoming hits switch the character's speed application on or off.
 */
using UnityEngine;
using System;


public class SapoIA : Enemy {

	[Header("Punch Attack")]
	[Header("Sapo IA Setup")]
	public float f_punchMinDistance;
	public float f_punchMaxDistance;
	/// <summary>
	/// Seconds between punch presses; it is also the first delay when the attack starts.
	/// </summary>
	public float f_timeToPunchAttack;

	[Header("Jump Attack")]
	public float f_distanceToJump;
	public float f_distaceToKick;

	[Header("Time To Cancel Block")]
	public float f_blockTime;
	public float f_blockDistance;
	[Range(0,100)]
	public int i_blockChance;

	[Header("Attack Perc")]
	[Range(0,100)]
	public int i_punchChance;
	[Range(0,100)]
	public int i_airKickChance;
	[Range(0,100)]
	public int i_changeSideChance;

	public enum ATTACK_TYPE
	{
		PUNCH,
		AIR_KICK,
		CHANGE_SIDE
	}

	private ATTACK_TYPE enum_attack;

	/// <summary>
	/// Side of the target recorded while grounded, used to keep steering the same way during a
	/// jump.
	/// </summary>
	private bool b_rightOrientation;

	private float f_currentTimeToCancelBlock;

	/// <summary>
	/// When true, the next Update rolls a new attack plan; set again when a stay ends, when the
	/// character is incapacitated and when a change-side run finishes.
	/// </summary>
	private bool b_selectAttack = true;

	/// <summary>
	/// For a NormalPlayerController, shortens the jump action's minimum time to 0.2 and listens for
	/// hits; with no controller nothing is hooked up.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		if(GetPlayerController() != null)
		{
			if(GetPlayerController() is NormalPlayerController)
			{
				NormalPlayerController a_normalPlayer = (NormalPlayerController)GetPlayerController();
				a_normalPlayer.ChangeMinTimeToExecuteJumpAction(0.2f);
			}
			GetPlayerController().RECEIVE_HIT += ReceiveHit;
		}
	}
		
	/********************************************************/
	/* Update */
	/********************************************************/

	public override void Update()
	{
		base.Update();

		IAUserInput userInput = GetIAUserInput();

		NormalPlayerController playerNormalController = null;
		NormalPlayerController a_enemy = GetCurrentTarget();

		if(GetPlayerController() != null)
		{
			if(GetPlayerController() is NormalPlayerController)
			{
				playerNormalController = (NormalPlayerController)GetPlayerController();
			}
		}

		if(playerNormalController == null)
		{
			return;
		}

		// Any state other than WALK lifts the speed suppression set by the SapoRemoveSpeed
		// animation event; this runs before the owner check so every instance does it.
		if(playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.WALK)
		{
			playerNormalController.DontApplySpeed(false);
		}

		// Only the owning instance writes input; other instances stop after the speed reset above.
		if(!playerNormalController.GetPlayerIsOwner())
		{
			return;
		}

		if(userInput == null)
		{
			return;
		}

		// Input is cleared every frame, so a pressed flag lasts only the frame that sets it.
		userInput.ResetAll();
		v2_directionSelected = Vector2.zero;

		if(a_enemy == null)
		{
			SetCurrentAction(IA_ACTION.NONE);
			f_currentStayTime = 0f;
			GetNewTarget();
			return;
		}
		
		// With no action yet, a new target is requested; if the action is still NONE the frame
		// ends below.
		if(GetCurrentAction() == IA_ACTION.NONE)
		{
			GetNewTarget();
		}


		// While captured, stunned, recovering or in dead time, the block timer, dodge roll
		// permission and attack choice are reset so behavior starts fresh afterwards.
		if(
			playerNormalController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED ||
			playerNormalController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME ||
			playerNormalController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN ||
			playerNormalController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY
		)
		{
			f_currentTimeToCancelBlock = 0f;
			SetCurrentAction(IA_ACTION.NONE);
			b_authorizeDodgeTest = true;
			b_selectAttack = true;
			return;
		}

		if(GetCurrentAction() == IA_ACTION.NONE)
		{
			return;
		}



		// Own position minus target's: positive x means this character is right of the target.
		// With self at x 5 and target at 3, x is 2, so it is turned to face left.
		Vector2 v2_distance = playerNormalController.GetGroundReference() - a_enemy.GetGroundReference();
		Vector2 v2_absDistance = new Vector2(Mathf.Abs(v2_distance.x), Mathf.Abs(v2_distance.y));
		bool b_sameVerticalLane = Mathf.Abs(v2_distance.y) <= v2_alignLaneMargin.y ? true : false;


		AABBObject walkArea = playerNormalController.GenerateWalkArea();
		// Without a walk area nothing else runs this frame.
		if(walkArea == null)
		{
			return;
		}

		float f_downLimit = walkArea.GetLowerLeftPoint().y;
		float f_upLimit = walkArea.GetUpperRightPoint().y;



		/******** orientation control ********/
		if(!playerNormalController.InAir && !playerNormalController.InForcedMovimentation &&
			playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME &&
			playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE &&
		    playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN &&
		    playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY &&
		    playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK &&
		    playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB &&
		    playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED
		   )
		{
			// Turning happens only while free to move; equal x leaves the orientation as it is.
			if(v2_distance.x > 0f)
			{
				playerNormalController.ForceOrientation(false);

			}else if(v2_distance.x < 0f)
			{
				playerNormalController.ForceOrientation(true);
			}
		}
		/******** orientation control ********/




		/*******************************************************************/
		/* verify if is counting peeking action */
		/*******************************************************************/
		if(PeekingAction())
		{
			return;
		}
		// PeekingAction consumes the frame while it runs; otherwise its timer is cleared.
		f_peekingTime = 0f;

		/*******************************************************************/
		/* verify if is counting a stay delay */
		/*******************************************************************/

		if(f_currentStayTime > 0)
		{
			SetCurrentAction(IA_ACTION.STAY);
			f_currentStayTime -= Time.deltaTime;
			// When the stay countdown runs out, dodge rolls and attack selection are re-enabled
			// and the character moves to PEEKING.
			if(f_currentStayTime <= 0)
			{
				b_authorizeDodgeTest = true;
				b_selectAttack = true;
				f_currentStayTime = 0;
				SetCurrentAction(IA_ACTION.PEEKING);
			}
		}

		if(f_currentStayTime <= 0f && GetCurrentAction() == IA_ACTION.STAY)
		{
			SetCurrentAction(IA_ACTION.PEEKING);
		}
		/*******************************************************************/



		/***********************************************************/
		// verify if the target has punched the enemy
		/***********************************************************/

		if(playerNormalController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE && f_currentDodgeTime == 0f)
		{
			f_currentStayTime = 0f;
			if(b_authorizeDodgeTest)
			{
				b_authorizeDodgeTest = false;
				if(RandomTest(i_dodgePercentage))
				{
					SetCurrentAction(IA_ACTION.DODGE);
					f_currentDodgeTime = f_maxDodgeTime;
					b_upDirectionInDodge = RandomTest(50);
					f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
				}
			}
		}

		/***********************************************************/
		/* verify if the target is attacking the enemy */
		/***********************************************************/

		if(a_enemy.AttackInAction == true && b_sameVerticalLane && playerNormalController.InAir == false)
		{
			if((a_enemy.OrientationIsRight && !playerNormalController.OrientationIsRight) || 
			   (!a_enemy.OrientationIsRight && playerNormalController.OrientationIsRight))
			{
				// Blocking is tried first; a successful block also sets the plan to PUNCH, so the
				// reply after the block is a punch.
				if(RandomTest(i_blockChance) && v2_absDistance.x <= f_blockDistance)
				{
					f_currentTimeToCancelBlock = f_blockTime;
					playerNormalController.MakeBlock();
					f_currentStayTime = 0f;
					enum_attack = ATTACK_TYPE.PUNCH;
				}else if(GetCurrentAction() != IA_ACTION.DODGE && v2_absDistance.x <= f_checkDodgeMinDistance)
				{
					f_currentStayTime = 0f;
					if(b_authorizeDodgeTest)
					{
						b_authorizeDodgeTest = false;
						if(RandomTest(i_dodgePercentage))
						{
							SetCurrentAction(IA_ACTION.DODGE);
							f_currentDodgeTime = f_maxDodgeTime;
							b_upDirectionInDodge = RandomTest(50);
							f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
						}
					}
				}
			}
		}

		// A running dodge overrides whatever action was set above.
		if(f_currentDodgeTime > 0f)
		{
			SetCurrentAction(IA_ACTION.DODGE);
			b_authorizeDodgeTest = false;
		}

		if(b_selectAttack)
		{
			enum_attack = SelectAttack();
			b_selectAttack = false;
		}


		if(playerNormalController.InAir)
		{
			playerNormalController.DontApplySpeed(false);
		}

		/**************************/
		/* check if enemy change side in the stage */
		/**************************/
		
		bool b_enemyInRightSide;

		// True when this character is at or left of the target's x.
		if(v2_distance.x > 0f)
		{
			b_enemyInRightSide = false;
		}else
		{
			b_enemyInRightSide = true;
		}

		// Passing the target during a change-side run ends phase one and starts the limit timer
		// for phase two in AttackAction.
		if(b_enemyInRightSide != b_enemyInRightSideInLastFrame && enum_attack == ATTACK_TYPE.CHANGE_SIDE && b_changeSide)
		{
			b_changeSide = false;
			f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSide;
		}

		b_enemyInRightSideInLastFrame = b_enemyInRightSide;
		/**************************/


		if(a_enemy.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && a_enemy.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			b_selectVerticalDirectionInWalkBackAction = true;
		}



		// While blocking, the block timer counts down and no other action runs this frame.
		if(playerNormalController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.BLOCK)
		{
			f_currentTimeToCancelBlock -= Time.deltaTime;
			if(f_currentTimeToCancelBlock <= 0f)
			{
				playerNormalController.CancelBlock();
			}
			return;		
		}


		// The first handler returning true consumes the frame; only the attack and generic
		// branches call MakeMove.
		if(StayAction())
		{
			return;
		}

		if(DodgeAction())
		{
			return;
		}

		if(TargetStunAction())
		{
			return;
		}

		if(TargetDeadAction())
		{
			return;
		}

		if(AttackAction())
		{
			MakeMove();
			return;
		}

		if(GenericAction())
		{
			MakeMove();
			return;
		}
	}
		
	protected override void AnimationEventTriggered(tk2dSpriteAnimator animator,
		tk2dSpriteAnimationClip clip, int frameNumber)
	{
		NormalPlayerController playerNormalController = null;
		
		if(GetPlayerController() != null)
		{
			if(GetPlayerController() is NormalPlayerController)
			{
				playerNormalController = (NormalPlayerController)GetPlayerController();
			}
		}
		
		if(playerNormalController == null)
		{
			return;
		}
		
		tk2dSpriteAnimationFrame frame = clip.GetFrame (frameNumber);
		string[] separators = { "||" };
		// Spaces are removed and the event text split on "||", so "SapoRemoveSpeed ||
		// SapoAddSpeed" yields both tokens, handled in order; unknown tokens are ignored.
		string[] arr_split_response = frame.eventInfo.Replace(" ", string.Empty).Split(separators, StringSplitOptions.None);
		foreach(string str_event in arr_split_response)
		{
			if(str_event == "SapoRemoveSpeed")
			{
				playerNormalController.DontApplySpeed(true);
			}else if(str_event == "SapoAddSpeed")
			{
				// Speed comes back together with the jump sound.
				playerNormalController.DontApplySpeed(false);
				playerNormalController.PlayAudio(PlayerAudioBank.PLAYERS_SFX.JUMP, 0, false);
			}
		}
	}

	/// <summary>
	/// Any hit lifts speed suppression, so it does not persist after an interrupted animation.
	/// </summary>
	public void ReceiveHit(PlayerController i, PlayerController other)
	{
		if(GetPlayerController() != null)
		{
			if(GetPlayerController() is NormalPlayerController)
			{
				NormalPlayerController playerNormalController = (NormalPlayerController)GetPlayerController();
				playerNormalController.DontApplySpeed(false);
			}
		}
	}

	protected override void AnimationCompleted (tk2dSpriteAnimator animator,
		tk2dSpriteAnimationClip clip)
	{
		IAUserInput userInput = GetIAUserInput();

		NormalPlayerController playerNormalController = null;
		NormalPlayerController a_enemy = GetCurrentTarget();
		
		if(a_enemy == null)
		{
			return;
		}

		if(GetPlayerController() != null)
		{
			if(GetPlayerController() is NormalPlayerController)
			{
				playerNormalController = (NormalPlayerController)GetPlayerController();
			}
		}

		if(userInput == null || playerNormalController == null)
		{
			return;
		}

		Vector2 v2_distance = playerNormalController.GetGroundReference() - a_enemy.GetGroundReference();


		// Applies the same facing rule as Update once a clip completes.
		if(!playerNormalController.InAir && !playerNormalController.InForcedMovimentation &&
		   playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME &&
		   playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE &&
		   playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN &&
		   playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY &&
		   playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK &&
		   playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB &&
		   playerNormalController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED
		   )
		{
			if(v2_distance.x > 0f)
			{
				playerNormalController.ForceOrientation(false);
				
			}else if(v2_distance.x < 0f)
			{
				playerNormalController.ForceOrientation(true);
			}
		}
	}


	/***************************************************/
	/* IA Combat Actions */
	/***************************************************/

	// Verify the current state in attack action and do the enemy move
	protected override bool AttackAction()
	{
		// Returns false unless in ATTACK; after the null checks it returns true even when it
		// switches back to HUNT.
		if(GetCurrentAction() != IA_ACTION.ATTACK)
		{
			return false;
		}

		IAUserInput userInput = GetIAUserInput();

		NormalPlayerController playerNormalController = null;
		NormalPlayerController a_enemy = GetCurrentTarget();

		if(GetCurrentTarget() == null)
		{
			return false;
		}

		if(GetPlayerController() != null)
		{
			if(GetPlayerController() is NormalPlayerController)
			{
				playerNormalController = (NormalPlayerController)GetPlayerController();
			}
		}
		
		if(userInput == null || playerNormalController == null)
		{
			return false;
		}
		
		Vector2 v2_distance = playerNormalController.GetGroundReference() - a_enemy.GetGroundReference();
		Vector2 v2_absDistance = new Vector2(Mathf.Abs(v2_distance.x), Mathf.Abs(v2_distance.y));
		bool b_sameVerticalLane = Mathf.Abs(v2_distance.y) <= v2_alignLaneMargin.y ? true : false;
		
		AABBObject walkArea = playerNormalController.GenerateWalkArea();
		if(walkArea == null)
		{
			return false;
		}

		float f_downLimit = walkArea.GetLowerLeftPoint().y;
		float f_upLimit = walkArea.GetUpperRightPoint().y;

		playerNormalController.InWalkBack = false;



		if(enum_attack == ATTACK_TYPE.PUNCH)
		{
			// The punch timer runs only while in range and lane; with f_timeToPunchAttack 0.5 a
			// punch is pressed every 0.5 seconds.
			if (v2_absDistance.x < f_punchMaxDistance && b_sameVerticalLane)
			{
				f_currentTimeToAttack -= Time.deltaTime;
				if(f_currentTimeToAttack <= 0f)
				{
					userInput.PunchPressed = true;
					f_currentTimeToAttack = f_timeToPunchAttack;
				}
			}else
			{
				// Out of range returns to the approach and clears the timer; GenericAction sets it
				// again when the next punch starts.
				SetCurrentAction(IA_ACTION.HUNT);
				f_currentTimeToAttack = 0f;
			}

		}else if(enum_attack == ATTACK_TYPE.AIR_KICK)
		{
			if (!playerNormalController.InAir)
			{
				// On the ground: jump when close and in lane, otherwise go back to HUNT. The plan
				// stays AIR_KICK until b_selectAttack is set again.
				if (!(v2_absDistance.x < f_distanceToJump) || !b_sameVerticalLane)
				{
					SetCurrentAction(IA_ACTION.HUNT);
				} else if((v2_absDistance.x < f_distanceToJump) && b_sameVerticalLane)
				{
					userInput.JumpPressed = true;
				}
			}else
			{
				if(v2_absDistance.x <= f_distaceToKick && b_sameVerticalLane)
				{
					userInput.KickPressed = true;
				}

				// In the air, horizontal steering follows the side recorded before the jump.
				if(b_rightOrientation)
				{
					SetRight();
				}else
				{
					SetLeft();
				}
			}
		}else
		{

			// Phase one: drift up or down, as chosen when the run started, while within
			// f_changeSideLane and inside the walk area, and move horizontally toward and past the
			// target.
			if(b_changeSide)
			{
				if(b_upDirectionInDodge && v2_distance.y < f_changeSideLane && playerNormalController.GetGroundReference().y < f_upLimit)
				{
					SetUp();

				}else if(!b_upDirectionInDodge && Mathf.Abs(v2_distance.y) < f_changeSideLane && playerNormalController.GetGroundReference().y > f_downLimit)
				{
					SetDown();
				}
				
				if(v2_distance.x > 0)
				{
					SetLeft();
				}else
				{
					SetRight();
				}

			}else
			{
				// Phase two, after Update saw the side flip: move away from the target and realign
				// the lane once beyond f_distanceAfterChangeSide.
				if(v2_distance.x > 0)
				{
					SetRight();
				}else
				{
					SetLeft();
				}

				if(Mathf.Abs(v2_distance.x) > f_distanceAfterChangeSide && !b_sameVerticalLane)
				{
					if(v2_distance.y < 0f && playerNormalController.GetGroundReference().y < f_upLimit)
					{
						SetUp();

					}else if(v2_distance.y > 0f && playerNormalController.GetGroundReference().y > f_downLimit)
					{
						SetDown();
					}
				}

				f_currentLimitTimeToStopChangeSide -= Time.deltaTime;
				// The run ends when far enough or when the limit timer expires; a new attack is
				// then rolled and the approach restarts.
				if(Mathf.Abs(v2_distance.x) > f_finalDistanceAfterChangeSide || f_currentLimitTimeToStopChangeSide <= 0f)
				{
					f_currentLimitTimeToStopChangeSide = 0f;
					b_selectAttack = true;
					SetCurrentAction(IA_ACTION.HUNT);
				}
			}
		}
		return true;
	}


	/**********************************/
	/******* Generic Action ***********/
	/**********************************/

	protected override bool GenericAction()
	{
		IAUserInput userInput = GetIAUserInput();
		
		NormalPlayerController playerNormalController = null;
		NormalPlayerController a_enemy = GetCurrentTarget();
		
		if(GetCurrentTarget() == null)
		{
			return false;
		}
		
		if(GetPlayerController() != null)
		{
			if(GetPlayerController() is NormalPlayerController)
			{
				playerNormalController = (NormalPlayerController)GetPlayerController();
			}
		}
		
		if(userInput == null || playerNormalController == null)
		{
			return false;
		}
		
		Vector2 v2_distance = playerNormalController.GetGroundReference() - a_enemy.GetGroundReference();
		Vector2 v2_absDistance = new Vector2(Mathf.Abs(v2_distance.x), Mathf.Abs(v2_distance.y));
		bool b_sameVerticalLane = Mathf.Abs(v2_distance.y) <= v2_alignLaneMargin.y ? true : false;
		
		AABBObject walkArea = playerNormalController.GenerateWalkArea();
		if(walkArea == null)
		{
			return false;
		}
		
		float f_downLimit = walkArea.GetLowerLeftPoint().y;
		float f_upLimit = walkArea.GetUpperRightPoint().y;

		playerNormalController.InWalkBack = false;


		if(!b_sameVerticalLane)
		{
			if(v2_distance.y < 0f && playerNormalController.GetGroundReference().y < f_upLimit)
			{
				SetUp();

			}else if(v2_distance.y > 0f && playerNormalController.GetGroundReference().y > f_downLimit)
			{
				SetDown();
			}
		}
		

		if(!playerNormalController.InAir)
		{
			if(Mathf.Abs(v2_distance.x) > v2_alignLaneMargin.x)
			{
				if(v2_distance.x > 0)
				{
					SetLeft();
				}else
				{
					SetRight();
				}
			}
			
			
			// Target to the right gives true; equal x gives false.
			if(v2_distance.x < 0)
			{
				b_rightOrientation = true;
			}else
			{
				b_rightOrientation = false;
			}
		}else
		{
			
			if(b_rightOrientation)
			{
				SetRight();
			}else
			{
				SetLeft();
			}
		}

		switch(enum_attack)
		{
		case ATTACK_TYPE.PUNCH:
			// Each plan has its own trigger distance; the punch also primes its timer so the first
			// press waits one interval.
			if(v2_absDistance.x <= f_punchMinDistance && b_sameVerticalLane)
			{
				SetCurrentAction(IA_ACTION.ATTACK);
				f_currentTimeToAttack = f_timeToPunchAttack;
			}
			break;
		case ATTACK_TYPE.AIR_KICK:
			if(v2_absDistance.x <= f_distanceToJump && b_sameVerticalLane)
			{
				SetCurrentAction(IA_ACTION.ATTACK);
			}
			break;
		case ATTACK_TYPE.CHANGE_SIDE:
			// Change side starts on horizontal distance alone, whatever the lane, with a coin flip
			// for up or down.
			if(v2_absDistance.x <= f_startChangeSideDistance)
			{
				b_upDirectionInDodge = RandomTest(50);
				SetCurrentAction(IA_ACTION.ATTACK);
				b_changeSide = true;
			}
			break;
		}

		return true;
	}

	/**********************************/
	/******* Generic Action ***********/
	/**********************************/


	/*******************************/
	/****** IA Auxiliar Method *****/
	/*******************************/

	private ATTACK_TYPE SelectAttack()
	{
		ATTACK_TYPE ap_attackGenerated= ATTACK_TYPE.PUNCH;
		// Integer roll from 0 to 99. With chances 50, 30 and 20, rolls 0–49 give PUNCH, 50–79
		// AIR_KICK and 80–99 CHANGE_SIDE; if the bands sum above 100, the later ones are cut
		// short.
		int i_selectorAttackType = UnityEngine.Random.Range(0, 100);
		int i_configSpan = i_punchChance;
		bool b_selectedAttack = false;
		if(i_selectorAttackType < i_configSpan)
		{
			ap_attackGenerated = ATTACK_TYPE.PUNCH;
			b_selectedAttack = true;
		}
		
		i_configSpan += i_airKickChance;
		if(!b_selectedAttack && i_selectorAttackType < i_configSpan)
		{
			ap_attackGenerated = ATTACK_TYPE.AIR_KICK;
			b_selectedAttack = true;
		}
		
		i_configSpan += i_changeSideChance;
		if(!b_selectedAttack && i_selectorAttackType < i_configSpan)
		{
			ap_attackGenerated = ATTACK_TYPE.CHANGE_SIDE;
			b_selectedAttack = true;
		}

		return ap_attackGenerated;
	}
}
