/*
 * Controls an AI fighter by converting, every frame, the offset to its current target into
 * simulated button presses on an IAUserInput and into movement requests. Update works only for the
 * owning player: it resets input, keeps or requests a target, orients toward it, arms dodges, and
 * then hands the frame to the first action handler that accepts it. SelectAttack rolls between a
 * timed punch from the target's lane and a side change that passes the target on a shifted lane
 * before retreating. State such as b_selectAttack, b_changeSide and the countdown timers persists
 * between frames and is reset when an action finishes.
 */
using System;
using UnityEngine;

public class SujinhoIA : Enemy
{
	/// <summary>
	/// GenericAction switches to a punch at f_punchMinDistance and AttackAction abandons it at
	/// f_punchMaxDistance; with 2 and 3 the fighter starts punching at a gap of 2 and keeps going
	/// until the gap reaches 3.
	/// </summary>
	[Header("Attack")]
	[Header("Sujinho IA Setup")]
	public float f_punchMinDistance;

	public float f_punchMaxDistance;

	/// <summary>
	/// Interval in seconds between punch presses; entering ATTACK loads it into
	/// f_currentTimeToAttack, so the first press waits a full interval.
	/// </summary>
	public float f_timeToAttack;

	/// <summary>
	/// Out-of-100 weights for SelectAttack: the roll is tested against the punch chance, then
	/// against the punch and change-side chances added together.
	/// </summary>
	[Header("Attack Perc")]
	[Range(0f, 100f)]
	public int i_punchChance;

	[Range(0f, 100f)]
	public int i_changeSideChance;

	/// <summary>
	/// Plan kept for the current engagement until b_selectAttack asks for a new roll.
	/// </summary>
	private SujinhoIA.ATTACK_TYPE enum_attack;

	/// <summary>
	/// True at start so the first frame past the early exits picks a plan; re-set when a stay
	/// expires, when the fighter is disabled, or when a side change ends.
	/// </summary>
	private bool b_selectAttack = true;

	/// <summary>
	/// Returns at once unless this player is the owner. Input is cleared first so handlers add only
	/// this frame's presses, and the dodge checks come before StayAction and DodgeAction so a newly
	/// started dodge is handled in the same frame.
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
		// A press such as PunchPressed therefore holds for only the frame that set it.
		iauserInput.ResetAll();
		this.v2_directionSelected = Vector2.zero;
		// Losing the target drops the action and stay timer and requests another target, used from
		// the next frame.
		if (currentTarget == null)
		{
			base.SetCurrentAction(Enemy.IA_ACTION.NONE);
			this.f_currentStayTime = 0f;
			this.GetNewTarget();
			return;
		}
		// An idle fighter also asks for a target; the NONE check below still ends this frame if
		// nothing changed the action.
		if (base.GetCurrentAction() == Enemy.IA_ACTION.NONE)
		{
			this.GetNewTarget();
		}
		// Captured, dead, stunned or recovering: unless peeking, fall to NONE and re-arm both the
		// dodge roll and the attack choice.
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
		// vector is own ground point minus the target's; a positive x places the fighter right of
		// the target, and flag marks a vertical gap no larger than v2_alignLaneMargin.y as the
		// same lane.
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
		// Orientation is forced only when the fighter is free: positive x gap gives false,
		// negative gives true, and an exact zero leaves facing alone.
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
		// Peeking declined the frame, so the peeking timer is cleared.
		this.f_peekingTime = 0f;
		// The stay timer keeps the fighter in STAY; on expiry it re-arms the dodge roll and attack
		// choice and switches to PEEKING.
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
		// Being hit while no dodge is running cancels any stay and allows one dodge roll against
		// i_dodgePercentage per armed window; the flag drops before the roll so a miss is not
		// rerolled on later frames.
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
		// The other dodge trigger needs the target attacking, sharing the lane, no farther than
		// f_checkDodgeMinDistance horizontally, and facing a different way than this fighter;
		// running is stopped first.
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
		// Remaining dodge time forces DODGE over earlier choices and keeps the dodge roll
		// disarmed.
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
		// flag2 marks the target as right of or level with the fighter; a flip from the previous
		// frame means the fighter has passed it.
		bool flag2;
		if (vector.x > 0f)
		{
			flag2 = false;
		}
		else
		{
			flag2 = true;
		}
		// Passing the target while a CHANGE_SIDE pass is active ends the pass and starts the
		// back-off limit timer used by AttackAction.
		if (flag2 != this.b_enemyInRightSideInLastFrame && this.enum_attack == SujinhoIA.ATTACK_TYPE.CHANGE_SIDE && this.b_changeSide)
		{
			this.b_changeSide = false;
			this.f_currentLimitTimeToStopChangeSide = this.f_limitTimeToStopChangeSide;
		}
		this.b_enemyInRightSideInLastFrame = flag2;
		if (currentTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && currentTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			this.b_selectVerticalDirectionInWalkBackAction = true;
		}
		// Handlers return true when they claim the frame; MakeMove follows only the attack and
		// generic handlers.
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
	/// Whenever an animation clip completes, the fighter is turned toward the target again, subject
	/// to the same state conditions as in Update.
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
	/// Runs only in ATTACK; after its null and walk-area checks it always returns true, so
	/// GenericAction does not run that frame even when the punch is dropped for HUNT.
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
		// Off the lane or at f_punchMaxDistance the fighter returns to HUNT with the timer zeroed;
		// otherwise the countdown presses punch each time it hits zero, e.g. roughly three presses
		// per second with f_timeToAttack 0.33.
		if (this.enum_attack == SujinhoIA.ATTACK_TYPE.PUNCH)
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
			// Pass phase: step up or down, as b_upDirectionInDodge says, until the vertical offset
			// reaches f_changeSideLane, staying inside the walk area's top (y2) and bottom (y),
			// while heading horizontally toward and past the target.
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
			// Retreat phase after the crossing: walk away from the target and, once farther than
			// f_distanceAfterChangeSide, drift back toward its lane within the walk area.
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
			// Retreat stops when the gap passes f_finalDistanceAfterChangeSide or the limit timer
			// expires, after which a new plan is rolled and the fighter hunts again.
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
	/// Default approach for frames AttackAction does not take: close vertically when out of lane
	/// and horizontally when the gap exceeds v2_alignLaneMargin.x, then test whether the chosen
	/// plan can begin. Returns true once past its null and walk-area checks.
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
		// Punch needs the lane and a gap within f_punchMinDistance; a side change needs only a gap
		// within f_startChangeSideDistance, and rolls the pass direction and sets b_changeSide
		// before entering ATTACK.
		switch (this.enum_attack)
		{
		case SujinhoIA.ATTACK_TYPE.PUNCH:
			if (vector2.x <= this.f_punchMinDistance && flag)
			{
				base.SetCurrentAction(Enemy.IA_ACTION.ATTACK);
				this.f_currentTimeToAttack = this.f_timeToAttack;
			}
			break;
		case SujinhoIA.ATTACK_TYPE.CHANGE_SIDE:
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
	/// The integer roll runs from 0 to 99. With i_punchChance 50 and i_changeSideChance 40, rolls
	/// 0–49 pick PUNCH, 50–89 CHANGE_SIDE, and 90–99 leave the PUNCH default; chances summing to
	/// 100 or more give CHANGE_SIDE every roll at or above the punch chance.
	/// </summary>
	private SujinhoIA.ATTACK_TYPE SelectAttack()
	{
		SujinhoIA.ATTACK_TYPE result = SujinhoIA.ATTACK_TYPE.PUNCH;
		int num = UnityEngine.Random.Range(0, 100);
		int num2 = this.i_punchChance;
		bool flag = false;
		if (num < num2)
		{
			result = SujinhoIA.ATTACK_TYPE.PUNCH;
			flag = true;
		}
		num2 += this.i_changeSideChance;
		if (!flag && num < num2)
		{
			result = SujinhoIA.ATTACK_TYPE.CHANGE_SIDE;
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
