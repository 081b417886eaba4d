/*
 * Resolves hits for one collider of an energy ball. When something enters the trigger, it decides
 * whether that is a player collider or an item container and applies the ball's attack. Bosses and
 * the other listed controller types are hit only when this collider's owner is flagged as the
 * owning player. Big-boss hits are split into head, left-hand and right-hand checks. Normal
 * players must pass a lane check first. A successful hit is reported to the attacking controller
 * and to the ball's ConfirmHit, which may change the ball's animation and play its hit sound.
 */
using UnityEngine;

public class EnergyBallColliderInfo : PlayerColliderInfo {	

	[Header("Supporting")]
	public EnergyBall energyBall_ball;
	

	/// <summary>
	/// The attacker is the controller set on this collider, not one read from the ball. The method
	/// does nothing without a ball or an owner.
	/// </summary>
	public override void OnTriggerEnter(Collider collider) {
		
		if(energyBall_ball == null) {
			return;
		}		

		//-----------		

		if(GetPlayerController() == null) {
			return;
		}

		PlayerController attackOwner = GetPlayerController();
		if(attackOwner == null) {
			return;
		}

		// True only when the attacker is a NormalPlayerController. The normal-player branch uses
		// it to limit which targets other attackers may hit.
		bool isPlayer = true;		
		if((attackOwner is NormalPlayerController) == false) {
			isPlayer = false;
		}

		//Player object information
		PlayerColliderInfo playerObject = collider.gameObject.GetComponent<PlayerColliderInfo>();
		//Container information
		ItemColliderInfo itemInfo = collider.gameObject.GetComponent<ItemColliderInfo>();

		// Default contact lanes. An attack with custom lanes enabled replaces them with its own
		// lower and upper bounds.
		float lowLaneY = PlayerColliderInfo.C_f_contactLowerLane;
		float upLaneY = PlayerColliderInfo.C_f_contactUpperLane;
		if(	energyBall_ball.attackInfo_myAttackInfo != null && 
			energyBall_ball.attackInfo_myAttackInfo.GetAttackConfigurations() != null && 
			energyBall_ball.attackInfo_myAttackInfo.GetAttackConfigurations().b_enableCustomLane == true) {

			lowLaneY = energyBall_ball.attackInfo_myAttackInfo.GetAttackConfigurations().f_lowerLane;
			upLaneY = energyBall_ball.attackInfo_myAttackInfo.GetAttackConfigurations().f_upperLane;
		}

		if(playerObject != null) {
			PlayerController playerOwner = playerObject.GetPlayerController();
			if(playerOwner == null) {
				return;
			}

			// The hit point is the ball's ground point moved 30 toward the back of the ball. For
			// example, ground x 100 gives 70 when facing right and 130 when facing left (100 - 30
			// + 60).
			Vector3 pointToAttack = energyBall_ball.GetGroundReference();
			pointToAttack.x -= 30;
			if(energyBall_ball.OrientationIsRight == false) {
				pointToAttack.x += 60;
			}

			//Player of Level 10
			if(playerObject.GetPlayerController() is HardIzzyController || playerObject.GetPlayerController() is EspirroController ||
				playerObject.GetPlayerController() is JujurandirController || playerObject.GetPlayerController() is CyberBrunoController || 
				playerObject.GetPlayerController() is SrRobertoController || 
					playerObject.GetPlayerController() is BossController || playerObject.GetPlayerController() is BigBossController) {

				PlayerController player = playerObject.GetPlayerController();

				// A target controlled by the same controller as the ball is never hit.
				if(GetPlayerController() == player) {
					return;
				}

				//Check if the PlayerController is the owner of the power
				if(GetPlayerController().GetPlayerIsOwner() == false) {
					return;
				}				

				// A hit counts only when this side is a HIT collider and the target's collider is
				// a BODY collider. GenericHitConfirmation then decides whether the target accepts
				// the attack at the ball's ground point.
				if(GetColliderType() == COLLIDER_TYPE.HIT && playerObject.GetColliderType() == COLLIDER_TYPE.BODY) {
					if(player.GenericHitConfirmation(energyBall_ball.attackInfo_myAttackInfo, attackOwner.GetFriendlyFireOn(), attackOwner.PlayerIsEnemy(), energyBall_ball.GetGroundReference())) {
						
						bool shouldSendEnergyBallConfirmation = true;

						//If is BOSS check the hit on the Head
						if(player is BigBossController) {

							BigBossController boss = (BigBossController)playerObject.GetPlayerController();
							if(playerObject is BigBossColliderInfo == false) {
								return;
							}
							BigBossColliderInfo bossColliderInfo = (BigBossColliderInfo)playerObject;
							if(bossColliderInfo == null || boss == null) {
								return;
							}
							// HitLeftArm runs before the part is confirmed, so it is called even
							// when the confirmation below fails.
							boss.HitLeftArm(bossColliderInfo.b_leftHand);

							bool confirm = false;
							if(bossColliderInfo.b_head == true) {
								// Boss parts are checked with the ball's own attack and ground
								// point.
								confirm = boss.CheckHeadConfirmation(energyBall_ball.attackInfo_myAttackInfo, attackOwner.GetFriendlyFireOn(), attackOwner.PlayerIsEnemy(), energyBall_ball.GetGroundReference());
							}
							else if(bossColliderInfo.b_leftHand == true) {
								confirm = boss.CheckLeftHandConfirmation(energyBall_ball.attackInfo_myAttackInfo, attackOwner.GetFriendlyFireOn(), attackOwner.PlayerIsEnemy(), energyBall_ball.GetGroundReference());
							}
							else {
								confirm = boss.CheckRightHandConfirmation(energyBall_ball.attackInfo_myAttackInfo, attackOwner.GetFriendlyFireOn(), attackOwner.PlayerIsEnemy(), energyBall_ball.GetGroundReference());
							}
							if(confirm == true) {
								// Head hits, and hits while the boss is invulnerable or walking,
								// deal no damage here and skip the ball's confirmation. Only hand
								// hits in other states reach ReceiveHit.
								if(bossColliderInfo.b_head == true || boss.GetPlayerState() == BigBossController.PLAYER_STATE.INVULNERABLE || boss.GetPlayerState() == BigBossController.PLAYER_STATE.WALK) {
									shouldSendEnergyBallConfirmation = false;									
								}	
								else {									
									bool receiveConfirmation = player.ReceiveHit(GetCollider(), playerObject.GetCollider(), attackOwner, energyBall_ball.attackInfo_myAttackInfo, pointToAttack, false);
									attackOwner.ConfirmHit(GetCollider(), playerObject.GetCollider(), player, true, receiveConfirmation);
								}
							}
							else {
								shouldSendEnergyBallConfirmation = false;								
							}

						}
						else {
							bool receiveConfirmation = player.ReceiveHit(GetCollider(), playerObject.GetCollider(), attackOwner, energyBall_ball.attackInfo_myAttackInfo, pointToAttack, false);
							attackOwner.ConfirmHit(GetCollider(), playerObject.GetCollider(), player, true, receiveConfirmation);
						}

						//--------
						if(shouldSendEnergyBallConfirmation == true) {
							energyBall_ball.ConfirmHit(true);
						}
						else {
							return;
						}
					}
				}

			}//Player of Level 5
			else if(playerObject.GetPlayerController() is NormalPlayerController) {

				if((playerObject.GetPlayerController() is NormalPlayerController) == false) {
					return;
				}
				NormalPlayerController player = (NormalPlayerController)playerObject.GetPlayerController();
				if(player == null) {
					return;
				}

				if(attackOwner == player) {
					return;
				}

				//Is considered as a co-op player when he is not the owner of the power and he is not the current player
				if(isPlayer == false) {
					// When the attacker is not a NormalPlayerController, only a target flagged as
					// the owning player can be hit.
					if(player.GetPlayerIsOwner() == false) {
						return;
					}
				}				

				if(GetColliderType() == COLLIDER_TYPE.HIT && playerObject.GetColliderType() == COLLIDER_TYPE.BODY) {
					//Check the attack lane
					if(attackOwner.CheckObjectInLane(player.GetGroundReference(), lowLaneY, upLaneY) == false) {
						return;
					}

					if(player.GenericHitConfirmation(energyBall_ball.attackInfo_myAttackInfo, attackOwner.GetFriendlyFireOn(), attackOwner.PlayerIsEnemy(), energyBall_ball.GetGroundReference())) {
						
						bool receiveConfirmation = player.ReceiveHit(GetCollider(), playerObject.GetCollider(), attackOwner, energyBall_ball.attackInfo_myAttackInfo, pointToAttack, false);
						// Unlike the boss branch, false is passed as the fourth ConfirmHit
						// argument for normal players.
						attackOwner.ConfirmHit(GetCollider(), playerObject.GetCollider(), player, false, receiveConfirmation);

						//--------
						energyBall_ball.ConfirmHit(true);
					}
				}			

			}
		}
		else if(itemInfo != null) {
			// Containers take hits only from HIT colliders, and owner checks are skipped.
			if(GetColliderType() == COLLIDER_TYPE.HIT && itemInfo.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER) {
				if(itemInfo.itemC_container != null) {
					//The Container is the owner of the power, so it can destroy itself. 
					//DO NOT need to verify the Owner Player

					lowLaneY = (lowLaneY < PlayerColliderInfo.C_f_boxLowerLane ? lowLaneY: PlayerColliderInfo.C_f_boxLowerLane);
					// Together with the line above, this widens the lane to cover the box lanes by
					// taking the smaller lower bound and the larger upper bound. For example, lane
					// 10..20 with box lane 5..15 becomes 5..20.
					upLaneY = (upLaneY > PlayerColliderInfo.C_f_boxUpperLane ? upLaneY : PlayerColliderInfo.C_f_boxUpperLane);
					bool inLane = itemInfo.itemC_container.CheckObjectInLane(energyBall_ball.GetGroundReference(), lowLaneY, upLaneY);
					if(inLane == false) {
						return;
					}
					// The owner's sprite is passed only when the owner has a player animation;
					// otherwise the container gets null.
					tk2dSprite attackOwnerSpriteR = null;					
					if(attackOwner.GetPlayerAnimation() != null) {
						attackOwnerSpriteR = attackOwner.GetPlayerAnimation().GetSprite();
					}
					itemInfo.itemC_container.ReceiveHit(energyBall_ball.GetGroundReference(), GetCollider(), attackOwnerSpriteR, energyBall_ball.attackInfo_myAttackInfo);					

					//--------
					attackOwner.ConfirmHit(GetCollider(), itemInfo.GetCollider(), null, true, true);
					energyBall_ball.ConfirmHit(true);
				}
			}
		}
	}

	/// <summary>
	/// Draws the box collider in the editor using this object's position, rotation and lossy scale,
	/// so the gizmo matches the collider. It shows a red wire outline and a translucent fill.
	/// </summary>
	private void OnDrawGizmos() {
		if(collider_boxCollider == null) {
			return;
		}
		Matrix4x4 rotationMatrix = Matrix4x4.TRS(this.transform.position, this.transform.rotation, this.transform.lossyScale);
		Gizmos.matrix = rotationMatrix;

		Gizmos.color = new Color(1, 0.2F, 0.2F);
	    Gizmos.DrawWireCube(Vector3.zero, collider_boxCollider.size);

	    Gizmos.color = new Color(1, 0, 0, 0.30F);
	    Gizmos.DrawCube(Vector3.zero, collider_boxCollider.size);
	
	}

}
