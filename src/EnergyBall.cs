/*
 * Base behaviour for an attack object that belongs to a player controller. Subclasses animate it
 * and call AdjustCollider, which rebuilds a pool of hit colliders from the custom collider shapes
 * on the current sprite frame. Hits found by those colliders come back through ConfirmHit, which
 * raises CONFIRM_HIT when asked. EnableEnergyBall must run before use, because it sets whether
 * DestroyPower returns the object to its owner for reuse or destroys it. Audio comes from the
 * owner's audio bank, looked up on first use.
 */
using UnityEngine;

public class EnergyBall : DynamicObject {

	[Header("Setup")]
	public PlayerController playerController_controller;

	[Header("Animations")]
	public tk2dSprite spr_base;		
	public tk2dSpriteAnimator sprAnim_animator;

	[Header("Attack Info")]
	public AttackInfo attackInfo_myAttackInfo;

	[Header("Colliders")]
	public System.Collections.Generic.List<EnergyBallColliderInfo> list_colliders = new System.Collections.Generic.List<EnergyBallColliderInfo>();
	[Header("Audio")]
	public AudioSource audioSrc_source;
	private AudioBank audioBank_myBank;
	[Header("Shadow")]
	public Shadow shadow_shadow;

	//Supporting
	protected tk2dSpriteAnimationFrame sprAnimFrame_lastFrame = null;

	private bool b_enabled = false;
	private bool b_recycle = false;

	/// <summary>
	/// Raised by ConfirmHit only when callAction is true and a handler is attached.
	/// </summary>
	public System.Action<EnergyBall> CONFIRM_HIT;	

	public virtual void ConfirmHit(bool callAction) {
		if(CONFIRM_HIT != null && callAction == true) {
			CONFIRM_HIT(this);
		}
	}	

	public virtual void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {

	}
	public virtual void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber) {

	}

	public virtual void Setup(PlayerController player, tk2dSprite sprPlayer, bool sendToBack = false) {

	}	

	/// <summary>
	/// Does work only when the animator has reached a different frame object. It then frees every
	/// pooled collider, gives one to each "C_HIT" shape on the current sprite, and deactivates the
	/// colliders left over.
	/// </summary>
	protected virtual void AdjustCollider() {
		if(spr_base == null || sprAnim_animator == null) {
			return;
		}
		// This is a reference comparison, so the layout is rebuilt once per frame change and not
		// on every call within the same frame.
		if(sprAnimFrame_lastFrame != null  && ReferenceEquals(sprAnimFrame_lastFrame, sprAnim_animator.CurrentClip.GetFrame(sprAnim_animator.CurrentFrame))) {
			return;
		}
		sprAnimFrame_lastFrame = sprAnim_animator.CurrentClip.GetFrame(sprAnim_animator.CurrentFrame);

		foreach(EnergyBallColliderInfo ballInfo in list_colliders) {
			ballInfo.DisableCollider();
		}
		// With blink damage on, the first collider not in use is deactivated before the C_HIT
		// pass, and the loop stops after that one.
		if(attackInfo_myAttackInfo != null && attackInfo_myAttackInfo.GetAttackConfigurations() != null && attackInfo_myAttackInfo.GetAttackConfigurations().b_blinkDamage == true) {
			foreach(EnergyBallColliderInfo ballInfo in list_colliders) {
				if(ballInfo.GetColliderInUse() == false) {
					ballInfo.gameObject.SetActive(false);
					break;
				}
			}
		}
		
		//---------------------
		foreach(tk2dSpriteColliderDefinition colliderDefinition in spr_base.CurrentSprite.customColliders) {
			switch(colliderDefinition.name) {
				// Each C_HIT shape takes the first collider not yet in use. If a frame has more
				// shapes than the pool has colliders, the extra shapes get none.
				case "C_HIT":
					foreach(EnergyBallColliderInfo ballInfo in list_colliders) {
						if(ballInfo.GetColliderInUse() == false) {
							ConfigureCollider(ballInfo, colliderDefinition);
							break;
						}
					}
				break;
			}
		}

		//---------------------		
		foreach(EnergyBallColliderInfo ballInfo in list_colliders) {
			// Colliders not claimed on this frame are switched off so hit areas from an earlier
			// frame cannot register.
			if(ballInfo.GetColliderInUse() == false) {
				ballInfo.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Scales the shape by the sprite transform's local scale times the sprite's own scale, then
	/// mirrors it when facing left. For example, origin.x 10 with localScale.x 2 and scale.x 1
	/// gives x 20, or -20 facing left, and the angle is negated too.
	/// </summary>
	protected virtual void ConfigureCollider(EnergyBallColliderInfo collider, tk2dSpriteColliderDefinition colliderDefinition) {
		Vector3 frameScale = new Vector3(spr_base.transform.localScale.x * spr_base.scale.x, spr_base.transform.localScale.y * spr_base.scale.y, spr_base.transform.localScale.z * spr_base.scale.z);

		collider.SetColliderInUse();

		float coliderOriginX = colliderDefinition.origin.x * frameScale.x;
		float coliderAngle = colliderDefinition.angle;
		if(OrientationIsRight == false) {
			coliderOriginX = -coliderOriginX;
			coliderAngle = -coliderAngle;
		}

		Vector3 originPosition = new Vector3(coliderOriginX, colliderDefinition.origin.y * frameScale.y, colliderDefinition.origin.z * frameScale.z);
		collider.gameObject.transform.localPosition = originPosition;
		collider.GetCollider().size = new Vector3(colliderDefinition.Size.x * frameScale.x, colliderDefinition.Size.y * frameScale.y, colliderDefinition.Size.z * frameScale.z);
		// This sets world rotation, not local rotation, so the angle does not build on the
		// parent's rotation.
		collider.gameObject.transform.rotation = Quaternion.Euler(0, 0, coliderAngle);		
		
	}

	/// <summary>
	/// Nothing plays without both an audio source and a bank. The clip plays at the saved SFX
	/// volume preference.
	/// </summary>
	public void PlayAudio(AttackAudioSetup setup) {
		if(audioBank_myBank == null && GetPlayerController() != null) {
			audioBank_myBank = GetPlayerController().audioBank_myBank;
		}

		if(audioSrc_source == null || audioBank_myBank == null) {
			return;
		}

		AudioClip clip = audioBank_myBank.GetAudioClip(setup);
		if(clip != null) {
			audioSrc_source.PlayOneShot(clip, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);			
		}		
	}

	public PlayerController GetPlayerController() {
		return(playerController_controller);
	}


	/// <summary>
	/// Forces the object's sortingOrder to the requested value
	/// </summary>
	/// <param name="spriteBase">The requested sortingOrder layer.</param>
	/// <returns> Void.</returns>
	public void ForceSortingOrder(int spriteBase) {
		if(spr_base != null) {
			spr_base.SortingOrder = spriteBase;
		}
	}

	/// <summary>
	/// The object goes back to the owner through TakeEnergyBall only when it was enabled with
	/// recycle true and an owner exists. Otherwise it is destroyed.
	/// </summary>
	public void DestroyPower() {
		if(GetPlayerController() != null && b_recycle == true) {
			GetPlayerController().TakeEnergyBall(this);
		}
		else {
			Destroy(gameObject);
		}		
	}

	/// <summary>
	/// Facing left is shown by turning the sprite 180 degrees around Y, keeping its X and Z angles.
	/// </summary>
	public void ForceOrientation(bool isRight) {
		OrientationIsRight = isRight;
		float y = 0;		
		if(OrientationIsRight == false) {			
			y = 180;	
		}
		spr_base.transform.localRotation = Quaternion.Euler(spr_base.transform.localRotation.eulerAngles.x, y, spr_base.transform.localRotation.eulerAngles.z);
	}

	/// <summary>
	/// Clearing the parent makes the object a scene root, so it no longer follows whatever it was
	/// attached to.
	/// </summary>
	public virtual void EnableEnergyBall(bool recycle) {
		b_enabled = true;
		b_recycle = recycle;
		this.gameObject.SetActive(true);
		this.transform.parent = null;
	}
	/// <summary>
	/// The recycle flag is left unchanged, so a later DestroyPower still uses the value from the
	/// last enable.
	/// </summary>
	public virtual void DisableEnergyBall() {
		b_enabled = false;
		this.gameObject.SetActive(false);		
	}

	public bool GetActiveEnergyBall() {
		return(b_enabled);
	}

}
