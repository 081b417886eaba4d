/*
 * Handles trigger contacts for the hit boxes of a TigradaInfinityBlitz and ignores contacts for
 * any other owner. A HIT box that touches a player collider whose type is in the types_receiveHit
 * mask reports the hit to the attacker, then applies it to the target. A HIT box that touches a
 * container within lane range hits the container and confirms with no target.
 */
using UnityEngine;

public class TigradaInfinityBlitz_ColliderInfo : PlayerColliderInfo 
{
    /// <summary>
    /// Bit mask of the target collider types this box may strike.
    /// </summary>
    public int types_receiveHit;

    #region Events

    #endregion
    #region Triggers Events
    public override void OnTriggerEnter(Collider collider)
    {
        if (GetPlayerController() == null)
            return;

        if (!(GetPlayerController() is TigradaInfinityBlitz))
            return;

        TigradaInfinityBlitz atacker = (TigradaInfinityBlitz)GetPlayerController();

        // These are the shared lane constants unless the last attack enables custom lanes; only
        // the container branch uses them.
        float lane_down = PlayerColliderInfo.C_f_contactLowerLane;
        float lane_up = PlayerColliderInfo.C_f_contactUpperLane;

        if (atacker.GetLastAttackInfo() != null && atacker.GetLastAttackInfo().GetAttackConfigurations() != null)
        {
            if (atacker.GetLastAttackInfo().GetAttackConfigurations().b_enableCustomLane)
            {
                lane_down = atacker.GetLastAttackInfo().GetAttackConfigurations().f_lowerLane;
                lane_up = atacker.GetLastAttackInfo().GetAttackConfigurations().f_upperLane;
            }
        }

        NormalPlayerColliderInfo colliderInfo = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();
        ItemColliderInfo itemInfo = collider.gameObject.GetComponent<ItemColliderInfo>();

        // An item collider on the same object is considered only when there is no player collider.
        if (colliderInfo)
        {
            if (colliderInfo.GetPlayerController() == null)
                return;

            if (!(colliderInfo.GetPlayerController() is NormalPlayerController))
                return;

            NormalPlayerController enemy = (NormalPlayerController)colliderInfo.GetPlayerController();

            switch (GetColliderType())
            {
                case COLLIDER_TYPE.HIT:

                    // Passes only if every bit of the target type is already in the mask. Example:
                    // mask 6 with type 2 gives 6 and passes; type 1 gives 7 and is ignored.
                    if (types_receiveHit == (types_receiveHit | (int)colliderInfo.GetColliderType()))
                    {
                        bool isValidCollider = enemy.GetPlayerIsOwner() &&
                            enemy.GenericHitConfirmation(atacker.GetLastAttackInfo(),
                                atacker.GetFriendlyFireOn(),
                                atacker.PlayerIsEnemy(),
                                atacker.GetGroundReference());

                        if (isValidCollider)
                        {
                            bool playSound = true;

                            // The attacker is told first; then the enemy receives the hit together
                            // with the attacker's position.
                            atacker.ConfirmHit(GetCollider(), colliderInfo.GetCollider(), enemy, playSound);
                            enemy.ReceiveHit(GetCollider(), colliderInfo.GetCollider(), atacker, atacker.GetLastAttackInfo(), atacker.transform.position);

                        }
                    }

                    break;
            }
        }else
        if (itemInfo != null)
        {
            if (GetColliderType() == COLLIDER_TYPE.HIT)
            {
                if(itemInfo.enum_type == ItemColliderInfo.COLLIDER_TYPE.CONTAINER)
                {
                    if(itemInfo.itemC_container != null)
                    {

                        // The lower bound takes the smaller value and the upper bound the larger
                        // one. Example: lanes -1 and 1 with box lanes -2 and 0.5 become -2 and 1.
                        lane_down = lane_down < PlayerColliderInfo.C_f_boxLowerLane ? lane_down : PlayerColliderInfo.C_f_boxLowerLane;
                        lane_up = lane_up > PlayerColliderInfo.C_f_boxUpperLane ? lane_up : PlayerColliderInfo.C_f_boxUpperLane;

                        bool isValidCollider = itemInfo.itemC_container.CheckObjectInLane(atacker.GetGroundReference(), lane_down, lane_up);

                        if (!isValidCollider)
                            return;

                        // The sprite stays null when the attacker has no player animation.
                        tk2dSprite spr_sprite = null;

                        if (atacker.GetPlayerAnimation() != null)
                        {
                            spr_sprite = atacker.GetPlayerAnimation().GetSprite();
                        }

                        itemInfo.itemC_container.ReceiveHit(
                            atacker.GetGroundReference(),
                            GetCollider(),
                            spr_sprite,
                            atacker.GetLastAttackInfo(),
                            false);
                        atacker.ConfirmHit(GetCollider(), itemInfo.GetCollider(), null, false);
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
