/*
 * Picks each frame's sprite animation for a NormalPlayerController from its state, held item and
 * current damage effect, and blinks its sprites while it is invincible or dead on the ground.
 * UpdateAnimation first pauses or resumes the base, front and element animators. Unless paused, it
 * then updates scale, facing, blinking and shadow. Finally it chooses an animation: an
 * item-prefixed one for movement and pickup states when a weapon with a usable base name is held,
 * otherwise one from info_animations or a fixed effect name. BlinkPlayer keeps a countdown and a
 * visible flag across frames and writes only the alpha of the base, front and shadow sprites.
 */
using UnityEngine;
using System;

public class NormalPlayerAnimation : PlayerAnimation {

    /// <summary>
    /// Seconds between visibility toggles while the player is invincible; it is counted down by
    /// Time.deltaTime. A value of 0 toggles on every frame of invincibility.
    /// </summary>
    public float f_blinkTime;
    /// <summary>
    /// Countdown toward the next toggle. It starts at 0, so if invincibility begins on the very
    /// first blinking frame the sprites hide at once. After any ordinary frame it holds
    /// f_blinkTime, and the first toggle waits a full interval.
    /// </summary>
    private float f_currentInvincibilityBlinkTime;
    /// <summary>
    /// Current blink phase: true draws the stored alphas, false draws alpha 0.
    /// </summary>
    private bool b_showOn;

    public NormalPlayerAnimation()
        : base()
    {
        // Starts visible so the first frame draws normally.
        this.b_showOn = true;
    }

    /// <summary>
    /// Updates the animation.
    /// </summary>
    public override void UpdateAnimation()
    {
        // The base update runs before the pause check, so it happens on every frame, paused or
        // not.
        base.UpdateAnimation();

        // Any of the three sources counts as a pause. The same flag freezes the animators and
        // skips everything below.
        bool lGamePaused = (this.PausedAnimation || StageController.IsGamePaused || StageController.SpecialInAction);

        if (this.animator_sprAnimatorBase != null)
        {
            this.animator_sprAnimatorBase.Paused = lGamePaused;
        }

        if (this.animator_sprAnimatorFront != null)
        {
            this.animator_sprAnimatorFront.Paused = lGamePaused;
        }

        if (animator_sprAnimatorElement != null) 
        {
            // With IgnoreSpecialPauseForEffect set, the element layer keeps playing under every
            // pause source folded into lGamePaused, not only SpecialInAction.
            if (lGamePaused && this.IgnoreSpecialPauseForEffect) {
                animator_sprAnimatorElement.Paused = false;    
            }
            else
            {
                animator_sprAnimatorElement.Paused = lGamePaused;
            }
        }

        // Returning here leaves scale, facing, blinking and the chosen animation as they were, so
        // the blink countdown does not advance during a pause.
        if (lGamePaused == true)
        {
            return;
        }



        // Without a controller there is no state to read, so the animator pause settings above are
        // the only work done.
        if (this.GetPlayerController() == null)
        {
            return;
        }

        // Only NormalPlayerController is handled. Any other controller leaves the animators as set
        // above with no animation change.
        if ((this.GetPlayerController() is NormalPlayerController) == false)
        {
            return;
        }

        NormalPlayerController lPlayer = (NormalPlayerController)this.GetPlayerController();

        if (this.spr_base != null)
        {
            // Per-axis product of the transform scale and the sprite's own scale: localScale (-1,
            // 1, 1) with scale (2, 2, 1) gives (-2, 2, 1). It is computed even when the base
            // animator is missing.
            this.ScaleFactor = new Vector3( this.spr_base.transform.localScale.x * this.spr_base.scale.x,
                                 this.spr_base.transform.localScale.y * this.spr_base.scale.y, 
                                 this.spr_base.transform.localScale.z * this.spr_base.scale.z);
        }
                                                       

        // Both the base sprite and its animator are required; without either, facing, blinking,
        // shadow and the animation choice are all skipped for the frame.
        if (this.spr_base != null && this.animator_sprAnimatorBase != null )
        {
            this.ChangePlayerOrientation();

            //BlinkPlayer
            this.BlinkPlayer();

            if (this.shadow_Shadow != null)
            {
                this.shadow_Shadow.UpdateShadow();
            }


            // Facing, blink and shadow are already updated, so they keep working during an attack.
            // Meanwhile no state animation is requested that could replace the attack's.
            if (lPlayer.AttackInAction == true)
            {
                return;
            }

            // Stays false only when the item switch below handles the state. True sends control on
            // to the normal state switch.
            bool lItemDoNotAffect = false;

            string lItemActuallead = lPlayer.GetCurrentItemBaseName();

            // Without a weapon the item branch is skipped entirely.
            if (lPlayer.GetCurrentWeapon() != null)
            {
                // A base name equal to the literal text "null" means the held weapon has no item
                // animations, so the normal animations are used instead.
                if (lItemActuallead == "null")
                {
                    lItemDoNotAffect = true;
                }


                if (lItemDoNotAffect == false)
                {
                    switch (lPlayer.GetPlayerState())
                    {
                        case NormalPlayerController.PLAYER_STATE.IDLE:
                            // Item clip names join the base name and the state suffix; for
                            // example, base "Sword" and suffix "_Idle" give "Sword_Idle".
                            this.PlayAnimation(lItemActuallead + lPlayer.info_animations.str_itemIdle, false, false);
                            break;
                        case NormalPlayerController.PLAYER_STATE.WALK:
                            this.PlayAnimation(lItemActuallead + lPlayer.info_animations.str_itemWalk, false, false);
                            break;
                        case NormalPlayerController.PLAYER_STATE.RUN:
                            this.PlayAnimation(lItemActuallead + lPlayer.info_animations.str_itemRun, false, false);
                            break;
                        case NormalPlayerController.PLAYER_STATE.JUMP:

                            if (lPlayer.GetInAirborneState() == true)
                            {
                                this.PlayAnimation(lItemActuallead + lPlayer.info_animations.str_itemJumpAirborne, true, false);
                            }
                            else
                            {
                                this.PlayAnimation(lItemActuallead + lPlayer.info_animations.str_itemJump, true, false);
                            }

                            break;

                        case NormalPlayerController.PLAYER_STATE.GET_ITEM:

                            // When catching is authorized nothing is played and lItemDoNotAffect
                            // stays false. The method therefore returns below and the current
                            // animation carries on.
                            if (lPlayer.GetAuthorizeCatchItem() == false)
                            {
                                this.PlayAnimation(lItemActuallead + lPlayer.info_animations.str_itemGetItem, true, false);
                            }

                            break;

                        case NormalPlayerController.PLAYER_STATE.GET_ITEM_RETURN:
                            this.PlayAnimation(lItemActuallead + lPlayer.info_animations.str_itemGetItemReturn, true, false);
                            break;

                        default:
                            // States outside the six above (grab, stun, damage, death and so on)
                            // ignore the held item and use the normal switch.
                            lItemDoNotAffect = true;
                            break;
                    }
                }
            }
            else
            {
                lItemDoNotAffect = true;
            }


            // Reached with false only after an item animation was requested, or in the
            // authorized-catch case above where none was.
            if (lItemDoNotAffect == false)
            {
                return;
            }

            switch (lPlayer.GetPlayerState())
            {
                case NormalPlayerController.PLAYER_STATE.IDLE:

                    // Order sets priority: prepare-to-jump beats ground touch, which beats fidget.
                    // Fidget is used only when its name is non-empty; otherwise idle plays.
                    if (lPlayer.GetInPrepareToJumpState() == true)
                    {
                        this.PlayAnimation(lPlayer.info_animations.str_prepareToJump, true, false);
                    }
                    else if (lPlayer.GetInGroundTouchState() == true)
                    {
                        this.PlayAnimation(lPlayer.info_animations.str_groundTouch, true, false);
                    }
                    else if (lPlayer.GetInFidget() == true && 
                        string.IsNullOrEmpty(lPlayer.info_animations.str_fidget) == false)
                    {
                            this.PlayAnimation(lPlayer.info_animations.str_fidget, true, false);
                    }
                    else
                    {
                        this.PlayAnimation(lPlayer.info_animations.str_idle, false, false);
                    }
                    break;

                case NormalPlayerController.PLAYER_STATE.WALK:

                    if (lPlayer.GetInPrepareToJumpState() == true)
                    {
                        this.PlayAnimation(lPlayer.info_animations.str_prepareToJump, true, false);
                    }
                    else if (lPlayer.InWalkBack == true)
                    {
                        // Walking back gets its own clip only when the player is not preparing to
                        // jump.
                        this.PlayAnimation(lPlayer.info_animations.str_walkBack, false, false);
                    }
                    else
                    {
                        this.PlayAnimation(lPlayer.info_animations.str_walk, false, false);
                    }

                    break;

                case NormalPlayerController.PLAYER_STATE.RUN:

                    if (lPlayer.GetInPrepareToJumpState() == true)
                    {
                        this.PlayAnimation(lPlayer.info_animations.str_prepareToJump, true, false);
                    }
                    else
                    {
                        this.PlayAnimation(lPlayer.info_animations.str_run, false, false);
                    }

                    break;

                case NormalPlayerController.PLAYER_STATE.JUMP:

                    // Ground touch is checked before airborne, so a landing frame plays the
                    // ground-touch clip even if the airborne flag is still set.
                    if (lPlayer.GetInGroundTouchState() == true)
                    {
                        this.PlayAnimation(lPlayer.info_animations.str_groundTouch, true, false);
                    }
                    else if (lPlayer.GetInAirborneState() == true)
                    {
                        this.PlayAnimation(lPlayer.info_animations.str_jumpAirborne, true, false);
                    }
                    else
                    {
                        this.PlayAnimation(lPlayer.info_animations.str_jump, true, false);
                    }

                    break;

                case NormalPlayerController.PLAYER_STATE.GRAB:
                        this.PlayAnimation(lPlayer.info_animations.str_grab, true, false);
                        break;

                case NormalPlayerController.PLAYER_STATE.GET_ITEM:
                        
                        // Same rule as the item branch: with catching authorized, no pickup clip
                        // is requested.
                        if(lPlayer.GetAuthorizeCatchItem() == false)
                        {
                            this.PlayAnimation(lPlayer.info_animations.str_getItem, true, false);
                        }

                        break;

                case NormalPlayerController.PLAYER_STATE.GET_ITEM_RETURN:

                        this.PlayAnimation(lPlayer.info_animations.str_getItemReturn, true, false);

                        break;
                case NormalPlayerController.PLAYER_STATE.CAPTURED:

                    // Once recovery time is used up, the captured pose plays by CAPTURED_STATE. A
                    // state other than NORMAL, HORIZONTAL or VERTICAL requests nothing.
                    if (lPlayer.GetTimeToRecoveryFromDamage() <= 0)
                    {
                        if (lPlayer.GetCapturedState() == PlayerController.CAPTURED_STATE.NORMAL)
                        {

                            this.PlayAnimation(lPlayer.info_animations.str_captured, true, false);
                        }
                        else if (lPlayer.GetCapturedState() == PlayerController.CAPTURED_STATE.HORIZONTAL)
                        {
                        
                            this.PlayAnimation(lPlayer.info_animations.str_capturedHorizontal, true, false);
                        }
                        else if (lPlayer.GetCapturedState() == PlayerController.CAPTURED_STATE.VERTICAL)
                        {

                            this.PlayAnimation(lPlayer.info_animations.str_capturedVertical, true, false);
                        }
                    }
                    else
                    {

                        // The hit flag is cleared as soon as it is read, so one random hit clip is
                        // picked per hit rather than a new one every frame. Frames without the
                        // flag request nothing.
                        if (this.GetChangeHitSprite() == true)
                        {
                            this.SetChangeHitSprite(false);

                            string lHitAnimationName = lPlayer.info_animations.str_captured;
                            if (lPlayer.info_animations.list_capturedHits != null &&
                                lPlayer.info_animations.list_capturedHits.Count > 0)
                            {
                                // Random.Range with integers excludes the upper bound, so with 3
                                // entries the index is 0, 1 or 2. A null or empty list keeps
                                // str_captured.
                                int lRandomID = UnityEngine.Random.Range(0, lPlayer.info_animations.list_capturedHits.Count);
                                lHitAnimationName = lPlayer.info_animations.list_capturedHits[lRandomID];
                            }

                            this.PlayAnimation(lHitAnimationName, false, false);

                        }
                    }
                        break;
                case NormalPlayerController.PLAYER_STATE.STUN:       

                    // Airborne stuns use fixed effect clip names, while grounded stuns below
                    // mostly reuse the configured stun clips.
                    if (lPlayer.InAir == true)
                    {
                        switch (lPlayer.GetCurrentDamageEffect())
                        {
                            case AttackInfo.ATTACK_EFFECT.NONE:
                                 this.PlayAnimation(lPlayer.info_animations.str_stunAir, true, false);
                                break;

                            case AttackInfo.ATTACK_EFFECT.ICE:
                                 this.PlayAnimation("Ice_Stun",  false, false);
                                break;

                            case AttackInfo.ATTACK_EFFECT.THUNDER:
                                 this.PlayAnimation("Shock_Stun",  false, false);
                                break;
                            case AttackInfo.ATTACK_EFFECT.BURN:
                                 this.PlayAnimation("Burn_Stun",  false, false);
                                break;
                            case AttackInfo.ATTACK_EFFECT.MUMMY:
                                 this.PlayAnimation("Mumified_Stun",  false, false);
                                break;
                            case AttackInfo.ATTACK_EFFECT.STONE:
                                 this.PlayAnimation("Stone_Stun",  false, false);
                                break;
                            
                            case AttackInfo.ATTACK_EFFECT.WIND:
                                    // Wind plays the air stun pose and the "Wind_Stun" effect
                                    // through two calls whose last two flags are swapped: (false,
                                    // true) for the pose and (true, false) for the effect.
                                    this.PlayAnimationWithExhibitionControll(lPlayer.info_animations.str_stunAir, true, false, false, true);
                                    this.PlayAnimationWithExhibitionControll("Wind_Stun", true, false, true ,false);
                                    break;
                            default:
                                this.PlayAnimation(lPlayer.info_animations.str_stunAir, true, false);
                                break;                        
                        }
                    }
                    else
                    {

                        switch (lPlayer.GetCurrentDamageEffect())
                        {
                            case AttackInfo.ATTACK_EFFECT.NONE:
                                // Without a special effect the choice is between the animated and
                                // the still stun clip. THUNDER, BURN, MUMMY, WIND and any other
                                // effect repeat this same choice.
                                if (lPlayer.GetAnimatedStun() == true)
                                {
                                    this.PlayAnimation(lPlayer.info_animations.str_stunAnim, true, false);
                                }
                                else
                                {
                                    this.PlayAnimation(lPlayer.info_animations.str_stun, true, false);
                                }
                                break;

                            case AttackInfo.ATTACK_EFFECT.ICE:
                                    // Ice and stone on the ground layer a break effect over
                                    // str_stun, using the same two-call pattern as wind in the
                                    // air.
                                    this.PlayAnimationWithExhibitionControll(lPlayer.info_animations.str_stun,  true, false, false, true);
                                    this.PlayAnimationWithExhibitionControll("Ice_Break",  true, false, true, false);
                                break;

                            case AttackInfo.ATTACK_EFFECT.THUNDER:


                                if (lPlayer.GetAnimatedStun() == true)
                                {
                                    this.PlayAnimation(lPlayer.info_animations.str_stunAnim, true, false);
                                }
                                else
                                {
                                    this.PlayAnimation(lPlayer.info_animations.str_stun, true, false);
                                }

                                break;

                            case AttackInfo.ATTACK_EFFECT.BURN:


                                if (lPlayer.GetAnimatedStun() == true)
                                {
                                    this.PlayAnimation(lPlayer.info_animations.str_stunAnim, true, false);
                                }
                                else
                                {
                                    this.PlayAnimation(lPlayer.info_animations.str_stun, true, false);
                                }

                                break;
                            case AttackInfo.ATTACK_EFFECT.MUMMY:


                                if (lPlayer.GetAnimatedStun() == true)
                                {
                                    this.PlayAnimation(lPlayer.info_animations.str_stunAnim, true, false);
                                }
                                else
                                {
                                    this.PlayAnimation(lPlayer.info_animations.str_stun, true, false);
                                }

                                break;
                            case AttackInfo.ATTACK_EFFECT.STONE:
                                    this.PlayAnimationWithExhibitionControll(lPlayer.info_animations.str_stun,  true, false, false, true);
                                    this.PlayAnimationWithExhibitionControll("Stone_Break",  true, false, true, false);
                                break;
                            
                            case AttackInfo.ATTACK_EFFECT.WIND:


                                if (lPlayer.GetAnimatedStun() == true)
                                {
                                    this.PlayAnimation(lPlayer.info_animations.str_stunAnim, true, false);
                                }
                                else
                                {
                                    this.PlayAnimation(lPlayer.info_animations.str_stun, true, false);
                                }

                                break;
                            default:
                                if (lPlayer.GetAnimatedStun() == true)
                                {
                                    this.PlayAnimation(lPlayer.info_animations.str_stunAnim, true, false);
                                }
                                else
                                {
                                    this.PlayAnimation(lPlayer.info_animations.str_stun, true, false);
                                }
                                break;                        
                        }
                    }

                    break;
                case NormalPlayerController.PLAYER_STATE.RECOVERY:

                     this.PlayAnimation(lPlayer.info_animations.str_stunRecovery, true, false);

                    break;

                case NormalPlayerController.PLAYER_STATE.BLOCK:
                        this.PlayAnimation(lPlayer.info_animations.str_block, false, false);
                        break;

                case NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE:

                    // As in the captured case, a clip is chosen only on the frame the hit flag is
                    // set, and the flag is consumed at once.
                    if (this.GetChangeHitSprite() == true)
                    {
                        this.SetChangeHitSprite(false);

                        // "Void" is the name played when no damage clips are configured.
                        string lHitAnimationName = "Void";
                        if (lPlayer.info_animations.list_receiveDamageAnimations != null && 
                            lPlayer.info_animations.list_receiveDamageAnimations.Count > 0)
                        {
                            int lRandomID = UnityEngine.Random.Range(0, lPlayer.info_animations.list_receiveDamageAnimations.Count);
                            lHitAnimationName = lPlayer.info_animations.list_receiveDamageAnimations[lRandomID];
                        }

                        // ICE, THUNDER, BURN and MUMMY replace the random clip with a fixed effect
                        // clip. NONE, STONE, WIND and any other effect play the random one.
                        switch (lPlayer.GetCurrentDamageEffect())
                        {
                            case AttackInfo.ATTACK_EFFECT.NONE:
                                this.PlayAnimation(lHitAnimationName, false, false);
                                break;
                            
                            case AttackInfo.ATTACK_EFFECT.ICE:
                                this.PlayAnimation("Ice_Hit",  false, false);
                                break;

                            case AttackInfo.ATTACK_EFFECT.THUNDER:
                                this.PlayAnimation("Shock_Hit",  false, false);
                                break;
                            
                            case AttackInfo.ATTACK_EFFECT.BURN:
                                this.PlayAnimation("Burn_Hit",  false, false);
                                break;
                    case AttackInfo.ATTACK_EFFECT.MUMMY:
                        this.PlayAnimation("Mumified_Hit",  false, false);
                        break;
                            case AttackInfo.ATTACK_EFFECT.STONE:
                                this.PlayAnimation(lHitAnimationName,  false, false);
                            break;
                            
                            case AttackInfo.ATTACK_EFFECT.WIND:
                                this.PlayAnimation(lHitAnimationName, false, false);
                                break;
                            default:
                                this.PlayAnimation(lHitAnimationName, false, false);
                                break;                        
                        }
                    }

                    break;

                case NormalPlayerController.PLAYER_STATE.DEAD_TIME:

                 
                    // Death in the air mirrors the stun selection: fixed effect clips or the wind
                    // layering, and str_deadAir for no or an unknown effect.
                    if (lPlayer.InAir == true)
                    {

                        switch (lPlayer.GetCurrentDamageEffect())
                        {
                            case AttackInfo.ATTACK_EFFECT.NONE:
                                 this.PlayAnimation(lPlayer.info_animations.str_deadAir,  true, false);
                                break;

                            case AttackInfo.ATTACK_EFFECT.ICE:
                                 this.PlayAnimation("Ice_Stun",  false, false);
                                break;

                            case AttackInfo.ATTACK_EFFECT.THUNDER:
                                 this.PlayAnimation("Shock_Stun",  false, false);
                                break;
                            case AttackInfo.ATTACK_EFFECT.BURN:
                                 this.PlayAnimation("Burn_Stun",  false, false);
                                break;
                            case AttackInfo.ATTACK_EFFECT.MUMMY:
                                 this.PlayAnimation("Mumified_Stun",  false, false);
                                break;
                            case AttackInfo.ATTACK_EFFECT.STONE:
                                 this.PlayAnimation("Stone_Stun",  false, false);
                                break;
                            
                            case AttackInfo.ATTACK_EFFECT.WIND:
                                    this.PlayAnimationWithExhibitionControll(lPlayer.info_animations.str_deadAir, true, false, false, true);
                                    this.PlayAnimationWithExhibitionControll("Wind_Stun", true, false, true ,false);
                                    break;
                            default:
                                this.PlayAnimation(lPlayer.info_animations.str_deadAir,  true, false);
                                break;                        
                        }
                    }
                    else
                    {

                        // On the ground every effect plays str_dead, with ice and stone adding
                        // their break effect through the two-call pattern.
                        switch (lPlayer.GetCurrentDamageEffect())
                        {
                            case AttackInfo.ATTACK_EFFECT.NONE:
                                    this.PlayAnimation(lPlayer.info_animations.str_dead,  true, false);
                                break;

                            case AttackInfo.ATTACK_EFFECT.ICE:
                                    this.PlayAnimationWithExhibitionControll(lPlayer.info_animations.str_dead,  true, false, false, true);
                                    this.PlayAnimationWithExhibitionControll("Ice_Break",  true, false, true, false);
                                break;

                            case AttackInfo.ATTACK_EFFECT.THUNDER:
                                    this.PlayAnimation(lPlayer.info_animations.str_dead,  true, false);
                                break;
                            
                            case AttackInfo.ATTACK_EFFECT.BURN:
                                    this.PlayAnimation(lPlayer.info_animations.str_dead,  true, false);
                                break;

                            case AttackInfo.ATTACK_EFFECT.MUMMY:
                                    this.PlayAnimation(lPlayer.info_animations.str_dead,  true, false);
                                break;
                            
                            case AttackInfo.ATTACK_EFFECT.STONE:
                                    this.PlayAnimationWithExhibitionControll(lPlayer.info_animations.str_dead, true, false, false, true);
                                    this.PlayAnimationWithExhibitionControll("Stone_Break", true, false, true ,false);
                                break;
                            
                            case AttackInfo.ATTACK_EFFECT.WIND:
                                    this.PlayAnimation(lPlayer.info_animations.str_dead, true, false);
                                break;
                            default:
                                    this.PlayAnimation(lPlayer.info_animations.str_dead,  true, false);
                                break;                        
                        }
                    }

                    break;
                }
            
         }
    }
    
    /// <summary>
    /// Blinks the player by toggling the sprites' alpha.
    /// </summary>
    private void BlinkPlayer()
    {

        // Called from UpdateAnimation after its pause and sprite checks, so the countdown runs
        // only on unpaused frames that have a base sprite and animator.
        if (this.GetPlayerController() == null)
        {
            return;
        }

        if ((this.GetPlayerController() is NormalPlayerController) == false)
        {
            return;
        }

        NormalPlayerController lPlayer = (NormalPlayerController)this.GetPlayerController();


        if (lPlayer.GetInvincibilityTime() > 0)
        {
            // Count down, then reset and toggle. With f_blinkTime 0.1 and a steady 0.016 s frame,
            // seven decrements take it from 0.1 to about -0.012, and the eighth frame toggles, so
            // the sprite flips roughly every eight frames.
            if (this.f_currentInvincibilityBlinkTime > 0)
            {
                this.f_currentInvincibilityBlinkTime -= Time.deltaTime;
            }
            else
            {
                this.f_currentInvincibilityBlinkTime = this.f_blinkTime;
                this.b_showOn = !(this.b_showOn) ;
            }
        }
            else if (lPlayer.GetPlayerState() == NormalPlayerController.PLAYER_STATE.DEAD_TIME &&
            lPlayer.InAir == false)
        {

            // Dead on the ground toggles on every frame with no timer, ignoring f_blinkTime.
            this.b_showOn = !(this.b_showOn);
        
        }
        else
        {
            // Any other state shows the sprites and refills the countdown. The next invincibility
            // therefore starts visible and waits one full interval before its first toggle.
            this.b_showOn = true;
            this.f_currentInvincibilityBlinkTime = this.f_blinkTime;
        }


        if (this.spr_base != null)
        {
            // Visible alpha comes from the stored color_sprBase rather than the sprite's current
            // color, so repeated toggles restore the same value. RGB is kept from the current
            // color.
            float lSpriteAlpha = this.b_showOn ? this.color_sprBase.a : 0;
            this.spr_base.color = new Color(this.spr_base.color.r, this.spr_base.color.g, this.spr_base.color.b, lSpriteAlpha);
        }



        if (this.spr_front != null)
        {
           
            float lSpriteAlpha = this.b_showOn ? this.color_sprFront.a : 0;
            this.spr_front.color = new Color(this.spr_front.color.r, this.spr_front.color.g, this.spr_front.color.b, lSpriteAlpha);
        }

        if (this.shadow_Shadow != null)
        {
            
            // The shadow follows the same phase using its stored color_shadow alpha; a shadow
            // without a sprite is left alone.
            float lSpriteAlpha = this.b_showOn ? this.color_shadow.a : 0;
            if (this.shadow_Shadow.spr_shadow != null)
            {
                this.shadow_Shadow.spr_shadow.color = new Color(this.shadow_Shadow.spr_shadow.color.r, this.shadow_Shadow.spr_shadow.color.g, this.shadow_Shadow.spr_shadow.color.b, lSpriteAlpha);
            }
        }
    }
    /// <summary>
    /// Stores the controller in the base class's playerController_player field.
    /// NormalPlayerController is the only type UpdateAnimation and BlinkPlayer act on.
    /// </summary>
    public void SetPlayerController(NormalPlayerController player)
    {
        this.playerController_player = player;
    }
}
