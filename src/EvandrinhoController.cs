using UnityEngine;

/// <summary>
/// Companion the boss carries; it becomes active only when dropped or thrown and cries once it
/// lands.
/// </summary>
public class EvandrinhoController : PlayerController
{
	public enum PLAYER_STATE
	{
		/// <summary>
		/// Held state: the object is hidden and LateUpdate does nothing.
		/// </summary>
		WITH_ESPIRRO = 0,

		DROP,
		CRY,
		THROWN
	}

	[Header("Attack")]
	public AttackInfo attackInfo_attack;

	[Header("Movimentation")]
	public float f_gravity = 0;

	[Header("Drop")]
	public float f_xSpeed = 0;
	public float f_xSpeedMin = 0;
	public float f_xSpeedDrag = 0;
	public float f_ySpeed = 0;

	[Header("Animation")]
	//sprite base do jogador
	public tk2dSprite spr_base;
	//animator
	public tk2dSpriteAnimator sprAnim_animator;
	public string str_thrown;
	public string str_drop;
	public string str_cry;

	public Shadow shadow_shadow;
	
	private PLAYER_STATE enum_state;
	private float f_currentXPower;
	private float f_currentYPower;

	private float f_forcedXSpeed;
	private float f_forcedXSpeedMin;
	private float f_forcedXSpeedDrag;
	private float f_currentNoGravityTime;

	private Vector2 v2_origin;

	private EspirroController controller_myEspirro;

	private void Awake()
	{
		//configura a vida
		CurrentLife = GetMaxLife();
		CurrentSpecial = GetMaxSpecial();
		CurrentStun = 0f;

		SetCurrentSpeed(Vector3.zero);

		//desliga os hitSparks
		if(list_hitSparks != null)
		{
			foreach(tk2dSpriteAnimator spr in list_hitSparks)
			{
				spr.gameObject.SetActive(false);
				spr.AnimationCompleted += HitSparkAnimationCompleted;
			}
		}

		InitializeVolumes();
	}

	/// <summary>
	/// Volume is muted while paused or during a special, and restored from the stored per-source
	/// volumes.
	/// </summary>
	public void LateUpdate()
	{
		if(enum_state == PLAYER_STATE.WITH_ESPIRRO)
			return;

		bool normalVolume = true;
		if(StageController.IsGamePaused || StageController.SpecialInAction)
			normalVolume = false;

		if(list_sources != null)
		{
			for(int i = 0; i < list_sources.Count; i ++)
			{
				if(list_sources[i] == null)
					continue;

				if(normalVolume)
					list_sources[i].volume = list_sources_volumes[i];
				else
					list_sources[i].volume = 0;
			}
		}

		//se tiver PAUSADO retorna
		if(GetStopedUpdateProcessor() || StageController.IsGamePaused || StageController.SpecialInAction)
		{
			// While paused the animation processor still runs so it can pause the animator.
			if(StageController.IsGamePaused || StageController.SpecialInAction)
				AnimationProcessor();

			return;
		}

		// Always reuses the one configured attack as the current attack.
		attackInfo_currentAttack = attackInfo_attack;

		//rodando os processors
		MovimentationProcessor();
		AnimationProcessor();
		AdjustCollidersAndPivos();

		if(shadow_shadow)
			shadow_shadow.UpdateShadow();
	}

	protected override void MovimentationProcessor()
	{
		//tratamento dependendo do estado
		switch(enum_state)
		{
		case PLAYER_STATE.DROP:
			DropMovimentation();
		break;
		case PLAYER_STATE.THROWN:
			ThrownMovimentation();
		break;
		default:
			SetCurrentSpeed(Vector2.zero);
		break;
		}
	
		// Movement is a per-second speed scaled by deltaTime.
		transform.Translate(GetCurrentSpeed() * Time.deltaTime);

		//setando a referencia do chao
		if(InAir)
			SetXGroundReference(transform.position.x);
		else
			SetGroundReference(transform.position);

		//se estiver caindo verifica se chegou ao chao
		if(InAir)
		{
			//se chegou ao chao, para de cair e comeca a chorar
			if(transform.position.y <= GetGroundReference().y)
			{
				InAir = false;
				
				// Snap to ground so overshoot from a large frame step does not leave the sprite
				// below the floor.
				transform.position = new Vector3(transform.position.x, GetGroundReference().y, transform.position.z);

				//muda o state
				enum_state = PLAYER_STATE.CRY;
				PlayAudio(EspirroAudioBank.BOSS_SFX.CRY, 0, true);
			}
		}
	}

	private void DropMovimentation()
	{
		float dropSpeed = 0;

		// Drag lowers horizontal power each frame; once below the minimum it is clamped to the
		// minimum.
		f_currentXPower -= f_xSpeedDrag * Time.deltaTime;
		if(f_currentXPower < f_xSpeedMin)
			f_currentXPower =  f_xSpeedMin;

		dropSpeed = f_currentXPower;
		if(!OrientationIsRight)
			dropSpeed = -dropSpeed;
		
		SetCurrentXSpeed(dropSpeed);

		float yPower = 0;
		if(f_currentYPower > 0)
		{
			float lastGYPower = f_currentYPower;
			f_currentYPower -= Mathf.Abs(f_gravity) * Time.deltaTime;
			// Averages the speed before and after gravity for this frame, e.g. 10 and 8 give 9.
			yPower = (lastGYPower + Mathf.Abs(f_currentYPower))/2;
		}
		else if(InAir)
		{
			f_currentYPower = 0;
			yPower = GetCurrentSpeed().y + -Mathf.Abs(f_gravity) * Time.deltaTime;
		}

		SetCurrentYSpeed(yPower);
	}

	private void ThrownMovimentation()
	{
		float dropSpeed = 0;

		f_forcedXSpeed -= f_forcedXSpeedDrag * Time.deltaTime;
		if(f_forcedXSpeed < f_forcedXSpeedMin)
			f_forcedXSpeed = f_forcedXSpeedMin;

		dropSpeed = f_forcedXSpeed;
		if(!OrientationIsRight)
			dropSpeed = -dropSpeed;

		SetCurrentXSpeed(dropSpeed);

		float yPower = 0;
		if(InAir)
		{
			// The throw flies level until the no-gravity time runs out, counted with GetFrameTime
			// rather than deltaTime.
			f_currentNoGravityTime -= GetFrameTime();
			if(f_currentNoGravityTime <= 0)
			{
				f_currentNoGravityTime = 0;
				//cai
				f_currentYPower = 0;
				// After that it falls with accumulating gravity like the drop.
				yPower = GetCurrentSpeed().y + -Mathf.Abs(f_gravity) * Time.deltaTime;
			}
		}
		
		SetCurrentYSpeed(yPower);
	}

	/// <summary>
	/// Ignored unless the companion is held, so a second drop or throw while airborne does nothing.
	/// </summary>
	public void DropEvandrinho(Vector3 startPosition, Vector2 groundPosition, bool orientationIsRight)
	{
		//se eu nao estou com o Espirro
		if(GetPlayerState() != PLAYER_STATE.WITH_ESPIRRO)
			return;

		//ativa o objeto
		gameObject.SetActive(true);

		//deixa os pais de lado
		transform.parent = null;
		
		// Ground reference is set before moving so the landing check compares against the intended
		// floor.
		SetGroundReference(groundPosition);
		transform.position = startPosition;

		OrientationIsRight = orientationIsRight;

		//se eu estiver dropando
		f_currentYPower = f_ySpeed;
		f_currentXPower = f_xSpeed;
		InAir = true;

		//manda para o estado de dropando
		enum_state = PLAYER_STATE.DROP;
	}

	/// <summary>
	/// The boss supplies all throw speeds, so EspirroSetup values drive the throw instead of the
	/// drop fields here.
	/// </summary>
	public void ThrowEvandrinho(Vector3 startPosition, Vector2 groundPosition, bool orientationIsRight, float noGravityTime, float xSpeed, float xSpeedMin, float xSpeedDrag)
	{
		//se eu nao estou com o Espirro
		if(GetPlayerState() != PLAYER_STATE.WITH_ESPIRRO)
			return;

		//ativa o objeto
		gameObject.SetActive(true);

		//deixa os pais de lado
		transform.parent = null;
		
		SetGroundReference(groundPosition);
		transform.position = startPosition;
		v2_origin = startPosition;

		OrientationIsRight = orientationIsRight;

		//configura o arremesso
		f_currentNoGravityTime = noGravityTime;
		f_forcedXSpeed = xSpeed;
		f_forcedXSpeedMin = xSpeedMin;
		f_forcedXSpeedDrag = xSpeedDrag;

		InAir = true;

		//manda para o estado de arremessado
		enum_state = PLAYER_STATE.THROWN;
	}

	/// <summary>
	/// Reattaches to the boss and hides the object; null keeps the current state.
	/// </summary>
	public void GetEvandrinho(Transform trans)
	{
		if(trans == null)
			return;

		//seta o pai
		transform.parent = trans;
		transform.localPosition = Vector3.zero;

		//muda o estado
		enum_state = PLAYER_STATE.WITH_ESPIRRO;

		//desliga o objeto
		gameObject.SetActive(false);

		//para de tocar os audios
		StopAudio(0);
	}

	public void SetAudioBank(AudioBank audioBank)
	{
		audioBank_myBank = audioBank;
	}
	
	
	/*
	 * AnimationProcessor, rodo meu sistema de update de frames da animação
	*/
	protected override void AnimationProcessor()
	{
		//se nao tiver animator apenas retorna
		if(sprAnim_animator == null)
			return;

		//se eu estiver parado, pauso as animacoes
		if(StageController.SpecialInAction || StageController.IsGamePaused)
		{
			//pausa a animacao
			PauseAnimation(true);
			return;
		}

		PauseAnimation(false);

		//muda a orientação da sprite
		ChangeSpriteOrientation();

		//checando o state
		switch(enum_state)
		{
		case PLAYER_STATE.WITH_ESPIRRO:
			//nao faz nada
		break;

		case PLAYER_STATE.DROP:
			if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_drop))
				sprAnim_animator.PlayFromFrame(sprAnim_animator.GetClipByName(str_drop), 0);
		break;

		case PLAYER_STATE.CRY:
			if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_cry))
				sprAnim_animator.PlayFromFrame(sprAnim_animator.GetClipByName(str_cry), 0);
		break;

		case PLAYER_STATE.THROWN:
			if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_thrown))
				sprAnim_animator.PlayFromFrame(sprAnim_animator.GetClipByName(str_thrown), 0);
		break;
		}
	}

	/*
	 * ChangeSpriteOrientation, troca a orientacao da sprite dependendo da orientacao do Evandrinho
	*/
	protected void ChangeSpriteOrientation()
	{
		//se o animator for null retorna
		if(sprAnim_animator == null)
			return;
		
		//a rotation
		float yRotation = 0f;
		
		//se eu estiver virado para a direita
		if(OrientationIsRight)
			yRotation = 180f;
		
		//muda a rotacao da sprite da animacao
		sprAnim_animator.transform.localRotation = Quaternion.Euler(sprAnim_animator.transform.localRotation.eulerAngles.x, yRotation, sprAnim_animator.transform.localRotation.eulerAngles.z);
		sprAnim_animator.transform.localPosition = new Vector3(0f, sprAnim_animator.transform.localPosition.y, sprAnim_animator.transform.localPosition.z);
	}

	//ajusta os colliders de ataque e o meu pivo de acordo com o frame atual
	protected override void AdjustCollidersAndPivos()
	{
		if(spr_base == null || sprAnim_animator == null)
			return;

		//se o frame atual e o passado forem iguais retorna
		if(sprAnimFrame_lastFrame != null && sprAnimFrame_lastFrame == sprAnim_animator.CurrentClip.GetFrame(sprAnim_animator.CurrentFrame))
			return;
		
		//guarda o frame atual
		sprAnimFrame_lastFrame = sprAnim_animator.CurrentClip.GetFrame(sprAnim_animator.CurrentFrame);

		//desativa os colliders
		foreach(EvandrinhoColliderInfo c in list_colliders)
		{
			c.DisableCollider();
		}

		//se tiver o blink
		if(attackInfo_attack != null && attackInfo_attack.GetAttackConfigurations() != null && attackInfo_attack.GetAttackConfigurations().b_blinkDamage)
		{
			//desativa o primeiro collider nao usado
			foreach(EvandrinhoColliderInfo c in list_colliders)
			{
				if(!c.GetColliderInUse())
				{
					c.gameObject.SetActive(false);
					break;
				}
			}
		}

		//verificando os colliders
		foreach(tk2dSpriteColliderDefinition col in spr_base.CurrentSprite.customColliders)
		{
			switch(col.name)
			{
			// Each C_HIT shape takes the first free collider; extra shapes beyond the list are
			// dropped.
			case "C_HIT":
				//modifica o collider de HIT, verificando se nao esta sendo usado
				foreach(EvandrinhoColliderInfo c in list_colliders)
				{
					if(c == null)
						continue;

					if(!c.GetColliderInUse())
					{
						c.ConfigureCollider(col, new Vector3(1, 1, 1), OrientationIsRight, true);
						break;
					}
				}
			break;
			}
		}

		//verificando colliders que nao foram usados
		foreach(EvandrinhoColliderInfo c in list_colliders)
		{
			// Colliders left free after this frame are switched off so no stale hitbox remains.
			if(!c.GetColliderInUse())
			{
				c.gameObject.SetActive(false);
			}
		}
		
		//nao faz nada, pois ele nao tem dois pivos
	}

	public PLAYER_STATE GetPlayerState()
	{
		return enum_state;
	}

	public void PlayAudio(EspirroAudioBank.BOSS_SFX sfx, int channel, bool loop)
	{
		if(list_sources == null || audioBank_myBank == null || enum_bankId == AudioBank.BANK_ID.NONE)
			return;

		// Channels outside the source list are ignored.
		if(channel >= list_sources.Count)
			return;
		
		if(list_sources[channel] == null)
			return;

		if(!(audioBank_myBank is EspirroAudioBank))
			return;

		EspirroAudioBank c = (EspirroAudioBank)audioBank_myBank;

		//pega o clip 
		AudioClip clip = c.GetAudioClip(sfx);

		//verifica se eh loop ou one shot
		if(clip != null)
		{
			list_sources[channel].loop = loop;

			// Looping sounds replace the source clip; one-shots play over it at the stored volume.
			if(loop)
			{
				list_sources[channel].clip = clip;
				list_sources[channel].Play();
			}
			else
			{
				list_sources[channel].PlayOneShot(clip, list_sources_volumes[channel]);
			}
		}
	}
	
	/* ---------------------------- CONTROLLER PRINCIPAL --------------------------*/
	public void SetEspirroController(EspirroController controller)
	{
		controller_myEspirro = controller;
	}
	
	public EspirroController GetMyEspirro()
	{
		return controller_myEspirro;
	}

	public override void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound)
	{
		//invoca o evento de confirm hit
		if(CONFIRM_HIT != null)
			CONFIRM_HIT(this, other);

		if(GetLastAttackInfo() == null)
			return;

		if(GetLastAttackInfo().GetAttackConfigurations() == null)
			return;

		PlayAudio(GetLastAttackInfo().GetAttackConfigurations().audioS_hit, 0, false);
	}

	public void PauseAnimation(bool pause)
	{
		if(sprAnim_animator != null)
			sprAnim_animator.Paused = pause;
	}
}
