/*
 * Passes trigger contacts from one of the truck's hit boxes to the Truck that owns it. Truck fills
 * in Root and hit when it starts, and contacts are ignored until then. Only a player collider
 * backed by a NormalPlayerController can be hit; other colliders are ignored.
 */
using UnityEngine;

public class TruckColliderInfo : PlayerColliderInfo
{
    [HideInInspector]
    public Truck Root;
    [HideInInspector]
    public AttackInfo hit;

    public override void OnTriggerEnter(Collider collider)
    {
        if (Root == null)
            return;

        float _lowerLane = PlayerColliderInfo.C_f_contactLowerLane;
        float _upperLane = PlayerColliderInfo.C_f_contactUpperLane;

        if (hit != null && hit.GetAttackConfigurations() != null && hit.GetAttackConfigurations().b_enableCustomLane == true)
        {
            _lowerLane = hit.GetAttackConfigurations().f_lowerLane;
            _upperLane = hit.GetAttackConfigurations().f_upperLane;
        }
        
        NormalPlayerColliderInfo playerCollider = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();

        if (playerCollider == null)
            return;

        if (playerCollider.GetPlayerController() == null)
            return;

        if (!(playerCollider.GetPlayerController() is NormalPlayerController))
            return;

        NormalPlayerController player = (NormalPlayerController)playerCollider.GetPlayerController();

        PlayerColliderInfo.COLLIDER_TYPE otherPlayerHitType = this.GetColliderType();

        switch (otherPlayerHitType)
        {
            // Only a HIT collider of the truck affects a player, and only that player's BODY
            // collider.
            case PlayerColliderInfo.COLLIDER_TYPE.HIT:
                if (playerCollider.GetColliderType() == PlayerColliderInfo.COLLIDER_TYPE.BODY)
                {
                    // The player controller confirms the hit against the truck's ground reference;
                    // only then does the truck react with a spark, a state change and OnHit,
                    // before the player receives the hit.
                    if (player.GenericHitConfirmation(hit, true, true, Root.GetGroundReference()))
                    {
                        Root.Hited(playerCollider);
                        player.ReceiveHit(this.GetCollider(), playerCollider.GetCollider(), null, hit);
                    }
                }
                break;
            default:
                break;
        }
    }
    
    public override void OnTriggerExit(Collider collider)
    {

    }
}
