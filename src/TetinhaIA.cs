/*
 * An AI opponent that, each frame, reads its own controller and current target, clears its
 * simulated input, and chooses one movement or attack for that frame. Update handles finding a
 * target, idling in disabled states, the stay, peek and dodge timers, attack selection and side
 * tracking. It then tries StayAction, DodgeAction, TargetStunAction, TargetDeadAction,
 * AttackAction and GenericAction in that order, stopping at the first that returns true.
 * GenericAction approaches the target and switches to ATTACK once the chosen attack's trigger is
 * met; AttackAction then runs that attack until it hands control back to HUNT. The chosen attack
 * lives in enum_attack across frames and is re-rolled through SelectAttack whenever b_selectAttack
 * is set.
 */
using UnityEngine;

public class TetinhaIA : Enemy {

	[Header("Punch Attack")]
	[Header("Tetinha IA Setup")]
	public float f_punchMinDistance = 0f;
	public float f_punchMaxDistance = 0f;
	/// <summary>
	/// Reloaded into f_currentTimeToAttack on entering a punch attack and after each press. For
	/// example, 0.5 gives about two presses a second while in range.
	/// </summary>
	public float f_timeToPunchAttack = 0f;

	[Header("Grab Attack")]
	public float f_timeToGrabAttack = 0f;

	[Header("Blitz Attack")]
	public float f_startBlitzDistance = 0f;
	public float f_blitzRunDistance = 0f;
	public float f_blitzAttackDistance = 0f;

	[Header("Attack Perc")]
	[Range(0,100)]
	public int i_punchChance = 0;

	[Range(0,100)]
	public int i_grabChance = 0;

	[Range(0,100)]
	public int i_blitzChance = 0;

	[Range(0,100)]
	public int i_changeSideChance = 0;

	public enum ATTACK_TYPE {
		PUNCH,
		GRAB,
		BLITZ_PUNCH,
		CHANGE_SIDE
	}

	/// <summary>
	/// When true, the next Update rolls a new enum_attack and clears this flag. It is set again
	/// after stuns, after stays end, after a blitz punch and when a side change finishes.
	/// </summary>
	private bool b_selectAttack = true;
	/// <summary>
	/// The current attack plan. It persists across frames and is read by both GenericAction and
	/// AttackAction.
	/// </summary>
	private ATTACK_TYPE enum_attack;

	private bool b_rightOrientation = false;
	/// <summary>
	/// False during the blitz back-away phase and true during the approach phase.
	/// </summary>
	private bool b_blitzAvance = false;

	public override void Update () {
		base.Update ();

		IAUserInput iaInput = GetIAUserInput();
		NormalPlayerController myPlayer = null;
		NormalPlayerController targetPlayer = GetCurrentTarget ();

		if (GetPlayerController () != null && GetPlayerController () is NormalPlayerController) {
			myPlayer = (NormalPlayerController)GetPlayerController ();
		}

		if (iaInput == null || myPlayer == null) {
			return;
		}

		// Input is written only for a controller this instance owns; otherwise the AI does nothing
		// this frame.
		if (!myPlayer.GetPlayerIsOwner ()) {
			return;
		}

		// Input and direction are cleared every frame, so a press or direction lasts only for the
		// frame in which the actions below set it.
		iaInput.ResetAll ();
		v2_directionSelected = Vector2.zero;

		// Without a target the AI resets to NONE, clears any stay and searches again, skipping the
		// rest of the frame.
		if (targetPlayer == null) {
			this.SetCurrentAction (IA_ACTION.NONE);
			this.f_currentStayTime = 0;
			GetNewTarget ();
			return;
		}

		if (this.GetCurrentAction () == IA_ACTION.NONE) {
			GetNewTarget ();
		}

		if (myPlayer.GetPlayerState () == NormalPlayerController.PLAYER_STATE.STUN || myPlayer.GetPlayerState () == NormalPlayerController.PLAYER_STATE.DEAD_TIME) {
			myPlayer.ForceShakeGround (true);
		}

		// While captured, stunned, recovering or in dead time the AI idles. It arms a fresh dodge
		// roll and attack selection for when it is free again.
		if (myPlayer.GetPlayerState () == NormalPlayerController.PLAYER_STATE.CAPTURED
			|| myPlayer.GetPlayerState () == NormalPlayerController.PLAYER_STATE.DEAD_TIME
			|| myPlayer.GetPlayerState () == NormalPlayerController.PLAYER_STATE.STUN
			|| myPlayer.GetPlayerState () == NormalPlayerController.PLAYER_STATE.RECOVERY) {
			this.SetCurrentAction (IA_ACTION.NONE);
			this.b_authorizeDodgeTest = true;
			this.b_selectAttack = true;
			return;
		}

		if (this.GetCurrentAction () == IA_ACTION.NONE) {
			return;
		}

		// The gap is self minus target, so positive x means the target is to the left. For
		// example, self at x=5 and target at x=2 give 3: the AI faces left and moves left to
		// approach.
		Vector2 v2_distance = myPlayer.GetGroundReference () - targetPlayer.GetGroundReference ();
		Vector2 v2_distanceWithAbs = new Vector2 (Mathf.Abs (v2_distance.x), Mathf.Abs (v2_distance.y));
		bool b_alignedWithPlayerY = (Mathf.Abs (v2_distance.y) <= v2_alignLaneMargin.y) ? true : false;

		AABBObject walkArea = myPlayer.GenerateWalkArea ();
		if (walkArea == null) {
			return;
		}
		float f_floorYDown = walkArea.GetLowerLeftPoint ().y;
		float f_floorYUp = walkArea.GetUpperRightPoint ().y;

		// The AI turns to face the target only when it is grounded, not force-moved and in none of
		// the listed locked states.
		if( !myPlayer.InAir && !myPlayer.InForcedMovimentation && myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME
			&& myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE
			&& myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN
			&& myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY
			&& myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK
			&& myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB
			&& myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED )
		{

			if (v2_distance.x > 0) {
				myPlayer.ForceOrientation (false);
			} else if (v2_distance.x < 0) {
				myPlayer.ForceOrientation (true);
			}
		}

		// While holding someone, a captured NormalPlayerController becomes the target and the plan
		// becomes GRAB. Otherwise a running blitz is cancelled into the move-away phase of
		// CHANGE_SIDE, using the after-attack time limit.
		if( myPlayer.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB && myPlayer.GetPlayerCapturedByMe() != null ) {
			if (myPlayer.GetPlayerCapturedByMe () is NormalPlayerController) {
				this.enum_attack = ATTACK_TYPE.GRAB;
				this.SetTarget((NormalPlayerController)myPlayer.GetPlayerCapturedByMe ());
			} else if (this.enum_attack == ATTACK_TYPE.BLITZ_PUNCH) {
				myPlayer.StopRun ();
				this.enum_attack = ATTACK_TYPE.CHANGE_SIDE;
				this.b_changeSide = false;
				this.f_currentLimitTimeToStopChangeSide = this.f_limitTimeToStopChangeSideAfterAttack;
			}
		}

		#region behav_stay
		// A true PeekingAction ends the frame; otherwise the peeking timer restarts from zero.
		if (PeekingAction()) {
			return;
		} else {
			this.f_peekingTime = 0;
		}
		// A pending stay forces STAY and counts down. When it expires, dodge and attack selection
		// are re-armed and the AI moves to PEEKING.
		if (f_currentStayTime > 0) {
			SetCurrentAction (IA_ACTION.STAY);
			f_currentStayTime -= Time.deltaTime;
			if (f_currentStayTime <= 0) {
				this.b_authorizeDodgeTest = true;
				this.b_selectAttack = true;

				this.f_currentStayTime = 0;
				SetCurrentAction (IA_ACTION.PEEKING);

			}
		}	

		// Covers a STAY action whose timer was already zero before this frame.
		if (f_currentStayTime <= 0 && GetCurrentAction () == IA_ACTION.STAY) {
			SetCurrentAction (IA_ACTION.PEEKING);
		}

		// Taking damage with no dodge running allows one dodge roll. b_authorizeDodgeTest stays
		// false until re-armed, so continued hits do not roll again every frame.
		if (myPlayer.GetPlayerState () == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE && f_currentDodgeTime == 0) {
			f_currentStayTime = 0;
			if (this.b_authorizeDodgeTest) {
				this.b_authorizeDodgeTest = false;
				if (RandomTest (i_dodgePercentage)) {
					this.SetCurrentAction (IA_ACTION.DODGE);
					this.f_currentDodgeTime = f_maxDodgeTime;
					this.b_upDirectionInDodge = RandomTest (50);
					this.f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
				}
			}
		}

		// A roll is also made when the target is attacking in the same lane, close horizontally,
		// and the two face opposite directions.
		if (targetPlayer.AttackInAction && b_alignedWithPlayerY && GetCurrentAction() != IA_ACTION.DODGE && v2_distanceWithAbs.x <= f_checkDodgeMinDistance ) {
			if (targetPlayer.OrientationIsRight && !myPlayer.OrientationIsRight || !targetPlayer.OrientationIsRight && myPlayer.OrientationIsRight ) {
				f_currentStayTime = 0;
				if (this.b_authorizeDodgeTest) {
					this.b_authorizeDodgeTest = false;
					if (RandomTest (i_dodgePercentage)) {
						myPlayer.StopRun ();
						this.SetCurrentAction (IA_ACTION.DODGE);
						this.f_currentDodgeTime = f_maxDodgeTime;
						this.b_upDirectionInDodge = RandomTest (50);
						this.f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
					}
				}	
			}
		}

		// An active dodge timer keeps the action at DODGE and blocks new dodge rolls.
		if (f_currentDodgeTime > 0) {
			SetCurrentAction (IA_ACTION.DODGE);
			this.b_authorizeDodgeTest = false;
		}

		#endregion
		if (b_selectAttack) {
			enum_attack = SelectAttack ();
			b_selectAttack = false;
		}

		// True when the target is at or to the right of this AI, meaning v2_distance.x is zero or
		// negative.
		bool b_inRightSide = false;
		if (v2_distance.x > 0) {
			b_inRightSide = false;
		} else {
			b_inRightSide = true;
		}

		// A flip of sides means a side-change crossing has completed, which starts its move-away
		// phase with a time limit. For a blitz, the flip stops the run and rolls a new attack
		// directly.
		if (b_inRightSide != this.b_enemyInRightSideInLastFrame) {
			if (enum_attack == ATTACK_TYPE.CHANGE_SIDE && b_changeSide) {
				b_changeSide = false;
				f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSide;
			} else if (enum_attack == ATTACK_TYPE.BLITZ_PUNCH) {
				myPlayer.StopRun ();
				b_blitzAvance = false;
				enum_attack = this.SelectAttack ();
			}
		}

		this.b_enemyInRightSideInLastFrame = b_inRightSide;

		// Re-armed every frame unless the target is stunned or recovering.
		if(targetPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN
			&& targetPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			b_selectVerticalDirectionInWalkBackAction = true;
		}

		// Priority chain: the first action that claims the frame ends Update. Only the last two
		// are followed by MakeMove.
		if (StayAction ()) {
			return;
		}

		if (DodgeAction ()) {
			return;
		}

		if (TargetStunAction ()) {
			return;
		}

		if (TargetDeadAction ()) {
			return;
		}

		if (AttackAction ()) {
			this.MakeMove ();
			return;
		}

		if (GenericAction ()) {
			this.MakeMove ();
			return;
		}
	}

	/// <summary>
	/// Reapplies facing toward the target whenever an animation finishes, under the same
	/// free-to-turn conditions Update uses.
	/// </summary>
	protected override void AnimationCompleted (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		IAUserInput iaInput = GetIAUserInput();
		NormalPlayerController myPlayer = null;
		NormalPlayerController targetPlayer = GetCurrentTarget ();

		if (targetPlayer == null) {
			return;
		}

		if (GetPlayerController () != null && GetPlayerController () is NormalPlayerController) {
			myPlayer = (NormalPlayerController)GetPlayerController ();
		}

		if (iaInput == null || myPlayer == null) {
			return;
		}

		Vector2 v2_distance = myPlayer.GetGroundReference () - targetPlayer.GetGroundReference ();

		if( !myPlayer.InAir && !myPlayer.InForcedMovimentation && myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME
			&& myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE
			&& myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN
			&& myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY
			&& myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK
			&& myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB
			&& myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED )
		{

			if (v2_distance.x > 0) {
				myPlayer.ForceOrientation (false);
			} else if (v2_distance.x < 0) {
				myPlayer.ForceOrientation (true);
			}
		}
	}

	/// <summary>
	/// Runs only in the ATTACK action. It returns true whenever it reaches the switch, even if it
	/// hands back to HUNT, so Update still calls MakeMove that frame.
	/// </summary>
	protected override bool AttackAction() {
		if (GetCurrentAction () != IA_ACTION.ATTACK) {
			return false;
		}

		IAUserInput iaInput = GetIAUserInput();
		NormalPlayerController myPlayer = null;
		NormalPlayerController targetPlayer = GetCurrentTarget ();

		if (GetCurrentTarget () == null) {
			return false;
		}

		if (GetPlayerController () != null && GetPlayerController () is NormalPlayerController) {
			myPlayer = (NormalPlayerController)GetPlayerController ();
		}

		if (iaInput == null || myPlayer == null) {
			return false;
		}

		Vector2 v2_distance = myPlayer.GetGroundReference () - targetPlayer.GetGroundReference ();
		Vector2 v2_distanceWithAbs = new Vector2 (Mathf.Abs (v2_distance.x), Mathf.Abs (v2_distance.y));
		bool b_alignedWithPlayerY = (Mathf.Abs (v2_distance.y) <= v2_alignLaneMargin.y) ? true : false;

		AABBObject walkArea = myPlayer.GenerateWalkArea ();
		if (walkArea == null) {
			return false;
		}
		float f_floorYDown = walkArea.GetLowerLeftPoint ().y;
		float f_floorYUp = walkArea.GetUpperRightPoint ().y;

		// Holding someone overrides any other plan: the blitz phase resets, running stops and the
		// plan becomes GRAB.
		if( myPlayer.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB && enum_attack != ATTACK_TYPE.GRAB) {
			this.b_blitzAvance = false;
			myPlayer.StopRun ();
			this.enum_attack = ATTACK_TYPE.GRAB;
		}

		// Cleared every frame; only the blitz back-away phase sets it again.
		myPlayer.InWalkBack = false;

		switch(this.enum_attack) {
		case ATTACK_TYPE.PUNCH:
			// The punch gives up when the target is too far or off-lane. Otherwise a countdown
			// presses punch each time it runs out.
			if(v2_distanceWithAbs.x >= f_punchMaxDistance || !b_alignedWithPlayerY){
				SetCurrentAction(IA_ACTION.HUNT);
				f_currentTimeToAttack = 0;
			} else {
				f_currentTimeToAttack -= Time.deltaTime;

				if(f_currentTimeToAttack <= 0) {
					iaInput.PunchPressed = true;
					f_currentTimeToAttack = f_timeToPunchAttack;
				}
			}				
			break;
		case ATTACK_TYPE.GRAB:
			// Keeps pressing punch on the grab timer while a capture lasts, and returns to HUNT
			// once the hold ends.
			if( myPlayer.GetPlayerCapturedByMe() == null || myPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB ) {
				SetCurrentAction(IA_ACTION.HUNT);
				f_currentTimeToAttack = 0;
			} else {
				f_currentTimeToAttack -= Time.deltaTime;

				if(f_currentTimeToAttack <= 0) {
					iaInput.PunchPressed = true;
					f_currentTimeToAttack = f_timeToGrabAttack;
				}
			}				
			break;

		case ATTACK_TYPE.BLITZ_PUNCH:

			// Vertical alignment is kept inside the walk area's floor bounds, so the AI never
			// steps past the top or bottom edge.
			if( !b_alignedWithPlayerY ) {
				if (v2_distance.y < 0) {
					if (myPlayer.GetGroundReference ().y < f_floorYUp) {
						SetUp ();
					}
				} else if (v2_distance.y > 0) {
					if (myPlayer.GetGroundReference ().y > f_floorYDown) {
						SetDown ();
					}
				}
			}

			// Back-away phase: the AI moves away from the target, with positive x stepping right,
			// and switches to approach once the gap reaches f_startBlitzDistance.
			if( !this.b_blitzAvance ) {
				myPlayer.InWalkBack = true;
				if( v2_distance.x > 0 ) {
					SetRight ();
				}
				else {
					SetLeft ();
				}

				if(v2_distanceWithAbs.x >= f_startBlitzDistance) {
					this.b_blitzAvance = true;
				}

			}
			else {
				if( v2_distance.x > 0 ) {
					SetLeft ();
				} else {
					SetRight ();
				}

				// Approach phase: it starts running inside f_blitzRunDistance. While running, once
				// in range and aligned it punches, requests a new attack and resets to back-away
				// for any future blitz.
				if( !myPlayer.InRun ) {
					if(v2_distanceWithAbs.x <= f_blitzRunDistance) {
						myPlayer.ForceRun();
					}
				} else {
					if(v2_distanceWithAbs.x <= f_blitzAttackDistance && b_alignedWithPlayerY) {
						iaInput.PunchPressed = true;
						b_selectAttack = true;
						b_blitzAvance = false;
					}
				}

			}

			break;
		case ATTACK_TYPE.CHANGE_SIDE:
			// Crossing phase: the vertical direction drawn in GenericAction sets the step while
			// the vertical gap is under f_changeSideLane, and the AI heads toward the target to
			// pass it. Update ends this phase when the sides flip.
			if( b_changeSide ) {
				myPlayer.StopRun ();
				if (this.b_upDirectionInDodge && v2_distance.y < f_changeSideLane ) {
					if (myPlayer.GetGroundReference ().y < f_floorYUp) {
						SetUp ();
					}
				} else if( !b_upDirectionInDodge && Mathf.Abs(v2_distance.y) < f_changeSideLane ) {
					if (myPlayer.GetGroundReference ().y > f_floorYDown) {
						SetDown ();
					}
				}

				if (v2_distance.x > 0) {
					SetLeft ();
				} else {
					SetRight ();
				}
			} else {
				// Move-away phase: the AI backs off and realigns vertically once past
				// f_distanceAfterChangeSide. It finishes, re-rolling and hunting, when past
				// f_finalDistanceAfterChangeSide or out of time.
				if (v2_distance.x > 0) {
					SetRight ();
				} else {
					SetLeft ();
				}

				if (Mathf.Abs (v2_distance.x) > f_distanceAfterChangeSide && !b_alignedWithPlayerY) {
					if (v2_distance.y < 0) {
						if (myPlayer.GetGroundReference ().y < f_floorYUp) {
							SetUp ();
						}
					} else if (v2_distance.y > 0) {
						if (myPlayer.GetGroundReference ().y > f_floorYDown) {
							SetDown ();
						}
					}
				}

				this.f_currentLimitTimeToStopChangeSide -= Time.deltaTime;

				if (Mathf.Abs(v2_distance.x) > this.f_finalDistanceAfterChangeSide || this.f_currentLimitTimeToStopChangeSide <= 0) {
					this.f_currentLimitTimeToStopChangeSide = 0;
					b_selectAttack = true;
					this.SetCurrentAction (IA_ACTION.HUNT);
				}
			}
			break;
		}
		return true;
	}

	/// <summary>
	/// Closes in on the target and triggers the chosen attack. It returns true whenever a target,
	/// controller and walk area exist, so it is the last option in the chain.
	/// </summary>
	protected override bool GenericAction() {

		IAUserInput iaInput = GetIAUserInput();
		NormalPlayerController myPlayer = null;
		NormalPlayerController targetPlayer = GetCurrentTarget ();

		if (GetCurrentTarget () == null) {
			return false;
		}

		if (GetPlayerController () != null && GetPlayerController () is NormalPlayerController) {
			myPlayer = (NormalPlayerController)GetPlayerController ();
		}

		if (iaInput == null || myPlayer == null) {
			return false;
		}

		Vector2 v2_distance = myPlayer.GetGroundReference () - targetPlayer.GetGroundReference ();
		Vector2 v2_distanceWithAbs = new Vector2 (Mathf.Abs (v2_distance.x), Mathf.Abs (v2_distance.y));
		bool b_alignedWithPlayerY = (Mathf.Abs (v2_distance.y) <= v2_alignLaneMargin.y) ? true : false;

		AABBObject walkArea = myPlayer.GenerateWalkArea ();
		if (walkArea == null) {
			return false;
		}
		float f_floorYDown = walkArea.GetLowerLeftPoint ().y;
		float f_floorYUp = walkArea.GetUpperRightPoint ().y;

		myPlayer.InWalkBack = false;

		#region go_to_player

		if (!b_alignedWithPlayerY) {
			if (v2_distance.y < 0) {
				if (myPlayer.GetGroundReference ().y < f_floorYUp) {
					SetUp ();
				}
			} else if (v2_distance.y > 0) {
				if (myPlayer.GetGroundReference ().y > f_floorYDown) {
					SetDown ();
				}
			}
		}

		// Horizontal steps stop inside the lane margin, except that GRAB keeps moving until within
		// f_grabDistance.
		if (Mathf.Abs (v2_distance.x) > v2_alignLaneMargin.x || (enum_attack == ATTACK_TYPE.GRAB && Mathf.Abs(v2_distance.x) > f_grabDistance)) {
			if (v2_distance.x > 0) {
				SetLeft ();
			} else {
				SetRight ();
			}
		}

		#endregion

		switch (enum_attack) {
			case ATTACK_TYPE.PUNCH:
				if (v2_distanceWithAbs.x <= f_punchMinDistance && b_alignedWithPlayerY) {
					SetCurrentAction (IA_ACTION.ATTACK);
					f_currentTimeToAttack = f_timeToPunchAttack;
				}
				break;

			case ATTACK_TYPE.GRAB:
				if (myPlayer.GetPlayerState () == NormalPlayerController.PLAYER_STATE.GRAB) {
					SetCurrentAction (IA_ACTION.ATTACK);
					f_currentTimeToAttack = f_timeToGrabAttack;
				}
				break;

			case ATTACK_TYPE.BLITZ_PUNCH:
				// Blitz needs no range check; it enters ATTACK at once in its back-away phase.
				SetCurrentAction (IA_ACTION.ATTACK);
				b_blitzAvance = false;
				break;

			case ATTACK_TYPE.CHANGE_SIDE:
				// The side change starts within f_startChangeSideDistance and picks up or down
				// with even odds.
				if ( v2_distanceWithAbs.x <= f_startChangeSideDistance) {
					b_upDirectionInDodge = RandomTest (50);
					SetCurrentAction (IA_ACTION.ATTACK);
					b_changeSide = true;
				}
				break;
		}

		return true;
	}
		
	#region auxiliary
	/// <summary>
	/// Builds running totals of the chances and returns the first band containing the roll. For
	/// example, 40/20/30/10 maps rolls 0–39 to PUNCH, 40–59 to GRAB, 60–89 to BLITZ_PUNCH and 90–99
	/// to CHANGE_SIDE.
	/// </summary>
	private ATTACK_TYPE SelectAttack() {
		ATTACK_TYPE selected = ATTACK_TYPE.PUNCH;
		int i_random = UnityEngine.Random.Range (0, 100);

		int i_previous_range = i_punchChance;

		bool b_alreadySelect = false;

		if (i_random < i_previous_range) {
			selected = ATTACK_TYPE.PUNCH;
			b_alreadySelect = true;
		}

		i_previous_range += i_grabChance;

		if (!b_alreadySelect && i_random < i_previous_range) {
			selected = ATTACK_TYPE.GRAB;
			b_alreadySelect = true;
		}

		i_previous_range += i_blitzChance;

		if (!b_alreadySelect && i_random < i_previous_range) {
			selected = ATTACK_TYPE.BLITZ_PUNCH;
			b_alreadySelect = true;
		}

		i_previous_range += i_changeSideChance;

		if (!b_alreadySelect && i_random < i_previous_range) {
			selected = ATTACK_TYPE.CHANGE_SIDE;
			b_alreadySelect = true;
		}

		return selected;
	}
	#endregion
}
