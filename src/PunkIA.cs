using UnityEngine;

/*
 * Classe que controla a pos√ß√£o ideal dos inimigos para coloc√°-los em posi√ß√£o de luta
 */
public class PunkIA : Enemy 
{
	public enum ATTACK_TYPE
	{
		PUNCH,
		GRAB,
		CHANGE_SIDE
	}

	[Header("Punch Attack")]
	[Header("Punk IA Setup")]
	public float f_punchMinDistance;
	public float f_punchMaxDistance;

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

    private ATTACK_TYPE enum_attack;

    private bool b_selectAttack = true;
    private bool b_rightOrientation;
    private bool b_blitzAvance;

    public override void Update()
	{
        base.Update();

		IAUserInput c_iaUserInput = GetIAUserInput();
		NormalPlayerController c_normalPlayerController = null;
		NormalPlayerController c_nextTargetPlayerController = GetCurrentTarget();

		if(GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
			c_normalPlayerController = ((NormalPlayerController)GetPlayerController());
		
		// Processing happens only on the owning instance, so a non-owner never drives this
		// fighter's input.
		if(c_iaUserInput == null || c_normalPlayerController == null)
			return;

		if(!c_normalPlayerController.GetPlayerIsOwner())
			return;

		//Reseta todas as entradas
		c_iaUserInput.ResetAll();

		v2_directionSelected = Vector2.zero;

		if(c_nextTargetPlayerController == null)
		{
			SetCurrentAction(IA_ACTION.NONE);

			f_currentStayTime = 0.0f;

			GetNewTarget();

			return;
		}

		//Limpeza do target
		if(GetCurrentAction() == IA_ACTION.NONE)
		{
			GetNewTarget();
		}

		//Faz a valida√ß√£o se ele deve processar suas entradas de acordo com o estado do player dele
		if(c_normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED ||
			c_normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME ||
			c_normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN ||
				c_normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			SetCurrentAction(IA_ACTION.NONE);

			b_authorizeDodgeTest = true;

            b_selectAttack = true;

			return;
		}

		//Trava se n√£o h√° uma a√ß√£o
		if(GetCurrentAction() == IA_ACTION.NONE)
		{
			return;
		}

        // Distance is self minus target, measured from ground references. Positive x means the
        // target is to the left, and positive y means the target is below.
        Vector2 v2_distanceFromTarget = c_normalPlayerController.GetGroundReference() - c_nextTargetPlayerController.GetGroundReference();

		Vector2 v2_absDistanceFromTarget = new Vector2(Mathf.Abs(v2_distanceFromTarget.x), Mathf.Abs(v2_distanceFromTarget.y));
		
		//Mant√©m uma margem verificando se a dist√¢ncia de y est√° fora da margem baseado em um valor m√°ximo e m√≠nimo que ele pode estar atrav√©s de um range
		bool b_onSameLane = Mathf.Abs(v2_distanceFromTarget.y) <= v2_alignLaneMargin.y ? true : false;

		//Obtem a rea de caminho que o player pode andar
		AABBObject c_walkArea = c_normalPlayerController.GenerateWalkArea();
		
		if(c_walkArea == null)
			return;
		
		float f_walkAreaMin = c_walkArea.GetLowerLeftPoint().y;
		float f_walkAreaMax = c_walkArea.GetUpperRightPoint().y;

		//Faz a valida√ß√£o dos estados que impossibilitam o inimigo de virar a orienta√ß√£o
		if(!c_normalPlayerController.InAir && 
			!c_normalPlayerController.InForcedMovimentation && 
				c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME &&
					c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE &&
						c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN &&
							c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY &&
								c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK &&
									c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB &&
										c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED)
		{
			// Orientation is left unchanged when x distance is exactly zero, so a fighter standing
			// on the target's x keeps its current facing.
			if(v2_distanceFromTarget.x > 0.0f)
			{
				c_normalPlayerController.ForceOrientation(false);
			}
			else
			if(v2_distanceFromTarget.x < 0.0f)
			{
				c_normalPlayerController.ForceOrientation(true);
			}
		}

		// While holding a captured player, the attack is forced to GRAB and the captured player
		// becomes the target, so the grab follow-up aims at whoever is held.
		if(c_normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB &&
			c_normalPlayerController.GetPlayerCapturedByMe() != null &&
				c_normalPlayerController.GetPlayerCapturedByMe() is NormalPlayerController)
		{
			enum_attack = ATTACK_TYPE.GRAB;
			
			SetTarget((NormalPlayerController)c_normalPlayerController.GetPlayerCapturedByMe());
		}
		
		//Faz a valida√ß√£o de a√ß√µes que podem ser cortadas por outras
		if(PeekingAction())
		{
			return;
		}

        //Zera o tempo de espreita das outras a√ß√µes
        f_peekingTime = 0.0f;

        //Faz a valida√ß√£o da a√ß√£o Stay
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
		
		//Fecha a a√ß√£o Stay se ela terminou e a a√ß√£o atual for stay
		if(f_currentStayTime <= 0.0f && GetCurrentAction() == IA_ACTION.STAY)
		{
			SetCurrentAction(IA_ACTION.PEEKING);
		}

		// Getting hit cancels any pending Stay. The dodge roll happens only once per
		// authorization, because b_authorizeDodgeTest is re-armed only on a blocking state or when
		// a Stay ends.
		if(c_normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE
		   && f_currentDodgeTime == 0.0f)
		{
			//Adiciona tempo para parar na espreita caso esteja no go back sem dano
			f_currentStayTime = 0.0f;

			//Verifica se pode fazer uma requisi√ß√£o de esquiva
			if(b_authorizeDodgeTest)
			{
				//Desabilita a requisi√ß√£o de esquiva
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

		//Faz a valida√ß√£o de esquiva de ataque
		if(c_nextTargetPlayerController.AttackInAction && b_onSameLane && GetCurrentAction() != IA_ACTION.DODGE && v2_absDistanceFromTarget.x <= f_checkDodgeMinDistance)
		{
			//Verifica se o player IA est√° encarando o do target e se o target est√° encarando o do player IA
			if((c_nextTargetPlayerController.OrientationIsRight && !c_normalPlayerController.OrientationIsRight) ||
				(!c_nextTargetPlayerController.OrientationIsRight && c_normalPlayerController.OrientationIsRight))
			{
				//Adiciona tempo para parar na espreita caso esteja no go back sem dano
				f_currentStayTime = 0.0f;
				
				//Verifica se pode fazer uma requisi√ß√£o de esquiva
				if(b_authorizeDodgeTest)
				{
					//Desabilita a requisi√ß√£o de esquiva
					b_authorizeDodgeTest = false;

					if(RandomTest(i_dodgePercentage))
					{
						c_normalPlayerController.StopRun();

						SetCurrentAction(IA_ACTION.DODGE);

						f_currentDodgeTime = f_maxDodgeTime;
						
						b_upDirectionInDodge = RandomTest(50);

						f_currentTimeToChangeDodgeDirection = f_timeToChangeDodgeDirection;
					}
				}
			}
		}

		//Trava a a√ß√£o se estiver no dodge
		if(f_currentDodgeTime > 0.0f)
		{
			SetCurrentAction(IA_ACTION.DODGE);
			
			b_authorizeDodgeTest = false;
		}

        // The attack is chosen once and kept until something sets b_selectAttack again: leaving a
        // blocking state, the end of a Stay, or the end of a change side run.
        if (b_selectAttack)
        {
            enum_attack = SelectAttack();

            b_selectAttack = false;
        }

		bool b_enemyInRightSide;
		
		// An x distance of exactly zero counts as the target being on the right.
		if(v2_distanceFromTarget.x > 0.0f)
		{
			b_enemyInRightSide = false;
		}
		else
		{
			b_enemyInRightSide = true;
		}

		// The change side run is armed only on the frame the target flips from one side to the
		// other. It needs a CHANGE_SIDE attack and b_changeSide set when the run began. Clearing
		// b_changeSide sends AttackAction into its retreat branch, and the limit timer bounds that
		// branch.
		if((b_enemyInRightSide != b_enemyInRightSideInLastFrame) &&
            enum_attack == ATTACK_TYPE.CHANGE_SIDE &&
		   	b_changeSide)
		{
			//Ao inverter a orienta√ß√£o, faz os checks necess√°rios para entrar no change side
			b_changeSide = false;

			//Stope o tempo para para de mudar a prefer√™ncia do lado a dist√¢ncia for muito curta e nunca alterar o lado
			f_currentLimitTimeToStopChangeSide = f_limitTimeToStopChangeSide;
		}

		//Registra o ultimo estado da orienta√ß√£o do player
		b_enemyInRightSideInLastFrame = b_enemyInRightSide;

		//Deixa o sistema selecionar uma nova dire√ß√£o vertical no WalkBack caso o target n√£o esteja mais com tomando dano
		if(c_nextTargetPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN && 
			c_nextTargetPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY)
		{
			b_selectVerticalDirectionInWalkBackAction = true;
		}
		
		//Fun√ß√£o privada que realiza dodge na Z do player 2
		if(StayAction())
		{
			return;
		}

		//Fun√ß√£o privada que movimenta o player 2 de acordo com a direcao que ele recebe no dodge
		if(DodgeAction())
		{
			return;
		}
		
		//Fun√ß√£o privada de walk em back caso o target seja atacado
		if(TargetStunAction())
		{
			return;
		}
		
		//Fun√ß√£o privada que realiza super level up caso o target morra
		if(TargetDeadAction())
		{
			return;
		}
		
		//Fun√ß√£o privada de ataque do punk depende do tipo de ataque selecionado
		if(AttackAction())
		{
			MakeMove();

			return;
		}
		
		//Fun√ß√£o privada generica que calcula o caminho do target e aciona suas a√ß√µes
		if(GenericAction())
		{
			MakeMove();

			return;
		}
	}

	/// <summary>
	/// Animation completion re-applies the same facing rule as Update, so the sprite faces the
	/// target once a clip ends.
	/// </summary>
	protected override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		IAUserInput c_iaUserInput = GetIAUserInput();
		NormalPlayerController c_normalPlayerController = null;
		NormalPlayerController c_nextTargetPlayerController = GetCurrentTarget();
		
		if(c_nextTargetPlayerController == null)
		{
			return;
		}
		
		if(GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
			c_normalPlayerController = ((NormalPlayerController)GetPlayerController());
		
		if(c_iaUserInput == null || c_normalPlayerController == null)
			return;

		Vector2 v2_distanceFromTarget = c_normalPlayerController.GetGroundReference() - c_nextTargetPlayerController.GetGroundReference();

		//Faz a valida√ß√£o dos estados que impossibilitam o inimigo de virar a orienta√ß√£o
		if(!c_normalPlayerController.InAir && 
			!c_normalPlayerController.InForcedMovimentation && 
				c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.DEAD_TIME &&
					c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE &&
						c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN &&
							c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECOVERY &&
								c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.BLOCK &&
									c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB &&
										c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.CAPTURED)
		{
			if(v2_distanceFromTarget.x > 0.0f)
			{
				c_normalPlayerController.ForceOrientation(false);
			}
			else
				if(v2_distanceFromTarget.x < 0.0f)
			{
				c_normalPlayerController.ForceOrientation(true);
			}
		}
	}

	/// <summary>
	/// Runs only during ATTACK. Returns false, letting GenericAction run, when there is no target,
	/// input, controller or walk area. PUNCH and GRAB fall back to HUNT when out of range.
	/// </summary>
	protected override bool AttackAction()
	{
		//Para a a√ß√£o se ela n√£o √© de ataque
		if(GetCurrentAction() != IA_ACTION.ATTACK)
		{
            return false;
		}
		
		IAUserInput c_iaUserInput = GetIAUserInput();
		NormalPlayerController c_normalPlayerController = null;
		NormalPlayerController c_nextTargetPlayerController = GetCurrentTarget();
		
		if(GetCurrentTarget() == null)
		{
			return false;
		}
		
		if(GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
			c_normalPlayerController = ((NormalPlayerController)GetPlayerController());
		
		if(c_iaUserInput == null || c_normalPlayerController == null)
			return false;

        Vector2 v2_distanceFromTarget = c_normalPlayerController.GetGroundReference() - c_nextTargetPlayerController.GetGroundReference();

        Vector2 v2_absDistanceFromTarget = new Vector2(Mathf.Abs(v2_distanceFromTarget.x), Mathf.Abs(v2_distanceFromTarget.y));

        //Mant√©m uma margem verificando se a dist√¢ncia de y est√° fora da margem baseado em um valor m√°ximo e m√≠nimo que ele pode estar atrav√©s de um range
        bool b_onSameLane = Mathf.Abs(v2_distanceFromTarget.y) <= v2_alignLaneMargin.y ? true : false;

        //Obtem a rea de caminho que o player pode andar
        AABBObject c_walkArea = c_normalPlayerController.GenerateWalkArea();

        if (c_walkArea == null)
            return false;

        float f_walkAreaMin = c_walkArea.GetLowerLeftPoint().y;
        float f_walkAreaMax = c_walkArea.GetUpperRightPoint().y;

        // A grab that lands while another attack was selected is adopted as GRAB, so the held
        // player gets follow-up hits.
        if(c_normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB && enum_attack != ATTACK_TYPE.GRAB)
        {
            //Faz a troca do ataque para o GRAB como se ele j√° tivesse feito isso
            c_normalPlayerController.StopRun();

			enum_attack = ATTACK_TYPE.GRAB;
        }

		//Libera o andar em tras
		c_normalPlayerController.InWalkBack = false;
		
		if(enum_attack == ATTACK_TYPE.PUNCH)
        {
            // Punch range is a hysteresis band: the attack starts at f_punchMinDistance or closer
            // in GenericAction and continues until the distance reaches f_punchMaxDistance.
            if (v2_absDistanceFromTarget.x >= f_punchMaxDistance || !b_onSameLane)
            {
                SetCurrentAction(IA_ACTION.HUNT);

                f_currentTimeToAttack = 0.0f;
            }
            else
            {
                // The first punch waits a full f_timeToPunchAttack after entering ATTACK, and each
                // later punch is spaced by the same interval.
                f_currentTimeToAttack -= Time.deltaTime;

                if (f_currentTimeToAttack <= 0.0f)
                {
                    c_iaUserInput.PunchPressed = true;

                    f_currentTimeToAttack = f_timeToPunchAttack;
                }
            }
        }
        else
        if (enum_attack == ATTACK_TYPE.GRAB)
        {
            if (c_normalPlayerController.GetPlayerCapturedByMe() == null || c_normalPlayerController.GetPlayerState() != NormalPlayerController.PLAYER_STATE.GRAB)
            {
                SetCurrentAction(IA_ACTION.HUNT);

                f_currentTimeToAttack = 0.0f;
            }
            else
            {
                f_currentTimeToAttack -= Time.deltaTime;

                if (f_currentTimeToAttack <= 0.0f)
                {
                    // Grab follow-ups reuse the punch input, pressed every f_timeToGrabAttack
                    // seconds while the hold lasts.
                    c_iaUserInput.PunchPressed = true;

                    f_currentTimeToAttack = f_timeToGrabAttack;
                }
            }
        }
        else
        if (b_changeSide)
        {

            if (b_upDirectionInDodge)
            {
                // The up check uses signed y and the down check uses absolute y, so the two
                // directions stop at different offsets from the target.
                if (v2_distanceFromTarget.y < f_changeSideLane && c_normalPlayerController.GetGroundReference().y < f_walkAreaMax)
                {
                    SetUp();
                }
            }
            else
            {
                if (Mathf.Abs(v2_distanceFromTarget.y) < f_changeSideLane && c_normalPlayerController.GetGroundReference().y > f_walkAreaMin)
                {
                    SetDown();
                }
            }

            if (v2_distanceFromTarget.x > 0.0f)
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
            // Second phase: walk away from the target and drift back onto its lane. It ends after
            // moving f_finalDistanceAfterChangeSide away or when the limit timer runs out,
            // whichever comes first.
            if (v2_distanceFromTarget.x > 0.0f)
            {
                SetRight();
            }
            else
            {
                SetLeft();
            }
                
            if (Mathf.Abs(v2_distanceFromTarget.x) > f_distanceAfterChangeSide && !b_onSameLane)
            {
                if (v2_distanceFromTarget.y < 0.0f)
                {
                    if (c_normalPlayerController.GetGroundReference().y < f_walkAreaMax)
                    {
                        SetUp();
                    }
                }
                else
                if (v2_distanceFromTarget.y > 0.0f)
                {
                    if (c_normalPlayerController.GetGroundReference().y > f_walkAreaMin)
                    {
                        SetDown();
                    }
                }
            }
                
            f_currentLimitTimeToStopChangeSide -= Time.deltaTime;

            if (Mathf.Abs(v2_distanceFromTarget.x) > f_finalDistanceAfterChangeSide || f_currentLimitTimeToStopChangeSide <= 0.0f)
            {
                f_currentLimitTimeToStopChangeSide = 0.0f;

                b_selectAttack = true;

                SetCurrentAction(IA_ACTION.HUNT);
            }
        }

        return true;
    }

	/// <summary>
	/// Approaches the target: vertical movement until on its lane, then horizontal movement until
	/// within the x margin or, for a grab, within f_grabDistance. It switches to ATTACK when the
	/// selected attack's trigger condition holds.
	/// </summary>
	protected override bool GenericAction()
	{
		IAUserInput c_iaUserInput = GetIAUserInput();
		NormalPlayerController c_normalPlayerController = null;
		NormalPlayerController c_nextTargetPlayerController = GetCurrentTarget();
		
		if(GetCurrentTarget() == null)
		{
			return false;
		}
		
		if(GetPlayerController() != null && GetPlayerController() is NormalPlayerController)
			c_normalPlayerController = ((NormalPlayerController)GetPlayerController());
		
		if(c_iaUserInput == null || c_normalPlayerController == null)
			return false;
		

		Vector2 v2_distanceFromTarget = c_normalPlayerController.GetGroundReference() - c_nextTargetPlayerController.GetGroundReference();

		Vector2 v2_absDistanceFromTarget = new Vector2(Mathf.Abs(v2_distanceFromTarget.x), Mathf.Abs(v2_distanceFromTarget.y));

		//Mant√©m uma margem verificando se a dist√¢ncia de y est√° fora da margem baseado em um valor m√°ximo e m√≠nimo que ele pode estar atrav√©s de um range
		bool b_onSameLane = Mathf.Abs(v2_distanceFromTarget.y) <= v2_alignLaneMargin.y ? true : false;
		
		
		//Obtem a rea de caminho que o player pode andar
		AABBObject c_walkArea = c_normalPlayerController.GenerateWalkArea();
		
		if(c_walkArea == null)
			return false;
		
		float f_walkAreaMin = c_walkArea.GetLowerLeftPoint().y;
		float f_walkAreaMax = c_walkArea.GetUpperRightPoint().y;
		
		//Libera o andar em tras
		c_normalPlayerController.InWalkBack = false;

		//Gerencia o movimento de lane
		if(!b_onSameLane)
		{
			if(v2_distanceFromTarget.y < 0.0f)
			{
				if(c_normalPlayerController.GetGroundReference().y < f_walkAreaMax)
				{
					SetUp();
				}
			}
			else
			if(v2_distanceFromTarget.y > 0.0f)
			{
				if(c_normalPlayerController.GetGroundReference().y > f_walkAreaMin)
				{
					SetDown();
				}
			}
		}

		
        if (Mathf.Abs(v2_distanceFromTarget.x) > v2_alignLaneMargin.x || (enum_attack == ATTACK_TYPE.GRAB && Mathf.Abs(v2_distanceFromTarget.x) > f_grabDistance))
        {
            if (v2_distanceFromTarget.x > 0.0f)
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
            if (v2_absDistanceFromTarget.x <= f_punchMinDistance && b_onSameLane)
            {
                SetCurrentAction(IA_ACTION.ATTACK);

                f_currentTimeToAttack = f_timeToPunchAttack;
            }
        }
        else
        if (enum_attack == ATTACK_TYPE.GRAB)
        {
            // A grab switches to ATTACK only after the controller reports GRAB. The approach
            // itself does not start the grab.
            if (c_normalPlayerController.GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB)
            {
                SetCurrentAction(IA_ACTION.ATTACK);

                f_currentTimeToAttack = f_timeToGrabAttack;
            }
        }
        else
        {
            // The side used to step off the lane is rolled 50/50 each time a change side attack
            // starts.
            if (v2_absDistanceFromTarget.x <= f_startChangeSideDistance)
            {
                b_upDirectionInDodge = RandomTest(50);

                SetCurrentAction(IA_ACTION.ATTACK);

                b_changeSide = true;
            }
        }
		
		return true;
	}

	/// <summary>
	/// Picks one attack from a single roll in [0,100) against cumulative bands: punch first, then
	/// grab, then change side. Example: punch 50, grab 30, change side 20 gives roll 0-49 punch,
	/// 50-79 grab, 80-99 change side. If the three chances sum below 100, the leftover rolls fall
	/// back to PUNCH; bands past 100 are never reached.
	/// </summary>
	private ATTACK_TYPE SelectAttack()
	{
		ATTACK_TYPE e_attackType = ATTACK_TYPE.PUNCH;
		
		// The integer overload of Random.Range excludes the upper bound, so the roll is 0 to 99
		// and a chance of 100 always wins its band.
		int i_rand = UnityEngine.Random.Range(0, 100);
		
		int i_punchChanceLimit = i_punchChance;
		
		bool b_randAttackSelected = false;
		
		if(i_rand < i_punchChanceLimit)
		{
			e_attackType = ATTACK_TYPE.PUNCH;
			b_randAttackSelected = true;
		}
		
		i_punchChanceLimit += i_grabChance;
		
		if(!b_randAttackSelected && i_rand < i_punchChanceLimit)
		{
			e_attackType = ATTACK_TYPE.GRAB;
			b_randAttackSelected = true;
		}
		
		i_punchChanceLimit += i_changeSideChance;
		
		if(!b_randAttackSelected && i_rand < i_punchChanceLimit)
		{
			e_attackType = ATTACK_TYPE.CHANGE_SIDE;
			b_randAttackSelected = true;
		}
		
		return e_attackType;
	}
}
