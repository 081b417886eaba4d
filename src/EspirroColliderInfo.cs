/*
 * Resolves Espirro's trigger contacts by applying his last attack to either a normal player or an
 * item container. It first sets a vertical lane window: -11 to 9 by default, replaced by the
 * attack's custom lane when enabled. A player is hit only when both colliders are of HIT type, the
 * target reports ownership and GenericHitConfirmation accepts. A container is hit only after the
 * lane is widened to cover the box lanes and the container is inside it.
 */
using UnityEngine;
 
public class EspirroColliderInfo : PlayerColliderInfo
{
    #region VARIABLES

    public bool b_evandrinho;

	#endregion

    #region EVENTS

    public override void OnTriggerEnter(Collider collider) 
	{
		if(GetPlayerController() == null)
		{
			return;
		}
		
		if(GetPlayerController() is EspirroController == false)
		{
			return;
		}
		
		EspirroController espirro = (EspirroController)GetPlayerController();

		NormalPlayerColliderInfo normalPlayerColInfo = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();
		ItemColliderInfo itemCol = collider.gameObject.GetComponent<ItemColliderInfo>();

		// These defaults apply unless the last attack exists, has configurations and enables a
		// custom lane.
		float f_lower = -11f;
		float f_upper = 9f;
		if(espirro.GetLastAttackInfo() != null)
		{
			if(espirro.GetLastAttackInfo().GetAttackConfigurations() != null)
			{
				if(espirro.GetLastAttackInfo().GetAttackConfigurations().b_enableCustomLane)
				{
					f_lower = espirro.GetLastAttackInfo().GetAttackConfigurations().f_lowerLane;
					f_upper = espirro.GetLastAttackInfo().GetAttackConfigurations().f_upperLane;
				}
			}
		}
		
		// The player component is checked first, so an object carrying both components is treated
		// only as a player.
		if(normalPlayerColInfo != null)
		{
			if(normalPlayerColInfo.GetPlayerController() == null)
			{
				return;
			}
			
			if(normalPlayerColInfo.GetPlayerController() is NormalPlayerController == false)
			{
				return;
			}

			NormalPlayerController normalPlayer = (NormalPlayerController)normalPlayerColInfo.GetPlayerController();

            COLLIDER_TYPE colliderType = GetColliderType();
			
		    switch(colliderType)
		    {
			    case COLLIDER_TYPE.HIT:
				    if(normalPlayerColInfo.GetColliderType() == COLLIDER_TYPE.HIT)
				    {
					    if(normalPlayer.GetPlayerIsOwner())
					    {
						    // GenericHitConfirmation gets the attack plus Espirro's friendly-fire
						    // flag, enemy flag and ground reference, and decides whether the hit
						    // lands.
						    if(normalPlayer.GenericHitConfirmation(espirro.GetLastAttackInfo(), espirro.GetFriendlyFireOn(), espirro.PlayerIsEnemy(), espirro.GetGroundReference()))
						    {
							    // Espirro confirms the hit before the target receives it; the
							    // target also gets Espirro's current world position.
							    espirro.ConfirmHit(GetCollider(), normalPlayerColInfo.GetCollider(), normalPlayer, true);
							    normalPlayer.ReceiveHit(GetCollider(), normalPlayerColInfo.GetCollider(), espirro, espirro.GetLastAttackInfo(), espirro.transform.position, false);
						    }
					    }
				    }
				    break;
		    }
		}
		else if(itemCol != null)
		{
			if(GetColliderType() == COLLIDER_TYPE.HIT)
			{
				if(itemCol.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER)
				{
					if(itemCol.itemC_container != null)
					{
						// The lane can only widen: take the lower of the two bottoms and the
						// higher of the two tops, e.g. a default -11 against a box lower bound of
						// -5 stays -11.
						f_lower = f_lower < PlayerColliderInfo.C_f_boxLowerLane ? f_lower : PlayerColliderInfo.C_f_boxLowerLane;
                        f_upper = f_upper > PlayerColliderInfo.C_f_boxUpperLane ? f_upper : PlayerColliderInfo.C_f_boxUpperLane;
						
						bool b_onLane = itemCol.itemC_container.CheckObjectInLane(espirro.GetGroundReference(), f_lower, f_upper);

						if(b_onLane == false)
						{
							return;
						}

						tk2dSprite spr = null;
						if(espirro.GetPlayerAnimation() != null)
						{
							spr = espirro.GetPlayerAnimation().GetSprite();
						}

						itemCol.itemC_container.ReceiveHit(espirro.GetGroundReference(), GetCollider(), spr, espirro.GetLastAttackInfo(), false);
						// No player is passed when confirming a container hit, and the last
						// argument is false.
						espirro.ConfirmHit(GetCollider(), itemCol.GetCollider(), null, false);
					}
				}
			}
		}
	}

	public override void OnTriggerExit(Collider collider) 
	{
	}

	#endregion
}
