/*
 * Drives a computer-controlled fighter by turning its distance to the current target into
 * simulated button presses on an IAUserInput each frame. Update finds the controlled
 * NormalPlayerController and the target, clears last frame's inputs, turns the fighter toward the
 * target, and runs the stay, dodge and side-change timers. It then tries the inherited action
 * handlers in a fixed priority order and stops at the first one that returns true. GenericAction
 * steers toward the target and switches to ATTACK once in range, AttackAction punches on a timer
 * or circles past the target, and the chosen attack kind is rolled by SelectAttack and kept until
 * b_selectAttack is raised again.
 */
using UnityEngine;

public class AliceIA : Enemy
{
	/// <summary>
	/// PUNCH closes in and presses punch on a timer; CHANGE_SIDE walks past the target to its other
	/// side, then backs away.
	/// </summary>
	public enum ATTACK_TYPE { PUNCH, CHANGE_SIDE }

	[Header("Alice IA Setup")]
	[Header("Attack")]
	public float f_punchMinDistance;
	public float f_punchMaxDistance;
	/// <summary>
	/// Seconds between punch presses, also used as the first delay when ATTACK starts.
	/// </summary>
	public float f_timeToAttack;

	[Range(0, 100)]
	[Header("Attack Perc")]
	public int i_punchChance;

	[Range(0, 100)]
	public int i_changeSideChance;

	/// <summary>
	/// Kept across frames and rerolled only on a frame where b_selectAttack is true.
	/// </summary>
	ATTACK_TYPE enum_attack;
	/// <summary>
	/// Starts true so the first frame that reaches the roll picks an attack.
	/// </summary>
	bool b_selectAttack = true;

	public override void Update()
	{
		base.Update();

		IAUserInput inputs = GetIAUserInput();
		NormalPlayerController normal_player = null;
		NormalPlayerController fight_target = GetCurrentTarget();

		if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
		{
			normal_player = (NormalPlayerController)GetPlayerController();
		}

		if (inputs == null || normal_player == null) return;
		// Only the instance that owns this player writes its inputs; other instances leave them
		// untouched.
		if (!normal_player.GetPlayerIsOwner()) return;


		// Inputs are cleared every frame, so a direction or a punch is held only on frames where a
		// handler sets it again, and PunchPressed acts as a single-frame press.
		inputs.ResetAll();
		v2_directionSelected = Vector2.zero;

		if (fight_target == null)
		{
			SetCurrentAction(IA_ACTION.NONE);
			f_currentStayTime = 0;
			GetNewTarget();
			return;
		}

		// GetNewTarget is expected to move the action out of NONE; if it is still NONE, the check
		// below skips the frame.
		if(GetCurrentAction() == IA_ACTION.NONE)
		{
			GetNewTarget();
		}

		// While the fighter cannot act, it drops to NONE and re-arms both the dodge roll and the
		// attack roll, unless it is PEEKING.
		if (normal_player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED ||
			normal_player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME ||
			normal_player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN ||
			normal_player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			if (GetCurrentAction() != IA_ACTION.PEEKING)
			{
				SetCurrentAction(IA_ACTION.NONE);
				b_authorizeDodgeTest = true;
				b_selectAttack = true;
				return;
			}
		}
		
		if (GetCurrentAction() == IA_ACTION.NONE) return;
		
		// The vector runs from target to self, so a positive x means the target is to the left.
		// For example, self at x=5 and target at x=2 gives 3, and the fighter faces left.
		Vector2 distance_vector = normal_player.GetGroundReference() - fight_target.GetGroundReference();
		Vector2 distance_module = new Vector2(Mathf.Abs(distance_vector.x), Mathf.Abs(distance_vector.y));
		// Lane alignment uses only the y margin; the x margin is used later by GenericAction.
		bool in_same_lane = Mathf.Abs(distance_vector.y) <= v2_alignLaneMargin.y ? true : false;

		AABBObject walk_area = normal_player.GenerateWalkArea();
		if (walk_area == null) return;
		float lower_limit_y = walk_area.GetLowerLeftPoint().y;
		float upper_limit_y = walk_area.GetUpperRightPoint().y;

		if (!normal_player.InAir && !normal_player.InForcedMovimentation && normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME &&
			normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE && normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN &&
			normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY && normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK &&
			normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB &&
			normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED)
		{
			if (distance_vector.x > 0)
			{
				//Faz o Player olhar para esquerda caso o inimigo esteja a esquerda e o Player não esteja no ar.
				normal_player.ForceOrientation(false);
			}
			else if (distance_vector.x < 0)
			{
				//Faz o Player olhar para direita caso o inimigo esteja a direita e o Player não esteja no ar.
				normal_player.ForceOrientation(true);
			}
		}
		
		if (PeekingAction())
		{
			return;
		}
		else
		{
			f_peekingTime = 0;
		}

		// Stay countdown. For example, 0.5 with a deltaTime of 0.2 goes 0.3, 0.1, -0.1, is clamped
		// to 0, and switches to PEEKING with both rolls re-armed.
		if (f_currentStayTime > 0)
		{
			SetCurrentAction(IA_ACTION.STAY);
			f_currentStayTime -= Time.deltaTime;
			if (f_currentStayTime <= 0)
			{
				b_authorizeDodgeTest = true;
				b_selectAttack = true;
				f_currentStayTime = 0;
				SetCurrentAction(IA_ACTION.PEEKING);
			}
		}

		if(f_currentStayTime <= 0 && GetCurrentAction() == IA_ACTION.STAY)
		{
			SetCurrentAction(IA_ACTION.PEEKING);
		}

		// b_authorizeDodgeTest allows one dodge roll per arming, so a damage state lasting many
		// frames does not reroll every frame; the dodge direction is a 50/50 roll.
		if(normal_player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE && f_currentDodgeTime == 0)
		{
			f_currentStayTime = 0;
			if (b_authorizeDodgeTest)
			{
				b_authorizeDodgeTest = false;
				if (RandomTest(i_dodgePercentage))
				{
					SetCurrentAction(IA_ACTION.DODGE);
					f_currentDodgeTime = f_maxDodgeTime;
					b_upDirectionInDodge = RandomTest(50);
					f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
				}
			}
		}

		if(fight_target.AttackInAction && in_same_lane && GetCurrentAction() != IA_ACTION.DODGE && distance_module.x <= f_checkDodgeMinDistance)
		{ 
			// True when the two orientations differ, i.e. the attacking target and this fighter
			// face opposite ways.
			if((fight_target.OrientationIsRight && !normal_player.OrientationIsRight) ||
				(!fight_target.OrientationIsRight && normal_player.OrientationIsRight))
			{
				f_currentStayTime = 0;

				if (b_authorizeDodgeTest)
				{
					b_authorizeDodgeTest = false;
					if (RandomTest(i_dodgePercentage))
					{
						normal_player.StopRun();
						SetCurrentAction(IA_ACTION.DODGE);
						f_currentDodgeTime = f_maxDodgeTime;
						b_upDirectionInDodge = RandomTest(50);
						f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
					}
				}
			}
		}

		// While the dodge timer runs, DODGE is forced and the roll stays disarmed.
		if (f_currentDodgeTime > 0)
		{
			SetCurrentAction(IA_ACTION.DODGE);
			b_authorizeDodgeTest = false;
		}

		if(b_selectAttack)
		{
			enum_attack = SelectAttack();
			b_selectAttack = false;
		}

		
		// A horizontal gap of exactly zero counts as the target being on the right.
		bool b_enemyInRight = false;
		if(distance_vector.x > 0)
		{
			b_enemyInRight = false;
		}
		else
		{
			b_enemyInRight = true;
		}

		// Crossing to the target's other side ends the passing phase of CHANGE_SIDE and starts the
		// retreat timer; this compares against the previous frame, so the update below must come
		// after it.
		if(b_enemyInRight != b_enemyInRightSideInLastFrame && enum_attack == ATTACK_TYPE.CHANGE_SIDE && b_changeSide)
		{
			b_changeSide = false;
			f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSide;
		}

		b_enemyInRightSideInLastFrame = b_enemyInRight;

		if(fight_target.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && fight_target.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			b_selectVerticalDirectionInWalkBackAction = true;
		}

		//StayAction são as escolhas de ações quando o script está estático
		if (StayAction())
		{
			return;
		}

		//DodgeAction imita a movimentação de esquiva do player
		if (DodgeAction())
		{
			return;
		}

		//TargetStunAction e TargetDeadAction correspondem a movimentação do inimigo diante momentos em que o Player estar caido,preso ou no chão.
		if (TargetStunAction())
		{
			return;
		}

		if (TargetDeadAction())
		{
			return;
		}

		//AttackAction é quando o inimigo está atacando o player.
		if (AttackAction())
		{
			// Only the attack and generic handlers are followed by MakeMove.
			MakeMove();
			return;
		}

		if (GenericAction())
		{
			MakeMove();
			return;
		}
	}

	/// <summary>
	/// When an animation clip finishes, the fighter is turned toward the target again, using the
	/// same free-to-act conditions as Update.
	/// </summary>
	override protected void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		IAUserInput inputs = GetIAUserInput();
		NormalPlayerController normal_player = null;
		NormalPlayerController fight_target = GetCurrentTarget();

		if (fight_target == null) return;
		if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
		{
			normal_player = (NormalPlayerController)GetPlayerController();
		}
		if (inputs == null || normal_player == null) return;
		
		Vector2 distance_vector = normal_player.GetGroundReference() - fight_target.GetGroundReference();

		if (!normal_player.InAir && !normal_player.InForcedMovimentation && normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME &&
			normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE && normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN &&
			normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY && normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK &&
			normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB && normal_player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED)
		{
			if (distance_vector.x > 0)
			{
				//Faz o Player olhar para esquerda caso o inimigo esteja a esquerda e ter acabado uma animação.
				normal_player.ForceOrientation(false);
			}
			else if (distance_vector.x < 0)
			{
				//Faz o Player olhar para direita caso o inimigo esteja a direita e ter acabado uma animação.
				normal_player.ForceOrientation(true);
			}
		}
	}

	protected override bool AttackAction()
	{
		// Runs only in the ATTACK action; otherwise Update moves on to GenericAction.
		if (GetCurrentAction() != IA_ACTION.ATTACK) return false;

		IAUserInput inputs = GetIAUserInput();
		NormalPlayerController normal_player = null;
		NormalPlayerController fight_target = GetCurrentTarget();

		if (GetCurrentTarget() == null) return false;
		if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
		{
			normal_player = (NormalPlayerController)GetPlayerController();
		}
		if (inputs == null || normal_player == null) return false;

		Vector2 distance_vector = normal_player.GetGroundReference() - fight_target.GetGroundReference();
		Vector2 distance_module = new Vector2(Mathf.Abs(distance_vector.x), Mathf.Abs(distance_vector.y));
		bool in_same_lane = Mathf.Abs(distance_vector.y) <= v2_alignLaneMargin.y ? true : false;

		AABBObject walk_area = normal_player.GenerateWalkArea();
		if (walk_area == null) return false;
		float lower_limit_y = walk_area.GetLowerLeftPoint().y;
		float upper_limit_y = walk_area.GetUpperRightPoint().y;

		normal_player.InWalkBack = false;
		
		switch (enum_attack)
		{
			case ATTACK_TYPE.PUNCH:
				// Leaving range or lane drops back to HUNT and zeroes the timer.
				if (distance_module.x >= f_punchMaxDistance || !in_same_lane)
				{
					SetCurrentAction(IA_ACTION.HUNT);
					f_currentTimeToAttack = 0;
				}
				else
				{
					// With f_timeToAttack at 0.4, entering ATTACK sets 0.4, the first press comes
					// after about 0.4 s, and the timer then restarts at 0.4.
					f_currentTimeToAttack -= Time.deltaTime;
					if (f_currentTimeToAttack <= 0)
					{
						inputs.PunchPressed = true;
						f_currentTimeToAttack = f_timeToAttack;
					}

				}
				break;
			case ATTACK_TYPE.CHANGE_SIDE:

				// In the passing phase the fighter moves vertically, within the walk area's y
				// limits, toward the side rolled in b_upDirectionInDodge, while moving
				// horizontally toward and past the target.
				if (b_changeSide)
				{
					if (b_upDirectionInDodge && distance_vector.y < f_changeSideLane)
					{
						if (normal_player.GetGroundReference().y < upper_limit_y)
						{
							SetUp();
						}
					}
					else if (!b_upDirectionInDodge && Mathf.Abs(distance_vector.y) < f_changeSideLane)
					{
						if (normal_player.GetGroundReference().y > lower_limit_y)
						{
							SetDown();
						}
					}

					if (distance_vector.x > 0)
						SetLeft();
					else
						SetRight();
				}
				else
				{
					// After crossing, the fighter walks away from the target and returns to the
					// target's lane only once it is farther than f_distanceAfterChangeSide; a
					// negative y means the target is above.
					if (distance_vector.x > 0)
						SetRight();
					else
						SetLeft();

					if (Mathf.Abs(distance_vector.x) > f_distanceAfterChangeSide && !in_same_lane)
					{
						if (distance_vector.y < 0)
						{
							if (normal_player.GetGroundReference().y < upper_limit_y)
							{
								SetUp();
							}
						}
						else if (distance_vector.y > 0)
						{
							if (normal_player.GetGroundReference().y > lower_limit_y)
							{
								SetDown();
							}
						}
					}

					f_currentLimitTimeToStopChangeSide -= Time.deltaTime;

					// The retreat ends at f_finalDistanceAfterChangeSide or when its timer runs
					// out, and then a new attack is rolled.
					if (Mathf.Abs(distance_vector.x) > f_finalDistanceAfterChangeSide || f_currentLimitTimeToStopChangeSide <= 0)
					{
						f_currentLimitTimeToStopChangeSide = 0;
						b_selectAttack = true;
						SetCurrentAction(IA_ACTION.HUNT);
					}
				}

				break;
			default:
				break;
		}


		// Returns true whenever ATTACK is active and the references are valid, so MakeMove runs.
		return true;
	}

	/// <summary>
	/// Fallback steering: it moves vertically into the target's lane and horizontally while the gap
	/// exceeds the x margin, then decides whether to enter ATTACK.
	/// </summary>
	protected override bool GenericAction()
	{
		IAUserInput inputs = GetIAUserInput();
		NormalPlayerController normal_player = null;
		NormalPlayerController fight_target = GetCurrentTarget();
		
		if (GetCurrentTarget() == null) return false;
		if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
		{
			normal_player = (NormalPlayerController)GetPlayerController();
		}
		if (inputs == null || normal_player == null) return false;

		Vector2 distance_vector = normal_player.GetGroundReference() - fight_target.GetGroundReference();
		Vector2 distance_module = new Vector2(Mathf.Abs(distance_vector.x), Mathf.Abs(distance_vector.y));
		bool in_same_lane = Mathf.Abs(distance_vector.y) <= v2_alignLaneMargin.y ? true : false;

		AABBObject walk_area = normal_player.GenerateWalkArea();
		if (walk_area == null) return false;
		float lower_limit_y = walk_area.GetLowerLeftPoint().y;
		float upper_limit_y = walk_area.GetUpperRightPoint().y;
		
		normal_player.InWalkBack = false;
		if (!in_same_lane)
		{
			if (distance_vector.y < 0)
			{
				if (normal_player.GetGroundReference().y < upper_limit_y)
				{
					SetUp();
				}
			}
			else if (distance_vector.y > 0)
			{
				if (normal_player.GetGroundReference().y > lower_limit_y)
				{
					SetDown();
				}
			}
		}

		if (Mathf.Abs(distance_vector.x) > v2_alignLaneMargin.x)
		{
			if (distance_vector.x > 0)
				SetLeft();
			else
				SetRight();
		}

		switch (enum_attack)
		{
			case ATTACK_TYPE.PUNCH:
				// A punch needs both closeness and lane alignment before the attack timer is armed
				// with its full delay.
				if (distance_module.x <= f_punchMinDistance)
				{
					if (in_same_lane)
					{
						SetCurrentAction(IA_ACTION.ATTACK);
						f_currentTimeToAttack = f_timeToAttack;
					}
				}
				break;
			case ATTACK_TYPE.CHANGE_SIDE:
				// CHANGE_SIDE starts on horizontal closeness alone and rolls which vertical side
				// to pass on.
				if (distance_module.x <= f_startChangeSideDistance)
				{
					b_upDirectionInDodge = RandomTest(50);
					SetCurrentAction(IA_ACTION.ATTACK);
					b_changeSide = true;
				}
				break;
		}


		// Returns true once its references are valid, so it claims every frame that reaches it.
		return true;
	}

	/// <summary>
	/// Cumulative roll over 0..99. With punch at 30 and change side at 50, rolls 0-29 pick PUNCH,
	/// 30-79 pick CHANGE_SIDE, and 80-99 keep the default PUNCH.
	/// </summary>
	private ATTACK_TYPE SelectAttack()
	{
		ATTACK_TYPE selected_attack = ATTACK_TYPE.PUNCH;

		int random_value = Random.Range(0, 100);
		int added_chance = i_punchChance;
		bool chance_happen = false;

		if (random_value < added_chance)
		{
			selected_attack = ATTACK_TYPE.PUNCH;
			chance_happen = true;
		}
		added_chance += i_changeSideChance;
		if (!chance_happen && random_value < added_chance)
		{
			selected_attack = ATTACK_TYPE.CHANGE_SIDE;
			chance_happen = true;
		}

		return selected_attack;
	}

}
