/*
 * Energy ball that moves sideways with drag down to a minimum speed, and ends in one of three
 * modes: when its animation completes, on a hit, or after a timer. b_firstAnimation marks the
 * first phase. Leaving it plays a finish, hit or miss animation, and the next animation completion
 * calls DestroyPower. Frame events can level up the attack, force a horizontal speed, or spawn a
 * bullet ball at a "P_BULLET" sprite shape. EnableEnergyBall resets the phase and motion state on
 * each reuse, and Start hooks the animator callbacks once.
 */
using UnityEngine;

public class EnergyBallFixedDestroy : EnergyBall {

	public enum DESTROY_TYPE {
		ANIMATION_COMPLETE,
		HIT,
		TIME
	}

	[Header("Animations")]
	public string str_initialAnimation;
	public string str_finishAnimation;
	public string str_missAnimation;
	public string str_hitAnimation;

	[Header("Destroy Type")]
	public DESTROY_TYPE enum_destroyType = DESTROY_TYPE.ANIMATION_COMPLETE;
	public float f_timeToDestroy;

	[Header("Random Setup")]
	public bool b_dontPauseObject = false;

	//Supporting
	private bool b_firstAnimation = true;

	float f_horizontalSpeed = 0;
	private bool b_forcedMovimentation = false;
	private float f_forcedSpeed = 0;

	/// <summary>
	/// Time left before the miss animation. It counts down only in HIT and TIME modes during the
	/// first phase.
	/// </summary>
	private float f_currentTimeToDestroy = 0;

	// Use this for initialization
	void Start () {
		// Start runs once per object, so a recycled ball keeps these subscriptions and they are
		// not added twice.
		sprAnim_animator.AnimationCompleted += AnimationCompleted;
		sprAnim_animator.AnimationEventTriggered += AnimationEventTriggered;
	}	

	public override void EnableEnergyBall(bool recycle) {
		b_firstAnimation = true;		
		b_forcedMovimentation = false;
		f_horizontalSpeed = 0;
		f_forcedSpeed = 0;
		f_currentTimeToDestroy = 0;		

		base.EnableEnergyBall(recycle);		
		foreach(EnergyBallColliderInfo ballInfo in list_colliders) {
			// Each collider gets the owner so its hit checks know the attacker.
			ballInfo.SetPlayerController(playerController_controller);
		}
		if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_initialAnimation, false) == true) {
			sprAnim_animator.Play(str_initialAnimation);
		}		
		//TimeToDestroy
		f_currentTimeToDestroy = f_timeToDestroy;
		//Reset Level
		attackInfo_myAttackInfo.ResetLevel();
		if(attackInfo_myAttackInfo.GetAttackConfigurations() != null) {
			// The starting speed is the attack's X displacement. MovimentationProcessor then
			// reduces it each frame.
			f_horizontalSpeed = attackInfo_myAttackInfo.GetAttackConfigurations().f_attackDisplacementInX;
		}
	}
	public override void DisableEnergyBall() {
		if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_finishAnimation, false) == true) {
			sprAnim_animator.Play(str_finishAnimation);
		}
		
		// The motion state is reset after the base call deactivates the object, so the next enable
		// starts clean.
		base.DisableEnergyBall();
		b_firstAnimation = true;
		b_forcedMovimentation = false;
		f_horizontalSpeed = 0;
		f_forcedSpeed = 0;
		f_currentTimeToDestroy = 0;		
	}	
	
	private void LateUpdate () {
		if(GetActiveEnergyBall() == false) {
			return;
		}

		if(b_dontPauseObject == false) {
			bool shouldPauseObject = ( StageController.IsGamePaused || StageController.SpecialInAction);
			if(sprAnim_animator != null) {
				sprAnim_animator.Paused = shouldPauseObject;
			}
			if(shouldPauseObject == true) {
				return;
			}
		}
		else if(sprAnim_animator != null) {
			sprAnim_animator.Paused = false;
		}

		// Colliders are updated before the ball moves, so they match the frame the animator just
		// showed.
		AdjustCollider();

		MovimentationProcessor();
		if(shadow_shadow != null) {
			shadow_shadow.UpdateShadow();
		}

		// If f_timeToDestroy is zero, the miss is never triggered. For example, 2 seconds at a
		// frame time of 0.5 reaches zero after four frames, then plays the miss animation and
		// stops movement.
		if(enum_destroyType != DESTROY_TYPE.ANIMATION_COMPLETE && b_firstAnimation == true && f_currentTimeToDestroy > 0) {
			f_currentTimeToDestroy -= GetFrameTime();
			f_currentTimeToDestroy = Mathf.Clamp(f_currentTimeToDestroy, 0, float.PositiveInfinity);
			// If the miss animation is not authorised, the first phase stays on but the timer is
			// already at zero, so it is not checked again.
			if(f_currentTimeToDestroy == 0) {
				if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_missAnimation, false) == true) {
					sprAnim_animator.Play(str_missAnimation);
					b_forcedMovimentation = true;
					f_forcedSpeed = 0;
					b_firstAnimation = false;
				}
			}
		}
	}

	/// <summary>
	/// The speed drops by drag times frame time, but never below the minimum. For example, speed
	/// 10, drag 4 and frame time 0.5 give 8. A forced speed replaces the decayed value while the
	/// decay still runs underneath.
	/// </summary>
	protected override void MovimentationProcessor() {
		float xValue = 0;

		AttackConfigurations attackConfigurations = attackInfo_myAttackInfo.GetAttackConfigurations();
		if(attackConfigurations == null) {
			return;
		}

		f_horizontalSpeed -= attackConfigurations.f_attackDisplacementDrag * GetFrameTime();
		if(f_horizontalSpeed < attackConfigurations.f_attackMinDisplacementInX) {
			f_horizontalSpeed = attackConfigurations.f_attackMinDisplacementInX;
		}

		//------------

		xValue = f_horizontalSpeed;
		if(b_forcedMovimentation == true) {
			xValue = f_forcedSpeed;
		}

		
		if(OrientationIsRight == false) {
			xValue = -xValue;
		}
		Vector3 movement = new Vector3(xValue, 0, 0);
		transform.Translate(movement * GetFrameTime());
		// Only X follows the movement, so the ball's ground height stays as it was set.
		SetGroundReference(transform.position.x, GetGroundReference().y);
	}	

	/// <summary>
	/// The event is raised first. Only HIT mode switches to the hit animation, but the hit sound
	/// plays in every mode.
	/// </summary>
	public override void ConfirmHit(bool callAction) {

		base.ConfirmHit(callAction);

		if(enum_destroyType == DESTROY_TYPE.HIT) {
			if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_hitAnimation, false) == true) {
				sprAnim_animator.Play(str_hitAnimation);
				b_forcedMovimentation = true;
				f_forcedSpeed = 0;
				b_firstAnimation = false;
			}
		}

		if(attackInfo_myAttackInfo.GetAttackConfigurations() != null) {
			PlayAudio(attackInfo_myAttackInfo.GetAttackConfigurations().audioS_hit);
		}
		
	}

	/// <summary>
	/// In ANIMATION_COMPLETE mode, the first completion plays the finish animation and the next
	/// destroys the ball. In the other modes, any completion after the first phase destroys it.
	/// </summary>
	public override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		if(enum_destroyType == DESTROY_TYPE.ANIMATION_COMPLETE) {
			if(b_firstAnimation == true) {
				if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_finishAnimation, true) == true) {
					sprAnim_animator.Play(str_finishAnimation);
					b_forcedMovimentation = true;
					f_forcedSpeed = 0;
					b_firstAnimation = false;
				}
			}
			else {
				DestroyPower();
			}		
		}
		else {
			if(b_firstAnimation == false) {
				DestroyPower();		
			}				
		}
	}	

	public override void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber) {
		tk2dSpriteAnimationFrame sprFrame = clip.GetFrame(frameNumber);
		// Spaces are stripped, then the text is split on "||", so "AttackLevelUp ||
		// ForceMovimentationXSpeed" runs both events. The forced speed comes from the frame's
		// eventFloat.
		string[] events = sprFrame.eventInfo.Replace(" ", string.Empty).Split(new string[] {"||"}, System.StringSplitOptions.None);
		foreach(string eventStr in events) {
			if(eventStr == "AttackLevelUp") {
				attackInfo_myAttackInfo.LevelUp();				
			}
			else if(eventStr == "ForceMovimentationXSpeed") {
				b_forcedMovimentation = true;
				f_forcedSpeed = sprFrame.eventFloat;
			}
			else if(eventStr == "CreateEnergyBall") {
				foreach(tk2dSpriteColliderDefinition colliderDefinition in spr_base.CurrentSprite.customColliders) {
					switch(colliderDefinition.name) {
						case "P_BULLET":
							if(attackInfo_myAttackInfo.GetAttackConfigurations().EnergyBall_bullet != null) {
								EnergyBall e_energyBallP1 = (EnergyBall)Instantiate(attackInfo_myAttackInfo.GetAttackConfigurations().EnergyBall_bullet);
								// The spawn offset is mirrored in X when facing left. For example,
								// position x 100 with origin x 20 gives 120 facing right and 80
								// facing left.
								Vector3 energyBallPosition = this.transform.position + colliderDefinition.origin;								
								if(OrientationIsRight == false) {									
									energyBallPosition.x = this.transform.position.x - colliderDefinition.origin.x;										
								}
								e_energyBallP1.transform.position = energyBallPosition;
								bool sendToBack = false;
								// A negative eventInt draws the spawned ball behind the reference
								// sprite.
								if(sprFrame.eventInt < 0) {
									sendToBack = true;
								}
								tk2dSprite sprRecip = spr_base;
								if(GetPlayerController() != null && GetPlayerController().GetPlayerAnimation() != null && GetPlayerController().GetPlayerAnimation().GetSprite() != null) {
									sprRecip = GetPlayerController().GetPlayerAnimation().GetSprite();
								}
								e_energyBallP1.Setup(GetPlayerController(), sprRecip, sendToBack);							

								// The bullet is enabled with recycle false, so its DestroyPower
								// destroys it instead of returning it to the owner.
								e_energyBallP1.EnableEnergyBall(false);
							}
						break;
					}				
				}				
			}
		}
	}

	/// <summary>
	/// Copies the player's facing and ground point. The sprite is drawn 3 sorting orders above the
	/// given sprite, or 3 below when sendToBack is true.
	/// </summary>
	public override void Setup(PlayerController player, tk2dSprite sprPlayer, bool sendToBack = false) {
		if(player == null) {
			return;
		}

		playerController_controller = player;
		OrientationIsRight = player.OrientationIsRight;
		SetGroundReference(player.GetGroundReference());
		if(spr_base != null) {
			float y = 0;		
			if(OrientationIsRight == false) {			
				y = 180;	
			}
			spr_base.transform.localRotation = Quaternion.Euler(spr_base.transform.localRotation.eulerAngles.x, y, spr_base.transform.localRotation.eulerAngles.z);
			if(sprPlayer != null) {
				int sortingOrder = 3;
				if(sendToBack == true) {
					sortingOrder = -3;
				}
				spr_base.SortingOrder = sprPlayer.SortingOrder + sortingOrder;
			}	
		}
	}
}
