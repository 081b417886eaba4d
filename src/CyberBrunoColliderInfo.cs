/*
 * Handles trigger contacts for a CyberBrunoController's colliders in two cases: its hit collider
 * touching another player's body, and its hit collider touching a container item. For a player
 * target, the target's GenericHitConfirmation decides the hit; on success, the attacker's
 * ConfirmHit runs before the target's ReceiveHit. For a container, the lane limits start from
 * shared defaults, or from the last attack's custom lane when that is enabled. They are then
 * widened to cover the box range and checked before the container takes the hit.
 */
using UnityEngine;

public class CyberBrunoColliderInfo : PlayerColliderInfo {

	public override void OnTriggerEnter(Collider collider){
		if(GetPlayerController() == null){
			return;
		}
		if(!(GetPlayerController() is CyberBrunoController)){
			return;
		}
		CyberBrunoController cbc_controller = (CyberBrunoController)GetPlayerController();
		// Both lookups run on every contact; if an object has both components, the player branch
		// is taken.
		NormalPlayerColliderInfo npci_player = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();
		ItemColliderInfo ici_item = collider.gameObject.GetComponent<ItemColliderInfo>();

    float f_lowerLane = PlayerColliderInfo.C_f_contactLowerLane;
    float f_upperLane = PlayerColliderInfo.C_f_contactUpperLane;

		// Custom lanes are used only when the last attack info, its configuration and the enable
		// flag are all present; otherwise the contact defaults stay.
		if(cbc_controller.GetLastAttackInfo() != null && cbc_controller.GetLastAttackInfo().GetAttackConfigurations() != null && cbc_controller.GetLastAttackInfo().GetAttackConfigurations().b_enableCustomLane){
			f_lowerLane = cbc_controller.GetLastAttackInfo().GetAttackConfigurations().f_lowerLane;
			f_upperLane = cbc_controller.GetLastAttackInfo().GetAttackConfigurations().f_upperLane;
		}

		if(npci_player != null){
			if(npci_player.GetPlayerController() == null){
				return;
			}
			if(!(npci_player.GetPlayerController() is NormalPlayerController)){
				return;
			}
			NormalPlayerController npc_controller = (NormalPlayerController)npci_player.GetPlayerController();
			switch(GetColliderType()){

			case COLLIDER_TYPE.HIT:
				// All conditions must hold: the other collider is a body, GetPlayerIsOwner is true
				// for the target, and the target accepts the attack given friendly fire, the enemy
				// flag and the attacker's ground reference.
				if(npci_player.GetColliderType() == COLLIDER_TYPE.BODY && npc_controller.GetPlayerIsOwner() && npc_controller.GenericHitConfirmation(cbc_controller.GetLastAttackInfo(),cbc_controller.GetFriendlyFireOn(),cbc_controller.PlayerIsEnemy(),cbc_controller.GetGroundReference())){
					cbc_controller.ConfirmHit(GetCollider(),npci_player.GetCollider(),npc_controller);
					npc_controller.ReceiveHit(GetCollider(),npci_player.GetCollider(),cbc_controller,cbc_controller.GetLastAttackInfo(),cbc_controller.transform.position,false);
				}
				break;
			}
		} else if(ici_item != null && GetColliderType() == COLLIDER_TYPE.HIT && ici_item.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER){
			// Widening only: the lower bound takes the smaller value and the upper bound the
			// larger. For example, a lane of 0.2–0.6 with a box range of 0.1–0.5 becomes 0.1–0.6.
			f_lowerLane = f_lowerLane < PlayerColliderInfo.C_f_boxLowerLane ? f_lowerLane : PlayerColliderInfo.C_f_boxLowerLane;
			f_upperLane = f_upperLane > PlayerColliderInfo.C_f_boxUpperLane ? f_upperLane : PlayerColliderInfo.C_f_boxUpperLane;

			if(ici_item.itemC_container == null){
				return;
			}

			// The container checks the attacker's ground reference against the widened lane; a
			// miss ends the contact with no hit on either side.
			bool b_checkAttackLane = ici_item.itemC_container.CheckObjectInLane(cbc_controller.GetGroundReference(),f_lowerLane,f_upperLane);
			if(!b_checkAttackLane){
				return;
			}

			// Stays null when the controller has no animation component, and is passed on as null.
			tk2dSprite spr_target = null;
			if(cbc_controller.GetPlayerAnimation() != null){
				spr_target = cbc_controller.GetPlayerAnimation().GetSprite();
			}
			ici_item.itemC_container.ReceiveHit(cbc_controller.GetGroundReference(),GetCollider(),spr_target,cbc_controller.GetLastAttackInfo(),false);
			// Container hits pass null as the target controller, while player hits pass the
			// target's controller.
			cbc_controller.ConfirmHit(GetCollider(),ici_item.GetCollider(),null,false);
		}
	}
}
