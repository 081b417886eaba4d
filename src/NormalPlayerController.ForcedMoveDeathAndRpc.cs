/*
 * Drives a networked player's scripted knockback and dash movement, its two-step death and its
 * Photon RPC traffic. Each RPCSend method checks the same guards (RPCs disabled, in an event, no
 * PhotonView, offline, no room) and an ownership rule, then calls the matching [PunRPC] method on
 * the other clients. Each receiver checks the guards again, snaps position, ground reference and
 * orientation from the sender, and then runs the local routine (ReceiveHit, DeadStart, GrabPlayer,
 * BreakGrab, ResetPlayer, CatchItem). The three SetForcedMovimentation methods share the
 * forced-speed fields and choose which one of three stop triggers ends the movement.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class NormalPlayerController : PlayerController 
{
	//--------------------------------------------------------------------------
	//	FUNCTIONS
	//--------------------------------------------------------------------------
	
	private void StopForcedMovimentationValues()
	{
		// Clears only the horizontal values and the invert flag; InForcedMovimentation and the
		// three stop-trigger flags keep their current values.
		f_forcedHorizontalSpeed = 0;
		f_forcedHorizontalMinSpeed = 0;
		f_forcedHorizontalDrag = 0;
		b_invertSpeedInForcedMovimentation = false;
	}
	
	/// <summary>
	/// Starts forced movement that is flagged to end with the animation. The timer is zeroed
	/// because no time limit applies. The three setters differ only in which stop flag they raise
	/// and what the timer holds.
	/// </summary>
	private void SetForcedMovimentationWithAnimationEndTrigger(float xSpeed, float xMinSpeed, float xDrag, float yPower, bool invertVelocity)
	{
		InForcedMovimentation = true;
		b_stopForcedMovimentationWithAnimationEndTrigger = true;
		b_stopForcedMovimentationWithGroundTouchTrigger = false;
		b_stopForcedMovimentationWithTimeTrigger = false;
		
		f_currentTimeToStopForcedMovimentation = 0;
		
		f_forcedHorizontalSpeed = xSpeed;
		f_forcedHorizontalMinSpeed = xMinSpeed;
		f_forcedHorizontalDrag = xDrag;
		this.CurrentJumpPower = yPower;
		
		b_invertSpeedInForcedMovimentation = invertVelocity;
		
		// A positive yPower launches the player. Vertical speed is reset to 0 so the jump starts
		// clean. The ground reference is taken from the current position only if the player is
		// grounded, so a player already in the air keeps the earlier ground level. With yPower 0,
		// as ForceSpecial passes, vertical state is not touched.
		if(this.CurrentJumpPower > 0f)
		{
			SetCurrentYSpeed(0);
			if(!InAir)
			{
				SetGroundReference(this.transform.position);
			}
			InAir = true;
		}
	}
	
	/// <summary>
	/// Same setup, but flagged to end on ground touch; the stun and death receivers use it to knock
	/// the player back until landing.
	/// </summary>
	private void SetForcedMovimentationWithGroundTouchTrigger(float xSpeed, float xMinSpeed, float xDrag, float yPower, bool invertVelocity)
	{
		InForcedMovimentation = true;
		b_stopForcedMovimentationWithAnimationEndTrigger = false;
		b_stopForcedMovimentationWithGroundTouchTrigger = true;
		b_stopForcedMovimentationWithTimeTrigger = false;
		
		f_currentTimeToStopForcedMovimentation = 0;
		
		f_forcedHorizontalSpeed = xSpeed;
		f_forcedHorizontalMinSpeed = xMinSpeed;
		f_forcedHorizontalDrag = xDrag;
		this.CurrentJumpPower = yPower;
		
		b_invertSpeedInForcedMovimentation = invertVelocity;
		
		if(this.CurrentJumpPower > 0f)
		{
			SetCurrentYSpeed(0);
			if(!InAir)
			{
				SetGroundReference(this.transform.position);
			}
			InAir = true;
		}
	}
	
	private void SetForcedMovimentationWithTimeTrigger(float xSpeed, float xMinSpeed, float xDrag, float yPower, bool invertVelocity, float timeToStop)
	{
		InForcedMovimentation = true;
		b_stopForcedMovimentationWithAnimationEndTrigger = false;
		b_stopForcedMovimentationWithGroundTouchTrigger = false;
		b_stopForcedMovimentationWithTimeTrigger = true;
		
		// Unlike the other two setters, this one stores a nonzero stop time, taken from
		// timeToStop.
		f_currentTimeToStopForcedMovimentation = timeToStop;
		
		f_forcedHorizontalSpeed = xSpeed;
		f_forcedHorizontalMinSpeed = xMinSpeed;
		f_forcedHorizontalDrag = xDrag;
		this.CurrentJumpPower = yPower;
		
		b_invertSpeedInForcedMovimentation = invertVelocity;
		
		if(this.CurrentJumpPower > 0f)
		{
			SetCurrentYSpeed(0);
			if(!InAir)
			{
				SetGroundReference(this.transform.position);
			}
			InAir = true;
		}
	}
	
	/// <summary>
	/// Runs the death start once. An invincible player returns before the flag is set, so a later
	/// call can still kill them once invincibility is gone.
	/// </summary>
	protected override void DeadStart()
	{
		if(DeadActionStartCalled)
			return;
		
		if(GetInvincible())
			return;
		
		// The flag is set before any side effect, so a call that comes back in from the MY_KILLER
		// handler returns early.
		DeadActionStartCalled = true;
		
		this.CurrentStun = 0;
		this.CurrentLife = 0;
		BreakGrab(true, false);
		
		f_currentTimeToRecoveryFromStun = 0;
		f_currentTimeToRecoveryFromDamage = 0;
		// Starts the countdown to destruction from the damage info; DeadFinish loads the same
		// value again.
		f_currentTimeToDeadDestroy = info_damage.f_deadTimeToDestroy;
		PlayAudio(PlayerAudioBank.PLAYERS_SFX.DEATH, 0, true);
		
		this.enum_playerState = PLAYER_STATE.DEAD_TIME;
	
		// Death points go to the attacker only when this player is an enemy and the attacker is
		// known.
		if(PlayerIsEnemy() && GetBadPlayer() != null)
		{
			GetBadPlayer().AddPoints(i_deahtPoints);
		}
		
		if(MY_KILLER != null)
		{
			// The attacker passed to handlers may be null.
			MY_KILLER(this, GetBadPlayer());
		}
	}
	
	protected override void DeadFinish()
	{		
		// One-shot like DeadStart. Update processing and every coroutine on this behaviour are
		// stopped before the event fires.
		if(DeadActionFinishCalled)
			return;
		
		DeadActionFinishCalled = true;
		
		f_currentTimeToDeadDestroy = info_damage.f_deadTimeToDestroy;

		StopUpdateProcessor(true);
		
		base.StopAllCoroutines();

		if(list_hitSparks != null)
		{
			foreach(tk2dSpriteAnimator sp in list_hitSparks)
			{
				// Hit sparks are parented back to this transform at the local origin and hidden.
				// If this object is destroyed below, Unity destroys them with it.
				sp.gameObject.transform.parent = this.transform;
				sp.gameObject.transform.localPosition = Vector3.zero;
				sp.gameObject.SetActive(false);
			}
		}

		if(DEAD != null)
		{
			// Handlers receive the ground reference rather than the transform position.
			DEAD(this, GetGroundReference());
		}
		
		// Only the owning client removes an enemy. PhotonNetwork.Destroy removes it on every
		// client; plain Destroy is the fallback when there is no PhotonView. Non-enemy players are
		// not destroyed here.
		if(PlayerIsEnemy() && GetPlayerIsOwner())
		{
			if(GetPhotonView() != null)
				PhotonNetwork.Destroy(GetPhotonView());
			else
				Destroy(this.gameObject);
		}
	}
	
	//Network calls
	
	//Send
	public void RPCSendPlayerReceiveHit(PlayerController badPlayer, AttackConfigurations config, bool screenSpecialDamage, Vector2 damageOrigin, float originalLife, float originalStun, bool forceHitSuccess, Vector2 hitSparkPosi, bool ignoreReceiveDamageTest)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent() || GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null)
		{
			return;
		}
		
		// By default enemies send from any client and players only from their owner. A known
		// attacker overrides this so that one client sends. Example: player A, owned by client 1,
		// hits enemy E; sendRPC becomes A.GetPlayerIsOwner(), which is true only on client 1.
		bool sendRPC = (PlayerIsEnemy() || (!PlayerIsEnemy() && GetPlayerIsOwner()));
		
		// -1 stands for no attacker, or an attacker without a PhotonView.
		int badId = -1;
		
		//Check badPlayerOwner
		bool sendFriendlyFire = false;
		if(GameState.isOnline && GetNetworkEventManager() != null)
		{
			// Friendly fire counts as on when the event manager enables it or the mode is VERSUS;
			// the value is sent as the receiver's showFakeSpark.
			if(GetNetworkEventManager().IsFriendlyFireOn || GameState.currentPlayMode == GameState.Game_Mode.VERSUS)
			{
				sendFriendlyFire = true;
			}
		}
		if(badPlayer != null)
		{
			if((badPlayer is SrRobertoController) ||
				(badPlayer is HardIzzyController) ||
				(badPlayer is EspirroController) ||
				(badPlayer is JujurandirController) ||
				(badPlayer is CyberBrunoController) ||
				(badPlayer is BossController) ||
				(badPlayer is BigBossController))
			{
				// For these attacker types the victim's owner sends instead, and a spark is always
				// requested.
				sendRPC = GetPlayerIsOwner();
				sendFriendlyFire = true;
			}else
			{
				sendRPC = badPlayer.GetPlayerIsOwner();
			}
			if(badPlayer.GetPhotonView() != null)
			{
				badId = badPlayer.GetPhotonView().viewID;
			}
		}
		
		if(sendRPC)
		{
			// The argument order must match RPCPlayerReceiveHit's parameters: originalLife arrives
			// as currentLife and sendFriendlyFire as showFakeSpark.
			this.GetPhotonView().RPC("RPCPlayerReceiveHit", PhotonTargets.Others,
			                         GetGroundReference(),
			                         GetTransformPosition(),
			                         originalLife,
			                         originalStun,
			                         badId,
			                         damageOrigin,
			                         OrientationIsRight, forceHitSuccess, config, screenSpecialDamage, hitSparkPosi, sendFriendlyFire, ignoreReceiveDamageTest);	
		}
	}
	//Receive
	[PunRPC]
	public void RPCPlayerReceiveHit(Vector2 myGroundPosition, Vector2 myTransformPosition,  float currentLife, float currentStun, int badPlayerId, Vector2 damageOrigin, bool myOrientation, bool forceHitSuccess, AttackConfigurations config,
									bool screenSpecialDamage, Vector2 hitSparkPosi, bool showFakeSpark, bool ignoreReceiveDamageTest)
	{
		if(GetDisabledReceiveHit())
			return;
		
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent())
		{
			return;
		}
		
		bool isFriendlyFire = false;
		if(GameState.isOnline && GetNetworkEventManager() != null)
		{
			if(GetNetworkEventManager().IsFriendlyFireOn || GameState.currentPlayMode == GameState.Game_Mode.VERSUS)
			{
				isFriendlyFire = true;
			}
		}
		// The receiver works out friendly fire locally. The && binds tighter than ||, so the test
		// reads (RECEIVE_DAMAGE and not ignoreReceiveDamageTest) or DEAD_TIME or STUN.
		if(!isFriendlyFire)
		{
			if(GetPlayerState() == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE &&
			     !ignoreReceiveDamageTest || (GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || 
			 	GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN))
			{
				return;
			}
		}else
		{
			// With friendly fire, a player already in RECEIVE_DAMAGE can still be hit; only dead
			// or stunned players ignore it.
			if(GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME || 
			     GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN)
			{
				return;
			}
		}
		if(GetStageController() == null)
		{
			return;
		}
		// Life can only go down from a network hit. Example: with local life 40, an incoming 55
		// leaves 40 and an incoming 30 sets 30. Stun, below, is overwritten either way.
		if(currentLife < this.CurrentLife)
		{
			this.CurrentLife = currentLife;
		}
		
		this.CurrentStun = currentStun;
		
		PlayerController badPlayer = GetStageController().GetControllerByViewID(badPlayerId);
		
		// ReceiveHit takes an AttackInfo, so the single received configuration is wrapped in a
		// one-item list.
		AttackInfo aInfo = new AttackInfo();
		aInfo.list_configurations = new List<AttackConfigurations>();
		aInfo.list_configurations.Add(config);
		
		//Update current ground and position
		if(!isFriendlyFire)
		{
			// Without friendly fire the sender's position always wins.
			SetTransformPosition(myTransformPosition);
			this.SetGroundReference(myGroundPosition);
		}else
		{
			//force just not receive if this player is receiving any kind of hit previously
			if(GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE)
			{
				SetTransformPosition(myTransformPosition);
				this.SetGroundReference(myGroundPosition);
			}
		}
		
		//Update current orientation
		ForceOrientation(myOrientation);
		
		//Call Receive hit
		ReceiveHit(null, null, badPlayer, aInfo, damageOrigin, forceHitSuccess, true);
		
		// The spark is shown only when the sender asked for it, which it does with friendly fire
		// on or with a listed attacker type.
		if(showFakeSpark)
		{
			ShowHitSparkFake(hitSparkPosi, badPlayer, aInfo);
		}
		
		if(badPlayer != null)
		{
			// For these attacker types the hit was sent by the victim's owner, so each receiving
			// client confirms the hit on the attacker and plays its confirm sound itself.
			if((badPlayer is SrRobertoController) ||
			   (badPlayer is HardIzzyController) ||
				(badPlayer is EspirroController) ||
				(badPlayer is JujurandirController) ||
				(badPlayer is CyberBrunoController) ||
			   (badPlayer is BossController) ||
				(badPlayer is BigBossController))
			{
				badPlayer.ConfirmHit(null, null, this, false);
				badPlayer.PlayConfirmHitSound(aInfo);
			}
		}
	}
		
	//Send
	public void RPCSendPlayerStun(PlayerController badPlayer, float life, AttackConfigurations config, bool screenSpecialDamage, bool animated, Vector2 hitSparkPosi)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent() || GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null)
		{
			return;
		}
		
		// Same ownership and attacker rules as RPCSendPlayerReceiveHit.
		bool sendRPC = (PlayerIsEnemy()  || (!PlayerIsEnemy() && GetPlayerIsOwner()));
		int badId = -1;
		
		//Check badPlayerOwner
		bool sendFriendlyFire = false;
		if(GameState.isOnline && GetNetworkEventManager() != null)
		{
			if(GetNetworkEventManager().IsFriendlyFireOn || GameState.currentPlayMode == GameState.Game_Mode.VERSUS)
			{
				sendFriendlyFire = true;
			}
		}
		if(badPlayer != null)
		{
			if((badPlayer is SrRobertoController) ||
				(badPlayer is HardIzzyController) ||
				(badPlayer is EspirroController) ||
				(badPlayer is JujurandirController) ||
				(badPlayer is CyberBrunoController) ||
				(badPlayer is BossController) ||
				(badPlayer is BigBossController))
			{
				sendRPC = GetPlayerIsOwner();
				sendFriendlyFire = true;
			}else
			{
				sendRPC = badPlayer.GetPlayerIsOwner();
			}
			if(badPlayer.GetPhotonView() != null)
			{
				badId = badPlayer.GetPhotonView().viewID;
			}
		}
		
		if(sendRPC)
		{
			// The order must match RPCPlayerStun's parameters; sendFriendlyFire arrives as
			// showFakeSpark.
			this.GetPhotonView().RPC("RPCPlayerStun", PhotonTargets.Others,
			                         GetGroundReference(),
			                         GetTransformPosition(),
			                         OrientationIsRight,
			                         life, 
			                         badId,
			                         config, screenSpecialDamage, animated, hitSparkPosi, sendFriendlyFire);	
		}
	}
	//Receive
	[PunRPC]
	public void RPCPlayerStun(Vector2 myGroundPosition, Vector2 myTransformPosition, bool orientation, float life, int badPlayerId, AttackConfigurations config, bool screenSpecialDamage, bool animated,
	                          Vector2 hitSparkPosi, bool showFakeSpark)
	{
		if(GetDisabledReceiveHit())
			return;
		
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent())
		{
			return;
		}
		
		// Stunned or dead players take no new stun. The one case that lands anyway is screen
		// special damage on a stunned player, which the owner subtracts from life.
		if(GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN || GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME)
		{
			if(GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN &&
			   GetPlayerIsOwner() &&
			   screenSpecialDamage)
			{
				this.CurrentLife -= config.f_damage;
			}
			return;
		}
		if(GetStageController() == null)
		{
			return;
		}
		if(config == null)
		{
			return;
		}
		// Players in any special state ignore stun.
		if(this.GetPlayerState() == PLAYER_STATE.SPECIAL_START ||
		   this.GetPlayerState() == PLAYER_STATE.SPECIAL_END ||
		   this.GetPlayerState() == PLAYER_STATE.SPECIAL_ACTION)
		{
			return;
		}
		
		// Computed locally; it decides only whether the position snap below is applied.
		bool sendFriendlyFire = false;
		if(GameState.isOnline && GetNetworkEventManager() != null)
		{
			if(GetNetworkEventManager().IsFriendlyFireOn || GameState.currentPlayMode == GameState.Game_Mode.VERSUS)
			{
				sendFriendlyFire = true;
			}
		}
		
		AttackInfo aInfo = new AttackInfo();
		aInfo.list_configurations = new List<AttackConfigurations>();
		aInfo.list_configurations.Add(config);
		
		//Update current ground and position
		if(!sendFriendlyFire)
		{
			SetTransformPosition(myTransformPosition);
			this.SetGroundReference(myGroundPosition);
		}else
		{
			//force just not receive if this player is receiving any kind of hit previously
			if(GetPlayerState() != NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE)
			{
				SetTransformPosition(myTransformPosition);
				this.SetGroundReference(myGroundPosition);
			}
		}
		
		// The effect type is recorded only when the damage info does not ignore stun.
		if(!info_damage.b_ignoreStun)
		{
			attackEffect_currentDamageType = config.enum_effect;
		}
		
		ForceOrientation(orientation);
		
		BreakGrab(true, false);
		
		// Enters STUN with a fresh recovery timer, clears any damage recovery and empties the stun
		// meter.
		enum_playerState = PLAYER_STATE.STUN;
		
		f_currentTimeToRecoveryFromStun = info_damage.f_timeToRecoveryFromStun;
		
		f_currentTimeToRecoveryFromDamage = 0;
		
		this.CurrentStun = 0;
		
		// Damage is subtracted only on the owning client, so it is applied once.
		if(GetPlayerIsOwner())
		{
			this.CurrentLife -= config.f_damage;
		}
		
		//Trigger animation (only if animated == true)
		this.b_stunAnim = animated;
		
		// Speeds and jump power are scaled by the hit factor, while drag is not. Example: speed 10
		// with factor 1.5 gives 15. The movement is inverted and ends on landing.
		SetForcedMovimentationWithGroundTouchTrigger(
			config.f_enemyHorizontalSpeed * info_damage.f_hitFactor,
			config.f_enemyHorizontalMinSpeed * info_damage.f_hitFactor,
			config.f_enemyHorizontalDrag,
			config.f_enemyVerticalSpeed * info_damage.f_hitFactor,
			true);
		
		PlayReceiveHitSound();
		
		PlayerController badPlayer = GetStageController().GetControllerByViewID(badPlayerId);
		
		if(badPlayer != null)
		{
			// The spark needs a known attacker; no AttackInfo is passed.
			ShowHitSparkFake(hitSparkPosi, badPlayer, null);
		}
		if(badPlayer != null)
		{
			if((badPlayer is SrRobertoController) ||
			   (badPlayer is HardIzzyController) ||
				(badPlayer is EspirroController) ||
				(badPlayer is JujurandirController) ||
				(badPlayer is CyberBrunoController) ||
			   (badPlayer is BossController) ||
				(badPlayer is BigBossController))
			{
				badPlayer.ConfirmHit(null, null, this, false);
				badPlayer.PlayConfirmHitSound(aInfo);
			}
		}
	}

	//Send
	public void RPCSendPlayerDeath(Vector2 position, Vector2 groundReference, bool orientation, float horizontalSpeed, float horizontalMinSpeed, float horizontalDrag, float verticalSpeed)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent() || GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null)
		{
			return;
		}
		
		// Enemies broadcast their death from any client; players broadcast only from their owner.
		bool sendRPC = (PlayerIsEnemy()  || (!PlayerIsEnemy() && GetPlayerIsOwner()));
		
		if(sendRPC)
		{
			// The ground reference goes first, matching the receiver's parameter order.
			this.GetPhotonView().RPC("RPCPlayerDeath", PhotonTargets.Others,
			                         groundReference,
			                         position,
			                         orientation,
			                         horizontalSpeed,
			                         horizontalMinSpeed,
			                         horizontalDrag,
			                         verticalSpeed);	
		}
	}
	//Receive
	[PunRPC]
	public void RPCPlayerDeath(Vector2 myGroundPosition, Vector2 myTransformPosition, bool orientation, float horizontalSpeed, float horizontalMinSpeed, float horizontalDrag, float verticalSpeed)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent())
		{
			return;
		}
		// Ignored if already dead. A stunned player keeps its current knockback and position; any
		// other player is snapped and knocked back until landing.
		if(GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME)
		{
			return;
		}
		if(GetPlayerState() != NormalPlayerController.PLAYER_STATE.STUN)
		{
			SetTransformPosition(myTransformPosition);
			this.SetGroundReference(myGroundPosition);
			SetForcedMovimentationWithGroundTouchTrigger(
				horizontalSpeed * info_damage.f_hitFactor,
				horizontalMinSpeed * info_damage.f_hitFactor,
				horizontalDrag,
				verticalSpeed * info_damage.f_hitFactor,
				true);
		}
		
		ForceOrientation(orientation);
		
		// DeadStart can still return early when the player is invincible or has already died.
		this.DeadStart();
	}
	
	//Send
	public void RPCSendPlayerResetPlayer(Vector2 position, float invincibility, bool stopUpdateProcessor, float distance)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent() || GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null)
		{
			return;
		}

		// Only the owner broadcasts, and the current ground reference is what goes out as the
		// position.
		if(GetPlayerIsOwner())
			this.GetPhotonView().RPC("RPCPlayerResetPlayer", PhotonTargets.Others, 
				GetGroundReference(),
				invincibility,
				stopUpdateProcessor,
				distance);
	}
	//Receive
	[PunRPC]
	public void RPCPlayerResetPlayer(Vector2 position, float invincibility, bool stopUpdateProcessor, float distance)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent())
		{
			return;
		}
		
		ResetPlayer(position, invincibility, stopUpdateProcessor, distance, true);
	}	
	
	//Grab
	//Send
	public void RPCSendPlayerGrabPlayer()
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent() || GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null)
		{
			return;
		}
		// The captured player's view ID is sent so receivers can find the same player.
		NormalPlayerController target = ((NormalPlayerController)GetPlayerCapturedByMe());
		if(target == null)
			return;
		if(PlayerIsEnemy() || (!PlayerIsEnemy() && GetPlayerIsOwner()))
		{
			this.GetPhotonView().RPC("RPCPlayerGrabPlayer", PhotonTargets.Others, 
				GetGroundReference(),
				GetTransformPosition(),
				OrientationIsRight,
				target.GetPhotonView().viewID,
				target.OrientationIsRight);	
		}
	}
	//Receive
	[PunRPC]
	public void RPCPlayerGrabPlayer(Vector2 myGroundPosition, Vector2 myTransformPosition, bool myOrientationIsRight, int capturedViewId, bool capturedOrientationIsRight)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent())
		{
			return;
		}
		
		// Ignored while already grabbing or dead.
		if(GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB || GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME)
		{
			return;
		}
		
		if(GetStageController() == null)
		{
			return;
		}
		
		PlayerController target = GetStageController().GetControllerByViewID(capturedViewId);
		
		if(target == null)
			return;
		
		SetGroundReference(myGroundPosition);
		SetTransformPosition(myTransformPosition);
		// Both orientations are forced before GrabPlayer, so the pose on each client matches the
		// sender's.
		ForceOrientation(myOrientationIsRight);
		target.ForceOrientation(capturedOrientationIsRight);
		
		GrabPlayer(target, true);
	}
	
	//Send
	public void RPCSendPlayerBreakGrab()
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent() || GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null)
		{
			return;
		}
		if(PlayerIsEnemy() || (!PlayerIsEnemy() && GetPlayerIsOwner()))
		{
			this.GetPhotonView().RPC("RPCPlayerBreakGrab", PhotonTargets.Others, null);	
		}
	}
	//Receive
	[PunRPC]
	public void RPCPlayerBreakGrab()
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent())
		{
			return;
		}
		
		// A break is applied only to a player that is grabbing or captured; other states ignore
		// it.
		if(GetPlayerState() == NormalPlayerController.PLAYER_STATE.CAPTURED || GetPlayerState() == NormalPlayerController.PLAYER_STATE.GRAB)
		{
			BreakGrab(true, true);
		}
	}
	
	//Send
	public void RPCSendPlayerCreateEnergyBall(Vector2 position, int energyBallIndex, bool sendToBack, bool rightSide)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		// Only the owner creates energy balls on other clients.
		if(GetInEvent() || GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner())
		{
			return;
		}
		this.GetPhotonView().RPC("RPCPlayerCreateEnergyBall", PhotonTargets.Others, position, energyBallIndex, sendToBack, rightSide);	
	}
	//Receive
	[PunRPC]
	public void RPCPlayerCreateEnergyBall(Vector2 position, int energyBallIndex, bool sendToBack, bool rightSide)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent() || GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME)
		{
			return;
		}
		
		EnergyBall energyBall = GetEnergyBall(energyBallIndex);
		
		if(energyBall == null)
		{
			return;
		}
		// An already active ball is left alone, so a repeated message does not restart a live
		// ball.
		if(energyBall.GetActiveEnergyBall())
		{
			return;
		}
		
		// Position is set before Setup and enabling; orientation is forced last.
		energyBall.transform.position = position;
		energyBall.Setup(this, GetPlayerAnimation().GetSprite(), sendToBack);
		energyBall.EnableEnergyBall(true);
		energyBall.ForceOrientation(rightSide);
	}
	//Send
	public void RPCSendPlayerEnergyBallConfirmHit(int ballId)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent() || GetPhotonView() == null || !GameState.isOnline || PhotonNetwork.room == null || !GetPlayerIsOwner())
		{
			return;
		}
		this.GetPhotonView().RPC("RPCPlayerEnergyBallConfirmHit", PhotonTargets.Others, ballId);	
	}
	//Receive
	[PunRPC]
	public void RPCPlayerEnergyBallConfirmHit(int ballId)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		EnergyBall energyBall = GetEnergyBall(ballId);
		
		if(energyBall == null)
		{
			return;
		}
		// Only an active ball confirms a hit. Unlike most receivers, this one does not check for
		// an event.
		if(!energyBall.GetActiveEnergyBall())
		{
			return;
		}
		energyBall.ConfirmHit(false);
	}
	
	//Send
	public void RPCSendPlayerCatchItem(Item item)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent() || GetPhotonView() == null || item == null || !GameState.isOnline)
		{
			return;
		}
		if(item.GetPhotonView() == null)
		{
			return;
		}
		// The item is sent by view ID so each client can find its own instance.
		if(PhotonNetwork.room != null)
		{
			this.GetPhotonView().RPC("RPCPlayerCatchItem", PhotonTargets.Others, item.GetPhotonView().viewID);
		}
	}
	//Receive
	[PunRPC]
	public void RPCPlayerCatchItem(int itemId)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetStageController() == null)
			return;
		
		Item item = GetStageController().GetItemByViewID(itemId);
		
		if(item == null)
			return;
		
		// CatchItem is called with a trailing true.
		CatchItem(item, true);
	}
	
	//Send
	public void RPCSendPlayerThrownItem(Vector2 startPosi, Vector2 groundRef, bool orientation)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent() || GetPhotonView() == null || GetCurrentWeapon() == null || !GameState.isOnline)
		{
			return;
		}
		if(GetCurrentWeapon().GetPhotonView() == null)
		{
			return;
		}
		if(PhotonNetwork.room != null)
		{
			this.GetPhotonView().RPC("RPCPlayerThrownItem", PhotonTargets.Others, startPosi, groundRef, orientation, GetCurrentWeapon().GetPhotonView().viewID);
		}
	}
	//Receive
	[PunRPC]
	public void RPCPlayerThrownItem(Vector2 startPosi, Vector2 groundRef, bool orientation, int itemId)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetStageController() == null || GetCurrentWeapon() == null)
			return;
		
		if(GetCurrentWeapon().GetPhotonView() == null)
			return;
		
		// The thrown item must be this client's current weapon; a message about another weapon is
		// ignored.
		if(GetCurrentWeapon().GetPhotonView().viewID != itemId)
			return;
		
		weapon_curretWeapon.ThrowWeapon(startPosi, groundRef, OrientationIsRight, true);
		// The weapon reference and the foot item are cleared after the throw.
		weapon_curretWeapon = null;
		SetItemInFoot(null);
	}
	//Send
	public void RPCSendPlayerDropItem(Vector2 startPosi, Vector2 groundRef, bool orientation)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetInEvent() || GetPhotonView() == null || GetCurrentWeapon() == null || !GameState.isOnline)
		{
			return;
		}
		if(GetCurrentWeapon().GetPhotonView() == null)
		{
			return;
		}
		if(PhotonNetwork.room != null)
		{
			// A held weapon owned by another player is only dropped locally, without a broadcast.
			if(GetCurrentWeapon().GetPlayerOwner() != this)
			{
				weapon_curretWeapon = null;
				SetItemInFoot(null);
			}else
			{
				this.GetPhotonView().RPC("RPCPlayerDropItem", PhotonTargets.Others, startPosi, groundRef, orientation, GetCurrentWeapon().GetPhotonView().viewID);
			}
		}
	}
	//Receive
	[PunRPC]
	public void RPCPlayerDropItem(Vector2 startPosi, Vector2 groundRef, bool orientation, int itemId)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(GetStageController() == null || GetCurrentWeapon() == null)
			return;
		
		if(GetCurrentWeapon().GetPhotonView() == null)
			return;
		
		if(GetCurrentWeapon().GetPhotonView().viewID != itemId)
			return;
		
		// Only an owned weapon performs the drop, but the references are cleared whenever the IDs
		// match.
		if(GetCurrentWeapon().GetPlayerOwner() == this)
		{
			weapon_curretWeapon.DropItem(startPosi, groundRef, OrientationIsRight, true);
		}
		
		weapon_curretWeapon = null;
		SetItemInFoot(null);
	}
	
	//Send
	[PunRPC]
	private void RequestSpecial(bool level1, int id)
	{
		if(GetDisabledVosAndRPCs())
			return;
		
		if(this.GetPhotonView() == null)
		{
			return;
		}
		// Refused while any player on the stage is in a special state, so only one special runs at
		// a time.
		if(GetStageController() != null && GetStageController().GetPlayers() != null)
		{
			foreach(NormalPlayerController p in GetStageController().GetPlayers())
			{
				if(p == null)
					continue;
				if(p.GetPlayerState() == NormalPlayerController.PLAYER_STATE.SPECIAL_ACTION ||
				   p.GetPlayerState() == NormalPlayerController.PLAYER_STATE.SPECIAL_END ||
				     p.GetPlayerState() == NormalPlayerController.PLAYER_STATE.SPECIAL_START)
				{
					return;
				}
			}
		}
		// Sent to All, this client included, so every client starts the special through
		// ForceSpecial.
		this.GetPhotonView().RPC("ForceSpecial", PhotonTargets.All, level1, id);
	}
	//Receive
	[PunRPC]
	private void ForceSpecial(bool level1, int id)
	{
		if(GetDisabledVosAndRPCs())
			return;
		// Any grab is broken before the special starts.
		BreakGrab(true, false);
		

		if(GetSpecialContent() == null)
			return;

		
		// The level 1 special is taken by default and replaced with level 2 when level1 is false.
		AttackInfo aInfo = GetSpecialContent().GetSpecialLevel1FromID(id);
		
		if(!level1)
			aInfo = GetSpecialContent().GetSpecialLevel2FromID(id);

		InAir = false;
		// The player is snapped down to the ground reference height and marked as grounded.
		this.transform.position = new Vector3(this.transform.position.x, GetGroundReference().y, this.transform.position.z);
		AttackInAction = true;
		if(GetPlayerAnimation() != null && !string.IsNullOrEmpty(info_animations.str_bigSpecialStart))
		{
			GetPlayerAnimation().PlayAnimation(info_animations.str_bigSpecialStart, false, false);
		}
		
		b_missAttack = true;
		b_hitConfirmationForCombo = false;
		// Combo history is reset to just this special's attack type.
		list_lastAttacks.Clear();
		list_lastAttacks.Add(aInfo.enum_attackType);
		
		this.attackInfo_currentAttack = aInfo;
		
		//apply forced displacement
		if(aInfo.b_attackDisplacementEnabled)
		{
			// yPower 0 means the displacement never launches the player; it stops when the
			// animation ends.
			SetForcedMovimentationWithAnimationEndTrigger(
				aInfo.GetAttackConfigurations().f_attackDisplacementInX,
				aInfo.GetAttackConfigurations().f_attackMinDisplacementInX,
				aInfo.GetAttackConfigurations().f_attackDisplacementDrag,
				0,
				false);
		}
		
		if(GetPlayerInput() != null)
		{
			// Buffered input is cleared so nothing queued fires once the special is over.
			GetPlayerInput().ClearAllInputCash();
		}
		
		this.enum_playerState = PLAYER_STATE.SPECIAL_START;
	}
}
