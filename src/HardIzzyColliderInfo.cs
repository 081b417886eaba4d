/*
 * Applies hits from the HardIzzy boss's HIT zones on trigger entry, either to a player's BODY zone
 * or to an item container. Lane limits start from the shared contact constants and are replaced by
 * the last attack's own lanes when it enables custom lanes. Only the container branch reads the
 * lanes here. Exit does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class HardIzzyColliderInfo : PlayerColliderInfo {
    public override void OnTriggerEnter(Collider collider) {
        if(GetPlayerController() == null) {
            return;
        }
        
        if(!(GetPlayerController() is HardIzzyController)) {
            return;
        }

        HardIzzyController controller = (HardIzzyController)GetPlayerController();
        NormalPlayerColliderInfo info = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();
        ItemColliderInfo info_item = collider.gameObject.GetComponent<ItemColliderInfo>();
        float fLane = PlayerColliderInfo.C_f_contactLowerLane;
        float lLane = PlayerColliderInfo.C_f_contactUpperLane;
        // Each link of the attack configuration chain is null-checked before the custom lanes are
        // read.
        if(controller.GetLastAttackInfo() != null && controller.GetLastAttackInfo().GetAttackConfigurations() != null && controller.GetLastAttackInfo().GetAttackConfigurations().b_enableCustomLane) {
            fLane = controller.GetLastAttackInfo().GetAttackConfigurations().f_lowerLane;
            lLane = controller.GetLastAttackInfo().GetAttackConfigurations().f_upperLane;
        }

        if(info != null) {
            if(info.GetPlayerController() == null) {
                return;
            }

            if(!(info.GetPlayerController() is NormalPlayerController)) {
                return;
            }

            NormalPlayerController player = (NormalPlayerController)info.GetPlayerController();
            COLLIDER_TYPE type = GetColliderType();

            switch(type) {
                case COLLIDER_TYPE.HIT:
                    // A player is hit only on its owner's client, and only when the boss's HIT
                    // zone meets a BODY zone. Friendly fire and enemy status come from the boss.
                    if(info.GetColliderType() == COLLIDER_TYPE.BODY && player.GetPlayerIsOwner()) {
                        if(player.GenericHitConfirmation(controller.GetLastAttackInfo(), controller.GetFriendlyFireOn(), controller.PlayerIsEnemy(), controller.GetGroundReference())) {
                            // The boss confirms the hit before the player applies it, and its own
                            // transform position is passed as the hit position.
                            controller.ConfirmHit(GetCollider(), info.GetCollider(), player, true);
                            player.ReceiveHit(GetCollider(), info.GetCollider(), controller, controller.GetLastAttackInfo(), controller.transform.position);
                        }
                    }
                break;
            }
        }
        else if(info_item != null) {
            if(GetColliderType() == COLLIDER_TYPE.HIT) {
                if(info_item.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER) {
                    if(info_item.itemC_container != null) {
                        // The band is widened to cover at least the box lanes: with lanes 0.2..0.4
                        // and box lanes 0.1..0.5, the check uses 0.1..0.5.
                        fLane = fLane < PlayerColliderInfo.C_f_boxLowerLane ? fLane : PlayerColliderInfo.C_f_boxLowerLane;
                        lLane = lLane > PlayerColliderInfo.C_f_boxUpperLane ? lLane : PlayerColliderInfo.C_f_boxUpperLane;
                        if (info_item.itemC_container.CheckObjectInLane(controller.GetGroundReference(), fLane, lLane)) {
                            tk2dSprite sprite = null;
                            if(controller.GetPlayerAnimation() != null) {
                                sprite = controller.GetPlayerAnimation().GetSprite();
                            }
                            info_item.itemC_container.ReceiveHit(controller.GetGroundReference(), GetCollider(), sprite, controller.GetLastAttackInfo(), false);

                            // Container hits are confirmed with no player and false, unlike the
                            // player branch.
                            controller.ConfirmHit(GetCollider(), info_item.GetCollider(), null, false);
                        }
                    }
                }
            }
        }
    }

    public override void OnTriggerExit(Collider collider) {
	}	
}
