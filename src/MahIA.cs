/*
 * Drives one AI-controlled fighter each frame by turning its position relative to its current
 * target into simulated input on an IAUserInput. Update clears that input, handles the target,
 * disabled states, facing, stay, peeking and dodge timers, and picks an attack type when one is
 * requested. It then tries the inherited actions in a fixed order and stops at the first that
 * returns true. AttackAction and GenericAction read and write the shared fields enum_attack,
 * b_selectAttack, b_blitzAvance and the inherited change-side and timer fields. GenericAction
 * approaches the target and switches to ATTACK, and AttackAction returns to HUNT when the target
 * moves out of range.
 */
using UnityEngine;

public class MahIA : Enemy
{
	#region SETUP VARIABLES

	[Header("Mah IA Setup")]

	[Header("Punch Attack")]

		public float f_punchMinDistance;
		/// <summary>
		/// Together with f_punchMinDistance this forms a range. GenericAction enters ATTACK only at
		/// or below the min distance, and AttackAction drops back to HUNT at or above the max, so
		/// with min 1 and max 1.5 small movements in between keep the attack going.
		/// </summary>
		public float f_punchMaxDistance;
		/// <summary>
		/// Seconds between punch presses while the target stays in range. The kick timer below
		/// works the same way.
		/// </summary>
		public float f_timeToPunchAttack;

	[Header("Kick Attack")]

		public float f_kickMinDistance;
		public float f_kickMaxDistance;
		public float f_timeToKickAttack;

	[Header("Blitz Attack")]

		public float f_startBlitzDistance;
		/// <summary>
		/// Blitz distances: back away until the horizontal gap is at least the start distance,
		/// force a run once within the run distance, and kick once running, within the attack
		/// distance and in lane.
		/// </summary>
		public float f_blitzRunDistance;
		public float f_blitzAttackDistance;
		
	/// <summary>
	/// The four chances below are summed in declaration order by SelectAttack against a roll of 0
	/// to 99, so they are meant to add up to 100 at most.
	/// </summary>
	[Range(0f, 100f)]
	[Header("Attack Perc")]

		public int i_punchChance;

	[Range(0f, 100f)]
		public int i_kickChance;

	[Range(0f, 100f)]
		public int i_blitzChance;
		
	[Range(0f, 100f)]
		public int i_changeSideChance;

	#endregion
	
	#region LOCAL VARIABLES
		
		/// <summary>
		/// The attack plan the AI follows. It stays set until b_selectAttack asks SelectAttack for
		/// a new one.
		/// </summary>
		public enum ATTACK_TYPE
		{
			PUNCH = 0,
			KICK = 1,
			BLITZ_KICK = 2,
			CHANGE_SIDE = 3,
		}
		
		private ATTACK_TYPE enum_attack;
	
		private bool b_rightOrientation;
		/// <summary>
		/// False while a blitz is still backing away, true once it is advancing to kick.
		/// </summary>
		private bool b_blitzAvance;
		/// <summary>
		/// Starts true so that the first frame that reaches attack selection picks a plan.
		/// </summary>
		private bool b_selectAttack = true;
		
	#endregion
	
	#region OVERRIDE METHODS

	// Update is called once per frame
	public override void Update ()
	{
		// The base update runs first, before any of this class's early returns.
		base.Update();
		
		#region INITIATE ALL VARIABLES
		
		IAUserInput user = GetIAUserInput();
		NormalPlayerController player = null;
		
		NormalPlayerController target = GetCurrentTarget();

		if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
		{	
			player = (NormalPlayerController) GetPlayerController();
		}
			
		if (user == null || player == null)
		{
			return;
		}
		
		// Only the owning instance simulates input. Other copies of the same fighter skip the AI
		// entirely.
		if (!player.GetPlayerIsOwner())
		{
			return;
		}
		
		// Input and the chosen direction are cleared every frame, so each frame sets only the
		// buttons it wants pressed.
		user.ResetAll();
		v2_directionSelected = Vector2.zero;
		
		// Without a target the AI resets to NONE, drops any stay time and asks for a new target,
		// then waits for the next frame.
		if (target == null)
		{	
			SetCurrentAction(IA_ACTION.NONE);
			f_currentStayTime = 0f;
			GetNewTarget();

			return;
		}

		if (GetCurrentAction() == IA_ACTION.NONE)
		{
			GetNewTarget();
		}

		// While the fighter itself is captured, dead, stunned or recovering, the plan is dropped
		// unless it is peeking. The dodge test and attack selection are re-armed for when it
		// recovers.
		if (player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED
			|| player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME
			|| player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN
			|| player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			if (GetCurrentAction() != IA_ACTION.PEEKING)
			{
				SetCurrentAction(IA_ACTION.NONE);

				b_authorizeDodgeTest = true;
				b_selectAttack = true;

				return;
			}
		}
		
		if (GetCurrentAction() == IA_ACTION.NONE)
		{
			return;
		}
		
		// Positive x means this fighter stands to the target's right, and positive y means it is
		// above the target. Every side and direction test below relies on this sign.
		Vector2 v2_delta = player.GetGroundReference() - target.GetGroundReference();
		Vector2 v2_positiveDelta = new Vector2(Mathf.Abs(v2_delta.x), Mathf.Abs(v2_delta.y));
		
		// In lane means the vertical gap is within the margin's y. Attacks only fire when in lane.
		bool b_alignmentLane = Mathf.Abs(v2_delta.y) <= v2_alignLaneMargin.y ? true : false;
		
		AABBObject walkAreaAABB = player.GenerateWalkArea();
		
		if (walkAreaAABB == null)
		{
			return;	
		}
		
		float f_walkAreaLowerY = walkAreaAABB.GetLowerLeftPoint().y;
		float f_walkAreaUpperY = walkAreaAABB.GetUpperRightPoint().y;
		
		#endregion
		
		#region MAKE SURE ENEMY LOOK AT RIGHT DIRECTION
		
		// Only a fighter free to act is turned. ForceOrientation gets false when it is right of
		// the target and true when left, and nothing changes at equal x.
		if (!player.InAir
		    && !player.InForcedMovimentation
		    && player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME
		    && player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE
			&& player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN
			&& player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY
			&& player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK
			&& player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB
			&& player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED
			)
		{
			if (v2_delta.x > 0f)
			{
				player.ForceOrientation(false);
			}
			else if (v2_delta.x < 0f)
			{
				player.ForceOrientation(true);
			}
		}
		
		#endregion
		
		// A peeking action that handles the frame ends it. Otherwise the peeking time is cleared.
		if (PeekingAction())
		{
			return;
		}
		
		f_peekingTime = 0f;
		
		// Counts the stay timer down. When it runs out the AI switches to PEEKING and re-arms the
		// dodge test and attack selection.
		if (f_currentStayTime > 0f)
		{
			SetCurrentAction(IA_ACTION.STAY);

			f_currentStayTime -= Time.deltaTime;
			
			if (f_currentStayTime <= 0f)
			{
				b_authorizeDodgeTest = true;
				b_selectAttack = true;

				f_currentStayTime = 0f;
				SetCurrentAction(IA_ACTION.PEEKING);
			}
		}
		
		if (f_currentStayTime <= 0f
		    && GetCurrentAction() == IA_ACTION.STAY)
		{
			SetCurrentAction(IA_ACTION.PEEKING);
		}
		
		// Taking damage cancels any stay. The dodge roll happens at most once until
		// b_authorizeDodgeTest is re-armed, and it also picks a random up or down dodge direction.
		if (player.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE
		    && f_currentDodgeTime == 0f
			)
		{
			f_currentStayTime = 0f;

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
		
		//CHECA SE O OPONENTE PODE ACERTAR O PLAYER
		if (target.AttackInAction 
		    && b_alignmentLane 
		    && GetCurrentAction() != IA_ACTION.DODGE
		    && v2_positiveDelta.x <= f_checkDodgeMinDistance
		    )
		{
			//CHECA SE O PLAYER TA DE COSTAS PRO OPONENTE
			if ((target.OrientationIsRight && !player.OrientationIsRight)
			    ||(!target.OrientationIsRight && player.OrientationIsRight))
			{
				// Reached when the target is attacking, in lane, close enough and the two face
				// opposite ways. It uses the same single-roll dodge as above, and also stops any
				// run.
				f_currentStayTime = 0f;

				if (b_authorizeDodgeTest)
				{
					b_authorizeDodgeTest = false;

					if (RandomTest(i_dodgePercentage))
					{
						player.StopRun();
						SetCurrentAction(IA_ACTION.DODGE);
						
						f_currentDodgeTime = f_maxDodgeTime;
						
						b_upDirectionInDodge = RandomTest(50);
						f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
					}
				}
			}
		}

		// While dodge time remains the action is held at DODGE and no new dodge roll is allowed.
		if (f_currentDodgeTime > 0f)
		{
			SetCurrentAction(IA_ACTION.DODGE);
			
			b_authorizeDodgeTest = false;
		}

		if (b_selectAttack)
		{
			
			enum_attack = SelectAttack();

			b_selectAttack = false;
		}

		bool b_enemyInRightSide;
		
		// Equal x counts as the target being on the right.
		if (v2_delta.x > 0f)
		{
			b_enemyInRightSide = false;
		}
		else
		{
			b_enemyInRightSide = true;
		}
		
		// The sides swapped since last frame, so this fighter has crossed past the target.
		if (b_enemyInRightSide != b_enemyInRightSideInLastFrame)
		{
			if (enum_attack == ATTACK_TYPE.CHANGE_SIDE
			    && b_changeSide
				)
			{
				b_changeSide = false;
				f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSide;
			}
			else
			if (enum_attack == ATTACK_TYPE.BLITZ_KICK)
			{
				
				player.StopRun();
				
				// A blitz that crosses the target turns into the walk-away phase of a side change,
				// with the after-attack time limit.
				enum_attack = ATTACK_TYPE.CHANGE_SIDE;
				b_changeSide = false;
				
				f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSideAfterAttack;
			}
		}

		b_enemyInRightSideInLastFrame = b_enemyInRightSide;
		
		if (target.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN
		    && target.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			b_selectVerticalDirectionInWalkBackAction = true;
		}
		
		// Tried in priority order, and the first action that handles the frame ends it. Only the
		// attack and generic actions call MakeMove.
		if (StayAction())
		{
			return;
		}
		
		if (DodgeAction())
		{
			return;
		}
		
		if (TargetStunAction())
		{
			return;
		}
		
		if (TargetDeadAction())
		{
			return;
		}
		
		if (AttackAction())
		{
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
	/// After any animation ends, the fighter is turned toward the target again under the same
	/// free-to-act conditions as in Update. Unlike Update, this does not check ownership.
	/// </summary>
	protected override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		IAUserInput user = GetIAUserInput();
		NormalPlayerController player = null;

		NormalPlayerController target = GetCurrentTarget();
		if(target == null){
			return;
		}
		
		
		if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
		{	
			player = (NormalPlayerController) GetPlayerController();
		}
			
		if (user == null || player == null)
		{
			return;
		}

		Vector2 v2_delta = player.GetGroundReference() - target.GetGroundReference();
		
		if (!player.InAir
		    && !player.InForcedMovimentation
		    && player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME
		    && player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE
			&& player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN
			&& player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY
			&& player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK
			&& player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB
			&& player.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED
			)
		{
			if (v2_delta.x > 0f)
			{
				player.ForceOrientation(false);
			}
			else if (v2_delta.x < 0f)
			{
				player.ForceOrientation(true);
			}
		}
	}
	
	#endregion

	#region ATTACK / GENERIC ACTIONS
	
	/// <summary>
	/// Função que realiza a ação do ataque, fazendo com que o inimigo entre na distancia do oponente para que o ataque possa acertá-lo.
	/// </summary>
	protected override bool AttackAction()
	{
		// Only handles frames in which the current action is ATTACK.
		if (GetCurrentAction() != IA_ACTION.ATTACK)
		{
			return false;
		}
		
		IAUserInput user = GetIAUserInput();
		NormalPlayerController player = null;

		NormalPlayerController target = GetCurrentTarget();
		
		if (GetCurrentTarget() == null)
		{
			return false;
		}
		
		
		if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
		{	
			player = (NormalPlayerController) GetPlayerController();
		}
			
		if (user == null || player == null)
		{
			return false;
		}
		
		Vector2 v2_delta = player.GetGroundReference() - target.GetGroundReference();
		Vector2 v2_positiveDelta = new Vector2(Mathf.Abs(v2_delta.x), Mathf.Abs(v2_delta.y));
		bool b_alignmentLane = Mathf.Abs(v2_delta.y) <= v2_alignLaneMargin.y ? true : false;
		
		AABBObject walkAreaAABB = player.GenerateWalkArea();
		
		if (walkAreaAABB == null)
		{
			return false;
		}
		
		float f_walkAreaLowerY = walkAreaAABB.GetLowerLeftPoint().y;
		float f_walkAreaUpperY = walkAreaAABB.GetUpperRightPoint().y;
		
		// Cleared on every attack frame. Only the blitz back-off sets it again.
		player.InWalkBack = false;
		
		if (enum_attack == ATTACK_TYPE.PUNCH)
		{
			// Leaving range or lane returns to HUNT with the timer at zero.
			if (v2_positiveDelta.x >= f_punchMaxDistance
			    || !b_alignmentLane)
			{
				SetCurrentAction(IA_ACTION.HUNT);
				f_currentTimeToAttack = 0f;
			}
			else
			{
				f_currentTimeToAttack -= Time.deltaTime;
				
				// With f_timeToPunchAttack 0.5, punch is pressed on the first in-range frame and
				// then about every 0.5 seconds.
				if (f_currentTimeToAttack <= 0f)
				{
					user.PunchPressed = true;
					f_currentTimeToAttack = f_timeToPunchAttack;
				}
			}
		}	
		else if (enum_attack == ATTACK_TYPE.KICK)
		{
			if (v2_positiveDelta.x >= f_kickMaxDistance
			    || !b_alignmentLane)
			{
				SetCurrentAction(IA_ACTION.HUNT);
				f_currentTimeToAttack = 0f;
			}
			else
			{
				f_currentTimeToAttack -= Time.deltaTime;
				
				if (f_currentTimeToAttack <= 0f)
				{
					user.KickPressed = true;
					f_currentTimeToAttack = f_timeToKickAttack;
				}
			}
		}
		else
		if (enum_attack == ATTACK_TYPE.BLITZ_KICK)
		{
			// Moves vertically toward the target's lane, but not past the walk area's top or
			// bottom.
			if (!b_alignmentLane)
			{
				if (v2_delta.y < 0f)
				{
					if (player.GetGroundReference().y < f_walkAreaUpperY)
					{
						SetUp();
					}
				}
			
				if (v2_delta.y > 0f)
				{
					if (player.GetGroundReference().y > f_walkAreaLowerY)
					{
						SetDown();
					}
				}
			}

			// Back-off phase: this moves away from the target, with InWalkBack set, until the gap
			// reaches f_startBlitzDistance.
			if (!b_blitzAvance)
			{
				player.InWalkBack = true;
				
				if (v2_delta.x > 0f)
				{
					SetRight();
				}
				else
				{
					SetLeft();
				}
										
				if (v2_positiveDelta.x >= f_startBlitzDistance)
				{
					b_blitzAvance = true;
				}
			}
			else
			{
				if (v2_delta.x > 0f)
				{
					SetLeft();
				}
				else
				{
					SetRight();
				}
				
				// The advance walks until within the run distance, then forces a run. The kick can
				// only come on later frames while running.
				if (!player.InRun)
				{
					if (v2_positiveDelta.x <= f_blitzRunDistance)
					{
						player.ForceRun();
					}
				}
				else
				{
					// After the kick a new plan is requested and the next blitz starts with a
					// back-off again.
					if (v2_positiveDelta.x <= f_blitzAttackDistance
					    && b_alignmentLane)
					{
						user.KickPressed = true;
						b_selectAttack = true;
						
						b_blitzAvance = false;
					}
				}
			}
		}
		else
		{	
			// Crossing phase: with running stopped, the fighter moves toward and past the target,
			// sidestepping in the randomly chosen vertical direction while the vertical gap is
			// under f_changeSideLane.
			if (b_changeSide)
			{
				player.StopRun();
				
				if (b_upDirectionInDodge && v2_delta.y < f_changeSideLane)
				{
					if (player.GetGroundReference().y < f_walkAreaUpperY)
					{
						SetUp();
					}
				}
				else if (!b_upDirectionInDodge && Mathf.Abs(v2_delta.y) < f_changeSideLane)
				{
					if (player.GetGroundReference().y > f_walkAreaLowerY)
					{
						SetDown();
					}
				}
				
				// Heads toward the target horizontally so it crosses to the other side. Update
				// clears b_changeSide once the side flips.
				if (v2_delta.x > 0f)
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
				// Walk-away phase after crossing: this moves away from the target and realigns
				// lanes once farther than f_distanceAfterChangeSide.
				if (v2_delta.x > 0f)
				{
					SetRight();
				}
				else
				{
					SetLeft();
				}
			
				if (Mathf.Abs(v2_delta.x) > f_distanceAfterChangeSide)
				{
					if (!b_alignmentLane)
					{
						if (v2_delta.y < 0f)
						{
							if (player.GetGroundReference().y < f_walkAreaUpperY)
							{
								SetUp();
							}
						}
					
						if (v2_delta.y > 0f)
						{
							if (player.GetGroundReference().y > f_walkAreaLowerY)
							{
								SetDown();
							}
						}
					}
				}

			// The time limit counts down only in this walk-away phase.
			f_currentLimitTimeToStopChangeSide -= Time.deltaTime;
			
			// Ends the side change once far enough or out of time, returning to HUNT with a new
			// plan.
			if (Mathf.Abs(v2_delta.x) > f_finalDistanceAfterChangeSide
			    || f_currentLimitTimeToStopChangeSide <= 0f)
			{
				f_currentLimitTimeToStopChangeSide = 0f;
				b_selectAttack = true;
				
				SetCurrentAction(IA_ACTION.HUNT);
			}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Approach step used when no earlier action took the frame. It closes the vertical gap within
	/// the walk area and the horizontal gap beyond the margin's x, then may switch to ATTACK. It
	/// returns true once a target, input, controller and walk area exist.
	/// </summary>
	protected override bool GenericAction()
	{
		IAUserInput user = GetIAUserInput();
		NormalPlayerController player = null;

		NormalPlayerController target = GetCurrentTarget();
		
		if (GetCurrentTarget() == null)
		{
			return false;
		}
		
		
		if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
		{	
			player = (NormalPlayerController) GetPlayerController();
		}
			
		if (user == null || player == null)
		{
			return false;
		}
		
		Vector2 v2_delta = player.GetGroundReference() - target.GetGroundReference();
		Vector2 v2_positiveDelta = new Vector2(Mathf.Abs(v2_delta.x), Mathf.Abs(v2_delta.y));
		bool b_alignmentLane = Mathf.Abs(v2_delta.y) <= v2_alignLaneMargin.y ? true : false;
		
		AABBObject walkAreaAABB = player.GenerateWalkArea();
		
		if (walkAreaAABB == null)
		{
			return false;
		}
		
		float f_walkAreaLowerY = walkAreaAABB.GetLowerLeftPoint().y;
		float f_walkAreaUpperY = walkAreaAABB.GetUpperRightPoint().y;
		
		player.InWalkBack = false;

		if (!b_alignmentLane)
		{
			if (v2_delta.y < 0f)
			{
				if (player.GetGroundReference().y < f_walkAreaUpperY)
				{
					SetUp();
				}
			}
		
			if (v2_delta.y > 0f)
			{
				if (player.GetGroundReference().y > f_walkAreaLowerY)
				{
					SetDown();
				}
			}
		}

		if (Mathf.Abs(v2_delta.x) > v2_alignLaneMargin.x)
		{
			if (v2_delta.x > 0f)
			{
				SetLeft();
			}
			else
			{
				SetRight();
			}
		}

		// Punch and kick wait until within their minimum distance and in lane, and they preload
		// the timer so the first press comes after one interval.
		switch (enum_attack)
		{
			case ATTACK_TYPE.PUNCH:
				if (v2_positiveDelta.x <= f_punchMinDistance
				    && b_alignmentLane)
				{
					SetCurrentAction(IA_ACTION.ATTACK);
					f_currentTimeToAttack = f_timeToPunchAttack;
				}
				break;
			
			case ATTACK_TYPE.KICK:
				if (v2_positiveDelta.x <= f_kickMinDistance
				    && b_alignmentLane)
				{
					SetCurrentAction(IA_ACTION.ATTACK);
					f_currentTimeToAttack = f_timeToKickAttack;
				}
				break;
			
			// A blitz needs no approach: it enters ATTACK at once and starts with the back-off.
			case ATTACK_TYPE.BLITZ_KICK:
				SetCurrentAction(IA_ACTION.ATTACK);
				b_blitzAvance = false;
				break;
			
			// Within f_startChangeSideDistance a random vertical direction is chosen and the
			// crossing phase starts.
			case ATTACK_TYPE.CHANGE_SIDE:
				if (v2_positiveDelta.x <= f_startChangeSideDistance)
				{
					b_upDirectionInDodge = RandomTest(50);
					SetCurrentAction(IA_ACTION.ATTACK);
					b_changeSide = true;
				}
				break;
		}
		
		return true;
	}

	/// <summary>
	/// Picks a plan by cumulative chances. With punch 30, kick 30, blitz 20 and change-side 20, a
	/// roll of 45 fails the punch test (30) but passes the kick test (60), so it returns KICK.
	/// </summary>
	private ATTACK_TYPE SelectAttack()
	{
		ATTACK_TYPE attackType = ATTACK_TYPE.PUNCH;
		
		// The integer Range excludes the max, so the roll is from 0 to 99.
		int i_random = Random.Range(0,100);
		
		int i_previousChance = i_punchChance;
		bool b_selected = false;
		
		if (i_random < i_previousChance)
		{
			attackType = ATTACK_TYPE.PUNCH;
			b_selected = true;
		}
		
		i_previousChance += i_kickChance;
		
		if (!b_selected
			&& i_random < i_previousChance)
		{
			attackType = ATTACK_TYPE.KICK;
			b_selected = true;
		}
		
		i_previousChance += i_blitzChance;
		
		if (!b_selected
			&& i_random < i_previousChance)
		{
			attackType = ATTACK_TYPE.BLITZ_KICK;
			b_selected = true;
		}
		
		i_previousChance += i_changeSideChance;
		
		if (!b_selected
			&& i_random < i_previousChance)
		{
			attackType = ATTACK_TYPE.CHANGE_SIDE;
			b_selected = true;
		}
		
		// If the chances add up to less than 100 and the roll is at or above their sum, no test
		// passes and the default PUNCH is returned.
		return attackType;
	}
	#endregion
}
