/*
 * Resolves trigger contacts for one boss collider, acting only when its owner is a
 * BigBossController. Against a normal player's collider it grabs or deals a hit depending on this
 * collider's type; against an item container it passes the hit on if the boss stands inside the
 * lane range. That range starts from the shared contact constants and is replaced by the last
 * attack's custom lane when that attack enables it.
 */
using UnityEngine;

/// <summary>
/// Add this script to the Child object inside the Hit Collider Reference of the Player
/// </summary>
public class BigBossColliderInfo : PlayerColliderInfo {

	public bool b_leftHand;
	public bool b_head;

	public override void OnTriggerEnter(Collider collider){
		BigBossController playerController;
		float f_auxLowerLane, f_auxUpperLane;

		if (GetPlayerController () == null) {
			return;
		}

		if (!(GetPlayerController () is BigBossController)) {
			return;
		}

		playerController = (BigBossController) GetPlayerController ();

		// The player collider is checked first, so an object carrying both components is handled
		// only as a player.
		NormalPlayerColliderInfo normalPlayerColliderInfo = (NormalPlayerColliderInfo) collider.gameObject.GetComponent (typeof(NormalPlayerColliderInfo));
		ItemColliderInfo itemColliderInfo = (ItemColliderInfo)collider.gameObject.GetComponent (typeof(ItemColliderInfo));

		f_auxLowerLane = PlayerColliderInfo.C_f_contactLowerLane;
		f_auxUpperLane = PlayerColliderInfo.C_f_contactUpperLane;

		if (playerController.GetLastAttackInfo () != null && playerController.GetLastAttackInfo().GetAttackConfigurations() != null && playerController.GetLastAttackInfo ().GetAttackConfigurations ().b_enableCustomLane) {
			f_auxLowerLane = playerController.GetLastAttackInfo ().GetAttackConfigurations ().f_lowerLane;
			f_auxUpperLane = playerController.GetLastAttackInfo ().GetAttackConfigurations ().f_upperLane;
		}

		if (normalPlayerColliderInfo != null) {
			
			/////////PLAYER TRIGGER///////////

			if (normalPlayerColliderInfo.GetPlayerController () == null) {
				return;
			}

			if (!(normalPlayerColliderInfo.GetPlayerController () is NormalPlayerController)) {
				return;
			}

			NormalPlayerController otherPlayerController = (NormalPlayerController)normalPlayerColliderInfo.GetPlayerController ();

			switch (this.GetColliderType ()) {
				case COLLIDER_TYPE.GRAB_HAND:
					// A grab needs the other player to report itself as owner and touch with its
					// GRAB_AREA, not be stunned, recovering or captured, the boss to hold nobody
					// yet, and neither to be in the air.
					if (otherPlayerController.GetPlayerIsOwner () && normalPlayerColliderInfo.GetColliderType () == COLLIDER_TYPE.GRAB_AREA && 
						otherPlayerController.GetPlayerState () != NormalPlayerController.PLAYER_STATE.STUN && otherPlayerController.GetPlayerState () != NormalPlayerController.PLAYER_STATE.RECOVERY && otherPlayerController.GetPlayerState () != NormalPlayerController.PLAYER_STATE.CAPTURED && 
						playerController.GetPlayerCapturedByMe() == null && !otherPlayerController.InAir && !playerController.InAir) {

						// Uses the left hand ground reference for both hands; for example a player
						// ground y of 1.2 against a hand y of 1.0 is grabbed, an equal y is not.
						if (otherPlayerController.GetGroundReference ().y > playerController.go_leftHandGroundRef.transform.position.y) {
							playerController.GrabPlayer (otherPlayerController, false);
						}
					}
					break;
				case COLLIDER_TYPE.HIT:
					// A HIT needs the other player's BODY collider and GenericHitConfirmation,
					// which receives the left hand ground position; the boss confirms the hit
					// before the other player receives it.
					if (normalPlayerColliderInfo.GetColliderType () == COLLIDER_TYPE.BODY && otherPlayerController.GetPlayerIsOwner () && otherPlayerController.GenericHitConfirmation (playerController.GetLastAttackInfo (), playerController.GetFriendlyFireOn (), playerController.PlayerIsEnemy (), playerController.go_leftHandGroundRef.transform.position)) {
						playerController.ConfirmHit (GetCollider (), normalPlayerColliderInfo.GetCollider (), otherPlayerController, true);
						otherPlayerController.ReceiveHit (GetCollider (), normalPlayerColliderInfo.GetCollider (), playerController, playerController.GetLastAttackInfo (), playerController.transform.position, false, false);
					}
					break;
				case COLLIDER_TYPE.GRAB_HIT:
					// GRAB_HIT only lands on the player this boss has already captured.
					if (normalPlayerColliderInfo.GetColliderType () == COLLIDER_TYPE.BODY && otherPlayerController.GetPlayerIsOwner () && otherPlayerController == playerController.GetPlayerCapturedByMe ()) {
						playerController.ConfirmHit (GetCollider (), normalPlayerColliderInfo.GetCollider (), otherPlayerController, true);
						otherPlayerController.ReceiveHit (GetCollider (), normalPlayerColliderInfo.GetCollider (), playerController, playerController.GetLastAttackInfo (), playerController.transform.position, false, false);
					}
					break;
			}
		} else if (itemColliderInfo != null) {
			
			///////ITEM TRIGGER///////////

			if (this.GetColliderType () == COLLIDER_TYPE.HIT) {
				if (itemColliderInfo.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER && itemColliderInfo.itemC_container != null) {
					// Widens the lane to cover the box lanes: lower takes the smaller value, upper
					// the larger, so contact -0.5/0.5 with box -1/0.3 gives -1/0.5.
					f_auxLowerLane = f_auxLowerLane < PlayerColliderInfo.C_f_boxLowerLane ? f_auxLowerLane : PlayerColliderInfo.C_f_boxLowerLane;
					f_auxUpperLane = f_auxUpperLane > PlayerColliderInfo.C_f_boxUpperLane ? f_auxUpperLane : PlayerColliderInfo.C_f_boxUpperLane;

					
					//Check if players is in the culling line
					bool b_objectInCullingLine = itemColliderInfo.itemC_container.CheckObjectInLane (playerController.GetGroundReference (), f_auxLowerLane, f_auxUpperLane);

					// If not returns nothing
					if (!b_objectInCullingLine) {
						return;
					}

					tk2dSprite currentSpriteBase = null;

					if (playerController.GetPlayerAnimation () != null) {
						currentSpriteBase = playerController.GetPlayerAnimation ().GetSprite ();
					}
						
					// The container gets the boss sprite, which stays null without a player
					// animation, and the boss confirms with no target player.
					itemColliderInfo.itemC_container.ReceiveHit (playerController.GetGroundReference (), GetCollider (), currentSpriteBase, playerController.GetLastAttackInfo (), false, false);
					playerController.ConfirmHit (GetCollider (), itemColliderInfo.GetCollider (), null, false);
				
				}
			}
		}
					
	}
}
