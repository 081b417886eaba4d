/*
 * Chooses and runs the sprite animation of a Jujurandir character on each update. After the base
 * update, it pauses or resumes the base, front and element animators together. It stops there
 * while paused, or when the controller is missing or of another type. Otherwise it works out the
 * scale factor, turns the sprite and updates the shadow. Unless an attack is in progress, it then
 * maps the controller's current state to a clip name.
 */
using UnityEngine;

public class JujurandirAnimation : PlayerAnimation
{
    [Header("Animations")]
    public string str_idle;
    public string str_walk;

    public string str_stunInitial;
    public string str_stun;
    public string str_recovery;

    public string str_dead;
    public string str_deadWithHat;

    public string str_prepareToClimb;
    public string str_climb;
    public string str_falling;

    public string str_exhausted;
    public string str_exhaustedAreaAttack;
    public string str_cyclonicWarCry;
    public string str_areaAttackSuccess;

    public override void UpdateAnimation()
    {
        base.UpdateAnimation();

        // && binds tighter than ||, so the game pause only counts offline, while PausedAnimation
        // or a special in action pause in either mode.
        bool b_pausedAnimator = PausedAnimation || StageController.IsGamePaused && !GameState.isOnline || StageController.SpecialInAction;
        if (animator_sprAnimatorBase != null)
        {
            animator_sprAnimatorBase.Paused = b_pausedAnimator;
        }
        if (animator_sprAnimatorFront != null)
        {
            animator_sprAnimatorFront.Paused = b_pausedAnimator;
        }
        if (animator_sprAnimatorElement != null)
        {
            // With IgnoreSpecialPauseForEffect set, the element animator keeps playing through any
            // pause, while the base and front animators stop.
            if (b_pausedAnimator && IgnoreSpecialPauseForEffect)
            {
                animator_sprAnimatorElement.Paused = false;
            }
            else
            {
                animator_sprAnimatorElement.Paused = b_pausedAnimator;
            }
        }
        if (b_pausedAnimator)
        {
            return;
        }

        if (GetPlayerController() == null)
        {
            return;
        }

        // A controller of any other type gets no state clips.
        if (!(GetPlayerController() is JujurandirController))
        {
            return;
        }

        JujurandirController jujurandir_controller = (JujurandirController) GetPlayerController();
        if (spr_base != null)
        {
            // Per axis, the transform's local scale times the sprite's own scale. For example, 2 ×
            // 0.5 gives 1.
            ScaleFactor = new Vector3(
                spr_base.transform.localScale.x * spr_base.scale.x,
                spr_base.transform.localScale.y * spr_base.scale.y,
                spr_base.transform.localScale.z*spr_base.scale.z);
        }

        if (spr_base != null && animator_sprAnimatorBase != null)
        {
            ChangePlayerOrientation();

            if (shadow_Shadow != null)
            {
                shadow_Shadow.UpdateShadow();
            }

            // Facing and shadow are already updated at this point. Returning leaves the attack's
            // clip playing instead of a state clip.
            if (GetPlayerController().AttackInAction)
            {
                return;
            }
            
            // States not listed here start no new clip and keep whatever is playing.
            switch (jujurandir_controller.GetPlayerState())
            {
                case JujurandirController.PLAYER_STATE.IDLE:
                    {
                        PlayAnimation(str_idle, false, false);
                        break;
                    }
                case JujurandirController.PLAYER_STATE.WALK:
                    {
                        PlayAnimation(str_walk, false, false);
                        break;
                    }
                case JujurandirController.PLAYER_STATE.RECOVERY:
                    {
                        PlayAnimation(str_recovery, true, false);
                        break;
                    }
                case JujurandirController.PLAYER_STATE.STUN:
                    {
                        PlayAnimation(str_stun, false, false);
                        break;
                    }
                case JujurandirController.PLAYER_STATE.STUN_INITIAL:
                    {
                        PlayAnimation(str_stunInitial, true, false);
                        break;
                    }
                case JujurandirController.PLAYER_STATE.DEAD_TIME:
                    {
                        // The dead state has two clips, and the controller's flag picks between
                        // them.
                        if (jujurandir_controller.GetDeadWithHat())
                        {
                            PlayAnimation(str_deadWithHat, true, false);
                        }
                        else
                        {
                            PlayAnimation(str_dead, true, false);
                        }
                        break;
                    }
                case JujurandirController.PLAYER_STATE.PREPARE_TO_CLIMB:
                    {
                        PlayAnimation(str_prepareToClimb, true, false);
                        break;
                    }
                case JujurandirController.PLAYER_STATE.CLIMB:
                    {
                        PlayAnimation(str_climb, false, false);
                        break;
                    }
                // Aiming reuses the climb clip.
                case JujurandirController.PLAYER_STATE.AIMING:
                    {
                        PlayAnimation(str_climb, false, false);
                        break;
                    }
                case JujurandirController.PLAYER_STATE.FALLING:
                    {
                        PlayAnimation(str_falling, true, false);
                        break;
                    }
                case JujurandirController.PLAYER_STATE.EXHAUSTED:
                    {
                        PlayAnimation(str_exhausted, false, false);
                        break;
                    }
                case JujurandirController.PLAYER_STATE.EXHAUSTED_AREA_ATTACK:
                    {
                        PlayAnimation(str_exhaustedAreaAttack, false, false);
                        break;
                    }
                case JujurandirController.PLAYER_STATE.AREA_ATTACK_SUCCESS:
                    {
                        PlayAnimation(str_areaAttackSuccess, true, false);
                        break;
                    }
                case JujurandirController.PLAYER_STATE.CYCLONIC_WAR_CRY:
                    {
                        PlayAnimation(str_cyclonicWarCry, true, false);
                        break;
                    }
            }
        }
    }
}
