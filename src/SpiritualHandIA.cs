/*
 * Drives a computer-controlled fighter each frame by turning its position relative to the current
 * target into simulated presses on an IAUserInput and into movement requests. Update runs only for
 * the owning player, clears input, keeps or requests a target, turns to face it, and then tries
 * the action handlers in a fixed priority until one takes the frame. Two attack plans are drawn by
 * weighted roll: PUNCH closes to the target's lane and presses punch on a timer, while CHANGE_SIDE
 * walks through and past the target on an offset lane and then backs away. The flags
 * b_selectAttack, b_changeSide and b_authorizeDodgeTest carry the plan across frames and are
 * re-armed when an action ends.
 */
using System;
using UnityEngine;

public class SpiritualHandIA : Enemy
{
	/// <summary>
	/// f_punchMinDistance is the horizontal gap at which GenericAction starts a punch and
	/// f_punchMaxDistance the gap at which AttackAction drops it; with 1.5 and 2.5 the hand commits
	/// at 1.5 and keeps punching until the gap reaches 2.5.
	/// </summary>
	[Header("Attack")]
	[Header("Spiritual IA Setup")]
	public float f_punchMinDistance;

	public float f_punchMaxDistance;

	/// <summary>
	/// Seconds between punch presses; GenericAction loads it into f_currentTimeToAttack on entering
	/// ATTACK, so the first press comes one full interval after the attack begins.
	/// </summary>
	public float f_timeToAttack;

	/// <summary>
	/// Weights out of 100 read by SelectAttack, which checks the roll against the punch chance and
	/// then against the sum of both chances.
	/// </summary>
	[Header("Attack Perc")]
	[Range(0f, 100f)]
	public int i_punchChance;

	[Range(0f, 100f)]
	public int i_changeSideChance;

	/// <summary>
	/// Current attack plan; replaced only when b_selectAttack is set.
	/// </summary>
	private SpiritualHandIA.ATTACK_TYPE enum_attack;

	/// <summary>
	/// Starts true so the first frame reaching the selection step rolls a plan; set again when a
	/// stay ends, when the hand is disabled, or when a side change finishes.
	/// </summary>
	private bool b_selectAttack = true;

	/// <summary>
	/// Only the owning side writes input. Input is reset before anything else, so each handler adds
	/// only this frame's presses, and both dodge rolls run before StayAction and DodgeAction so a
	/// dodge begun this frame acts at once.
	/// </summary>
	public override void Update()
	{
		base.Update();
		IAUserInput iauserInput = base.GetIAUserInput();
		NormalPlayerController normalPlayerController = null;
		NormalPlayerController currentTarget = base.GetCurrentTarget();
		if (base.GetPlayerController() != null && this.GetPlayerController() is NormalPlayerController)
		{
			normalPlayerController = (NormalPlayerController)this.GetPlayerController();
		}
		if (iauserInput == null || normalPlayerController == null)
		{
			return;
		}
		if (!normalPlayerController.GetPlayerIsOwner())
		{
			return;
		}
		// Clearing here means a PunchPressed set by AttackAction lasts a single frame.
		iauserInput.ResetAll();
		this.v2_directionSelected = Vector2.zero;
		// With no target the plan is dropped and a new target requested; it is first used on the
		// next frame.
		if (currentTarget == null)
		{
			base.SetCurrentAction(Enemy.IA_ACTION.NONE);
			this.f_currentStayTime = 0f;
			this.GetNewTarget();
			return;
		}
		// A target is also requested while idle; if the action is still NONE afterwards, the check
		// further down ends the frame.
		if (base.GetCurrentAction() == Enemy.IA_ACTION.NONE)
		{
			this.GetNewTarget();
		}
		// While captured, dead, stunned or recovering, the hand drops to NONE and re-arms the
		// dodge roll and attack choice, unless it is already peeking.
		if (normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED || normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			if (base.GetCurrentAction() != Enemy.IA_ACTION.PEEKING)
			{
				base.SetCurrentAction(Enemy.IA_ACTION.NONE);
				this.b_authorizeDodgeTest = true;
				this.b_selectAttack = true;
				return;
			}
		}
		if (base.GetCurrentAction() == Enemy.IA_ACTION.NONE)
		{
			return;
		}
		// vector is own ground position minus the target's, so positive x means the hand is right
		// of the target; flag is true when the vertical gap is within v2_alignLaneMargin.y,
		// treated as sharing a lane.
		Vector2 vector = normalPlayerController.GetGroundReference() - currentTarget.GetGroundReference();
		Vector2 vector2 = new Vector2(Mathf.Abs(vector.x), Mathf.Abs(vector.y));
		bool flag = Mathf.Abs(vector.y) <= this.v2_alignLaneMargin.y;
		AABBObject aabbobject = normalPlayerController.GenerateWalkArea();
		if (aabbobject == null)
		{
			return;
		}
		float y = aabbobject.GetLowerLeftPoint().y;
		float y2 = aabbobject.GetUpperRightPoint().y;
		// Turn toward the target only while free to do so: a positive x gap forces orientation
		// false, a negative one true, and a zero gap keeps the current facing.
		if (!normalPlayerController.InAir && !normalPlayerController.InForcedMovimentation && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED)
		{
			if (vector.x > 0f)
			{
				normalPlayerController.ForceOrientation(false);
			}
			else if (vector.x < 0f)
			{
				normalPlayerController.ForceOrientation(true);
			}
		}
		if (this.PeekingAction())
		{
			return;
		}
		// Peeking did not take the frame, so its timer starts over.
		this.f_peekingTime = 0f;
		// A running stay timer holds the hand in STAY; when it runs out the dodge roll and attack
		// choice are re-armed and the hand moves to PEEKING.
		if (this.f_currentStayTime > 0f)
		{
			base.SetCurrentAction(Enemy.IA_ACTION.STAY);
			this.f_currentStayTime -= Time.deltaTime;
			if (this.f_currentStayTime <= 0f)
			{
				this.b_authorizeDodgeTest = true;
				this.b_selectAttack = true;
				this.f_currentStayTime = 0f;
				base.SetCurrentAction(Enemy.IA_ACTION.PEEKING);
			}
		}
		if (this.f_currentStayTime <= 0f && base.GetCurrentAction() == Enemy.IA_ACTION.STAY)
		{
			base.SetCurrentAction(Enemy.IA_ACTION.PEEKING);
		}
		// On taking damage with no dodge running, any stay is cancelled and one dodge roll against
		// i_dodgePercentage is made per armed window; the flag is cleared before rolling so a
		// failed roll is not retried every frame.
		if (normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE && this.f_currentDodgeTime == 0f)
		{
			this.f_currentStayTime = 0f;
			if (this.b_authorizeDodgeTest)
			{
				this.b_authorizeDodgeTest = false;
				if (base.RandomTest(this.i_dodgePercentage))
				{
					base.SetCurrentAction(Enemy.IA_ACTION.DODGE);
					this.f_currentDodgeTime = this.f_maxDodgeTime;
					this.b_upDirectionInDodge = base.RandomTest(50);
					this.f_currentTimeToChangeDodgeDirection = this.f_timeToChangeDodgeDirection;
				}
			}
		}
		// Second dodge trigger: the target is mid-attack, in the same lane, within
		// f_checkDodgeMinDistance horizontally, and the two orientations differ; running stops
		// before switching to DODGE.
		if (currentTarget.AttackInAction && flag && base.GetCurrentAction() != Enemy.IA_ACTION.DODGE && vector2.x <= this.f_checkDodgeMinDistance && ((currentTarget.OrientationIsRight && !normalPlayerController.OrientationIsRight) || (!currentTarget.OrientationIsRight && normalPlayerController.OrientationIsRight)))
		{
			this.f_currentStayTime = 0f;
			if (this.b_authorizeDodgeTest)
			{
				this.b_authorizeDodgeTest = false;
				if (base.RandomTest(this.i_dodgePercentage))
				{
					normalPlayerController.StopRun();
					base.SetCurrentAction(Enemy.IA_ACTION.DODGE);
					this.f_currentDodgeTime = this.f_maxDodgeTime;
					this.b_upDirectionInDodge = base.RandomTest(50);
					this.f_currentTimeToChangeDodgeDirection = this.f_timeToChangeDodgeDirection;
				}
			}
		}
		// While dodge time remains, DODGE overrides whatever the steps above chose and keeps the
		// roll disarmed.
		if (this.f_currentDodgeTime > 0f)
		{
			base.SetCurrentAction(Enemy.IA_ACTION.DODGE);
			this.b_authorizeDodgeTest = false;
		}
		if (this.b_selectAttack)
		{
			this.enum_attack = this.SelectAttack();
			this.b_selectAttack = false;
		}
		// flag2 is true when the target is right of or level with the hand; a change from last
		// frame means the hand has crossed the target.
		bool flag2;
		if (vector.x > 0f)
		{
			flag2 = false;
		}
		else
		{
			flag2 = true;
		}
		// Crossing the target during a CHANGE_SIDE pass ends the pass and starts the
		// f_limitTimeToStopChangeSide timer for the back-off phase in AttackAction.
		if (flag2 != this.b_enemyInRightSideInLastFrame && this.enum_attack == SpiritualHandIA.ATTACK_TYPE.CHANGE_SIDE && this.b_changeSide)
		{
			this.b_changeSide = false;
			this.f_currentLimitTimeToStopChangeSide = this.f_limitTimeToStopChangeSide;
		}
		this.b_enemyInRightSideInLastFrame = flag2;
		if (currentTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && currentTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			this.b_selectVerticalDirectionInWalkBackAction = true;
		}
		// Each handler returns true when it took the frame; only the attack and generic handlers
		// are followed by MakeMove.
		if (this.StayAction())
		{
			return;
		}
		if (this.DodgeAction())
		{
			return;
		}
		if (this.TargetStunAction())
		{
			return;
		}
		if (this.TargetDeadAction())
		{
			return;
		}
		if (this.AttackAction())
		{
			this.MakeMove();
			return;
		}
		if (this.GenericAction())
		{
			this.MakeMove();
		}
	}

	/// <summary>
	/// At the end of each animation clip the face-the-target rule is applied again, under the same
	/// state conditions Update uses.
	/// </summary>
	protected override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		IAUserInput iauserInput = base.GetIAUserInput();
		NormalPlayerController normalPlayerController = null;
		NormalPlayerController currentTarget = base.GetCurrentTarget();
		if (currentTarget == null)
		{
			return;
		}
		if (base.GetPlayerController() != null && this.GetPlayerController() is NormalPlayerController)
		{
			normalPlayerController = (NormalPlayerController)this.GetPlayerController();
		}
		if (iauserInput == null || normalPlayerController == null)
		{
			return;
		}
		Vector2 vector = normalPlayerController.GetGroundReference() - currentTarget.GetGroundReference();
		if (!normalPlayerController.InAir && !normalPlayerController.InForcedMovimentation && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB && normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED)
		{
			if (vector.x > 0f)
			{
				normalPlayerController.ForceOrientation(false);
			}
			else if (vector.x < 0f)
			{
				normalPlayerController.ForceOrientation(true);
			}
		}
	}

	/// <summary>
	/// Acts only in ATTACK and returns true once past its null and walk-area checks, so
	/// GenericAction is skipped that frame even when the attack is abandoned to HUNT.
	/// </summary>
	protected override bool AttackAction()
	{
		if (base.GetCurrentAction() != Enemy.IA_ACTION.ATTACK)
		{
			return false;
		}
		IAUserInput iauserInput = base.GetIAUserInput();
		NormalPlayerController normalPlayerController = null;
		NormalPlayerController currentTarget = base.GetCurrentTarget();
		if (this.GetCurrentTarget() == null)
		{
			return false;
		}
		if (base.GetPlayerController() != null && this.GetPlayerController() is NormalPlayerController)
		{
			normalPlayerController = (NormalPlayerController)this.GetPlayerController();
		}
		if (iauserInput == null || normalPlayerController == null)
		{
			return false;
		}
		Vector2 vector = normalPlayerController.GetGroundReference() - currentTarget.GetGroundReference();
		Vector2 vector2 = new Vector2(Mathf.Abs(vector.x), Mathf.Abs(vector.y));
		bool flag = Mathf.Abs(vector.y) <= this.v2_alignLaneMargin.y;
		AABBObject aabbobject = normalPlayerController.GenerateWalkArea();
		if (aabbobject == null)
		{
			return false;
		}
		float y = aabbobject.GetLowerLeftPoint().y;
		float y2 = aabbobject.GetUpperRightPoint().y;
		normalPlayerController.InWalkBack = false;
		// Leaving the lane or reaching f_punchMaxDistance returns to HUNT with the timer cleared;
		// otherwise a punch is pressed each time the countdown reaches zero, e.g. about every 0.5
		// seconds with f_timeToAttack 0.5.
		if (this.enum_attack == SpiritualHandIA.ATTACK_TYPE.PUNCH)
		{
			if (vector2.x >= this.f_punchMaxDistance || !flag)
			{
				base.SetCurrentAction(Enemy.IA_ACTION.HUNT);
				this.f_currentTimeToAttack = 0f;
			}
			else
			{
				this.f_currentTimeToAttack -= Time.deltaTime;
				if (this.f_currentTimeToAttack <= 0f)
				{
					iauserInput.PunchPressed = true;
					this.f_currentTimeToAttack = this.f_timeToAttack;
				}
			}
		}
		else if (this.b_changeSide)
		{
			// Passing phase: b_upDirectionInDodge picks up or down until the vertical offset
			// reaches f_changeSideLane, bounded by the walk area's top (y2) and bottom (y), while
			// moving toward and through the target horizontally.
			if (this.b_upDirectionInDodge && vector.y < this.f_changeSideLane && normalPlayerController.GetGroundReference().y < y2)
			{
				this.SetUp();
			}
			else if (!this.b_upDirectionInDodge && Mathf.Abs(vector.y) < this.f_changeSideLane && normalPlayerController.GetGroundReference().y > y)
			{
				this.SetDown();
			}
			if (vector.x > 0f)
			{
				this.SetLeft();
			}
			else
			{
				this.SetRight();
			}
		}
		else
		{
			// Back-off phase after crossing: move away from the target, and once beyond
			// f_distanceAfterChangeSide step back toward its lane inside the walk area.
			if (vector.x > 0f)
			{
				this.SetRight();
			}
			else
			{
				this.SetLeft();
			}
			if (Mathf.Abs(vector.x) > this.f_distanceAfterChangeSide && !flag)
			{
				if (vector.y < 0f && normalPlayerController.GetGroundReference().y < y2)
				{
					this.SetUp();
				}
				else if (vector.y > 0f && normalPlayerController.GetGroundReference().y > y)
				{
					this.SetDown();
				}
			}
			// The back-off ends when the gap exceeds f_finalDistanceAfterChangeSide or the limit
			// timer runs out; a new plan is then rolled and the hand returns to HUNT.
			this.f_currentLimitTimeToStopChangeSide -= Time.deltaTime;
			if (Mathf.Abs(vector.x) > this.f_finalDistanceAfterChangeSide || this.f_currentLimitTimeToStopChangeSide <= 0f)
			{
				this.f_currentLimitTimeToStopChangeSide = 0f;
				this.b_selectAttack = true;
				base.SetCurrentAction(Enemy.IA_ACTION.HUNT);
			}
		}
		return true;
	}

	/// <summary>
	/// Approach step for any frame AttackAction declines: move vertically toward the target's lane
	/// when outside it and horizontally when the gap exceeds v2_alignLaneMargin.x, then check
	/// whether the current plan may start. Returns true once past its null and walk-area checks.
	/// </summary>
	protected override bool GenericAction()
	{
		IAUserInput iauserInput = base.GetIAUserInput();
		NormalPlayerController normalPlayerController = null;
		NormalPlayerController currentTarget = base.GetCurrentTarget();
		if (this.GetCurrentTarget() == null)
		{
			return false;
		}
		if (base.GetPlayerController() != null && this.GetPlayerController() is NormalPlayerController)
		{
			normalPlayerController = (NormalPlayerController)this.GetPlayerController();
		}
		if (iauserInput == null || normalPlayerController == null)
		{
			return false;
		}
		Vector2 vector = normalPlayerController.GetGroundReference() - currentTarget.GetGroundReference();
		Vector2 vector2 = new Vector2(Mathf.Abs(vector.x), Mathf.Abs(vector.y));
		bool flag = Mathf.Abs(vector.y) <= this.v2_alignLaneMargin.y;
		AABBObject aabbobject = normalPlayerController.GenerateWalkArea();
		if (aabbobject == null)
		{
			return false;
		}
		float y = aabbobject.GetLowerLeftPoint().y;
		float y2 = aabbobject.GetUpperRightPoint().y;
		normalPlayerController.InWalkBack = false;
		if (!flag)
		{
			if (vector.y < 0f)
			{
				this.SetUp();
			}
			else if (vector.y > 0f)
			{
				this.SetDown();
			}
		}
		if (Mathf.Abs(vector.x) > this.v2_alignLaneMargin.x)
		{
			if (vector.x > 0f)
			{
				this.SetLeft();
			}
			else
			{
				this.SetRight();
			}
		}
		// A punch starts only in lane and within f_punchMinDistance; a side change starts within
		// f_startChangeSideDistance regardless of lane, rolling the pass direction and setting
		// b_changeSide for AttackAction.
		switch (this.enum_attack)
		{
		case SpiritualHandIA.ATTACK_TYPE.PUNCH:
			if (vector2.x <= this.f_punchMinDistance && flag)
			{
				base.SetCurrentAction(Enemy.IA_ACTION.ATTACK);
				this.f_currentTimeToAttack = this.f_timeToAttack;
			}
			break;
		case SpiritualHandIA.ATTACK_TYPE.CHANGE_SIDE:
			if (vector2.x <= this.f_startChangeSideDistance)
			{
				this.b_upDirectionInDodge = base.RandomTest(50);
				base.SetCurrentAction(Enemy.IA_ACTION.ATTACK);
				this.b_changeSide = true;
			}
			break;
		}
		return true;
	}

	/// <summary>
	/// Random.Range(0, 100) on ints gives 0 to 99. With i_punchChance 60 and i_changeSideChance 30,
	/// rolls 0–59 give PUNCH, 60–89 CHANGE_SIDE, and 90–99 keep the PUNCH default; when the chances
	/// sum to 100 or more, CHANGE_SIDE takes every roll at or above the punch chance.
	/// </summary>
	private SpiritualHandIA.ATTACK_TYPE SelectAttack()
	{
		SpiritualHandIA.ATTACK_TYPE result = SpiritualHandIA.ATTACK_TYPE.PUNCH;
		int num = UnityEngine.Random.Range(0, 100);
		int num2 = this.i_punchChance;
		bool flag = false;
		if (num < num2)
		{
			result = SpiritualHandIA.ATTACK_TYPE.PUNCH;
			flag = true;
		}
		num2 += this.i_changeSideChance;
		if (!flag && num < num2)
		{
			result = SpiritualHandIA.ATTACK_TYPE.CHANGE_SIDE;
			flag = true;
		}
		return result;
	}

	public enum ATTACK_TYPE
	{
		PUNCH,
		CHANGE_SIDE
	}
}
