/*
 * Resolves trigger contacts of a boss's colliders with normal players and item containers.
 * OnTriggerEnter returns early unless the owner is a BossController with a setup, picks a lane
 * window (default contact lanes, or the last attack's custom lanes), then branches on the other
 * collider. For a player it acts by this collider's type: a grab hand may start a grab, while hit
 * and grab-hit colliders confirm a hit on both sides. For a container, a hit collider damages it
 * inside a widened lane window.
 */
using UnityEngine;

public class BossColliderInfo : PlayerColliderInfo
{
    public override void OnTriggerEnter(Collider collider)
    {
        if (GetPlayerController() == null)
            return;

        if (!(GetPlayerController() is BossController))
            return;

        var bossPC = (BossController) GetPlayerController();

        if (bossPC == null)
            return;

        // The setup is fetched only as a guard; a null setup ends the handler before any contact
        // is handled.
        var setup = bossPC.GetCurrentSetup();

        if (setup == null)
            return;

        var normalPlayerColliderInfo = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();
        var itemColliderInfo = collider.gameObject.GetComponent<ItemColliderInfo>();

        // Default lane window, replaced when the last attack enables a custom lane; each step of
        // the chain is null-checked, so missing attack info keeps the defaults.
        var f_minLane = PlayerColliderInfo.C_f_contactLowerLane;
        var f_maxLane = PlayerColliderInfo.C_f_contactUpperLane;

        if (bossPC.GetLastAttackInfo() != null)
        {
            if (bossPC.GetLastAttackInfo().GetAttackConfigurations() != null)
            {
                if (bossPC.GetLastAttackInfo().GetAttackConfigurations().b_enableCustomLane)
                {
                    f_minLane = bossPC.GetLastAttackInfo().GetAttackConfigurations().f_lowerLane;
                    f_maxLane = bossPC.GetLastAttackInfo().GetAttackConfigurations().f_upperLane;
                }
            }
        }
        
        if (normalPlayerColliderInfo != null)
        {
            if (normalPlayerColliderInfo.GetPlayerController() == null)
                return;

            if (!(normalPlayerColliderInfo.GetPlayerController() is NormalPlayerController))
                return;

            var pc_normalPlayerController = (NormalPlayerController) normalPlayerColliderInfo.GetPlayerController();

            // Only the grab branch uses this result; the hit branches pass the boss's ground
            // reference to GenericHitConfirmation instead.
            var b_objectInLane = bossPC.CheckObjectInLane(
                pc_normalPlayerController.GetGroundReference(),
                f_minLane,
                f_maxLane);

            switch (GetColliderType())
            {
                case COLLIDER_TYPE.GRAB_HAND:

                    if (pc_normalPlayerController.GetPlayerIsOwner() &&
                        normalPlayerColliderInfo.GetColliderType() == COLLIDER_TYPE.GRAB_AREA)
                    {
                        // Exits for a non-enemy boss that is not locally owned, an enemy boss
                        // whose target player is not locally owned, or a player outside the lane
                        // window.
                        if ((!bossPC.PlayerIsEnemy() && !bossPC.GetPlayerIsOwner()) ||
                            bossPC.PlayerIsEnemy() && !pc_normalPlayerController.GetPlayerIsOwner() ||
                            !b_objectInLane)
                            return;

                        // A grab needs both sides grounded, the player not stunned, recovering or
                        // captured, and the boss not already grabbing; an invincibility time of
                        // exactly zero still allows it.
                        if (normalPlayerColliderInfo.GetColliderType() == COLLIDER_TYPE.GRAB_AREA
                            && pc_normalPlayerController.GetPlayerState() !=
                            NormalPlayerController.PLAYER_STATE.STUN
                            && pc_normalPlayerController.GetPlayerState() !=
                            NormalPlayerController.PLAYER_STATE.RECOVERY
                            && pc_normalPlayerController.GetPlayerState() !=
                            NormalPlayerController.PLAYER_STATE.CAPTURED
                            && bossPC.GetPlayerState() != BossController.PLAYER_STATE.GRAB
                            && pc_normalPlayerController.GetInvincibilityTime() <= 0
                            && !pc_normalPlayerController.InAir
                            && !bossPC.InAir)
                        {
                            // Grabs happen only across sides: a non-enemy boss grabs an enemy
                            // player and an enemy boss grabs a non-enemy player, so same-side
                            // contacts do nothing.
                            if (( 
                                    !bossPC.PlayerIsEnemy() 
                                    && normalPlayerColliderInfo.GetPlayerController().PlayerIsEnemy()) 
                                || (
                                        bossPC.PlayerIsEnemy() 
                                        && !normalPlayerColliderInfo.GetPlayerController().PlayerIsEnemy())
                                )
                            {
                                bossPC.GrabPlayer(pc_normalPlayerController);
                            }
                        }
                    }

                    break;


                case COLLIDER_TYPE.HIT:

                    // Hits apply only to the player's hit collider, and only for a player owned
                    // locally.
                    if (normalPlayerColliderInfo.GetColliderType() == COLLIDER_TYPE.HIT
                        && pc_normalPlayerController.GetPlayerIsOwner())
                    {
                        // A jump attack hits only while the boss is in the air and either airborne
                        // or has bounced at least once; every other action hits only while the
                        // boss is on the ground.
                        if (bossPC.GetCurrentAction() == BossController.ACTION_TYPE.JUMP_ATTACK)
                        {
                            if (bossPC.InAir)
                            {
                                if (bossPC.GetInAirborneState() || bossPC.GetCurrentBounces() > 0)
                                {
                                   
                                     // GenericHitConfirmation gates the exchange; when it passes,
                                     // the boss confirms the hit first, then the player receives
                                     // it with the boss's last attack info and position.
                                     if (pc_normalPlayerController.GenericHitConfirmation(
                                                    bossPC.GetLastAttackInfo(),
                                                    bossPC.GetFriendlyFireOn(),
                                                    bossPC.PlayerIsEnemy(),
                                                    bossPC.GetGroundReference()))
                                    {
                                        bossPC.ConfirmHit(GetCollider(),
                                            normalPlayerColliderInfo.GetCollider(),
                                            pc_normalPlayerController,
                                            true);

                                        pc_normalPlayerController.ReceiveHit(GetCollider(),
                                            normalPlayerColliderInfo.GetCollider(),
                                            bossPC,
                                            bossPC.GetLastAttackInfo(),
                                            bossPC.transform.position);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!bossPC.InAir)
                            {
                                if (pc_normalPlayerController.GenericHitConfirmation(
                                    bossPC.GetLastAttackInfo(),
                                    bossPC.GetFriendlyFireOn(),
                                    bossPC.PlayerIsEnemy(),
                                    bossPC.GetGroundReference()))
                                {
                                    bossPC.ConfirmHit(GetCollider(),
                                        normalPlayerColliderInfo.GetCollider(),
                                        pc_normalPlayerController,
                                        true);

                                    pc_normalPlayerController.ReceiveHit(GetCollider(),
                                        normalPlayerColliderInfo.GetCollider(),
                                        bossPC,
                                        bossPC.GetLastAttackInfo(),
                                        bossPC.transform.position);
                                }
                            }
                        }
                    }

                    break;
                
                case COLLIDER_TYPE.GRAB_HIT :
                    
                    // Grab hits land only on the player this boss currently holds, and they skip
                    // both the lane check and GenericHitConfirmation.
                    if (normalPlayerColliderInfo.GetColliderType() == COLLIDER_TYPE.HIT
                        && pc_normalPlayerController.GetPlayerIsOwner()
                        && pc_normalPlayerController == bossPC.GetPlayerCapturedByMe())
                    {
                        bossPC.ConfirmHit(GetCollider(),
                            normalPlayerColliderInfo.GetCollider(),
                            pc_normalPlayerController,
                            true);

                        pc_normalPlayerController.ReceiveHit(GetCollider(),
                            normalPlayerColliderInfo.GetCollider(),
                            bossPC,
                            bossPC.GetLastAttackInfo(),
                            bossPC.transform.position);
                    }

                    break;
            }
        }
        else if (itemColliderInfo != null)
        {
            // Items react only to this boss's hit collider, and only when they are containers with
            // a container component set.
            if (GetColliderType() == COLLIDER_TYPE.HIT)
            {
                if (itemColliderInfo.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER)
                {
                    if (itemColliderInfo.itemC_container != null)
                    {
                        // Widens the window to at least cover the box lanes: the lower bound takes
                        // the smaller value and the upper the larger, e.g. a window of -1..1 with
                        // box lanes -2..0.5 becomes -2..1.
                        f_minLane = f_minLane < PlayerColliderInfo.C_f_boxLowerLane ? f_minLane : PlayerColliderInfo.C_f_boxLowerLane;
                        f_maxLane = f_maxLane > PlayerColliderInfo.C_f_boxUpperLane ? f_maxLane : PlayerColliderInfo.C_f_boxUpperLane;

                        // Here the container checks the boss's ground reference against the
                        // window, the reverse of the player branch.
                        var b_objectInLane = itemColliderInfo.itemC_container.CheckObjectInLane(
                            bossPC.GetGroundReference(), f_minLane, f_maxLane);

                        if (!b_objectInLane)
                            return;

                        // The attacker sprite stays null when the boss has no animation component,
                        // and is passed on as null.
                        tk2dSprite spr_sprAttacker = null;

                        if (bossPC.GetPlayerAnimation() != null)
                        {
                            spr_sprAttacker = bossPC.GetPlayerAnimation().GetSprite();
                        }

                        itemColliderInfo.itemC_container.ReceiveHit(bossPC.GetGroundReference(),
                        GetCollider(),
                        spr_sprAttacker,
                        bossPC.GetLastAttackInfo());

                        // The container takes the hit before the boss confirms it, with no player
                        // controller and false as the last argument, unlike the player branches.
                        bossPC.ConfirmHit(GetCollider(), itemColliderInfo.GetCollider(), null, false);
                    }
                }
            }
        }
    }
}
