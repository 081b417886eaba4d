/*
 * Runs a tiger enemy's per-frame AI for the locally owned controller. Update clears the IA inputs,
 * keeps a target, faces it and handles staying and dodging. It then tries StayAction, DodgeAction,
 * TargetStunAction, TargetDeadAction, AttackAction and GenericAction in that order, stopping at
 * the first that returns true; only the last two are followed by MakeMove. GenericAction
 * approaches the target and switches to ATTACK according to the attack SelectAttack rolled.
 * AttackAction then runs a punch, a back-off-then-run blitz, or a change-side pass. b_selectAttack
 * is the flag that asks for a new roll.
 */
using UnityEngine;

public class TigreIA : Enemy
{
	[HeaderAttribute("Punch Attack")]

	[HeaderAttribute("Tigre IA Setup")]

	public float f_punchMinDistance;

	public float f_punchMaxDistance;

	public float f_timeToPunchAttack;

	[HeaderAttribute("Blitz Attack")]

	public float f_startBlitzDistance;

	public float f_blitzRunDistance;

	public float f_blitzAttackDistance;

	[HeaderAttribute("Attack Perc")]

	[Range(0,100)]
	public int i_punchChance;

	[Range(0,100)]
	public int i_blitzChance;

	[Range(0,100)]
	public int i_changeSideChance;

	/// <summary>
	/// Attack chosen by SelectAttack. CHANGE_SIDE is also forced when a blitz carries the tiger
	/// past its target.
	/// </summary>
	public enum ATTACK_TYPE
	{
		PUNCH = 0,
		BLITZ_PUNCH = 1,
		CHANGE_SIDE = 2,
	}

	private ATTACK_TYPE enum_attack;

	private bool b_rightOrientation;

	/// <summary>
	/// Starts true so the first frame with a target rolls an attack. It is set again whenever an
	/// attack ends, a stay ends or the tiger is incapacitated.
	/// </summary>
	private bool b_selectAttack = true;

	/// <summary>
	/// False while a blitz is still backing off from the target; true once it turns and runs in.
	/// </summary>
	private bool b_blitzAvance;

	public override void Update()
	{
		base.Update();
		
		IAUserInput iaUser = GetIAUserInput();
		NormalPlayerController playerController = null;
		NormalPlayerController currentTarget = GetCurrentTarget();
		if(GetPlayerController() != null &&
		   GetPlayerController() is NormalPlayerController)
		{
			playerController = (NormalPlayerController)GetPlayerController();
		}
		if(iaUser == null ||
		   playerController == null)
		{
			return;
		}
		if(!playerController.GetPlayerIsOwner())
		{
			return;
		}
		
		// Inputs are rebuilt from scratch every frame, so any press not set again below is
		// released.
		iaUser.ResetAll();
		
		v2_directionSelected = Vector2.zero;
		
		if(currentTarget == null)
		{
			SetCurrentAction(IA_ACTION.NONE);
			
			f_currentStayTime = 0.0f;
			
			GetNewTarget();
			
			return;
		}
		
		if(GetCurrentAction() == IA_ACTION.NONE)
		{
			GetNewTarget();
		}
		
		// While the tiger itself is captured, dead, stunned or recovering, it drops its action and
		// re-arms both the dodge roll and the attack roll for when it is free.
		if(playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED ||
		   playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME ||
		   playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN ||
		   playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			SetCurrentAction(IA_ACTION.NONE);
			b_authorizeDodgeTest = true;
			b_selectAttack = true;
			
			return;
		}
		
		if(GetCurrentAction() == IA_ACTION.NONE)
		{
			return;
		}
		
		// Positive x means the tiger stands to the right of its target, and positive y means it
		// stands above. Every branch below reads sides from this sign.
		Vector2 distanceApart = playerController.GetGroundReference() - currentTarget.GetGroundReference();
		Vector2 distanceApartAbs = new Vector2(Mathf.Abs(distanceApart.x),Mathf.Abs(distanceApart.y));
		
		bool alignedLane = (Mathf.Abs(distanceApart.y) <= v2_alignLaneMargin.y)?true:false;
		
		AABBObject walkArea = playerController.GenerateWalkArea();
		if(walkArea == null)
		{
			return;
		} 
		float limitDown = walkArea.GetLowerLeftPoint().y;
		float limitUp = walkArea.GetUpperRightPoint().y;
		
		// Turns to face the target only when grounded, not force-moved and not in a state that
		// locks orientation. Equal x leaves the facing unchanged.
		if(!playerController.InAir && !playerController.InForcedMovimentation && !(playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME ||
		                                                                           playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE ||
		                                                                           playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN ||
		                                                                           playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY ||
		                                                                           playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.BLOCK ||
		                                                                           playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB ||
		                                                                           playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED))
		{
			if(distanceApart.x > 0.0f)
			{
				playerController.ForceOrientation(false);
			}
			else if(distanceApart.x < 0.0f)
			{
				playerController.ForceOrientation(true);
			}
		}
		if(PeekingAction())
		{
			return;
		}
		else
		{
			f_peekingTime = 0.0f;
		}
		
		// A stay countdown holds the tiger in STAY. When it expires it re-arms both rolls and
		// falls to PEEKING.
		if(f_currentStayTime > 0.0f)
		{
			SetCurrentAction(IA_ACTION.STAY);
			
			f_currentStayTime -= Time.deltaTime;
			if(f_currentStayTime <= 0.0f)
			{
				b_authorizeDodgeTest = true;
				b_selectAttack = true;
				f_currentStayTime = 0.0f;
				SetCurrentAction(IA_ACTION.PEEKING);
			}
		}
		if(f_currentStayTime <= 0.0f &&
		   GetCurrentAction() == IA_ACTION.STAY)
		{
			SetCurrentAction(IA_ACTION.PEEKING);
		}
		
		// Being hit while not already dodging gives one dodge roll per opportunity;
		// b_authorizeDodgeTest is cleared so the same hit does not roll again every frame.
		if(playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE &&
		   f_currentDodgeTime == 0.0f)
		{
			f_currentStayTime = 0.0f;
			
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
		
		// A second dodge chance opens when the target is attacking, in the same lane and within
		// f_checkDodgeMinDistance horizontally.
		if(currentTarget.AttackInAction &&
		   alignedLane &&
		   GetCurrentAction() != IA_ACTION.DODGE &&
		   distanceApartAbs.x <= f_checkDodgeMinDistance)
		{	
			// The facings differ, so the two face opposite ways; an attack from behind gives no
			// dodge roll.
			if((currentTarget.OrientationIsRight && !playerController.OrientationIsRight) ||
			   (!currentTarget.OrientationIsRight && playerController.OrientationIsRight))
			{
				f_currentStayTime = 0.0f;
				
				if(b_authorizeDodgeTest)
				{
					b_authorizeDodgeTest = false;
					if(RandomTest(i_dodgePercentage))
					{
						playerController.StopRun();
						
						SetCurrentAction(IA_ACTION.DODGE);
						
						f_currentDodgeTime = f_maxDodgeTime;
						
						b_upDirectionInDodge = RandomTest(50);
						
						f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
					}
				}
			}
		}
		// While dodge time remains, the action is pinned to DODGE whatever was decided above.
		if(f_currentDodgeTime > 0.0f)
		{
			SetCurrentAction(IA_ACTION.DODGE);
			
			b_authorizeDodgeTest = false;
		}
		
		if(b_selectAttack)
		{
			enum_attack = SelectAttack();
			
			b_selectAttack = false;
		}
		
		bool b_rightSide = false;
		
		// The side is true when the target is to the right or at the same x. A change from last
		// frame means the two have crossed.
		if(distanceApart.x > 0.0f)
		{
			b_rightSide = false;
		}
		else
		{
			b_rightSide = true;
		}
		if(b_rightSide != b_enemyInRightSideInLastFrame)
		{
			// A change-side pass that crosses leaves its first phase. AttackAction then keeps
			// moving away until a distance or the time limit ends it.
			if(enum_attack == ATTACK_TYPE.CHANGE_SIDE &&
			   b_changeSide)
			{
				b_changeSide = false;
				f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSide;
			}
			else if(enum_attack == ATTACK_TYPE.BLITZ_PUNCH)
			{
				playerController.StopRun();
				
				enum_attack = ATTACK_TYPE.CHANGE_SIDE;
				
				b_changeSide = false;
				f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSideAfterAttack;
			}
		}
		b_enemyInRightSideInLastFrame = b_rightSide;
		
		// Reopens the vertical choice for the walk-back action whenever the target is neither
		// stunned nor recovering.
		if(currentTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN &&
		   currentTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			b_selectVerticalDirectionInWalkBackAction = true;
		}
		
		// Priority chain: the first handler that claims the frame ends Update, so an earlier
		// handler returning true hides every later one.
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
	
	/// <summary>
	/// At the end of any animation clip, re-applies the same face-the-target rule that Update uses,
	/// under the same grounded and free-state conditions.
	/// </summary>
	protected override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		IAUserInput iaUser = GetIAUserInput();
		NormalPlayerController playerController = null;
		NormalPlayerController currentTarget = GetCurrentTarget();
		if(currentTarget == null)
		{
			return;
		}
		if(GetPlayerController() != null &&
		   GetPlayerController() is NormalPlayerController)
		{
			playerController = (NormalPlayerController)GetPlayerController();
		}
		if(iaUser == null ||
		   playerController == null)
		{
			return;
		}
		
		Vector2 distanceApart = playerController.GetGroundReference() - currentTarget.GetGroundReference();
		
		if(!playerController.InAir && !playerController.InForcedMovimentation && !(playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME ||
		                                                                           playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE ||
		                                                                           playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN ||
		                                                                           playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY ||
		                                                                           playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.BLOCK ||
		                                                                           playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB ||
		                                                                           playerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED))
		{
			if(distanceApart.x > 0.0f)
			{
				playerController.ForceOrientation(false);
			}
			else if(distanceApart.x < 0.0f)
			{
				playerController.ForceOrientation(true);
			}
		}
	}
	
	/// <summary>
	/// Runs only while in ATTACK and carries out enum_attack. It always returns true once past its
	/// guards, so GenericAction is skipped that frame.
	/// </summary>
	protected override bool AttackAction()
	{
		if(GetCurrentAction() != IA_ACTION.ATTACK)
		{
			return false;
		}
		IAUserInput iaUser = GetIAUserInput();
		NormalPlayerController playerController = null;
		NormalPlayerController currentTarget = GetCurrentTarget();
		if(GetCurrentTarget() == null)
		{
			return false;
		}
		if(GetPlayerController() != null &&
		   GetPlayerController() is NormalPlayerController)
		{
			playerController = (NormalPlayerController)GetPlayerController();
		}
		if(iaUser == null ||
		   playerController == null)
		{
			return false;
		}
		
		Vector2 distanceApart = playerController.GetGroundReference() - currentTarget.GetGroundReference();
		Vector2 distanceApartAbs = new Vector2(Mathf.Abs(distanceApart.x),Mathf.Abs(distanceApart.y));
		
		bool alignedLane = (Mathf.Abs(distanceApart.y) <= v2_alignLaneMargin.y)?true:false;
		
		AABBObject walkArea = playerController.GenerateWalkArea();
		if(walkArea == null)
		{
			return false;
		} 
		float limitDown = walkArea.GetLowerLeftPoint().y;
		float limitUp = walkArea.GetUpperRightPoint().y;
		
		playerController.InWalkBack = false;
		
		//TIGER ATTACK DEFINITION
		if(enum_attack == ATTACK_TYPE.PUNCH)
		{
			// Punch: while within f_punchMaxDistance and in lane, a timer counts down and presses
			// punch each time it runs out. Leaving range sends the tiger back to HUNT.
			if(distanceApartAbs.x < f_punchMaxDistance &&
			   alignedLane)
			{
				f_currentTimeToAttack -= Time.deltaTime;
				if(f_currentTimeToAttack <= 0.0f)
				{
					iaUser.PunchPressed = true;
					
					f_currentTimeToAttack = f_timeToPunchAttack;
				}
			}
			else
			{
				SetCurrentAction(IA_ACTION.HUNT);
				f_currentTimeToAttack = 0.0f;
			}
		}
		else if(enum_attack == ATTACK_TYPE.BLITZ_PUNCH)
		{
			// A blitz first realigns vertically toward the target's lane, but only inside the walk
			// area's vertical limits.
			if(!alignedLane)
			{
				if(distanceApart.y < 0.0f)
				{
					if(playerController.GetGroundReference().y < limitUp)
					{
						SetUp();
					}
				}
				if(distanceApart.y > 0.0f)
				{
					if(playerController.GetGroundReference().y > limitDown)
					{
						SetDown();
					}
				}
			}
			// Backing-off phase. The tiger moves away from the target in walk-back mode until it
			// is at least f_startBlitzDistance apart.
			if(!b_blitzAvance)
			{
				playerController.InWalkBack = true;
				if(distanceApart.x > 0.0f)
				{
					SetRight();
				}
				else
				{
					SetLeft();
				}
				if(distanceApartAbs.x >= f_startBlitzDistance)
				{
					b_blitzAvance = true;
				}
			}
			else
			{
				if(distanceApart.x > 0.0f)
				{
					SetLeft();
				}
				else
				{
					SetRight();
				}
				// The charge phase starts running within f_blitzRunDistance. Once running, it
				// punches within f_blitzAttackDistance in lane, then asks for a new attack and
				// resets the phase.
				if(!playerController.InRun)
				{
					if(distanceApartAbs.x <= f_blitzRunDistance)
					{
						playerController.ForceRun();
					}
				}
				else
				{
					if(distanceApartAbs.x <= f_blitzAttackDistance &&
					   alignedLane)
					{
						iaUser.PunchPressed = true;
						
						b_selectAttack = true;
						b_blitzAvance = false;
					}
				}
			}
		}
		else
		{
			// First phase of a change side: stop running, step out of the lane in the rolled
			// vertical direction and keep moving toward the target until Update sees the sides
			// swap.
			if(b_changeSide)
			{
				playerController.StopRun();
				
				if(b_upDirectionInDodge &&
				   distanceApart.y < f_changeSideLane)
				{
					if(playerController.GetGroundReference().y < limitUp)
					{
						SetUp();
					}
				}
				else if(!b_upDirectionInDodge &&
				        Mathf.Abs(distanceApart.y) < f_changeSideLane)
				{
					if(playerController.GetGroundReference().y > limitDown)
					{
						SetDown();
					}
				}
				if(distanceApart.x > 0.0f)
				{
					SetLeft();
				}
				else
				{
					SetRight();
				}
			}
			else
			{
				// Second phase: move away from the target. Once past f_distanceAfterChangeSide,
				// realign to its lane.
				if(distanceApart.x > 0.0f)
				{
					SetRight();
				}
				else
				{
					SetLeft();
				}
				if(Mathf.Abs(distanceApart.x) > f_distanceAfterChangeSide &&
				   !alignedLane)
				{
					if(distanceApart.y < 0.0f)
					{
						if(playerController.GetGroundReference().y < limitUp)
						{
							SetUp();
						}
					}
					if(distanceApart.y > 0.0f)
					{
						if(playerController.GetGroundReference().y > limitDown)
						{
							SetDown();
						}
					}
				}
				// The pass ends when the gap exceeds f_finalDistanceAfterChangeSide or the time
				// limit runs out. Either way a new attack is rolled and the tiger goes back to
				// HUNT.
				f_currentLimitTimeToStopChangeSide -= Time.deltaTime;
				if(Mathf.Abs(distanceApart.x) > f_finalDistanceAfterChangeSide ||
				   f_currentLimitTimeToStopChangeSide <= 0.0f)
				{
					f_currentLimitTimeToStopChangeSide = 0.0f;
					
					b_selectAttack = true;
					
					SetCurrentAction(IA_ACTION.HUNT);
				}
			}
			// At any point of a change side, getting within punch range in lane switches straight
			// to a punch with a full attack timer.
			if(distanceApartAbs.x <= f_punchMinDistance &&
			   alignedLane)
			{
				enum_attack = ATTACK_TYPE.PUNCH;
				SetCurrentAction(IA_ACTION.ATTACK);
				
				f_currentTimeToAttack = f_timeToPunchAttack;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Fallback approach behaviour. It closes the lane gap within the walk area, closes the
	/// horizontal gap beyond v2_alignLaneMargin.x, then checks whether the rolled attack may start.
	/// Past its guards it always claims the frame.
	/// </summary>
	protected override bool GenericAction()
	{
		IAUserInput iaUser = GetIAUserInput();
		NormalPlayerController playerController = null;
		NormalPlayerController currentTarget = GetCurrentTarget();
		if(GetCurrentTarget() == null)
		{
			return false;
		}
		if(GetPlayerController() != null &&
		   GetPlayerController() is NormalPlayerController)
		{
			playerController = (NormalPlayerController)GetPlayerController();
		}
		if(iaUser == null ||
		   playerController == null)
		{
			return false;
		}
		
		Vector2 distanceApart = playerController.GetGroundReference() - currentTarget.GetGroundReference();
		Vector2 distanceApartAbs = new Vector2(Mathf.Abs(distanceApart.x),Mathf.Abs(distanceApart.y));
		
		bool alignedLane = (Mathf.Abs(distanceApart.y) <= v2_alignLaneMargin.y)?true:false;
		
		AABBObject walkArea = playerController.GenerateWalkArea();
		if(walkArea == null)
		{
			return false;
		} 
		float limitDown = walkArea.GetLowerLeftPoint().y;
		float limitUp = walkArea.GetUpperRightPoint().y;
		
		playerController.InWalkBack = false;
		
		if(!alignedLane)
		{
			if(distanceApart.y < 0.0f)
			{
				if(playerController.GetGroundReference().y < limitUp)
				{
					SetUp();
				}
			}
			if(distanceApart.y > 0.0f)
			{
				if(playerController.GetGroundReference().y > limitDown)
				{
					SetDown();
				}
			}
		}
		if(Mathf.Abs(distanceApart.x) > v2_alignLaneMargin.x)
		{
			if(distanceApart.x > 0.0f)
			{
				SetLeft();
			}
			else
			{
				SetRight();
			}
		}
		switch(enum_attack)
		{
			case ATTACK_TYPE.PUNCH:
			if(distanceApartAbs.x <= f_punchMinDistance &&
			   alignedLane)
			{
				// A punch starts only at f_punchMinDistance or closer in lane. Its timer starts
				// full, so the first press waits f_timeToPunchAttack.
				SetCurrentAction(IA_ACTION.ATTACK);
				
				f_currentTimeToAttack = f_timeToPunchAttack;
			}
			break;
			case ATTACK_TYPE.BLITZ_PUNCH:
			// A blitz starts at any distance and always begins with its backing-off phase.
			SetCurrentAction(IA_ACTION.ATTACK);
			
			b_blitzAvance = false;
			break;
			case ATTACK_TYPE.CHANGE_SIDE:
			if(distanceApartAbs.x <= f_startChangeSideDistance)
			{
				// The change-side pass starts within f_startChangeSideDistance, with a fresh coin
				// flip for whether it leaves the lane upward or downward.
				b_upDirectionInDodge = RandomTest(50);
				
				SetCurrentAction(IA_ACTION.ATTACK);
				b_changeSide = true;
			}
			break;
		}
		
		return true;
	}

	/// <summary>
	/// Rolls 0 to 99 against cumulative bands. With punch 40, blitz 30 and change side 20, rolls
	/// 0-39 give PUNCH, 40-69 BLITZ_PUNCH, 70-89 CHANGE_SIDE, and 90-99 fall back to the PUNCH
	/// default. When the chances add up to more than 100, the later bands are cut short.
	/// </summary>
	private ATTACK_TYPE SelectAttack()
	{
		ATTACK_TYPE attack = ATTACK_TYPE.PUNCH;
		int result = Random.Range(0,100);
		
		int resultLimit = i_punchChance;
		bool resultLimitBool = false;
		if(result < resultLimit)
		{
			attack = ATTACK_TYPE.PUNCH;
			resultLimitBool = true;
		}
		
		resultLimit += i_blitzChance;
		if(!resultLimitBool && result < resultLimit)
		{
			attack = ATTACK_TYPE.BLITZ_PUNCH;
			resultLimitBool = true;
		}
		
		resultLimit += i_changeSideChance;
		if(!resultLimitBool && result < resultLimit)
		{
			attack = ATTACK_TYPE.CHANGE_SIDE;
			resultLimitBool = true;
		}
		
		return attack;
	}
}
