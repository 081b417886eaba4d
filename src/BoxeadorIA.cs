/*
 * Runs the per-frame AI for one enemy: each frame Update checks that this instance owns its
 * NormalPlayerController and has a target, turns it toward the target, and runs the peek, stay and
 * dodge checks. It then rolls an attack type and passes control down a chain of action methods.
 * GenericAction walks toward the target and switches the action to ATTACK once the chosen attack's
 * start condition holds. AttackAction then carries the attack out until it returns the action to
 * HUNT. The methods share enum_attack, b_selectAttack, b_blitzAvance and inherited timers. A new
 * attack is rolled only when b_selectAttack has been raised again.
 */
using UnityEngine;

/// <summary>
/// Enemy subclass that overrides the per-frame update, the animation-completed callback and the
/// attack and generic actions of the base AI.
/// </summary>
public class BoxeadorIA : Enemy 
{
    /// <summary>
    /// Set of posible attacks for this enemy type.
    /// </summary>
    public enum ATTACK_TYPE
    {
        /// <summary>
        /// SelectAttack fills its probability buckets in this same order: punch, grab, blitz, then
        /// change side.
        /// </summary>
        PUNCH = 0,
        GRAB = 1,
        BLITZ_PUNCH = 2,
        CHANGE_SIDE = 3
    }

    /// <summary>
    /// GenericAction starts a punch only within f_punchMinDistance. AttackAction gives up only at
    /// f_punchMaxDistance or beyond, so a gap between the two keeps the enemy punching while the
    /// target drifts slightly. For example, with min 1 and max 2, punching starts at 0.9 and
    /// continues at 1.5.
    /// </summary>
    [Header("Punch Attack")]
    [Header("Boxeador IA Setup")]
    /// <summary>
    /// This is the distance needed to select the move.
    /// </summary>
    public float f_punchMinDistance;
    /// <summary>
    /// This is the distance after enemy hunts the target.
    /// </summary>
    public float f_punchMaxDistance;
    /// <summary>
    /// This is the time beetween two punches
    /// </summary>
    public float f_timeToPunchAttack;

    /// <summary>
    /// Also loaded as the first delay when GenericAction enters the grab attack, so the first press
    /// waits one full interval.
    /// </summary>
    [Header("Grab Attack")]
    /// <summary>
    /// This is the time needed to press grab key while the player is grabed.
    /// </summary>
    public float f_timeToGrabAttack;

    /// <summary>
    /// Blitz uses these in order. The enemy backs off until it is at least f_startBlitzDistance
    /// away and on the target's lane. On the way back it starts running within f_blitzRunDistance,
    /// and punches within f_blitzAttackDistance once running.
    /// </summary>
    [Header("Blitz Attack")]
    /// <summary>
    /// Distance where the blitz attack starts.
    /// </summary>
    public float f_startBlitzDistance;
    /// <summary>
    /// Distance where te blitz run starts.
    /// </summary>
    public float f_blitzRunDistance;
    /// <summary>
    /// Distance where the blitz attack is executed.
    /// </summary>
    public float f_blitzAttackDistance;

    /// <summary>
    /// The four chances are stacked as cumulative bounds over a roll of 0 to 99 in SelectAttack.
    /// Any part of the range they do not cover falls back to PUNCH.
    /// </summary>
    [Header("Attack Perc")]
    [Range(0, 100)]
    /// <summary>
    /// Percentage of chance of do a punch move.
    /// </summary>
    public int i_punchChance;

    [Range(0, 100)]
    /// <summary>
    /// Percentage of grab chance.
    /// </summary>
    public int i_grabChance;
    [Range(0, 100)]
    /// <summary>
    /// Percentage of blitz attack
    /// </summary>
    public int i_blitzChance;
    [Range(0, 100)]
    /// <summary>
    /// Percentage of change side
    /// </summary>
    public int i_changeSideChance;

    /// <summary>
    /// Selected attack type.
    /// </summary>
    private BoxeadorIA.ATTACK_TYPE enum_attack;
    private bool b_rightOrientation;
    /// <summary>
    /// true if this enemy is running on blitz attack.
    /// </summary>
    private bool b_blitzAvance;
    /// <summary>
    /// True if this enemy must select new attack for last action.
    /// </summary>
    private bool b_selectAttack = true;

    /// <summary>
    /// Update this instance.
    /// </summary>
    public override void Update()
    {
        // Inherited per-frame logic runs before any of the decisions below.
        base.Update();

        IAUserInput iaInput = GetIAUserInput();
        NormalPlayerController normalPlayer = null;
        NormalPlayerController normalCurrentTarget = GetCurrentTarget();

        // The AI works only when the controlled character is a NormalPlayerController; any other
        // controller ends the frame at the next check.
        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            normalPlayer = (NormalPlayerController)GetPlayerController();
        }

        if (iaInput == null || normalPlayer == null)
            return;

        // Only the owning instance drives the AI; on other instances the input is left as it is.
        if (normalPlayer.GetPlayerIsOwner() == false)
            return;

        // Input and the selected direction are cleared every frame, so each press or direction set
        // below lasts a single frame unless set again.
        iaInput.ResetAll();
        v2_directionSelected = Vector2.zero;

        //Comprueba si tiene objetivo seleccionado
        if (normalCurrentTarget == null)
        {
            // With no target the action and stay timer are cleared and a new target is requested;
            // nothing else runs this frame.
            SetCurrentAction(IA_ACTION.NONE);
            f_currentStayTime = 0;
            GetNewTarget();
            return;
        }

        // A NONE action with a target present also asks for a new target before continuing.
        if (GetCurrentAction() == IA_ACTION.NONE)
        {
            GetNewTarget();
        }

        #region Si el target se ha rendido o esta muerto la IA deja de funcionar
        // These states are read from this enemy's own character, not the target. Unless it is
        // peeking, the action is reset and both the dodge test and attack selection are re-armed,
        // so a fresh attack is rolled once it can act again.
        if (normalPlayer.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED || normalPlayer.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME ||
                normalPlayer.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || normalPlayer.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
        {
            if (GetCurrentAction() != IA_ACTION.PEEKING)
            {
                SetCurrentAction(IA_ACTION.NONE);
                b_authorizeDodgeTest = true;
                b_selectAttack = true;
                return;
            }
        }

        // NONE at this point means the state check above cleared the action, so the rest of the
        // frame is skipped.
        if (GetCurrentAction() == IA_ACTION.NONE)
            return;
        #endregion

        #region Algoritmo de orientación del enemigo
        // Direction is self minus target, so positive x means the enemy stands to the right of the
        // target. For example, self at x 5 and target at x 3 gives 2.
        Vector2 v2_directionToTarget = normalPlayer.GetGroundReference() - normalCurrentTarget.GetGroundReference();
        Vector2 v2_distanceToTarget = new Vector2(Mathf.Abs(v2_directionToTarget.x), Mathf.Abs(v2_directionToTarget.y));

        //Comprueba si el target esta en el mismo plano en el eje vertical
        bool b_walkToTargetLane = Mathf.Abs(v2_directionToTarget.y) <= v2_alignLaneMargin.y ? true : false;
        //Obtiene las restricciones de paso del player
        AABBObject aabb_movimentLimit = normalPlayer.GenerateWalkArea();

        // Without a walk area there are no vertical bounds to move within, so the frame ends.
        if (aabb_movimentLimit == null)
            return;

        float f_yMin = aabb_movimentLimit.GetLowerLeftPoint().y;
        float f_yMax = aabb_movimentLimit.GetUpperRightPoint().y;

        //Comprueba si el jugador se puede girar.
        if ((normalPlayer.InAir == false) && (normalPlayer.InForcedMovimentation == false)
            && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE
            && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY
            && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK
            && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED)
        {
            // The enemy turns only when grounded, not forced-moving and in none of the listed
            // states. When x is exactly 0, the current facing is kept.
            if (v2_directionToTarget.x > 0)
            {
                normalPlayer.ForceOrientation(false);
            }
            else if (v2_directionToTarget.x < 0)
            {
                normalPlayer.ForceOrientation(true);
            }
        }
        #endregion

        #region comprueba si se ejecutara el peek
        // While the inherited peek runs, every other block is skipped. Otherwise the peek timer is
        // reset so the next peek starts from zero.
        if (PeekingAction() == true)
        {
            return;
        }
        f_peekingTime = 0;
        #endregion
        #region StayAction Control Block
        // While stay time remains, the action is pinned to STAY and counted down by frame time.
        // When it runs out, dodge and attack selection are re-armed and the enemy moves to
        // PEEKING.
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

        // Catches a STAY action that has no time left, for example one set with a zero timer, and
        // moves it on to PEEKING.
        if (f_currentStayTime <= 0 && GetCurrentAction() == IA_ACTION.STAY)
        {
            SetCurrentAction(IA_ACTION.PEEKING);
        }
        #endregion

        #region Dodge Test Block
        // Taking damage while not dodging cancels any stay. Only one dodge roll happens per
        // authorization, because the flag stays false until a stay expiry or a state reset raises
        // it again.
        if (normalPlayer.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE && f_currentDodgeTime == 0)
        {
            f_currentStayTime = 0;
            if (b_authorizeDodgeTest)
            {
                b_authorizeDodgeTest = false;
                if (RandomTest(i_dodgePercentage) == true)
                {
                    SetCurrentAction(IA_ACTION.DODGE);
                    f_currentDodgeTime = f_maxDodgeTime;
                    // Picks the vertical direction of the dodge with even odds.
                    b_upDirectionInDodge = RandomTest(50);
                    f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
                }
            }
        }

        // A pre-emptive dodge is rolled when the target is attacking, shares the lane, is within
        // f_checkDodgeMinDistance horizontally, and the two characters have different facings. The
        // condition on the next line is an exclusive-or of their orientations.
        if (normalCurrentTarget.AttackInAction && b_walkToTargetLane && GetCurrentAction() != IA_ACTION.DODGE && v2_distanceToTarget.x <= f_checkDodgeMinDistance)
        {
            if ((normalCurrentTarget.OrientationIsRight && !normalPlayer.OrientationIsRight) || (!normalCurrentTarget.OrientationIsRight && normalPlayer.OrientationIsRight))
            {
                f_currentStayTime = 0;
                if (b_authorizeDodgeTest)
                {
                    b_authorizeDodgeTest = false;
                    if (RandomTest(i_dodgePercentage) == true)
                    {
                        // Any run is ended before the dodge begins.
                        normalPlayer.StopRun();
                        SetCurrentAction(IA_ACTION.DODGE);
                        f_currentDodgeTime = f_maxDodgeTime;
                        b_upDirectionInDodge = RandomTest(50);
                        f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
                    }
                }
            }
        }

        // While dodge time remains, the action stays DODGE and further dodge rolls are blocked.
        if (f_currentDodgeTime > 0)
        {
            SetCurrentAction(IA_ACTION.DODGE);
            b_authorizeDodgeTest = false;
        }
        #endregion

        #region Change Side Block
        // The attack is re-rolled only when the flag is raised. That happens on stay expiry, the
        // state reset above, a blitz punch landing, or the end of a change-side move.
        if (b_selectAttack == true)
        {
            enum_attack = SelectAttack();
            b_selectAttack = false;
        }

        // True when the enemy's x is less than or equal to the target's x, false when it is
        // greater.
        bool b_enemyInRightSide = false;

        if (v2_directionToTarget.x > 0)
        {
            b_enemyInRightSide = false;
        }
        else
        {
            b_enemyInRightSide = true;
        }

        // When the enemy crosses to the target's other side during a change-side move,
        // b_changeSide is cleared and the withdrawal countdown starts. A crossing during a blitz
        // aborts it instead: the run stops and the blitz becomes a change-side move with the
        // after-attack time limit. Other attacks ignore the crossing.
        if (b_enemyInRightSide != b_enemyInRightSideInLastFrame)
        {
            if (enum_attack == ATTACK_TYPE.CHANGE_SIDE && b_changeSide)
            {
                b_changeSide = false;
                f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSide;
            }
            else if (enum_attack == ATTACK_TYPE.BLITZ_PUNCH)
            {
                normalPlayer.StopRun();
                enum_attack = ATTACK_TYPE.CHANGE_SIDE;
                b_changeSide = false;
                f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSideAfterAttack;
            }
        }

        // Stored so the next frame can detect a crossing.
        b_enemyInRightSideInLastFrame = b_enemyInRightSide;
        #endregion

        //El target no esta aturdido, el enemigo puede retroceder si pasa por el lado
        if (normalCurrentTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && normalCurrentTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY)
        {
            // This flag is only ever raised here, never cleared in this class.
            b_selectVerticalDirectionInWalkBackAction = true;
        }

        #region Default Actions
        // Priority chain: the first action that returns true ends the frame. MakeMove is called
        // only after the attack and generic actions, which are the two that set directions and
        // presses here.
        if (StayAction()) { return; }
        if (DodgeAction()) { return; }
        if (TargetStunAction()) { return; }
        if (TargetDeadAction()) { return; }
        if (AttackAction()) { MakeMove(); return; }
        if (GenericAction()) { MakeMove(); return; }
        #endregion
    }

    /// <summary>
    /// Sets the enemy orientation when a enemy animation Completed.
    /// </summary>
    /// <param name="animator">Current animator.</param>
    /// <param name="clip">Current clip.</param>
    protected override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        // Repeats Update's facing rule when an animation clip finishes, with the same ground,
        // movement and state limits. The input is fetched only to be null-checked.
        IAUserInput iaInput = GetIAUserInput();
        NormalPlayerController normalPlayer = null;
        NormalPlayerController normalCurrentTarget = GetCurrentTarget();

        if (normalCurrentTarget == null)
        {
            return;
        }

        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            normalPlayer = (NormalPlayerController)GetPlayerController();
        }

        if (iaInput == null || normalPlayer == null)
            return;

        Vector2 v2_directionToTarget = normalPlayer.GetGroundReference() - normalCurrentTarget.GetGroundReference();

        //Comprueba si el jugador se puede girar.
        if ((normalPlayer.InAir == false) && (normalPlayer.InForcedMovimentation == false)
            && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE
            && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY
            && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK
            && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB && normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED)
        {
            if (v2_directionToTarget.x > 0)
            {
                normalPlayer.ForceOrientation(false);
            }
            else if (v2_directionToTarget.x < 0)
            {
                normalPlayer.ForceOrientation(true);
            }
        }
    }

    /// <summary>
    /// Attacks the action.
    /// </summary>
    /// <returns><c>true</c>, if action is executing, <c>false</c> otherwise.</returns>
    protected override bool AttackAction()
    {
        // Runs only while the action is ATTACK; otherwise the chain moves on to GenericAction.
        if (GetCurrentAction() != IA_ACTION.ATTACK)
        {
            return false;
        }

        IAUserInput iaInput = GetIAUserInput();
        NormalPlayerController normalPlayer = null;
        NormalPlayerController normalCurrentTarget = GetCurrentTarget();

        if (GetCurrentTarget() == null)
        {
            return false;
        }

        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            normalPlayer = (NormalPlayerController)GetPlayerController();
        }

        if (iaInput == null || normalPlayer == null)
            return false;

        #region Algoritmo de orientación del enemigo
        Vector2 v2_directionToTarget = normalPlayer.GetGroundReference() - normalCurrentTarget.GetGroundReference();
        Vector2 v2_distanceToTarget = new Vector2(Mathf.Abs(v2_directionToTarget.x), Mathf.Abs(v2_directionToTarget.y));

        //Comprueba si el target esta en el mismo plano en el eje vertical
        bool b_walkToTargetLane = Mathf.Abs(v2_directionToTarget.y) <= v2_alignLaneMargin.y ? true : false;
        //Obtiene las restricciones de paso del player
        AABBObject aabb_movimentLimit = normalPlayer.GenerateWalkArea();

        if (aabb_movimentLimit == null)
            return false;

        // Vertical bounds of the walk area; SetUp and SetDown below are skipped once the enemy
        // reaches them.
        float f_yMin = aabb_movimentLimit.GetLowerLeftPoint().y;
        float f_yMax = aabb_movimentLimit.GetUpperRightPoint().y;
        #endregion

        //Comprueba si el player esta siendo capturado y el tipo de ataque no es Grab
        if (normalPlayer.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB && enum_attack != ATTACK_TYPE.GRAB)
        {
            //Funcion utilizada en el blitz attack para comprueba el avance
            b_blitzAvance = false;
            normalPlayer.StopRun();
            enum_attack = ATTACK_TYPE.GRAB;
        }

        // Walk-back is cleared on every call; only the blitz wind-up sets it again.
        normalPlayer.InWalkBack = false;

        switch (enum_attack)
        {
            #region Punch Attack
            case ATTACK_TYPE.PUNCH:
                //Si el player se aleja o se ha salido del plano
                if (v2_distanceToTarget.x >= f_punchMaxDistance || !b_walkToTargetLane)
                {
                    SetCurrentAction(IA_ACTION.HUNT);
                    f_currentTimeToAttack = 0;
                }
                else
                {
                    f_currentTimeToAttack -= Time.deltaTime;

                    if (f_currentTimeToAttack <= 0)
                    {
                        iaInput.PunchPressed = true;
                        f_currentTimeToAttack = f_timeToPunchAttack;
                    }
                }
                
                break;
            #endregion
            #region Grab Attack
            case ATTACK_TYPE.GRAB:
                //Si el player ha sido liberado
                if (normalPlayer.GetPlayerCapturedByMe() == null || normalPlayer.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB)
                {
                    SetCurrentAction(IA_ACTION.HUNT);
                    f_currentTimeToAttack = 0;
                }
                else
                {
                    f_currentTimeToAttack -= Time.deltaTime;

                    if (f_currentTimeToAttack <= 0)
                    {
                        iaInput.PunchPressed = true;
                        f_currentTimeToAttack = f_timeToGrabAttack;
                    }
                }
                
                break;
            #endregion
            #region Blitz Attack
            case ATTACK_TYPE.BLITZ_PUNCH:
                //Comprobará que no esta en su mismo eje para alinearse
                if (!b_walkToTargetLane)
                {
                    if (v2_directionToTarget.y < 0)
                    {
                        if (normalPlayer.GetGroundReference().y < f_yMax)
                        {
                            this.SetUp();
                        }
                    }
                    else if (v2_directionToTarget.y > 0)
                    {
                        if (normalPlayer.GetGroundReference().y > f_yMin)
                        {
                            this.SetDown();
                        }
                    }
                }

                //En caso de que el blitz no haya empezado hara el alineamiento y saltara hacia el target
                if (!b_blitzAvance)
                {
                    normalPlayer.InWalkBack = true;
                    if (v2_directionToTarget.x > 0)
                    {
                        this.SetRight();
                    }
                    else
                    {
                        this.SetLeft();
                    }

                    if (v2_distanceToTarget.x >= f_startBlitzDistance && b_walkToTargetLane)
                    {
                        b_blitzAvance = true;
                    }
                }
                //En caso de que ya se haya pulsado el salto este comprobara si el player ha aterrizado y empezara a correr hacia el
                else
                {
                    // Advance phase: the enemy walks back toward the target, forces a run inside
                    // f_blitzRunDistance, and punches inside f_blitzAttackDistance only while
                    // running and on the lane. The punch re-arms attack selection and the wind-up.
                    if (v2_directionToTarget.x > 0)
                    {
                        this.SetLeft();
                    }
                    else
                    {
                        this.SetRight();
                    }

                    //Si el player no esta corriendo esta comprobara cuando el enemigo debe correr hacia los lados
                    if (!normalPlayer.InRun)
                    {
                        if (v2_distanceToTarget.x <= f_blitzRunDistance)
                        {
                            normalPlayer.ForceRun();
                        }
                    }
                    else
                    {
                        if (v2_distanceToTarget.x <= f_blitzAttackDistance && b_walkToTargetLane)
                        {
                            iaInput.PunchPressed = true;
                            b_selectAttack = true;
                            b_blitzAvance = false;
                        }
                    }
                }
                break;
            #endregion
            #region Change Side
            // While b_changeSide is set, the enemy walks toward and past the target, stepping away
            // from its lane. Going up, it climbs until it is f_changeSideLane above the target.
            // Going down, it descends until the vertical gap reaches f_changeSideLane. Either way
            // it is bounded by the walk area. The break applies only in this case; otherwise
            // control falls into the withdrawal below.
            case ATTACK_TYPE.CHANGE_SIDE:
            default:
                if (b_changeSide)
                {
                    normalPlayer.StopRun();
                    //Comprobara dependiendo del side hacia que lado debe caminar.
                    if (b_upDirectionInDodge && v2_directionToTarget.y < f_changeSideLane)
                    {
                        if (normalPlayer.GetGroundReference().y < f_yMax)
                        {
                            this.SetUp();
                        }
                    }
                    else if (!b_upDirectionInDodge && Mathf.Abs(v2_distanceToTarget.y) < f_changeSideLane)
                    {
                        if (normalPlayer.GetGroundReference().y > f_yMin)
                        {
                            this.SetDown();
                        }
                    }

                    if (v2_directionToTarget.x > 0)
                    {
                        this.SetLeft();
                    }
                    else
                    {
                        this.SetRight();
                    }

                    break;
                }
            #endregion
                //Modo por defecto del enemigo cuando el target se aleja
                if (v2_directionToTarget.x > 0)
                {
                    this.SetRight();
                }
                else
                {
                    this.SetLeft();
                }

                //Comprueba la distancia despues del cross para si es necesario volver a su linea de ataque.
                if (Mathf.Abs(v2_directionToTarget.x) > f_distanceAfterChangeSide && !b_walkToTargetLane)
                {
                    if (v2_directionToTarget.y < 0)
                    {
                        if (normalPlayer.GetGroundReference().y < f_yMax)
                        {
                            this.SetUp();
                        }
                    }
                    else if (v2_directionToTarget.y > 0)
                    {
                        if (normalPlayer.GetGroundReference().y > f_yMin)
                        {
                            this.SetDown();
                        }
                    }
                }

                //Comprueba si debe de dejar de ignorar al player por el comportamiento de cruze debido a que se ha movido mucho hacia los lados.
                f_currentLimitTimeToStopChangeSide -= Time.deltaTime;
                if (Mathf.Abs(v2_directionToTarget.x) > f_finalDistanceAfterChangeSide || f_currentLimitTimeToStopChangeSide <= 0)
                {
                    f_currentLimitTimeToStopChangeSide = 0;
                    b_selectAttack = true;
                    SetCurrentAction(IA_ACTION.HUNT);
                    return true;
                }
                break;
        }

        // Returning true makes Update call MakeMove and end the frame.
        return true;
    }

    /// <summary>
    /// Generic Action.
    /// </summary>
    /// <returns><c>true</c>, if action is executing, <c>false</c> otherwise.</returns>
    protected override bool GenericAction()
    {
        // Moves the enemy toward the target and promotes the action to ATTACK when the selected
        // attack's start condition holds. It returns true whenever the input, controller, target
        // and walk area are all present.
        IAUserInput iaInput = GetIAUserInput();
        NormalPlayerController normalPlayer = null;
        NormalPlayerController normalCurrentTarget = GetCurrentTarget();

        if (GetCurrentTarget() == null)
        {
            return false;
        }

        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            normalPlayer = (NormalPlayerController)GetPlayerController();
        }

        if (iaInput == null || normalPlayer == null)
            return false;

        #region Algoritmo de orientación del enemigo
        Vector2 v2_directionToTarget = normalPlayer.GetGroundReference() - normalCurrentTarget.GetGroundReference();
        Vector2 v2_distanceToTarget = new Vector2(Mathf.Abs(v2_directionToTarget.x), Mathf.Abs(v2_directionToTarget.y));

        //Comprueba si el target esta en el mismo plano en el eje vertical
        bool b_walkToTargetLane = Mathf.Abs(v2_directionToTarget.y) <= v2_alignLaneMargin.y ? true : false;
        //Obtiene las restricciones de paso del player
        AABBObject aabb_movimentLimit = normalPlayer.GenerateWalkArea();

        if (aabb_movimentLimit == null)
            return false;

        // Walk-area bounds clamp the vertical approach below.
        float f_yMin = aabb_movimentLimit.GetLowerLeftPoint().y;
        float f_yMax = aabb_movimentLimit.GetUpperRightPoint().y;
        #endregion

        normalPlayer.InWalkBack = false;

        // The enemy steps one direction per frame toward the target's lane, unless it is already
        // at the walk area's edge on that side.
        if (b_walkToTargetLane == false)
        {
            if (v2_directionToTarget.y < 0)
            {
                if (normalPlayer.GetGroundReference().y < f_yMax)
                {
                    this.SetUp();
                }
            }
            else if (v2_directionToTarget.y > 0)
            {
                if (normalPlayer.GetGroundReference().y > f_yMin)
                {
                    this.SetDown();
                }
            }
        }

        // The horizontal approach stops inside v2_alignLaneMargin.x, except for a grab, which
        // keeps closing until f_grabDistance. For example, with a margin of 1.5 and a grab
        // distance of 0.5, a gap of 1.0 stops a punch approach but not a grab approach.
        if(Mathf.Abs(v2_directionToTarget.x) > v2_alignLaneMargin.x || (enum_attack == ATTACK_TYPE.GRAB && Mathf.Abs(v2_directionToTarget.x) > f_grabDistance))
        {
            if (v2_directionToTarget.x > 0)
            {
                this.SetLeft();
            }
            else
            {
                this.SetRight();
            }
        }

        switch (enum_attack)
        {
            // Loading the full interval here means the first punch comes one interval after ATTACK
            // begins.
            case ATTACK_TYPE.PUNCH:
                if (v2_distanceToTarget.x <= f_punchMinDistance && b_walkToTargetLane)
                {
                    SetCurrentAction(IA_ACTION.ATTACK);
                    f_currentTimeToAttack = f_timeToPunchAttack;
                }

                break;

            case ATTACK_TYPE.GRAB:
                // The grab attack begins only once the character is already in GRAB state; this
                // method presses nothing to start it.
                if (normalPlayer.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB)
                {
                    SetCurrentAction(IA_ACTION.ATTACK);
                    f_currentTimeToAttack = f_timeToGrabAttack;
                }
                break;

            // Blitz enters ATTACK at once with the wind-up phase reset; all of its movement
            // happens in AttackAction.
            case ATTACK_TYPE.BLITZ_PUNCH:
                SetCurrentAction(IA_ACTION.ATTACK);
                b_blitzAvance = false;
                break;

            case ATTACK_TYPE.CHANGE_SIDE:
                // Within f_startChangeSideDistance, a vertical side is chosen with even odds and
                // the crossing starts.
                if (v2_distanceToTarget.x <= f_startChangeSideDistance)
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
    /// Selects new attack in a list of posible attacks.
    /// </summary>
    /// <returns>The attack.</returns>
    private ATTACK_TYPE SelectAttack()
    {
        ATTACK_TYPE enumRetValue = ATTACK_TYPE.PUNCH;
        // Unity's integer Range excludes its upper bound, so the roll is 0 to 99.
        int i_soulderToSelectAttack = UnityEngine.Random.Range(0, 100);
        int i_percentageUpperBound = this.i_punchChance;

        bool b_isSelectedAttack = false;
        
        // Buckets are cumulative. With punch 40, grab 20, blitz 25 and change side 15, a roll of
        // 37 gives PUNCH, 55 gives GRAB, 70 gives BLITZ_PUNCH and 90 gives CHANGE_SIDE. A zero
        // chance leaves its bucket empty.
        if (i_soulderToSelectAttack < i_percentageUpperBound)
        {
            enumRetValue = ATTACK_TYPE.PUNCH;
            b_isSelectedAttack = true;
        }

        i_percentageUpperBound += this.i_grabChance;
        //Attack selection hasnt been resolved
        if (!b_isSelectedAttack && i_soulderToSelectAttack < i_percentageUpperBound)
        {
            enumRetValue = ATTACK_TYPE.GRAB;
            b_isSelectedAttack = true;
        }

        i_percentageUpperBound += this.i_blitzChance;
        //Attack selection hasnt been resolved
        if (!b_isSelectedAttack && i_soulderToSelectAttack < i_percentageUpperBound)
        {
            enumRetValue = ATTACK_TYPE.BLITZ_PUNCH;
            b_isSelectedAttack = true;
        }

        i_percentageUpperBound += this.i_changeSideChance;
        //Attack selection hasnt been resolved
        if (!b_isSelectedAttack && i_soulderToSelectAttack < i_percentageUpperBound)
        {
            enumRetValue = ATTACK_TYPE.CHANGE_SIDE;
            b_isSelectedAttack = true;
        }

        // Rolls above the sum of the chances select nothing and fall back to the PUNCH default.
        // For example, with each chance at 20, rolls 80 to 99 give PUNCH.
        return enumRetValue;
    }
}
