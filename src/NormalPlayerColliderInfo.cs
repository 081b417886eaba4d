/*
 * Resolves Unity trigger contacts for one collider of a normal player, choosing what to do from
 * this collider's type. Foot and item-hand colliders record or catch items. Hit colliders deliver
 * attacks to the listed enemy controller types, to other normal players, or to container items,
 * while grab colliders start grabs or land grab hits. Every contact first finds the owning
 * NormalPlayerController and ignores the contact while it is in RECEIVE_DAMAGE. ConfigureCollider
 * places and sizes the box from a sprite collider definition, and DisableCollider shrinks it to
 * zero; foot and item-hand boxes keep the fixed size set in Start.
 */
using UnityEngine;


public class NormalPlayerColliderInfo : PlayerColliderInfo {
	


	
	/// <summary>
	/// Only foot and item-hand colliders get a fixed box here, because ConfigureCollider returns
	/// before resizing them. A foot gets a 28 by 20 by 1 box and an item hand a 30 by 22 by 1 box,
	/// both placed 3 units up.
	/// </summary>
	public void Start()
	{
		if (GetColliderType() != COLLIDER_TYPE.FOOT && GetColliderType() != COLLIDER_TYPE.ITEM_HAND)
			return;
		
		Vector3 size = new Vector3(28,20, 1);
		Vector3 pos = new Vector3(0, 3, 0);
		
		if (GetColliderType() == COLLIDER_TYPE.ITEM_HAND)
		{
			size = new Vector3(30,22, 1);
		}
		
		// Size and position are applied only when a box collider exists; without one the object
		// keeps its authored placement.
		if (GetCollider() == null)
			return;
		
		
		
		GetCollider().size = size;
		gameObject.transform.localPosition = pos;
	}

	/// <summary>
	/// Each early return drops the whole contact, so a touch that arrives while the owner is taking
	/// damage is ignored entirely.
	/// </summary>
	override public void OnTriggerEnter(Collider collider)
	{	
		

		if (GetPlayerController() == null)
			return;

		if ((GetPlayerController() as NormalPlayerController) == null)
			return;
		
		NormalPlayerController dad = (NormalPlayerController)GetPlayerController();
		
		if (dad == null)
			return;

		if (dad.GetPlayerState () == NormalPlayerController.PLAYER_STATE.RECEIVE_DAMAGE)
						return;
		
		// The lane band starts from the base-class constants. If the last attack's configuration
		// enables a custom lane, both bounds are replaced. The band is used later for player and
		// container depth checks.
		float lowerLane = PlayerColliderInfo.C_f_contactLowerLane;
		float upperLane = PlayerColliderInfo.C_f_contactUpperLane;
		
		if (dad.GetLastAttackInfo () != null && dad.GetLastAttackInfo ().GetAttackConfigurations() != null && dad.GetLastAttackInfo ().GetAttackConfigurations().b_enableCustomLane == true) {
						lowerLane = dad.GetLastAttackInfo().GetAttackConfigurations().f_lowerLane;
						upperLane = dad.GetLastAttackInfo().GetAttackConfigurations().f_upperLane;
				}
		if (GetColliderType() == COLLIDER_TYPE.GROUND_REFERENCE) {					
				}
		else if (GetColliderType () == COLLIDER_TYPE.FOOT) {
			// A foot touching an item body records that item as the one under the foot, unless it
			// is blocked or already in use. OnTriggerExit and OnDisable clear it again.
			ItemColliderInfo itemCollider = collider.gameObject.GetComponent<ItemColliderInfo>();
			if(itemCollider != null && itemCollider.GetItem() != null && itemCollider.enum_type == ItemColliderInfo.COLLIDER_TYPE.BODY )
			{
				
				if (dad != null && !itemCollider.GetItem().GetBlockedItem() &&  !itemCollider.GetItem().GetItemInUse()) 
					dad.SetItemInFoot(itemCollider.GetItem());

			}

		}	
		else if (GetColliderType () == COLLIDER_TYPE.ITEM_HAND ) 
		{
			ItemColliderInfo itemCollider = collider.gameObject.GetComponent<ItemColliderInfo>();
			if(itemCollider != null && itemCollider.GetItem() != null)
			{
				// The hand catches an item only if it is neither blocked nor in use and
				// GetItemIsOwner is true.
				if (dad != null && !itemCollider.GetItem().GetBlockedItem() && !itemCollider.GetItem().GetItemInUse() && itemCollider.GetItem().GetItemIsOwner()) 
					dad.CatchItem(itemCollider.GetItem());		
			}
		}			
		else 
		{	
			// Both components are read so the other object is handled first as a player collider
			// and, only if it has none, as a container item.
			PlayerColliderInfo otherPlayer = collider.gameObject.GetComponent<PlayerColliderInfo>();
			ItemColliderInfo otherItem = collider.gameObject.GetComponent<ItemColliderInfo>();
			
			if (otherPlayer != null) 
			{
				if(otherPlayer.GetPlayerController() == null)
					return;


				// These enemy controller types take this branch. Any other controller, such as
				// another NormalPlayerController, goes to the else branch below.
				if (otherPlayer.GetPlayerController() as HardIzzyController != null || otherPlayer.GetPlayerController() as EspirroController != null || otherPlayer.GetPlayerController() as JujurandirController != null    
				    || otherPlayer.GetPlayerController() as CyberBrunoController != null || otherPlayer.GetPlayerController() as SrRobertoController != null 
				    || otherPlayer.GetPlayerController() as BossController != null || otherPlayer.GetPlayerController() as BigBossController != null)
				{				   
					
					PlayerController enemy = otherPlayer.GetPlayerController();

						// Only the owning instance of this player applies hits to these enemies.
						if(!dad.GetPlayerIsOwner())
							return;

					// This flag is passed to ConfirmHit. It stays false for special-area and blitz
					// attacks, and for a SrRobertoController that is already in RECEIVE_DAMAGE.
					bool updateEnemiesInScreen = false;
					if(dad.GetLastAttackInfo() != null)
					{
						if(dad.GetLastAttackInfo().enum_attackType != AttackInfo.ATTACK_TYPE.SPECIAL_AREA  && dad.GetLastAttackInfo().enum_attackType != AttackInfo.ATTACK_TYPE.BLITZ_KICK && dad.GetLastAttackInfo().enum_attackType != AttackInfo.ATTACK_TYPE.BLITZ_PUNCH)
						{
							updateEnemiesInScreen = true;


							if(otherPlayer.GetPlayerController() as SrRobertoController != null)
							{
								SrRobertoController SrRoberto = (SrRobertoController)otherPlayer.GetPlayerController();
								if(SrRoberto.GetPlayerState() == SrRobertoController.PLAYER_STATE.RECEIVE_DAMAGE)
									updateEnemiesInScreen = false;
							}
						}

					}
					
					if (GetColliderType() == COLLIDER_TYPE.HIT) 
					{						
						if(dad.GetLastAttackInfo() == null)
							return;

						if(otherPlayer.GetColliderType() == COLLIDER_TYPE.BODY)
						{
							// A stunned player can deal only the stun-air damage attack. That
							// needs GetStunAirDamage set, the player in the air, and a target
							// other than GetBadPlayer. The return below also stops a stunned
							// player from landing its last attack.
							if(dad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN)
							{
								if(dad.GetStunAirDamage() && dad.InAir && dad.info_damage.attackInfo_stunAirDamage != null && dad.GetBadPlayer() != null && dad.info_damage.attackInfo_stunAirDamage.GetAttackConfigurations() != null)
								{

										if(dad.GetBadPlayer() != enemy)
										{
											if(enemy.GenericHitConfirmation(dad.info_damage.attackInfo_stunAirDamage, true, dad.PlayerIsEnemy(), dad.GetGroundReference()))
											{
												dad.ConfirmHit(GetCollider(), otherPlayer.GetCollider(), enemy, true);
												
												enemy.ReceiveHit(GetCollider(), otherPlayer.GetCollider(), dad, dad.info_damage.attackInfo_stunAirDamage, dad.transform.position, false);
												
											}
										}
								}
								return;
							}
						



							// GenericHitConfirmation decides from friendly fire, the attacker's
							// side and its ground reference whether the last attack lands; the
							// per-type handling runs only if it does.
							if(enemy.GenericHitConfirmation(dad.GetLastAttackInfo(), dad.GetFriendlyFireOn(), dad.PlayerIsEnemy(), dad.GetGroundReference()))
							{
										if (enemy as EspirroController != null) {
												EspirroController Espirro = (EspirroController)otherPlayer.GetPlayerController ();
			
												if (otherPlayer as EspirroColliderInfo == null)
														return;								
												EspirroColliderInfo EspirroCollider = (EspirroColliderInfo)otherPlayer;
												if (EspirroCollider == null || Espirro == null)
														return;
			
												

												bool hitConfirmation = false;
												// For air kicks and air punches on an Espirro
												// collider with b_evandrinho set, offline play calls
												// SpecialReceiveHit and online play calls the
												// ordinary ReceiveHit.
												if(dad.GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.AIR_KICK || dad.GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.AIR_PUNCH )
												{
													if(EspirroCollider.b_evandrinho)
													{
														if(!GameState.isOnline)
														{
															hitConfirmation = Espirro.SpecialReceiveHit(GetCollider(), otherPlayer.GetCollider(), dad, dad.GetLastAttackInfo(),dad.transform.position);
														}
														else
															hitConfirmation = Espirro.ReceiveHit(GetCollider(), otherPlayer.GetCollider(), dad, dad.GetLastAttackInfo(),dad.transform.position);
													}
													else
													{
														hitConfirmation = Espirro.ReceiveHit(GetCollider(), otherPlayer.GetCollider(), dad, dad.GetLastAttackInfo(),dad.transform.position);
													}
												}
												else
												{
													hitConfirmation = Espirro.ReceiveHit (GetCollider (), otherPlayer.GetCollider (), dad, dad.GetLastAttackInfo (), dad.transform.position);
												}
												// The ReceiveHit result and updateEnemiesInScreen
												// are both handed to ConfirmHit.
												dad.ConfirmHit (GetCollider (), otherPlayer.GetCollider (), enemy, true, hitConfirmation, updateEnemiesInScreen);
										} else if(enemy as BigBossController != null) 
										{
										BigBossController BigBoss = (BigBossController)otherPlayer.GetPlayerController ();
											if (otherPlayer as BigBossColliderInfo == null)
													return;								
											BigBossColliderInfo BossCollider = (BigBossColliderInfo)otherPlayer;
											if (BossCollider == null || BigBoss == null)
													return;

										// HitLeftArm is told whether the left hand was touched
										// before the per-part check runs. The head flag is checked
										// before the left hand, and any other boss collider counts
										// as the right hand.
										BigBoss.HitLeftArm(BossCollider.b_leftHand);
	
										bool confirmHit = false;
										if(BossCollider.b_head)
										{
											confirmHit = BigBoss.CheckHeadConfirmation(dad.GetLastAttackInfo(), dad.GetFriendlyFireOn(), dad.PlayerIsEnemy(), dad.GetGroundReference());
										}else if(BossCollider.b_leftHand){
											confirmHit = BigBoss.CheckLeftHandConfirmation(dad.GetLastAttackInfo(), dad.GetFriendlyFireOn(), dad.PlayerIsEnemy(), dad.GetGroundReference());
										}else{
											confirmHit =  BigBoss.CheckRightHandConfirmation(dad.GetLastAttackInfo(), dad.GetFriendlyFireOn(), dad.PlayerIsEnemy(), dad.GetGroundReference());
										}
											if(confirmHit)
										{

												// A head hit, or a boss in LOCOMOTION or WALK, takes
												// damage only through ReceiveHitFake and only from
												// air kicks or punches; ground attacks in that case
												// confirm nothing. In other states the ordinary
												// ReceiveHit is used.
												if(BossCollider.b_head || BigBoss.GetPlayerState() == BigBossController.PLAYER_STATE.LOCOMOTION || BigBoss.GetPlayerState() == BigBossController.PLAYER_STATE.WALK)
												{
												

													if(dad.GetLastAttackInfo() != null){
														if(dad.GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.AIR_KICK || dad.GetLastAttackInfo().enum_attackType == AttackInfo.ATTACK_TYPE.AIR_PUNCH )
														{
															bool hitConfirmation = false;
															hitConfirmation =  BigBoss.ReceiveHitFake(GetCollider(), otherPlayer.GetCollider(), dad, dad.GetLastAttackInfo(),dad.transform.position, BossCollider.b_head);
															dad.ConfirmHit (GetCollider (), otherPlayer.GetCollider (), enemy, true, hitConfirmation, updateEnemiesInScreen);
														}
													}

												}else{

													bool hitConfirmation = false;
												
													hitConfirmation =  enemy.ReceiveHit(GetCollider(), otherPlayer.GetCollider(), dad, dad.GetLastAttackInfo(),dad.transform.position);
													
													dad.ConfirmHit (GetCollider (), otherPlayer.GetCollider (), enemy, true, hitConfirmation, updateEnemiesInScreen);
												}
										}
										} else {													


												// Every other enemy type takes the plain ReceiveHit
												// path.
												bool hitConfirmation = enemy.ReceiveHit(GetCollider(), otherPlayer.GetCollider(), dad, dad.GetLastAttackInfo(),dad.transform.position);
												dad.ConfirmHit (GetCollider (), otherPlayer.GetCollider (), enemy, true, hitConfirmation, updateEnemiesInScreen);
							



				
										}

									

							}
						}

	
					}
				}else {
					if(otherPlayer.GetPlayerController() as NormalPlayerController != null)
					{
							
							NormalPlayerController enemy = (NormalPlayerController)otherPlayer.GetPlayerController();
							
							// For player-versus-player contacts, this flag marks a non-owning copy
							// in online play when friendly fire or versus mode is on. Such a copy
							// skips grabs and grab hits, and confirms body hits without calling
							// ReceiveHit.
							bool updateEnemiesInScreen = false;
							if(GameState.isOnline == true && dad.GetNetworkEventManager() != null)
							{
								if (dad.GetNetworkEventManager().IsFriendlyFireOn || GameState.currentPlayMode == GameState.Game_Mode.VERSUS) {
									if(!dad.GetPlayerIsOwner())
										updateEnemiesInScreen = true;
								}
							}

							// A player never interacts with its own colliders.
							if(enemy != dad)
							{
							// The lane check tests the other player's ground reference against the
							// band worked out above. It gates grabs and body hits but not grab
							// hits.
							bool laneConfirmation = dad.CheckObjectInLane(enemy.GetGroundReference(), lowerLane, upperLane, false);
	
						if (GetColliderType() == COLLIDER_TYPE.GRAB_HAND) {
							if(updateEnemiesInScreen)
								return;

							// This side and owner test picks which instance starts the grab. An
							// enemy-side attacker acts when the target is owned here; a non-enemy
							// attacker acts when it is itself owned here.
							if (((dad.PlayerIsEnemy() && enemy.GetPlayerIsOwner ()) || (!dad.PlayerIsEnemy() && dad.GetPlayerIsOwner () )) && laneConfirmation) {
									if (otherPlayer.GetColliderType () == COLLIDER_TYPE.GRAB_AREA) {

									if(!dad.GetPlayerIsOwner() && !dad.PlayerIsEnemy())
										return;

										// A grab needs both players on the ground, a target that
										// is not stunned, recovering, captured or invincible, and
										// a grabber that is not already grabbing. Only players on
										// opposite sides grab each other.
										if (enemy.GetPlayerState () != NormalPlayerController.PLAYER_STATE.STUN 
										    && enemy.GetPlayerState () != NormalPlayerController.PLAYER_STATE.RECOVERY 
										    && enemy.GetPlayerState () != NormalPlayerController.PLAYER_STATE.CAPTURED 
										    && dad.GetPlayerState () != NormalPlayerController.PLAYER_STATE.GRAB
										    && enemy.GetInvincibilityTime () <= 0 && enemy.InAir == false && dad.InAir == false) {
										if(((dad.PlayerIsEnemy() && enemy.PlayerIsEnemy()) || (!dad.PlayerIsEnemy() && !enemy.PlayerIsEnemy())))
										{
										}else if((dad.PlayerIsEnemy() && !enemy.PlayerIsEnemy()) || (!dad.PlayerIsEnemy() && enemy.PlayerIsEnemy()))
										{
														dad.GrabPlayer (enemy, false);
										}


										}
								}
				
							}
						
						} else if (GetColliderType () == COLLIDER_TYPE.HIT) {
						
						
									if (otherPlayer.GetColliderType () == COLLIDER_TYPE.BODY) {
											
											if(!laneConfirmation)
												return;

											// As in the enemy branch, a stunned player can only
											// deal the stun-air damage attack, and the return
											// blocks its last attack.
											if(dad.GetPlayerState() == NormalPlayerController.PLAYER_STATE.STUN)
											{
												if(dad.GetStunAirDamage() && dad.InAir && dad.info_damage.attackInfo_stunAirDamage != null && dad.GetBadPlayer() != null && dad.info_damage.attackInfo_stunAirDamage.GetAttackConfigurations() != null)
												{
													
													if(dad.GetBadPlayer() != enemy)
													{
														if(enemy.GenericHitConfirmation(dad.info_damage.attackInfo_stunAirDamage, true, dad.PlayerIsEnemy(), dad.GetGroundReference()))
														{
															
															bool hitConfirmation = enemy.ReceiveHit(GetCollider(), otherPlayer.GetCollider(), dad, dad.info_damage.attackInfo_stunAirDamage, dad.transform.position, false);
															
															dad.ConfirmHit(GetCollider(), otherPlayer.GetCollider(), enemy, true, hitConfirmation);
															
														}
													}
												}
												return;
											}

										if(dad.GetLastAttackInfo() == null)
											return;

										if (enemy.GenericHitConfirmation (dad.GetLastAttackInfo (), dad.GetFriendlyFireOn (), dad.PlayerIsEnemy (), dad.GetGroundReference ())) {
							
												bool hitConfirmation = false;

												if(!updateEnemiesInScreen == true)
												{
													hitConfirmation = enemy.ReceiveHit (GetCollider (), otherPlayer.GetCollider (), dad, dad.GetLastAttackInfo (), dad.transform.position, false);				
																		
												}
												else
												{
													hitConfirmation = true;	
												}
												
												dad.ConfirmHit (GetCollider (), otherPlayer.GetCollider (), enemy, true, hitConfirmation);

												
										
										}
										}
						} else if (GetColliderType () == COLLIDER_TYPE.GRAB_HIT && updateEnemiesInScreen == false) {
						

								// A grab hit lands only on the player this one currently holds,
								// and only across sides or with friendly fire on.
								if (otherPlayer.GetColliderType () == COLLIDER_TYPE.BODY && dad.GetPlayerCapturedByMe() == enemy ) {
									if(dad.GetFriendlyFireOn() || (dad.PlayerIsEnemy() && !enemy.PlayerIsEnemy()) || (!dad.PlayerIsEnemy() && enemy.PlayerIsEnemy() ))
									{
										dad.ConfirmHit(GetCollider(), otherPlayer.GetCollider(), enemy, true);
										enemy.ReceiveHit(GetCollider(), otherPlayer.GetCollider(), dad, dad.GetLastAttackInfo(),dad.transform.position, false);
									}
											
								}
						}
				}
					}
			}
			} else if(otherItem != null && GetColliderType () == COLLIDER_TYPE.HIT)
			{
				if(!dad.GetPlayerIsOwner())
					return;

				// A container hit widens the lane band to cover the box constants. For example, a
				// band of 2..5 with box bounds 1..4 becomes 1..5.
				if(otherItem.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER && otherItem.itemC_container != null)
				{
					lowerLane = Mathf.Min(lowerLane, PlayerColliderInfo.C_f_boxLowerLane);
					upperLane = Mathf.Max(upperLane, PlayerColliderInfo.C_f_boxUpperLane);

					bool laneConfirmation = otherItem.itemC_container.CheckObjectInLane(dad.GetGroundReference(), lowerLane, upperLane);
					if(!laneConfirmation)
						return;

					// The sprite is optional; null is passed when the player has no animation
					// component.
					tk2dSprite sprite = null;
					if(dad.GetPlayerAnimation() != null)
						sprite = dad.GetPlayerAnimation().GetSprite();

					otherItem.itemC_container.ReceiveHit(dad.GetGroundReference(), GetCollider(), sprite, dad.GetLastAttackInfo(), false, false);
					// ConfirmHit gets a null target because the container is not a player.
					dad.ConfirmHit(GetCollider(), otherItem.GetCollider(), null, true);
				}
			}
		}
	}

	override public void OnTriggerExit(Collider collider)
	{	
		// Only foot colliders react on exit. Leaving any item body clears the item under the foot,
		// whichever item was recorded.
		switch (GetColliderType()) {
		case COLLIDER_TYPE.FOOT:
		{
				if(GetPlayerController() == null)
					return;

				ItemColliderInfo itemCollider = collider.gameObject.GetComponent<ItemColliderInfo>();
				if(itemCollider != null && itemCollider.GetItem() != null && itemCollider.enum_type == ItemColliderInfo.COLLIDER_TYPE.BODY && GetPlayerController() as NormalPlayerController != null )
				{
					NormalPlayerController dad = (NormalPlayerController)GetPlayerController();
					dad.SetItemInFoot(null);
			
					
				}
				break;
		}

				
				
	  }
	}

	public void OnDisable()
	{
		// Disabling a foot collider clears the item under the foot, so no item stays recorded
		// while the foot cannot sense it.
		switch (GetColliderType()) {
				
		case COLLIDER_TYPE.FOOT:
		{
			if(GetPlayerController() == null)
				return;

			if(GetPlayerController() as NormalPlayerController != null )
			{
				NormalPlayerController dad = (NormalPlayerController)GetPlayerController();
				dad.SetItemInFoot(null);
				
				
			}
			break;
		}
			
			
			
		}
	}
	
	/// <summary>
	/// The collider is marked in use before the foot and item-hand return, so those are activated
	/// but keep the box from Start. Other colliders get the definition's origin and size multiplied
	/// by scaleFactor on each axis.
	/// </summary>
	override public void ConfigureCollider(tk2dSpriteColliderDefinition colliderDefinition, Vector3 scaleFactor, bool orientation, bool firstOrientationIsRight)
	{
		if(colliderDefinition == null)
			return;

		if(GetCollider() == null)
			return;
		
		SetColliderInUse();

		if(GetColliderType() == COLLIDER_TYPE.FOOT || GetColliderType() == COLLIDER_TYPE.ITEM_HAND)
			return;

		
		Vector3 normalized = scaleFactor;
		float posX = colliderDefinition.origin.x * normalized.x;
		float angle = colliderDefinition.angle;
		
		// Facing left mirrors x and the angle, and a first orientation of left flips the angle
		// again. For example, angle 10 with both flags false ends at 10, while posX stays negated.
		if (orientation == false){
			posX = -posX;
			angle = -angle;
		}
		
		
		if(firstOrientationIsRight == false)
		{
			angle = -angle;
		}
		
		
		Vector3 pos = new Vector3(posX, colliderDefinition.origin.y * normalized.y, colliderDefinition.origin.z * normalized.z);
		gameObject.transform.localPosition = pos;
		GetCollider().size = new Vector3 (colliderDefinition.Size.x * normalized.x, colliderDefinition.Size.y * normalized.y, colliderDefinition.Size.z * normalized.z);
		// This sets the world rotation directly, so the parent's rotation does not add to it.
		gameObject.transform.rotation = Quaternion.Euler(0, 0, angle);
		
		

	}
	
	override public void SetColliderInUse()
	{
		b_colliderInUse = true;
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Does nothing without a box collider. Otherwise it clears the in-use flag and shrinks the box
	/// to zero at the origin without deactivating the object; foot and item-hand boxes keep their
	/// size.
	/// </summary>
	override public void DisableCollider()
	{
		if(collider_boxCollider == null)
			return;
		
		b_colliderInUse = false;


			if(GetColliderType() != COLLIDER_TYPE.FOOT && GetColliderType() != COLLIDER_TYPE.ITEM_HAND)
			{
				collider_boxCollider.size = new Vector3(0, 0, 0);
				collider_boxCollider.center = new Vector3(0, 0, 0);
			}



	}
}
