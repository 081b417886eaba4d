/*
 * Each call to UpdateAnimation picks the sprite animation for a boss from its controller's state.
 * It first runs the base update, then pauses or resumes the base, front and element animators, and
 * stops early when paused or when the controller is not a BossController. Otherwise it updates
 * scale, orientation and shadow, then chooses a clip: jump clips while an attack is active, the
 * prepare-to-jump clip, or one clip per player state, with the table state split further by
 * current action.
 */
using tk2dRuntime.TileMap;
using System.Collections.Generic;
using System;
using UnityEngine;

public class BossAnimation : PlayerAnimation
{
    /// <summary>
    /// Clips for the receive-damage state; one is picked at random for each new hit, and an empty
    /// list plays an empty name.
    /// </summary>
    [Header("Animations")] public List<String> list_hit = new List<string>();

    public String str_idle;
    public String str_walk;
    public String str_walkBack;
    public String str_jump;
    public String str_prepareToJump;
    public String str_jumpAirborne;
    public String str_grab;
    public String str_block;

    public String str_smile;
    public String str_rechargeStart;
    public String str_rechargeLoop;
    public String str_rechargeEnd;
    public String str_callEnemies;

    public override void UpdateAnimation()
    {
        base.UpdateAnimation();
        
        // && binds tighter than ||, so the online check only limits the stage pause: a local pause
        // or an active special pauses even in online games.
        var b_pausedAnimation = PausedAnimation || StageController.IsGamePaused && !GameState.isOnline ||
                 StageController.SpecialInAction;
        
        if (animator_sprAnimatorBase != null)
        {
            animator_sprAnimatorBase.Paused = b_pausedAnimation;
        }

        if (animator_sprAnimatorFront != null)
        {
            animator_sprAnimatorFront.Paused = b_pausedAnimation;
        }

        if (animator_sprAnimatorElement != null)
        {
            // The element animator keeps running through any pause while
            // IgnoreSpecialPauseForEffect is set; the base and front animators always follow the
            // pause flag.
            if (b_pausedAnimation && IgnoreSpecialPauseForEffect)
            {
                animator_sprAnimatorElement.Paused = false;
            }
            else
            {
                animator_sprAnimatorElement.Paused = b_pausedAnimation;
            }
        }

        // While paused the animators are frozen and no new clip is chosen, so the current clip is
        // kept.
        if (b_pausedAnimation)
            return;

        if (GetPlayerController() == null)
            return;

        if (!(GetPlayerController() is BossController))
            return;

        var pc_playerController = (BossController) GetPlayerController();

        if (spr_base != null)
        {
            // Per axis, ScaleFactor is the transform scale times the sprite's own scale, e.g.
            // transform x 2 and sprite x 0.5 give 1.
            ScaleFactor = new Vector3(spr_base.transform.localScale.x * spr_base.scale.x,
                spr_base.transform.localScale.y * spr_base.scale.y,
                spr_base.transform.localScale.z * spr_base.scale.z);
        }

        if (spr_base != null && animator_sprAnimatorBase != null)
        {
            var str_animationName = String.Empty;
            var i_selectedAction = 0;

            // Orientation and shadow are updated before the attack check, so they stay current
            // during attacks too.
            ChangePlayerOrientation();

            if (shadow_Shadow != null)
            {
                shadow_Shadow.UpdateShadow();
            }

            // While an attack is active only the jump state changes the clip; other states keep
            // the current clip, and the return stops the state switch below from overriding it.
            if (pc_playerController.AttackInAction)
            {
                var pc_playerState = pc_playerController.GetPlayerState();

                switch (pc_playerState)
                {
                    case BossController.PLAYER_STATE.JUMP:
                        if (pc_playerController.GetInAirborneState())
                        {
                            PlayAnimation(str_jumpAirborne, true);
                        }
                        else
                        {
                            PlayAnimation(str_jump, true);
                        }

                        break;
                }

                return;
            }
            
            if (pc_playerController.GetInPrepareToJumpState())
            {
                PlayAnimation(str_prepareToJump, true);
                return;
            }


            switch (pc_playerController.GetPlayerState())
            {
                case BossController.PLAYER_STATE.IDLE:
                    PlayAnimation(str_idle);
                    break;
                
                case BossController.PLAYER_STATE.JUMP:
                    if (pc_playerController.GetInAirborneState())
                    {
                        PlayAnimation(str_jumpAirborne, true);
                    }
                    else
                    {
                        PlayAnimation(str_jump, true);
                    }

                    break;
                
                case BossController.PLAYER_STATE.WALK:
                    if(pc_playerController.InWalkBack)
                        PlayAnimation(str_walkBack);
                    else
                        PlayAnimation(str_walk);
                    break;
                
                // On the table the current action picks the clip, and actions not listed fall back
                // to idle; only the recharge loop is played without the second argument.
                case BossController.PLAYER_STATE.ON_TABLE:
                    if (pc_playerController.GetCurrentAction() == BossController.ACTION_TYPE.CALL_ENEMIES)
                    {
                        PlayAnimation(str_callEnemies, true);
                    }                
                    else if (pc_playerController.GetCurrentAction() == BossController.ACTION_TYPE.RECHARGE_START)
                    {
                        PlayAnimation(str_rechargeStart, true);
                    }
                    else if (pc_playerController.GetCurrentAction() == BossController.ACTION_TYPE.RECHARGE_LOOP)
                    {
                        PlayAnimation(str_rechargeLoop);
                    }
                    else if (pc_playerController.GetCurrentAction() == BossController.ACTION_TYPE.RECHARGE_END)
                    {
                        PlayAnimation(str_rechargeEnd, true);
                    }
                    else if (pc_playerController.GetCurrentAction() == BossController.ACTION_TYPE.SMILE)
                    {
                        PlayAnimation(str_smile, true);
                    }
                    else
                    {
                        PlayAnimation(str_idle);
                    }
                    break;
                
                case BossController.PLAYER_STATE.RECEIVE_DAMAGE:
                    // A clip is chosen only when the change-hit flag is set, and the flag is
                    // cleared at once, so later updates for the same hit keep that clip. The int
                    // overload of Random.Range excludes its upper bound, so with three clips the
                    // index is 0, 1 or 2.
                    if (GetChangeHitSprite())
                    {
                        SetChangeHitSprite(false);

                        str_animationName = string.Empty;

                        if (list_hit != null
                            && list_hit.Count > 0)
                        {
                            i_selectedAction = UnityEngine.Random.Range(0, list_hit.Count);
                            str_animationName = list_hit[i_selectedAction];
                        }

                        PlayAnimation(str_animationName, true);
                    }

                    break;
                
                case BossController.PLAYER_STATE.GRAB:
                    PlayAnimation(str_grab);
                    break;
                
                case BossController.PLAYER_STATE.BLOCK:
                    PlayAnimation(str_block);
                    break;
            }
        }
    }
}
