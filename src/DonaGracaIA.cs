/*
 * Drives a computer-controlled fighter by writing button and direction flags into its AI input
 * each frame, choosing between punch, grab and side-switch attacks. Update checks the controller
 * and target and turns the fighter to face the target. It then runs a fixed priority chain:
 * peeking, waiting, dodging, target-stunned and target-dead handling, and finally AttackAction or
 * GenericAction, which call MakeMove when they handle the frame. GenericAction closes the distance
 * and switches the action to ATTACK once the rolled attack's start condition holds. AttackAction
 * then times the presses and goes back to HUNT when that condition fails. enum_attack and
 * b_selectAttack carry the chosen attack across frames: SelectAttack rolls it once, and it is kept
 * until b_selectAttack is set again or AttackAction forces GRAB.
 */
using UnityEngine;
using XInputDotNetPure;

public class DonaGracaIA : Enemy
{
    #region Enum
    /// <summary>
    /// Attack choices rolled by SelectAttack. CHANGE_SIDE walks past the target while offset from
    /// its lane, then backs away on the far side before a new attack is rolled.
    /// </summary>
    public enum ATTACK_TYPE
    {
        PUNCH,
        GRAB,
        CHANGE_SIDE
    };
    #endregion

    #region Public Var
    [Header("DonaGraca IA Setup")]
    [Header("DonaGraca Attack")]
    public float f_punchMinDistance;
    public float f_punchMaxDistance;
    /// <summary>
    /// Interval between punch presses. GenericAction preloads the countdown with it, so the first
    /// press also waits one full interval.
    /// </summary>
    public float f_timeToPunchAttack;
    [Header("Grab Attack")]
    public float f_timeToGrabAttack;
    [Header("Attack Perc")]
    [Range(0, 100)]
    public int i_punchChance;
    [Range(0, 100)]
    public int i_grabChance;
    [Range(0, 100)]
    public int i_changeSideChance;
    #endregion

    #region Private Var
    /// <summary>
    /// Attack kept across frames. GenericAction and AttackAction read it to pick range checks and
    /// presses.
    /// </summary>
    ATTACK_TYPE enum_attack;
    /// <summary>
    /// Starts true so the first frame that reaches attack selection rolls an attack. It is set true
    /// again on stun or capture, when a wait ends, and when a side change finishes.
    /// </summary>
    bool  b_selectAttack = true;
    #endregion

    #region Unity Methods
    public override void Update()
    {
        #region Validation
        base.Update();

        IAUserInput iaUserInput = GetIAUserInput();
        NormalPlayerController normalPlayerController = null;
        NormalPlayerController currentTarget = GetCurrentTarget();

        // Only a NormalPlayerController can be driven. Any other controller leaves this null, and
        // the frame exits below.
        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            normalPlayerController = (NormalPlayerController)GetPlayerController();
        }

        if (iaUserInput == null || normalPlayerController == null)
            return;

        // Returns before ResetAll, so a non-owner's inputs are left untouched.
        if (!normalPlayerController.GetPlayerIsOwner())
        {
            return;
        }

        // Inputs and direction are cleared on every driven frame, so any button or direction the
        // later actions want must be set again each frame.
        iaUserInput.ResetAll();
        v2_directionSelected = Vector2.zero;

        if (currentTarget == null)
        {
            SetCurrentAction(IA_ACTION.NONE);
            f_currentStayTime = 0;
            GetNewTarget();
            return;
        }

        // Retargeting only while idle keeps the same target through an engagement.
        if (GetCurrentAction() == IA_ACTION.NONE) //Se não estiver atacando, selecione o melhor target
        {
            GetNewTarget();
        }

        if (normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED || //Ou foi capturado, levou um stun ou está no dead time, não faça mais nada
            normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME ||
            normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN ||
            normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
        {
            // While disabled, the AI drops to NONE and re-arms dodge and attack selection. PEEKING
            // is the exception, and processing then continues.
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

        // distance is self minus target: positive x means this fighter is right of the target, and
        // negative y means the target is above. Example: self (5,2) and target (3,4) give (2,-2).
        // With v2_alignLaneMargin.y = 0.5 that target is off lane.
        Vector2 distance = normalPlayerController.GetGroundReference() - currentTarget.GetGroundReference();
        Vector2 distanceAbs = new Vector2(Mathf.Abs(distance.x), Mathf.Abs(distance.y));
        bool targetOnLane;
        if (Mathf.Abs(distance.y) <= v2_alignLaneMargin.y)
        {
            targetOnLane = true;
        }
        else
        {
            targetOnLane = false;
        }

        // The walk area's y bounds stop SetUp and SetDown from pushing the fighter outside it.
        AABBObject areaWalk = normalPlayerController.GenerateWalkArea();
        if (areaWalk == null)
        {
            return;
        }
        float yMin = areaWalk.GetLowerLeftPoint().y;
        float yMax = areaWalk.GetUpperRightPoint().y;

        if (!normalPlayerController.InAir &&
            !normalPlayerController.InForcedMovimentation &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME) &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE) &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN) &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY) &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK) &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB) &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED))
        {
            // Facing is forced only when the fighter is grounded and free to act. A distance.x of
            // exactly 0 leaves orientation unchanged.
            if (distance.x > 0)
            {
                normalPlayerController.ForceOrientation(false);
            }
            else if (distance.x < 0)
            {
                normalPlayerController.ForceOrientation(true);
            }
        }

        #endregion

        #region Peeking Action
        //Se estiver em modo de cerco, faça isso
        if (PeekingAction())
        {
            return;
        }
        // The peeking timer restarts whenever peeking does not take the frame.
        f_peekingTime = 0;

        #endregion

        #region StayActionTest
        //Se tem tempo de espera, faça isso
        if (f_currentStayTime > 0)
        {
            SetCurrentAction(IA_ACTION.STAY);
            // Example: with 0.3 left and deltaTime 0.5, this reaches -0.2. The block then clamps
            // it to 0, re-arms dodge and attack selection, and returns to PEEKING.
            f_currentStayTime -= Time.deltaTime;
            if (f_currentStayTime <= 0)
            {
                b_authorizeDodgeTest = true;
                b_selectAttack = true;
                f_currentStayTime = 0;
                SetCurrentAction(IA_ACTION.PEEKING);
            }
        }

        //Se o delay chegou no zero, mas a ação era esperar. Refaça os testes
        if (f_currentStayTime <= 0 && GetCurrentAction() == IA_ACTION.STAY)
        {
            // Catches a STAY left over with no time remaining.
            SetCurrentAction(IA_ACTION.PEEKING);
        }

        #endregion

        #region DodgeActionTest
        //Se o personagem levou dano, teste a chance dele desviar
        if (normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE && f_currentDodgeTime == 0)
        {
            //Conseguiu desviar, cancela a parada
            f_currentStayTime = 0;
            // b_authorizeDodgeTest allows one roll per trigger until it is re-armed after stun,
            // capture or a finished wait. The wait is cancelled even if the roll fails.
            if (b_authorizeDodgeTest)
            {
                b_authorizeDodgeTest = false;
                if (RandomTest(i_dodgePercentage))
                {
                    SetCurrentAction(IA_ACTION.DODGE);
                    f_currentDodgeTime = f_maxDodgeTime;

                    //Altera a direcao do dodge
                    b_upDirectionInDodge = RandomTest(50);
                    //Reinicia o tempo de troca de direcao do dodge
                    f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
                }
            }
        }

        //Se o target está atacando, esta na mesma lane e a distância é menor que f_checkDodgeMinDistance, esquive (cuidado)
        if (currentTarget.AttackInAction && targetOnLane && GetCurrentAction() != IA_ACTION.DODGE && distanceAbs.x <= f_checkDodgeMinDistance)
        {
            //Se meu target estiver virado pra minha direção, faça mais uma verificação
            if ((currentTarget.OrientationIsRight && !normalPlayerController.OrientationIsRight) || (!currentTarget.OrientationIsRight && normalPlayerController.OrientationIsRight))
            {
                //Conseguiu desviar, cancela a parada
                f_currentStayTime = 0;
                if (b_authorizeDodgeTest)
                {
                    b_authorizeDodgeTest = false;
                    if (RandomTest(i_dodgePercentage))
                    {
                        // Running is stopped before dodging from the close-attack trigger.
                        normalPlayerController.StopRun();
                        SetCurrentAction(IA_ACTION.DODGE);
                        f_currentDodgeTime = f_maxDodgeTime;

                        //Altera a direcao do dodge
                        b_upDirectionInDodge = RandomTest(50);
                        //Reinicia o tempo de troca de direcao do dodge
                        f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
                    }
                }
            }
        }
        // A running dodge timer forces DODGE every frame and blocks new rolls until it ends.
        if (f_currentDodgeTime > 0)
        {
            SetCurrentAction(IA_ACTION.DODGE);
            b_authorizeDodgeTest = false;
        }
        #endregion

        #region SelectAttack
        if (b_selectAttack)
        {
            enum_attack = SelectAttack();
            b_selectAttack = false;
        }

        // True when distance.x <= 0, meaning the target is at or to the right of this fighter.
        bool enemyInRightSide = false;
        if (distance.x > 0)
        {
            enemyInRightSide = false;
        }
        else
        {
            enemyInRightSide = true;
        }

        // A flip of side during the approach phase of CHANGE_SIDE means the fighter has passed the
        // target. Clearing b_changeSide moves AttackAction into its retreat phase with a fresh
        // time limit.
        if (enemyInRightSide != b_enemyInRightSideInLastFrame)
        {
            if (enum_attack == ATTACK_TYPE.CHANGE_SIDE && b_changeSide)
            {
                //Interrompe o movimento
                b_changeSide = false;
                f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSide;
            }
        }
        b_enemyInRightSideInLastFrame = enemyInRightSide;

        #endregion

        if (currentTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && //Enquanto meu Inimigo está no stun ou recovery, eu não sei qual direção sair
            currentTarget.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY)
        {
            b_selectVerticalDirectionInWalkBackAction = true;
        }
        //Se tem que ficar parado, faça
        if (StayAction())
        {
            return;
        }

        //Se tem que desviar, faça isso
        if (DodgeAction())
        {
            return;
        }

        if (TargetStunAction()) //Se meu target está fora de combate, entre no momento de espera dele
        {
            return;
        }

        if (TargetDeadAction()) //Se meu target está morto, faça o movimento de dancinha da vitória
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
    /// Applies Update's facing rule again when a sprite animation finishes, under the same grounded
    /// and free-to-act conditions.
    /// </summary>
    protected override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        IAUserInput iaUserInput = GetIAUserInput();
        NormalPlayerController normalPlayerController = null;
        NormalPlayerController currentTarget = GetCurrentTarget();
        if (currentTarget == null)
        {
            return;
        }

        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            normalPlayerController = (NormalPlayerController)GetPlayerController();
        }

        if (iaUserInput == null || normalPlayerController == null)
            return;

        Vector2 distance = normalPlayerController.GetGroundReference() - currentTarget.GetGroundReference();
        if (!normalPlayerController.InAir &&
            !normalPlayerController.InForcedMovimentation &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME) &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE) &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN) &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY) &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK) &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB) &&
            (normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED))
        {
            if (distance.x > 0)
            {
                normalPlayerController.ForceOrientation(false);
            }
            else if (distance.x < 0)
            {
                normalPlayerController.ForceOrientation(true);
            }
        }
    }


    /// <summary>
    /// Runs only in ATTACK. It presses on a countdown while the attack's condition holds, and
    /// otherwise hands control back to HUNT. For CHANGE_SIDE it steers both movement phases.
    /// </summary>
    protected override bool AttackAction()
    {
        //Se não foi decidido que eu estou atacando, não estou:
        if (GetCurrentAction() != IA_ACTION.ATTACK)
        {
            return false;
        }

        IAUserInput iaUserInput = GetIAUserInput();
        NormalPlayerController normalPlayerController = null;
        NormalPlayerController currentTarget = GetCurrentTarget();
        if (GetCurrentTarget() == null)
        {
            return false;
        }
        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            normalPlayerController = (NormalPlayerController)GetPlayerController();
        }

        if (iaUserInput == null || normalPlayerController == null)
            return false;

        Vector2 distance = normalPlayerController.GetGroundReference() - currentTarget.GetGroundReference();
        Vector2 distanceAbs = new Vector2(Mathf.Abs(distance.x), Mathf.Abs(distance.y));
        bool targetOnLane;
        if (Mathf.Abs(distance.y) <= v2_alignLaneMargin.y)
        {
            targetOnLane = true;
        }
        else
        {
            targetOnLane = false;
        }

        AABBObject areaWalk = normalPlayerController.GenerateWalkArea();
        if (areaWalk == null)
        {
            return false;
        }
        float yMin = areaWalk.GetLowerLeftPoint().y;
        float yMax = areaWalk.GetUpperRightPoint().y;

        // If the controller entered GRAB while another attack was rolled, the attack becomes GRAB
        // so the capture is followed by presses.
        if (normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB && enum_attack != ATTACK_TYPE.GRAB)
        {
            normalPlayerController.StopRun();
            enum_attack = ATTACK_TYPE.GRAB;
        }

        //Caso eu tenha conseguido pegar o cara, eu posso voltar sem me preocupar
        normalPlayerController.InWalkBack = false;
        

        if (enum_attack == ATTACK_TYPE.PUNCH)
        {
            //Se a distancia do meu alvo for maior que a distância máxima pra usar esse ataque ou ele saiu da lane, volte a caçar
            if (distanceAbs.x >= f_punchMaxDistance || !targetOnLane)
            {
                SetCurrentAction(IA_ACTION.HUNT);
                f_currentTimeToAttack = 0;
            }

            else
            {

                // Example: with f_timeToPunchAttack 0.4, presses come about every 0.4s after
                // entering, because GenericAction preloads the timer. The reset discards any
                // overshoot below zero.
                f_currentTimeToAttack -= Time.deltaTime;
                //Se o tempo de ataque baixar, so ataque
                if (f_currentTimeToAttack <= 0)
                {
                    iaUserInput.PunchPressed = true;
                    f_currentTimeToAttack = f_timeToPunchAttack;
                }
            }
        }
        else if (enum_attack == ATTACK_TYPE.GRAB)
        {
            //Se grabar o player e o grab for cancelado, ataque novamente
            if (normalPlayerController.GetPlayerCapturedByMe() == null || normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB)
            {
                SetCurrentAction(IA_ACTION.HUNT);
                f_currentTimeToAttack = 0;
            }
            else
            {
                // Same countdown as the punch, but a press lands on the held player.
                f_currentTimeToAttack -= Time.deltaTime;
                //Se o tempo de ataque baixar, so ataque
                if (f_currentTimeToAttack <= 0)
                {
                    iaUserInput.PunchPressed = true;
                    f_currentTimeToAttack = f_timeToGrabAttack;
                }
            }
        }
        else if (enum_attack == ATTACK_TYPE.CHANGE_SIDE)
        {
            // Approach phase: b_changeSide is true from the start in GenericAction until Update
            // sees the side flip.
            if (b_changeSide)
            {
                //Para poder atacar, eu tenho que estar no alinhamento do inimigo também.
                if (b_upDirectionInDodge && distance.y < f_changeSideLane)
                {
                    if (normalPlayerController.GetGroundReference().y < yMax)
                        SetUp();
                }
                else if (!b_upDirectionInDodge && Mathf.Abs(distance.y) < f_changeSideLane)
                {
                    if (normalPlayerController.GetGroundReference().y > yMin)
                        SetDown();
                }
            
                //Troca de lado pro personagem dar o soco
                if (distance.x > 0)
                    SetLeft();
                else
                    SetRight();
            }
            else
            {
                // Retreat phase: after the flip, distance.x has changed sign, so this walks away
                // from the target on its far side.
                if (distance.x > 0)
                    SetRight();
                else
                    SetLeft();

                if (Mathf.Abs(distance.x) > f_distanceAfterChangeSide && !targetOnLane) //Se já está no X necessário, faça o Y
                {
                    //Correção sigular de Y
                    if (distance.y < 0)
                    {
                        if (normalPlayerController.GetGroundReference().y < yMax)
                            SetUp();
                    }
                    else if (distance.y > 0)
                    {
                        if (normalPlayerController.GetGroundReference().y > yMin)
                            SetDown();
                    }
                }

                // Counts down the limit that Update set when the side flipped.
                f_currentLimitTimeToStopChangeSide -= Time.deltaTime;

                //Caso tenha alcancado o lugar e tenha dado mais um soco e não tenha dado a scuffada
                if (Mathf.Abs(distance.x) > f_finalDistanceAfterChangeSide || f_currentLimitTimeToStopChangeSide <= 0)
                {
                    f_currentLimitTimeToStopChangeSide = 0;
                    b_selectAttack = true;
                    SetCurrentAction(IA_ACTION.HUNT);
                }
            }
        }
        // Returns true whenever the action is ATTACK and a target and walk area exist. Update then
        // calls MakeMove and skips GenericAction.
        return true;
    }

    /// <summary>
    /// Hunting movement: aligns vertically and closes horizontally, then switches to ATTACK when
    /// the rolled attack's start condition holds. Returns true whenever a target and walk area
    /// exist.
    /// </summary>
    protected override bool GenericAction()
    {
        IAUserInput iaUserInput = GetIAUserInput();
        NormalPlayerController normalPlayerController = null;
        NormalPlayerController currentTarget = GetCurrentTarget();
        if (GetCurrentTarget() == null)
        {
            return false;
        }

        if (GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
        {
            normalPlayerController = (NormalPlayerController)GetPlayerController();
        }
        if (iaUserInput == null || normalPlayerController == null)
            return false;

        Vector2 distance = normalPlayerController.GetGroundReference() - currentTarget.GetGroundReference();
        Vector2 distanceAbs = new Vector2(Mathf.Abs(distance.x), Mathf.Abs(distance.y));
        bool targetOnLane;
        if (Mathf.Abs(distance.y) <= v2_alignLaneMargin.y)
        {
            targetOnLane = true;
        }
        else
        {
            targetOnLane = false;
        }
        AABBObject areaWalk = normalPlayerController.GenerateWalkArea();
        if (areaWalk == null)
        {
            return false;
        }
        float yMin = areaWalk.GetLowerLeftPoint().y;
        float yMax = areaWalk.GetUpperRightPoint().y;

        
        //Caso eu tenha conseguido pegar o cara, eu posso voltar sem me preocupar
        normalPlayerController.InWalkBack = false;
        // Vertical alignment runs only off lane and is capped by the walk area's y bounds.
        if (!targetOnLane)
        {
            if (distance.y < 0) //Inimigo está acima
            {
                if (normalPlayerController.GetGroundReference().y < yMax)
                {
                    SetUp();
                }
            }
            else if (distance.y > 0) //Inimigo está abaixo
            {
                if (normalPlayerController.GetGroundReference().y > yMin)
                {
                    SetDown();
                }
            }
        }
        //Aproxima do inimigo
        if (Mathf.Abs(distance.x) > v2_alignLaneMargin.x || (enum_attack == ATTACK_TYPE.GRAB && Mathf.Abs(distance.x) > f_grabDistance))
        {
            if (distance.x > 0)
            {
                SetLeft();
            }
            else
            {
                SetRight();
            }
        }

        if (enum_attack == ATTACK_TYPE.PUNCH)
        {
            //Se a distancia do meu alvo for menor que a distância mínima pra usar esse ataque , ataque
            if (distanceAbs.x <= f_punchMinDistance && targetOnLane == true)
            {
                SetCurrentAction(IA_ACTION.ATTACK);
                f_currentTimeToAttack = f_timeToPunchAttack;
            }
        }
        else if (enum_attack == ATTACK_TYPE.GRAB)
        {
            // GRAB switches to ATTACK only once the controller itself already reports GRAB. No
            // press here starts the grab.
            if (normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB)
            {
                SetCurrentAction(IA_ACTION.ATTACK);
                f_currentTimeToAttack = f_timeToGrabAttack;
            }
        }
        else if (enum_attack == ATTACK_TYPE.CHANGE_SIDE)
        {
            // The side change starts within f_startChangeSideDistance. A random roll picks whether
            // the pass offsets upward or downward.
            if (distanceAbs.x <= f_startChangeSideDistance)
            {
                b_upDirectionInDodge = RandomTest(50);
                SetCurrentAction(IA_ACTION.ATTACK);
                b_changeSide = true;
            }
        }
        return true;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Maps one roll in 0..99 onto cumulative bands. Example: punch 40, grab 30, change 20 gives
    /// PUNCH for 0..39, GRAB for 40..69, CHANGE_SIDE for 70..89, and the PUNCH default for 90..99.
    /// </summary>
    ATTACK_TYPE SelectAttack()
    {
        ATTACK_TYPE returnValue = ATTACK_TYPE.PUNCH;
        int randomValue = UnityEngine.Random.Range(0, 100);
        int chanceValue = i_punchChance;
        bool find = false;

        //Testa o PUNCH
        if (randomValue < chanceValue)
        {
            returnValue = ATTACK_TYPE.PUNCH;
            find = true;
        }

        //Testa o GRAB
        chanceValue += i_grabChance;
        if (!find && randomValue < chanceValue)
        {
            returnValue = ATTACK_TYPE.GRAB;
            find = true;
        }

        //Testa o CHANGE_SIDE
        chanceValue += i_changeSideChance;
        if (!find && randomValue < chanceValue)
        {
            returnValue = ATTACK_TYPE.CHANGE_SIDE;
            find = true;
        }

        return returnValue;
    }
    #endregion
}
