/*
 * Enemy AI that steers a NormalPlayerController by writing to an IAUserInput object instead of
 * moving the character itself. Awake marks the controller as an enemy and plugs that input object
 * into the controller's input. Start randomises speeds and walk-back distances and subscribes to
 * animation events. The action methods return false when they do not apply; otherwise they set a
 * direction through SetRight/SetLeft/SetUp/SetDown, and most end in MakeMove, which turns that
 * direction into key flags clamped to the walk area. For some actions MakeMove first routes the
 * direction through CheckObjects to get around walls. Targets come from the stage controller
 * through GetNewTarget, limited by a cooldown that Update counts down.
 */
using UnityEngine;
using System.Collections.Generic;


public class Enemy : MonoBehaviour
{
    #region FIELDS
    /// <summary>
    /// Sides used by CheckObjects and GetDirections, both for the side a wall blocks and for the
    /// detour chosen around it.
    /// </summary>
    public enum DIRECTION { NONE, UP, DOWN, LEFT, RIGHT }
	/// <summary>
	/// Behaviour state stored in enum_action; StayAction, PeekingAction and DodgeAction each return
	/// false at once unless it holds their own value.
	/// </summary>
	public enum IA_ACTION { NONE, HUNT, DODGE, ATTACK, STAY, PEEKING }

    #region INSPECTOR
    [Header("References")]
    public PlayerController playerController_controller;

    [Header("Speed Setup")]
    public Vector2 v2_minWalkingSpeed;
    public Vector2 v2_maxWalkingSpeed;
    public Vector2 v2_minRunningSpeed;
    public Vector2 v2_maxRunningSpeed;

    [Header("Basic KO Setup")]
    public Vector2 v2_minWalkBackMargin;
    public Vector2 v2_maxWalkBackMargin;
    public Vector2 v2_walkBackAddMargin;

    [Header("Basic Dodge Setup")]
    [Range(0, 100)]
    public int i_dodgePercentage;
    #endregion
    /// <summary>
    /// Defaults to NONE until SetCurrentAction or GetNewTarget changes it.
    /// </summary>
    private IA_ACTION enum_action;
	/// <summary>
	/// Created in Awake only when the controller is a NormalPlayerController with a player input.
	/// When it stays null, every action method and MakeMove return without moving.
	/// </summary>
	private IAUserInput userInput_input;
	public  NormalPlayerController playerController_target;
    /// <summary>
    /// Set to f_stayTime each time a move ends: when a walk-back leg stops, when a dodge ends, and
    /// when the target is in DEAD_TIME.
    /// </summary>
    protected float f_currentStayTime;
	/// <summary>
	/// DodgeAction counts this down only while it is positive, and switches to STAY when it reaches
	/// zero. At zero there is no time limit, and only the distance check ends the dodge.
	/// </summary>
	protected float f_currentDodgeTime;

    protected float f_currentLimitTimeToStopChangeSide;

    protected bool b_changeSide;
	protected bool b_authorizeDodgeTest = true;
	protected bool b_enemyInRightSideInLastFrame;
	protected bool b_upDirectionInDodge;
    /// <summary>
    /// Ticks only while both it and f_timeToChangeDodgeDirection are positive. At zero it draws a
    /// new up/down choice and reloads, so it keeps cycling; starting at zero it never ticks.
    /// </summary>
    protected float f_currentTimeToChangeDodgeDirection;

    protected float f_currentTimeToAttack;

    /// <summary>
    /// Lane hysteresis for walk-back: the chosen vertical direction, and whether the band between
    /// min and max distance is still being crossed.
    /// </summary>
    protected bool b_walkBackToUp;
    protected bool b_internalWalkBackLaneTest;

    /// <summary>
    /// Horizontal counterpart of the lane flags. b_walkBackToRight stores the chosen x direction,
    /// and b_internalWalkBackRangeTest stays true while the enemy is still walking through the
    /// band.
    /// </summary>
    protected bool b_walkBackToRight;
    protected bool b_internalWalkBackRangeTest;
    /// <summary>
    /// Start overwrites these defaults. With a middle of (100,40) and an add margin of (10,10), it
    /// produces exactly min (90,30) and max (110,50).
    /// </summary>
    protected Vector2 v2_minWalkBackDistance = new Vector2(90,30);
    protected Vector2 v2_middleWalkBackDistance = new Vector2(100, 40);
    protected Vector2 v2_maxWalkBackDistance = new Vector2(110, 50);
    /// <summary>
    /// Consumed once by TargetStunAction, which clears it and draws a random vertical preference.
    /// </summary>
    protected bool b_selectVerticalDirectionInWalkBackAction;
    protected bool b_upDirectionInWalkBackAction;
    /// <summary>
    /// A one-time delay in PeekingAction. It only counts down and stays at zero afterwards, so
    /// later peeks start moving at once.
    /// </summary>
    protected float f_peekingTime = 1.0f;
    protected float f_limitTimeToStopChangeSideAfterAttack = 0.4f;
    /// <summary>
    /// Persists across frames. Each Set method writes one axis only, so the other axis keeps its
    /// last value until something overwrites it.
    /// </summary>
    protected Vector2 v2_directionSelected = Vector2.zero;
    /// <summary>
    /// Detour last produced by CheckObjects. While b_locked is true, MakeMove feeds it back in as
    /// the current direction, so the detour keeps being followed until no wall calls for one.
    /// </summary>
    protected Vector2 v2_lastForcedDirection = Vector2.zero;
    protected DIRECTION enum_lastDirection;
    protected bool b_locked = false;
    /// <summary>
    /// Cooldown after a target change: SetTarget reloads it to f_baseTimeToChangeTarget, Update
    /// counts it down to zero, and GetNewTarget reads it.
    /// </summary>
    private float f_currentTimeToAuthorizeChangeTarget = 0.0f;
    private float f_baseTimeToChangeTarget = 2.0f; //Time to change automatily the target if targeted is not appropriated.

    [Header("Stay")]
    public float f_stayTime = 0.5f;
    [Header("Aling Margin")]
    public Vector2 v2_alignLaneMargin = new Vector2(5f,1.5f); //Mergin using lanes .
    public float f_grabDistance = 5f; //Mergin using orizontal position.
    public float f_checkDodgeMinDistance = 70f; //Minimal distance to start check.
    public float f_dodgeDistance = 120f; //Distance to dodge .
    public float f_dodgeLaneMargin = 30f; //Mergin in lane to dodge.
    public float f_maxDodgeTime = 1.0f;
    public float f_timeToChangeDodgeDirection = 1.0f;
    [Header("Change Side")]
    public float f_startChangeSideDistance = 150f; //Distance to choice side.
    public float f_distanceAfterChangeSide = 50f; //Minimal distance to finish action.
    public float f_finalDistanceAfterChangeSide = 120f;
    public float f_changeSideLane = 30f; //Mergin in lane to stop choice side.
    public float f_limitTimeToStopChangeSide = 2f;//Max time choicing.

    [Header("CollisionReferences")]
    public List<GameObject> list_leftRefs = new List<GameObject>();
    public List<GameObject> list_rightRefs = new List<GameObject>();
    public List<GameObject> list_upRefs = new List<GameObject>();
    public List<GameObject> list_downRefs = new List<GameObject>();
    #endregion


    #region BASE_METHODS
    /// <summary>
    /// Must run before any action so that userInput_input exists. Nothing happens unless the
    /// controller reference is set and is a NormalPlayerController with an input.
    /// </summary>
    public virtual void Awake()
	{
        if (playerController_controller != null)
        {
            playerController_controller.b_isEnemy = true;
            if (playerController_controller is NormalPlayerController)
            {
                NormalPlayerController controller = (NormalPlayerController)playerController_controller;
                controller.SetExternalOrientationUpdate(true);
                if (controller.GetPlayerInput() != null)
                {
                    // The new input is installed as the controller's original input, so the AI's
                    // key flags stand in for a human's.
                    userInput_input = new IAUserInput();

                    controller.GetPlayerInput().SetOriginalUserInput(userInput_input);
                }
            }
        }
    }

    /// <summary>
    /// Gives up early when the controller is not a NormalPlayerController. In that case speeds,
    /// walk-back distances and animation events are left unset.
    /// </summary>
    public virtual void Start()
	{
        NormalPlayerController controller = null;
        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            controller = (NormalPlayerController)GetPlayerController();
        }
        if (controller == null)
        {
            return;
        }

        controller.info_movimentation.v2_walkingSpeed = new Vector2(Random.Range(v2_minWalkingSpeed.x, v2_maxWalkingSpeed.x), Random.Range(v2_minWalkingSpeed.y, v2_maxWalkingSpeed.y));
        controller.info_movimentation.v2_runningSpeed = new Vector2(Random.Range(v2_minRunningSpeed.x, v2_maxRunningSpeed.x), Random.Range(v2_minRunningSpeed.y, v2_maxRunningSpeed.y));

        // Example: margins from (95,35) to (105,45) with an add margin of (10,10). A draw of
        // (100,40) gives a min of (90,30) and a max of (110,50). The min stays below the max as
        // long as the add margin is positive.
        v2_middleWalkBackDistance = new Vector2(Random.Range(v2_minWalkBackMargin.x, v2_maxWalkBackMargin.x), Random.Range(v2_minWalkBackMargin.y, v2_maxWalkBackMargin.y));
        v2_minWalkBackDistance = new Vector2(v2_middleWalkBackDistance.x - v2_walkBackAddMargin.x, v2_middleWalkBackDistance.y - v2_walkBackAddMargin.y);
        v2_maxWalkBackDistance = new Vector2(v2_middleWalkBackDistance.x + v2_walkBackAddMargin.x, v2_middleWalkBackDistance.y + v2_walkBackAddMargin.y);

        // These subscriptions route animation callbacks to the virtual handlers below, which are
        // empty here.
        if (GetPlayerController().GetPlayerAnimation() != null)
        {
            GetPlayerController().GetPlayerAnimation().ActionAnimationCompleted += AnimationCompleted;
            GetPlayerController().GetPlayerAnimation().ActionAnimationEventTriggered += AnimationEventTriggered;
        }
    }
	
    /// <summary>
    /// Only the change-target cooldown is advanced here; it is clamped so it never drops below
    /// zero.
    /// </summary>
    public virtual void Update()
	{
        f_currentTimeToAuthorizeChangeTarget -= Time.deltaTime;
        if (f_currentTimeToAuthorizeChangeTarget <= 0f)
        {
            f_currentTimeToAuthorizeChangeTarget = 0f;
        }
    }
    #endregion


    #region HELPER_METHODS
    /// <summary>
    /// Ignored once the controller's death has started or finished. Each accepted target restarts
    /// the change-target cooldown.
    /// </summary>
    public void SetTarget(NormalPlayerController target)
	{
        if (GetPlayerController() != null)
        {
            if (GetPlayerController().DeadActionStartCalled || GetPlayerController().DeadActionFinishCalled)
            {
                return;
            }
        }
		ResetChangeTargetTime();
        playerController_target = target;
	}

	public NormalPlayerController GetCurrentTarget()
	{
		return playerController_target;
	}

    public void ResetChangeTargetTime()
    {
        f_currentTimeToAuthorizeChangeTarget = f_baseTimeToChangeTarget;
    }

    public float GetChangeTargetTime()
    {
        return f_currentTimeToAuthorizeChangeTarget;
    }

    public IAUserInput GetIAUserInput()
	{
		return userInput_input;
	}

	public PlayerController GetPlayerController()
	{
		return playerController_controller;
	}

    public void SetCurrentAction(IA_ACTION action)
	{
		enum_action = action;
	}

	public IA_ACTION GetCurrentAction()
	{
		return enum_action;
	}

    /// <summary>
    /// Asks the stage controller for a better target and sets the next action from the result and
    /// from this enemy's own state.
    /// </summary>
    public void GetNewTarget()
	{
        bool mandatory = true;
        bool timeTest = false;
        if (playerController_controller is NormalPlayerController)
        {
            NormalPlayerController src = (NormalPlayerController)playerController_controller;
            // timeTest is true while the cooldown runs or while the enemy is busy (any action
            // other than PEEKING or NONE). It only matters when the stage offers no new target,
            // and then the current target is kept.
            if (GetChangeTargetTime() > 0f || (GetCurrentAction() != IA_ACTION.PEEKING && GetCurrentAction() != IA_ACTION.NONE))
            {
                timeTest = true;
            }
            // A captured, dying, stunned or recovering enemy does not hunt: a new target puts it
            // into PEEKING instead of HUNT.
            if (src.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED
                || src.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME
                || src.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN
                || src.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
            {
                mandatory = false;
            }
        }

        // Any target returned by the stage controller is accepted right away, without looking at
        // the cooldown.
        PlayerController temp = playerController_controller.GetStageController().GetNewTarget(GetPlayerController());
        if(temp != null)
		{
            if (temp is NormalPlayerController)
            {
                SetTarget((NormalPlayerController)temp);
                if (mandatory)
                {
                    SetCurrentAction(IA_ACTION.HUNT);
                }
                else
                {
                    SetCurrentAction(IA_ACTION.PEEKING);
                }
            }
		}
        else
        {
            // With no new target, the enemy keeps its current target if it is busy or on cooldown.
            // Otherwise it falls back to a random target and peeks at it.
            if (timeTest)
            {
                return;
            }
            temp = playerController_controller.GetStageController().GetRandomTarget();
            if (temp != null)
            {
                SetTarget((NormalPlayerController)temp);
                SetCurrentAction(IA_ACTION.PEEKING);
            }
        }
	}

    /// <summary>
    /// Returns false when either argument is null; otherwise it tests the player's ground point,
    /// not its sprite position.
    /// </summary>
    public bool CheckPlayerInAABBArea(AABBObject area, PlayerController player)
    {
        bool result = false;
        if (area == null || player == null)
        {
            return result;
        }

        result = area.CheckPointInsideObject(player.GetGroundReference());

        return result;
    }

    /// <summary>
    /// Unity's integer Random.Range excludes the maximum, so the draw is 1 to 99. RandomTest(50) is
    /// true for 50 of 99 values, 0 is never true, and 99 or more is always true.
    /// </summary>
    protected bool RandomTest(int truePercentage)
    {
        return Random.Range(1, 100) <= truePercentage ? true : false;
    }

    /// <summary>
    /// Empty hooks subscribed in Start; they do nothing unless overridden.
    /// </summary>
    protected virtual void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {

    }

    protected virtual void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber)
    {

    }

    public Vector2 GetMinWalkBackDistance()
    {
        return v2_minWalkBackDistance;
    }
    public Vector2 GetMiddleWalkBackDistance()
    {
        return v2_middleWalkBackDistance;
    }

    public Vector2 GetMaxWalkBackDistance()
    {
        return v2_maxWalkBackDistance;
    }

    #region ACTIONS_METHODS
    /// <summary>
    /// Keeps moving in whatever direction is left in v2_directionSelected. Clearing InWalkBack
    /// means MakeMove's wall steering applies again.
    /// </summary>
    protected virtual bool StayAction()
    {
        if(GetCurrentAction() != IA_ACTION.STAY)
        {
            return false;
        }
        NormalPlayerController controller = null;
        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            controller = (NormalPlayerController)GetPlayerController();
        }

        controller.InWalkBack = false;
        MakeMove();

        return true;
    }

    /// <summary>
    /// Keeps a walk-back distance from the target on both axes while peeking, using the
    /// min/middle/max band as hysteresis.
    /// </summary>
    protected virtual bool PeekingAction()
    {
        if (GetCurrentAction() != IA_ACTION.PEEKING)
        {
            return false;
        }

        IAUserInput input = GetIAUserInput();
        NormalPlayerController playerSelf = null;
        NormalPlayerController playerTarget = GetCurrentTarget();
        if (GetCurrentTarget() == null)
        {
            return false;
        }

        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            playerSelf = (NormalPlayerController)GetPlayerController();
        }

        if (input == null || playerSelf == null)
        {
            return false;
        }

        // The offset from the target to the enemy. Positive x means the enemy is to the right of
        // the target, and positive y means it is above.
        Vector2 distance = playerSelf.GetGroundReference() - playerTarget.GetGroundReference();

        // Called every frame while peeking, so a newly available target can switch the state to
        // HUNT. The offset above was still measured against the previous target.
        GetNewTarget();

        //Peek for awhile.
        if (f_peekingTime > 0f)
        {
            // During the initial delay the enemy sends no new input and only counts down.
            f_peekingTime -= Time.deltaTime;
            if (f_peekingTime <= 0f)
            {
                f_peekingTime = 0f;
            }
            return true;
        }

        // With min 90, middle 100 and max 110 on x: below 90 the enemy backs away, and above 110
        // it moves closer. Inside the band it keeps its chosen direction until it crosses 100,
        // then stops. At exactly 90 or 110 no branch runs and nothing changes.
        Vector2 absDistance = new Vector2(Mathf.Abs(distance.x), Mathf.Abs(distance.y));

        // Example: the enemy starts at dx=+80 and backs right. At dx=95 it is still moving right,
        // and at dx=101 it passes the middle and stops. Stopping disables the band test and arms
        // the stay timer, but writes no new x direction.
        if (absDistance.x > v2_minWalkBackDistance.x && absDistance.x < v2_maxWalkBackDistance.x && b_internalWalkBackRangeTest)
        {
            bool stop = false;
            if (distance.x > 0)
            {
                if (b_walkBackToRight)
                {
                    if (absDistance.x > v2_middleWalkBackDistance.x)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetRight();
                        playerSelf.InWalkBack = true;
                    }
                }
                else
                {
                    if (absDistance.x < v2_middleWalkBackDistance.x)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetLeft();
                        playerSelf.InWalkBack = false;
                    }
                }
            }
            else
            {
                if (b_walkBackToRight)
                {
                    if (absDistance.x < v2_middleWalkBackDistance.x)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetRight();
                        playerSelf.InWalkBack = false;
                    }
                }
                else
                {
                    if (absDistance.x > v2_middleWalkBackDistance.x)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetLeft();
                        playerSelf.InWalkBack = true;
                    }
                }
            }

            if (stop)
            {
                b_internalWalkBackRangeTest = false;
                f_currentStayTime = f_stayTime;
            }
        }
        else if (absDistance.x < v2_minWalkBackDistance.x)
        {
            // Too close: the enemy moves away from the target, marked as walk-back so that
            // MakeMove skips wall steering.
            playerSelf.InWalkBack = true;
            if (distance.x > 0)
            {
                this.SetRight();
                b_walkBackToRight = true;
            }
            else
            {
                this.SetLeft();
                b_walkBackToRight = false;
            }
            b_internalWalkBackRangeTest = true;
        }
        else if (absDistance.x > v2_maxWalkBackDistance.x)
        {
            // Too far: the enemy moves toward the target, and it is not a walk-back, so MakeMove
            // may steer around walls.
            playerSelf.InWalkBack = false;
            if (distance.x > 0)
            {
                this.SetLeft();
                b_walkBackToRight = false;
            }
            else
            {
                this.SetRight();
                b_walkBackToRight = true;
            }
            b_internalWalkBackRangeTest = true;
        }

        //Correct control to lanes.
        if(absDistance.y > v2_minWalkBackDistance.y && absDistance.y < v2_maxWalkBackDistance.y && b_internalWalkBackLaneTest)
        {
            // Same hysteresis on the lane axis with the y distances (30/40/50 by default). The
            // lane has no InWalkBack or stay-time side effects.
            bool stop = false;
            if(distance.y > 0)
            {
                if (b_walkBackToUp)
                {
                    if (absDistance.y > v2_middleWalkBackDistance.y)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetUp();
                    }
                }
                else
                {
                    if (absDistance.y < v2_middleWalkBackDistance.y)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetDown();
                    }
                }
            }
            else
            {
                if (b_walkBackToUp)
                {
                    if (absDistance.y < v2_middleWalkBackDistance.y)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetUp();
                    }
                }
                else
                {
                    if (absDistance.y > v2_middleWalkBackDistance.y)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetDown();
                    }
                }
            }

            if (stop)
            {
                b_internalWalkBackLaneTest = false;
            }
        }
        else if (absDistance.y < v2_minWalkBackDistance.y)
        {
            if (distance.y > 0)
            {
                SetUp();
                b_walkBackToUp = true;
            }
            else
            {
                SetDown();
                b_walkBackToUp = false;
            }
            b_internalWalkBackLaneTest = true;
        }
        else if (absDistance.y > v2_maxWalkBackDistance.y)
        {
            if (distance.y > 0)
            {
                SetDown();
                b_walkBackToUp = false;
            }
            else
            {
                SetUp();
                b_walkBackToUp = true;
            }
            b_internalWalkBackLaneTest = true;
        }

        // Sends the resulting direction to the input flags; MakeMove skips obstacle steering while
        // the state is PEEKING.
        MakeMove();

        return true;
    }

    /// <summary>
    /// Runs away from the target while in DODGE, with running stopped. The dodge ends in STAY
    /// either when the timer runs out or once the enemy is f_dodgeDistance away.
    /// </summary>
    protected virtual bool DodgeAction()
    {
        if (GetCurrentAction() != IA_ACTION.DODGE)
        {
            return false;
        }

        IAUserInput input = GetIAUserInput();
        NormalPlayerController playerSelf = null;
        NormalPlayerController playerTarget = GetCurrentTarget();
        if (GetCurrentTarget() == null)
        {
            return false;
        }

        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            playerSelf = (NormalPlayerController)GetPlayerController();
        }

        if (input == null || playerSelf == null)
        {
            return false;
        }
        Vector2 distance = playerSelf.GetGroundReference() - playerTarget.GetGroundReference();

        playerSelf.StopRun();

        // While taking damage the enemy does not steer, and MakeMove reuses the previous
        // direction.
        if (playerSelf.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE)
        {
            playerSelf.InWalkBack = true;

            //For new actions in the way back.
            //Make random direction test.
            if (f_timeToChangeDodgeDirection > 0 && f_currentTimeToChangeDodgeDirection > 0)
            {
                // The up/down choice for leaving the target's lane is re-drawn at each interval,
                // so repeated dodges do not always go the same way.
                f_currentTimeToChangeDodgeDirection -= Time.deltaTime;
                if (f_currentTimeToChangeDodgeDirection <= 0)
                {
                    b_upDirectionInDodge = RandomTest(50);
                    f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
                }
            }

            // Always away from the target horizontally: to the right when the enemy is already to
            // the right of it.
            if (distance.x > 0)
            {
                SetRight();
            }
            else
            {
                SetLeft();
            }

            // The enemy only leaves the lane while it is within f_dodgeLaneMargin of the target
            // vertically; otherwise the vertical direction is left as it was.
            if (Mathf.Abs(distance.y) <= f_dodgeLaneMargin)
            {
                if (b_upDirectionInDodge)
                {
                    SetUp();
                }
                else
                {
                    SetDown();
                }
            }

            // The timer ends the dodge only if it was started above zero.
            if (f_currentDodgeTime > 0f)
            {
                f_currentDodgeTime -= Time.deltaTime;
                if (f_currentDodgeTime <= 0f)
                {
                    f_currentDodgeTime = 0f;
                    f_currentStayTime = f_stayTime;
                    SetCurrentAction(IA_ACTION.STAY);
                }
            }

            // Measured on both axes. With the default of 120, an offset of (100,70), about 122
            // long, ends the dodge even though x alone is short of it.
            if (distance.magnitude >= f_dodgeDistance)
            {
                f_currentDodgeTime = 0f;
                f_currentStayTime = f_stayTime;
                SetCurrentAction(IA_ACTION.STAY);
            }
        }

        // In DODGE, MakeMove applies the direction without wall steering.
        MakeMove();

        return true;
    }

    /// <summary>
    /// Applies regardless of the current action, whenever the target is stunned or recovering. It
    /// walks the enemy to the walk-back band around the target.
    /// </summary>
    protected virtual bool TargetStunAction()
    {
        IAUserInput input = GetIAUserInput();
        NormalPlayerController playerSelf = null;
        NormalPlayerController playerTarget = GetCurrentTarget();
        if (GetCurrentTarget() == null)
        {
            return false;
        }

        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            playerSelf = (NormalPlayerController)GetPlayerController();
        }

        if (input == null || playerSelf == null)
        {
            return false;
        }

        Vector2 distance = playerSelf.GetGroundReference() - playerTarget.GetGroundReference();

        // Returning false here lets the caller go on to other actions when the target is not
        // helpless.
        if (playerTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && playerTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY)
        {
            return false;
        }

        // While an attack is playing, the enemy reports itself busy and sends no new direction.
        if (playerSelf.AttackInAction)
        {
            return true;
        }

        //For new actions in the way back.
        if (b_selectVerticalDirectionInWalkBackAction)
        {
            // A one-shot coin flip. It is cleared here, so it is re-drawn only when something sets
            // the flag again.
            b_selectVerticalDirectionInWalkBackAction = false;
            b_upDirectionInWalkBackAction = UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f ? false : true;
        }

        Vector2 absDistance = new Vector2(Mathf.Abs(distance.x), Mathf.Abs(distance.y));

        // The same horizontal and vertical band hysteresis as PeekingAction, with no peek delay
        // and no retargeting.
        if (absDistance.x > v2_minWalkBackDistance.x && absDistance.x < v2_maxWalkBackDistance.x && b_internalWalkBackRangeTest)
        {
            bool stop = false;
            if (distance.x > 0)
            {
                if (b_walkBackToRight)
                {
                    if (absDistance.x > v2_middleWalkBackDistance.x)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetRight();
                        playerSelf.InWalkBack = true;
                    }
                }
                else
                {
                    if (absDistance.x < v2_middleWalkBackDistance.x)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetLeft();
                        playerSelf.InWalkBack = false;
                    }
                }
            }
            else
            {
                if (b_walkBackToRight)
                {
                    if (absDistance.x < v2_middleWalkBackDistance.x)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetRight();
                        playerSelf.InWalkBack = false;
                    }
                }
                else
                {
                    if (absDistance.x > v2_middleWalkBackDistance.x)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetLeft();
                        playerSelf.InWalkBack = true;
                    }
                }
            }

            if (stop)
            {
                b_internalWalkBackRangeTest = false;
                f_currentStayTime = f_stayTime;
            }
        }
        else if (absDistance.x < v2_minWalkBackDistance.x)
        {
            playerSelf.InWalkBack = true;
            if (distance.x > 0)
            {
                this.SetRight();
                b_walkBackToRight = true;
            }
            else
            {
                this.SetLeft();
                b_walkBackToRight = false;
            }
            b_internalWalkBackRangeTest = true;
        }
        else if (absDistance.x > v2_maxWalkBackDistance.x)
        {
            playerSelf.InWalkBack = false;
            if (distance.x > 0)
            {
                this.SetLeft();
                b_walkBackToRight = false;
            }
            else
            {
                this.SetRight();
                b_walkBackToRight = true;
            }
            b_internalWalkBackRangeTest = true;
        }

        //Correct control to lanes.
        if (absDistance.y > v2_minWalkBackDistance.y && absDistance.y < v2_maxWalkBackDistance.y && b_internalWalkBackLaneTest)
        {
            bool stop = false;
            if (distance.y > 0)
            {
                if (b_walkBackToUp)
                {
                    if (absDistance.y > v2_middleWalkBackDistance.y)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetUp();
                    }
                }
                else
                {
                    if (absDistance.y < v2_middleWalkBackDistance.y)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetDown();
                    }
                }
            }
            else
            {
                if (b_walkBackToUp)
                {
                    if (absDistance.y < v2_middleWalkBackDistance.y)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetUp();
                    }
                }
                else
                {
                    if (absDistance.y > v2_middleWalkBackDistance.y)
                    {
                        stop = true;
                    }
                    else
                    {
                        this.SetDown();
                    }
                }
            }

            if (stop)
            {
                b_internalWalkBackLaneTest = false;
            }
        }
        else if (absDistance.y < v2_minWalkBackDistance.y)
        {
            if (distance.y > 0)
            {
                SetUp();
                b_walkBackToUp = true;
            }
            else
            {
                SetDown();
                b_walkBackToUp = false;
            }
            b_internalWalkBackLaneTest = true;
        }
        else if (absDistance.y > v2_maxWalkBackDistance.y)
        {
            if (distance.y > 0)
            {
                SetDown();
                b_walkBackToUp = false;
            }
            else
            {
                SetUp();
                b_walkBackToUp = true;
            }
            b_internalWalkBackLaneTest = true;
        }

        // Unlike peeking, this action does not block MakeMove's wall steering, so steering applies
        // whenever the enemy is not walking back.
        MakeMove();

        return true;
    }

    /// <summary>
    /// Applies while the target is in DEAD_TIME. The enemy stops walking back and keeps its last
    /// direction with wall steering on.
    /// </summary>
    protected virtual bool TargetDeadAction()
    {
        IAUserInput input = GetIAUserInput();
        NormalPlayerController playerSelf = null;
        NormalPlayerController playerTarget = GetCurrentTarget();
        if (GetCurrentTarget() == null)
        {
            return false;
        }

        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            playerSelf = (NormalPlayerController)GetPlayerController();
        }

        if (input == null || playerSelf == null)
        {
            return false;
        }

        Vector2 distance = playerSelf.GetGroundReference() - playerTarget.GetGroundReference();

        // With no walk area the action reports false, even if the target is dead.
        AABBObject walkArea = playerSelf.GenerateWalkArea();
        if (walkArea == null)
        {
            return false;
        }
        float minPlayerHeight = walkArea.GetLowerLeftPoint().y;
        float maxPlayerHeight = walkArea.GetUpperRightPoint().y;

        if (playerTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME)
        {
            return false;
        }

        playerSelf.InWalkBack = false;
        f_currentStayTime = f_stayTime;
        MakeMove();

        return true;
    }

    /// <summary>
    /// Returns false here, so by default the attack and generic steps never claim the frame.
    /// </summary>
    protected virtual bool AttackAction()
    {
        return false;
    }

    protected virtual bool GenericAction()
    {
        return false;
    }
    #endregion

    /// <summary>
    /// Turns v2_directionSelected into key flags for the AI input. It optionally detours around
    /// walls first, and never pushes vertically beyond the walk area.
    /// </summary>
    protected virtual void MakeMove()
    {
        IAUserInput input = GetIAUserInput();
        NormalPlayerController playerSelf = null;
        NormalPlayerController playerTarget = GetCurrentTarget();
        if (GetCurrentTarget() == null)
        {
            return;
        }

        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            playerSelf = (NormalPlayerController)GetPlayerController();
        }

        if (input == null || playerSelf == null)
        {
            return;
        }
        Vector2 distance = playerSelf.GetGroundReference() - playerTarget.GetGroundReference();

        AABBObject walkArea = playerSelf.GenerateWalkArea();
        if (walkArea == null)
        {
            return;
        }
        float minPlayerHeight = walkArea.GetLowerLeftPoint().y;
        float maxPlayerHeight = walkArea.GetUpperRightPoint().y;

        // Wall steering runs only while approaching: not in DODGE or PEEKING, and not while
        // walking back.
        if (GetCurrentAction() != IA_ACTION.DODGE && GetCurrentAction() != IA_ACTION.PEEKING && !GetPlayerController().InWalkBack)
        {
            // While locked, the last detour replaces the chosen direction, so CheckObjects keeps
            // working from the forced direction rather than the one the action set.
            if(b_locked)
            {
                v2_directionSelected = v2_lastForcedDirection;
            }
            v2_directionSelected = CheckObjects(walkArea, playerSelf, v2_directionSelected, playerTarget.GetGroundReference());
        }

        // Only the sign matters: each axis sets at most one flag, and this method never clears a
        // flag it did not clamp.
        if (v2_directionSelected.x > 0f)
        {
            input.RightDown = true;
        }
        else if (v2_directionSelected.x < 0f)
        {
            input.LeftDown = true;
        }

        if (v2_directionSelected.y > 0f)
        {
            input.UpDown = true;
        }
        else if (v2_directionSelected.y < 0f)
        {
            input.DownDown = true;
        }

        // Example: a walk area from y=0 to y=200 with the enemy at y=0 cancels Down. At y=200 it
        // cancels Up, so the enemy cannot leave the walkable band vertically.
        if (input.DownDown)
        {
            if (playerSelf.GetGroundReference().y <= minPlayerHeight)
            {
                input.DownDown = false;
            }
        }
        if (input.UpDown)
        {
            if (playerSelf.GetGroundReference().y >= maxPlayerHeight)
            {
                input.UpDown = false;
            }
        }
    }

    /// <summary>
    /// Returns a direction that gets around the first wall touched by a probe point, or currentDir
    /// unchanged when no wall calls for a detour. It also sets b_locked and v2_lastForcedDirection
    /// for MakeMove.
    /// </summary>
    public Vector2 CheckObjects(AABBObject validArea, NormalPlayerController controller, Vector2 currentDir, Vector2 targetDir)
    {
        Vector2 result = currentDir;
        if (validArea == null || controller == null)
        {
            return result;
        }

        //Obstacles flags.
        bool canGoLeft = true, goLeft = false;
        bool canGoRight = true, goRight = false;
        bool canGoUp = true, goUp = false;
        bool canGoDown = true, goDown = false;

        // aux1 to aux4 record whether the last probe checked on each side (up, down, right, left)
        // lies inside the walk area. ref1 to ref4 keep that probe's collision result.
        bool aux1 = false, aux2 = false, aux3 = false, aux4 = false;
        CollisionStruct ref1 = new CollisionStruct(), ref2 = new CollisionStruct(), ref3 = new CollisionStruct(), ref4 = new CollisionStruct();
        // The scan stops at the first probe that reports a wall, so both the ref and aux values
        // belong to the blocking probe. Null entries are skipped, and an empty list leaves that
        // side open.
        for (int i = 0; i < list_upRefs.Count; ++i)
        {
            if (list_upRefs[i] == null)
            {
                continue;
            }
            ref1 = controller.CheckValidPoint(list_upRefs[i].transform.position, validArea);
            aux1 = validArea.CheckPointInsideObject(list_upRefs[i].transform.position);
            if (ref1.wall_lastWall != null)
            {
                canGoUp = false;
                break;
            }
        }

        for (int i = 0; i < list_downRefs.Count; ++i)
        {
            if (list_downRefs[i] == null)
            {
                continue;
            }
            ref2 = controller.CheckValidPoint(list_downRefs[i].transform.position, validArea);
            aux2 = validArea.CheckPointInsideObject(list_downRefs[i].transform.position);
            if (ref2.wall_lastWall != null)
            {
                canGoDown = false;
                break;
            }
        }

        for (int i = 0; i < list_rightRefs.Count; ++i)
        {
            if (list_rightRefs[i] == null)
            {
                continue;
            }
            ref3 = controller.CheckValidPoint(list_rightRefs[i].transform.position, validArea);
            aux3 = validArea.CheckPointInsideObject(list_rightRefs[i].transform.position);
            if (ref3.wall_lastWall != null)
            {
                canGoRight = false;
                break;
            }
        }

        for (int i = 0; i < list_leftRefs.Count; ++i)
        {
            if (list_leftRefs[i] == null)
            {
                continue;
            }
            ref4 = controller.CheckValidPoint(list_leftRefs[i].transform.position, validArea);
            aux4 = validArea.CheckPointInsideObject(list_leftRefs[i].transform.position);
            if (ref4.wall_lastWall != null)
            {
                canGoLeft = false;
                break;
            }
        }

        // obj is the detour when the target is already past the wall, and externalObj is the
        // detour without that shortcut. objDir is the blocked side that produced them.
        DIRECTION obj = DIRECTION.NONE;
        DIRECTION externalObj = DIRECTION.NONE;
        DIRECTION objDir = DIRECTION.NONE;

        // Sides are tried in the order right, left, up, down. A later side is asked only if
        // earlier ones gave no detour.
        if(canGoRight == false)
        {
            obj = GetDirections(ref3.wall_lastWall.GetAABB(), targetDir, true);
            externalObj = GetDirections(ref3.wall_lastWall.GetAABB(), targetDir, false);
            objDir = DIRECTION.RIGHT;
        }
        if(obj == DIRECTION.NONE && canGoLeft == false)
        {
            obj = GetDirections(ref4.wall_lastWall.GetAABB(), targetDir, true);
            externalObj = GetDirections(ref4.wall_lastWall.GetAABB(), targetDir, false);
            objDir = DIRECTION.LEFT;
        }
        if(obj == DIRECTION.NONE && canGoUp == false)
        {
            obj = GetDirections(ref1.wall_lastWall.GetAABB(), targetDir, true);
            externalObj = GetDirections(ref1.wall_lastWall.GetAABB(), targetDir, false);
            objDir = DIRECTION.UP;
        }
        if(obj == DIRECTION.NONE && canGoDown == false)
        {
            obj = GetDirections(ref2.wall_lastWall.GetAABB(), targetDir, true);
            externalObj = GetDirections(ref2.wall_lastWall.GetAABB(), targetDir, false);
            objDir = DIRECTION.DOWN;
        }

        // No blocked side needs a detour, so the lock is dropped and the action's own direction
        // goes through untouched.
        if(obj == DIRECTION.NONE)
        {
            b_locked = false;
            return result;
        }

        // Only the default branch clears this, so each detour found below locks the direction.
        bool alreadySet = true;

        switch (obj)
        {
            // Detour to the right. The vertical part depends on which side is blocked and on the
            // current vertical motion.
            case DIRECTION.RIGHT:
                result.x = 1;
                // When the wall is above or below, the enemy keeps pressing toward that side while
                // sliding right along the wall.
                if(objDir != obj)
                {
                    if(objDir == DIRECTION.UP)
                    {
                        result.y = 1;
                    }
                    else if(objDir == DIRECTION.DOWN)
                    {
                        result.y = -1;
                    }
                }
                else if (currentDir.y > 0)
                {
                    // If the wall is on the right and the enemy is moving up, it turns down when
                    // up is blocked or the up probe is outside the walk area. The next branch
                    // mirrors this for moving down.
                    if (!canGoUp || !aux1)
                    {
                        result.y = -1;
                    }
                }
                else if (currentDir.y < 0)
                {
                    if (!canGoDown || !aux2)
                    {
                        result.y = 1;
                    }
                }
                else if (externalObj != DIRECTION.NONE && externalObj != DIRECTION.RIGHT && externalObj != DIRECTION.LEFT)
                {
                    // When there is no vertical motion, a vertical hint from externalObj is used
                    // if that side is open.
                    if (externalObj == DIRECTION.UP && canGoUp && aux1)
                    {
                        result.y = 1;
                    }
                    else if (externalObj == DIRECTION.DOWN && canGoDown && aux2)
                    {
                        result.y = -1;
                    }
                }
                else if (canGoUp && aux1)
                {
                    // Example: the wall is on the right and the enemy is left of it with the
                    // target beyond it, with no vertical motion. Both detours come out RIGHT, so y
                    // becomes 1 when up is open and inside the area, otherwise -1 when down is.
                    result.y = 1;
                }
                else if (canGoDown && aux2)
                {
                    result.y = -1;
                }
                break;
            // Mirror of the RIGHT case for a detour to the left.
            case DIRECTION.LEFT:
                result.x = -1;
                if (objDir != obj)
                {
                    if (objDir == DIRECTION.UP)
                    {
                        result.y = 1;
                    }
                    else if(objDir == DIRECTION.DOWN)
                    {
                        result.y = -1;
                    }
                }
                else if (currentDir.y > 0)
                {
                    if (!canGoUp || !aux1)
                    {
                        result.y = -1;
                    }
                }
                else if (currentDir.y < 0)
                {
                    if (!canGoDown || !aux2)
                    {
                        result.y = 1;
                    }
                }
                else if (externalObj != DIRECTION.NONE && externalObj != DIRECTION.RIGHT && externalObj != DIRECTION.LEFT)
                {
                    if (externalObj == DIRECTION.UP && canGoUp && aux1)
                    {
                        result.y = 1;
                    }
                    else if (externalObj == DIRECTION.DOWN && canGoDown && aux2)
                    {
                        result.y = -1;
                    }
                }
                else if (canGoUp && aux1)
                {
                    result.y = 1;
                }
                else if (canGoDown && aux2)
                {
                    result.y = -1;
                }
                break;
            // Detour upward. The horizontal part is chosen the same way as the vertical part for
            // left and right detours.
            case DIRECTION.UP:
                result.y = 1;
                if (objDir != obj)
                {
                    if (objDir == DIRECTION.LEFT)
                    {
                        result.x = -1;
                    }
                    else if (objDir == DIRECTION.RIGHT)
                    {
                        result.x = 1;
                    }
                }
                else if (currentDir.x > 0)
                {
                    if (!canGoRight || !aux3)
                    {
                        result.x = -1;
                    }
                }
                else if (currentDir.x < 0)
                {
                    if (!canGoLeft || !aux4)
                    {
                        result.x = 1;
                    }
                }
                else if (externalObj != DIRECTION.NONE && externalObj != DIRECTION.UP && externalObj != DIRECTION.DOWN)
                {
                    if (externalObj == DIRECTION.RIGHT && canGoRight && aux3)
                    {
                        result.x = 1;
                    }
                    else if (externalObj == DIRECTION.LEFT && canGoLeft && aux4)
                    {
                        result.x = -1;
                    }
                }
                else if (canGoRight && aux3)
                {
                    result.x = 1;
                }
                else if (canGoLeft && aux4)
                {
                    result.x = -1;
                }
                break;
            // Mirror of the UP case for a downward detour.
            case DIRECTION.DOWN:
                result.y = -1;
                if (objDir != obj)
                {
                    if (objDir == DIRECTION.LEFT)
                    {
                        result.x = -1;
                    }
                    else if (objDir == DIRECTION.RIGHT)
                    {
                        result.x = 1;
                    }
                }
                else if (currentDir.x > 0)
                {
                    if (!canGoRight || !aux3)
                    {
                        result.x = -1;
                    }
                }
                else if (currentDir.x < 0)
                {
                    if (!canGoLeft || !aux4)
                    {
                        result.x = 1;
                    }
                }
                else if (externalObj != DIRECTION.NONE && externalObj != DIRECTION.UP && externalObj != DIRECTION.DOWN)
                {
                    if (externalObj == DIRECTION.RIGHT && canGoRight && aux3)
                    {
                        result.x = 1;
                    }
                    else if (externalObj == DIRECTION.LEFT && canGoLeft && aux4)
                    {
                        result.x = -1;
                    }
                }
                else if (canGoRight && aux3)
                {
                    result.x = 1;
                }
                else if (canGoLeft && aux4)
                {
                    result.x = -1;
                }
                break;
            default:
                alreadySet = false;
                break;
        }

        // Saving the result and locking makes MakeMove replay this detour on later frames until no
        // wall gives a detour.
        if (alreadySet)
        {
            v2_lastForcedDirection = result;
            b_locked = true;
        }
        else
        {
            b_locked = false;
        }

        return result;
    }

    /// <summary>
    /// Picks which way to go around a wall's box, from where the enemy's ground point and the
    /// target lie outside that box. It returns NONE when either is unknown or no rule applies.
    /// </summary>
    private DIRECTION GetDirections(AABBObject obj, Vector2 target, bool firstPriority)
    {
        DIRECTION result = DIRECTION.NONE;
        if(obj == null || GetPlayerController() == null)
        {
            return result;
        }

        NormalPlayerController player = null;
        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            player = (NormalPlayerController)GetPlayerController();
        }

        if(player == null)
        {
            return result;
        }

        Vector2 center = obj.GetCenter();
        Vector2 min = obj.GetLowerLeftPoint();
        Vector2 max = obj.GetUpperRightPoint();
        Vector2 playerCenter = player.GetGroundReference();
        bool above = false, below = false, inLeft = false, inRight = false, targetUp = false, targetDown = false, targetInLeft = false, targetInRight = false;

        // A point counts as left or right only when it is strictly outside the box's x span, and
        // as above or below only outside its y span. A point inside both spans gets no flag.
        if(playerCenter.x > max.x)
        {
            inRight = true;
        }
        else if(playerCenter.x < min.x)
        {
            inLeft = true;
        }
        if(playerCenter.y > max.y)
        {
            above = true;
        }
        else if(playerCenter.y < min.y)
        {
            below = true;
        }

        // The target is classified against the same box edges as the enemy.
        if(target.x > max.x)
        {
            targetInRight = true;
        }
        else if(target.x < min.x)
        {
            targetInLeft = true;
        }
        if(target.y > max.y)
        {
            targetUp = true;
        }
        else if(target.y < min.y)
        {
            targetDown = true;
        }

        // The horizontal position is tested before the vertical one. An enemy that is both left of
        // and above the box is handled as left, and an enemy inside the box's spans gets NONE.
        if(inLeft)
        {
            // With firstPriority, a target on the enemy's own side means no detour is needed.
            // Without it, this check is skipped and the result falls through to the vertical
            // cases.
            if(targetInLeft && firstPriority)
            {
                result = DIRECTION.NONE;
            }
            else if(targetInRight)
            {
                result = DIRECTION.RIGHT;
            }
            else if(targetUp)
            {
                result = DIRECTION.UP;
            }
            else if(targetDown)
            {
                result = DIRECTION.DOWN;
            }
        }
        else if(inRight)
        {
            if(targetInRight && firstPriority)
            {
                result = DIRECTION.NONE;
            }
            else if(targetInLeft)
            {
                result = DIRECTION.LEFT;
            }
            else if(targetUp)
            {
                result = DIRECTION.UP;
            }
            else if(targetDown)
            {
                result = DIRECTION.DOWN;
            }
        }
        else if(above)
        {
            // Example: the enemy is above the box and the target is below its bottom edge, so the
            // result is DOWN. A target that is also above gives NONE with firstPriority.
            if(targetUp && firstPriority)
            {
                result = DIRECTION.NONE;
            }
            else if(targetDown)
            {
                result = DIRECTION.DOWN;
            }
            else if(targetInLeft)
            {
                result = DIRECTION.LEFT;
            }
            else if(targetInRight)
            {
                result = DIRECTION.RIGHT;
            }
        }
        else if(below)
        {
            if(targetDown && firstPriority)
            {
                result = DIRECTION.NONE;
            }
            else if (targetUp)
            {
                result = DIRECTION.UP;
            }
            else if (targetInLeft)
            {
                result = DIRECTION.LEFT;
            }
            else if (targetInRight)
            {
                result = DIRECTION.RIGHT;
            }
        }

        return result;
    }

    /// <summary>
    /// Each setter writes one axis only; the other axis of v2_directionSelected is left as it was.
    /// </summary>
    public void SetRight()
    {
        v2_directionSelected.x = 1;
    }

    public void SetLeft()
    {
        v2_directionSelected.x = -1;
    }

    public void SetUp()
    {
        v2_directionSelected.y = 1;
    }

    public void SetDown()
    {
        v2_directionSelected.y = -1;
    }

    /// <summary>
    /// Editor-only display of the probe points as spheres of radius 5. Right probes are red, left
    /// blue, up green and down magenta; null entries are skipped.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        float radius = 5f;
        Vector3 left = Vector3.zero;
        Vector3 right = Vector3.zero;
        if(list_rightRefs != null)
        {
            Gizmos.color = Color.red;
            for(int i = 0; i < list_rightRefs.Count; ++i)
            {
                if(list_rightRefs[i] == null)
                {
                    continue;
                }
                Gizmos.DrawSphere(list_rightRefs[i].transform.position, radius);
            }
        }
        if(list_leftRefs != null)
        {
            Gizmos.color = Color.blue;
            for(int i = 0; i < list_leftRefs.Count; ++i)
            {
                if(list_leftRefs[i] == null)
                {
                    continue;
                }
                Gizmos.DrawSphere(list_leftRefs[i].transform.position, radius);
            }
        }
        if(list_upRefs != null)
        {
            Gizmos.color = Color.green;
            for(int i = 0; i < list_upRefs.Count; ++i)
            {
                if(list_upRefs[i] == null)
                {
                    continue;
                }
                Gizmos.DrawSphere(list_upRefs[i].transform.position, radius);
            }
        }
        if(list_downRefs != null)
        {
            Gizmos.color = Color.magenta;
            for(int i = 0; i < list_downRefs.Count; ++i)
            {
                if(list_downRefs[i] == null)
                {
                    continue;
                }
                Gizmos.DrawSphere(list_downRefs[i].transform.position, radius);
            }
        }
    }
    #endregion
}
