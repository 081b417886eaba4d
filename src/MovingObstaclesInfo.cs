/*
 * Trigger collider for a moving obstacle that applies the obstacle's attack to whatever enters it.
 * The obstacle sets Root and hit before use; without Root nothing happens. A player body needs an
 * owned NormalPlayerController and this collider must be of HIT type. The player then confirms the
 * hit against the obstacle's ground reference before the obstacle shows its effects and the player
 * receives the hit. For an item container, the lane range is widened to cover the box lanes, and
 * the container is hit only if the obstacle's ground reference falls inside it.
 */
using UnityEngine;

public class MovingObstaclesInfo : PlayerColliderInfo
{
    [HideInInspector]
    public MovingObstacles Root;
    [HideInInspector]
    public AttackInfo hit;

    public override void OnTriggerEnter(Collider collider)
    {
        if (Root == null)
            return;

        // Default contact lanes, replaced by the attack's own lanes when it enables a custom lane.
        float lowerLane = PlayerColliderInfo.C_f_contactLowerLane;
        float upperLane = PlayerColliderInfo.C_f_contactUpperLane;
        if(hit != null && hit.GetAttackConfigurations() != null && hit.GetAttackConfigurations().b_enableCustomLane)
        {
            lowerLane = hit.GetAttackConfigurations().f_lowerLane;
            upperLane = hit.GetAttackConfigurations().f_upperLane;
        }

        NormalPlayerColliderInfo p = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();
        ItemColliderInfo p2 = collider.gameObject.GetComponent<ItemColliderInfo>();

        if (p != null)
        {
            if (p.GetPlayerController() == null)
                return;

            if (!(p.GetPlayerController() is NormalPlayerController))
                return;

            if (!p.GetPlayerController().GetPlayerIsOwner())
                return;

            NormalPlayerController playerController = (NormalPlayerController)p.GetPlayerController();

            /*
             * Se for Hit
             */
            if (GetColliderType() == COLLIDER_TYPE.HIT)
            {
                if (p.GetColliderType() == COLLIDER_TYPE.BODY)
                {
                    if (playerController.GenericHitConfirmation(hit, true, true, Root.GetGroundReference()))
                    {
                        Root.Hited(p);
                        playerController.ReceiveHit(
                            GetCollider(),
                            p.GetCollider(),
                            null,
                            hit,
                            Vector3.zero,
                            false,
                            false);
                    }
                }
            }
        }
        else if (p2 != null)
        {
            if (GetColliderType() == COLLIDER_TYPE.HIT)
            {
                if (p2.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER)
                {
                    if (p2.itemC_container != null)
                    {
                        // Takes the lower of the two lower bounds and the higher of the two upper
                        // bounds, so the range never shrinks below the box lanes. Example: contact
                        // -10..10 and box -20..5 give -20..10.
                        lowerLane = lowerLane < PlayerColliderInfo.C_f_boxLowerLane ? lowerLane : PlayerColliderInfo.C_f_boxLowerLane;
						upperLane = upperLane > PlayerColliderInfo.C_f_boxUpperLane ? upperLane : PlayerColliderInfo.C_f_boxUpperLane;
                        bool checkIfIsInside = p2.itemC_container.CheckObjectInLane(Root.GetGroundReference(),lowerLane,upperLane);
                        if (!checkIfIsInside)
                            return;
                        
                        var status = Root.GetSprite();
                        p2.itemC_container.ReceiveHit(
                            Root.GetGroundReference(),
                            GetCollider(),
                            status,
                            hit,
                            false,
                            false
                            );
                    }
                }
            }
        }
    }

    public override void OnTriggerExit(Collider collider)
    {

    }
}
