/*
 * Applies the linked base's attack to normal player bodies and item containers that touch this
 * collider, with no attacking controller.
 */
using UnityEngine;

public class GroundDamageWithoutPlayerBaseColliderInfo : PlayerColliderInfo {

	//Supporting
	[HideInInspector]
	public GroundDamageWithoutPlayerBase groundDamage_base;
	
	public override void OnTriggerEnter(Collider collider) {
		
		if(groundDamage_base == null) {
			return;
		}
		
		float lowLaneY = PlayerColliderInfo.C_f_contactLowerLane;
		float upLaneY = PlayerColliderInfo.C_f_contactUpperLane;
		if(	groundDamage_base.attackInfo_damage != null && 
			groundDamage_base.attackInfo_damage.GetAttackConfigurations() != null && 
			groundDamage_base.attackInfo_damage.GetAttackConfigurations().b_enableCustomLane == true) {

			lowLaneY = groundDamage_base.attackInfo_damage.GetAttackConfigurations().f_lowerLane;
			upLaneY = groundDamage_base.attackInfo_damage.GetAttackConfigurations().f_upperLane;
		}

		NormalPlayerColliderInfo playerObject = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();
		ItemColliderInfo itemInfo = collider.gameObject.GetComponent<ItemColliderInfo>();

		if(playerObject != null) {
			if(playerObject.GetPlayerController() == null) {
				return;
			}
			if((playerObject.GetPlayerController() is NormalPlayerController) == false) {
				return;
			}

			NormalPlayerController player = (NormalPlayerController)playerObject.GetPlayerController();
			if(GetColliderType() == COLLIDER_TYPE.HIT && playerObject.GetColliderType() == COLLIDER_TYPE.BODY) {
				// Both flags are passed as true where energy balls pass the owner's friendly-fire
				// and enemy flags, and the hit point is the base's ground transform.
				if(player.GenericHitConfirmation(groundDamage_base.attackInfo_damage, true, true, groundDamage_base.trans_groundRef.position)) {					
					// ReceiveHit gets a null attacker and a zero attack point.
					player.ReceiveHit(GetCollider(), playerObject.GetCollider(), null, groundDamage_base.attackInfo_damage, Vector3.zero, false);
				}
			}

		}
		else if(itemInfo != null) {
			if(GetColliderType() == COLLIDER_TYPE.HIT && itemInfo.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER) {
				if(itemInfo.itemC_container != null) {
					//The Container is the owner of the power, so it can destroy itself. 
					//DO NOT need to verify the Owner Player

					lowLaneY = (lowLaneY < PlayerColliderInfo.C_f_boxLowerLane ? lowLaneY: PlayerColliderInfo.C_f_boxLowerLane);
					// As with energy balls, the lane is widened to cover at least the box lanes
					// before the container check.
					upLaneY = (upLaneY > PlayerColliderInfo.C_f_boxUpperLane ? upLaneY : PlayerColliderInfo.C_f_boxUpperLane);
					bool inLane = itemInfo.itemC_container.CheckObjectInLane(groundDamage_base.trans_groundRef.position, lowLaneY, upLaneY);
					if(inLane == false) {
						return;
					}

					itemInfo.itemC_container.ReceiveHit(groundDamage_base.trans_groundRef.position, GetCollider(), null, groundDamage_base.attackInfo_damage);					
					
				}
			}
		}
	}

	/// <summary>
	/// Overridden with an empty body, so leaving the trigger does nothing for this collider.
	/// </summary>
	public override void OnTriggerExit(Collider collider) {
		
	}
}
