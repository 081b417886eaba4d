/*
 * Drives a falling barrel for the HardIzzy boss through a fixed cycle. It rises at v2_upVelocity
 * until its height passes f_maxDistance, then waits f_timeToStartFalling seconds in STAY. On the
 * client owning the boss it then picks a landing point and drops at v2_downVelocity until it
 * reaches its ground reference, where it switches to EXPLOSION. LateUpdate runs a set order each
 * frame: hit colliders are rebuilt from the sprite frame, the barrel moves, animations follow the
 * state, and the state chooses the AttackInfo that trigger handlers read through
 * GetLastAttackInfo. When the explosion clip ends, the barrel goes to its controller's TakeBarrel
 * or is destroyed; DisableBarrel resets it, and EnableBarrel or ForceAttack bring it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger handler for the barrel's hit zones. Only a HIT zone touching a player's BODY zone does
/// anything, and only on the client that owns that player, so each hit is applied once.
/// </summary>
[Serializable]
public class ExplosiveBarrelColliderInfo : PlayerColliderInfo {
    /// <summary>
    /// Barrel whose attack, position and state this zone reports; while it is unassigned every
    /// trigger is ignored.
    /// </summary>
    public ExplosiveBarrel eb_barrel;
    public override void OnTriggerEnter(Collider collider) {
        if(eb_barrel == null) {
            return;
        }

		NormalPlayerColliderInfo info = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();
        if(info == null) {
            return;
        }

        if(info.GetPlayerController() == null) {
            return;
        }

        if(!(info.GetPlayerController() is NormalPlayerController)) {
            return;
        }

        NormalPlayerController controller = (NormalPlayerController)info.GetPlayerController();
		COLLIDER_TYPE type = GetColliderType();
		
		switch(type) {
		    case COLLIDER_TYPE.HIT:
				if(info.GetColliderType() == COLLIDER_TYPE.BODY && controller.GetPlayerIsOwner()) {
                    // Friendly fire is passed as off, the source as an enemy, and the barrel's
                    // ground reference as the attacker's ground position.
                    if(controller.GenericHitConfirmation(eb_barrel.GetLastAttackInfo(), false, true, eb_barrel.GetGroundReference())) {
                        // The null goes where an attacking player would be passed, and the
                        // barrel's current transform position is given as the hit position.
                        controller.ReceiveHit(GetCollider(), info.GetCollider(), null, eb_barrel.GetLastAttackInfo(), eb_barrel.GetTransformPosition(), false);
                        // Only a falling barrel plays the hit sound; hits landed during EXPLOSION
                        // are applied silently.
                        if(eb_barrel.GetBarrelState() == ExplosiveBarrel.BARREL_STATE.KAMIKAZE) {
                            eb_barrel.ConfirmHit();
                        }
                    }
		        }
			break;
		}
    }

    public override void OnTriggerExit(Collider collider) {
	}	
}

public class ExplosiveBarrel : DynamicObject {
    /// <summary>
    /// GO_TO_SKY is both the default value and the state DisableBarrel restores, so a reused barrel
    /// starts by rising.
    /// </summary>
    public enum BARREL_STATE {
        GO_TO_SKY,
        SELECT_TARGET,
        KAMIKAZE,
        EXPLOSION,
        STAY
    }

    [Header("Colliders")]
    public List<ExplosiveBarrelColliderInfo> list_colliders = new List<ExplosiveBarrelColliderInfo>();

    [Header("Setup")]
    public Vector2 v2_upVelocity;
    public Vector2 v2_downVelocity;
    /// <summary>
    /// An absolute world height: rising stops once y passes it, and both kamikaze paths restart the
    /// fall from it.
    /// </summary>
    public float f_maxDistance;
    public float f_timeToStartFalling;

    [Header("Audio")]
    public List<AudioSource> list_sources  = new List<AudioSource>();

    [Header("Attacks")]
    public AttackInfo attackInfo_kamikaze;
    public AttackInfo attackInfo_explosion;

    [Header("Animations")]
    public string str_goToSky;
    public string str_kamikaze;
    public string str_explosion;

    [Header("2dToolkitItens")]
    public tk2dSprite spr_base;
    public tk2dSpriteAnimator sprAnim_animator;


    /// <summary>
    /// Base and step handed to ParticlesLayerOrder for sorting; DisableBarrel writes the same
    /// values back.
    /// </summary>
    private float f_sortingLayerStartPositionBase = 5;
    private float f_sortingLayerSteps = 0.2f;

    [Header("Shadow")]
    public Shadow shadow_shadow;
    /// <summary>
    /// Replaced in Awake by the shadow sprite's own alpha, so EnableBarrel can restore it after the
    /// RemoveShadow event zeroes it.
    /// </summary>
    private float f_originalShadowAlpha = 0.75f;

    private float f_currentTimeToStartFalling;
    private BARREL_STATE enum_currentState;
    /// <summary>
    /// Last sprite frame whose colliders were applied; lets AdjustCollidersAndPivos skip work until
    /// the frame changes.
    /// </summary>
    private tk2dSpriteAnimationFrame sprAnimFrame_lastFrame;
    /// <summary>
    /// Read by the trigger handlers; LateUpdate sets it from the state, and it keeps its last value
    /// while rising or waiting.
    /// </summary>
    private AttackInfo attackInfo_lastAttack = null;

    /// <summary>
    /// Centre the landing area was sampled around; only OnDrawGizmos reads it.
    /// </summary>
    private Vector2 v2_randomOrigin;
    HardIzzyAudioBank audioBank_hardIzzy;
    HardIzzyController controller_hardIzzy;

	private PlayerController controller_target;
    private Vector2 v2_target;
    private BoxCollider collider_rndArea;
    private BoxCollider collider_bigRndArea;

    private bool b_enabled = false;

	private void Awake() {
		if(sprAnim_animator != null) {
			// Subscribed once for the object's lifetime: the completion handler ends the
			// explosion, the event handler reacts to per-frame events.
			sprAnim_animator.AnimationCompleted += AnimationCompleted;
            sprAnim_animator.AnimationEventTriggered += AnimationEventTriggered;
		}

        if(shadow_shadow != null) {
            f_originalShadowAlpha = shadow_shadow.spr_shadow.color.a;
        }
	}

    private void LateUpdate() {
        // While a special or pause is active the barrel freezes: nothing moves, animates or counts
        // down.
        if(StageController.SpecialInAction || StageController.IsGamePaused) {
			sprAnim_animator.Paused = StageController.SpecialInAction || StageController.IsGamePaused;
			return;
		}

		// Colliders are refreshed before moving so trigger zones match the shown frame; the
		// state-based attack choice comes last, after movement may have switched KAMIKAZE to
		// EXPLOSION.
		AdjustCollidersAndPivos();
		MovimentationProcessor();
		UpdateAnimations();

        if(GetBarrelState() == BARREL_STATE.STAY) {
            f_currentTimeToStartFalling -= Time.deltaTime;
            if(f_currentTimeToStartFalling <= 0) {
                f_currentTimeToStartFalling = 0;
                // The landing point is chosen only on the boss owner's client; elsewhere the
                // barrel stays in STAY with the timer held at zero, and without a controller it
                // never falls by itself.
                if(controller_hardIzzy != null && controller_hardIzzy.GetPlayerIsOwner()) {
                    KamikazeAttack();
                }
            }
        } else if(GetBarrelState() == BARREL_STATE.KAMIKAZE) {
            attackInfo_lastAttack = attackInfo_kamikaze;
        } else if(GetBarrelState() == BARREL_STATE.EXPLOSION) {
            attackInfo_lastAttack = attackInfo_explosion;
        }

        shadow_shadow.UpdateShadow();
	}

	protected override void MovimentationProcessor() {
        // Only GO_TO_SKY and KAMIKAZE move; STAY and EXPLOSION get zero velocity.
        Vector2 velocity = Vector2.zero;
        switch(enum_currentState) {
            case BARREL_STATE.GO_TO_SKY:
                velocity = v2_upVelocity;
            break;
            case BARREL_STATE.KAMIKAZE:
                velocity = v2_downVelocity;
            break;
        }

        transform.Translate(velocity * Time.deltaTime);

        if(enum_currentState == BARREL_STATE.KAMIKAZE) {
            // Arrival is detected once the barrel drops below its ground reference, then it is
            // snapped to that height so the explosion plays at the landing point; with
            // v2_downVelocity (0, -8), falling from 10 to a ground of 2 takes about one second.
            if(GetTransformPosition().y <  GetGroundReference().y) {
                enum_currentState = BARREL_STATE.EXPLOSION;
                SetTransformPosition(new Vector2(transform.position.x, GetGroundReference().y));
                PlayAudio(HardIzzyAudioBank.BOSS_SFX.BARREL_EXPLOSION, 0, false);
            }
        } else if(enum_currentState == BARREL_STATE.GO_TO_SKY) {
            // The countdown is armed once, on leaving GO_TO_SKY.
            if(GetTransformPosition().y > f_maxDistance) {
                enum_currentState = BARREL_STATE.STAY;
                f_currentTimeToStartFalling = f_timeToStartFalling;
            }
        }
	}

    private void UpdateAnimations() {
        if(sprAnim_animator == null) {
            return;
        }

        sprAnim_animator.Paused = StageController.SpecialInAction || StageController.IsGamePaused;

        switch(enum_currentState) {
            case BARREL_STATE.GO_TO_SKY:
                if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_goToSky)) {
		    	    sprAnim_animator.Play(str_goToSky);
                }
            break;
            
            case BARREL_STATE.KAMIKAZE:
                if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_kamikaze, true)) {
		    	    sprAnim_animator.Play(str_kamikaze);
                }
            break;

            case BARREL_STATE.EXPLOSION:
                if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_explosion, true)) {
		    	    sprAnim_animator.Play(str_explosion);
                }
            break;
        }

        // Sorting follows the ground reference, not the drawn height, so an airborne barrel is
        // layered by that point; the +1 puts it one step above the computed value.
        float z_Pos = GetGroundReference().y;
		if(spr_base != null) {
			spr_base.SortingOrder = ParticlesLayerOrder.CalculateOrderInLayer(null, z_Pos, f_sortingLayerStartPositionBase, f_sortingLayerSteps, 1, 0, true) + 1;
		}
    }

	private void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
		// Only the end of the explosion clip finishes the barrel; a set controller receives it
		// through TakeBarrel, otherwise the object is destroyed.
		if(enum_currentState == BARREL_STATE.EXPLOSION) {
            if(controller_hardIzzy != null) {
                controller_hardIzzy.TakeBarrel(this);
            }
            else {
    			Destroy(gameObject);
            }
		}
	}

    private void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber) {
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNumber);
		// A frame's event text may hold several events: spaces are removed and the text split on
		// "||", so "RemoveShadow || AttackLevelUp" yields both names.
		string[] events = frame.eventInfo.Replace(" ", string.Empty).Split(new string[]{"||"}, StringSplitOptions.None);

		foreach(string ev in events) {
			if(ev == "RemoveShadow") {
                if(shadow_shadow != null) {
				    shadow_shadow.spr_shadow.color = new Color(1, 1, 1, 0);
                }
			}
            else if(ev == "AttackLevelUp") {
                // Raises the level of whichever attack is current, so a clip can strengthen its
                // own hit mid-animation; DisableBarrel resets both levels.
                if(GetLastAttackInfo() != null) {
                    GetLastAttackInfo().LevelUp();
                }
            }
		}
    }

    /// <summary>
    /// Stores where KamikazeAttack will aim; either area may be null, which selects the fallback
    /// branches there.
    /// </summary>
    public void SetTarget(PlayerController controller, BoxCollider rndArea, BoxCollider bigRndArea) {
        controller_target = controller;
        collider_rndArea = rndArea;
        collider_bigRndArea = bigRndArea;
    }

	public void KamikazeAttack() {
        float x_pos = 0;
        float y_pos = 0;
        // Preferred case: a random point inside rndArea, offset from the target's ground
        // reference. With ground (10, 2), centre (0, 1) and size (4, 2), x falls in 8..12 and y in
        // 2..4.
        if(controller_target != null && collider_rndArea != null) {
            float center_x = controller_target.GetGroundReference().x + collider_rndArea.center.x;
            float center_y = controller_target.GetGroundReference().y + collider_rndArea.center.y;

            x_pos = UnityEngine.Random.Range(center_x - (collider_rndArea.size.x/2.0f), center_x + (collider_rndArea.size.x/2.0f));
            y_pos = UnityEngine.Random.Range(center_y - (collider_rndArea.size.y/2.0f), center_y + (collider_rndArea.size.y/2.0f));
            v2_randomOrigin = controller_target.GetGroundReference();
        }
        else if(collider_bigRndArea) {
            float center_x = collider_bigRndArea.transform.position.x + collider_bigRndArea.center.x;
            float center_y = collider_bigRndArea.transform.position.y + collider_bigRndArea.center.y;

            x_pos = UnityEngine.Random.Range(center_x - (collider_bigRndArea.size.x/2.0f), center_x + (collider_bigRndArea.size.x/2.0f));
            y_pos = UnityEngine.Random.Range(center_y - (collider_bigRndArea.size.y/2.0f), center_y + (collider_bigRndArea.size.y/2.0f));
            v2_randomOrigin = collider_bigRndArea.transform.position;
        }
        else {            
            // With no area at all the barrel is retired at once instead of falling.
            if(controller_hardIzzy != null) {
                controller_hardIzzy.TakeBarrel(this);
            }
            else {
    			Destroy(gameObject);
            }
            return;
        }

        v2_target = new Vector2(x_pos, y_pos);
        // The landing point becomes the ground reference, which MovimentationProcessor uses as the
        // floor and UpdateAnimations for sorting; the barrel reappears at height f_maxDistance
        // straight above it.
        SetGroundReference(v2_target);
        SetTransformPosition(new Vector2(v2_target.x, f_maxDistance));
        enum_currentState = BARREL_STATE.KAMIKAZE;
    }
    
    public void ConfirmHit() {
        PlayAudio(HardIzzyAudioBank.BOSS_SFX.BARREL_HIT, 0, false);
    }

	public void SetHardIzzyController(HardIzzyController controller) {
		controller_hardIzzy = controller;
		// PlayAudio needs this bank; without a HardIzzyAudioBank it plays nothing.
		if(controller != null && controller.audioBank_myBank != null && controller.audioBank_myBank is HardIzzyAudioBank) {
			audioBank_hardIzzy = (HardIzzyAudioBank)controller.audioBank_myBank;
		}
    }

    public void PlayAudio(HardIzzyAudioBank.BOSS_SFX sfx, int channel, bool loop) {
        if(list_sources == null || audioBank_hardIzzy == null) {
            return ;
        }

        // Channels past the end of the source list are ignored rather than thrown on.
        if(channel >= list_sources.Count) {
            return ;
        }

        if(list_sources[channel] == null) {
            return ;
        }
        
        AudioClip clip = audioBank_hardIzzy.GetAudioClip(sfx);
        if(clip != null) {
            list_sources[channel].loop = loop;
            // Looping sounds replace the source's clip; one-shots overlap on it at the saved SFX
            // volume.
            if(loop) {
                list_sources[channel].clip = clip;
                list_sources[channel].Play();
            }
            else {
                list_sources[channel].PlayOneShot(clip, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
            }
        }
    }

	private void AdjustCollidersAndPivos() {
		tk2dSprite spr_debug = spr_base;
		tk2dSpriteAnimator animator_debug = sprAnim_animator;

		if(animator_debug.CurrentFrame < 0 || animator_debug.CurrentFrame >= animator_debug.CurrentClip.frames.Length) {
			return;
		}

		// The rebuild runs only when the displayed frame changes, since collider definitions
		// belong to sprite frames.
		if(sprAnimFrame_lastFrame != null && sprAnimFrame_lastFrame == animator_debug.CurrentClip.GetFrame(animator_debug.CurrentFrame)) {
			return;
		}

		sprAnimFrame_lastFrame = animator_debug.CurrentClip.GetFrame(animator_debug.CurrentFrame);

		foreach(ExplosiveBarrelColliderInfo collider in list_colliders) {
			collider.DisableCollider();
		}

		if(GetLastAttackInfo() != null && GetLastAttackInfo().GetAttackConfigurations().b_blinkDamage) {
			foreach(ExplosiveBarrelColliderInfo collider in list_colliders) {
				if(collider.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT) {
					collider.gameObject.SetActive(false);
				}
			}
		}


		Vector3 scaleFactor = new Vector3(1.0f, 1.0f, 1.0f);
		// Each C_HIT definition on the current sprite claims the first free HIT zone; definitions
		// beyond the available HIT zones are dropped and other names are ignored.
		foreach(tk2dSpriteColliderDefinition col in spr_debug.CurrentSprite.customColliders) {
			switch(col.name) {
                case "C_HIT":
	                    foreach(ExplosiveBarrelColliderInfo collider in list_colliders) {
	                   		if(collider.GetColliderInUse() == false && collider.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.HIT) {
	                   			ConfigureCollider(collider, col, scaleFactor, true);
	                   			break;
	                   		}
	                   	}
	               	break;
			}
		}

		// Zones left unclaimed by this frame are deactivated so earlier hit boxes stop
		// registering.
		foreach(ExplosiveBarrelColliderInfo collider in list_colliders) {
			if(!collider.GetColliderInUse()) {
				collider.gameObject.SetActive(false);
			}
		}
	}

	private void ConfigureCollider(PlayerColliderInfo collider, tk2dSpriteColliderDefinition colliderDefinition, Vector3 scaleFactor, bool firstOrientationIsRight) {
		if(collider == null || colliderDefinition == null) {
			return;
		}

		if(collider.GetCollider() == null) {
			return;
		}
		
		Vector3 scaleFactor_ = scaleFactor;

		collider.SetColliderInUse();
		float originX = colliderDefinition.origin.x * scaleFactor_.x;
		float angleZ = colliderDefinition.angle;
		// Facing left mirrors offset and angle; passing firstOrientationIsRight false flips the
		// angle again. With origin.x 0.5, angle 30 and the barrel facing left, the zone sits at x
		// -0.5 rotated -30 degrees.
		if(!OrientationIsRight) {
			originX = -originX;
			angleZ = -angleZ;
		}

		if(!firstOrientationIsRight) {
			angleZ = -angleZ;
		}

		Vector3 originAdjust = new Vector3(originX, colliderDefinition.origin.y * scaleFactor_.y, colliderDefinition.origin.z * scaleFactor_.z);
		collider.gameObject.transform.localPosition = originAdjust;
		collider.GetCollider().size = new Vector3(colliderDefinition.Size.x * scaleFactor_.x, colliderDefinition.Size.y * scaleFactor_.y, colliderDefinition.Size.z * scaleFactor_.z);
		// Rotation is set in world space, so the barrel's own rotation is not added.
		collider.gameObject.transform.rotation = Quaternion.Euler(0, 0, angleZ);
	}

    public BARREL_STATE GetBarrelState() {
        return enum_currentState;
    }

    public AttackInfo GetLastAttackInfo() {
        return attackInfo_lastAttack;
    }

    public void ForceOrientation(bool orientationIsRight) {
        OrientationIsRight = orientationIsRight;
    }

    public void EnableBarrel() {
        b_enabled = true;
        gameObject.SetActive(true);
        // Detached from its parent so its world movement no longer follows any owner transform.
        transform.parent = null;
        if(shadow_shadow != null) {
            shadow_shadow.spr_shadow.color = new Color(1, 1, 1, f_originalShadowAlpha);
        }
    }

    public void DisableBarrel() {
        gameObject.SetActive(false);
        b_enabled = false;
        f_sortingLayerStartPositionBase = 5;
        f_sortingLayerSteps = 0.2f;
        f_currentTimeToStartFalling = 0;
        controller_target = null;
        collider_rndArea = null;
        collider_bigRndArea = null;
        v2_target = Vector2.zero;
        v2_randomOrigin = Vector2.zero;
        enum_currentState = BARREL_STATE.GO_TO_SKY;

        attackInfo_explosion.ResetLevel();
        attackInfo_kamikaze.ResetLevel();
    }

    public bool GetActiveBarrel() {
        return b_enabled;
    }

    public Vector2 GetTarget() {
        return v2_target;
    }

    /// <summary>
    /// Only active barrels match; the Vector3 is cast to Vector2 so z is ignored, and Unity's
    /// Vector2 equality allows only tiny differences.
    /// </summary>
    public bool InTarget(Vector3 target) {
        bool ret = false;

        if(!GetActiveBarrel()) {
            return ret;
        }

        if(((Vector2)target) == v2_target) {
            ret = true;
        }

        return ret;
    }

    public bool CheckInAttack() {
        if(enum_currentState == BARREL_STATE.KAMIKAZE || enum_currentState == BARREL_STATE.EXPLOSION) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reaches the same state as KamikazeAttack with a given point, reactivating a disabled barrel
    /// first; v2_randomOrigin is left unchanged.
    /// </summary>
    public void ForceAttack(Vector3 target) {
        if(!GetActiveBarrel()) {
            EnableBarrel();
        }

        v2_target = (Vector2)target;
        SetGroundReference(v2_target);
        SetTransformPosition(new Vector2(v2_target.x, f_maxDistance));
        enum_currentState = BARREL_STATE.KAMIKAZE;
    }

    public void OnDrawGizmos() {
        // Shows the small random area during a fall or explosion; nothing is drawn without
        // rndArea.
        if(enum_currentState != BARREL_STATE.KAMIKAZE && enum_currentState != BARREL_STATE.EXPLOSION) {
            return;
        }

        if(collider_rndArea == null) {
            return;
        }
        
        Gizmos.color = new Color(0.6f, 0, 0.6f, 1);
        Gizmos.DrawWireCube(new Vector3(v2_randomOrigin.x, v2_randomOrigin.y) + collider_rndArea.center, collider_rndArea.size);

        Gizmos.color = new Color(0.6f, 0, 0.6f, 0.4f);
        Gizmos.DrawCube(new Vector3(v2_randomOrigin.x, v2_randomOrigin.y) + collider_rndArea.center, collider_rndArea.size);
    }
}
