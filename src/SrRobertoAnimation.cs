/*
 * Drives a character's animations each frame from its SrRobertoController. UpdateAnimation first
 * runs the base update, then pauses or resumes the base, front and element sprite animators
 * together. When not paused, it picks one clip from the controller's state: an attack in progress
 * leaves the current clip alone, the prepare-to-jump phase wins over every other state, and
 * otherwise a switch on the player state chooses the clip. The str_ fields hold clip names set in
 * the inspector.
 */
using UnityEngine;

public class SrRobertoAnimation : PlayerAnimation
{
    [Header("Animations")]
    public string str_idle;
    public string str_walk;
    public string str_walkBack;
    public string str_jump;
    public string str_prepareToJump;
    public string str_jumpAirborne;
    public string str_grab;
    public string str_hitGlitch;
    public string str_stun;
    public string str_stunAir;
    public string str_deadAir;
    public string str_dead;
    public string str_punchGlitch;
    public string str_airKickRecovery;
    public string str_airKickExhausted;
    
    public override void UpdateAnimation()
    {
        base.UpdateAnimation();

        // The animators pause when this animation is paused, when the game is paused but not
        // online, or while a special is in action.
        bool b_pause = PausedAnimation || (StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction;

        if (animator_sprAnimatorBase != null)
        {
            animator_sprAnimatorBase.Paused = b_pause;
        }

        if (animator_sprAnimatorFront != null)
        {
            animator_sprAnimatorFront.Paused = b_pause;
        }

        if (animator_sprAnimatorElement != null)
        {
            // The element animator keeps running whenever IgnoreSpecialPauseForEffect is set,
            // whatever the reason for b_pause, not only during a special.
            if (b_pause && IgnoreSpecialPauseForEffect)
            {
                animator_sprAnimatorElement.Paused = false;
            }
            else
            {
                animator_sprAnimatorElement.Paused = b_pause;
            }
        }

        // While paused nothing below runs, so orientation, shadow and clip choice freeze along
        // with the animators.
        if (b_pause)
        {
            return;
        }
        
        if (GetPlayerController() == null)
        {
            return;
        }

        if (!(GetPlayerController() is SrRobertoController))
        {
            return;
        }

        SrRobertoController sr_controller = (SrRobertoController)GetPlayerController();
        
        if (spr_base != null)
        {
            // Each axis is the product of the transform's local scale and the sprite's own scale.
            // For example, localScale (2, 1, 1) with sprite scale (-1, 1, 1) gives (-2, 1, 1).
            ScaleFactor = new Vector3(
                spr_base.transform.localScale.x * spr_base.scale.x,
                spr_base.transform.localScale.y * spr_base.scale.y,
                spr_base.transform.localScale.z * spr_base.scale.z);
        }

        if (spr_base != null && animator_sprAnimatorBase != null)
        {
          // Orientation and shadow are updated before the attack check, so they keep following the
          // character even while an attack plays.
          ChangePlayerOrientation();
            
            if(shadow_Shadow != null)
            {
                shadow_Shadow.UpdateShadow();
            }

            // During an attack no clip is chosen here, so the state switch cannot replace the
            // attack's clip.
            if(GetPlayerController().AttackInAction)
            {
                return;
            }

            if(sr_controller.GetInPrepareToJumpState())
            {
                PlayAnimation(str_prepareToJump);
                return;
            }
                
            // States without a case here leave whatever clip is already playing.
            switch (sr_controller.GetPlayerState())
            {
                case SrRobertoController.PLAYER_STATE.IDLE:
                    PlayAnimation(str_idle, false);
                	break;
                
                case SrRobertoController.PLAYER_STATE.JUMP:
                    if (sr_controller.GetInAirborneState())
                    {
                        PlayAnimation(str_jumpAirborne);
                    }
                    else
                    {
                        PlayAnimation(str_jump);
                    }
                    break;
                
                case SrRobertoController.PLAYER_STATE.WALK:
                    if (sr_controller.InWalkBack)
                    {
                        PlayAnimation(str_walkBack, false);
                    }
                    else
                    {
                        PlayAnimation(str_walk, false);
                    }
                	break;
                
                case SrRobertoController.PLAYER_STATE.RECEIVE_DAMAGE:
                    PlayAnimation(str_hitGlitch, false);
                    break;
                
                case SrRobertoController.PLAYER_STATE.GLITCH:
                    PlayAnimation(str_punchGlitch, false);
                    break;
                
                case SrRobertoController.PLAYER_STATE.KICK_RECOVERY:
                    PlayAnimation(str_airKickRecovery);
                    break;
                
                case SrRobertoController.PLAYER_STATE.EXHAUSTED:
                    PlayAnimation(str_airKickExhausted, false);
                    break;
                
                case SrRobertoController.PLAYER_STATE.DEAD_TIME:
                    // Death picks the air clip while the controller reports InAir, and the ground
                    // clip otherwise.
                    if (sr_controller.InAir)
                    {
                        PlayAnimation(str_deadAir, false);
                    }
                    else
                    {
                        PlayAnimation(str_dead, true);
                    }
                    break;
            }
        }
    }
}
