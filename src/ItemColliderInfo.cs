/*
 * Turns trigger contacts of an item into hits on bosses, other players and breakable containers.
 * Awake sets up a trigger box collider on the combat layer. For HIT colliders it also adds a
 * kinematic rigidbody so that Unity raises trigger events. OnTriggerEnter runs only on the client
 * that owns the item. It picks a vertical lane range, then branches on what was touched, calling
 * ReceiveHit on the target and ConfirmHit on the weapon once the target's confirmation passes.
 * SetColliderInUse and DisableCollider toggle an in-use flag, and disabling shrinks the box to
 * zero instead of removing it.
 */
using UnityEngine;

public class ItemColliderInfo : MonoBehaviour
{
	[Header("Supporting")]
    public ItemContainer itemC_container;
    public Item item_myItem;
	/// <summary>
	/// BODY and CONTAINER colliders never deal hits from OnTriggerEnter; CONTAINER is the kind an
	/// item strikes to damage an ItemContainer.
	/// </summary>
	public COLLIDER_TYPE enum_type;
	private BoxCollider collider_boxCollider;
	/// <summary>
	/// Set by SetColliderInUse and cleared by DisableCollider; nothing else in this class reads it
	/// besides GetColliderInUse.
	/// </summary>
	private bool b_colliderInUse;
	
	private void Awake()
	{
		// Every instance moves to the Combat_Colliders layer, whatever the prefab set, so
		// layer-based collision filtering applies to all of them.
		gameObject.layer = LayerMask.NameToLayer("Combat_Colliders");
		collider_boxCollider = gameObject.GetComponent<BoxCollider>();
		if (collider_boxCollider == null)
		{
		    collider_boxCollider = gameObject.AddComponent<BoxCollider>();
		}
		
	    // Unity only raises trigger callbacks when one of the two colliders has a rigidbody.
	    // Giving HIT colliders a kinematic, gravity-free one lets them detect contacts without
	    // being pushed by physics.
	    if (enum_type == COLLIDER_TYPE.HIT)
        {
            Rigidbody rigidbody_rigidbody = gameObject.GetComponent<Rigidbody>();
            if (rigidbody_rigidbody == null)
            {
                rigidbody_rigidbody = gameObject.AddComponent<Rigidbody>();
            }
            rigidbody_rigidbody.isKinematic = true;
            rigidbody_rigidbody.useGravity = false;
            rigidbody_rigidbody.mass = 0.01f;
            rigidbody_rigidbody.drag = 0;
            rigidbody_rigidbody.angularDrag = 0;
        }
	    // The collider is always a trigger, so contacts arrive through OnTriggerEnter and never as
	    // solid collisions.
	    collider_boxCollider.isTrigger = true;
	}
	
	private void OnTriggerEnter(Collider collider)
	{
	    // Only HIT colliders with an item attached go on; body and container colliders are passive
	    // receivers.
	    if (enum_type == COLLIDER_TYPE.BODY || enum_type == COLLIDER_TYPE.CONTAINER || item_myItem == null)
	    {
	        return;
	    }
	    
	    // Hits are resolved only where the item is owned, so one client decides each hit instead
	    // of every client that sees the contact.
	    if (!item_myItem.GetItemIsOwner())
	    {
	        return;
	    }
	    
        PlayerColliderInfo playerCollider_other = collider.gameObject.GetComponent<PlayerColliderInfo>();
        ItemColliderInfo itemCollider_other = collider.gameObject.GetComponent<ItemColliderInfo>();
        NormalPlayerController item_owner = item_myItem.GetPlayerOwner();

        if (item_owner == null)
        {
            return;
        }
	    
		// Lanes are the allowed vertical offsets between the two ground positions. These defaults
		// are replaced below when the weapon's throw attack enables a custom lane.
		float f_lowerLane = PlayerColliderInfo.C_f_contactLowerLane;
		float f_upperLane = PlayerColliderInfo.C_f_contactUpperLane;
        if (item_myItem != null && item_myItem is ItemWeapon)
        {
            ItemWeapon weapon_weapon = (ItemWeapon) item_myItem;

            if (weapon_weapon.attackInfo_throwItem != null)
            {
                if (weapon_weapon.attackInfo_throwItem.GetAttackConfigurations() != null)
                {
                    if (weapon_weapon.attackInfo_throwItem.GetAttackConfigurations().b_enableCustomLane)
                    {
                        f_lowerLane = weapon_weapon.attackInfo_throwItem.GetAttackConfigurations().f_lowerLane;
                        f_upperLane = weapon_weapon.attackInfo_throwItem.GetAttackConfigurations().f_upperLane;
                    }
                }
            }
        }
		
        // Hurting Player
        if (playerCollider_other != null)
        {
            if (playerCollider_other.GetPlayerController() == null)
            {
                return;
            }
            
            // Boss branch: the target must share the owner's lane, the touched collider must be a
            // BODY collider and the item a weapon before any hit is tried.
            if (playerCollider_other.GetPlayerController() is HardIzzyController 
                || playerCollider_other.GetPlayerController() is EspirroController
                || playerCollider_other.GetPlayerController() is JujurandirController
                || playerCollider_other.GetPlayerController() is CyberBrunoController
                || playerCollider_other.GetPlayerController() is SrRobertoController
                || playerCollider_other.GetPlayerController() is BossController
                || playerCollider_other.GetPlayerController() is BigBossController)
            {
                // Boss Fight
                PlayerController player_other = playerCollider_other.GetPlayerController();

                bool b_inLane = item_owner.CheckObjectInLane(player_other.GetGroundReference(), f_lowerLane, f_upperLane, false);

                if (!b_inLane)
                {
                    return;
                }
                
                if (playerCollider_other.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.BODY && item_myItem is ItemWeapon)
                {
                    ItemWeapon weapon_weapon = (ItemWeapon) item_myItem;
                    // The hit position is the target's position shifted on x: 1000 to the left
                    // when the weapon faces right (x − 1000), and 1000 to the right when it faces
                    // left (x − 1000 + 2000 = x + 1000).
                    Vector3 v2_hitPosition = playerCollider_other.transform.position;
                    v2_hitPosition.x -= 1000f;
                    
                    if (!weapon_weapon.OrientationIsRight)
                    {
                        v2_hitPosition.x += 2000f;
                    }
                    
                    bool b_confirmHit = true;
                    
                    // GenericHitConfirmation on the target gates everything below; when it fails,
                    // neither ReceiveHit nor ConfirmHit runs.
                    if (player_other.GenericHitConfirmation(weapon_weapon.attackInfo_throwItem, item_owner.GetFriendlyFireOn(), item_owner.PlayerIsEnemy(), weapon_weapon.GetGroundReference()))
                    {
                        if (player_other is BigBossController)
                    	{
                            BigBossController bossController_boss = (BigBossController) playerCollider_other.GetPlayerController();

                            if (!(playerCollider_other is BigBossColliderInfo))
                            {
                                return;
                            }
                            
                            BigBossColliderInfo bossCollider_playerC = (BigBossColliderInfo) playerCollider_other;
                            if (bossCollider_playerC == null || bossController_boss == null)
                            {
                                return;
                            }
                            
                            // Runs before the part-specific confirmation below, with the flag
                            // telling the boss whether its left hand was touched.
                            bossController_boss.HitLeftArm(bossCollider_playerC.b_leftHand);
                            
                            bool b_confirmed = false;
                            
                            // We use a pre confirmation because otherwise the player would hit the counter-attack part of
                            // the hit
                            if (bossCollider_playerC.b_head)
                            {
                                b_confirmed = bossController_boss.CheckHeadConfirmation(weapon_weapon.attackInfo_throwItem, item_owner.GetFriendlyFireOn(), item_owner.PlayerIsEnemy(), weapon_weapon.GetGroundReference());
                            }
                            else if (bossCollider_playerC.b_leftHand)
                            {
                                b_confirmed = bossController_boss.CheckLeftHandConfirmation(weapon_weapon.attackInfo_throwItem, item_owner.GetFriendlyFireOn(), item_owner.PlayerIsEnemy(), weapon_weapon.GetGroundReference());
                            }
                            else
                            {
                                b_confirmed = bossController_boss.CheckRightHandConfirmation(weapon_weapon.attackInfo_throwItem, item_owner.GetFriendlyFireOn(), item_owner.PlayerIsEnemy(), weapon_weapon.GetGroundReference());
                            }
                            
                            if (b_confirmed)
                            {
                                // A confirmed hit on the head, or on the boss while it is IDLE or
                                // WALK, is not passed to ReceiveHit and also skips ConfirmHit on
                                // the weapon. Only hands struck in other states take damage.
                                if (bossCollider_playerC.b_head || bossController_boss.GetPlayerState() == BigBossController.PLAYER_STATE.IDLE || bossController_boss.GetPlayerState() == BigBossController.PLAYER_STATE.WALK)
                                {
                                    b_confirmHit = false;
                                }
                                else
                                {
                                    player_other.ReceiveHit(GetCollider(), playerCollider_other.GetCollider(), weapon_weapon.GetPlayerOwner(), weapon_weapon.attackInfo_throwItem, v2_hitPosition);
                                }
                            }
                            else
                            {
                                b_confirmHit = false;
                            }
                        }
                        else
                        {
                            // Bosses other than BigBossController take the hit directly once
                            // GenericHitConfirmation passes.
                            player_other.ReceiveHit(GetCollider(), playerCollider_other.GetCollider(), weapon_weapon.GetPlayerOwner(), weapon_weapon.attackInfo_throwItem, v2_hitPosition);
                        }
                        
                        if (b_confirmHit)
                        {
                            // ConfirmHit receives the weapon's damage and the contact point
                            // between the two colliders, taken from
                            // PlayerController.GetPointOfContact.
                            weapon_weapon.ConfirmHit(weapon_weapon.f_hitDamage, true, PlayerController.GetPointOfContact(GetCollider(), playerCollider_other.GetCollider()));
                        }
                    }
                }
            }
            else if (playerCollider_other.GetPlayerController() is NormalPlayerController)
            {
                NormalPlayerController player_other = (NormalPlayerController) playerCollider_other.GetPlayerController();
                
                // A weapon never hits its own owner or anyone while it is dropping, and only BODY
                // colliders of the other player count.
                if (item_owner != null && player_other != item_owner && !item_myItem.GetInDrop() && playerCollider_other.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.BODY && item_myItem is ItemWeapon)
                {
                    ItemWeapon itemWeapon_weapon = (ItemWeapon) item_myItem;
                    
                    if (itemWeapon_weapon == null)
                    {
                        return;
                    }
                    
                    if (!player_other.GenericHitConfirmation(itemWeapon_weapon.attackInfo_throwItem, item_owner.GetFriendlyFireOn(), item_owner.PlayerIsEnemy(), itemWeapon_weapon.GetGroundReference()))
                    {
                        return;
                    }
                    
                    // Same x shift as in the boss branch: 1000 behind or in front of the target,
                    // depending on the weapon's facing.
                    Vector3 v2_hitPosition = playerCollider_other.transform.position;
                    v2_hitPosition.x -= 1000f;
                    
                    if (!itemWeapon_weapon.OrientationIsRight)
                    {
                        v2_hitPosition.x += 2000f;
                    }
                    
                    player_other.ReceiveHit(GetCollider(), playerCollider_other.GetCollider(), itemWeapon_weapon.GetPlayerOwner(), itemWeapon_weapon.attackInfo_throwItem, v2_hitPosition);
                    itemWeapon_weapon.ConfirmHit(itemWeapon_weapon.f_hitDamage, true, PlayerController.GetPointOfContact(GetCollider(), playerCollider_other.GetCollider()));
                }
            }
        }
        else
        {
            // Container branch: runs only when no player collider was touched and the other object
            // is a CONTAINER collider with a container assigned.
            if (itemCollider_other != null && itemCollider_other.enum_type == COLLIDER_TYPE.CONTAINER && itemCollider_other.itemC_container != null && !item_myItem.GetInDrop())
            {
                // The lane is widened to cover both ranges: the lower bound is the smaller of the
                // two and the upper bound the larger. For example, weapon lane −0.5..0.5 with box
                // lane −1..0.3 gives −1..0.5.
                f_lowerLane = f_lowerLane < PlayerColliderInfo.C_f_boxLowerLane ? f_lowerLane : PlayerColliderInfo.C_f_boxLowerLane;
                f_upperLane = f_upperLane > PlayerColliderInfo.C_f_boxUpperLane ? f_upperLane : PlayerColliderInfo.C_f_boxUpperLane;
                
                bool b_inLane = itemCollider_other.itemC_container.CheckObjectInLane(item_myItem.GetGroundReference(), f_lowerLane, f_upperLane);
                
                if (!b_inLane)
                {
                    return;
                }

                // The container's sprite is passed on so that its hit spark can be sorted above
                // it; when it is missing, ReceiveHit gets null.
                tk2dSprite spr_container = null;

				if (itemCollider_other.itemC_container.spr_sprite != null)
				{
                	spr_container = itemCollider_other.itemC_container.spr_sprite;
				}

                // Items that are not weapons stop here, after the lane check, without damaging the
                // container.
                ItemWeapon itemWeapon_weapon = item_myItem as ItemWeapon;
                if (itemWeapon_weapon == null)
                {
                    return;
                }

                itemCollider_other.itemC_container.ReceiveHit(item_myItem.GetGroundReference(), GetCollider(), spr_container, itemWeapon_weapon.attackInfo_throwItem);
                itemWeapon_weapon.ConfirmHit(itemWeapon_weapon.f_hitDamage, true, PlayerController.GetPointOfContact(GetCollider(), itemCollider_other.GetCollider()));
            }
        }
    }
    
    /// <summary>
    /// Also reactivates the GameObject, so a collider that was switched off becomes live again.
    /// </summary>
    public void SetColliderInUse()
    {
        b_colliderInUse = true;
        gameObject.SetActive(true);
    }
    
    public bool GetColliderInUse()
    {
        return b_colliderInUse;
    }
    
    /// <summary>
    /// The box is collapsed to zero size and centered at the origin rather than disabled, so it can
    /// no longer overlap anything. Before Awake has run the collider is null, and the in-use flag
    /// is left unchanged.
    /// </summary>
    public void DisableCollider()
    {
        if (collider_boxCollider == null)
        {
            return;
        }
        
        b_colliderInUse = false;
        collider_boxCollider.size = Vector3.zero;
        collider_boxCollider.center = Vector3.zero;
    }
    
    public Item GetItem()
    {
        return item_myItem;
    }
    
    public BoxCollider GetCollider()
    {
        return collider_boxCollider;
    }
	
	/// <summary>
	/// Draws the box in the object's local space using a position, rotation and scale matrix, at
	/// the local origin with the collider's size. BODY is drawn green, HIT red and CONTAINER not at
	/// all, each as an outline plus a 30% transparent fill.
	/// </summary>
	private void OnDrawGizmos()
    {
        if (collider_boxCollider == null)
        {
            return;
        }
        
        if (gameObject.activeSelf)
        {
        	Matrix4x4 rotationMatrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
        	Gizmos.matrix = rotationMatrix;
            
            switch(enum_type)
            {
            	case COLLIDER_TYPE.BODY:
                    Gizmos.color = new Color(0.0f, 1.0f, 0.0f);
                    Gizmos.DrawWireCube(Vector3.zero, collider_boxCollider.size);
                    Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.3f);
                    Gizmos.DrawCube(Vector3.zero, collider_boxCollider.size);
                    break;
                    
                case COLLIDER_TYPE.HIT:
                    Gizmos.color = new Color(1.0f, 0.0f, 0.0f);
                    Gizmos.DrawWireCube(Vector3.zero, collider_boxCollider.size);
                    Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.3f);
                    Gizmos.DrawCube(Vector3.zero, collider_boxCollider.size);
                    break;
            }
        }
    }
    
    public enum COLLIDER_TYPE
    {
        BODY,
        HIT,
        CONTAINER
    };
}
