/*
 * Drives a scripted horizontal dash. MakeRun places the character at one side limit and aims it at
 * the opposite one. While that run is active, each LateUpdate moves the character, turns the
 * sprite, rebuilds hit colliders from the current animation frame and refreshes the shadow.
 * Nothing moves until MakeRun is called, and the movement step clears the run once the target x is
 * reached. A paused game or a special in progress freezes both the animator and the run.
 */
using UnityEngine;

public class TigradaInfinityBlitz : PlayerController 
{
    [Header("Animation")]
    public tk2dSprite spr_base;
    public tk2dSpriteAnimator sprAnim_animator;
    public Shadow shadow_shadow;

    [Header("Movimentation")]
    public float f_speed;

    [Header("Attack")]
    public AttackInfo attackInfo_attack;

    //Privates
    private Vector2 v2_target;

    /// <summary>
    /// Set by MakeRun and cleared by MovimentationProcessor; while false, LateUpdate does only the
    /// pause handling.
    /// </summary>
    private bool b_inRun = false;
    /// <summary>
    /// The run continues while any of these direction flags is set; MakeRun sets a horizontal one
    /// and MovimentationProcessor clears it when the target x is reached.
    /// </summary>
    private bool b_lockedUp = false;
    private bool b_lockedDown = false;
    private bool b_lockedLeft = false;
    private bool b_lockedRight = false;

    #region Events

    private void Awake()
    {
        //Starting Status
        CurrentLife = GetMaxLife();
        CurrentSpecial = GetMaxSpecial();
        CurrentStun = 0;
        SetCurrentSpeed(Vector3.zero);		

        // Hit sparks start hidden, and the end of each spark's animation is routed to
        // HitSparkAnimationCompleted.
        if (list_hitSparks != null)
        {
            foreach( tk2dSpriteAnimator spr in list_hitSparks )
            {
                spr.gameObject.SetActive( false );
                spr.AnimationCompleted += HitSparkAnimationCompleted;
            }
        }

        if (sprAnim_animator != null)
        {
            sprAnim_animator.AnimationEventTriggered += AnimationEventTriggered;
        }

        // The bank is looked up only when none is set already; if no MasterAudioBank exists, it
        // stays null.
        if (audioBank_myBank == null)
        {
            MasterAudioBank audioBank = FindObjectOfType<MasterAudioBank>();
            if (audioBank != null)
            {
                audioBank_myBank = audioBank.GetAudioBank(enum_bankId);
            }
        }

        attackInfo_currentAttack = attackInfo_attack;
    }

    private void LateUpdate()
    {       
		if(sprAnim_animator != null)
		{
            // With no animator this pause check is skipped entirely, so the run keeps updating
            // even while paused.
            bool isPaused = (StageController.IsGamePaused || StageController.SpecialInAction);
            //Set Animator Paused condition
            sprAnim_animator.Paused = isPaused;
			//Don't update behaviour.
			if(isPaused)
			{
				return;
			}
		}

        if (!b_inRun)
            return;
     
        attackInfo_currentAttack = attackInfo_attack;

        MovimentationProcessor();
        ChangeSpriteOrientation();
        AdjustCollidersAndPivos();
        if (shadow_shadow)
        {
            shadow_shadow.UpdateShadow();
        }
    }

    protected override void AnimationEventTriggered(tk2dSpriteAnimator animator , tk2dSpriteAnimationClip clip, int frameNumber)
    {
        tk2dSpriteAnimationFrame currentFrame = clip.GetFrame(frameNumber);
        string[] splitOptions = { "||" };
        // Spaces are removed before splitting, so a frame event of "A || B" yields the entries A
        // and B.
        string[] events = currentFrame.eventInfo.Replace(" ", string.Empty).Split(splitOptions, System.StringSplitOptions.None);
        foreach (string evt in events)
        {
            if (evt == "WarCry")
            {
                
            }
        }
    }
    #endregion
    #region Movimentation
    /// <summary>
    /// Steps toward v2_target at f_speed scaled by GetFrameTime, then ends the run once the target
    /// x has been reached.
    /// </summary>
    protected override void MovimentationProcessor()
    {
        // Act Accordingly

        Vector2 position = transform.position;
        // At the target the difference is zero, normalized gives a zero vector, and no step is
        // taken.
        Vector3 final = (v2_target - position).normalized * f_speed;
        transform.Translate(final * GetFrameTime());

        // These checks use the position from before this frame's step, so the run ends on the
        // first frame that starts at or past the target x, after that frame has still moved.
        // Example: heading left to x -10, a frame starting at -10.2 clears b_lockedLeft, steps
        // back toward -10 and stops the run.
        if (position.x <= v2_target.x)
        {
            b_lockedLeft = false;
        }
        if (position.x >= v2_target.x)
        {
            b_lockedRight = false;
        }

        bool lockedMove = b_lockedLeft || b_lockedRight || b_lockedUp || b_lockedDown;

        if(!lockedMove)
        {
            b_inRun = false;
        }

        SetGroundReference(transform.position);
    }

    /// <summary>
    /// Returns early while the animation frame is unchanged, keeping the colliders set up on the
    /// last call.
    /// </summary>
    protected override void AdjustCollidersAndPivos()
    {
        if (spr_base == null || sprAnim_animator == null)
            return;

        tk2dSpriteAnimationFrame currentFrame = sprAnim_animator.CurrentClip.GetFrame(sprAnim_animator.CurrentFrame);

        if (sprAnimFrame_lastFrame != null && sprAnimFrame_lastFrame == currentFrame)
            return;

        sprAnimFrame_lastFrame = currentFrame;

        // Every collider is disabled first, so only the current sprite's C_HIT boxes end up
        // active.
        foreach (TigradaInfinityBlitz_ColliderInfo collider in list_colliders)
        {
            collider.DisableCollider();
        }

        if (attackInfo_attack != null && attackInfo_attack.GetAttackConfigurations() != null)
        {
            // With blink damage on, the first collider not in use has its object deactivated
            // before this frame's boxes are assigned.
            if (attackInfo_attack.GetAttackConfigurations().b_blinkDamage)
            {
                foreach (TigradaInfinityBlitz_ColliderInfo collider in list_colliders)
                {
                    if (!collider.GetColliderInUse())
                    {
                        collider.gameObject.SetActive(false);
                        break;
                    }
                }
            }
        }

        // Each C_HIT box on the current sprite takes the first unused collider, with unit scale
        // and the current facing. If the list runs out, the remaining boxes get none.
        foreach (tk2dSpriteColliderDefinition definition in spr_base.CurrentSprite.customColliders)
        {
            switch (definition.name)
            {
                case "C_HIT":

                    foreach (TigradaInfinityBlitz_ColliderInfo collider in list_colliders)
                    {
                        if (collider == null)
                            continue;

                        if (!collider.GetColliderInUse())
                        {
                            collider.ConfigureCollider(definition,
                                new Vector3(1.0f, 1.0f, 1.0f),
                                OrientationIsRight, true);
                            break;
                        }
                    }

                    break;
            }
        }

        // Colliders left unassigned have their objects deactivated.
        foreach (TigradaInfinityBlitz_ColliderInfo collider in list_colliders)
        {
            if (!collider.GetColliderInUse())
            {
                collider.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The side of center that target.x lies on picks the start limit, and the run heads to the
    /// opposite limit at target.y. Example: center 0, limits -10 and 10, target (3, 2) starts at
    /// (10, 2), aims at (-10, 2) and faces left.
    /// </summary>
    public void MakeRun(Vector2 target, float center, float leftLimit, float rightLimit)
    {
        // Act Accordingly
        Vector2 position = transform.position;

        if(target.x > center)
        {
            position.x = rightLimit;
            target.x = leftLimit;
        }else
        {
            position.x = leftLimit;
            target.x = rightLimit;
        }

        position.y = target.y;

        // Assigning the Vector2 sets z to 0.
        transform.position = position;

        // When both limits are equal, neither flag is set, so the first MovimentationProcessor
        // call ends the run.
        if(position.x > target.x)
        {
            b_lockedLeft = true;
        }else if(position.x < target.x)
        {
            b_lockedRight = true;
        }

        if(b_lockedLeft)
        {
            OrientationIsRight = false;
        }

        if(b_lockedRight)
        {
            OrientationIsRight = true;
        }
        
        b_inRun = true;
        v2_target = target;

        attackInfo_currentAttack = attackInfo_attack;
        attackInfo_currentAttack.ResetLevel();
    }

    /// <summary>
    /// Facing left is shown by turning the animator's transform 180 degrees around y, keeping its x
    /// and z angles, with its local x reset to 0.
    /// </summary>
    protected void ChangeSpriteOrientation()
    {
        if (sprAnim_animator == null)
            return;

        float newRotation = 0;

        if (!OrientationIsRight)
        {
            newRotation = 180;
        }
        
       sprAnim_animator.transform.localRotation = Quaternion.Euler(sprAnim_animator.transform.localRotation.eulerAngles.x, newRotation, sprAnim_animator.transform.localRotation.eulerAngles.z);
       sprAnim_animator.transform.localPosition = new Vector3(0, sprAnim_animator.transform.localPosition.y, sprAnim_animator.transform.localPosition.z);
    }

    #endregion
    #region CombatModes
    /// <summary>
    /// For item hits the other player passed in, and so the CONFIRM_HIT argument, is null; the
    /// voice clip comes from the last attack's configuration.
    /// </summary>
    public override void ConfirmHit(BoxCollider myCollider, BoxCollider otherCollider, PlayerController other, bool playSound)
    {
        if (CONFIRM_HIT != null)
            CONFIRM_HIT(this, other);
        PlayAudio(GetLastAttackInfo().GetAttackConfigurations().audioS_voice);
    }
    #endregion

}
